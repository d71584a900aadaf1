/*
 * Runs the chest-opening screen, where the player opens earned chests one at a time and is shown
 * the gold or equipment inside. SetOnOffOpenChestUI opens the screen and starts
 * ChestReadyCoroutine, which takes the first chest off PlayerController's earned list and drops it
 * into view. The chest button then runs GetChestButtonEvent: a small chest pays gold in
 * GetGoldAction, and any other chest makes a weighted equipment draw, raises that item's level and
 * plays GachaAction. The info panel's OK button (GachaOkButton) or the end of GetGoldAction starts
 * ChestReadyCoroutine again, and once the list is empty the screen closes and the stored finish
 * callback runs. SetOnGachaUI reuses the same reveal for an equipment granted from outside,
 * through InAppAction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class OpenChestUIController : MonoBehaviour
{
	public Button _getChestButton;
	public Text _goldText;
	public ParticleSystem _goldEffect;
	public Text _goldAmountText;
	public ScrollRect _earnedChestScrollRect;
	public GameObject _smallChest;
	public GameObject _largeChest;
	public GameObject _greatChest;
	public GameObject _epicChest;
	public GameObject _equipmentEffect;
	public GameObject _equipmentAnchor;
	/// <summary>
	/// One model object for each equipment type, indexed by the type's integer value, so
	/// SetEquipmentInfo can show just the one matching the drawn item.
	/// </summary>
	public GameObject[] _equipmentObj;
	public GameObject _gachaEquipmentInfoUI;
	public Image _ribbonImage;
	public Text _rarityText;
	public Image _gachaShortcutImage;
	public Image _shortcutLevelUpImage;
	public Text _gachaNameText;
	/// <summary>
	/// Row 0 of these four parallel arrays shows the level and rows 1 to 3 show stats, filled by
	/// SetEquipmentInfo.
	/// </summary>
	public Text[] _statNameText;
	public Text[] _statText;
	public Image[] _arrowImage;
	public Text[] _nextStatText;
	public Image _whiteoutImage;

	/// <summary>
	/// The chest taken off the earned list by ChestReadyCoroutine, then read by GetChestButtonEvent
	/// and GachaAction to choose the reward and the animation.
	/// </summary>
	TargetTileController.ChestType _openedChestType;

	public delegate void FinishEvent();
	/// <summary>
	/// Set on each opening by SetOnOffOpenChestUI or SetOnGachaUI, and invoked when the screen is
	/// turned off.
	/// </summary>
	public event FinishEvent _onFinish;

	/// <summary>
	/// Chooses the gold range in GetGoldAction: free small chests pay 700 to 1800, others 500 to
	/// 900.
	/// </summary>
	bool _isFreeSmallChest = false;

	void Awake()
	{
		
	}

	// Use this for initialization
	void Start()
	{
		// The button click plays the button sound before running the open logic.
		_getChestButton.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			GetChestButtonEvent();
		});

		// The info panel's confirm button is found by its child name "OKButton", so renaming that
		// child breaks the lookup.
		_gachaEquipmentInfoUI.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {
			GachaOkButton();
		});
	}

	/// <summary>
	/// Turning on stores the free-chest flag, shows the current gold, locks the chest button until
	/// a chest has landed and starts the first chest. Turning off fires the finish callback and
	/// hides the screen.
	/// </summary>
	public void SetOnOffOpenChestUI(bool isOn, bool isFreeSmallChest, FinishEvent finishCallback)
	{
		if(isOn)
		{
			_isFreeSmallChest = isFreeSmallChest;
			this.gameObject.SetActive(true);
			_goldText.text = ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold)).ToString();
			// Kept false until ChestReadyCoroutine enables it partway through the drop, so a chest
			// cannot be opened before one is selected.
			_getChestButton.interactable = false;
			StartCoroutine(ChestReadyCoroutine());

			// Switches to the market ambient light and turns the market spotlight off during the
			// chest drops. GachaAction and InAppAction brighten it for the reveal, and
			// GachaOkButton restores this state.
			BackgroundManager._sharedInstance.SetAmbientLightForMarket(true);
			BackgroundManager._sharedInstance._marketLight.enabled = false;

			_onFinish = finishCallback;
		}
		else
		{
			// The event is null when no callback was given, so it is checked before invoking.
			if(_onFinish != null)
			{
				_onFinish();
			}
			this.gameObject.SetActive(false);
		}
	}

	public void SetOnGachaUI(PlayerCostumeController.EquipmentType equipmentType, int equipmentIndex, int overlapCount, FinishEvent finishCallback)
	{
		this.gameObject.SetActive(true);

		_onFinish = finishCallback;

		_goldText.text = ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold)).ToString();
		_getChestButton.interactable = false;
		SetEquipmentInfo(equipmentType, equipmentIndex, overlapCount);
		StartCoroutine(InAppAction());
	}

	/// <summary>
	/// Rebuilds the remaining-chest list, resets all four chest holders to the shared start
	/// position, then takes the first earned chest. If none is left, it closes the screen instead.
	/// Only the holder of the taken type is tweened down to y 205 and plays its drop animation.
	/// </summary>
	IEnumerator ChestReadyCoroutine()
	{
		_earnedChestScrollRect.gameObject.SetActive(true);
		// Runs before the chest is removed from the list, so the scroll list still includes the
		// chest about to drop.
		SetEarnedChestUI();

		// All four holders are reactivated because GachaAction deactivates the opened chest's
		// holder.
		_smallChest.SetActive(true);
		_largeChest.SetActive(true);
		_greatChest.SetActive(true);
		_epicChest.SetActive(true);

		_smallChest.transform.localPosition = new Vector3(1, 786, -710);
		_largeChest.transform.localPosition = new Vector3(1, 786, -710);
		_greatChest.transform.localPosition = new Vector3(1, 786, -710);
		_epicChest.transform.localPosition = new Vector3(1, 786, -710);

		// Chests are taken first-in-first-out from index 0, and removing it here means a chest
		// leaves the list as soon as it is shown.
		if(PlayerController._sharedInstance._earnedChestList.Count > 0)
		{
			_openedChestType = PlayerController._sharedInstance._earnedChestList[0];
			PlayerController._sharedInstance._earnedChestList.RemoveAt(0);
		}
		else
		{
			Debug.Log("On Finish : " + _onFinish);
			// Closes the screen with the callback already stored, which invokes it.
			SetOnOffOpenChestUI(false, false, _onFinish);
			yield break;
		}

		switch(_openedChestType)
		{
		case TargetTileController.ChestType.Small:
			{
				_smallChest.transform.Find("CHEST_SMALL").GetComponent<Animation>().Play("ChestNormal_Idle");
				iTween.MoveTo(_smallChest, iTween.Hash("y", 205, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad.ToString()));
				yield return new WaitForSeconds(0.1f);
				AudioManager.GetSharedInstance().PlayAudioSource("Chest Fall");
				_smallChest.transform.Find("CHEST_SMALL").GetComponent<Animation>().Play("ChestNormal_Drop");
				// The button becomes usable 0.1 s into the drop, so the player can open the chest
				// while it is still falling.
				_getChestButton.interactable = true;
				yield return new WaitForSeconds(0.8f);
				// GetChestButtonEvent sets interactable to false, so this checks whether the chest
				// was already opened. In that case it is not crossfaded back to idle, which would
				// override the opening animation.
				if(_getChestButton.interactable)
				{
					_smallChest.transform.Find("CHEST_SMALL").GetComponent<Animation>().CrossFade("ChestNormal_Idle", 0.2f);
				}
			}
			break;
		case TargetTileController.ChestType.Large:
			{
				_largeChest.transform.Find("CHEST_LARGE").GetComponent<Animation>().Play("ChestLarge_Idle");
				iTween.MoveTo(_largeChest, iTween.Hash("y", 205, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad.ToString()));
				yield return new WaitForSeconds(0.1f);
				AudioManager.GetSharedInstance().PlayAudioSource("Chest Fall");
				_largeChest.transform.Find("CHEST_LARGE").GetComponent<Animation>().Play("ChestLarge_Drop");
				_getChestButton.interactable = true;
				yield return new WaitForSeconds(0.8f);
				if(_getChestButton.interactable)
				{
					_largeChest.transform.Find("CHEST_LARGE").GetComponent<Animation>().CrossFade("ChestLarge_Idle", 0.2f);
				}
			}
			break;
		case TargetTileController.ChestType.Great:
			{
				_greatChest.transform.Find("CHEST_GREAT").GetComponent<Animation>().Play("ChestGreat_Idle");
				iTween.MoveTo(_greatChest, iTween.Hash("y", 205, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad.ToString()));
				yield return new WaitForSeconds(0.1f);
				AudioManager.GetSharedInstance().PlayAudioSource("Chest Fall");
				_greatChest.transform.Find("CHEST_GREAT").GetComponent<Animation>().Play("ChestGreat_Drop");
				_getChestButton.interactable = true;
				yield return new WaitForSeconds(0.8f);
				if(_getChestButton.interactable)
				{
					_greatChest.transform.Find("CHEST_GREAT").GetComponent<Animation>().CrossFade("ChestGreat_Idle", 0.2f);
				}
			}
			break;
		case TargetTileController.ChestType.Epic:
			{
				_epicChest.transform.Find("CHEST_EPIC").GetComponent<Animation>().Play("ChestEpic_Idle");
				iTween.MoveTo(_epicChest, iTween.Hash("y", 205, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad.ToString()));
				yield return new WaitForSeconds(0.1f);
				_epicChest.transform.Find("CHEST_EPIC").GetComponent<Animation>().Play("ChestEpic_Drop");
				_getChestButton.interactable = true;
				yield return new WaitForSeconds(0.8f);
				if(_getChestButton.interactable)
				{
					_epicChest.transform.Find("CHEST_EPIC").GetComponent<Animation>().CrossFade("ChestEpic_Idle", 0.2f);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Fills the scroll view with one entry per earned chest. Old children are removed from the
	/// last index down so that removing them does not shift the indexes still to be visited.
	/// </summary>
	void SetEarnedChestUI()
	{
		Transform viewport = _earnedChestScrollRect.transform.Find("Viewport/Content");
		for(int i = viewport.childCount - 1; i >= 0; i--)
		{
			Transform tempTr = viewport.GetChild(i);
			// Detaching first clears the child right away, since Destroy only takes effect at the
			// end of the frame.
			tempTr.SetParent(null);
			Destroy(tempTr.gameObject);
		}

		int count = 0;
		for(int i = 0; i < PlayerController._sharedInstance._earnedChestList.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/UI/EarnedChestUI"));
			obj.transform.SetParent(viewport);
			obj.transform.localScale = Vector3.one;
			// Entries are stacked downward 115 units apart: y = 96, -19, -134 and so on.
			obj.GetComponent<Image>().rectTransform.anchoredPosition3D = new Vector3(9, 96 - count * 115, 0);
			count++;

			TargetTileController.ChestType chestType = PlayerController._sharedInstance._earnedChestList[i];
			obj.GetComponent<EarnedChestUIController>().SetChestType(chestType);
		}
	}

	/// <summary>
	/// Locks the button so the chest cannot be opened twice, then rewards according to the opened
	/// chest type. Large, Great and Epic chests build a weighted pool of equipment across the four
	/// types and pick one entry at random.
	/// </summary>
	public void GetChestButtonEvent()
	{
		_getChestButton.interactable = false;
		switch(_openedChestType)
		{
		case TargetTileController.ChestType.Small:
			StartCoroutine(GetGoldAction());
			break;
		case TargetTileController.ChestType.Large:
			{
				Debug.Log("Chest Open");
				List<Vector2> equipmentList = new List<Vector2>();
				// Each equipment (type i, index j) is added to the pool once per point of its
				// GetChance stat at its current level. For example, chances 3 and 1 give [A, A, A,
				// B], so A is drawn 3 times in 4.
				for(int i = 0; i < 4; i++)
				{
					for(int j = 0; j < Constants._equipmentCount[i]; j++)
					{
						int chance = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(
							(PlayerCostumeController.EquipmentType)i, j, 
							GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)i, j), PlayerParameterController.StatType.GetChance);

						for(int k = 0; k < chance; k++)
						{
							// The Vector2 packs the equipment type into x and the index into y,
							// and both are cast back to int after the draw.
							equipmentList.Add(new Vector2(i, j));
						}
					}
				}

				// Random.Range with ints excludes the maximum, so any index from 0 to Count - 1
				// can be drawn.
				Vector2 gachaEquipment = equipmentList[Random.Range(0, equipmentList.Count)];
				equipmentList.Clear();
				equipmentList = null;

				PlayerCostumeController.EquipmentType gachaEquipmentType = (PlayerCostumeController.EquipmentType)((int)gachaEquipment.x);
				int gachaEquipmentIndex = (int)gachaEquipment.y;

				// The draw raises the stored level by one and marks the item as new.
				// SetEquipmentInfo is then called without a count, so it subtracts one and shows
				// the level before this draw next to the level after it.
				GameDataManager.SetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex, GameDataManager.GetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex) + 1);
				GameDataManager.SetIsNewEquipment(gachaEquipmentType, gachaEquipmentIndex, true);
				SetEquipmentInfo(gachaEquipmentType, gachaEquipmentIndex);

				StartCoroutine(GachaAction());
			}
			break;
		case TargetTileController.ChestType.Great:
			{
				List<Vector2> equipmentList = new List<Vector2>();
				for(int i = 0; i < 4; i++)
				{
					for(int j = 0; j < Constants._equipmentCount[i]; j++)
					{
						int chance = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(
							(PlayerCostumeController.EquipmentType)i, j, 
							GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)i, j), PlayerParameterController.StatType.GetChance);

						// A Great chest leaves Common equipment out of the pool.
						if(EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)i, j) != EquipmentInfoManager.Rarity.Common)
						{
							for(int k = 0; k < chance; k++)
							{
								equipmentList.Add(new Vector2(i, j));
							}
						}
					}
				}

				Vector2 gachaEquipment = equipmentList[Random.Range(0, equipmentList.Count)];

				PlayerCostumeController.EquipmentType gachaEquipmentType = (PlayerCostumeController.EquipmentType)((int)gachaEquipment.x);
				int gachaEquipmentIndex = (int)gachaEquipment.y;
				equipmentList.Clear();
				equipmentList = null;

				GameDataManager.SetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex, GameDataManager.GetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex) + 1);
				GameDataManager.SetIsNewEquipment(gachaEquipmentType, gachaEquipmentIndex, true);
				SetEquipmentInfo(gachaEquipmentType, gachaEquipmentIndex);

				StartCoroutine(GachaAction());
			}
			break;
		case TargetTileController.ChestType.Epic:
			{
				List<Vector2> equipmentList = new List<Vector2>();
				for(int i = 0; i < 4; i++)
				{
					for(int j = 0; j < Constants._equipmentCount[i]; j++)
					{
						int chance = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(
							(PlayerCostumeController.EquipmentType)i, j, 
							GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)i, j), PlayerParameterController.StatType.GetChance);

						// An Epic chest leaves out both Common and Uncommon equipment.
						if(EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)i, j) != EquipmentInfoManager.Rarity.Common &&
						   EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)i, j) != EquipmentInfoManager.Rarity.Uncommon)
						{
							for(int k = 0; k < chance; k++)
							{
								equipmentList.Add(new Vector2(i, j));
							}
						}
					}
				}

				Vector2 gachaEquipment = equipmentList[Random.Range(0, equipmentList.Count)];

				PlayerCostumeController.EquipmentType gachaEquipmentType = (PlayerCostumeController.EquipmentType)((int)gachaEquipment.x);
				int gachaEquipmentIndex = (int)gachaEquipment.y;
				equipmentList.Clear();
				equipmentList = null;

				GameDataManager.SetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex, GameDataManager.GetEquipmentLevel(gachaEquipmentType, gachaEquipmentIndex) + 1);
				GameDataManager.SetIsNewEquipment(gachaEquipmentType, gachaEquipmentIndex, true);
				SetEquipmentInfo(gachaEquipmentType, gachaEquipmentIndex);

				StartCoroutine(GachaAction());
			}
			break;
		}
	}

	/// <summary>
	/// Opens the small chest, plays the gold effect, pays the gold, pops up the amount for 2 s and
	/// then moves on to the next chest.
	/// </summary>
	IEnumerator GetGoldAction()
	{
		_earnedChestScrollRect.gameObject.SetActive(false);
		_smallChest.transform.Find("CHEST_SMALL").GetComponent<Animation>().CrossFade("ChestNormal_Open", 0.1f);
		AudioManager.GetSharedInstance().PlayAudioSource("Chest Open");
		yield return new WaitForSeconds(0.1f);
		_goldEffect.Play();
		AudioManager.GetSharedInstance().PlayAudioSource("GetItem");
		yield return new WaitForSeconds(0.5f);

		int gold = 0;
		if(_isFreeSmallChest)
		{
			// When the stored tutorial flag is 1, a free chest pays a fixed 1200 and clears the
			// flag, so the fixed amount is paid only once.
			if(PlayerPrefs.GetInt("IsTutorialClearStage", 0) == 1)
			{
				PlayerPrefs.SetInt("IsTutorialClearStage", 0);
				gold = 1200;
			}
			else
			{
				gold = Random.Range(700, 1801);
			}
		}
		else
		{
			gold = Random.Range(500, 901);
		}

		// Integer division then multiplication rounds down to a multiple of ten, so 1237 becomes
		// 1230.
		gold /= 10;
		gold *= 10;

		// Starts at scale zero so the easeOutBack tween makes the amount pop in.
		_goldAmountText.transform.localScale = Vector3.zero;
		_goldAmountText.gameObject.SetActive(true);
		_goldAmountText.text = "+" + gold;

		// The gold is saved before the header text is refreshed, so the header shows the new
		// total.
		GameDataManager.AddGameData(GameDataManager.GameDataID.Gold, gold);
		iTween.ScaleTo(_goldAmountText.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));

		_goldText.text = ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold)).ToString();
		yield return new WaitForSeconds(2.0f);

		iTween.ScaleTo(_goldAmountText.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutQuad, "time", 0.2f));

		// Returns to the chest queue, which drops the next chest or closes the screen.
		StartCoroutine(ChestReadyCoroutine());
	}

	/// <summary>
	/// Reveals the drawn equipment. The chest's open animation plays, the screen fades to white
	/// over 0.5 s, and behind the white the chest is hidden and the spinning model and effect are
	/// shown under the brighter market light. Then the white fades out over 0.3 s, the model rises
	/// to y 184, and the info panel appears.
	/// </summary>
	IEnumerator GachaAction()
	{
		GameObject chest = null;
		string strAniName = string.Empty;
		switch(_openedChestType)
		{
		case TargetTileController.ChestType.Large:
			chest = _largeChest.transform.Find("CHEST_LARGE").gameObject;
			strAniName = "ChestLarge_Open";
			break;
		case TargetTileController.ChestType.Great:
			chest = _greatChest.transform.Find("CHEST_GREAT").gameObject;
			strAniName = "ChestGreat_Open";
			break;
		case TargetTileController.ChestType.Epic:
			chest = _epicChest.transform.Find("CHEST_EPIC").gameObject;
			strAniName = "ChestEpic_Open";
			break;
		// Any other chest type falls back to the large chest's object and animation.
		default:
			chest = _largeChest.transform.Find("CHEST_LARGE").gameObject;
			strAniName = "ChestLarge_Open";
			break;
		}

		chest.GetComponent<Animation>().CrossFade(strAniName, 0.2f);
		AudioManager.GetSharedInstance().PlayAudioSource("Chest Open");
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(ColorChangeCoroutine(_whiteoutImage, Color.clear, Color.white, 0.5f));

		yield return new WaitForSeconds(1.2f);

		BackgroundManager._sharedInstance.SetAmbientLightForMarket(false);
		BackgroundManager._sharedInstance._marketLight.enabled = true;
		BackgroundManager._sharedInstance._marketLight.intensity = 1.5f;
		// Hides the whole holder of the opened chest. ChestReadyCoroutine reactivates every holder
		// for the next chest.
		chest.transform.parent.gameObject.SetActive(false);
		_equipmentEffect.gameObject.SetActive(true);
		_equipmentAnchor.gameObject.SetActive(true);
		_equipmentAnchor.transform.localPosition = new Vector3(0, 60, -756);
		
		AudioManager.GetSharedInstance().PlayAudioSource("GetItem");

		_earnedChestScrollRect.gameObject.SetActive(false);

		StartCoroutine(ColorChangeCoroutine(_whiteoutImage, Color.white, Color.clear, 0.3f));

		yield return new WaitForSeconds(1.3f);
		iTween.MoveTo(_equipmentAnchor, iTween.Hash("y", 184, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutCirc.ToString()));

		yield return new WaitForSeconds(0.5f);
		_gachaEquipmentInfoUI.gameObject.SetActive(true);
	}

	/// <summary>
	/// Same reveal as GachaAction but with no chest: the screen starts fully white and fades out at
	/// once for equipment granted through SetOnGachaUI.
	/// </summary>
	IEnumerator InAppAction()
	{
		_whiteoutImage.color = Color.white;

		yield return new WaitForSeconds(0.1f);

		StartCoroutine(ColorChangeCoroutine(_whiteoutImage, Color.white, Color.clear, 0.3f));

		BackgroundManager._sharedInstance.SetAmbientLightForMarket(false);
		BackgroundManager._sharedInstance._marketLight.enabled = true;
		BackgroundManager._sharedInstance._marketLight.intensity = 1.5f;
		_equipmentEffect.gameObject.SetActive(true);
		_equipmentAnchor.gameObject.SetActive(true);
		_equipmentAnchor.transform.localPosition = new Vector3(0, 60, -756);
		
		AudioManager.GetSharedInstance().PlayAudioSource("GetItem");

		_earnedChestScrollRect.gameObject.SetActive(false);

		yield return new WaitForSeconds(1.3f);
		iTween.MoveTo(_equipmentAnchor, iTween.Hash("y", 184, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutCirc.ToString()));

		yield return new WaitForSeconds(0.5f);
		_gachaEquipmentInfoUI.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the light's intensity by about 26.7 per second (8 / 0.3) for the given duration, with
	/// no upper limit.
	/// </summary>
	IEnumerator LightFadeIn(Light effectLight, float duration)
	{
		while(duration > 0.0f)
		{
			effectLight.intensity += Time.deltaTime * (1.0f / 0.3f) * 8;
			duration -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Blends the image color linearly from start to target over the duration. The final assignment
	/// sets the exact target, since the loop stops before the fraction reaches 1.
	/// </summary>
	IEnumerator ColorChangeCoroutine(Image whiteoutImage, Color startColor, Color targetColor, float duration)
	{
		float currTime = 0.0f;
		
		while(currTime < duration)
		{
			whiteoutImage.color = Color.Lerp(startColor, targetColor, currTime / duration);
			
			currTime += Time.deltaTime;
			
			yield return null;
		}
		
		whiteoutImage.color = targetColor;
	}

	/// <summary>
	/// Closes the equipment reveal, returns the lighting to the chest-drop state and continues with
	/// the next earned chest, or closes the screen if none is left.
	/// </summary>
	public void GachaOkButton()
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Button");

		_gachaEquipmentInfoUI.gameObject.SetActive(false);
		_equipmentAnchor.gameObject.SetActive(false);
		_equipmentEffect.gameObject.SetActive(false);

		BackgroundManager._sharedInstance.SetAmbientLightForMarket(true);
		BackgroundManager._sharedInstance._marketLight.enabled = false;

		StartCoroutine(ChestReadyCoroutine());
	}

	/// <summary>
	/// Fills the reveal panel for one equipment: rarity ribbon and text, icon, 3D model and
	/// texture, name, level row and stat rows. inAppCount is how many levels were just gained, and
	/// the default -1 means a single chest draw, so the level before the gain is the current level
	/// minus one or minus inAppCount.
	/// </summary>
	void SetEquipmentInfo(PlayerCostumeController.EquipmentType equipmentType, int index, int inAppCount = -1)
	{
		// The rarity's integer value picks both the ribbon sprite and the rarity string key.
		int rarity = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity(equipmentType, index);
		_ribbonImage.GetComponent<SpriteChangeController>().SetSprite(rarity, true);
		LocalizationManager.GetSharedInstance().SetLabelLocalization(Constants._rarityStringKey[rarity], false, ref _rarityText);

		switch(equipmentType)
		{
		case PlayerCostumeController.EquipmentType.Weapon:
			_gachaShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_w" + index + "_0");
			break;
		case PlayerCostumeController.EquipmentType.Helm:
			_gachaShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_h_" + index);
			break;
		case PlayerCostumeController.EquipmentType.UpperArmor:
			_gachaShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_a_" + index);
			break;
		case PlayerCostumeController.EquipmentType.LowerArmor:
			_gachaShortcutImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_b_" + index);
			break;
		}

		// Hides all four models, then shows only the one whose slot matches the equipment type's
		// integer value.
		for(int i = 0; i < 4; i++)
		{
			_equipmentObj[i].gameObject.SetActive(false);
		}

		_equipmentObj[(int)equipmentType].SetActive(true);
        int level = 0;
        if (inAppCount == -1)
        {
            level = GameDataManager.GetEquipmentLevel(equipmentType, index) - 1;
        }
        else
        {
            level = GameDataManager.GetEquipmentLevel(equipmentType, index) - inAppCount;
        }
		switch(equipmentType)
		{
		case PlayerCostumeController.EquipmentType.Weapon:
			// The weapon mesh and texture are found through a mapped renderer index, while the
			// other types load their texture by the raw equipment index.
			_equipmentObj[(int)equipmentType].GetComponent<MeshFilter>().sharedMesh = PlayerController._sharedInstance.GetComponent<PlayerCostumeController>()._weaponRenderer[Constants._weaponRendererIndex[index]].sharedMesh;
			// The previous texture on the shared material is unloaded before the new one is loaded
			// in its place.
			Resources.UnloadAsset(_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture);
			_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/WeaponTexture" + Constants._weaponRendererIndex[index] + "_0") as Texture2D;
			_gachaNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(equipmentType, index));
			break;
		case PlayerCostumeController.EquipmentType.Helm:
			_equipmentObj[(int)equipmentType].GetComponent<MeshFilter>().sharedMesh = PlayerController._sharedInstance.GetComponent<PlayerCostumeController>()._helmRenderer[Constants._helmRendererIndex[index]].sharedMesh;
			Resources.UnloadAsset(_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture);
			_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/HelmTexture" + index) as Texture2D;
			_gachaNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(equipmentType, index));
			// Helm, body and boots names get a localized type word added after the item name.
			// Weapon names are shown alone.
			_gachaNameText.text = _gachaNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_HELM");
			break;
		case PlayerCostumeController.EquipmentType.UpperArmor:
			_equipmentObj[(int)equipmentType].GetComponent<MeshFilter>().sharedMesh = PlayerController._sharedInstance.GetComponent<PlayerCostumeController>()._upperArmorRenderer[Constants._upperArmorRendererIndex[index]].sharedMesh;
			Resources.UnloadAsset(_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture);
			_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/ArmorTexture" + index) as Texture2D;
			_gachaNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(equipmentType, index));
			_gachaNameText.text = _gachaNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_BODY");
			break;
		case PlayerCostumeController.EquipmentType.LowerArmor:
			_equipmentObj[(int)equipmentType].GetComponent<MeshFilter>().sharedMesh = PlayerController._sharedInstance.GetComponent<PlayerCostumeController>()._lowerArmorRenderer[Constants._lowerArmorRendererIndex[index]].sharedMesh;
			Resources.UnloadAsset(_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture);
			_equipmentObj[(int)equipmentType].GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load("Texture/BootsTexture" + index) as Texture2D;
			_gachaNameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(equipmentType, index));
			_gachaNameText.text = _gachaNameText.text + " " + LocalizationManager.GetSharedInstance().GetLocalizedString("ITEM_BOOTS");
			break;
		}

		// A before-level of 0 means the item was just obtained, so only "LV 1" is shown with no
		// arrow. Otherwise "LV n" points to "LV n+1", for example LV 2 to LV 3.
		if(level == 0)
		{
			_statText[0].text = "LV " + (level + 1);
			_nextStatText[0].enabled = false;
			_arrowImage[0].enabled = false;
		}
		else
		{
			_statText[0].text = "LV " + level;
			_nextStatText[0].text = "LV " + (level + 1);
			_arrowImage[0].enabled = true;
			_nextStatText[0].enabled = true;
		}

		// Row 1's label is attack for weapons and defense for every other type. Its value is shown
		// as a bare number.
		if(equipmentType == PlayerCostumeController.EquipmentType.Weapon)
		{
			_statNameText[1].GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.IncreaseAttack]);
		}
		else
		{
			_statNameText[1].GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[(int)PlayerParameterController.StatType.IncreaseDefense]);
		}

		// Rows 1 to 3 are hidden first, so rows that the stat loop does not fill stay hidden.
		for(int i = 1; i < 4; i++)
		{
			_statNameText[i].enabled = false;
			_statText[i].enabled = false;
			_arrowImage[i].enabled = false;
			_nextStatText[i].enabled = false;
		}

		// Next free stat row. It advances only when a stat is shown, so shown stats fill rows 1,
		// 2, 3 in stat order.
		int statIndex = 1;
		for(int i = 0; i < (int)PlayerParameterController.StatType.TotalStat; i++)
		{
			// Each stat is read at the before-level and the next level to show the before and
			// after values.
			float amount = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(equipmentType, index, level, (PlayerParameterController.StatType)i);
			float nextAmount = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(equipmentType, index, level + 1, (PlayerParameterController.StatType)i);

			if(amount > 0)
			{
				_statNameText[statIndex].enabled = true;
				_statText[statIndex].enabled = true;

				// Row 1 shows just the number. Later rows write the localized stat name into the
				// value text and then add " +amount".
				if(statIndex == 1)
				{
					_statText[statIndex].text = amount.ToString();
				}
				else
				{
					_statText[statIndex].GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[i]);
					_statText[statIndex].text = _statText[statIndex].text + " +" + amount;
					switch((PlayerParameterController.StatType)i)
					{
					//퍼샌테이지 표기
					case PlayerParameterController.StatType.Fatality:
					case PlayerParameterController.StatType.HpStolen:
					case PlayerParameterController.StatType.GoldBoost:
					case PlayerParameterController.StatType.XpBoost:
					case PlayerParameterController.StatType.AdditionalAttack:
						_statText[statIndex].text += "%";
						break;
					}
				}

				// The arrow and next value appear only when the next level raises the stat. Each
				// is placed after the preceding text's preferred width, 15 units after the value
				// and 5 units after the arrow.
				if(nextAmount - amount > 0)
				{
					_arrowImage[statIndex].enabled = true;
					_arrowImage[statIndex].transform.localPosition = new Vector3(_statText[statIndex].transform.localPosition.x + _statText[statIndex].preferredWidth + 15, _arrowImage[statIndex].transform.localPosition.y, 0);
					_nextStatText[statIndex].enabled = true;
					_nextStatText[statIndex].text = (statIndex == 1) ? (nextAmount.ToString()) : ("+" + nextAmount);
					_nextStatText[statIndex].transform.localPosition = new Vector3(_arrowImage[statIndex].transform.localPosition.x + _arrowImage[statIndex].preferredWidth + 5, _nextStatText[statIndex].transform.localPosition.y, 0);
					switch((PlayerParameterController.StatType)i)
					{
					//퍼샌테이지 표기
					case PlayerParameterController.StatType.Fatality:
					case PlayerParameterController.StatType.HpStolen:
					case PlayerParameterController.StatType.GoldBoost:
					case PlayerParameterController.StatType.XpBoost:
					case PlayerParameterController.StatType.AdditionalAttack:
						_nextStatText[statIndex].text += "%";
						break;
					}
				}

				statIndex++;
			}
			else
			{
				// A stat at zero now is still shown if the next level gives it a value, for
				// example "+0" then an arrow then "+5".
				if(nextAmount - amount > 0)
				{
					_statNameText[statIndex].enabled = true;
					_statText[statIndex].enabled = true;

					if(statIndex == 1)
					{
						_statText[statIndex].text = amount.ToString();
					}
					else
					{
						_statText[statIndex].GetComponent<TextLocalizationController>().SetLocalizedText(Constants._statStringKey[i]);
						_statText[statIndex].text = _statText[statIndex].text + " +" + amount;
						switch((PlayerParameterController.StatType)i)
						{
						//퍼샌테이지 표기
						case PlayerParameterController.StatType.Fatality:
						case PlayerParameterController.StatType.HpStolen:
						case PlayerParameterController.StatType.GoldBoost:
						case PlayerParameterController.StatType.XpBoost:
						case PlayerParameterController.StatType.AdditionalAttack:
							_statText[statIndex].text += "%";
							break;
						}
					}

					_arrowImage[statIndex].enabled = true;
					_arrowImage[statIndex].transform.localPosition = new Vector3(_statText[statIndex].transform.localPosition.x + _statText[statIndex].preferredWidth + 15, _arrowImage[statIndex].transform.localPosition.y, 0);
					_nextStatText[statIndex].enabled = true;
					_nextStatText[statIndex].text = (statIndex == 1) ? (nextAmount.ToString()) : ("+" + nextAmount);
					_nextStatText[statIndex].transform.localPosition = new Vector3(_arrowImage[statIndex].transform.localPosition.x + _arrowImage[statIndex].preferredWidth + 5, _nextStatText[statIndex].transform.localPosition.y, 0);
					switch((PlayerParameterController.StatType)i)
					{
					//퍼샌테이지 표기
					case PlayerParameterController.StatType.Fatality:
					case PlayerParameterController.StatType.HpStolen:
					case PlayerParameterController.StatType.GoldBoost:
					case PlayerParameterController.StatType.XpBoost:
					case PlayerParameterController.StatType.AdditionalAttack:
						_nextStatText[statIndex].text += "%";
						break;
					}

					statIndex++;
				}
			}
		}
	}

	/// <summary>
	/// Spins the equipment model around its vertical axis at 30 degrees per second whenever the
	/// anchor is visible.
	/// </summary>
	void Update()
	{
		if(_equipmentAnchor.activeInHierarchy)
		{
			_equipmentAnchor.transform.Rotate(0.0f, 30 * Time.deltaTime, 0.0f);
		}
	}
}
