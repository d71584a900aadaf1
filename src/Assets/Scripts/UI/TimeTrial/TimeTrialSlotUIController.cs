/*
 * Runs the time-trial slot machine: the player spins three reels, a pair or triple of matching
 * symbols pays tickets or gems, and a first spin can be repeated once by watching a rewarded ad.
 * SpinStart launches SpinCoroutine, which starts each reel and hands SpinEndCallback to the third,
 * so scoring happens when that reel stops. _spinCount decides whether the no-win and
 * reward-dismiss paths offer the ad spin or go to the result screen, and what analytics report.
 * Leaving the result screen saves game data and loads the game scene once the save reports
 * completion.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class TimeTrialSlotUIController : MonoBehaviour
{
    /// <summary>
    /// The three reels. SpinEndCallback indexes 0 to 2, and _selectedImage must have the same three
    /// entries.
    /// </summary>
    public SlotUIController[] _slotUICtrl;

    public Button _infoButton;
    public SlotRewardInfoUIController _slotRewardInfoUI;

    public Button _spinButton;

    public Image[] _selectedImage;

    public GameObject _moreSpinUI;
    public Button _ignoreButton;
    public Button _adButton;

    /// <summary>
    /// Spins begun so far: 0 before the first spin, 1 after it, and 2 after the spin granted by the
    /// ad.
    /// </summary>
    public int _spinCount = 0;

    public Button _rewardBackButton;
    public Image _rewardImage;
    public Text _rewardText;

    public GameObject _braceletRewardUI;
    public Text _ticketText;
    public Button _mainButton;
    public Button _restartButton;

    public Image _eventImage;

    /// <summary>
    /// Reward multiplier applied to every ticket and gem payout: 2 while a time-trial event is
    /// running, otherwise 1.
    /// </summary>
    public int _eventMultiply;

    // Use this for initialization
    void Start()
    {
        // The multiplier is fixed when Start runs, so a later change in event state does not alter
        // payouts from this instance.
        if (GameUIController._sharedInstance._timeTrialEvent == GameUIController.TimeTrialEventState.Event_None)
        {
            _eventImage.enabled = false;
            _eventMultiply = 1;
        }
        else
        {
            _eventImage.enabled = true;
            _eventMultiply = 2;
        }

        _infoButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            _slotRewardInfoUI.SetOnOffSlotRewardInfoUI(true);
        });

        _spinButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SpinStart();
            // Hidden so a new spin cannot start while the reels turn; only the ad success path
            // shows it again.
            _spinButton.gameObject.SetActive(false);
        });

        _ignoreButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            // Declining the extra spin goes straight to the result screen, and the Android back
            // button then saves and reloads through ResultBackButtonEvent.
            AndroidBackButtonManager._sharedInstance._isEnabled = true;
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(ResultBackButtonEvent);
            _braceletRewardUI.gameObject.SetActive(true);
            _braceletRewardUI.transform.Find("BraceletUI").GetComponent<BraceletUIController>()
                .AddResultGem();
            _ticketText.text = "x " + GameDataManager.GetTimeTrialCount();
            // A count of 1 means only the free spin was used, so the ad was not watched.
            if (_spinCount == 1)
            {
                Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                {
                    {"Is View Ad", false}
                });
            }

            else
            {
                Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                {
                    {"Is View Ad", true}
                });
            }
        });

        _adButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // On success the back button is disabled and the spin button comes back for one more
            // spin. On failure only a no-ad popup appears and the extra-spin panel stays up.
            RewardedAdManager.GetSharedInstace().ShowAd(() =>
            {
                AndroidBackButtonManager._sharedInstance._isEnabled = false;
                _spinButton.gameObject.SetActive(true);
                _moreSpinUI.gameObject.SetActive(false);
            }, () => 
            {
                GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"),
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"),
                    null);
            });
        });

        _rewardBackButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // After the first spin's reward, the player is still offered the ad spin, and the back
            // button gets the same result-screen steps as declining it. After the second spin the
            // result screen opens directly.
            if (_spinCount == 1)
            {
                _rewardBackButton.gameObject.SetActive(false);
                _moreSpinUI.gameObject.SetActive(true);
                AndroidBackButtonManager._sharedInstance._isEnabled = true;
                AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(()=>
                    {
                        AndroidBackButtonManager._sharedInstance._isEnabled = true;
                        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(ResultBackButtonEvent);
                        _braceletRewardUI.gameObject.SetActive(true);
                        _braceletRewardUI.transform.Find("BraceletUI").GetComponent<BraceletUIController>()
                            .AddResultGem();
                        _ticketText.text = "x " + GameDataManager.GetTimeTrialCount();
                        if (_spinCount == 1)
                        {
                            Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                            {
                                {"Is View Ad", false}
                            });
                        }

                        else
                        {
                            Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                            {
                                {"Is View Ad", true}
                            });
                        }
                    });
            }
            
            else
            {
                _rewardBackButton.gameObject.SetActive(false);
                AndroidBackButtonManager._sharedInstance._isEnabled = true;
                AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(ResultBackButtonEvent);
                _braceletRewardUI.gameObject.SetActive(true);
                _braceletRewardUI.transform.Find("BraceletUI").GetComponent<BraceletUIController>()
                    .AddResultGem();
                _ticketText.text = "x " + GameDataManager.GetTimeTrialCount();
                if (_spinCount == 1)
                {
                    Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                    {
                        {"Is View Ad", false}
                    });
                }

                else
                {
                    Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                    {
                        {"Is View Ad", true}
                    });
                }
            }
        });

        // Set once here; the result paths set it again because payouts and restarts change the
        // count.
        _ticketText.text = "x " + GameDataManager.GetTimeTrialCount();
        _mainButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GoToMainButtonEvent(false);
        });

        _restartButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // A restart spends one time-trial ticket. With none left, the master-key in-app panel
            // opens instead and nothing is saved.
            if (GameDataManager.GetTimeTrialCount() > 0)
            {
                GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() - 1);
                GoToMainButtonEvent(true);
            }
            else
            {
                GameUIController._sharedInstance._masterKeyInAppUICtrl.SetOnOffMasterKeyInAppUI(true);
            }
                
        });

    }

    public void SetOnSlotUI()
    {
        gameObject.SetActive(true);

        for (int i = 0; i < _slotUICtrl.Length; i ++)
        {
            // Every reel is placed at the same start position before the panel is used.
            _slotUICtrl[i].SetStartPosition(5);
        }
    }

    void SpinStart()
    {
        _selectedImage[0].enabled = false;
        _selectedImage[1].enabled = false;
        _selectedImage[2].enabled = false;
        StartCoroutine(SpinCoroutine());
    }

    /// <summary>
    /// Reels start 0.3 s apart, and the first SpinStart argument is true only on the first spin.
    /// Only the reel at index 2 gets SpinEndCallback, so scoring waits on the last reel started.
    /// </summary>
    System.Collections.IEnumerator SpinCoroutine()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Spin");

        for (int i = 0; i < _slotUICtrl.Length; i++)
        {
            if (i == 2)
            {
                _slotUICtrl[i].SpinStart((_spinCount == 0), SpinEndCallback);
            }

            else
            {
                _slotUICtrl[i].SpinStart((_spinCount == 0), null);
            }

            yield return new WaitForSeconds(0.3f);
        }

        // Raised only after the final 0.3 s wait, so reads taken after this point see 1 after the
        // first spin and 2 after the second.
        _spinCount += 1;
    }

    void SpinEndCallback()
    {
        AudioManager.GetSharedInstance().StopAudioSource("Spin");
        // Finds a symbol shown on at least two reels: reel 0 is compared with reels 1 and 2, then
        // reel 1 with reel 2. With three reels only one symbol can form a pair, so a later match
        // never conflicts with an earlier one. The value stays -1 when all three reels differ.
        int resultIndex = -1;
        for (int i = 1; i < 3; i ++)
        {
            if (_slotUICtrl[0].GetSelectedIndex() == _slotUICtrl[i].GetSelectedIndex())
            {
                resultIndex = _slotUICtrl[0].GetSelectedIndex();
            }
        }
            
        if (_slotUICtrl[1].GetSelectedIndex() == _slotUICtrl[2].GetSelectedIndex())
        {
            resultIndex = _slotUICtrl[1].GetSelectedIndex();
        }

        // Counts the reels that show the winning symbol, giving 2 for a pair and 3 for a triple.
        int rewardCount = 0;
        for (int i = 0; i < 3; i ++)
        {
            if (resultIndex == _slotUICtrl[i].GetSelectedIndex())
            {
                _selectedImage[i].enabled = true;
                // Sprite 0 marks a reel that is part of the win; sprite 1 marks one that is not.
                _selectedImage[i].GetComponent<SpriteChangeController>().SetSprite(0, true);
                rewardCount += 1;
            }

            else
            {
                _selectedImage[i].enabled = true;
                _selectedImage[i].GetComponent<SpriteChangeController>().SetSprite(1, true);
            }
        }

        if (resultIndex == -1)
        {
            // A losing first spin offers the ad spin. A losing second spin opens the result screen
            // after a one-second delay.
            if (_spinCount == 1)
            {
                _moreSpinUI.gameObject.SetActive(true);
            }

            else
            {
                StartCoroutine(BraceletUIOnCoroutine());
            }

            // Sent on each losing spin, so a player who loses both spins produces two events.
            Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
            {
                {"Is Slot Win", false}
            });
        }

        else
        {
            // Symbol 6 pays tickets: 3 for a pair or 10 for a triple, times the multiplier, so a
            // triple during an event adds 20.
            if (resultIndex == 6)
            {
                if (rewardCount == 2)
                {
                    int addTicketCnt = 3 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addTicketCnt);
                    GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + addTicketCnt);
                }
                else
                {
                    int addTicketCnt = 10 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addTicketCnt);
                    GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + addTicketCnt);
                }
                
                AudioManager.GetSharedInstance().PlayAudioSource("SpinGet");
                Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                {
                    {"Is Slot Win", true}
                });
            }

            else if (resultIndex == 5)
            {
                // Symbol 5 pays gems to all five entries of _timeTrialGemCount: 30 each for a pair
                // or 100 for a triple, times the multiplier.
                if (rewardCount == 2)
                {
                    int addGemCnt = 30 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addGemCnt);
                    for (int i = 0; i < 5; i++)
                    {
                        GameManager._sharedIntance._timeTrialGemCount[i] += addGemCnt;
                    }
                }
                else
                {
                    int addGemCnt = 100 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addGemCnt);
                    for (int i = 0; i < 5; i++)
                    {
                        GameManager._sharedIntance._timeTrialGemCount[i] += addGemCnt;
                    }
                }
                
                AudioManager.GetSharedInstance().PlayAudioSource("SpinGet");
                Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                {
                    {"Is Slot Win", true}
                });
            }

            else
            {
                // Any other symbol pays gems only to the _timeTrialGemCount entry whose index
                // equals the symbol, so those symbol indices must fall inside that array.
                if (rewardCount == 2)
                {
                    int addGemCnt = 30 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addGemCnt);
                    GameManager._sharedIntance._timeTrialGemCount[resultIndex] += addGemCnt;
                }
                else
                {
                    int addGemCnt = 100 * _eventMultiply;
                    SetOnOffRewardUI(resultIndex, addGemCnt);
                    GameManager._sharedIntance._timeTrialGemCount[resultIndex] += addGemCnt;
                }
                
                AudioManager.GetSharedInstance().PlayAudioSource("SpinGet");
                Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
                {
                    {"Is Slot Win", true}
                });
            }
        }
    }

    /// <summary>
    /// Opens the result screen one second after a losing second spin, using the same steps as the
    /// ignore and reward-back handlers.
    /// </summary>
    System.Collections.IEnumerator BraceletUIOnCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        AndroidBackButtonManager._sharedInstance._isEnabled = true;
        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(ResultBackButtonEvent);
        _braceletRewardUI.gameObject.SetActive(true);
        _braceletRewardUI.transform.Find("BraceletUI").GetComponent<BraceletUIController>()
            .AddResultGem();
        _ticketText.text = "x " + GameDataManager.GetTimeTrialCount();
        if (_spinCount == 1)
        {
            Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
            {
                {"Is View Ad", false}
            });
        }

        else
        {
            Analytics.CustomEvent("Time Trial", new Dictionary<string, object>
            {
                {"Is View Ad", true}
            });
        }
    }

    void SetOnOffRewardUI(int rewardIndex, int rewardCnt)
    {
        StartCoroutine(RewardUICoroutine(rewardIndex, rewardCnt));
    }

    /// <summary>
    /// Shows the reward popup after 0.5 s. The sprite index is the winning symbol, and the count
    /// shown has already been added to the saved totals by the caller.
    /// </summary>
    System.Collections.IEnumerator RewardUICoroutine(int rewardIndex, int rewardCnt)
    {
        yield return new WaitForSeconds(0.5f);
        _rewardBackButton.gameObject.SetActive(true);
        _rewardImage.GetComponent<SpriteChangeController>().SetSprite(rewardIndex, false);
        _rewardText.text = "x " + rewardCnt;
    }

    /// <summary>
    /// LoadGameScene is subscribed to saveEndCallback before SaveGameData runs, so the scene loads
    /// only after the save reports completion. IsRestart is stored as 1 for a restart and 0
    /// otherwise.
    /// </summary>
    void GoToMainButtonEvent(bool isRestart)
    {
        AndroidBackButtonManager._sharedInstance._isEnabled = false;
        GameUIController._sharedInstance._loadingUICtrl
            .SetOnOffLoadingUI(true);
        AuthorizeManager.GetSharedInstance().saveEndCallback += LoadGameScene;
        AuthorizeManager.GetSharedInstance().SaveGameData();
        PlayerPrefs.SetInt("IsRestart", isRestart ? 1 : 0);
    }

    /// <summary>
    /// Back-button handler for the result screen. It does the same save-then-load as the main
    /// button with IsRestart always 0, but does not disable the back button first.
    /// </summary>
    void ResultBackButtonEvent()
    {
        GameUIController._sharedInstance._loadingUICtrl
            .SetOnOffLoadingUI(true);

        AuthorizeManager.GetSharedInstance().saveEndCallback += LoadGameScene;
        AuthorizeManager.GetSharedInstance().SaveGameData();
        PlayerPrefs.SetInt("IsRestart", 0);
    }

    void LoadGameScene()
    {
        Application.LoadLevelAsync("GameScene");
    }
}
