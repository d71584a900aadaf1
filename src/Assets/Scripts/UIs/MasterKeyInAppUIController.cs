/*
 * Runs a store panel where the player gains time trial tickets in three ways: by buying one of two
 * products, or by watching a rewarded ad once per twelve-hour window. Opening the panel installs
 * purchase callbacks on the shared purchase manager, fills in the price labels and registers the
 * back button. Closing it updates the ticket labels on other screens and logs whether a purchase
 * happened. While the panel is open, Update re-reads the stored ad deadline about once a second
 * and shows either the ad button or a countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MasterKeyInAppUIController : MonoBehaviour {
    [SerializeField]
    public Button _closeButton;

    [SerializeField]
    public Button _buyButton0;

    [SerializeField]
    public Button _buyButton1;

    [SerializeField]
    public Button _adButton;

    [SerializeField]
    public GameObject _remainTimeUIObj;

    [SerializeField]
    public Text _remainTimeText;

    /// <summary>
    /// Set by the purchase success callback while the panel is open. The close branch reads it and
    /// resets it to false, so each open-close cycle logs exactly one "Master Ticket" event.
    /// </summary>
    public bool _isPurchase;

    /// <summary>
    /// Seconds left until Update next refreshes the ad countdown.
    /// </summary>
    float refreshTime = 1.0f;

    void Start() {
        _closeButton.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SetOnOffMasterKeyInAppUI(false);
        });

        // Button 0 buys the product at index 3 and button 1 the one at index 4. The loading
        // overlay shown here is hidden again only by the purchase callbacks installed when the
        // panel opens.
        _buyButton0.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
            UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(Constants._productId[3]);
        });

        _buyButton1.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
            UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(Constants._productId[4]);
        });

        _adButton.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            // The first callback runs after the ad plays and grants the reward. The second runs
            // when no ad could be shown and only opens a popup.
            RewardedAdManager.GetSharedInstace().ShowAd(() => {
                Analytics.CustomEvent("Adv", new Dictionary<string, object>() {
                    { "Master Ticket Ad", true }
                });

                // 광고 처리

                System.TimeSpan time = System.TimeSpan.FromTicks(System.DateTime.Now.AddHours(12).Ticks);
                // Stores the deadline as total seconds counted from DateTime tick zero, set to now
                // plus 12 hours. This is the same scale RefreshFreeMasterTicketAdTime compares
                // against, so the ad button stays hidden until the deadline passes.
                GameDataManager.SetFreeMasterTicketChargeTime(time.TotalSeconds.ToString());
                // Each watched ad grants 5 tickets.
                GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + 5);
            }, () => {
                GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"), null);
            });
        });
    }

    public void SetOnOffMasterKeyInAppUI(bool isOn) {
        gameObject.SetActive(isOn);

        if (isOn) {
            // Assigning these delegates replaces whatever callbacks were set before, so they are
            // reinstalled on every open. Success adds 10 tickets for product 3 and 100 for product
            // 4. Any other id adds nothing but still marks a purchase.
            UnityInAppPurchaseManager.GetSharedInstance().PurchaseSuccessCallback = delegate (string productId)
            {
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);

                if (productId == Constants._productId[3])
                {
                    GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + 10);
                }
                else if (productId == Constants._productId[4])
                {
                    GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + 100);
                }

                _isPurchase = true;

                Analytics.CustomEvent("Velification Success", new Dictionary<string, object>() {
                        { "IsSuccess", true }
                    });
            };

            UnityInAppPurchaseManager.GetSharedInstance().PurchaseFailedCallback = delegate ()
            {
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);

                GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_PURCHAESFAILED_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_PURCHAESFAILED_TEXT"), null);
            };

            UnityInAppPurchaseManager.GetSharedInstance().PurchaseCanceledCallback = delegate ()
            {
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);
            };

            // Verification failure logs under the same event name as success, with IsSuccess set
            // to false.
            UnityInAppPurchaseManager.GetSharedInstance().VelificationFailedCallback = delegate ()
            {
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);

                Analytics.CustomEvent("Velification Success", new Dictionary<string, object>() {
                        { "IsSuccess", false }
                    });
            };

            // Refreshes once right away so the correct button or countdown shows before Update's
            // first one-second refresh.
            RefreshFreeMasterTicketAdTime();

            _buyButton0.transform.Find("Text").GetComponent<Text>().text = UnityInAppPurchaseManager.GetSharedInstance().GetPriceStrings(Constants._productId[3]);
            _buyButton1.transform.Find("Text").GetComponent<Text>().text = UnityInAppPurchaseManager.GetSharedInstance().GetPriceStrings(Constants._productId[4]);

            // Lets the Android back button close the panel. The close branch removes the same
            // handler.
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
        } else {
            AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);

            // Other screens' ticket labels are updated only here on close, so counts changed while
            // the panel was open appear there afterwards.
            GameUIController._sharedInstance._masterTicketText.text = "x " + GameDataManager.GetTimeTrialCount();
            PlayUIController._sharedInstance._timeTrialSlotUICtrl._ticketText.text = "x " + GameDataManager.GetTimeTrialCount();

            if (_isPurchase) {
                Analytics.CustomEvent("Master Ticket", new Dictionary<string, object>() {
                        { "Is Purchase", true }
                    });
            } else {
                Analytics.CustomEvent("Master Ticket", new Dictionary<string, object>() {
                        { "Is Purchase", false }
                    });
            }
            _isPurchase = false;
        }
    }

    void BackButtonEvent() {
        SetOnOffMasterKeyInAppUI(false);
    }

    void RefreshFreeMasterTicketAdTime() {
        // A missing or unparsable stored value leaves 0. That makes timeSec negative, so the ad
        // button is shown.
        double dailyEventRemainSec = 0;
        double.TryParse(GameDataManager.GetFreeMasterTicketChargeTime(), out dailyEventRemainSec);
        System.TimeSpan curTime = System.TimeSpan.FromTicks(System.DateTime.Now.Ticks);
        double curTimeSec = curTime.TotalSeconds;
        double timeSec = (dailyEventRemainSec - curTimeSec);
        if (timeSec < 0) {
            _adButton.gameObject.SetActive(true);
            _remainTimeUIObj.gameObject.SetActive(false);
        } else {
            _adButton.gameObject.SetActive(false);
            _remainTimeUIObj.gameObject.SetActive(true);
            // Truncates to whole seconds before splitting. For example, timeSec 3725.4 becomes
            // 3725, giving h 1, m 2, s 5 and the text "01:02:05".
            int h = ((int)timeSec / 3600);
            int m = ((int)timeSec - h * 3600) / 60;
            int s = ((int)timeSec % 60);
            _remainTimeText.text = string.Format("{0:D2}", h) + ":" + string.Format("{0:D2}", m) + ":" + string.Format("{0:D2}", s);
        }
    }

    /// <summary>
    /// Counts down by frame time and refreshes only when the counter drops below zero, then
    /// restarts it at one second.
    /// </summary>
    void Update() {
        // 1초에 한번씩 갱신하면 유령 텍스트가 만들어지지 않음
        if (refreshTime < 0) {
            RefreshFreeMasterTicketAdTime();
            refreshTime = 1.0f;
        } else {
            refreshTime -= Time.deltaTime;
        }
    }
}
