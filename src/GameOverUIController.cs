/*
 * Runs the result screen shown when a run ends. SetOnOffGameOverUI is the entry point: while
 * PlayerController still lists earned chests it opens the chest UI first and is called again from
 * that UI's end callback; otherwise it shows the gold total, the free-gold timer, chest-purchase
 * buttons and a new-equipment marker. Buying a chest or watching a rewarded ad adds a chest to
 * that shared list and goes back through the chest UI. Leaving saves game data, sends analytics
 * events and loads GameScene once the save callback fires, with a PlayerPrefs flag telling the
 * next scene whether to restart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GameOverUIController : MonoBehaviour
{
    public PlayerCostumeController _playerCostumeCtrl;

    #region UI Components
    public Text _goldText;
    public Button _goToMainButton;
    public Button _restartButton;
    public Button _freeGoldButton;
    public Image _playButton;
    public Button _disabledPlayButton;
    public Button _gachaButton;
    public Button _chestGetButton;
    public Text _remainTimeText;
    public LoadingUIController _loadingUICtrl;
    #endregion

    /// <summary>
    /// Countdown in unscaled seconds until Update next refreshes the free-gold timer.
    /// </summary>
    private float _refreshTime = 0.1f;

    #region MonoBehaviours
    /// <summary>
    /// Set once the free-gold timer is found expired; GoToMainButtonEvent sends the ad-view
    /// analytics event only when it is true.
    /// </summary>
    public bool _isVideoAdReady;
    public bool _isVideoView;
    public bool _isGacha;
    public bool _isResultSFX;
    /// <summary>
    /// Both chest buttons buy the same large chest; the main and restart buttons differ only in the
    /// isRestart flag.
    /// </summary>
    void Awake()
    {
        _gachaButton.onClick.AddListener(() =>
                {
                    AudioManager.GetSharedInstance().PlayAudioSource("Button");
                    GachaButtonEvent();
                });

        _chestGetButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GachaButtonEvent();
        });

        _freeGoldButton.onClick.AddListener(() =>
            {
                AudioManager.GetSharedInstance().PlayAudioSource("Button");
                FreeGoldButtonEvent();
            });

        _goToMainButton.onClick.AddListener(() =>
                {
                    AudioManager.GetSharedInstance().PlayAudioSource("Button");
                    GoToMainButtonEvent(false);
                });
            
            

        _restartButton.onClick.AddListener(() =>
                {
                    AudioManager.GetSharedInstance().PlayAudioSource("Button");
                    GoToMainButtonEvent(true);
                });
    }
    #endregion

    void RateUsButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }

    /// <summary>
    /// Every call turns the environment light off, whichever way the screen is switched.
    /// </summary>
    public void SetOnOffGameOverUI(bool isOn)
    {
        // Off Background Light
        BackgroundManager._sharedInstance.SetEnvironmentLightOnOff(false);

        if (isOn)
        {
            // Check Earned Chest
            if (PlayerController._sharedInstance._earnedChestList.Count > 0)
            {
                // The callback calls this method again, so if the chest list is still non-empty
                // then, the chest UI opens again before the result screen appears.
                GameUIController._sharedInstance._openChestUICtrl.SetOnOffOpenChestUI(true, false, ChestOpenActionEndEvent);
                AndroidBackButtonManager._sharedInstance._isEnabled = false;
            }
            else
            {
                AndroidBackButtonManager._sharedInstance._isEnabled = true;
                AndroidBackButtonManager._sharedInstance.ClearBackButtonEvent();
                AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(GameOverBackButtonEvent);

                // This guard is never reset here, so the result sound, rating prompt and ad
                // cooldown step run once per component instance even though this method is
                // re-entered after each chest opening.
                if(!_isResultSFX)
                {
                    _isResultSFX = true;
                    AudioManager.GetSharedInstance().PlayAudioSource("Result");

                    if (GameDataManager.GetIsRating() == false)
                    {
                        // The rating flag is stored before the popup is shown, so the prompt is
                        // offered at most once, the first time a result is shown at character
                        // level 5 or higher.
                        if(PlayerController._sharedInstance._paramCtrl._characterLevel >= 5) 
                        {
                            GameDataManager.SetIsRating(true);
                            GameUIController._sharedInstance._popupUICtrl.SetOnSelectPopupUI(
                                LocalizationManager.GetSharedInstance().GetLocalizedString("RESULT_RATING"), 
                                LocalizationManager.GetSharedInstance().GetLocalizedString("RESULT_RATING_TEXT"), 
                                RateUsButtonEvent,
                                null);
                        }
                    }

                    // 전면 광고 쿨타임 조절
                    int interstitialAdCoolTime = GameDataManager.GetInterstitialAdCoolTime();
                    // Cooldown trace: 0 logs and resets to 2, then 2 becomes 1, 1 becomes 0, and 0
                    // logs again, so the log branch is reached on every third result screen that
                    // passes the guard.
                    if (GameDataManager.GetInterstitialAdCoolTime() > 0)
                    {
                        GameDataManager.SetInterstitialAdCoolTime(interstitialAdCoolTime - 1);
                    }
                    else
                    {
                        Debug.Log("Show Interstitial Ad");
                        GameDataManager.SetInterstitialAdCoolTime(2);
                    }
				}


                gameObject.SetActive(true);
                _goldText.text = ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold)).ToString();

                RefreshFreeGoldTime();

                // 1000 gold is the large chest price taken by GachaButtonEvent; disabling both
                // buttons below it keeps gold from being spent without enough.
                if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold) >= 1000)
                {
                    _gachaButton.interactable = true;
                    _chestGetButton.interactable = true;
                }
                else
                {
                    _gachaButton.interactable = false;
                    _chestGetButton.interactable = false;
                }

                // 즉시 실행 던전이면 돌아가기 버튼 비활성화
                if (GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
                {
                    _restartButton.gameObject.SetActive(false);
                    // With restart hidden, the main button is moved to x = 0 and keeps its y.
                    _goToMainButton.transform.localPosition = new Vector3(0, _goToMainButton.transform.localPosition.y, 0);
                }

                // 보유하지 않은 장비가 뽑혔는지 체크
                GameObject notiImage = _goToMainButton.transform.Find("NotiImage").gameObject;
                bool isNew = false;
                // Four equipment types, each with Constants._equipmentCount[i] items; break leaves
                // only the inner loop, but isNew stays true once set.
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < Constants._equipmentCount[i]; j++)
                    {
                        if (GameDataManager.GetIsNewEquipment((PlayerCostumeController.EquipmentType)i, j))
                        {
                            isNew = true;
                            break;
                        }
                    }
                }
                notiImage.SetActive(isNew);
            }
        }
        else
        {
            AndroidBackButtonManager._sharedInstance._isEnabled = false;
            gameObject.SetActive(false);
        }
    }

    void GameOverBackButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");
        GoToMainButtonEvent(false);
    }

    /// <summary>
    /// Recharge time is stored as a string of seconds counted from DateTime ticks; if it is missing
    /// or fails to parse it stays 0, so the remaining time is negative and free gold is offered.
    /// </summary>
    void RefreshFreeGoldTime()
    {
        double rechargeTime = 0;
        double currentTime = 0;

        double.TryParse((string)GameDataManager.GetGameData(GameDataManager.GameDataID.FreeGoldRechargeTime), out rechargeTime);

        TimeSpan timeSpan = TimeSpan.FromTicks(System.DateTime.Now.Ticks);

        currentTime = timeSpan.TotalSeconds;

        double timeRemaining = rechargeTime - currentTime;

        
        if(timeRemaining < 0)
        {
            _isVideoAdReady = true;
            _freeGoldButton.interactable = true;
            _playButton.gameObject.SetActive(true);
            _disabledPlayButton.gameObject.SetActive(false);
            _remainTimeText.enabled = false;
        }
        else
        {
            // Hours are taken out only to get the minutes; the text shows minutes and seconds, so
            // 3725 seconds gives hour 1, min 2, sec 5 and shows "02:05".
            int hour = (int)timeRemaining / 3600;
            int min = ((int)timeRemaining - hour * 3600) / 60;
            int sec = (int)timeRemaining % 60;
            _remainTimeText.enabled = true;
            _remainTimeText.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
            _freeGoldButton.interactable = false;

            _playButton.gameObject.SetActive(false);
            _disabledPlayButton.gameObject.SetActive(true);
        }
    }

    void ChestOpenActionEndEvent()
    {
        SetOnOffGameOverUI(true);
    }

    /// <summary>
    /// The rewarded ad manager takes a success callback and a failure callback; only success
    /// changes game data.
    /// </summary>
    public void FreeGoldButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");

        RewardedAdManager.GetSharedInstace().ShowAd(
            () =>
            {
				Debug.Log("Ad Show Success");
				// The next free gold is set 7 minutes ahead, so the remaining time comes to about
				// 420 seconds and the text shows "07:00".
				TimeSpan currentTime = TimeSpan.FromTicks(DateTime.Now.AddMinutes(7).Ticks);
				double refreshTime = currentTime.TotalSeconds;
				GameDataManager.SetGameData(GameDataManager.GameDataID.FreeGoldRechargeTime, refreshTime.ToString());

				currentTime = TimeSpan.FromTicks(DateTime.Now.Ticks);
				double nowTime = currentTime.TotalSeconds;
				double timeRemaining = refreshTime - nowTime;

				int hour = (int)timeRemaining / 3600;
				int min = ((int)timeRemaining - hour * 3600) / 60;
				int sec = (int)timeRemaining % 60;
				_remainTimeText.enabled = true;
				_remainTimeText.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
				_freeGoldButton.interactable = false;

				_playButton.gameObject.SetActive(false);
				_disabledPlayButton.gameObject.SetActive(true);

				// The small chest goes through the same list and chest UI as earned chests; the
				// chest UI is opened with its second flag true, unlike the purchase path.
				PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Small);
				SetOnOffGameOverUI(false);
				GameUIController._sharedInstance._openChestUICtrl.SetOnOffOpenChestUI(true, true, ChestOpenActionEndEvent);
				_isVideoView = true;

				GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetFreeGoldChestFromAd, 1); 
			},
			() =>
			{
				GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
					LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"),
					LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"),
					null);
			});
    }
    
    /// <summary>
    /// Does not check gold itself; it relies on the buttons being non-interactable below 1000.
    /// </summary>
    public void GachaButtonEvent()
    {
        GameDataManager.AddAchievementCount(GameDataManager.AchievementID.BuyLargeChest, 1);

        // Gold is taken first so the button check below sees the new total, e.g. 2500 becomes 1500
        // and the buttons stay enabled, while 1500 becomes 500 and they are disabled.
        GameDataManager.AddGameData(GameDataManager.GameDataID.Gold, -1000);
        _goldText.text = ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold)).ToString();
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold) >= 1000)
        {
            _gachaButton.interactable = true;
            _chestGetButton.interactable = true;
        }
        else
        {
            _gachaButton.interactable = false;
            _chestGetButton.interactable = false;
        }
        
        // Records that a chest was bought on this screen for the analytics event sent on leaving.
        _isGacha = true;

        PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Large);
        SetOnOffGameOverUI(false);
        GameUIController._sharedInstance._openChestUICtrl.SetOnOffOpenChestUI(true, false, ChestOpenActionEndEvent);
    }
    void GoToMainButtonEvent(bool isRestart)
    {
        GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);

        // Send Result to Analytics
        string result = "Result";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Go To Main", !isRestart);
        UnityEngine.Analytics.Analytics.CustomEvent(result, eventData);

        // The callback is added before SaveGameData so the scene load waits for the save's end
        // callback, and a save that finishes inside the call is not missed.
        AuthorizeManager.GetSharedInstance().saveEndCallback += LoadGameScene;
        AuthorizeManager.GetSharedInstance().SaveGameData();

        // When no chest was bought, the "not bought" event is sent only if the player could have
        // afforded one.
        if (_isGacha == true)
        {
            string LargeChestResult = "Result";
            eventData = new Dictionary<string, object>();
            eventData.Add("Buy Large Chest", true);
            UnityEngine.Analytics.Analytics.CustomEvent(LargeChestResult, eventData);
        }
        else if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold) >= 1000)
        {
            string LargeChestResult = "Result";
            eventData = new Dictionary<string, object>();
            eventData.Add("Buy Large Chest", false);
            UnityEngine.Analytics.Analytics.CustomEvent(LargeChestResult, eventData);
        }

        if (_isVideoAdReady == true)
        {
            string LargeChestResult = "Adv";
            eventData = new Dictionary<string, object>();
            eventData.Add("Result Ad View", _isVideoView);
            UnityEngine.Analytics.Analytics.CustomEvent(LargeChestResult, eventData);
        }

        // Read elsewhere after the scene load to choose restart over returning to the main menu.
        PlayerPrefs.SetInt("IsRestart", isRestart ? 1 : 0);
    }

    void LoadGameScene()
    {
        // Reloads GameScene asynchronously for both the restart and the main-menu paths.
        Application.LoadLevelAsync("GameScene");
    }

    void Update()
    {
        // Refreshes roughly every 0.1 seconds while the object is active; unscaled time keeps the
        // countdown moving even when Time.timeScale is zero.
        if(_refreshTime < 0)
        {
            RefreshFreeGoldTime();
            _refreshTime = 0.1f;
        }
        else
        {
            _refreshTime -= Time.unscaledDeltaTime;
        }
    }
}
