/*
 * Drives the character stat screen: level, experience gauge, nickname, stat values, and three
 * point slots whose plus buttons spend stat points. Every change is written to GameDataManager
 * first, then RefreshParameter recomputes the controller's values, then SetStatUI redraws, and
 * finally GameUIController updates its character notification. A stat reset happens only after a
 * rewarded ad completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Events;

public class CharacterStatUICtrl : MonoBehaviour
{
	/******************* Value *******************/	
	public GameUIController 			_gameUICtrl;
	public PlayerParameterController 	_playerParamCtrl;
	
	public Text							_levelText;
	public Image 						_expGaugeImage;
	public Text							_expText;
	public Text							_nickNameText;
	public Text[] 						_statText;
	
	public Text							_remainStatPointText;
	public Button 						_resetStatPointButton;
	public GameObject[] 				_statSlotUI;
	public GameObject[]					_statUpEffect;

	/****************** Function ******************/
	void Start() {
		// A slot already at 99, the cap shown as "Lv.x / 99", starts with its plus button
		// disabled.
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint) == 99) {
			_statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.AttackPoint) == 99) {
			_statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.FatalityPoint) == 99) {
			_statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
		
		// Each lambda passes a fixed slot index from 0 to 2. That index selects the entry in
		// _statSlotUI and _statUpEffect and the offset into the point data.
		_statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() => {
			PlusStatButtonEvent(0);
		});
		_statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() => {
			PlusStatButtonEvent(1);
		});
		_statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() => {
			PlusStatButtonEvent(2);
		});
		
		_resetStatPointButton.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");				
			
			// The first callback runs when the ad succeeds; it logs an analytics event and then
			// resets the points. The second callback shows a localized no-ad popup instead.
			RewardedAdManager.GetSharedInstace().ShowAd(()=> { 
				Analytics.CustomEvent ("Adv", new Dictionary<string, object> {{"Stat Reset", true}});
				ResetStatPoint();
			}, ()=>{
				GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"), null);
			});
		});

		SetStatUI();
	}

	private void SetStatUI() {
		if(_playerParamCtrl._characterLevel == Constants._levelLimit) {
			_levelText.text = "MAX";
		}
		else {
			_levelText.text = _playerParamCtrl._characterLevel + "";
		}
		// Splits the share key after its fourth character, so "ABCD1234" becomes "ABCD-1234"; the
		// key is expected to have at least four characters.
		_nickNameText.text = GameDataManager.GetShareKey().Substring(0, 4) + "-" + GameDataManager.GetShareKey().Substring(4);
		
		// Experience is measured within the current level. With cumulative thresholds of 100 for
		// the previous level and 250 for the current one, and 175 total exp, reqExp is 150 and
		// currExp is 75.
		long reqExp = Constants._requiredExp[PlayerController._sharedInstance._paramCtrl._characterLevel] - Constants._requiredExp[PlayerController._sharedInstance._paramCtrl._characterLevel-1];
		long currExp = (long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp) - Constants._requiredExp[PlayerController._sharedInstance._paramCtrl._characterLevel-1];

		// The gauge is 334 units wide when full, so 75 / 150 gives a width of 167, with the height
		// fixed at 21.
		_expGaugeImage.rectTransform.sizeDelta = new Vector2((334 * (currExp * 1.0f / reqExp)), 21);
		
		_expText.text = currExp + " / " + reqExp;
		
		for(int i = 0; i < _statText.Length; i++) {
			_statText[i].text = _playerParamCtrl._statistics[i] + "";

			// 스탯 정보 세팅
			PlayerParameterController.StatType statType = (PlayerParameterController.StatType)i;
			Text statDetailText = null;
			// The empty cases fall through, so Fatality, HpStolen, GoldBoost and XpBoost all place
			// their SubText 11 units plus half the value text's preferred width to its right, at y
			// -14. Other stat types get no detail text.
			switch(statType) {
			case PlayerParameterController.StatType.Fatality:

			case PlayerParameterController.StatType.HpStolen: 

			case PlayerParameterController.StatType.GoldBoost: 

			case PlayerParameterController.StatType.XpBoost: 
				
				statDetailText = _statText[i].transform.parent.Find("SubText").GetComponent<Text>();
			
				statDetailText.transform.localPosition = new Vector3(_statText[i].transform.localPosition.x + (_statText[i].preferredWidth * 0.5f) + 11, -14, 0);
				
				break;
			}			
			
			// 획득 포인트 슬롯 정보 세팅
			if(i < 3) {
				// Only indices 0 to 2 have entries in _statSlotUI, so later stats skip slot setup.
				SetStatSlotUI(i);
			}
		}
		
		_remainStatPointText.text = _playerParamCtrl._remainStatPoint + "";
	}
	
	private void SetStatSlotUI(int index) {
		Text statNameText = _statSlotUI[index].transform.Find("StatNameText").GetComponent<Text>();
		Text statText = _statSlotUI[index].transform.Find("StatText").GetComponent<Text>();
		Button plusButton = _statSlotUI[index].transform.Find("PlusButton").GetComponent<Button>();
		Text currentPointText = _statSlotUI[index].transform.Find("CurrentPointText").GetComponent<Text>();
		Text nextText = _statSlotUI[index].transform.Find("NextText").GetComponent<Text>();
		Text nextStatText = _statSlotUI[index].transform.Find("NextStatText").GetComponent<Text>();
		Text nextStatTypeText = _statSlotUI[index].transform.Find("NextStatTypeText").GetComponent<Text>();
		
		// Shows the bonus this slot's points add, for example "+12"; Fatality gets a percent sign
		// appended below.
		statText.text = "+" + _playerParamCtrl._pointPlusStat[index] + "";
		
		// Lays the labels out left to right, each 5 units past the previous label's preferred
		// width. nextStatTypeText must be placed after nextStatText, because it reads that text's
		// newly set position.
		statText.rectTransform.anchoredPosition = new Vector2((statNameText.rectTransform.anchoredPosition.x + (statNameText.preferredWidth) + 5), statText.rectTransform.anchoredPosition.y);
		
		nextStatText.rectTransform.anchoredPosition = new Vector2((nextText.rectTransform.anchoredPosition.x + (nextText.preferredWidth) + 5), nextStatText.rectTransform.anchoredPosition.y);
		
		nextStatTypeText.rectTransform.anchoredPosition = new Vector2((nextStatText.rectTransform.anchoredPosition.x + (nextStatText.preferredWidth) + 5), nextStatTypeText.rectTransform.anchoredPosition.y);
		
		switch((PlayerParameterController.StatType)index) {
		case PlayerParameterController.StatType.Fatality:

			statText.text += "%";

			break;
		}
		
		//포인트 획득 슬롯 정보 세팅
		int type = 20;
		// The slot's point level is stored at GameDataID 20 + index, so slots 0 to 2 read IDs 20
		// to 22.
		int lv = (int)GameDataManager.GetGameData((GameDataManager.GameDataID)(type+index));
		
		currentPointText.text = "Lv." + lv + " / 99";
		
		// The plus button stays enabled only while the slot is below 99 and unspent points remain.
		if(lv != 99 && _playerParamCtrl._remainStatPoint != 0) {
			plusButton.interactable = true;
		}
		else {
			plusButton.interactable = false;
		}
	}
	
	private void PlusStatButtonEvent(int index) {
		AudioManager.GetSharedInstance().PlayAudioSource("Button");				
		
		// Rewinding to time 0 before Play restarts the highlight even if an earlier click's
		// animation is still running.
		_statUpEffect[index].GetComponent<Animation>()["UI_Hightlighting"].normalizedTime = 0;
		_statUpEffect[index].GetComponent<Animation>().Play("UI_Hightlighting");
		
		int type = 20;
		// Raises the stored level by one. RefreshParameter must run before SetStatUI so the redraw
		// shows the recomputed stats and remaining points.
		GameDataManager.AddGameData((GameDataManager.GameDataID)(type+index), 1);
		
		_playerParamCtrl.RefreshParameter();
		
		SetStatUI();
		
		_gameUICtrl.SetCharacterNewNotiUI();
		
		// After the redraw, any slot that has just reached 99 is disabled.
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint) == 99) {
			_statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.AttackPoint) == 99) {
			_statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
		if((int)GameDataManager.GetGameData(GameDataManager.GameDataID.FatalityPoint) == 99) {
			_statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
		}
	}
	
	private void ResetStatPoint() {
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		
		// Counts the reset toward achievements and zeroes all three point levels; RefreshParameter
		// then recomputes the stats from them.
		GameDataManager.AddAchievementCount(GameDataManager.AchievementID.Reset, 1);
		GameDataManager.SetGameData(GameDataManager.GameDataID.HealthPoint, 0);
		GameDataManager.SetGameData(GameDataManager.GameDataID.AttackPoint, 0);
		GameDataManager.SetGameData(GameDataManager.GameDataID.FatalityPoint, 0);
		
		_playerParamCtrl.RefreshParameter();
		
		SetStatUI();
		
		_gameUICtrl.SetCharacterNewNotiUI();
	}
	
	/// <summary>
	/// Redraws only when the screen is shown, so stats changed while it was hidden are up to date
	/// on opening.
	/// </summary>
	public void SetOnOffCharacterStatUI(bool isOn) {
		gameObject.SetActive(isOn);
		
		if(isOn) {
			SetStatUI();
		}
	}
	
	public void BackButtonEvent() {
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		
		SetOnOffCharacterStatUI(false);
	}
	
	void Update() {
		
	}	
}
