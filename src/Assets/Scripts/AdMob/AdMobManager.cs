/*
 * Shows a full-screen interstitial ad and keeps a fresh one loading. A lazily created singleton
 * that survives scene loads builds one ad request on Awake and starts loading an ad. When an ad
 * opens, music and effects are silenced through AudioManager after a short delay. When it closes,
 * they are restored, and one second later the used ad is destroyed and a new one is loaded with
 * the same request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdMobManager : MonoBehaviour
{
    private static AdMobManager _sharedInstance;
    
    private VoidCallback _adFinishCallback = null;
    private VoidCallback _adFailedCallback = null;
    private VoidCallback _adClosedCallback = null;

    private AdRequest _interstitialViewRequest;
    private InterstitialAd _interstitialAd;

    public int _interstitialCoolTime = 0;

    public delegate void VoidCallback();

    /// <summary>
    /// Creates the manager on the first call, on a new GameObject kept across scene loads. Awake
    /// runs inside AddComponent, so an ad is already loading when the instance is returned.
    /// </summary>
    public static AdMobManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            GameObject obj = new GameObject("AdMobManager");
            _sharedInstance = obj.AddComponent<AdMobManager>();
            DontDestroyOnLoad(obj);            
        }
            
        return _sharedInstance;
    }

    private void Awake()
    {
        // Built once and reused by every reload that CreateInterstitial performs.
        _interstitialViewRequest = new AdRequest.Builder().Build();
        CreateInterstitial();
    }

    private void Start()
    {
    }

    public void SetOnInterstitialAd()
    {
        // If no ad has finished loading, the call does nothing and is not queued for later.
        if (_interstitialAd.IsLoaded())
        {
            _interstitialAd.Show();
        }
    }
    
    private void CreateInterstitial()
    {
        _interstitialAd = new InterstitialAd(Constants._interstitialAdId);
        _interstitialAd.LoadAd(_interstitialViewRequest);

        _interstitialAd.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("Interstitial Ad Loaded");
        };

        _interstitialAd.OnAdOpening += (sender, e) =>
        {
            Debug.Log("Interstitial open");
            StartCoroutine(SetOnOffSound(false));
        };

        _interstitialAd.OnAdFailedToLoad += (sender, e) =>
        {
            Debug.Log("Interstitial Ad Load Failed : " + e.Message);
        };

        _interstitialAd.OnAdClosed += (sender, e) =>
        {
            StartCoroutine(SetOnOffSound(true));
            StartCoroutine(DelayInterstitialLoad());
        };

        _interstitialAd.OnAdLeavingApplication += (sender, e) =>
        {
        };
    }

    IEnumerator SetOnOffSound(bool isOn)
    {
        yield return new WaitForSeconds(0.1f);

        // Effects return to full volume only when the stored SFX mute flag is off, so the user's
        // mute setting still holds after an ad.
        AudioManager.GetSharedInstance().SetBgmVolume(isOn ? 1 : 0);
        AudioManager.GetSharedInstance().SetSfxVolume(isOn && !AudioManager.GetSharedInstance().IsSfxMute() ? 1 : 0);
    }

    IEnumerator DelayInterstitialLoad()
    {
        yield return new WaitForSeconds(1.0f);

        // A new InterstitialAd object is created for the next load instead of reusing the one
        // already shown.
        _interstitialAd.Destroy();
        _interstitialAd = null;

        CreateInterstitial();
    }
}
