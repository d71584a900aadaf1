/*
 * Shows a time-trial leaderboard panel. SetTimeTrialRank fills it once from a rank list, cloning
 * the first row template per entry, and shows the player's rank plus a top percentage for ranks
 * above 10. SetOnOffTimeTrialRankUI shows or hides the panel and adds or removes the back-button
 * handler. RefreshSeasonEndTime runs on open and roughly once a second from Update while the
 * countdown text is active, and shows the time until the next weekly season boundary.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class TimeTrialRankUIController : MonoBehaviour
{
    /// <summary>
    /// Set on the first call so that later calls leave the built list untouched.
    /// </summary>
    private bool isGetRank;

    public Button _closeButton;
    public Text _myRankText;
    public Text _percentageText;
    public Text _seasonRemainTime;
    public Button _seasonEndInfoButton;

    float _refreshTime = 1f;

	void Start ()
    {
        _closeButton.onClick.AddListener(() =>
        {
            SetOnOffTimeTrialRankUI(false);
        });

        _seasonEndInfoButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
                LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_TAPJOYDELEY_TITLE")
                , LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_WEEKLY"), null);
        });
	}

    public void SetTimeTrialRank(List<WebProtocol.ToClient.GetTimeattackRank.Rank> rankList, int myRank, long rankSize)
    {
        if (!isGetRank)
        {
            isGetRank = true;
            GameObject rankingItem = transform.Find("Scroll View/Viewport/RankingItem0").gameObject;
            // With no entries, the template row is hidden and no rows are built.
            if (rankList == null || rankList.Count == 0)
            {
                _myRankText.text = "-";
                _percentageText.enabled = false;

                rankingItem.gameObject.SetActive(false);
                return;
            }

            // A rank of 0 is shown as unranked.
            if (myRank == 0)
            {
                _myRankText.text = "-";
                _percentageText.enabled = false;
            }
            else
            {
                _myRankText.text = "#" + myRank;
                if (myRank <= 10)
                {
                    // With the percentage hidden, ranks 1 to 10 use a lower text position.
                    _myRankText.rectTransform.anchoredPosition = new Vector2(8f, 446f);
                    _percentageText.enabled = false;
                }
                else
                {
                    _myRankText.rectTransform.anchoredPosition = new Vector2(8f, 460f);
                    _percentageText.enabled = true;
                    float percent = ((float)myRank / rankSize) * 100f;
                    // Rounds up, e.g. rank 37 of 1000 is 3.7 percent and shows as "(4%)".
                    int roundPercent = Mathf.CeilToInt(percent);

                    _percentageText.text = "(" + roundPercent + "%)";
                }
            }
            

            rankingItem.gameObject.SetActive(true);
            SetRankItemUI(rankingItem, rankList[0].rank, rankList[0].nickname, rankList[0].score, myRank);

            // Sizes the scroll content to fit the rows, e.g. 20 rows give a height of 1510.
            transform.Find("Scroll View/Viewport").GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 10 + 75 * rankList.Count);

            for (int i = 0; i < rankList.Count; i++)
            {
                if (i > 0)
                {

                    GameObject rankingObj = Instantiate(rankingItem);
                    rankingObj.transform.SetParent(rankingItem.transform.parent);
                    rankingObj.name = "RankingItem" + i;
                    rankingObj.transform.localScale = Vector3.one;
                    // Each clone is offset 75 units per index below the template.
                    rankingObj.GetComponent<Image>().rectTransform.anchoredPosition3D = rankingItem.GetComponent<Image>().rectTransform.anchoredPosition3D + new Vector3(0,i * -75, 0);
	                SetRankItemUI(rankingObj, rankList[i].rank, rankList[i].nickname, rankList[i].score, myRank);
                }
            }
        }
    }

    public void SetOnOffTimeTrialRankUI(bool isOn)
    {
        if (isOn)
        {
            gameObject.SetActive(true);
            RefreshSeasonEndTime();
            // Refreshing on open means the countdown is current before the first Update tick.
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
        }
        else
        {
            gameObject.SetActive(false);
            AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
        }
    }

    void BackButtonEvent()
    {
        SetOnOffTimeTrialRankUI(false);
    }

	private void SetRankItemUI(GameObject uiObj, int rank, string nickName, float distance, int myRank)
	{
	    // The player's own row takes sprite 2, and other rows alternate between 0 for odd ranks
	    // and 1 for even ranks.
	    if (myRank == rank)
	    {
	        uiObj.GetComponent<SpriteChangeController>().SetSprite(2);
	    }
	    else if (rank%2 == 1)
	    {
	        uiObj.GetComponent<SpriteChangeController>().SetSprite(0);
	    }
	    else
	    {
	        uiObj.GetComponent<SpriteChangeController>().SetSprite(1);
	    }

	    uiObj.transform.Find("RankText").GetComponent<Text>().text = "#" + rank.ToString();
        uiObj.transform.Find("NickNameText").GetComponent<Text>().text = nickName;
        // Two decimals, e.g. 1234.5 shows as "1234.50m".
        uiObj.transform.Find("DistanceText").GetComponent<Text>().text = distance.ToString("F2") + "m";
    }

    // 타임 트라이얼 시즌 종료 시각 갱신

    //++ 타임트라이얼 주기 (시간대별), 표준시
    public void RefreshSeasonEndTime()
    {
        DateTime nowDateTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        DateTime startDateTime = new DateTime(2016, 2, 3);

        //*** 표준시 서버 맞춤화 하기 위해
        startDateTime = startDateTime.AddHours(-9);

        // Steps forward a week at a time until the boundary is not earlier than now, which yields
        // the next weekly boundary.
        while (DateTime.Compare(nowDateTime, startDateTime) == 1)
        {
            startDateTime = startDateTime.AddDays(7);
        }

        double _remainDoubleTime = 0f;
        double _startDouble = 0f;

        TimeSpan ts = TimeSpan.FromTicks(startDateTime.Ticks);
        _remainDoubleTime = ts.TotalSeconds;
        TimeSpan tss = TimeSpan.FromTicks(DateTime.UtcNow.Ticks);
        _startDouble = tss.TotalSeconds;

        double leftDouble = _remainDoubleTime - _startDouble;

        // Whole hours, minutes and seconds of the remaining time, e.g. 3725 seconds gives 1, 2 and
        // 5.
        int hour = (((int)(leftDouble)) / 3600);
        int min = ((((int)(leftDouble)) - hour * 3600) / 60);
        int sec = ((int)(leftDouble % 60));

        if (hour/24 >= 1)
        {
            // Counts any partial day as a full one, e.g. 55 hours left gives 55/24 = 2 and shows
            // "D-3".
            _seasonRemainTime.text = "D-" + (hour / 24+1);
        }
        else
        {
            // Under a day, the text is zero-padded, e.g. "01:02:05".
            _seasonRemainTime.text = string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);  
        }
    }

    void Update()
    {
        if (_seasonRemainTime.gameObject.activeInHierarchy)
        {
            // Counts down one second of frame time between refreshes, and only while the countdown
            // text is active in the hierarchy.
            if (_refreshTime < 0f)
            {
                RefreshSeasonEndTime();
                _refreshTime = 1f;
            }
            else
            {
                _refreshTime -= Time.deltaTime;
            }
        }
    }

}
