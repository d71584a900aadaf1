// Stand-in for the Google Mobile Ads SDK (AdMob interstitials): an interstitial never loads.
using System;

namespace GoogleMobileAds { }

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        readonly string _unitId;
        public InterstitialAd(string adUnitId) { _unitId = adUnitId; }
        public void LoadAd(AdRequest request) { UnityEngine.Debug.Log("AdMob: no interstitial for " + _unitId); }
        public bool IsLoaded() => false;
        public void Show() { }
        public void Destroy() { }
    }
}
