/*
 * Keeps the last awoken instance in a static property. Unless GameStats reports ads removed, it
 * asks the reward video ad to load; a missing GameStats does not stop the load.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class rewardBasedVideoCompoent : MonoBehaviour
{
    public static rewardBasedVideoCompoent InterstitialAd { get; private set; }

    void Awake()
    {
        InterstitialAd = this;
    }

    public void RequestRewardBasedVideo()
    {
        if (GameStats.Instance != null && GameStats.Instance.RemoveADS)
            return;
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), "ADMOB_REWARD_ID_PLACEHOLDER");
    }
}
