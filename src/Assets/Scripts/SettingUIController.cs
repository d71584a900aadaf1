/*
 * Drives a settings panel that slides down from a hidden y of 654 to 0 and back. The panel holds
 * switches for background music, sound effects and push notifications, a row of language buttons
 * and a link button. Start reads the current mute and push states to draw each switch, then wires
 * every button. Each switch click flips its stored state through AudioManager or GameDataManager
 * and redraws the switch. SettingButtonEvent flips _isSetting before starting the slide coroutine,
 * which reads that flag to pick a direction. Choosing a language saves the index, loads its script
 * and reloads GameScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/*======================================
// 설정 UI 컨트롤러
======================================*/
public class SettingUIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy so other scripts can reach the live panel; it is null
    /// before Awake and after destruction.
    /// </summary>
    public static SettingUIController _sharedInstance;
    /// <summary>
    /// True while the panel is open; only SettingButtonEvent flips it, and SettingButtonAction
    /// reads it to choose the slide direction.
    /// </summary>
    private bool _isSetting = false;

    public Button _settingOffButton;    // 설정 끔 버튼
    public Button _settingOnOffButton;  // 설정 온오프 버튼
    public Button _bgmOnOffButton;      // BGM온오프 버튼    
    public Button _sfxOnOffButton;      // SFX온오프 버튼
    public Button _pushOnOffButton;     // PUSH온오프 버튼    
    public Button _fanPageButton;       // 팬페이지 버튼    
    /// <summary>
    /// Start wires indices 0 through 14, so the array needs at least 15 entries; the saved language
    /// index also indexes into it.
    /// </summary>
    public Button[] _languageButton;    // 언어설정버튼

    public Image _selectedImage;        //언어 선택 이미지
    public bool _isBgm;
    public bool _isSfx;
    public bool _isPush;

    // 초기 설정
    void Awake()
    {
        // GetComponent returns this same component here, so the static reference points at the
        // instance being awakened.
        _sharedInstance = this.GetComponent<SettingUIController>();
    }

    // 초기 설정
    void Start()
    {
        // Switch look used throughout: sprite 0 with the knob at x -12.5 means on, sprite 1 with
        // the knob at x 12.5 means off, and y stays -21.
        if (!AudioManager.GetSharedInstance().IsBgmMute())
        {
            _bgmOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
            _bgmOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(-12.5f, -21f);
        }
        else
        {
            _bgmOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
            _bgmOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(12.5f, -21f);
        }

        if (!AudioManager.GetSharedInstance().IsSfxMute())
        {
            _sfxOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
            _sfxOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(-12.5f, -21f);
        }
        else
        {
            _sfxOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
            _sfxOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(12.5f, -21f);
        }

        if (GameDataManager.GetIsPushNotificationOn())
        {
            _pushOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
            _pushOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(-12.5f, -21f);
        }
        else
        {
            _pushOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
            _pushOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                = new Vector2(12.5f, -21f);
        }

        //++ 조작 키
        _settingOnOffButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SettingButtonEvent();
        });

        _settingOffButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SettingButtonEvent();
        });

        _bgmOnOffButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // Reads the current BGM mute state, writes the opposite through SetMute, then redraws
            // the switch to match the new state.
            if (AudioManager.GetSharedInstance().IsBgmMute())
            {
                AudioManager.GetSharedInstance().SetMute(false);
                _bgmOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
                _bgmOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(-12.5f, -21f);
            }
            else
            {
                AudioManager.GetSharedInstance().SetMute(true);
                _bgmOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
                _bgmOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(12.5f, -21f);
            }
        });

        _sfxOnOffButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // Same toggle pattern as BGM, using the SFX mute calls.
            if (AudioManager.GetSharedInstance().IsSfxMute())
            {
                AudioManager.GetSharedInstance().SetSfxMute(false);
                _sfxOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
                _sfxOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(-12.5f, -21f);
            }
            else
            {
                AudioManager.GetSharedInstance().SetSfxMute(true);
                _sfxOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
                _sfxOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(12.5f, -21f);
            }
        });

        _pushOnOffButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // Push state lives in GameDataManager rather than AudioManager; the click stores the
            // opposite of the current value.
            if (!GameDataManager.GetIsPushNotificationOn())
            {
                GameDataManager.SetIsPushNotificationOn(true);
                _pushOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(0, true);
                _pushOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(-12.5f, -21f);
            }
            else
            {
                GameDataManager.SetIsPushNotificationOn(false);
                _pushOnOffButton.transform.Find("SwitchImage").GetComponent<SpriteChangeController>().SetSprite(1, true);
                _pushOnOffButton.transform.Find("SwitchCircleImage").GetComponent<Image>().rectTransform.anchoredPosition
                    = new Vector2(12.5f, -21f);
            }
        });


        //++ LanguageButton

        _languageButton[0].onClick.AddListener(() =>
        {
            // Each listener passes a literal index equal to its array position, so button N always
            // selects language N.
            LanguageButtonEvent(0);
        });

        _languageButton[1].onClick.AddListener(() =>
        {
            LanguageButtonEvent(1);
        });

        _languageButton[2].onClick.AddListener(() =>
        {
            LanguageButtonEvent(2);
        });

        _languageButton[3].onClick.AddListener(() =>
        {
            LanguageButtonEvent(3);
        });

        _languageButton[4].onClick.AddListener(() =>
        {
            LanguageButtonEvent(4);
        });

        _languageButton[5].onClick.AddListener(() =>
        {
            LanguageButtonEvent(5);
        });

        _languageButton[6].onClick.AddListener(() =>
        {
            LanguageButtonEvent(6);
        });

        _languageButton[7].onClick.AddListener(() =>
        {
            LanguageButtonEvent(7);
        });

        _languageButton[8].onClick.AddListener(() =>
        {
            LanguageButtonEvent(8);
        });

        _languageButton[9].onClick.AddListener(() =>
        {
            LanguageButtonEvent(9);
        });

        _languageButton[10].onClick.AddListener(() =>
        {
            LanguageButtonEvent(10);
        });

        _languageButton[11].onClick.AddListener(() =>
        {
            LanguageButtonEvent(11);
        });

        _languageButton[12].onClick.AddListener(() =>
        {
            LanguageButtonEvent(12);
        });

        _languageButton[13].onClick.AddListener(() =>
        {
            LanguageButtonEvent(13);
        });

        _languageButton[14].onClick.AddListener(() =>
        {
            LanguageButtonEvent(14);
        });

        //++ 팬페이지 바로가기 버튼 Listener
        _fanPageButton.onClick.AddListener(() =>
        {
            // Opens the external fan page through the platform's URL handler.
            Application.OpenURL("https://fanpage.example/game");
        });


        // Places the selection marker over the button for the saved language; a saved index
        // outside the array throws here.
        _selectedImage.transform.position = _languageButton[GameDataManager.GetSelectedLanguageIndex()].transform.position;
    }

    // 언어 버튼 이벤트
    private void LanguageButtonEvent(int index)
    {
        // Moves the marker, shows the loading UI, saves the choice, loads that language's script
        // and reloads GameScene; the reload makes every TextLocalizationController run Awake again
        // and pick up the new strings and font.
        _selectedImage.transform.position = _languageButton[index].transform.position;
        GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
        GameDataManager.SetSelectedLanguageIndex(index);
        LocalizationManager.GetSharedInstance().LoadScript(index);
        Application.LoadLevelAsync("GameScene");
    }

    // 온오프
    public void SetOnOff(bool isOn)
    {
        // Deactivating also stops coroutines running on this object, so closing resets y to 654,
        // the hidden resting position the slide uses, instead of leaving the panel mid-slide.
        this.gameObject.SetActive(isOn);
        if (!isOn)
        {
            this.gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector3(0f, 654f);
        }
    }

    // 설정 버튼 이벤트
    public void SettingButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");
        _isSetting = !_isSetting;
        // Opening registers this same method as the Android back action so back closes the panel;
        // closing unregisters it so back no longer toggles it.
        if (_isSetting)
        {
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(SettingButtonEvent);
        }
        else
        {
            AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(SettingButtonEvent);
        }
        // The off button is shown only while the panel is open.
        _settingOffButton.gameObject.SetActive(_isSetting);

        // Stopping by name first cancels a slide still in progress, so a quick second tap reverses
        // from the current y instead of two coroutines fighting; the string form of StopCoroutine
        // only stops coroutines started by the same string.
        StopCoroutine("SettingButtonAction");
        StartCoroutine("SettingButtonAction");

        // Every toggle, opening or closing, hides the Google Play button.
        GameUIController._sharedInstance.SetOnOffGooglePlayButton(false);
    }

    // 애니메이션 관련 코루틴
    IEnumerator SettingButtonAction()
    {
        // acc grows each frame so the slide starts slow and speeds up. At 60 fps deltaTime is
        // about 0.0167: the first frame moves nothing because acc is 0, then acc grows by 0.05 per
        // frame. The lerp factor deltaTime*acc*20 reaches 1 after about 60 frames, roughly one
        // second, when Lerp clamps and lands on the target.
        float acc = 0f;
        if (_isSetting)
        {
            while (gameObject.GetComponent<Image>().rectTransform.anchoredPosition.y > 0f)
            {
                // The target is -1, just past 0, so y actually reaches or drops below 0 and the
                // loop ends; the line after the loop snaps it to exactly 0.
                gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector3(0f,
                 Mathf.Lerp(gameObject.GetComponent<Image>().rectTransform.anchoredPosition.y, -1f, Time.deltaTime * acc * 20f), 0);
                acc += Time.deltaTime * 3f;
                yield return null;
            }
            gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector3(0f, 0f);
        }
        else
        {
            // Closing mirrors opening: it aims at 655 so y passes 654, then snaps to 654.
            while (gameObject.GetComponent<Image>().rectTransform.anchoredPosition.y < 654f)
            {
                gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector3(0f,
                 Mathf.Lerp(gameObject.GetComponent<Image>().rectTransform.anchoredPosition.y, 655f, Time.deltaTime * acc * 20f), 0);
                acc += Time.deltaTime * 3f;
                yield return null;
            }
            gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector3(0f, 654f);
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so nothing reaches a destroyed panel through it.
        _sharedInstance = null;
    }
}
