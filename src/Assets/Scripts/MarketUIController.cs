/*
 * Runs the market screen where the player picks one of four chest offers, pays with a store
 * purchase, gold or a free timer, and then opens the chests one at a time. A purchase path rolls
 * every reward up front with GetEquipmentFromChest, stores them by chest number, zooms the chest
 * camera and switches on pick mode. Update then ray-casts clicks to a chest, and
 * OpenChestCoroutine plays its opening, hides the market and passes ChestOpenActionEndEvent to the
 * reward popup as its callback. That callback counts down _remainChest and either re-arms picking
 * or restores the camera and reopens the market. _selectedIndex, set by PlayChestAction, ties the
 * selected tab to the price, the chest layout and how chest numbers map to chest types.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MarketUIController : MonoBehaviour
{
	/// <summary>
	/// Tabs 0 to 3 map to the 12-chest, 6-chest and 1-chest store packs and the large chest bought
	/// with gold or free time.
	/// </summary>
	public Button _backButton;
	public Image _checkImage;
	public Button[] _chestSelectButton;
	public GameObject[] _contentsUIAnchor;

    public Button _buyButton;
    public Button _openButton;
    public Button _buyLargeChestButton;

    /// <summary>
    /// Current tab, written only by PlayChestAction. It selects the product id for the buy button,
    /// the chest anchor to show and the chest type that Update gives a clicked chest.
    /// </summary>
    int _selectedIndex;

    public GameObject _marketChestUI;
	public GameObject[] _chestAnchor;
	public Camera _chestUICamera;
	public SpriteRenderer _whiteoutSprite;
	public Transform _normalCamTransform;
	public Transform _zoomCamTransform;
    /// <summary>
    /// Gate read by Update: clicks only open a chest while this is true. It is cleared on a hit so
    /// that one chest opens at a time.
    /// </summary>
    bool _isChestPick;

	/// <summary>
	/// Rewards rolled for the current purchase, indexed by chest number, so chest "Chest3" opens
	/// entry 3.
	/// </summary>
	List<Vector2> _purchasedEquipmentList = new List<Vector2>();
	/// <summary>
	/// Copy of the rolled rewards that loses one matching entry per opened chest, so later openings
	/// count only the duplicates still unopened.
	/// </summary>
	public List<Vector2> _tempPurchasedEquipmentList = new List<Vector2>();
    /// <summary>
    /// Chests still to open in the current purchase. It reaches 0 in ChestOpenActionEndEvent, which
    /// ends pick mode.
    /// </summary>
    int _remainChest;

    public GameObject _freeChestMarkUI;

    void Awake()
	{
		// Selecting tab 0 here runs PlayChestAction at once up to its first yield, so
		// _selectedIndex and the visible chest anchor are set before Start runs.
		ChestButtonEvent(0);
	}

	// Use this for initialization
	void Start()
	{
		// Tabs 0 to 2 show the chest count in front of the localized label, for example "12 " plus
		// the text for tab 0. Tab 3's label is written by the free-timer code instead.
		_chestSelectButton[0].transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizedText("MARKET_CHEST");
		_chestSelectButton[0].transform.Find("Text").GetComponent<Text>().text = "12 " + _chestSelectButton[0].transform.Find("Text").GetComponent<Text>().text;
		_chestSelectButton[1].transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizedText("MARKET_CHEST");
		_chestSelectButton[1].transform.Find("Text").GetComponent<Text>().text = "6 " + _chestSelectButton[1].transform.Find("Text").GetComponent<Text>().text;
		_chestSelectButton[2].transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizedText("MARKET_CHEST");
		_chestSelectButton[2].transform.Find("Text").GetComponent<Text>().text = "1 " + _chestSelectButton[2].transform.Find("Text").GetComponent<Text>().text;
		
		_backButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameUIController._sharedInstance.SetBottomTabState(0);
        });
		
		_chestSelectButton[0].onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            ChestButtonEvent(0);
        });
		
		_chestSelectButton[1].onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            ChestButtonEvent(1);
        });
		
		_chestSelectButton[2].onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            ChestButtonEvent(2);
        });
		
		_chestSelectButton[3].onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            ChestButtonEvent(3);
        });


        // Free large chest. It zooms the chest camera over 1.5 s, turns off UI raycasts so only
        // chest clicks count, rolls one Large reward and then starts the next waiting period.
        _openButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetFreeLargeChest, 1);
            AndroidBackButtonManager._sharedInstance._isEnabled = false;
			iTween.MoveTo(_chestUICamera.gameObject, _zoomCamTransform.position, 1.5f);
			iTween.RotateTo(_chestUICamera.gameObject, _zoomCamTransform.rotation.eulerAngles, 1.5f);
			_chestUICamera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
            _isChestPick = true;
			GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = false;
            _purchasedEquipmentList.Clear();
			_tempPurchasedEquipmentList.Clear();
            _remainChest = 1;
			Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Large);
			_purchasedEquipmentList.Add(item);
			_tempPurchasedEquipmentList.Add(item);

            // Each free chest makes the next wait longer: 1, 3 and 6 minutes for the first three,
            // one hour for the fourth and fifth, then 6 hours. FreeChestGetCount is read before it
            // is incremented below.
            System.TimeSpan spanForFreeChestWaitingTime;
            int chestGetCount = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.FreeChestGetCount);
            switch (chestGetCount)
            {
            case 0:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddMinutes(1)).Ticks);
                break;
            case 1:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddMinutes(3)).Ticks);
                break;
            case 2:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddMinutes(6)).Ticks);
                break;
            case 3:
            case 4:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddHours(1)).Ticks);
                break;
            case 5:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddHours(6)).Ticks);
                break;
            default:
                spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.AddHours(6)).Ticks);
                break;
            }

            // The recharge time is stored as total seconds of the local clock's ticks plus the
            // wait. RefreshFreeChestTime compares it the same way.
            double targetTime = spanForFreeChestWaitingTime.TotalSeconds;
            GameDataManager.AddGameData(GameDataManager.GameDataID.FreeChestGetCount, 1);
            GameDataManager.SetGameData(GameDataManager.GameDataID.FreeChestRechargeTime, targetTime.ToString());

            spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.Ticks));
            double currentTime = spanForFreeChestWaitingTime.TotalSeconds;
            
            // diffTime is just the wait in seconds. For the second free chest that is 180, which
            // shows as 00:03:00. 3725 s would give 1 hour, (3725-3600)/60 = 2 minutes and 3725 %
            // 60 = 5 seconds, shown as 01:02:05.
            double diffTime = targetTime - currentTime;
            int hours = (int)(diffTime / 3600);
            int minutes = (int)((diffTime - hours * 3600) / 60);
            int seconds = (int)diffTime % 60;
            
            _chestSelectButton[3].transform.Find("Text").GetComponent<Text>().text = string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", seconds);
            _openButton.interactable = false;
            _freeChestMarkUI.SetActive(false); 
        });


        // Gold-paid large chest. The 1000 gold is subtracted with no check here, because the
        // button is made interactable only when gold is at least 1000 (ChestButtonEvent case 3 and
        // the check below). The rest follows the free chest path.
        _buyLargeChestButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            GameDataManager.AddGameData(GameDataManager.GameDataID.Gold, -1000);
            GameUIController._sharedInstance._goldText.text = string.Empty + (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold);
            AndroidBackButtonManager._sharedInstance._isEnabled = false;
			iTween.MoveTo(_chestUICamera.gameObject, _zoomCamTransform.position, 1.5f);
			iTween.RotateTo(_chestUICamera.gameObject, _zoomCamTransform.rotation.eulerAngles, 1.5f);
			_chestUICamera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
            _isChestPick = true;
			GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = false;
            _purchasedEquipmentList.Clear();
			_tempPurchasedEquipmentList.Clear();
            _remainChest = 1;
			Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Large);
			_purchasedEquipmentList.Add(item);
			_tempPurchasedEquipmentList.Add(item);

            _openButton.interactable = false;
            // Once the balance drops below the price, the button is disabled so another 1000
            // cannot be taken.
            if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold) < 1000)
            {
                _buyLargeChestButton.interactable = false;
            }
            _freeChestMarkUI.SetActive(false); 
        });


        // Store purchase for tabs 0 to 2. Tab 3 hides this button. The result arrives later
        // through the callbacks set in SetOnOffMarketUI.
        _buyButton.onClick.AddListener(() => 
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // The loading overlay stays on until one of the purchase callbacks turns it off.
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);

                switch (_selectedIndex)
                {
                case 0:
                    Analytics.CustomEvent ("Market", new Dictionary<string, object>
                        {
                            { "Purchase Try", "9.99" }
                        });
                    break;
                case 1:
                    Analytics.CustomEvent ("Market", new Dictionary<string, object>
                        {
                            { "Purchase Try", "5.99" }
                        });
                    break;
                case 2:
                    Analytics.CustomEvent ("Market", new Dictionary<string, object>
                        {
                            { "Purchase Try", "0.99" }
                        });
                    break;
                }

                // The product id comes from _selectedIndex, so Constants._productId must be
                // ordered like tabs 0 to 2.
                UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(Constants._productId[_selectedIndex]);
            }
            else
            {
                GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_INTERNETFAILED_TITLE"), 
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_INTERNETFAILED_TEXT"), null);
            }
        });
	}

    /// <summary>
    /// Grants the 12-chest pack without going through the store: it selects tab 0, which sets
    /// _selectedIndex and lays out twelve chests, then rolls the rewards.
    /// </summary>
    public void ProcessDailyPurchase()
    {
        ChestButtonEvent(0);
        BuyButtonEvent(0);
    }

    /// <summary>
    /// Starts chest pick mode and rolls every reward before any chest is opened. The rolls already
    /// raise equipment levels, so opening only reveals them. List order matches chest numbers:
    /// Great rolls come first and Epic rolls last. This is the same split that PlayChestAction and
    /// Update use.
    /// </summary>
    void BuyButtonEvent(int index)
    {
        AndroidBackButtonManager._sharedInstance._isEnabled = false;
        iTween.MoveTo(_chestUICamera.gameObject, _zoomCamTransform.position, 1.5f);
        iTween.RotateTo(_chestUICamera.gameObject, _zoomCamTransform.rotation.eulerAngles, 1.5f);
        _chestUICamera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
        _isChestPick = true;
        GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = false;
        _purchasedEquipmentList.Clear();
        _tempPurchasedEquipmentList.Clear();
        switch (index)
        {
        // Pack 0: chests 0 to 9 are Great and chests 10 and 11 are Epic.
        case 0:
            _remainChest = 12;
            for (int i = 0; i < 12; ++i)
            {
                if (i < 10)
                {
                    Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Great);
                    _purchasedEquipmentList.Add(item);
                    _tempPurchasedEquipmentList.Add(item);
                }
                else
                {
                    Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Epic);
                    _purchasedEquipmentList.Add(item);
                    _tempPurchasedEquipmentList.Add(item);
                }
            }
            break;
        // Pack 1: chests 0 to 4 are Great and chest 5 is Epic.
        case 1:
            _remainChest = 6;
            for (int i = 0; i < 6; ++i)
            {
                if (i < 5)
                {
                    Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Great);
                    _purchasedEquipmentList.Add(item);
                    _tempPurchasedEquipmentList.Add(item);
                }
                else
                {
                    Vector2 item = GetEquipmentFromChest(TargetTileController.ChestType.Epic);
                    _purchasedEquipmentList.Add(item);
                    _tempPurchasedEquipmentList.Add(item);
                }
            }
            break;
        case 2:
            _remainChest = 1;
            Vector2 item2 = GetEquipmentFromChest(TargetTileController.ChestType.Great);
            _purchasedEquipmentList.Add(item2);
            _tempPurchasedEquipmentList.Add(item2);
            break;
        // Any other index gets one Great chest, the same as pack 2. The store success callback
        // sends every unknown product id here.
        default:
            _remainChest = 1;
            Vector2 item3 = GetEquipmentFromChest(TargetTileController.ChestType.Great);
            _purchasedEquipmentList.Add(item3);
            _tempPurchasedEquipmentList.Add(item3);
            break;
        }    
    }

    /// <summary>
    /// Updates the free-chest tab from the stored recharge time. A past time enables the open
    /// button and shows the free mark. Otherwise the remaining time is shown as HH:MM:SS and
    /// opening is blocked. If the stored value does not parse, targetTime stays 0, the difference
    /// is negative, and the chest counts as free.
    /// </summary>
    public void RefreshFreeChestTime()
    {
        double targetTime = 0;
        double currentTime = 0;
        double.TryParse((string)GameDataManager.GetGameData(GameDataManager.GameDataID.FreeChestRechargeTime), out targetTime);
        var diffTime = System.TimeSpan.FromSeconds(targetTime);

        var spanForFreeChestWaitingTime = System.TimeSpan.FromTicks((System.DateTime.Now.Ticks));
        currentTime = spanForFreeChestWaitingTime.TotalSeconds;

        double dif = targetTime - currentTime;

        if (dif < 0)
        {
            _openButton.interactable = true;
            _chestSelectButton[3].transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizedText("BUTTON_FREE");
            _freeChestMarkUI.SetActive(true); 
        }
        else
        {
            int hours = (int)(dif / 3600);
            int minutes = (int)((dif - hours * 3600) / 60);
            int seconds = (int)dif % 60;
            
            _chestSelectButton[3].transform.Find("Text").GetComponent<Text>().text = string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", seconds);
            _openButton.interactable = false;
            _freeChestMarkUI.SetActive(false); 
        }
    }

    /// <summary>
    /// Switches the market to tab index. It marks the tab, fills the contents panel with counts and
    /// rarity ranges, lays the range labels out in a row, picks which buy buttons show, and
    /// restarts the chest display. index must be 0 to 3, since _chestSelectButton, _productId and
    /// the switch are indexed with it.
    /// </summary>
    public void ChestButtonEvent(int index)
	{
		for(int i = 0; i < _chestSelectButton.Length; ++i)
		{
			// The selected tab is the only non-interactable button, so clicking it again does
			// nothing.
			_chestSelectButton[i].interactable = !(i == index);
		}
		_checkImage.transform.localPosition = new Vector3(_chestSelectButton[index].transform.localPosition.x + 3, -8, 0);
		
		Text chanceText1 = _contentsUIAnchor[0].transform.Find("ChanceForText").GetComponent<Text>();
		Text chanceText2 = _contentsUIAnchor[1].transform.Find("ChanceForText").GetComponent<Text>();
		Text contentsText1 = _contentsUIAnchor[0].transform.Find("ChestText").GetComponent<Text>();
		Text contentsText2 = _contentsUIAnchor[1].transform.Find("ChestText").GetComponent<Text>();
		Text rarityOfLeft1 = _contentsUIAnchor[0].transform.Find("BottomRarityText").GetComponent<Text>();
		Text rarityOfLeft2 = _contentsUIAnchor[1].transform.Find("BottomRarityText").GetComponent<Text>();
		Text dash1 = _contentsUIAnchor[0].transform.Find("SwungDashText").GetComponent<Text>();
		Text dash2 = _contentsUIAnchor[1].transform.Find("SwungDashText").GetComponent<Text>();
		Text rarityOfRight1 = _contentsUIAnchor[0].transform.Find("TopRarityText").GetComponent<Text>();
		Text rarityOfRight2 = _contentsUIAnchor[1].transform.Find("TopRarityText").GetComponent<Text>();
		
		// Both rows start with the same "-" prefixed label. Each case below fills in only its
		// chest name and rarity range.
		LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CONTENTS_LARGE", true, ref chanceText1);
		chanceText1.text = "-" + chanceText1.text;
		LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CONTENTS_LARGE", true, ref chanceText2);
		chanceText2.text = "-" + chanceText2.text;
		
		switch (index)
		{
		case 0:
			// Each range is shown as the lowest and highest rarity the chest can give. Pack rows
			// list Epic chests (Epic to Mythic) and Great chests (Rare to Mythic). The single
			// packs hide the second row.
			_contentsUIAnchor[0].SetActive(true);
			_contentsUIAnchor[1].SetActive(true);
			contentsText1.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_EPIC") + " x2";
			rarityOfLeft1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Epic]) + "]";
			rarityOfLeft1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Epic];
			rarityOfRight1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];
			
			contentsText2.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_GREAT") + " x10";
			rarityOfLeft2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Rare]) + "]";
			rarityOfLeft2.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Rare];
			rarityOfRight2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight2.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];
			break;
			
		case 1:
			_contentsUIAnchor[0].SetActive(true);
			_contentsUIAnchor[1].SetActive(true);
			contentsText1.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_EPIC") + " x1";
			rarityOfLeft1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Epic]) + "]";
			rarityOfLeft1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Epic];
			rarityOfRight1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];

			contentsText2.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_GREAT") + " x5";
			rarityOfLeft2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Rare]) + "]";
			rarityOfLeft2.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Rare];
			rarityOfRight2.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight2.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];
			break;
			
		case 2:
			_contentsUIAnchor[0].SetActive(true);
			_contentsUIAnchor[1].SetActive(false);
			contentsText1.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_GREAT") + " x1";
			rarityOfLeft1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Rare]) + "]";
			rarityOfLeft1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Rare];
			rarityOfRight1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];
			break;
			
		case 3:
			_contentsUIAnchor[0].SetActive(true);
			_contentsUIAnchor[1].SetActive(false);
			contentsText1.text = LocalizationManager.GetSharedInstance().GetLocalizedString("MARKET_CHEST_LARGE") + " x1";
			rarityOfLeft1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Common]) + "]";
			rarityOfLeft1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Common];
			rarityOfRight1.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[(int)TargetTileController.EquipmentRarity.Mythic]) + "]";
			rarityOfRight1.color = Constants._rarityColor[(int)TargetTileController.EquipmentRarity.Mythic];

            // The gold button is enabled only when gold covers the 1000 price that its click
            // handler subtracts.
            if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold) >= 1000)
            {
                _buyLargeChestButton.interactable = true;
            }
            else
            {
                _buyLargeChestButton.interactable = false;
            }
            break;
		}
		
		// Lays out each row left to right, each label 10 units after the previous label's
		// preferred width. This is why it runs after the texts are set. For example, a chance
		// label at x 0 with width 120 puts the left rarity at x 130.
		rarityOfLeft1.rectTransform.anchoredPosition = new Vector2(chanceText1.rectTransform.anchoredPosition.x + chanceText1.preferredWidth + 10, rarityOfLeft1.rectTransform.anchoredPosition.y);
		dash1.rectTransform.anchoredPosition = new Vector2(rarityOfLeft1.rectTransform.anchoredPosition.x + rarityOfLeft1.preferredWidth + 10, dash1.rectTransform.anchoredPosition.y);
		rarityOfRight1.rectTransform.anchoredPosition = new Vector2(dash1.rectTransform.anchoredPosition.x + dash1.preferredWidth + 10, rarityOfRight1.rectTransform.anchoredPosition.y);
		rarityOfLeft2.rectTransform.anchoredPosition = new Vector2(chanceText2.rectTransform.anchoredPosition.x + chanceText2.preferredWidth + 10, rarityOfLeft2.rectTransform.anchoredPosition.y);
		dash2.rectTransform.anchoredPosition = new Vector2(rarityOfLeft2.rectTransform.anchoredPosition.x + rarityOfLeft2.preferredWidth + 10, dash2.rectTransform.anchoredPosition.y);
		rarityOfRight2.rectTransform.anchoredPosition = new Vector2(dash2.rectTransform.anchoredPosition.x + dash2.preferredWidth + 10, rarityOfRight2.rectTransform.anchoredPosition.y);

        if (index == 3)
        {
            _openButton.gameObject.SetActive(true);
            _buyLargeChestButton.gameObject.SetActive(true);
            _buyButton.gameObject.SetActive(false);
        } 
        else
        {
            _openButton.gameObject.SetActive(false);
            _buyLargeChestButton.gameObject.SetActive(false);
            _buyButton.gameObject.SetActive(true);
            // Price text comes from the store manager for this tab's product id. That is only
            // valid for tabs 0 to 2, which is the only branch that reads it.
            _buyButton.transform.Find("PriceText").GetComponent<Text>().text = UnityInAppPurchaseManager.GetSharedInstance().GetPriceStrings(Constants._productId[index]); 
        }

        // Stops any earlier drop sequence, including its ChestDrop coroutines, before the new
        // tab's chests are shown.
        StopAllCoroutines();
        StartCoroutine(PlayChestAction(index));
	}

	/// <summary>
	/// Weighted random pick of one equipment item across the four equipment types. It counts only
	/// items whose rarity plus one is at least the chest type's number, and each item is weighted
	/// by its GetChance stat at its current level. The winner is marked new and gains one level.
	/// The result is (type, index) as a Vector2.
	/// </summary>
	public static Vector2 GetEquipmentFromChest(TargetTileController.ChestType chestType)
	{
		int chance = 0;
		
		for (int type = 0; type < 4; ++type)
		{
			for (int i = 0; i < Constants._equipmentCount[type]; ++i)
			{
				int getChance = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo((PlayerCostumeController.EquipmentType)type, i, GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i), PlayerParameterController.StatType.GetChance);
				int rarity = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)type, i);
				int chestRarity = (int)chestType;
				// The first pass sums the weights of eligible items. With weights 3, 5 and 2 the
				// total is 10.
				if ((rarity + 1) >= chestRarity)
				{
					chance += getChance;
				}
			}
		}
		
		// The second pass walks the same items in the same order with a running total and takes
		// the first item whose total exceeds the roll. With a roll of 6 the totals are 3 and then
		// 8, so the second item wins. Levels change only after the pick, so both passes see the
		// same weights.
		int randomindex = Random.Range(0, chance);
		int standardChance = 0;
		for (int type = 0; type < 4; ++type)
		{
			for (int i = 0; i < Constants._equipmentCount[type]; ++i)
			{
				int getChance = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo((PlayerCostumeController.EquipmentType)type, i, GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i), PlayerParameterController.StatType.GetChance);
				int rarity = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)type, i);
				int chestRarity = (int)chestType;
				if ((rarity + 1) >= chestRarity)
				{
					standardChance += getChance;
					
					if (randomindex < standardChance)
					{
						GameDataManager.SetIsNewEquipment((PlayerCostumeController.EquipmentType)type, i, true);
						int level = GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i);
						GameDataManager.SetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i, level + 1);
						
						return new Vector2(type, i);
					}
				}
				
			}
		}
		
		// Reached only if no eligible item ends the walk, for example when all eligible weights
		// are zero. Item 0 of type 0 is then returned, with no level change.
		return Vector2.zero;
	}
	
	/// <summary>
	/// Callback passed to the reward popup after each opened chest. The last chest restores the
	/// normal camera, shows every chest of the current tab again, re-enables the back button and
	/// reopens the market. Otherwise the chest view comes back in pick mode with already opened
	/// chests still hidden.
	/// </summary>
	void ChestOpenActionEndEvent()
	{
		_remainChest -= 1;
		_whiteoutSprite.color = Color.clear;
		_whiteoutSprite.enabled = false;
		if(_remainChest == 0)
		{
			GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = true;
			_isChestPick = false;
			_chestUICamera.enabled = true;
			_chestUICamera.clearFlags = UnityEngine.CameraClearFlags.Depth;
			_chestUICamera.transform.position = _normalCamTransform.position;
			_chestUICamera.transform.rotation = _normalCamTransform.rotation;
		
			for(int i = 0; i < _chestAnchor[_selectedIndex].transform.childCount; ++i)
			{
				// Children must be named "Chest0" up to "Chest" plus childCount minus 1, or Find
				// returns null here.
				_chestAnchor[_selectedIndex].transform.Find("Chest" + i).gameObject.SetActive(true);
			}
            AndroidBackButtonManager._sharedInstance._isEnabled = true;
            // Reopening the market also restarts PlayChestAction, so the chests drop in again.
            SetOnOffMarketUI(true);
        }
        else
        {
            GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = false;
            _isChestPick = true;
            _chestUICamera.enabled = true;
            // OpenChestCoroutine deactivated this object through SetOnOffMarketUI(false). It is
            // reactivated here without calling that method, so the drop animation does not replay.
            gameObject.SetActive(true);
            _marketChestUI.SetActive(true);
            BackgroundManager._sharedInstance.SetAmbientLightForMarket(true);
        }
	}
	
	/// <summary>
	/// Shows only the chest anchor for actionIndex, records it as _selectedIndex, raises each chest
	/// 7 units and drops them in a staggered order. Up to the first yield this runs at once when
	/// started, so _selectedIndex is set before StartCoroutine returns.
	/// </summary>
	IEnumerator PlayChestAction(int actionIndex)
	{
		for(int i = 0; i < _chestAnchor.Length; ++i)
		{
			_chestAnchor[i].gameObject.SetActive(i == actionIndex);
		}
		_selectedIndex = actionIndex;
		List<int> indexList = new List<int>();
		
		for(int chest = 0; chest < _chestAnchor[_selectedIndex].transform.childCount; ++chest)
		{
			// Every chest is lifted by 7 local units. ChestDrop then moves it to local y 0, which
			// gives the fall.
			_chestAnchor[_selectedIndex].transform.Find("Chest" + chest).localPosition = _chestAnchor[_selectedIndex].transform.Find("Chest" + chest).localPosition + (new Vector3(0, 7, 0));
			indexList.Add(chest);
		}
		
		switch(_selectedIndex)
		{
		case 0:
			int chestIndex = 0;
			for(int i = 0; i < 10; ++i)
			{
				// Random.Range with ints excludes the maximum. Drawing from all but the last two
				// entries leaves chests 10 and 11 for the two Epic drops. With twelve chests, the
				// first draw picks one of positions 0 to 9.
				chestIndex = indexList[Random.Range(0, indexList.Count - 2)];
				indexList.Remove(chestIndex);
				StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest" + chestIndex).gameObject, "ChestGreat_Idle", "ChestGreat_Drop"));
				yield return new WaitForSeconds(0.03f);
			}
			
			yield return new WaitForSeconds(0.03f);
			
			// Only the two highest chest numbers remain at this point, and they get the Epic
			// animations that match their Epic rewards.
			chestIndex = indexList[Random.Range(0, indexList.Count)];
			indexList.Remove(chestIndex);
			StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest" + chestIndex).gameObject, "ChestEpic_Idle", "ChestEpic_Drop"));
			yield return new WaitForSeconds(0.05f);
			chestIndex = indexList[Random.Range(0, indexList.Count)];
			indexList.Remove(chestIndex);
			StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest" + chestIndex).gameObject, "ChestEpic_Idle", "ChestEpic_Drop"));
			break;
			
		case 1:
			int chestIndex2 = 0;
			for(int i = 0; i < 5; ++i)
			{
				// Excluding only the last entry keeps chest 5 for the single Epic drop after the
				// five Great ones.
				chestIndex2 = indexList[Random.Range(0, indexList.Count - 1)];
				indexList.Remove(chestIndex2);
				StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest" + chestIndex2).gameObject, "ChestGreat_Idle", "ChestGreat_Drop"));
				yield return new WaitForSeconds(0.03f);
			}
			
			yield return new WaitForSeconds(0.03f);
			chestIndex2 = indexList[Random.Range(0, indexList.Count)];
			indexList.Remove(chestIndex2);
			StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest" + chestIndex2).gameObject, "ChestEpic_Idle", "ChestEpic_Drop"));
			break;
			
		case 2:
			StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest0").gameObject, "ChestGreat_Idle", "ChestGreat_Drop"));
			break;
			
		case 3:
			StartCoroutine(ChestDrop(_chestAnchor[_selectedIndex].transform.Find("Chest0").gameObject, "ChestLarge_Idle", "ChestLarge_Drop"));
			break;
		}
	}
	
	/// <summary>
	/// Starts the idle animation on the chest's first child, tweens the chest to local y 0 over 0.1
	/// s with ease-in, then plays the drop animation once it has landed.
	/// </summary>
	IEnumerator ChestDrop(GameObject chest, string strIdleName, string strDropName)
	{
		chest.transform.GetChild(0).GetComponent<Animation>().Play(strIdleName);
		iTween.MoveTo(chest, iTween.Hash("y", 0, "time", 0.1f, "easetype", iTween.EaseType.easeInQuad.ToString(), "islocal", true));
		yield return new WaitForSeconds(0.1f);
		chest.transform.GetChild(0).GetComponent<Animation>().Play(strDropName);
	}

    /// <summary>
    /// Reassigns all four store callbacks to this controller on every call, then shows or hides the
    /// market, its chest view and the market lighting. Showing it with the free mark active selects
    /// tab 3, and showing it always replays the chest drop for the current tab.
    /// </summary>
    public void SetOnOffMarketUI(bool isOn)
    {
        // 콜백식 구현
        UnityInAppPurchaseManager.GetSharedInstance().PurchaseSuccessCallback = (productId) =>
        {
            Debug.Log ("Chest Purchase Success");
            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);

            // 구매한 패키지에 맞는 버튼 이벤트 처리
            if (productId == Constants._productId[0])
            {
                BuyButtonEvent(0);
            }
            else if (productId == Constants._productId[1])
            {
                BuyButtonEvent(1);
            }
            else
            {
                BuyButtonEvent(2);
            }

            // 분석 시스템 체크
            Analytics.CustomEvent ("Velification Success", new Dictionary<string, object>
                                   {
                { "IsSuccess", true }
            });
        };

        UnityInAppPurchaseManager.GetSharedInstance().PurchaseFailedCallback = () => {

            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);
            GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(
                                LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_PURCHAESFAILED_TITLE"), 
                                LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_PURCHAESFAILED_TEXT"), null);
        };

        UnityInAppPurchaseManager.GetSharedInstance().PurchaseCanceledCallback = () => {
            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);
        };

        // A failed verification only hides the loading overlay and logs the analytics event with
        // IsSuccess false. No popup is shown.
        UnityInAppPurchaseManager.GetSharedInstance().VelificationFailedCallback = () =>
        {
            GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);
            Analytics.CustomEvent ("Velification Success", new Dictionary<string, object>
                                   {
                { "IsSuccess", false }
            });
        };

        gameObject.SetActive(isOn);
		
        _marketChestUI.SetActive(isOn);
        if(isOn)
        {
            // The free mark is active only when RefreshFreeChestTime found the timer expired, so
            // the market opens on the free chest tab.
            if (_freeChestMarkUI.activeInHierarchy)
            {
                ChestButtonEvent(3);
            }
            StartCoroutine(PlayChestAction(_selectedIndex));
        }

        BackgroundManager._sharedInstance.SetAmbientLightForMarket(isOn);
        GameUIController._sharedInstance.SetArmoryNewNotiUI();
    }

    /// <summary>
    /// Opens one clicked chest. It crossfades the open animation of the model that matches
    /// chestType, fades the screen to white over 0.8 s, holds 0.6 s, hides the chest and the
    /// market, and shows the reward popup for that chest's rolled item. ChestOpenActionEndEvent is
    /// passed as the popup's callback.
    /// </summary>
    IEnumerator OpenChestCoroutine(GameObject chestObj, TargetTileController.ChestType chestType, int chestIndex)
    {
        GameObject chest = null;
        string strAniName = string.Empty;
        switch (chestType)
        {
        case TargetTileController.ChestType.Large:
            chest = chestObj.transform.Find("CHEST_LARGE").gameObject;
            strAniName = "ChestLarge_Open";
            break;

        case TargetTileController.ChestType.Great:
            chest = chestObj.transform.Find("CHEST_GREAT").gameObject;
            strAniName = "ChestGreat_Open";
            break;
            
        case TargetTileController.ChestType.Epic:
            chest = chestObj.transform.Find("CHEST_EPIC").gameObject;
            strAniName = "ChestEpic_Open";
            break;
			
        default:
            chest = chestObj.transform.Find("CHEST_LARGE").gameObject;
            strAniName = "ChestLarge_Open";
            break;
        }
		
        chest.GetComponent<Animation>().CrossFade(strAniName, 0.2f);
        AudioManager.GetSharedInstance().PlayAudioSource("Chest Open");
        yield return new WaitForSeconds(0.2f);
		
        float duration = 0.8f;
        _whiteoutSprite.enabled = true;
        while (duration > 0)
        {
            // Alpha rises linearly from 0 to 1 as duration counts down. With 0.4 s left it is 1 -
            // 0.4/0.8 = 0.5.
            _whiteoutSprite.color = new Color(1, 1, 1, 1 - duration / 0.8f);
            duration -= Time.deltaTime;
            yield return null;
        }
		
        _whiteoutSprite.color = Color.white;
        yield return new WaitForSeconds(0.6f);
		
        chestObj.gameObject.SetActive(false);
        _chestUICamera.enabled = false;
		GameUIController._sharedInstance.GetComponent<GraphicRaycaster>().enabled = true;

        // This deactivates this object, which stops its coroutines. No yield follows, so the rest
        // of this step still runs.
        SetOnOffMarketUI(false);

        PlayerCostumeController.EquipmentType equipmentType = (PlayerCostumeController.EquipmentType)(int)_purchasedEquipmentList[chestIndex].x;
        int equipmentIndex = (int)_purchasedEquipmentList[chestIndex].y;

        // The count includes this chest's own entry. If the same item was rolled three times, the
        // first of them opened passes 3, then 2, then 1, because one match is removed below each
        // time.
        List<Vector2> overlap = _tempPurchasedEquipmentList.FindAll(s => s.x == ((int)equipmentType) && 
            s.y == equipmentIndex);
		
        GameUIController._sharedInstance._openChestUICtrl.SetOnGachaUI(equipmentType, equipmentIndex, overlap.Count, ChestOpenActionEndEvent);

        _tempPurchasedEquipmentList.Remove(overlap[0]);
    }

    /// <summary>
    /// In pick mode a mouse-button release casts a ray from the chest camera, up to 20 units. A hit
    /// chest's number is taken from its name after the first five characters, for example "Chest7"
    /// gives 7. That number is both the reward index and the basis for the chest type.
    /// </summary>
    void Update()
	{
		if (_isChestPick && Input.GetKeyUp(KeyCode.Mouse0))
		{
			RaycastHit hit;
			Ray ray = _chestUICamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, 20))
			{
				// Cleared before opening so that further clicks are ignored until
				// ChestOpenActionEndEvent re-arms picking.
				_isChestPick = false;

				int resultType = int.Parse (hit.transform.name.Substring("chest".Length));

				switch (_selectedIndex)
				{
				// The split matches BuyButtonEvent and PlayChestAction: in the 12-chest pack,
				// numbers below 10 are Great and 10 and 11 are Epic.
				case 0:
					if(resultType < 10)
					{
						StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Great, resultType));
					}
					else
					{
						StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Epic, resultType));
					}
					break;
					
				case 1:
					// In the 6-chest pack, numbers 0 to 4 are Great and 5 is Epic.
					if(resultType < 5)
					{
						StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Great, resultType));
					}
					else
					{
						StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Epic, resultType));
					}
					break;
					
				case 2:
					StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Great, resultType));
					break;
					
				case 3:
					StartCoroutine(OpenChestCoroutine(hit.transform.gameObject, TargetTileController.ChestType.Large, resultType));
					break;
				}
			}
		}
	}
}
