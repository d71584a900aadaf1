/*
 * Shows a once-a-day popup offering a first-purchase bundle until that purchase succeeds. SetOnUI
 * decides whether to show it from two PlayerPrefs keys: a flag set after a successful purchase,
 * and a date written by the "don't show" button. When shown, it fills two content rows with
 * localized chest and rarity labels and lays each row out left to right. It then assigns the
 * purchase-success callback and registers the Android back button. Every close path goes through
 * CloseUI, which hides the popup and removes the back-button handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class DailyFirstPurchaseUIController : MonoBehaviour
{
    #region Components
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code must check it for null after this
    /// object is destroyed.
    /// </summary>
    public static DailyFirstPurchaseUIController _sharedInstance;
    /// <summary>
    /// Its ProcessDailyPurchase runs after a successful purchase; it must be assigned in the
    /// Inspector.
    /// </summary>
    public MarketUIController _marketUIController;
    #endregion

    #region UI Components
    private Button _closeButton;
    private Button _buyButton;
    private Button _dontShowButton;

    /// <summary>
    /// Two content rows are read by fixed index, so SetOnUI needs at least two entries. Each entry
    /// needs ChanceForText, ChestText, BottomRarityText, SwungDashText and TopRarityText children.
    /// </summary>
    public GameObject[] _contentsUIAnchor;
    #endregion

    #region MonoBehaviours
    void Awake()
    {
        _sharedInstance = GetComponent<DailyFirstPurchaseUIController>();

        // These paths must match the prefab hierarchy, or GetComponent is called on a null
        // transform and Awake throws.
        _closeButton = transform.Find("Image/CloseButton").GetComponent<Button>();
        _buyButton = transform.Find("Image/BuyButton").GetComponent<Button>();
        _dontShowButton = transform.Find("Image/DontShowButton").GetComponent<Button>();
    }
    void OnDestroy()
    {
        _sharedInstance = null;
    }
    // Use this for initialization
    void Start()
    {
        // Listeners are added in Start, so each button gets one handler for the object's lifetime.
        _closeButton.onClick.AddListener(() =>
            {
                AudioManager.GetSharedInstance().PlayAudioSource("Button");
                CloseUI();
            });
        _buyButton.onClick.AddListener(() =>
            {
                AudioManager.GetSharedInstance().PlayAudioSource("Button");
                // The loading overlay stays on until the success callback set in SetOnUI turns it
                // off.
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
                UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(Constants._productId[5]);
            });
        _dontShowButton.onClick.AddListener(() =>
            {
                AudioManager.GetSharedInstance().PlayAudioSource("Button");
                // Only the date part matters, because the time from DateTime.Today is always
                // midnight. SetOnUI parses this string back.
                string stringDate = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");

                PlayerPrefs.SetString("FirstPurchasePopupDate", stringDate);
                CloseUI();
            });

        // Turn off UI
        gameObject.SetActive(false);
        // Hiding works by deactivating and by moving the panel far above the screen; SetOnUI
        // reverses both.
        transform.localPosition = new Vector3(0f, 5000f, 0f);

    }
    #endregion

    private void CloseUI()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        // This removes the handler that SetOnUI registered, so the back button stops closing a
        // popup that is already hidden.
        AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
    }

    public void SetOnUI()
    {
        // A completed first purchase suppresses the popup for good.
        if (PlayerPrefs.GetInt("IsFirstPurchase", 0) == 1)
            return;

        System.DateTime oldDate;
        string stringDate = PlayerPrefs.GetString("FirstPurchasePopupDate", string.Empty);
        if (stringDate == string.Empty)
        {
            // With no stored date, two days ago is used, so the check below always passes and the
            // popup shows.
            oldDate = DateTime.Today.AddDays(-2);
        }
        else
        {
            oldDate = System.DateTime.Parse(stringDate);
        }

        // The popup shows when today is not earlier than the stored day plus one. A date saved
        // today keeps it hidden until tomorrow.
        if (System.DateTime.Compare(DateTime.Today, oldDate.AddDays(1)) != -1)
        {

            // Add every contents text
            Text largeText = _contentsUIAnchor[0].transform.Find("ChanceForText").GetComponent<Text>();
            Text largeText2 = _contentsUIAnchor[1].transform.Find("ChanceForText").GetComponent<Text>();
            Text largeChestText = _contentsUIAnchor[0].transform.Find("ChestText").GetComponent<Text>();
            Text largeChestText2 = _contentsUIAnchor[1].transform.Find("ChestText").GetComponent<Text>();
            Text bottomRarityText = _contentsUIAnchor[0].transform.Find("BottomRarityText").GetComponent<Text>();
            Text bottomRarityText2 = _contentsUIAnchor[1].transform.Find("BottomRarityText").GetComponent<Text>();
            Text swungDashText = _contentsUIAnchor[0].transform.Find("SwungDashText").GetComponent<Text>();
            Text swungDashText2 = _contentsUIAnchor[1].transform.Find("SwungDashText").GetComponent<Text>();
            Text topRarityText = _contentsUIAnchor[0].transform.Find("TopRarityText").GetComponent<Text>();
            Text topRarityText2 = _contentsUIAnchor[1].transform.Find("TopRarityText").GetComponent<Text>();

            // Both rows start with the same localized prefix, with a dash in front of it.
            LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CONTENTS_LARGE", true, ref largeText);
            largeText.text = "-" + largeText.text;
            LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CONTENTS_LARGE", true, ref largeText2);
            largeText2.text = "-" + largeText2.text;

            _contentsUIAnchor[0].SetActive(true);
            _contentsUIAnchor[1].SetActive(true);

            // Row 0 shows two epic chests with rarity range 2 to 4. Row 1 shows ten great chests
            // with range 1 to 4.
            largeChestText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_EPIC") + " x2";
            bottomRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[2]) + "]";
            bottomRarityText.color = Constants._rarityColor[2];
            topRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[4]) + "]";
            topRarityText.color = Constants._rarityColor[4];

            largeChestText2.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_GREAT") + " x10";
            bottomRarityText2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[1]) + "]";
            bottomRarityText2.color = Constants._rarityColor[1];
            topRarityText2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[4]) + "]";
            topRarityText2.color = Constants._rarityColor[4];

            // Each label starts 10 units after the right edge of the one before it, measured by
            // preferredWidth. For example, a prefix at x 0 with width 120 puts the bottom rarity
            // at 130. This is why the texts must be set before the layout runs.
            bottomRarityText.rectTransform.anchoredPosition =
                new Vector2(largeText.rectTransform.anchoredPosition.x + largeText.preferredWidth + 10f,
                    bottomRarityText.rectTransform.anchoredPosition.y);
            swungDashText.rectTransform.anchoredPosition =
                new Vector2(bottomRarityText.rectTransform.anchoredPosition.x + bottomRarityText.preferredWidth + 10f,
                    swungDashText.rectTransform.anchoredPosition.y);
            topRarityText.rectTransform.anchoredPosition =
                new Vector2(swungDashText.rectTransform.anchoredPosition.x + swungDashText.preferredWidth + 10f,
                    topRarityText.rectTransform.anchoredPosition.y);

            bottomRarityText2.rectTransform.anchoredPosition =
                new Vector2(largeText2.rectTransform.anchoredPosition.x + largeText2.preferredWidth + 10f,
                    bottomRarityText2.rectTransform.anchoredPosition.y);
            swungDashText2.rectTransform.anchoredPosition =
                new Vector2(bottomRarityText2.rectTransform.anchoredPosition.x + bottomRarityText2.preferredWidth + 10f,
                    swungDashText2.rectTransform.anchoredPosition.y);
            topRarityText2.rectTransform.anchoredPosition =
                new Vector2(swungDashText2.rectTransform.anchoredPosition.x + swungDashText2.preferredWidth + 10f,
                    topRarityText2.rectTransform.anchoredPosition.y);
            
            // Show UI
            gameObject.SetActive(true);
            // Moves the panel back to the centre, undoing the offscreen offset set in Start and
            // CloseUI.
            transform.localPosition = Vector3.zero;

            // Add Success Purchase Callback
            UnityInAppPurchaseManager.GetSharedInstance().PurchaseSuccessCallback = (string productId) =>
            {
                PlayerPrefs.SetInt("IsFirstPurchase", 1);

                // Close UI
                CloseUI();

                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);

                GameUIController._sharedInstance.SetBottomTabState(2);
                _marketUIController.ProcessDailyPurchase();
            };
        }
        else
            return;

        // Reached only when the popup was shown, because the else branch returns first.
        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
    }

    private void BackButtonEvent()
    {
        CloseUI();
    }
}
