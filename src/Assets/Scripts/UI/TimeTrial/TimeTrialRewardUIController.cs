/*
 * Shows the player's time-trial rank and either a weekly-season countdown or a claim-reward
 * button, and opens and closes itself as a panel. Start wires the three buttons. SetRank and
 * SetRewardUI are called from outside to fill the panel. SetOnOffUI toggles the panel and
 * registers or removes the Android back-button handler. RefreshFreeChestTime computes the time
 * left to the next weekly boundary, and Update re-runs it about once a second while the countdown
 * text is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeTrialRewardUIController : MonoBehaviour
{
    public Button _closeButton;
    public Button _getRewardButton;

    public Text _rankText;
    public Text _percentageText;

    public Text _seasonRemainTime;
    public Button _seasonEndInfoButton;

    /// <summary>
    /// Seconds left until Update next refreshes the countdown; it drops by frame time and is reset
    /// to 1 after each refresh.
    /// </summary>
    private float _refreshTime = 1.0f;

    void Start()
    {
        _closeButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance()
                .PlayAudioSource("Button");
            SetOnOffUI(false);
        });

        _getRewardButton.onClick.AddListener(() =>
        {
            // Requests the season result, shows the loading overlay and hides the reward notice.
            // It then switches the panel back to the countdown through SetRewardUI(0), which hides
            // the claim button.
            AuthorizeManager.GetSharedInstance().GetTimeTrialSeasonResult(true);
            GameUIController._sharedInstance._loadingUICtrl
                .SetOnOffLoadingUI(true);
            GameUIController._sharedInstance._timeTrialRewardNotiImage.gameObject.SetActive(false);

            SetRewardUI(0);
        });

        _seasonEndInfoButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance()
                .PlayAudioSource("Button");
            GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
                LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_TAPJOYDELEY_TITLE"),
                LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_WEEKLY"),
                null
            );
        });
    }

    /// <summary>
    /// A rank of 0 shows a dash. Ranks 1 to 10 are moved up and shown without a percentage. Higher
    /// ranks also show rank/count as a percentage rounded up: rank 25 of 1000 gives 2.5, shown as
    /// "(3%)".
    /// </summary>
    public void SetRank(int rank, long count)
    {
        if (rank == 0)
        {
            _rankText.text = "-";
        }
        else
        {
            _rankText.text = "#" + rank;

            if (rank <= 10)
            {
                _rankText.rectTransform.anchoredPosition = new Vector2(0.0f, 20.0f);
                _percentageText.enabled = false;
            }
            else
            {
                _rankText.rectTransform.anchoredPosition = new Vector2(0.0f, 35.0f);
                _percentageText.enabled = true;

                float percentage = rank * 1.0f / count * 100.0f;
                int ceilNum = Mathf.CeilToInt(percentage);
                _percentageText.text =  "(" + ceilNum + "%)";
            }
        }
    }

    /// <summary>
    /// Any positive tier shows the claim button in place of the countdown; zero or a negative tier
    /// shows the countdown.
    /// </summary>
    public void SetRewardUI(int rewardTier)
    {
        if (rewardTier > 0)
        {
            _seasonRemainTime.gameObject.SetActive(false);
            _getRewardButton.gameObject.SetActive(true);
        }

        else
        {
            _getRewardButton.gameObject.SetActive(false);
            _seasonRemainTime.gameObject.SetActive(true);
        }
    }

    public void SetOnOffUI(bool isOn)
    {
        gameObject.SetActive(isOn);

        if (isOn)
        {
            // Refreshed at once on opening, so the text is current before Update's one-second
            // timer first fires.
            RefreshFreeChestTime();

            AndroidBackButtonManager._sharedInstance
                .SetBackButtonEvent(BackButtonEvent);
        }

        else
        {
            AndroidBackButtonManager._sharedInstance
                .RemoveBackButtonEvent(BackButtonEvent);
        }
    }

    public void RefreshFreeChestTime()
    {
        System.DateTime timeUtc = System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);
        // Starts from a fixed anchor and steps forward a week at a time until it is no longer
        // earlier than now. This leaves seasonTime at the next weekly boundary in UTC.
        System.DateTime seasonTime = new System.DateTime(2016, 2, 3);
        seasonTime = seasonTime.AddHours(-9);
        while (System.DateTime.Compare(timeUtc, seasonTime) == 1)
        {
            seasonTime = seasonTime.AddDays(7d);
        }
        double totalFreeSeconds = 0;
        double totalCurrentSeconds = 0;

        System.TimeSpan totalFreeSpan = System.TimeSpan.FromTicks(seasonTime.Ticks);
        totalFreeSeconds = totalFreeSpan.TotalSeconds;
        System.TimeSpan totalCurrentSpan = System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks);
        totalCurrentSeconds = totalCurrentSpan.TotalSeconds;

        // Seconds to the boundary. Each int cast applies before the division, so 90061 seconds
        // gives 25 hours, 1 minute and 1 second.
        double timeDiff = totalFreeSeconds - totalCurrentSeconds;
        int seasonRemainHours = (int)timeDiff / 3600;
        int seasonRemainMinutes = ((int)timeDiff - (seasonRemainHours * 3600)) / 60;
        int seasonRemainSeconds = (int)timeDiff % 60;

        // With a day or more left, shows whole days plus one, so 25 hours becomes "D-2". Under a
        // day, shows zero-padded HH:MM:SS, so 3725 seconds becomes "01:02:05".
        if (seasonRemainHours / 24 >= 1)
        {
            _seasonRemainTime.text = "D-" + ((seasonRemainHours / 24) + 1);
        }
        else
        {
            _seasonRemainTime.text = string.Format("{0:D2}", seasonRemainHours) + ":" + string.Format("{0:D2}", seasonRemainMinutes) + ":" + string.Format("{0:D2}", seasonRemainSeconds);
        }
    }

    void BackButtonEvent()
    {
        SetOnOffUI(false);
    }

    void Update()
    {
        // The countdown only ticks while its text is active in the hierarchy, so a hidden timer is
        // not recomputed.
        if (_seasonRemainTime.gameObject.activeInHierarchy)
        {
            if (_refreshTime < 0)
            {
                RefreshFreeChestTime();
                _refreshTime = 1;
            }
            else
            {
                _refreshTime -= Time.deltaTime;
            }
        }
    }
}
