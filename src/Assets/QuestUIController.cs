/*
 * Runs the quest panel. It has three timed quest slots and a fourth step-stone slot, and it opens
 * either as an info popup with an OK button or as the pause menu with resume and exit. Each slot's
 * state is kept in GameDataManager under the slot index: type, clear count, required count, and
 * refresh and skip deadlines. While the panel is active, RefreshRemainTime rebuilds every slot
 * about twice a second, and SetQuest rolls a new quest into a slot. Gameplay reports progress
 * through the Process methods, which update the saved counts and award chests.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.UI;
using GooglePlayGames;

public class QuestUIController : MonoBehaviour
{
	public GameObject _ribbonObj;
	public Text _pauseText;
	public Button _okButton;
	public Button _resumeButton;
	public Button _goToMainButton;
	/// <summary>
	/// Indices 0 to 2 are the timed quest slots and index 3 is the step-stone slot. Children are
	/// found by name, so each slot object needs QuestProgressUI, WaitQuestUI and SlotLockedUI, and
	/// slots 0 to 2 also need RewardUI and QuestCompleteUI.
	/// </summary>
	public GameObject[] _questSlotUIObj;
	/// <summary>
	/// One skip button per timed slot, matched by index. Start wires indices 0 to 2, so at least
	/// three entries are required.
	/// </summary>
	public Button[] _questSkipButton;
	/// <summary>
	/// Set on every SetOnOffQuestUI call. While it is true, RefreshRemainTime neither consumes
	/// cleared quests nor rolls new ones, and skip buttons stay hidden.
	/// </summary>
	public bool _isPause;

	/// <summary>
	/// Countdown in seconds until the next refresh. Update decrements it with unscaled time so it
	/// keeps running while the pause menu holds timeScale at 0.
	/// </summary>
	float _refreshTime = 0.5f;

	void Start()
	{
		// Each close button removes exactly the back-button handler that the matching branch of
		// SetOnOffQuestUI registered: BackButtonEvent for the info view, PlayPauseBackButtonEvent
		// for the pause view.
		_okButton.onClick.AddListener(delegate () {
      AudioManager.GetSharedInstance().PlayAudioSource("Button");
			SetOnOffQuestUI(false, false);
			AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
		});

		_resumeButton.onClick.AddListener(delegate() {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");

			// Undoes the timeScale of 0 set when the panel opened as the pause menu.
			Time.timeScale = 1f;
			SetOnOffQuestUI(false, false);
			AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(PlayPauseBackButtonEvent);
		});

		_goToMainButton.onClick.AddListener(delegate() {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			// Only opens a confirmation popup. The scene change happens in GoToMainOkButtonEvent
			// if the player confirms.
			GameUIController._sharedInstance._popupUICtrl.SetOnSelectPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TITLE"),
				LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TEXT"), GoToMainOkButtonEvent, null);
		});

		// The three listeners differ only in the slot index they pass to SkipQuest.
		_questSkipButton[0].onClick.AddListener(delegate() {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			SkipQuest(0);
		});

		_questSkipButton[1].onClick.AddListener(delegate() {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			SkipQuest(1);
		});

		_questSkipButton[2].onClick.AddListener(delegate() {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			SkipQuest(2);
		});
	}

	/// <summary>
	/// Replaces the slot's quest at once with a freshly rolled one whose clear count is reset to 0.
	/// It then starts a 12-hour skip cooldown that IsQuestSkipEnabled checks.
	/// </summary>
	void SkipQuest(int index)
	{
		_questSkipButton[index].gameObject.SetActive(false);

		GameObject questProgressUI = _questSlotUIObj[index].transform.Find("QuestProgressUI").gameObject;
		Text questTitleText = questProgressUI.transform.Find("QuestTitle").GetComponent<Text>();
		Text questScriptText = questProgressUI.transform.Find("QuestText").GetComponent<Text>();
		Text clearCountText = questProgressUI.transform.Find("ClearCountText").GetComponent<Text>();

		// SetQuest writes the new type and counts before they are read back for the count text, so
		// the text shows the new quest, e.g. "0 / 20".
		SetQuest(index, questTitleText, questScriptText);
		clearCountText.text = GameDataManager.GetQuestClearCount(index) + " / " + GameDataManager.GetQuestRequiredCount(index);

		// Converts the local time plus 12 hours into seconds since tick zero. This is the same
		// scale IsQuestSkipEnabled compares against, and it is stored as a string.
		var totalSec = System.TimeSpan.FromTicks(System.DateTime.Now.AddHours(12).Ticks).TotalSeconds;
		GameDataManager.SetQuestSkipTime(index, totalSec.ToString());
	}

	void GoToMainOkButtonEvent()
	{
		// The loading screen is shown first and timeScale reset to 1, because the exit can come
		// from the pause menu where time is frozen.
		GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
		Time.timeScale = 1f;
		Application.LoadLevelAsync("GameScene");
	}

	public void SetOnOffQuestUI(bool isOn, bool isPause)
	{
		// _isPause is stored before RefreshRemainTime runs, so the refresh already applies the
		// pause rules for cleared quests and skip buttons.
		_isPause = isPause;
		this.gameObject.SetActive(isOn);

		if (isOn)
		{
			// Fills every slot before the panel shows its first frame; otherwise stale slot views
			// would show until the first Update tick.
			RefreshRemainTime();
			if (isPause)
			{
				_ribbonObj.gameObject.SetActive(false);
				_pauseText.gameObject.SetActive(true);
				_resumeButton.gameObject.SetActive(true);
				_goToMainButton.gameObject.SetActive(true);
				_okButton.gameObject.SetActive(false);
				// Freezes gameplay while the pause menu is open. The resume button and
				// PlayPauseBackButtonEvent both set it back to 1.
				Time.timeScale = 0f;

				AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(PlayPauseBackButtonEvent);
			}
			else
			{
				_ribbonObj.gameObject.SetActive(true);
				_pauseText.gameObject.SetActive(false);
				_resumeButton.gameObject.SetActive(false);
				_goToMainButton.gameObject.SetActive(false);
				_okButton.gameObject.SetActive(true);
				AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
			}
		}
	}
	/// <summary>
	/// Handles the device back key in the info view; it closes the panel just as the OK button
	/// does.
	/// </summary>
	void BackButtonEvent() {
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		SetOnOffQuestUI(false, false);
	}
	/// <summary>
	/// Handles the device back key in the pause view; it has the same effect as the resume button.
	/// </summary>
	void PlayPauseBackButtonEvent() {
    AudioManager.GetSharedInstance().PlayAudioSource("Button");
		Time.timeScale = 1f;
		SetOnOffQuestUI(false, false);
	}

  /// <summary>
  /// Recomputes each timed slot's view from saved data and refreshes the step-stone slot. It also
  /// rolls new quests into slots whose wait has ended and converts cleared quests into a waiting
  /// period. It counts slots that show an active quest for the notification badge.
  /// </summary>
  public void RefreshRemainTime()
	{
		int activeQuestCount = 0;
		// Only the three timed slots go through this loop; slot 3 is handled after it.
		for (int i = 0; i < 3; i++)
		{
			GameObject questProgressUI = _questSlotUIObj[i].transform.Find("QuestProgressUI").gameObject;
			GameObject waitQuestUI = _questSlotUIObj[i].transform.Find("WaitQuestUI").gameObject;
			GameObject slotLockedUI = _questSlotUIObj[i].transform.Find("SlotLockedUI").gameObject;
			Text questTitleText = questProgressUI.transform.Find("QuestTitle").GetComponent<Text>();
			Text questScriptText = questProgressUI.transform.Find("QuestText").GetComponent<Text>();
			Text clearCountText = questProgressUI.transform.Find("ClearCountText").GetComponent<Text>();
			Text nextStartTimeText = waitQuestUI.transform.Find("NextStartTimeText").GetComponent<Text>();

			// Level gates are 4, 8 and 12 for slots 0, 1 and 2. A locked slot skips the rest of
			// the loop body, so it never rolls a quest and is not counted as active.
			if (i == 0)
			{
				if (PlayerController._sharedInstance._paramCtrl._characterLevel < 4)
				{
					slotLockedUI.gameObject.SetActive(true);
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString("MAIN_REQUIRELV");
					// The required level is appended after the localized text, e.g. the localized
					// prefix followed by " 4".
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text + " 4";
					questProgressUI.gameObject.SetActive(false);
					continue;
				}
			}
			else if (i == 1)
			{
				if (PlayerController._sharedInstance._paramCtrl._characterLevel < 8)
				{
					slotLockedUI.gameObject.SetActive(true);
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString("MAIN_REQUIRELV");
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text + " 8";
					questProgressUI.gameObject.SetActive(false);
					continue;
				}
			}
			else if (i == 2)
			{
				if (PlayerController._sharedInstance._paramCtrl._characterLevel < 12)
				{
					slotLockedUI.gameObject.SetActive(true);
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString("MAIN_REQUIRELV");
					slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text = slotLockedUI.transform.Find("RequiredLevelText").GetComponent<Text>().text + " 12";
					questProgressUI.gameObject.SetActive(false);
					continue;
				}
			}

			// None means the slot is between quests, waiting for its saved refresh deadline.
			if (GameDataManager.GetQuestType(i) == GameManager.QuestType.None)
			{
				_questSkipButton[i].gameObject.SetActive(false);

				double nextRefreshTime = 0;
				// If the stored string is missing or fails to parse, the deadline stays 0, the
				// remaining time is negative, and a quest is rolled on this pass.
				double.TryParse(GameDataManager.GetQuestRefreshTime(i), out nextRefreshTime);
				var currentTime = System.DateTime.Now;
				var totalSec = System.TimeSpan.FromTicks(currentTime.Ticks).TotalSeconds;
				var remainSecondTime = nextRefreshTime - totalSec;

				// In the pause view an expired wait is clamped to 0. It then shows as 00:00:00
				// instead of rolling a quest, which happens on the next unpaused refresh.
				if (_isPause && remainSecondTime < 0)
					remainSecondTime = 0;

				// A negative remainder means the deadline has passed. SetQuest then assigns a new
				// quest and the slot switches to the in-progress view.
				if (remainSecondTime < 0)
				{
					SetQuest(i, questTitleText, questScriptText);

					slotLockedUI.gameObject.SetActive(false);
					questProgressUI.gameObject.SetActive(true);
					waitQuestUI.gameObject.SetActive(false);

					clearCountText.text = GameDataManager.GetQuestClearCount(i) + " / " + GameDataManager.GetQuestRequiredCount(i);
					activeQuestCount++;
				}
				else
				{
					slotLockedUI.gameObject.SetActive(false);

					questProgressUI.gameObject.SetActive(false);
					waitQuestUI.gameObject.SetActive(true);
					// Splits the remaining seconds into clock parts. For example, 3725.4 gives
					// hours 1, minute (3725.4 - 3600) / 60 = 2, second 3725 - 3600 - 120 = 5,
					// shown as "01:02:05".
					int hours = (int)remainSecondTime / 3600;
					int minute =  (int)((remainSecondTime - hours * 3600) / 60);
					int second = (int)remainSecondTime - hours * 3600 - minute * 60;
					nextStartTimeText.text = string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minute) + ":" + string.Format("{0:D2}", second);
				}
			}
			else
			{
				// Clear is set by ProcessQuestClear when the required count is reached. This
				// branch turns it into a waiting period.
				if (GameDataManager.GetQuestType(i) == GameManager.QuestType.Clear)
				{
					_questSkipButton[i].gameObject.SetActive(false);

					// In the pause view the Clear state is left alone, so the cooldown starts only
					// once the panel is refreshed outside pause.
					if (!_isPause)
					{
						questProgressUI.gameObject.SetActive(false);
						waitQuestUI.gameObject.SetActive(true);

						// Setting the type to None means later refreshes take the waiting branch
						// and count down to the deadline stored below.
						GameDataManager.SetQuestType(i, GameManager.QuestType.None);

						// Cooldown lengths are 5 minutes for slot 0, 2 hours for slot 1 and 12
						// hours for slot 2. The text shows the full duration right away instead of
						// waiting for the next pass to compute it.
						System.TimeSpan refreshTime;
						switch (i)
						{
							case 0:
								refreshTime = System.TimeSpan.FromTicks(System.DateTime.Now.AddMinutes(5).Ticks);
								nextStartTimeText.text = string.Format("{0:D2}", 0) + ":" + string.Format("{0:D2}", 5) + ":" + string.Format("{0:D2}", 0);
								break;
							case 1:
								refreshTime = System.TimeSpan.FromTicks(System.DateTime.Now.AddHours(2).Ticks);
								nextStartTimeText.text = string.Format("{0:D2}", 2) + ":" + string.Format("{0:D2}", 0) + ":" + string.Format("{0:D2}", 0);
								break;
							case 2:
								refreshTime = System.TimeSpan.FromTicks(System.DateTime.Now.AddHours(12).Ticks);
								nextStartTimeText.text = string.Format("{0:D2}", 12) + ":" + string.Format("{0:D2}", 0) + ":" + string.Format("{0:D2}", 0);
								break;
							default:
								refreshTime = System.TimeSpan.FromTicks(System.DateTime.Now.AddMinutes(5).Ticks);
								nextStartTimeText.text = string.Format("{0:D2}", 0) + ":" + string.Format("{0:D2}", 5) + ":" + string.Format("{0:D2}", 0);
								break;
						}
						// Saved as total seconds since tick zero, the same scale the None branch
						// compares against on later refreshes.
						GameDataManager.SetQuestRefreshTime(i, refreshTime.TotalSeconds.ToString());
					}
				}
				else
				{
					// A skip button appears only at level 12 or above, outside the pause view, and
					// after the slot's skip cooldown has ended.
					if (PlayerController._sharedInstance._paramCtrl._characterLevel < 12) {
						_questSkipButton[i].gameObject.SetActive(false);
					} else {
						if (!_isPause && IsQuestSkipEnabled(i)) {
							_questSkipButton[i].gameObject.SetActive(true);
						} else {
							_questSkipButton[i].gameObject.SetActive(false);
						}
					}

					// The title and description are rebuilt from saved data on every refresh
					// instead of being kept from SetQuest, so they follow the stored monster,
					// shrine and count.
					GameManager.QuestType currentQuestType = GameDataManager.GetQuestType(i);
					switch (currentQuestType)
					{
						case GameManager.QuestType.KillTheParticularMonsterInThisGame:
						case GameManager.QuestType.KillTheParticularMonster:
							MonsterController.MonsterType monsterType = GameDataManager.GetQuestMonsterType(currentQuestType);
							// Localization keys use the quest enum value minus 2, because SetQuest
							// draws types starting at value 2. Shrine and Minotaur quests use
							// fixed keys 5 and 6 instead.
							string titleStr = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TITLE_" + ((int)currentQuestType - 2));
							string monsterNameStr = LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._monsterTypeKey[(int)monsterType]);
							titleStr = titleStr.Replace("*Monster_name", monsterNameStr);
							questTitleText.text = titleStr;

							string str = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + ((int)currentQuestType - 2));
							str = str.Replace("*Monster_name", monsterNameStr);
							str = str.Replace("*Count", GameDataManager.GetQuestRequiredCount(i).ToString());
							questScriptText.text = str;
							break;
						case GameManager.QuestType.GetShrine:
							// The shrine type is read from a single saved value that SetQuest
							// writes; it is not stored per slot.
							int shrineIndex = (int)GameDataManager.GetQuestShrineType();
							LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + 5, false, ref questTitleText);
							string shrineNameStr = LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._shrineNameKey[shrineIndex]);
							string questScrStr = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + 5);
							questScrStr = questScrStr.Replace("*Shrine_name", shrineNameStr);
							questScriptText.text = questScrStr;
							break;
						case GameManager.QuestType.KillMino:
							LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + 6, false, ref questTitleText);
							string questBossScrStr = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + 6);
							questBossScrStr = questBossScrStr.Replace("*Monster_bossname", LocalizationManager.GetSharedInstance().GetLocalizedString("MONSTER_MINOTAURS"));
							questScriptText.text = questBossScrStr;
							break;
						default:
							LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + ((int)currentQuestType - 2), false, ref questTitleText);
							string scrStr = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + ((int)currentQuestType - 2));
							scrStr = scrStr.Replace("*Count", GameDataManager.GetQuestRequiredCount(i).ToString());
							questScriptText.text = scrStr;
							break;
					}
					// Reached only by slots holding an in-progress quest, so activeQuestCount
					// counts exactly those slots.
					clearCountText.text = GameDataManager.GetQuestClearCount(i) + " / " + GameDataManager.GetQuestRequiredCount(i);
					activeQuestCount++;
				}
			}
		}

		// Passes the number of unlocked slots currently showing an in-progress quest to the quest
		// notification.
		GameUIController._sharedInstance.SetQuestNoti(activeQuestCount);

		// The step-stone slot shows the best score against the current target index, which rises
		// by 100 each time ProcessReachStepStoneQuestClear pays out.
		string stepStoneScrStr = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_STEPSTONE");
		stepStoneScrStr = stepStoneScrStr.Replace("*Number", GameDataManager.GetReachStepStoneQuestTargetIndex().ToString());
		Text stepStoneTitleText = _questSlotUIObj[3].transform.Find("QuestProgressUI/QuestTitle").GetComponent<Text>();
		LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_STEPSTONE", false, ref stepStoneTitleText);
		_questSlotUIObj[3].transform.Find("QuestProgressUI/QuestText").GetComponent<Text>().text = stepStoneScrStr;
		Text stepStoneClearCountText = _questSlotUIObj[3].transform.Find("QuestProgressUI/ClearCountText").GetComponent<Text>();
		stepStoneClearCountText.text = GameDataManager.GetBestScore() + " / " +
			GameDataManager.GetReachStepStoneQuestTargetIndex();
	}

	/// <summary>
	/// Chooses a quest type for the slot and saves its type, a zeroed clear count and a required
	/// count, plus a monster or shrine where the type needs one. It writes the localized title and
	/// description into the given Text fields.
	/// </summary>
	void SetQuest(int index, Text questTitleText, Text questScriptText, GameManager.QuestType excludeQuestType = GameManager.QuestType.None)
	{
		// 기존 퀘스트에 받지 않은 것중 랜덤하게 선출하기
		List<GameManager.QuestType> questTypeArray = new List<GameManager.QuestType>();
		GameManager.QuestType random = GameManager.QuestType.None;
		bool isTutorialQuest = false;
		MonsterController.MonsterType tutorialMonsterType = MonsterController.MonsterType.Frog;
		int tutorialCount = 0;

		// The first four quests ever received follow a fixed tutorial order. From the fifth one
		// on, the type is drawn at random.
		int questReceiveCount = GameDataManager.GetQuestReceiveCount();

		if (questReceiveCount >= 4) {
			// 랜덤받기
			for (int i = 0; i < 15; i++)
			{
				// Candidates are the fifteen enum values 2 through 16.
				questTypeArray.Add((GameManager.QuestType)(2 + i));
			}
			// Drops the types the three slots currently hold, including the one being replaced,
			// plus excludeQuestType. Remove does nothing for None, Clear or an absent value. For
			// example, if the slots hold two distinct candidate types and None, 13 candidates
			// remain.
			questTypeArray.Remove(GameDataManager.GetQuestType(0));
			questTypeArray.Remove(GameDataManager.GetQuestType(1));
			questTypeArray.Remove(GameDataManager.GetQuestType(2));
			questTypeArray.Remove(excludeQuestType);
			// Unity's integer Random.Range excludes its upper bound, so any remaining candidate
			// can be picked.
			random = questTypeArray[Random.Range(0, questTypeArray.Count)];

			GameDataManager.SetQuestReceiveCount(questReceiveCount + 1);
		} else {
			switch (questReceiveCount) {
			case 0:
				random = GameManager.QuestType.KillTheParticularMonster;
				tutorialMonsterType = MonsterController.MonsterType.Frog;
				tutorialCount = 5;
				break;
			case 1:
				random = GameManager.QuestType.FatalityAttack;
				tutorialCount = 5;
				break;
			case 2:
				random = GameManager.QuestType.KillTheParticularMonsterInThisGame;
				tutorialMonsterType = MonsterController.MonsterType.Goblin;
				tutorialCount = 5;
				break;
			case 3:
				random = GameManager.QuestType.FatalityAttackInThisGame;
				tutorialCount = 4;
				break;
			}
			isTutorialQuest = true;
			// The receive count grows in both branches, so the tutorial sequence advances one step
			// per quest received.
			GameDataManager.SetQuestReceiveCount(questReceiveCount + 1);
		}

		// The type is saved before its parameters. RefreshRemainTime later reads all of them back
		// to rebuild the text.
		GameDataManager.SetQuestType(index, random);

		switch (random)
		{
			case GameManager.QuestType.KillTheParticularMonster:
			case GameManager.QuestType.KillTheParticularMonsterInThisGame:
				// Random.Range(0, 3) picks monster type 0, 1 or 2. Tutorial quests use Frog for
				// the first and Goblin for the third.
				MonsterController.MonsterType monsterType = isTutorialQuest ? tutorialMonsterType : (MonsterController.MonsterType)Random.Range(0, 3);
				// The monster is saved under the quest type, not the slot, and RefreshRemainTime
				// reads it back by type.
				GameDataManager.SetQuestMonsterType(random, monsterType);
				GameDataManager.SetQuestClearCount(index, 0);
				if (random == GameManager.QuestType.KillTheParticularMonster) {
					// Random requirements: 15 to 30 kills overall, or 4 to 8 kills within one
					// game, because the upper bound is exclusive.
					GameDataManager.SetQuestRequiredCount(index, isTutorialQuest ? tutorialCount : Random.Range(15, 31));
				} else {
					GameDataManager.SetQuestRequiredCount(index, isTutorialQuest ? tutorialCount : Random.Range(4, 9));
				}
				string str = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TITLE_" + ((int)random - 2));
				string monsterNameStr = LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._monsterTypeKey[(int)monsterType]);
				str = str.Replace("*Monster_name", monsterNameStr);
				questTitleText.text = str;

				string str2 = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + ((int)random - 2));
				str2 = str2.Replace("*Monster_name", monsterNameStr);
				str2 = str2.Replace("*Count", GameDataManager.GetQuestRequiredCount(index).ToString());
				questScriptText.text = str2;
				break;
			case GameManager.QuestType.GetGold:
				GameDataManager.SetQuestClearCount(index, 0);
				// The gold target is 80 to 149, since the upper bound is exclusive.
				GameDataManager.SetQuestRequiredCount(index, Random.Range(80, 150));
				LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + ((int)random - 2), false, ref questTitleText);
				string str3 = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + ((int)random - 2));
				str3 = str3.Replace("*Count", GameDataManager.GetQuestRequiredCount(index).ToString());
				questScriptText.text = str3;
				break;
			case GameManager.QuestType.GetShrine:
				// Picks shrine 0 to 4, saved in one shared value, and the quest needs a single
				// visit.
				int shrineIndex = Random.Range(0, 5);
				GameDataManager.SetQuestShrineType((TargetTileController.ShrineType)shrineIndex);
				GameDataManager.SetQuestClearCount(index, 0);
				GameDataManager.SetQuestRequiredCount(index, 1);
				LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + 5, false, ref questTitleText);
				string shrineNameStr = LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._shrineNameKey[shrineIndex]);
				string str4 = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + 5);
				str4 = str4.Replace("*Shrine_name", shrineNameStr);
				questScriptText.text = str4;
				break;
			case GameManager.QuestType.KillMino:
				GameDataManager.SetQuestClearCount(index, 0);
				GameDataManager.SetQuestRequiredCount(index, 1);
				LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + 6, false, ref questTitleText);

				string str5 = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + 6);
				str5 = str5.Replace("*Monster_bossname", LocalizationManager.GetSharedInstance().GetLocalizedString("MONSTER_MINOTAURS"));
				questScriptText.text = str5;
				break;
			default:
				GameDataManager.SetQuestClearCount(index, 0);
				// Random requirements: 15 to 30 for FatalityAttack and BehindAttack, and 8 to 14
				// for the other types. Tutorial quests use the fixed counts set above.
				if (random == GameManager.QuestType.FatalityAttack || random == GameManager.QuestType.BehindAttack) {
					GameDataManager.SetQuestRequiredCount(index, isTutorialQuest ? tutorialCount : Random.Range(15, 31));
				} else {
					GameDataManager.SetQuestRequiredCount(index, isTutorialQuest ? tutorialCount : Random.Range(8, 15));
				}
				LocalizationManager.GetSharedInstance().SetLabelLocalization("QUEST_TITLE_" + ((int)random - 2), false, ref questTitleText);
				string str6 = LocalizationManager.GetSharedInstance().GetLocalizedString("QUEST_TEXT_" + ((int)random - 2));
				str6 = str6.Replace("*Count", GameDataManager.GetQuestRequiredCount(index).ToString());
				questScriptText.text = str6;
				break;
		}
	}

	// 스킵 가능 여부 체크
	bool IsQuestSkipEnabled(int questSlotIndex) {
		double nextSkipAvailableTime = 0;
		double.TryParse(GameDataManager.GetQuestSkipTime(questSlotIndex), out nextSkipAvailableTime);
		var currentTime = System.DateTime.Now;
		var totalSec = System.TimeSpan.FromTicks(currentTime.Ticks).TotalSeconds;
		var remainSecondTime = nextSkipAvailableTime - totalSec;

		if (remainSecondTime < 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Advances every timed slot holding questType by amount. When a slot reaches its requirement,
	/// it marks the slot Clear, shows the complete view and queues that slot's reward chest.
	/// </summary>
	public void ProcessQuestClear(GameManager.QuestType questType, int amount = 1)
	{
		// Time trial games never advance quests.
		if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
			return;

		for (int i = 0; i < 3; i++)
		{
			GameManager.QuestType currentQuestType = GameDataManager.GetQuestType(i);
			if (currentQuestType == questType)
			{
				int currentClearCount = GameDataManager.GetQuestClearCount(i);
				int requiredClearCount = GameDataManager.GetQuestRequiredCount(i);
				// Quests already at their required count are not advanced again.
				if (currentClearCount < requiredClearCount)
				{
					// Progress can overshoot. For example, clear 13, required 15 and amount 3
					// saves 16, which counts as cleared.
					currentClearCount += amount;
					GameDataManager.SetQuestClearCount(i, currentClearCount);

					if (currentClearCount >= requiredClearCount)
					{
						// Clear makes the next unpaused refresh start the slot's cooldown and show
						// its timer.
						GameDataManager.SetQuestType(i, GameManager.QuestType.Clear);

						GameObject progressUI = _questSlotUIObj[i].transform.Find("QuestProgressUI").gameObject;
						GameObject clearRewardUI = _questSlotUIObj[i].transform.Find("RewardUI").gameObject;
						GameObject completeUI = _questSlotUIObj[i].transform.Find("QuestCompleteUI").gameObject;

						progressUI.gameObject.SetActive(false);
						clearRewardUI.gameObject.SetActive(false);
						completeUI.gameObject.SetActive(true);

						// Reward chests grow with the slot: Small for slot 0, Large for slot 1,
						// Great for slot 2. Each clear also sends an analytics event naming the
						// slot.
						switch (i)
						{
							case 0:
								PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Small);
								PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Small);

								Analytics.CustomEvent("Game", new Dictionary<string, object>
									{{"Quest Clear", "1st Slot Quest"}});
								break;
							case 1:
								PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Large);
								PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Large);

								Analytics.CustomEvent("Game", new Dictionary<string, object>
									{{"Quest Clear", "2nd Slot Quest"}});
								break;
							case 2:
								PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Great);
								PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Great);

								Analytics.CustomEvent("Game", new Dictionary<string, object>
									{{"Quest Clear", "Third Slot Quest"}});
								break;
						}
					}
					else
					{
						GameObject progressUI = _questSlotUIObj[i].transform.Find("QuestProgressUI").gameObject;
						Text nextStartTimeText = progressUI.transform.Find("ClearCountText").GetComponent<Text>();
						nextStartTimeText.text = GameDataManager.GetQuestClearCount(i) + " / " + GameDataManager.GetQuestRequiredCount(i);
						float value = GameDataManager.GetQuestClearCount(i) * 1.0f / GameDataManager.GetQuestRequiredCount(i) * 1.0f;
					}

					// The progress popup plays on every advance, including the one that clears the
					// quest.
					GameUIController._sharedInstance._questProgressUICtrl.PlayQuestProgressUI(i);
				}
			}
		}
	}

	/// <summary>
	/// Pays one Great chest when the reached index meets the current target, then raises the target
	/// by 100. For example, target 100 and index 130 gives a chest and a new target of 200. One
	/// call raises the target only once, even if the index is past several steps.
	/// </summary>
	public void ProcessReachStepStoneQuestClear(int index) {
		if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
			return;

		int currentTargetCount = GameDataManager.GetReachStepStoneQuestTargetIndex();
		if (currentTargetCount <= index)
		{
			PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Great);
			PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Great);

			// The achievement report is made only for the first target of 100.
			if (currentTargetCount == 100) {
				PlayGamesPlatform.Instance.ReportProgress(
					"ACHIEVEMENT_ID_PLACEHOLDER",
					100.0f,
					(bool success) => {
						Debug.Log("Acheivement Unlock Success");
					});
			}

			GameDataManager.SetReachStepStoneQuestTargetIndex(currentTargetCount + 100);
		}
	}

	/// <summary>
	/// Resets the clear count of the first slot holding questType and returns true. It returns
	/// false if no slot holds that type, and later slots with the same type are left unchanged.
	/// </summary>
	public bool ProcessQuestFailed(GameManager.QuestType questType)
	{
		for (int i = 0; i < 3; i++)
		{
			GameManager.QuestType currentQuestType = GameDataManager.GetQuestType(i);
			if (currentQuestType == questType)
			{
				GameDataManager.SetQuestClearCount(i, 0);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Refreshes about every 0.5 seconds of real time. Unity calls Update only while this object is
	/// active, so refreshing stops when the panel is closed.
	/// </summary>
	private void Update()
	{
		if (_refreshTime < 0)
		{
			RefreshRemainTime();
			_refreshTime = 0.5f;
		}
		else
		{
			_refreshTime -= Time.unscaledDeltaTime;
		}
	}
}
