/*
 * Lazily created singleton that shows a Unity Ads rewarded video for one placement. When the
 * placement is not ready, ShowAd calls failCallback at once; otherwise it shows the ad and reports
 * the result later, calling successCallback only for a Finished result and failCallback for
 * skipped or failed views.
 */
using UnityEngine;
using UnityEngine.Advertisements;

// 보상형 동영상 광고 (Unity Ads)
public class RewardedAdManager
{
    public delegate void VoidCallback();

    private const string _placementId = "rewardedVideo";

    private static RewardedAdManager _sharedInstance;

    public static RewardedAdManager GetSharedInstace()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = new RewardedAdManager();
        }

        return _sharedInstance;
    }

    public void ShowAd(VoidCallback successCallback, VoidCallback failCallback)
    {
        if (!Advertisement.IsReady(_placementId))
        {
            Debug.Log("Rewarded ad is not ready");
            if (failCallback != null)
            {
                failCallback();
            }
            return;
        }

        ShowOptions options = new ShowOptions();
        // Runs when the ad closes; either callback may be null and is then skipped.
        options.resultCallback = (ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                if (successCallback != null)
                {
                    successCallback();
                }
            }
            else if (failCallback != null)
            {
                failCallback();
            }
        };
        Advertisement.Show(_placementId, options);
    }
}
