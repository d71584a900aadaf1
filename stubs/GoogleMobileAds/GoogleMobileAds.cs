// Stand-in for the Google Mobile Ads SDK (AdMob interstitials): an interstitial never loads unless a test's own call
// makes one ready; shown, that one opens and closes.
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
        static bool _ready;
        readonly string _unitId;
        /// <summary>For tests only: makes one interstitial ready.</summary>
        public static void MakeReadyForTest() { _ready = true; }
        public InterstitialAd(string adUnitId) { _unitId = adUnitId; }
        public void LoadAd(AdRequest request) { UnityEngine.Debug.Log("AdMob: no interstitial for " + _unitId); }
        public bool IsLoaded() => _ready;
        public void Show()
        {
            _ready = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
        public void Destroy() { }
    }
}
