/*
 * Drives the in-run HUD for the normal, boss, instant-dungeon and time-trial modes by reading
 * shared state from PlayerController, GameManager and BossStageController and writing it into
 * Inspector-assigned UI objects. Gameplay code calls the public Set/Play methods, and each one
 * either updates a widget at once or starts a coroutine that animates it over a fixed schedule.
 * Update repositions the monster info panels every frame and refreshes the minimap in Normal and
 * InstantDungeon modes. Chest pickups queue in a private list so that only one chest animation
 * plays at a time. Nearly every effect runs as a coroutine, so this object must be active when
 * those methods are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PlayUIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts reach the HUD through this field
    /// only while the object exists.
    /// </summary>
    public static PlayUIController _sharedInstance;

    /// <summary>
    /// A second canvas panel that is switched on and off together with this object, both in Awake
    /// and in SetOnOffPlayUI.
    /// </summary>
    public GameObject _dynamicCanvasPanelObj;

    public LevelUpUIController _levelUpUICtrl;

    public Button _touchCheckButton;
    public Button _pauseButton;
    public Button _timeTrialPauseButton;

    public GameObject _normalUpperUIImage;
    public GameObject _timeTrialUpperUIImage;

    public Image _hpGaugeForegroundImage;
    public Image _hpGaugeBackgroundImage;
    public Text _currentHpText;
    public Text _progressText;

    public Text _timeTrialRemainTimeText;
    public Text _timeTrialDistanceText;

    /// <summary>
    /// Indexed by (int) of the chest type, so the element order must match the ChestType enum
    /// order.
    /// </summary>
    public Text[] _chestCountText;
    public ParticleSystem _chestGetEffect;

    public Text _earnedGoldText;

    public RectTransform _comboTextUI;
    public RectTransform _goldBoostTextUI;
    public Text _comboText;
    public Text _goldBoostText;
    public Text _goldBoostPercentText;

    public Image _xpGaugeForegroundImage;
    public Text _levelText;

    public Image _bossStageLeftTurnUI;
    public Text _bossStageLeftTurnText;

    /// <summary>
    /// Six icons with fixed slots: 0 Attack, 1 Fatality, 2 Gold, 3 Xp, 4 Newbee, 5 FatalityDebuff.
    /// BuffIconTouchBeganEvent uses the same indices to pick its info text.
    /// </summary>
    public Image[] _shrineBuffIconImage;
    /// <summary>
    /// Indexed by position in the player's earned shrine list, not by shrine type. It is the target
    /// for the slide-in animation of the newest buff.
    /// </summary>
    public Transform[] _shrineBuffIconAnchor;
    public Transform _shrineBuffIconDefault;

    public Image _buffInfoUIImage;
    public Text _buffInfoText;

    public Image _minimapUI;
    /// <summary>
    /// Pool of minimap markers. SetMinimapInfo gives one to each upcoming tile and parks the unused
    /// ones off-screen at y 1000.
    /// </summary>
    public Image[] _minimapTileTypeImage;

    /// <summary>
    /// Update addresses indices 0 to 3, so at least four controllers must be assigned, one for each
    /// of the first four upcoming tiles.
    /// </summary>
    public MonsterInfoUIController[] _monsterInfoUICtrl;
    public GameOverUIController _gameOverUICtrl;

    //UI for TimeTrial
    public TimeTrialSlotUIController _timeTrialSlotUICtrl;

    public Image _damageEffectImage;

    public GameObject _fatalityEffectObj;
    public GameObject _haymakerEffectObj;

    public Text _attackTextEffect;
    public Text _damageTextEffect;
    public Text _lifeDrainTextEffect;
    public Text _hpRegenTextEffect;
    public Text _timeTrialBonusTimeTextEffect;

    public EarnedChestUIController _earnedChestUI;

    public GameObject _earnedMasterTicketUI;

    public Image _levelUpPopupUI;

    /// <summary>
    /// FIFO queue of chests waiting for the pickup animation. Index 0 is the chest being shown now.
    /// It is created in Start, so it exists only after the first activation.
    /// </summary>
    private List<TargetTileController.ChestType> _earnedChestList;

    public GameObject _tutorialUI;
    public GameObject _tutorialFingerUI;

    public Button _attackTutorialUI;

    public Text _framerateText;

    public GameObject _adBuffButton;
    /// <summary>
    /// Becomes true only in the rewarded-ad success callback. SetOnOffAdBuffUI(false) reports it to
    /// analytics.
    /// </summary>
    private bool _isAdBuffOn;

    public GameObject _attackUpUI;
    public MyRecordUIController _myRecordUICtrl;

    public ParticleSystem _comboLightingEffect;
    public ParticleSystem _goldBoostLightningEffect;
    public ParticleSystem _fatalityLightningEffect;

    public ParticleSystem _goldParticle;

    public Image[] _timeTrialGemImage;
    public Text[] _timeTrialGemCountText;

    public ParticleSystem _timeTrialGoldParticle;
    public Text _timeTrialGoldText;
    public Image _timeTrialGoldImage;
    #region INIT
    /// <summary>
    /// Awake runs while the object is still active, so the singleton is registered before both
    /// panels are hidden. Start is therefore delayed until SetOnOffPlayUI first enables the object.
    /// </summary>
    void Awake()
    {
        _sharedInstance = GetComponent<PlayUIController>();

        gameObject.SetActive(false);
        _dynamicCanvasPanelObj.SetActive(false);

        // Zeroes the anchored positions so that both panels sit at their canvas anchors whatever
        // offset they were given in the editor.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        _dynamicCanvasPanelObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Runs on the first activation, not at scene load. Button listeners and the chest queue do not
    /// exist until the HUD has been shown once.
    /// </summary>
    void Start()
    {
        _pauseButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            // In non-time-trial modes the pause button opens the quest UI, passing true for both
            // flags.
            GameUIController._sharedInstance._questUICtrl.SetOnOffQuestUI(true, true);
        });
        _timeTrialPauseButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            // Freezes scaled time while the exit popup is open. Each of the two popup callbacks
            // sets timeScale back to 1.
            Time.timeScale = 0;
            GameUIController._sharedInstance._popupUICtrl.SetOnSelectPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TEXT"), GoToMainOkButtonEvent, TimeTrialPauseCancelEvent);
        });
        // The clickable part is a child named "Button", so the rename-sensitive path lookup must
        // match the prefab hierarchy.
        _adBuffButton.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // The first lambda runs only when the rewarded ad completes and grants the buff. The
            // second shows a "no ad available" popup and changes no state.
            RewardedAdManager.GetSharedInstace().ShowAd(() => {          
                _isAdBuffOn = true;
                Analytics.CustomEvent("Adv", new Dictionary<string, object>
                {
                    {"Game Buff Ad View", true}
                });
                // Disabling the button before the slide-out animation means a second tap during
                // the animation cannot start another ad.
                _adBuffButton.transform.Find("Button").GetComponent<Button>().interactable = false;
                SetOnOffAdBuffUI(false);

                // The buff itself is applied 0.1 s later in AdBuffCoroutine, after the slide-out
                // animation has started.
                StartCoroutine(AdBuffCoroutine());
            }, () => {
                GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"));
            });
            });
        _attackTutorialUI.onClick.AddListener(() =>
        {
            SetOnOffAttackTutorialUI(false);
        });

        _earnedChestList = new List<TargetTileController.ChestType>();
    }
    #endregion
    #region BUTTON_EVENT
    /// <summary>
    /// Cancel path of the time-trial exit popup. It only resumes time, and the run continues where
    /// it froze.
    /// </summary>
    private void TimeTrialPauseCancelEvent()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Confirm path of the exit popup. It shows the loading screen and restores timeScale before
    /// reloading "GameScene". Time.timeScale is global, so a 0 left here would carry into the new
    /// scene.
    /// </summary>
    private void GoToMainOkButtonEvent()
    {
        GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);

        Time.timeScale = 1;
        
        Application.LoadLevelAsync("GameScene");
    }
    #endregion

    #region PLAY_UI

    /// <summary>
    /// Single entry point for showing or hiding the HUD. Turning it on also refreshes the HP bar
    /// and picks the upper UI variant for the current game mode.
    /// </summary>
    public void SetOnOffPlayUI(bool isOn)
    {
        gameObject.SetActive(isOn);
        _dynamicCanvasPanelObj.SetActive(isOn);

        if (isOn)
        {
            // The same value is passed as both max and current HP, so the bar starts full at 264
            // px.
            SetPlayerHp(PlayerController._sharedInstance._playerHp, PlayerController._sharedInstance._playerHp);

            if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
            {
                // AwakeTimeAttack is called only here, on show, in time-trial mode. The countdown
                // coroutine starts in the same step.
                AuthorizeManager.GetSharedInstance().AwakeTimeAttack();

                _timeTrialUpperUIImage.SetActive(true);
                _normalUpperUIImage.SetActive(false);

                StartCoroutine(RefreshTimeTrialUI());
            }
            else
            {
                _timeTrialUpperUIImage.SetActive(false);
                _normalUpperUIImage.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs for one frame, yields, then starts a fresh copy of itself, so the countdown advances
    /// once per frame while the object stays active. Deactivating the object stops the chain.
    /// </summary>
    private IEnumerator RefreshTimeTrialUI()
    {
        float remainTime = GameManager._sharedIntance._timeTrialRemainTime;

        // Negative remaining time is shown as "0s" rather than a negative value. Otherwise it
        // shows two decimals, for example 7.456 gives "7.46s".
        _timeTrialRemainTimeText.text = remainTime < 0 ? "0s" : remainTime.ToString("F2") + "s";
        _timeTrialDistanceText.text = PlayerController._sharedInstance.transform.position.z.ToString("F2") + "m";

        // The text turns red once 10 s or less remain. At exactly 10.0 it is already red.
        if (remainTime > 10)
        {
            _timeTrialRemainTimeText.color = Color.white;
        }
        else
        {
            _timeTrialRemainTimeText.color = Color.red;
        }

        // The shared remaining time is decremented here with scaled deltaTime. With Time.timeScale
        // at 0, during the exit popup, deltaTime is 0 and the clock does not move.
        GameManager._sharedIntance._timeTrialRemainTime -= Time.deltaTime;
        // Run duration accumulates only while time remains, so it stops growing once the countdown
        // reaches zero.
        if (GameManager._sharedIntance._timeTrialRemainTime > 0)
        {
            PlayerController._sharedInstance._timeTrialDuration += Time.deltaTime;
            Debug.Log(PlayerController._sharedInstance._timeTrialDuration);
        }

        yield return null;
        StartCoroutine(RefreshTimeTrialUI());
    }

    /// <summary>
    /// Applies the ad reward after a short delay. It inserts an Xp shrine at the head of the earned
    /// list, enables a 2x XP bonus and redraws the buff icons with the slide-in animation.
    /// </summary>
    private IEnumerator AdBuffCoroutine()
    {
        yield return new WaitForSeconds(0.1f);

        // Counts as a GetShrine quest step only when the current quest wants an Xp shrine, the
        // same way a real Xp shrine pickup would.
        if (GameDataManager.GetQuestShrineType() == TargetTileController.ShrineType.Xp)
        {
            GameUIController._sharedInstance._questUICtrl.ProcessQuestClear(GameManager.QuestType.GetShrine, 1);
        }

        // Inserting at index 0 makes this the newest buff, which SetBuffIconUI(true) animates into
        // anchor slot 0.
        PlayerController._sharedInstance._earnedShrineList.Insert(0, TargetTileController.ShrineType.Xp);
        PlayerController._sharedInstance._isXpBonus = true;
        PlayerController._sharedInstance._xpBonus = 2f;

        SetBuffIconUI(true);

        AudioManager.GetSharedInstance().PlayAudioSource("Shrine Get");
    }

    public void SetOnOffLevelUpPopupUI(bool isOn, int level)
    {
        _levelUpPopupUI.gameObject.SetActive(isOn);
        // The level label is rebuilt every call, hide calls included, so the level argument is
        // required even when isOn is false.
        _levelUpPopupUI.transform.Find("LevelText").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString("LVUP_LEVEL") + " " + level;
    }

    /// <summary>
    /// Does nothing in time-trial mode, so the ad buff offer never appears or logs analytics there.
    /// </summary>
    public void SetOnOffAdBuffUI(bool isOn)
    {
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
        {
            return;
        }

        if (isOn)
        {
            _adBuffButton.gameObject.SetActive(true);
            // The button is activated at once but slides in 1 s later through AdBuffUICoroutine.
            StartCoroutine(AdBuffUICoroutine(true));
        }
        else
        {
            // Every hide call sends an analytics event with the current _isAdBuffOn, whether or
            // not the player watched the ad.
            Analytics.CustomEvent("Adv", new Dictionary<string, object>
            {
                {"Game Buff Ad View", _isAdBuffOn}
            });

            // The out animation plays only when the button is visible in the hierarchy. This
            // avoids starting a coroutine for a button that was never shown.
            if (_adBuffButton.activeInHierarchy)
            {
                StartCoroutine(AdBuffUICoroutine(false));
            }
        }
    }

    /// <summary>
    /// The delay is 1 s for the in animation and 0 s for the out animation. Both clips must exist
    /// on the button's Animation component under these exact names.
    /// </summary>
    private IEnumerator AdBuffUICoroutine(bool isOn)
    {
        yield return new WaitForSeconds(isOn ? 1 : 0);
        _adBuffButton.GetComponent<Animation>().Play(isOn ? "BuffAdUIInAnimation" : "BuffAdUIOutAnimation");
    }

    public void SetOnOffAttackTutorialUI(bool isOn)
    {
        if (isOn)
        {
            _attackTutorialUI.gameObject.SetActive(true);
        }
        else
        {
            // Time is restored before the 1 s wait. WaitForSeconds uses scaled time and would
            // never finish at timeScale 0.
            Time.timeScale = 1;
            // Making the button non-interactable first means repeated taps during the one-second
            // fade cannot call ProgressTutorial more than once.
            _attackTutorialUI.interactable = false;
            StartCoroutine(AttackTutorialUIOffCoroutine());
        }
    }

    private IEnumerator AttackTutorialUIOffCoroutine()
    {
        yield return new WaitForSeconds(1f);
        _attackTutorialUI.gameObject.SetActive(false);
        // The tutorial advances only after the prompt is hidden, so the next step starts with this
        // prompt already gone.
        GameManager._sharedIntance.ProgressTutorial();
    }

    public void PlayTutorialUI(int index, float delay)
    {
        _tutorialUI.gameObject.SetActive(false); //Because of tutorial delay
        StartCoroutine(PlayTutorialUICoroutine(index, delay));
    }
    /// <summary>
    /// After the delay it shows the prompt and loads the localized line at _tutorialScript[index].
    /// For example, index 3 shows the finger and the fourth script entry.
    /// </summary>
    private IEnumerator PlayTutorialUICoroutine(int index, float delay)
    {
        yield return new WaitForSeconds(delay);

        _tutorialUI.gameObject.SetActive(true);

        // Only steps 0, 3, 4, 6 and 7 turn the finger on. Other steps leave it as it was, and only
        // StopTutorialUI hides it.
        if (index == 0 || index == 3 || index == 4 || index == 6 || index == 7)
        {
            _tutorialFingerUI.gameObject.SetActive(true);
        }

        Text tutorialText = _tutorialUI.transform.Find("Text").GetComponent<Text>();
        LocalizationManager.GetSharedInstance().SetLabelLocalization(Constants._tutorialScript[index], false, ref tutorialText);
    }

    public void StopTutorialUI()
    {
        _tutorialUI.gameObject.SetActive(false);
        _tutorialFingerUI.gameObject.SetActive(false);
    }

    public void PlayGetMasterTicketUI(int count)
    {
        StartCoroutine(GetMasterTicketCoroutine(count));
    }

    /// <summary>
    /// Pops the ticket panel from scale 0 to 1 in 0.3 s, holds it for 1.5 s, then shrinks it back
    /// to 0. The object stays active at zero scale afterward.
    /// </summary>
    private IEnumerator GetMasterTicketCoroutine(int count)
    {
        _earnedMasterTicketUI.gameObject.SetActive(true);
        _earnedMasterTicketUI.transform.localScale = Vector3.zero;

        _earnedMasterTicketUI.transform.Find("RewardBackgroundImage/RewardText").GetComponent<Text>().text = "x " + count;

        iTween.ScaleTo(_earnedMasterTicketUI.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(1.5f);

        iTween.ScaleTo(_earnedMasterTicketUI.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// Queues the chest. An animation starts only when the queue goes from empty to one item. Later
    /// pickups wait, and GetChestUIAction starts each one after the previous finishes.
    /// </summary>
    public void PlayGetChestUI(TargetTileController.ChestType chestType)
    {
        _earnedChestList.Add(chestType);

        if (_earnedChestList.Count == 1)
        {
            StartCoroutine(GetChestUIAction(_earnedChestList[0]));
        }
    }

    /// <summary>
    /// Always shows the queue head. The chestType argument is used only to pick the counter slot,
    /// and the caller always passes the head, so the two match.
    /// </summary>
    private IEnumerator GetChestUIAction(TargetTileController.ChestType chestType)
    {
        _earnedChestUI.SetChestType(_earnedChestList[0]);
        _earnedChestUI.gameObject.SetActive(true);
        _earnedChestUI.transform.localScale = Vector3.zero;
        iTween.ScaleTo(_earnedChestUI.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(1.5f);

        // A copy of the chest image is flown to the counter because the popup itself is hidden
        // right away. The copy is destroyed after 0.8 s, 0.2 s after its 0.6 s flight ends.
        GameObject tempImage = Instantiate(_earnedChestUI._earnedChestImage.gameObject);
        // Parenting to the grandparent keeps the copy outside the popup, which is deactivated
        // below, so it stays visible during the flight.
        tempImage.transform.SetParent(_earnedChestUI._earnedChestImage.transform.parent.parent);
        tempImage.transform.position = _earnedChestUI._earnedChestImage.transform.position;
        tempImage.GetComponent<Image>().rectTransform.localScale = Vector3.one;
        Destroy(tempImage.gameObject, 0.8f);
        iTween.MoveTo(tempImage.gameObject, iTween.Hash("position", _chestCountText[(int)chestType].transform.parent.position, "time", 0.6f, "easetype", iTween.EaseType.easeInQuad.ToString()));

        _earnedChestUI.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.6f);

        AudioManager.GetSharedInstance().PlayAudioSource("Chest Get");

        // The single pickup effect is reparented under the target counter and placed at local z -1
        // so it plays on top of that slot.
        _chestGetEffect.transform.parent = _chestCountText[(int)chestType].transform.parent;
        _chestGetEffect.transform.localPosition = new Vector3(0, 0, -1);
        _chestGetEffect.Play();
        
        int count = 0;

        // The counter shows the player's full tally for this type from PlayerController's list,
        // not the number of items in this UI queue. For example, three Gold chests owned gives
        // "x3".
        foreach (TargetTileController.ChestType c in PlayerController._sharedInstance._earnedChestList)
        {
            if (c == chestType)
            {
                count++;
            }
        }

        _chestCountText[(int)chestType].text = "x" + count;

        // The head is removed only after its counter is updated. PlayGetChestUI sees Count == 1
        // again only once the queue has fully drained.
        _earnedChestList.RemoveAt(0);

        yield return new WaitForSeconds(0.1f);

        // After a 0.1 s gap the next queued chest starts, which chains the whole queue one item at
        // a time.
        if (_earnedChestList.Count > 0)
        {
            StartCoroutine(GetChestUIAction(_earnedChestList[0]));
        }
    }

    public void SetOnOffAttackUpUI(bool isOn, int currAttact = 0, int targetAttack = 0)
    {
        if (isOn)
        {
            StartCoroutine(AttackUpCoroutine(currAttact, targetAttack));
        }
        else
        {
            _attackUpUI.SetActive(false);
        }
    }

    /// <summary>
    /// Counts the label from currAttack to targetAttack over about one second, using elapsed time
    /// as the lerp factor. For example, 10 to 20 shows 15 at 0.5 s. The final value is set exactly
    /// after the loop.
    /// </summary>
    private IEnumerator AttackUpCoroutine(int currAttack, int targetAttack)
    {
        Text attackText = _attackUpUI.transform.Find("Text").GetComponent<Text>();

        attackText.text = currAttack.ToString();

        _attackUpUI.SetActive(true);

        float duration = 0;
        while (duration < 1)
        {
            float displayAttack = Mathf.Lerp(currAttack, targetAttack, duration);
            attackText.text = ((int)displayAttack).ToString();
            duration += Time.deltaTime;
            yield return null;
        }

        attackText.text = targetAttack.ToString();
    }

    public void PlayFatalityTextEffect(Vector3 lightningEffectPos, bool isHaymaker)
    {
        StartCoroutine(FatalityTextEffectAction(isHaymaker));
    }

    /// <summary>
    /// Both branches run the same timed sequence and differ only in which impact object and
    /// animation clip they use. The whole run takes 0.032 + 0.02 + 0.48 + 0.02 + 0.48 = 1.032 s
    /// before the object is hidden.
    /// </summary>
    private IEnumerator FatalityTextEffectAction(bool isHaymaker)
    {
        if (isHaymaker)
        {
            _haymakerEffectObj.SetActive(true);
            _haymakerEffectObj.GetComponent<Animation>().Play("Ingame_Impact_1");

            yield return new WaitForSeconds(0.032f);

            // The lightning is aimed at the combo effect, and its particle length is set to twice
            // the distance between them so the bolt reaches its target.
            _fatalityLightningEffect.transform.LookAt(_comboLightingEffect.transform.position);
            _fatalityLightningEffect.GetComponent<ParticleSystemRenderer>().lengthScale = Vector3.Distance(_comboLightingEffect.transform.position, _fatalityLightningEffect.transform.position) * 2;
            _fatalityLightningEffect.Play();

            yield return new WaitForSeconds(0.02f);

            // The combo flash is placed 12 units plus half the combo text's preferred width to the
            // right, so it follows the text as the number gets wider.
            _comboLightingEffect.transform.localPosition = new Vector3(12 + _comboText.preferredWidth * 0.5f, _comboLightingEffect.transform.localPosition.y, -10);
            _comboLightingEffect.Play();

            yield return new WaitForSeconds(0.48f);

            // The same lightning system is then re-aimed at the gold boost effect and stretched
            // the same way for the second strike.
            _fatalityLightningEffect.transform.LookAt(_goldBoostLightningEffect.transform.position);
            _fatalityLightningEffect.GetComponent<ParticleSystemRenderer>().lengthScale = Vector3.Distance(_goldBoostLightningEffect.transform.position, _fatalityLightningEffect.transform.position) * 2;
            _fatalityLightningEffect.Play();

            yield return new WaitForSeconds(0.02f);

            _goldBoostLightningEffect.transform.localPosition = new Vector3(12 + _goldBoostText.preferredWidth * 0.5f, _goldBoostLightningEffect.transform.localPosition.y, -10);
            _goldBoostLightningEffect.Play();

            yield return new WaitForSeconds(0.48f);

            _haymakerEffectObj.SetActive(false);
        }
        else
        {
            _fatalityEffectObj.SetActive(true);
            _fatalityEffectObj.GetComponent<Animation>().Play("Ingame_Impact_0");

            yield return new WaitForSeconds(0.032f);

            _fatalityLightningEffect.transform.LookAt(_comboLightingEffect.transform.position);
            _fatalityLightningEffect.GetComponent<ParticleSystemRenderer>().lengthScale = Vector3.Distance(_comboLightingEffect.transform.position, _fatalityLightningEffect.transform.position) * 2;
            _fatalityLightningEffect.Play();

            yield return new WaitForSeconds(0.02f);

            _comboLightingEffect.transform.localPosition = new Vector3(12 + _comboText.preferredWidth * 0.5f, _comboLightingEffect.transform.localPosition.y, -10);
            _comboLightingEffect.Play();

            yield return new WaitForSeconds(0.48f);
            _fatalityLightningEffect.transform.LookAt(_goldBoostLightningEffect.transform.position);
            _fatalityLightningEffect.GetComponent<ParticleSystemRenderer>().lengthScale = Vector3.Distance(_goldBoostLightningEffect.transform.position, _fatalityLightningEffect.transform.position) * 2;
            _fatalityLightningEffect.Play();

            yield return new WaitForSeconds(0.02f);

            _goldBoostLightningEffect.transform.localPosition = new Vector3(12 + _goldBoostText.preferredWidth * 0.5f, _goldBoostLightningEffect.transform.localPosition.y, -10);
            _goldBoostLightningEffect.Play();

            yield return new WaitForSeconds(0.48f);

            _fatalityEffectObj.SetActive(false);
        }
    }

    public void PlayLifeDrainTextEffect(int amount)
    {
        StartCoroutine(LifeDrainTextEffectAction(amount));
    }

    /// <summary>
    /// Places "+amount" 100 canvas units above the player, tweens its local y to -50 over 1 s,
    /// fades it out from 0.7 s to 1.0 s, then hides it.
    /// </summary>
    private IEnumerator LifeDrainTextEffectAction(int amount)
    {
        _lifeDrainTextEffect.text = "+" + amount;
        _lifeDrainTextEffect.gameObject.SetActive(true);
        // UIHelper.WorldToCanvas converts the player's world position into this text's canvas
        // space before the 100-unit lift is added.
        _lifeDrainTextEffect.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_lifeDrainTextEffect.canvas, PlayerController._sharedInstance.transform.position) + new Vector2(0, 100);

        iTween.MoveTo(_lifeDrainTextEffect.gameObject, iTween.Hash("y", -50f, "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
        yield return new WaitForSeconds(0.7f);

        _lifeDrainTextEffect.CrossFadeAlpha(0, 0.3f, false);
        yield return new WaitForSeconds(0.3f);

        _lifeDrainTextEffect.gameObject.SetActive(false);
    }

    public void PlayHpRegenTextEffect(int amount)
    {
        StartCoroutine(HpRegenTextEffectAction(amount));
    }

    /// <summary>
    /// Same timing as the life drain text, but the tween target is local y -100.
    /// </summary>
    private IEnumerator HpRegenTextEffectAction(int amount)
    {
        _hpRegenTextEffect.text = "+" + amount;
        _hpRegenTextEffect.gameObject.SetActive(true);
        _hpRegenTextEffect.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_hpRegenTextEffect.canvas, PlayerController._sharedInstance.transform.position) + new Vector2(0, 100);

        iTween.MoveTo(_hpRegenTextEffect.gameObject, iTween.Hash("y", -100f, "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
        yield return new WaitForSeconds(0.7f);

        _hpRegenTextEffect.CrossFadeAlpha(0, 0.3f, false);
        yield return new WaitForSeconds(0.3f);

        _hpRegenTextEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// The bar width scales from a full 264 px. For example, maxHp 200 and hp 50 give ratio 0.25,
    /// so 66 px. The foreground snaps to that width, and the background follows later through
    /// HpGaugeActionCoroutine.
    /// </summary>
    public void SetPlayerHp(int maxHp, int hp)
    {
        float ratio = hp / (float)maxHp;

        _hpGaugeForegroundImage.rectTransform.sizeDelta = new Vector2(264 * ratio, 16);
        _currentHpText.text = hp + "/" + maxHp;

        StartCoroutine(HpGaugeActionCoroutine(264 * ratio));
    }

    /// <summary>
    /// Waits 1 s, then shrinks the background bar toward the target each frame by a
    /// frame-rate-scaled lerp, stopping within 0.1 px and snapping to it. The loop only shrinks, so
    /// a higher target is not reached here.
    /// </summary>
    private IEnumerator HpGaugeActionCoroutine(float targetValue)
    {
        yield return new WaitForSeconds(1);

        while (_hpGaugeBackgroundImage.rectTransform.sizeDelta.x > targetValue + 0.1f)
        {
            _hpGaugeBackgroundImage.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(_hpGaugeBackgroundImage.rectTransform.sizeDelta.x, targetValue, Time.deltaTime * 3), 16);
            yield return null;
        }

        _hpGaugeBackgroundImage.rectTransform.sizeDelta = new Vector2(targetValue, 16);
    }


    public void PlayTimeTrialBonusTimeTextEffect(float bonusTime)
    {
        StartCoroutine(TimeTrialBonusTimeTextEffectAction(bonusTime));
    }

    /// <summary>
    /// Same float-and-fade timing as the other text effects, but the text rises to local y 100. The
    /// bonus is printed with its default float formatting, for example 2.5 gives "+2.5 sec".
    /// </summary>
    private IEnumerator TimeTrialBonusTimeTextEffectAction(float bonusTime)
    {
        _timeTrialBonusTimeTextEffect.text = "+" + bonusTime + " sec";
        _timeTrialBonusTimeTextEffect.gameObject.SetActive(true);
        _timeTrialBonusTimeTextEffect.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_timeTrialBonusTimeTextEffect.canvas, PlayerController._sharedInstance.transform.position) + new Vector2(0, 100);

        iTween.MoveTo(_timeTrialBonusTimeTextEffect.gameObject, iTween.Hash("y", 100f, "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
        yield return new WaitForSeconds(0.7f);

        _timeTrialBonusTimeTextEffect.CrossFadeAlpha(0, 0.3f, false);
        yield return new WaitForSeconds(0.3f);

        _timeTrialBonusTimeTextEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// index selects the gem slot in _timeTrialGemCountText, and the count is printed as "x"
    /// followed by the number.
    /// </summary>
    public void SetTimeTrialGemUI(int index, int count)
    {
        _timeTrialGemCountText[index].text = "x" + count.ToString();
    }

    /// <summary>
    /// Stopping by name works only because MinimapOnCoroutine is also started by name. Repeated
    /// calls therefore never run two slide-ins at once.
    /// </summary>
    public void SetOnOffMinimap(bool isOn)
    {
        StopCoroutine("MinimapOnCoroutine");

        if (isOn)
        {
            _minimapUI.gameObject.SetActive(true);
            StartCoroutine("MinimapOnCoroutine");
        }
        else
        {
            // When hidden, the minimap is parked at x -50, so the next show slides it in from the
            // same place.
            _minimapUI.rectTransform.anchoredPosition = new Vector2(-50, _minimapUI.rectTransform.anchoredPosition.y);
            _minimapUI.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lerps x toward 47, beyond the 46 stop point, so the loop ends in finite time. It then snaps
    /// to exactly 46.
    /// </summary>
    private IEnumerator MinimapOnCoroutine()
    {
        while (_minimapUI.rectTransform.anchoredPosition.x < 46)
        {
            _minimapUI.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(_minimapUI.rectTransform.anchoredPosition.x, 47, Time.deltaTime * 20), _minimapUI.rectTransform.anchoredPosition.y);
            yield return null;
        }

        _minimapUI.rectTransform.anchoredPosition = new Vector2(46, _minimapUI.rectTransform.anchoredPosition.y);
    }

    /// <summary>
    /// Places one marker for each upcoming tile, by the tile's distance ahead of the player, and
    /// picks its sprite by tile type. Markers with no tile left are parked at y 1000.
    /// </summary>
    public void SetMinimapInfo()
    {
        float playerPos = PlayerController._sharedInstance.transform.position.z;

        List<Transform> tileList = GameManager._sharedIntance.GetTileTransform();

        int imageIndex = 0;
        int i = 0;

        while (imageIndex < _minimapTileTypeImage.Length)
        {
            if (i < tileList.Count)
            {
                float tilePos = tileList[i].transform.position.z;

                // 50 world units of distance map to 535 minimap units. For example, a tile 25
                // units ahead is drawn at y 267.5, and one behind the player gets a negative y.
                float displayedPos = ((tilePos - playerPos) / 50.0f) * 535;
                _minimapTileTypeImage[imageIndex].rectTransform.anchoredPosition = new Vector3(0, displayedPos, 0);

                TargetTileController targetTileCtrl = tileList[i].GetComponent<TargetTileController>();

                switch (targetTileCtrl._tileType)
                {
                    case TargetTileController.TileType.Shrine:
                        {
                            // Shrine, chest, portal, key and wheel tiles advance i here and again
                            // after the switch, so the list entry after each of them gets no
                            // marker of its own. Waypoint and monster tiles advance i only once.
                            i++;
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(1, true);
                            break;
                        }
                    case TargetTileController.TileType.Chest:
                        {
                            i++;
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(3, true);
                            break;
                        }
                    case TargetTileController.TileType.Waypoint:
                        {
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(2, true);
                            break;
                        }
                    case TargetTileController.TileType.Portal:
                        {
                            i++;
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(4, true);
                            break;
                        }
                    case TargetTileController.TileType.KeyTile:
                        {
                            i++;
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(5, true);
                            break;
                        }
                    case TargetTileController.TileType.WheelOfFortune:
                        {
                            i++;
                            _minimapTileTypeImage[imageIndex].enabled = true;
                            _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(6, true);
                            break;
                        }
                    case TargetTileController.TileType.MonsterTile:
                        {
                            // A monster tile whose monster has 0 HP or less has its marker
                            // disabled but still keeps its position slot.
                            if (targetTileCtrl._monsterObj.GetComponent<MonsterController>()._hp <= 0)
                            {
                                _minimapTileTypeImage[imageIndex].enabled = false;
                            }
                            else
                            {
                                _minimapTileTypeImage[imageIndex].enabled = true;
                                _minimapTileTypeImage[imageIndex].GetComponent<SpriteChangeController>().SetSprite(0, true);
                            }
                            break;
                        }
                    // Tile types not listed here keep whatever enabled state and sprite the marker
                    // had from the previous call.
                    default:
                        break;
                }
                imageIndex++;
                i++;
            }
            else
            {
                // Markers with no tile are moved off-screen rather than disabled, so the enabled
                // state from the last tile they showed stays.
                _minimapTileTypeImage[imageIndex].rectTransform.anchoredPosition = new Vector3(0, 1000, 0);
                imageIndex++;
            }
        }
    }

    /// <summary>
    /// Hides all six icons, then shows one for each entry in the player's earned shrine list,
    /// stacking them by list position. When isGetAction is true, the entry at index 0 (the newest,
    /// since callers insert at the head) slides in from the default point instead of snapping.
    /// </summary>
    public void SetBuffIconUI(bool isGetAction)
    {
        for (int i = 0; i < _shrineBuffIconImage.Length; i++)
        {
            _shrineBuffIconImage[i].gameObject.SetActive(false);
        }

        // Each shrine type has one icon, so if a type appears more than once in the list, its icon
        // ends at the later slot.
        for (int i = 0; i < PlayerController._sharedInstance._earnedShrineList.Count; i++)
        {
            TargetTileController.ShrineType type = PlayerController._sharedInstance._earnedShrineList[i];
            switch (type)
            {
                case TargetTileController.ShrineType.Attack:
                    _shrineBuffIconImage[0].gameObject.SetActive(true);

                    _shrineBuffIconImage[0].transform.Find("Text").GetComponent<Text>().text = PlayerController._sharedInstance._attackBonusCount.ToString();

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[0].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[0].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        // Slot positions step down by 100 from y -190. For example, list index 2
                        // is placed at (-40, -390).
                        _shrineBuffIconImage[0].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
                case TargetTileController.ShrineType.Fatality:
                    _shrineBuffIconImage[1].gameObject.SetActive(true);

                    _shrineBuffIconImage[1].transform.Find("Text").GetComponent<Text>().text = PlayerController._sharedInstance._fatalityBonusCount.ToString();

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[1].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[1].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        _shrineBuffIconImage[1].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
                case TargetTileController.ShrineType.Gold:
                    _shrineBuffIconImage[2].gameObject.SetActive(true);

                    _shrineBuffIconImage[2].transform.Find("Text").GetComponent<Text>().text = PlayerController._sharedInstance._goldBonusCount.ToString();

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[2].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[2].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        _shrineBuffIconImage[2].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
                case TargetTileController.ShrineType.Xp:
                    _shrineBuffIconImage[3].gameObject.SetActive(true);

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[3].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[3].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        _shrineBuffIconImage[3].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
                case TargetTileController.ShrineType.Newbee:
                    _shrineBuffIconImage[4].gameObject.SetActive(true);

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[4].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[4].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        _shrineBuffIconImage[4].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
                case TargetTileController.ShrineType.FatalityDebuff:
                    _shrineBuffIconImage[5].gameObject.SetActive(true);
                    // The debuff icon shows the same _fatalityBonusCount that the Fatality icon
                    // uses.
                    _shrineBuffIconImage[5].transform.Find("Text").GetComponent<Text>().text = PlayerController._sharedInstance._fatalityBonusCount.ToString();

                    if (isGetAction && i == 0)
                    {
                        _shrineBuffIconImage[5].transform.position = _shrineBuffIconDefault.position;
                        iTween.MoveTo(_shrineBuffIconImage[5].gameObject, iTween.Hash("position", _shrineBuffIconAnchor[i].position, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                    }
                    else
                    {
                        _shrineBuffIconImage[5].rectTransform.anchoredPosition = new Vector2(-40, -190 - (i * 100));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps at most one Newbee entry. Adding inserts it at the head with the slide-in animation
    /// and sound, and removing redraws the icons without animation. Calls that would change nothing
    /// are ignored.
    /// </summary>
    public void SetOnOffNewbeeBuffIcon(bool isOn)
    {
        if (isOn)
        {
            if (!PlayerController._sharedInstance._earnedShrineList.Contains(TargetTileController.ShrineType.Newbee))
            {
                PlayerController._sharedInstance._earnedShrineList.Insert(0, TargetTileController.ShrineType.Newbee);
                SetBuffIconUI(true);

                AudioManager.GetSharedInstance().PlayAudioSource("Shrine Get");
            }
        }
        else
        {
            if (PlayerController._sharedInstance._earnedShrineList.Contains(TargetTileController.ShrineType.Newbee))
            {
                PlayerController._sharedInstance._earnedShrineList.Remove(TargetTileController.ShrineType.Newbee);

                SetBuffIconUI(false);
            }
        }
    }

    /// <summary>
    /// Shows the info panel at x -184, level with the touched icon. The index must follow the
    /// _shrineBuffIconImage slot order. Any other index leaves the previous text in place.
    /// </summary>
    public void BuffIconTouchBeganEvent(int buffIconIndex)
    {
        _buffInfoUIImage.gameObject.SetActive(true);
        _buffInfoUIImage.rectTransform.anchoredPosition = new Vector2(-184, _shrineBuffIconImage[buffIconIndex].rectTransform.anchoredPosition.y);

        switch(buffIconIndex)
        {
            case 0:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_POWERSHRINE");
                break;
            case 1:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_FATALSHRINE");
                break;
            case 2:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_GOLESHRINE");
                break;
            case 3:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_EXPSHRINE");
                break;
            case 4:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_NEWBIE");
                break;
            case 5:
                _buffInfoText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_FATALDEBUFF");
                break;
        }
    }

    public void BuffIconTouchEndEvent(int buffIconIndex)
    {
        _buffInfoUIImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the XP bar by progress within the current level. For example, if level 3 starts at 100
    /// XP, level 4 at 250, and the player has 175, the bar is 75/150 of 250 px, so 125 px. The
    /// character level must be at least 1 for the lower index to be valid.
    /// </summary>
    public void SetPlayerExp()
    {
        PlayerParameterController paramCtrl = PlayerController._sharedInstance.GetComponent<PlayerParameterController>();

        long levelWidth = Constants._requiredExp[paramCtrl._characterLevel] - Constants._requiredExp[paramCtrl._characterLevel - 1];
        long currentHave = (long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp) - Constants._requiredExp[paramCtrl._characterLevel - 1];

        _xpGaugeForegroundImage.rectTransform.sizeDelta = new Vector2(250.0f * (currentHave * 1f / levelWidth), 7.0f);

        // At the level cap the label reads "MAX", though the bar width is still computed from the
        // same table.
        if (paramCtrl._characterLevel == Constants._levelLimit)
        {
            _levelText.text = "MAX";
        }
        else
        {
            _levelText.text = "" + paramCtrl._characterLevel;
        }
    }

    public void SetBossLeftTurnUI(int turn)
    {
        // The label shows 6 minus the given turn. For example, turn 2 displays "4".
        _bossStageLeftTurnText.text = (6 - turn).ToString();
    }

    public void SetOnOffBossLeftTurnUI(bool isOn)
    {
        StartCoroutine(BossLeftTurnUIActionCoroutine(isOn));
    }

    /// <summary>
    /// Showing drops the panel from y 90 toward -101 until it passes -100, then snaps to -100.
    /// Hiding resets it to 90 before deactivating it, so the next show starts from the top again.
    /// </summary>
    private IEnumerator BossLeftTurnUIActionCoroutine(bool isOn)
    {
        if (isOn)
        {
            _bossStageLeftTurnUI.gameObject.SetActive(true);
            _bossStageLeftTurnUI.rectTransform.anchoredPosition = new Vector2(0, 90);

            while (_bossStageLeftTurnUI.rectTransform.anchoredPosition.y > -100)
            {
                _bossStageLeftTurnUI.rectTransform.anchoredPosition = new Vector2(0, Mathf.Lerp(_bossStageLeftTurnUI.rectTransform.anchoredPosition.y, -101, Time.deltaTime * 15));
                // Each step waits for one deltaTime of scaled time, so the drop pauses while
                // timeScale is 0.
                yield return new WaitForSeconds(Time.deltaTime);
            }

            _bossStageLeftTurnUI.rectTransform.anchoredPosition = new Vector2(0, -100);
        }
        else
        {
            _bossStageLeftTurnUI.rectTransform.anchoredPosition = new Vector2(0, 90);
            _bossStageLeftTurnUI.gameObject.SetActive(false);
        }
    }

    public void SetProgressUI()
    {
        // Outside Normal mode, progress is counted from the mode's start tile, with +1 so that
        // tile shows as 1. For example, start index 40 and current index 42 give "3". Normal mode
        // shows the raw tile index.
        if (GameManager._sharedIntance._gameMode != GameManager.GameMode.Normal)
        {
            _progressText.text = (PlayerController._sharedInstance._currTileIndex - GameManager._sharedIntance._startTargetIndex + 1).ToString();
        }
        else
        {
            _progressText.text = PlayerController._sharedInstance._currTileIndex.ToString();
        }
    }

    public void SetComboCountUI(int comboCount)
    {
        StartCoroutine(SetComboCountUICoroutine(comboCount));
    }

    /// <summary>
    /// Updates the combo count at once, but updates the gold boost value 0.5 s later unless the
    /// combo is 0, in which case it updates in the same frame.
    /// </summary>
    private IEnumerator SetComboCountUICoroutine(int comboCount)
    {
        _comboText.text = comboCount.ToString();

        yield return new WaitForSeconds(comboCount == 0 ? 0 : 0.5f);

        // With the gold bonus active the boost reads a flat "100". Otherwise it is the parameter
        // boost plus one per combo.
        if (PlayerController._sharedInstance._isGoldBonus)
        {
            _goldBoostText.text = "100";
        }
        else
        {
            _goldBoostText.text = (PlayerController._sharedInstance._paramCtrl.GetGoldBoost() + comboCount).ToString();
        }

        // Moves the percent sign to 5 units past the boost text's preferred width so it stays
        // right after the number as it grows.
        _goldBoostPercentText.transform.localPosition = new Vector3(_goldBoostText.transform.localPosition.x + _goldBoostText.preferredWidth + 5, _goldBoostText.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Time-trial mode uses its own particle and text. goldCount is shown as given, so callers pass
    /// the total to display, not a delta.
    /// </summary>
    public void AddGold(int goldCount)
    {
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
        {
            _timeTrialGoldParticle.Play();
            _timeTrialGoldText.text = goldCount.ToString();
        }
        else
        {
            _goldParticle.Play();
            _earnedGoldText.text = goldCount.ToString();
        }
    }

    /// <summary>
    /// Each hit resets the overlay to alpha 0.7 and restarts the fade by name, so rapid hits extend
    /// the flash instead of stacking fades.
    /// </summary>
    public void PlayDamageEffect()
    {
        _damageEffectImage.gameObject.SetActive(true);
        _damageEffectImage.color = new Color(1, 1, 1, 0.7f);

        StopCoroutine("DamageEffectCoroutine");
        StartCoroutine("DamageEffectCoroutine");
    }

    /// <summary>
    /// Alpha drops by deltaTime each frame, so a 0.7 start fades out in about 0.7 s at timeScale 1.
    /// The overlay is deactivated once alpha reaches 0 or below.
    /// </summary>
    private IEnumerator DamageEffectCoroutine()
    {
        while (_damageEffectImage.color.a > 0)
        {
            _damageEffectImage.color = new Color(1, 1, 1, _damageEffectImage.color.a - Time.deltaTime);
            yield return null;
        }

        _damageEffectImage.gameObject.SetActive(false);
    }

    public void PlayAttackTextEffect(int damage)
    {
        StartCoroutine(AttackTextEffectCoroutine(damage));
    }

    /// <summary>
    /// Anchors the damage number 170 canvas units above the player's next target, plays its
    /// animation clip, fades from 0.5 s to 0.8 s, then hides it.
    /// </summary>
    private IEnumerator AttackTextEffectCoroutine(int damage)
    {
        _attackTextEffect.text = damage.ToString();
        _attackTextEffect.gameObject.SetActive(true);

        _attackTextEffect.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_attackTextEffect.canvas, PlayerController._sharedInstance._nextTargetTransform.transform.position) + new Vector2(0, 170);

        _attackTextEffect.GetComponent<Animation>().Play("AttackDamageEffectAnimation");

        yield return new WaitForSeconds(0.5f);

        _attackTextEffect.CrossFadeAlpha(0, 0.3f, false);
        yield return new WaitForSeconds(0.3f);

        _attackTextEffect.gameObject.SetActive(false);
    }

    public void PlayDamageTextEffect(int damage)
    {
        StartCoroutine(DamageTextEffectCoroutine(damage));
    }

    /// <summary>
    /// Shows "-damage" 100 units above the player, snaps it to local y -100 with an overshooting
    /// 0.3 s tween, fades from 0.5 s to 0.8 s, then hides it.
    /// </summary>
    private IEnumerator DamageTextEffectCoroutine(int damage)
    {
        _damageTextEffect.text = "-" + damage;
        _damageTextEffect.gameObject.SetActive(true);

        _damageTextEffect.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_damageTextEffect.canvas, PlayerController._sharedInstance.transform.position) + new Vector2(0, 100);

        iTween.MoveTo(_damageTextEffect.gameObject, iTween.Hash("y", -100f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutBack.ToString()));

        yield return new WaitForSeconds(0.5f);

        _damageTextEffect.CrossFadeAlpha(0, 0.3f, false);
        yield return new WaitForSeconds(0.3f);

        _damageTextEffect.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Per-frame follow-up. Time-trial mode skips it entirely, so monster panels and the minimap
    /// are never refreshed there.
    /// </summary>
    private void Update()
    {
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
        {
            return;
        }

        if (GameManager._sharedIntance._isBossStage)
        {
            // On boss stages only panel 0 is used, and it tracks the boss when the stage says to
            // display it. The other three panels are parked at y 2000.
            for (int i = 0; i < 4; i++)
            {
                if (i == 0 && BossStageController._sharedInstance._isDisplayUI)
                {
                    // The panel is anchored above the boss at Constants._bossHeight, then lifted
                    // 50 more canvas units.
                    _monsterInfoUICtrl[i].GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_monsterInfoUICtrl[i].GetComponent<Image>().canvas, BossStageController._sharedInstance._bossCtrl.transform.position + new Vector3(0, Constants._bossHeight, 0)) + new Vector2(0, 50);
                    _monsterInfoUICtrl[i].SetMonsterInfo(BossStageController._sharedInstance._bossCtrl._name, BossStageController._sharedInstance._bossCtrl._bossLevel, BossStageController._sharedInstance._bossCtrl._maxHp, BossStageController._sharedInstance._bossCtrl._hp);
                }
                else
                {
                    _monsterInfoUICtrl[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 2000);
                }
            }

            // The attack-up counter follows the player only on boss stages, staying 2 world units
            // above the player and 50 canvas units higher.
            if (_attackUpUI.activeInHierarchy)
            {
                _attackUpUI.GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(GameUIController._sharedInstance.GetComponent<Canvas>(), PlayerController._sharedInstance.transform.position + new Vector3(0, 2, 0)) + new Vector2(0, 50);
            }
        }
        else
        {
            List<Transform> tileList = GameManager._sharedIntance.GetTileTransform();

            // With an empty tile list the panels are not touched and keep their last positions.
            if (tileList.Count > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Panel i follows tile i only when that tile exists and is a monster tile.
                    // Every other case parks the panel at y 2000.
                    if (i < tileList.Count && tileList[i].GetComponent<TargetTileController>()._tileType == TargetTileController.TileType.MonsterTile)
                    {
                        MonsterController monsterCtrl = tileList[i].GetComponent<TargetTileController>()._monsterObj.GetComponent<MonsterController>();

                        if (monsterCtrl._isDisplayUI)
                        {
                            _monsterInfoUICtrl[i].GetComponent<RectTransform>().anchoredPosition = UIHelper.WorldToCanvas(_monsterInfoUICtrl[i].GetComponent<Image>().canvas,
                                monsterCtrl.transform.position + new Vector3(0, Constants._monsterHeight[(int)monsterCtrl._monsterType], 0)) + new Vector2(0, 50);

                            // The name key is the monster type's base key with the integer theme
                            // type appended, so one monster type can have a different name in each
                            // theme.
                            string monsterName = LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._monsterNameKey[(int)monsterCtrl._monsterType] + (int)monsterCtrl._themeType);

                            _monsterInfoUICtrl[i].SetMonsterInfo(monsterName, monsterCtrl._monsterLevel, monsterCtrl._maxHp, monsterCtrl._hp);
                        }
                        else
                        {
                            _monsterInfoUICtrl[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 2000);
                        }
                    }
                    else
                    {
                        _monsterInfoUICtrl[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 2000);
                    }
                }
            }
        }

        // The minimap is rebuilt every frame, but only in Normal and InstantDungeon modes.
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.Normal || GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
        {
            SetMinimapInfo();
        }
    }

    /// <summary>
    /// When the app is paused mid time trial with time left, it freezes time and shows the same
    /// exit popup as the time-trial pause button.
    /// </summary>
    private void OnApplicationPause()
    {
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial && GameManager._sharedIntance._timeTrialRemainTime > 0)
        {
            Time.timeScale = 0;
            GameUIController._sharedInstance._popupUICtrl.SetOnSelectPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TEXT"), GoToMainOkButtonEvent, TimeTrialPauseCancelEvent);
        }
    }

    /// <summary>
    /// Clears the singleton so other scripts do not reach a destroyed HUD through the static field.
    /// </summary>
    void OnDestroy()
    {
        _sharedInstance = null;
    }
}
