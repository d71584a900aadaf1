/*
 * Runs the blacksmith screen, where the player browses owned and locked equipment by type,
 * previews one item in 3D with its stats and rarity effect, and equips it. Awake seeds
 * _focusedIndex with the equipped indices and opens the weapon tab. SetEquipmentTabUI either hands
 * the screen to the bracelet controller or shows the armory list, resets sorting through
 * SortingButtonEvent and then redraws the preview with SetFocusedUI. SetFocus and EquipButtonEvent
 * change the focused or equipped item and then call SetFocusedUI again. All of these share
 * _equipmentType and _focusedIndex, whose slots 0 to 3 follow the equipment type ordinals.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlacksmithUIController : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other code reaches the live screen through it and
	/// finds null once it is destroyed.
	/// </summary>
	public static BlacksmithUIController _sharedInstance;
	
	public GameUIController _gameUICtrl;

	/// <summary>
	/// SetEquipmentTabUI loops over this array's length and uses the same index into the image and
	/// name arrays, so those two must be at least as long.
	/// </summary>
	public GameObject[] _equipmentUITab;
	public Image[] _equipmentUIImage;
	public Text[] _equipmentTabNameText;

	/// <summary>
	/// One badge per equipment type ordinal 0 to 3, filled by SetEquipmentNewNotiUI.
	/// </summary>
	public Image[] _newNotiImage;
	public Text[] _newNotiCountText;
	
	public PlayerController _playerCtrl;
	/// <summary>
	/// Fetched from _playerCtrl in Awake; it supplies the preview meshes and rebuilds the player's
	/// look after equipping.
	/// </summary>
	PlayerCostumeController _playerCostumeCtrl;

	public Image _equipmentShortcutImage;
	public Text _equipmentNameText;
	public GameObject _focusedUIAnchor;

	public Text _focusedRarityText;
	public Text _mainStatTypeText;

	/// <summary>
	/// Spun every frame in Update and hidden on the bracelet tab; it carries the four preview
	/// objects.
	/// </summary>
	public Transform _focusedObjAnchor;
	public GameObject _focusedWeaponObj;
	public GameObject _focusedHelmObj;
	public GameObject _focusedUpperArmorObj;
	public GameObject _focusedLowerArmorObj;
	/// <summary>
	/// Its children are looked up by name (fx_Normal, fx_Uncommon, fx_Magic, fx_Unique,
	/// fx_Legendary, ShaftEffect) each time the focus changes.
	/// </summary>
	public GameObject _equipmentEffectAnchor;

	public Button _equipButton;
	public Text _equipButtonText;

	public Text _focusedLevelText;
	public Text[] _focusedStatText;
	public Text _compareText;
	public Image _compareStateImage;
	
	/// <summary>
	/// Kept while the screen is hidden, so SetOnOffBlackSmithUI(true) reopens on the last tab.
	/// </summary>
	PlayerCostumeController.EquipmentType _equipmentType;
	/// <summary>
	/// The browsed item per type, slot = type ordinal; kept per type so returning to a tab shows
	/// the item last viewed there rather than the equipped one.
	/// </summary>
	int[] _focusedIndex;

	public ArmoryScrollViewController _armoryScrollCtrl;
	public BraceletUIController _braceletUICtrl;
	public Button _sortingButton;
	public Text[] _sortingTypeText;
	public Image _selectedImage;
	/// <summary>
	/// Cycles 0, 1, 2; SetEquipmentTabUI sets it to -1 so the following SortingButtonEvent lands on
	/// 0.
	/// </summary>
	public int _sortingIndex;
	public Image _lockedImage;

	// Use this for initialization
	void Awake () {
		_sharedInstance = GetComponent<BlacksmithUIController>();
		
		_playerCostumeCtrl = _playerCtrl.GetComponent<PlayerCostumeController>();
		_focusedIndex = new int[4];
		// Slot order must match the casts used later: 0 weapon, 1 helm, 2 upper armor, 3 lower
		// armor.
		_focusedIndex[0] = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WeaponIndex);
		_focusedIndex[1] = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HelmIndex);
		_focusedIndex[2] = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.UpperArmorIndex);
		_focusedIndex[3] = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.LowerArmorIndex);
		
		// This also runs sorting and the focused preview once at start-up.
		SetEquipmentTabUI(PlayerCostumeController.EquipmentType.Weapon);
	}

	public void SetOnOffBlackSmithUI(bool isOn)
	{
		gameObject.SetActive(isOn);

		// Redrawing on open picks up changes made while the screen was hidden, such as new items
		// or levels.
		if(isOn == true)
		{
			SetEquipmentTabUI(_equipmentType);
		}
	}
	
	public void BackButtonEvent()
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		SetOnOffBlackSmithUI(false);
	}

	public void EquipmentButtonEvent(int index)
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		// The button's index is taken as the type ordinal, so the bracelet value leads to the
		// bracelet branch of SetEquipmentTabUI.
		PlayerCostumeController.EquipmentType type = (PlayerCostumeController.EquipmentType)index;
		
		SetEquipmentTabUI(type);
	}
	
	/// <summary>
	/// Rebuilds every part of the preview for _focusedIndex of the current type: model, texture,
	/// rarity effect, badges, equip button, name, rarity, level, stats and comparison with the
	/// equipped item, then moves the list highlight.
	/// </summary>
	void SetFocusedUI()
	{
		int index = _focusedIndex[(int)_equipmentType];
		int level = GameDataManager.GetEquipmentLevel(_equipmentType, index);

		// A level above zero counts as owned: bright market light and no lock overlay; zero or
		// below dims the light and shows the lock.
		if(level > 0)
		{
			BackgroundManager._sharedInstance._marketLight.intensity = 1.5f;
			_lockedImage.enabled = false;
		}
		else
		{
			BackgroundManager._sharedInstance._marketLight.intensity = 0.5f;
			_lockedImage.enabled = true;
		}

		int equippedIndex = GameDataManager.GetEquipmentIndex(_equipmentType);

		// All four preview models are hidden first so only the one for the current type shows
		// after the switch.
		_focusedWeaponObj.SetActive(false);
		_focusedHelmObj.SetActive(false);
		_focusedUpperArmorObj.SetActive(false);
		_focusedLowerArmorObj.SetActive(false);

		// Viewing an item clears its new flag before the badges are recounted further down, so the
		// count drops as soon as it is focused.
		GameDataManager.SetIsNewEquipment(_equipmentType, index, false);

		switch( _equipmentType )
		{
		case PlayerCostumeController.EquipmentType.Weapon :
			_mainStatTypeText.GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.StandardAtk]);
			
			_focusedWeaponObj.SetActive(true);
			// For weapons the focused index goes through Constants._weaponRendererIndex both for
			// the mesh and for the texture name, which adds "_0"; the other types use the mapped
			// index only for the mesh.
			_focusedWeaponObj.GetComponent<MeshFilter>().mesh = _playerCostumeCtrl._weaponRenderer[Constants._weaponRendererIndex[_focusedIndex[0]]].sharedMesh;
			// The texture now on the shared material is freed before the next one is loaded into
			// it.
			Resources.UnloadAsset(_focusedWeaponObj.GetComponent<Renderer>().sharedMaterial.mainTexture);
			_focusedWeaponObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/WeaponTexture" + (Constants._weaponRendererIndex[_focusedIndex[0]])  + "_0") as Texture2D;
			break;
		case PlayerCostumeController.EquipmentType.Helm :
			_mainStatTypeText.GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.Hp]);

			_focusedHelmObj.SetActive(true);
			_focusedHelmObj.GetComponent<MeshFilter>().mesh = _playerCostumeCtrl._helmRenderer[Constants._helmRendererIndex[_focusedIndex[1]]].sharedMesh;
			Resources.UnloadAsset(_focusedHelmObj.GetComponent<Renderer>().sharedMaterial.mainTexture);
			_focusedHelmObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/HelmTexture" + (_focusedIndex[1]))  as Texture2D;
			break;
		case PlayerCostumeController.EquipmentType.UpperArmor :
			_mainStatTypeText.GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.Hp]);

			_focusedUpperArmorObj.SetActive(true);
			_focusedUpperArmorObj.GetComponent<MeshFilter>().mesh = _playerCostumeCtrl._upperArmorRenderer[Constants._upperArmorRendererIndex[_focusedIndex[2]]].sharedMesh;
			Resources.UnloadAsset(_focusedUpperArmorObj.GetComponent<Renderer>().sharedMaterial.mainTexture);
			_focusedUpperArmorObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/ArmorTexture" + (_focusedIndex[2]))  as Texture2D;
			break;
		case PlayerCostumeController.EquipmentType.LowerArmor :
			_mainStatTypeText.GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.Hp]);

			_focusedLowerArmorObj.SetActive(true);
			_focusedLowerArmorObj.GetComponent<MeshFilter>().mesh = _playerCostumeCtrl._lowerArmorRenderer[Constants._lowerArmorRendererIndex[_focusedIndex[3]]].sharedMesh;
			Resources.UnloadAsset(_focusedLowerArmorObj.GetComponent<Renderer>().sharedMaterial.mainTexture);
			_focusedLowerArmorObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/BootsTexture" + (_focusedIndex[3]))  as Texture2D;
			break;
		}

		EquipmentInfoManager.Rarity rarity = EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity(_equipmentType, index);
		// Exactly one fx_ child matching the rarity is turned on, and ShaftEffect shows only for
		// Legendary; any other rarity value leaves the effects as they were.
		switch(rarity)
		{
		case EquipmentInfoManager.Rarity.Normal :
			_equipmentEffectAnchor.transform.Find("fx_Normal").gameObject.SetActive(true);
			_equipmentEffectAnchor.transform.Find("fx_Uncommon").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Magic").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Unique").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Legendary").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("ShaftEffect").gameObject.SetActive(false);
			break;
		case EquipmentInfoManager.Rarity.Uncommon :
			_equipmentEffectAnchor.transform.Find("fx_Normal").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Uncommon").gameObject.SetActive(true);
			_equipmentEffectAnchor.transform.Find("fx_Magic").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Unique").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Legendary").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("ShaftEffect").gameObject.SetActive(false);
			break;
		case EquipmentInfoManager.Rarity.Magic :
			_equipmentEffectAnchor.transform.Find("fx_Normal").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Uncommon").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Magic").gameObject.SetActive(true);
			_equipmentEffectAnchor.transform.Find("fx_Unique").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Legendary").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("ShaftEffect").gameObject.SetActive(false);
			break;
		case EquipmentInfoManager.Rarity.Unique :
			_equipmentEffectAnchor.transform.Find("fx_Normal").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Uncommon").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Magic").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Unique").gameObject.SetActive(true);
			_equipmentEffectAnchor.transform.Find("fx_Legendary").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("ShaftEffect").gameObject.SetActive(false);
			break;
		case EquipmentInfoManager.Rarity.Legendary :
			_equipmentEffectAnchor.transform.Find("fx_Normal").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Uncommon").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Magic").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Unique").gameObject.SetActive(false);
			_equipmentEffectAnchor.transform.Find("fx_Legendary").gameObject.SetActive(true);
			_equipmentEffectAnchor.transform.Find("ShaftEffect").gameObject.SetActive(true);
			break;
		}

		SetEquipmentNewNotiUI();
		_gameUICtrl.SetArmoryNewNotiUI();


		// Equipped item: button disabled and labelled as equipped. Level 0: disabled but labelled
		// equip. Otherwise it is enabled.
		if(index == equippedIndex)
		{
			_equipButton.interactable = false;
			_equipButtonText.GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_EQUIPED");
		}
		else
		{
			if(level == 0)
			{
				_equipButton.interactable = false;
				_equipButtonText.GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_EQUIP");
			}
			else
			{
				_equipButton.interactable = true;
				_equipButtonText.GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_EQUIP");
			}
		}


		switch( _equipmentType )
		{
		case PlayerCostumeController.EquipmentType.Weapon :
			// Icon paths differ by type: weapons use "ico_w{index}_0", the others "ico_h_",
			// "ico_a_" or "ico_b_" followed by the index.
			_equipmentShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_w" + index + "_0");
			_equipmentNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(_equipmentType, index));
			break;
		case PlayerCostumeController.EquipmentType.Helm :
			_equipmentShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_h_" + index);
			_equipmentNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(_equipmentType, index));
			// Helm 0 shows its name alone; other helms get the localized helm word appended after
			// a space.
			if(index > 0)
			{
				_equipmentNameText.text = _equipmentNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_HELM");
			}
			break;
		case PlayerCostumeController.EquipmentType.UpperArmor :
			_equipmentShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_a_" + index);
			_equipmentNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(_equipmentType, index));
			_equipmentNameText.text = _equipmentNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_BODY");
			break;
		case PlayerCostumeController.EquipmentType.LowerArmor :
			_equipmentShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_b_" + index);
			_equipmentNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(_equipmentType, index));
			_equipmentNameText.text = _equipmentNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_BOOTS");
			break;
		}




		int rarityIndex = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity(_equipmentType, index);

		_focusedRarityText.GetComponent<TextLocalizationController>().SetLocalizedText(Constants._rarityStringKey[rarityIndex]);
		// The brackets wrap the localized rarity name set on the line above, and the colour comes
		// from the same rarity ordinal.
		_focusedRarityText.text = "[" + _focusedRarityText.text + "]";
		_focusedRarityText.color = Constants._rarityColor[rarityIndex];

		_focusedLevelText.GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_LV");
		// The localized level label is followed by a space and the number, so level 5 appends "
		// 5".
		_focusedLevelText.text = _focusedLevelText.text + " " + level.ToString();
		

		// The main stat is stat ordinal 1 for weapons and 0 for the other types; slots 1 and 2 are
		// hidden here and turned back on only for positive secondary stats.
		_focusedStatText[0].text = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(_equipmentType, index, level, (PlayerParameterController.StatType)((_equipmentType == PlayerCostumeController.EquipmentType.Weapon) ? 1 : 0)).ToString(); 
		_focusedStatText[1].enabled = false;
		_focusedStatText[2].enabled = false;

		// Stats from ordinal 2 up fill slots from 1 in stat order, skipping zero or negative
		// values; if only stats 3 and 5 are positive, slot 1 shows 3 and slot 2 shows 5.
		int statIndex = 1;
		for(int i = 2; i < (int)PlayerParameterController.StatType.TotalStat; i++)
		{
			float stat = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(_equipmentType, index, level, (PlayerParameterController.StatType)i);

			if(stat > 0)
			{
				_focusedStatText[statIndex].enabled = true;
				if(statIndex > 0)
				{
					_focusedStatText[statIndex].GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[i]);
					_focusedStatText[statIndex].text = _focusedStatText[statIndex].text + " " + stat.ToString();
				}
				else
				{
					_focusedStatText[statIndex].text = stat.ToString();
				}
	
				// These stat kinds are shown as percentages.
				switch((PlayerParameterController.StatType)i)
				{
				case PlayerParameterController.StatType.Fatality :
				case PlayerParameterController.StatType.HpStolen :
				case PlayerParameterController.StatType.GoldBoost :
				case PlayerParameterController.StatType.XpBoost :
				case PlayerParameterController.StatType.AdditionalAttack :
					_focusedStatText[statIndex].text += "%";
					break;
				}
				statIndex++;
			}


		}

		// 비교치
		int equipIndex = GameDataManager.GetEquipmentIndex(_equipmentType);
		// The equipped item is read at its own level with the same main stat ordinal, so the
		// difference compares like with like.
		int equipLevel = GameDataManager.GetEquipmentLevel(_equipmentType, equipIndex);
		float equippingStat = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(_equipmentType, equipIndex, equipLevel, (PlayerParameterController.StatType)((_equipmentType == PlayerCostumeController.EquipmentType.Weapon) ? 1 : 0));

		// The focused value is parsed back from the displayed text and the equipped value is
		// truncated; 120 against 95.7 gives 120 - 95 = 25.
		int value = int.Parse(_focusedStatText[0].text) - (int)equippingStat;
		// A gain shows the amount in one colour with sprite 0; a loss shows its absolute value in
		// another colour with sprite 1; equal values hide both.
		if(value > 0)
		{
			_compareText.enabled = true;
			_compareStateImage.enabled = true;
			_compareText.text = value.ToString();
			_compareText.color = new Color(66.0f / 255, 1.0f, 2.0f / 255, 1.0f);
			_compareStateImage.GetComponent<SpriteChangeController>().SetSprite(0);
		}
		else if(value < 0)
		{
			_compareText.enabled = true;
			_compareStateImage.enabled = true;
			_compareText.text = Mathf.Abs(value).ToString();
			_compareText.color = new Color(196.0f / 255, 32.0f / 255, 32.0f / 255, 1.0f);
			_compareStateImage.GetComponent<SpriteChangeController>().SetSprite(1);
		}
		else
		{
			_compareText.enabled = false;
			_compareStateImage.enabled = false;
		}


		// The difference sits 15 units right of the main stat text's end and the arrow 14 units
		// right of the difference, both at y -130; a stat at x 40 with width 60 puts the
		// difference at x 115.
		_compareText.rectTransform.anchoredPosition = new Vector3( _focusedStatText[0].rectTransform.anchoredPosition.x + _focusedStatText[0].preferredWidth + 15.0f, -130.0f, 0.0f);
		_compareStateImage.rectTransform.anchoredPosition = new Vector3( _compareText.rectTransform.anchoredPosition.x + _compareText.preferredWidth + 14.0f, -130.0f, 0.0f);




		// Keeps the list highlight on the item shown in the preview.
		_armoryScrollCtrl.SetFocus(index);
	}
	
	/// <summary>
	/// Records the tab, restyles the tab buttons and switches between the bracelet screen and the
	/// armory list; only the armory path redraws the preview.
	/// </summary>
	void SetEquipmentTabUI(PlayerCostumeController.EquipmentType type)
	{
		_equipmentType = type;
		int index = (int)type;
		
		// The chosen tab gets sprite 1 and fades to white over 0.15 s; the rest get sprite 0 and
		// fade to grey.
		for(int i = 0; i < _equipmentUITab.Length; i++)
		{
			if(i == index)
			{
				_equipmentUIImage[i].GetComponent<SpriteChangeController>().SetSprite(1);
				_equipmentUIImage[i].CrossFadeColor(Color.white, 0.15f, false, false);
				_equipmentTabNameText[i].CrossFadeColor(Color.white, 0.15f, false, false);
			}
			else
			{
				_equipmentUIImage[i].GetComponent<SpriteChangeController>().SetSprite(0);
				_equipmentUIImage[i].CrossFadeColor(Color.grey, 0.15f, false, false);
				_equipmentTabNameText[i].CrossFadeColor(Color.grey, 0.15f, false, false);
			}
		}

		// The bracelet tab hides the list, sorting controls, preview and focus panel and hands
		// over to _braceletUICtrl without calling SetFocusedUI.
		if(_equipmentType == PlayerCostumeController.EquipmentType.Bracelet)
		{
			_focusedUIAnchor.gameObject.SetActive(false);
			_armoryScrollCtrl.gameObject.SetActive(false);
			_sortingButton.gameObject.SetActive(false);
			
			for(int i = 0; i < _sortingTypeText.Length; i++)
			{
				_sortingTypeText[i].gameObject.SetActive(false);
			}
			
			_focusedObjAnchor.gameObject.SetActive(false);
			
			_braceletUICtrl.SetOnOffBraceletUI(true, true);
		}
		else
		{
			_focusedObjAnchor.gameObject.SetActive(true);
			_focusedUIAnchor.gameObject.SetActive(true);
			_armoryScrollCtrl.gameObject.SetActive(true);
			_sortingButton.gameObject.SetActive(true);
			
			for(int i = 0; i < _sortingTypeText.Length; i++)
			{
				_sortingTypeText[i].gameObject.SetActive(true);
			}
			
			_braceletUICtrl.SetOnOffBraceletUI(false, true);
			
			// The middle sort label reads attack for weapons and HP for every other type.
			switch(_equipmentType)
			{
			case PlayerCostumeController.EquipmentType.Weapon :
				_sortingTypeText[1].GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_SORT_ATTACK");
				break;
			default :
				_sortingTypeText[1].GetComponent<TextLocalizationController>().SetLocalizedText("BLACKSMITH_SORT_HP");
				break;
			}
			
			// The list type is set before sorting so the sort works on the new list;
			// SortingButtonEvent then moves -1 to 0, and SetFocusedUI runs last so the highlight
			// is placed on the sorted list.
			_armoryScrollCtrl.SetScrollEquipmentType(_equipmentType);
			_sortingIndex = -1;
			SortingButtonEvent();
			SetFocusedUI();
		}
	}
	
	/// <summary>
	/// Counts items flagged new for each of the four type ordinals over
	/// Constants._equipmentCount[i] items and shows the badge with the count, or hides it when the
	/// count is zero.
	/// </summary>
	void SetEquipmentNewNotiUI()
	{
		for(int i = 0; i < 4; i++)
		{
			int count = 0;
			
			for(int j = 0; j < Constants._equipmentCount[i]; j++)
			{
				if(GameDataManager.GetIsNewEquipment((PlayerCostumeController.EquipmentType)i, j) == true)
				{
					count++;
				}
			}
			
			if(count == 0)
			{
				_newNotiImage[i].enabled = false;
				_newNotiCountText[i].enabled = false;
			}
			else
			{
				_newNotiImage[i].enabled = true;
				_newNotiCountText[i].enabled = true;
				_newNotiCountText[i].text = count.ToString();
			}
		}
	}
	
	/// <summary>
	/// Writes only the slot of the current tab, so other tabs keep their last focus.
	/// </summary>
	public void SetFocus(int index)
	{
		int type = (int)_equipmentType;

		_focusedIndex[type] = index;

		SetFocusedUI();
	}
	
	/// <summary>
	/// Each press advances the sort mode 0, 1, 2, then back to 0; mode 0 maps to list sort 0, mode
	/// 1 to sort 1 for weapons or 2 for other types, and mode 2 to sort 3.
	/// </summary>
	public void SortingButtonEvent()
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		
		_sortingIndex++;
		
		if(_sortingIndex == 3)
		{
			_sortingIndex = 0;
		}
		
		// The active label fades to the highlight colour in 0.1 s and the other two to grey.
		for(int i = 0; i < 3; i++)
		{
			if(i == _sortingIndex)
			{
				_sortingTypeText[i].CrossFadeColor(new Color(255.0f / 255, 174.0f / 255, 0.0f, 1.0f), 0.1f, false, false);
			}
			else
			{
				_sortingTypeText[i].CrossFadeColor(new Color(168.0f / 255, 168.0f / 255, 168.0f / 255, 1.0f), 0.1f, false, false);
			}
		}
		
		
		// The selection marker jumps to the active label's position.
		_selectedImage.transform.localPosition = _sortingTypeText[_sortingIndex].transform.localPosition;
		
		if(_sortingIndex == 0)
		{
			_armoryScrollCtrl.Sorting(0);
		}
		else if(_sortingIndex == 1)
		{
			if(_equipmentType == PlayerCostumeController.EquipmentType.Weapon)
			{
				_armoryScrollCtrl.Sorting(1);
			}
			else
			{
				_armoryScrollCtrl.Sorting(2);
			}
		}
		else if(_sortingIndex == 2)
		{
			_armoryScrollCtrl.Sorting(3);
		}
	}
	
	/// <summary>
	/// Saves the focused item as equipped for the current type, then refreshes the player and the
	/// screen.
	/// </summary>
	public void EquipButtonEvent()
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Equip");
		
		switch(_equipmentType)
		{
		case PlayerCostumeController.EquipmentType.Weapon : 
			// The old equipped index is read before SetGameData overwrites it, so the list can
			// move its equip icon from the old item to the new one.
			_armoryScrollCtrl.SetEquipIcon(GameDataManager.GetEquipmentIndex(_equipmentType), _focusedIndex[0]);
			GameDataManager.SetGameData(GameDataManager.GameDataID.WeaponIndex, _focusedIndex[0]); 
			break;
		case PlayerCostumeController.EquipmentType.Helm : 
			_armoryScrollCtrl.SetEquipIcon(GameDataManager.GetEquipmentIndex(_equipmentType), _focusedIndex[1]);
			GameDataManager.SetGameData(GameDataManager.GameDataID.HelmIndex, _focusedIndex[1]); 
			break;
		case PlayerCostumeController.EquipmentType.UpperArmor : 
			_armoryScrollCtrl.SetEquipIcon(GameDataManager.GetEquipmentIndex(_equipmentType), _focusedIndex[2]);
			GameDataManager.SetGameData(GameDataManager.GameDataID.UpperArmorIndex, _focusedIndex[2]); 
			break;
		case PlayerCostumeController.EquipmentType.LowerArmor : 
			_armoryScrollCtrl.SetEquipIcon(GameDataManager.GetEquipmentIndex(_equipmentType), _focusedIndex[3]);
			GameDataManager.SetGameData(GameDataManager.GameDataID.LowerArmorIndex, _focusedIndex[3]); 
			break;
		}

		// The costume and the parameters are rebuilt from the saved indices, then the preview is
		// redrawn, so the button shows equipped and the comparison hides at zero difference.
		_playerCostumeCtrl.SetPlayerCostume();

		_playerCtrl.GetComponent<PlayerParameterController>().RefreshParameter();

		
		SetFocusedUI();
	}
	
	// Update is called once per frame
	void Update () {
		// Turns the preview 30 degrees per second around Y, scaled by frame time so the speed does
		// not depend on frame rate.
		_focusedObjAnchor.Rotate(0.0f, 30.0f * Time.deltaTime, 0.0f);
	}

	void OnDestroy()
	{
		// Clears the static reference so nothing reaches this screen after it is destroyed.
		_sharedInstance = null;
	}
}
