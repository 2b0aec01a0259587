/*
 * Keeps at most one banner ad: each request destroys the current one, then loads a new one unless
 * ads are removed.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class BannerCompoent : MonoBehaviour
{
    public static BannerCompoent Instance { get; private set; }

    private BannerView m_Banner;

    void Awake()
    {
        Instance = this;
    }

    public void RequestBanner(AdSize _size, AdPosition _pos)
    {
        // This runs before the ads check, so a request made after removing ads still clears the
        // banner on screen.
        DestroyBanner();
        if (GameStats.Instance != null && GameStats.Instance.RemoveADS)
            return;
        m_Banner = new BannerView("ADMOB_BANNER_ID_PLACEHOLDER", _size, _pos);
        m_Banner.LoadAd(new AdRequest.Builder().Build());
    }

    public void DestroyBanner()
    {
        if (m_Banner == null)
            return;
        m_Banner.Destroy();
        m_Banner = null;
    }
}
