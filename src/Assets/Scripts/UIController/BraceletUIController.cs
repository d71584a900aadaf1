/*
 * Shows five gem progress panels and animates time-trial gem earnings into them. Awake reads each
 * gem's stored count and walks a growing threshold series (15, then each step 8% larger, rounded
 * up) to fill each panel's level, bonus text and gauge widths. AddResultGem starts one coroutine
 * per gem. Each coroutine saves the new total at once and eases the displayed amount toward it,
 * flagging a level-up whenever the computed level passes the one in _level. Those flags are saved,
 * so SetOnOffBraceletUI can show them again on the blacksmith view and then clear them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class BraceletUIController : MonoBehaviour 
{ 
	/******************* Value *******************/
	public GameObject[] _gemUI;
	/// <summary>
	/// Last level shown per gem. Awake seeds it from the player's gem levels, and the coroutines
	/// raise it, so each level-up fires once.
	/// </summary>
	private int[] _level;
	
	/****************** Function ******************/
	private void Awake() {
		_level = new int[5];
		
		Text[] levelText = new Text[5];
		Text[] gemStatText = new Text[5];
		Text[] statText = new Text[5];
		Text[] gemCountText = new Text[5];
		Image[] gemGaugeImage = new Image[5];
		Image[] gemChargeImage = new Image[5];
		
		// _gemUI needs at least five entries, each with these named children. A missing child
		// makes Find return null, so GetComponent throws.
		for(int i = 0; i < 5; i++) {
			levelText[i] = _gemUI[i].transform.Find ("LevelText").GetComponent<Text>();
			gemStatText[i] = _gemUI[i].transform.Find ("GetStringText").GetComponent<Text>();
			statText[i] = _gemUI[i].transform.Find ("StatText0").GetComponent<Text>();
			gemCountText[i] = _gemUI[i].transform.Find ("LevelGauge/HpText").GetComponent<Text> ();
			gemGaugeImage[i] = _gemUI[i].transform.Find ("LevelGauge/GaugeImage").GetComponent<Image>();
			gemChargeImage[i] = _gemUI[i].transform.Find ("LevelGauge/ChargeImage").GetComponent<Image>();
			
			int currAmount = GameDataManager.GetTimeTrialGemCount(i);
			int totReqCount = 0;
			int reqCount = 0;
			// Ends with reqCount as the current step's size and totReqCount as its upper bound.
			// With 20 gems, the first step is 15 (total 15), the next is ceil(15*1.08)=17 (total
			// 32), and 20<32 stops the loop.
			while(currAmount >= totReqCount) {
				reqCount = (reqCount == 0)? 15 : Mathf.CeilToInt(reqCount * 1.08f);
				totReqCount += reqCount;
			}
			
			// The displayed level comes from the player's parameters, not from the loop above.
			_level[i] = PlayerController._sharedInstance._paramCtrl._gemLevel[i];
			
			levelText[i].text = LocalizationManager.GetSharedInstance().GetLocalizedString("LVUP_LEVEL") + " " + _level[i];
			string sStr = LocalizationManager.GetSharedInstance ().GetLocalizedString ("OPTION_GEM_" + (i+1));
			
			// Each gem's bonus per level replaces *Number: 0.5%, 3%, 0.5%, 2% and 1% for indexes 0
			// to 4.
			if(i == 0) {
				gemStatText[i].text = "- " + LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_BLUEGEM");
				sStr = sStr.Replace ("*Number", PlayerController._sharedInstance._paramCtrl._gemLevel[i] * 0.5f + "%");
			}
			else if(i == 1) {
				gemStatText[i].text = "- " + LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_GREENGEM");
				sStr = sStr.Replace ("*Number", PlayerController._sharedInstance._paramCtrl._gemLevel[i] * 3f + "%");
			}
			else if(i == 2) {
				gemStatText[i].text = "- " + LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_WHITEGEM");
				sStr = sStr.Replace ("*Number", PlayerController._sharedInstance._paramCtrl._gemLevel[i] * 0.5f + "%");
			}
			else if(i == 3) {
				gemStatText[i].text = "- " + LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_REDGEM");
				sStr = sStr.Replace ("*Number", PlayerController._sharedInstance._paramCtrl._gemLevel[i] * 2f + "%");
			}
			else if(i == 4) {
				gemStatText[i].text = "- " + LocalizationManager.GetSharedInstance().GetLocalizedString("INFO_YELLOWGEM");
				sStr = sStr.Replace ("*Number", PlayerController._sharedInstance._paramCtrl._gemLevel[i] + "%");
			}

			statText[i].text = "- " + sStr;
			
			// Progress inside the current step. With 20 gems it is 20-(32-17)=5, shown as "5 / 17"
			// on a gauge about 117.6 of 400 wide.
			int currLevelCount = currAmount - (totReqCount - reqCount);
			
			gemCountText[i].text = currLevelCount + " / " + reqCount;
			gemGaugeImage[i].rectTransform.sizeDelta = new Vector2((400 * currLevelCount * 1.0f / reqCount), 16);
			
			gemChargeImage[i].rectTransform.sizeDelta = new Vector2((400 * currLevelCount * 1.0f / reqCount), 16);
		}
	}
	
	public void SetLevelUpImage(int gemIndex, bool isOn) {
		Image levelUpImage = _gemUI[gemIndex].transform.Find ("LevelUpImage").GetComponent<Image>();
		levelUpImage.enabled = isOn;
	}
	
	public void AddResultGem() {
		// Strict < keeps the first index on ties, so only one coroutine plays the gauge sound.
		// All-zero earnings pick gem 0.
		int maxGemIndex = 0;
		for(int i = 0; i < 5; i++) {
			if(GameManager._sharedIntance._timeTrialGemCount[maxGemIndex] < GameManager._sharedIntance._timeTrialGemCount[i]) {
				maxGemIndex = i;
			}
		}
		
		StartCoroutine(AddGemCoroutine(0, maxGemIndex == 0));
		StartCoroutine(AddGemCoroutine(1, maxGemIndex == 1));
		StartCoroutine(AddGemCoroutine(2, maxGemIndex == 2));
		StartCoroutine(AddGemCoroutine(3, maxGemIndex == 3));
		StartCoroutine(AddGemCoroutine(4, maxGemIndex == 4));
	}
	
	private IEnumerator AddGemCoroutine(int gemIndex, bool isGaugeSnd) {
		yield return new WaitForSeconds(0.3f);
		
		float startAmount = GameDataManager.GetTimeTrialGemCount(gemIndex);
		float earnedAmount = GameManager._sharedIntance._timeTrialGemCount[gemIndex];
		float endAmount = startAmount + earnedAmount;
		
		// The total is stored before the animation, so an interrupted animation still keeps the
		// earned gems.
		GameDataManager.SetTimeTrialGemCount(gemIndex, (int)endAmount);
		
		if(isGaugeSnd && earnedAmount > 5) {
			AudioManager.GetSharedInstance().PlayAudioSource("GemExpUp");
		}
		
		// Uses integer division. 25 earned gives 1+2*0.5=2 seconds, and fewer than 10 earned gives
		// 1 second.
		float duration = 1 + ((int)earnedAmount / 10 * 0.5f);
		float currTime = 0;
		while(currTime < duration) {
			currTime += Time.deltaTime;
			// Clamping lets the last frame reach a ratio of 1, which shows exactly endAmount.
			if(currTime > duration) {
				currTime = duration;
			}
			float currAmount = easeOutQuad (startAmount, endAmount, currTime / duration);
	
			Text levelText = _gemUI[gemIndex].transform.Find ("LevelText").GetComponent<Text>();
			Text statText = _gemUI[gemIndex].transform.Find ("StatText0").GetComponent<Text>();
			Text gemCountText = _gemUI[gemIndex].transform.Find ("LevelGauge/HpText").GetComponent<Text>();
			Image gemGaugeImage = _gemUI[gemIndex].transform.Find ("LevelGauge/GaugeImage").GetComponent<Image>();
			Image chargeImage = _gemUI[gemIndex].transform.Find ("LevelGauge/ChargeImage").GetComponent<Image>();
			
			int lv = 0;
			int reqCount = 0;
			int totReqCount = 0;
			// Same series as Awake, but it counts steps, so lv is 1-based: 0 gems give lv 1 and 20
			// gems give lv 2.
			while(currAmount >= totReqCount) {
				reqCount = (lv == 0)? 15 : Mathf.CeilToInt(reqCount * 1.08f);
				lv++;
				totReqCount += reqCount;
			}
			
			levelText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("LVUP_LEVEL") + " " + lv;
			
			if(lv > _level[gemIndex]) {
				levelText.color = new Color(255/255.0f, 228/255.0f, 0/255.0f, 1);
				// Hiding the base gauge leaves only the charge image, which restarts from the new
				// step's progress.
				gemGaugeImage.enabled = false;
				_level[gemIndex] = lv;
				
				AudioManager.GetSharedInstance().PlayAudioSource("GemLvUp");
				// Persisted so the blacksmith view can show the marker later.
				GameDataManager.SetIsTimeTrialGemLevelUp(gemIndex, true);
				SetLevelUpImage(gemIndex, true);
			}
			
			string sStr = LocalizationManager.GetSharedInstance().GetLocalizedString("OPTION_GEM_" + (gemIndex+1));
			if(gemIndex == 0) {
				sStr = sStr.Replace ("*Number", lv * 0.5f + "%");
			}
			else if(gemIndex == 1) {
				sStr = sStr.Replace ("*Number", lv * 3f + "%");
			}
			else if(gemIndex == 2) {
				sStr = sStr.Replace ("*Number", lv * 0.5f + "%");
			}
			else if(gemIndex == 3) {
				sStr = sStr.Replace ("*Number", lv * 2f + "%");
			}
			else if(gemIndex == 4) {
				sStr = sStr.Replace ("*Number", lv + "%");
			}
			statText.text = "- " + sStr;

			float currLevelCount = currAmount - (totReqCount-reqCount);
			
			gemCountText.text = (int)currLevelCount + " / " + reqCount;
			chargeImage.rectTransform.sizeDelta = new Vector2((400 * currLevelCount * 1.0f / reqCount), 16);
			
			yield return null;
		}
		
		if(isGaugeSnd) {
			AudioManager.GetSharedInstance().StopAudioSource("GemExpUp");
		}

		string key = "Time Trial";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add ("Earned Gem Count - " + gemIndex, earnedAmount);
		Analytics.CustomEvent (key, parameters);
	}
	
	/// <summary>
	/// Quadratic ease-out, start+(end-start)*value*(2-value). A value of 0.5 gives three quarters
	/// of the way, and 1 gives end.
	/// </summary>
	public static float easeOutQuad (float start, float end, float value) {
		end -= start;
		return -end * value * (value - 2) + start;
	}
	
	public void SetOnOffBraceletUI(bool isOn, bool isBlackSmith) {
		// Deactivating the object also halts any AddGemCoroutine still running on it.
		gameObject.SetActive(isOn);
		
		if(isOn && isBlackSmith) {
			for(int i = 0; i < 5; i++) {
				// Each pending flag is shown and then cleared, so it appears once.
				if(GameDataManager.GetIsTimeTrialGemLevelUp(i)) {
					SetLevelUpImage(i, true);
					GameDataManager.SetIsTimeTrialGemLevelUp(i, false);
				}
			}
		}
	}
}
