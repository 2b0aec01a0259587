/*
 * Holds at most one interstitial ad. A request destroys the old one and loads a fresh one unless
 * ads are removed, and showing needs an ad that has fully loaded.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class InterstitialAdCompoement : MonoBehaviour
{
    public static InterstitialAdCompoement InterstitialAd { get; private set; }

    private GoogleMobileAds.Api.InterstitialAd m_Ad;

    void Awake()
    {
        InterstitialAd = this;
    }

    static bool AdsRemoved
    {
        get { return GameStats.Instance != null && GameStats.Instance.RemoveADS; }
    }

    public void RequestInterstitial()
    {
        DestroyInsertAds();
        if (AdsRemoved)
            return;
        m_Ad = new GoogleMobileAds.Api.InterstitialAd("ADMOB_INTERSTITIAL_ID_PLACEHOLDER");
        m_Ad.LoadAd(new AdRequest.Builder().Build());
    }

    public void ShowInterstitial()
    {
        // Ads removed after loading block the show here too, and a missing or unloaded ad is
        // skipped silently rather than queued.
        if (AdsRemoved || m_Ad == null || !m_Ad.IsLoaded())
            return;
        m_Ad.Show();
    }

    public void DestroyInsertAds()
    {
        if (m_Ad == null)
            return;
        m_Ad.Destroy();
        m_Ad = null;
    }
}
