// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): prints what it is asked and shows no ad.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: initialize " + appId);
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("Banner");
        public static readonly AdSize IABBanner = new AdSize("IABBanner");

        private readonly string m_Name;

        private AdSize(string name)
        {
            m_Name = name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    public enum AdPosition { Bottom, TopRight }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly string m_Desc;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            m_Desc = "banner " + adUnitId + " " + size + " " + position;
        }

        public void LoadAd(AdRequest r)
        {
            Debug.Log("Ads: load " + m_Desc);
        }

        public void Destroy()
        {
            Debug.Log("Ads: destroy " + m_Desc);
        }
    }

    public class InterstitialAd
    {
        private readonly string m_Id;
        private bool m_Loaded;

        public InterstitialAd(string adUnitId)
        {
            m_Id = adUnitId;
        }

        public void LoadAd(AdRequest r)
        {
            // The flag turns true at once, but in the Google SDK, IsLoaded is true only after an
            // ad request has finished loading.
            m_Loaded = true;
            Debug.Log("Ads: load interstitial " + m_Id);
        }

        public bool IsLoaded()
        {
            return m_Loaded;
        }

        public void Show()
        {
            m_Loaded = false;
            Debug.Log("Ads: show interstitial " + m_Id);
        }

        public void Destroy()
        {
            m_Loaded = false;
            Debug.Log("Ads: destroy interstitial " + m_Id);
        }
    }

    public class RewardBasedVideoAd
    {
        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public void LoadAd(AdRequest r, string adUnitId)
        {
            Debug.Log("Ads: load reward video " + adUnitId);
        }
    }
}
