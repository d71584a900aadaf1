/*
 * Drives the main menu of the game scene: it wires every menu button in Start, lets the player
 * pick one of three modes (Normal, TimeTrial, InstantDungeon), and hands control to the play UI,
 * or to a game-over screen when the player dies. The chosen mode lives in
 * GameManager._sharedIntance._gameMode. SetModeUI is the single writer of that mode on the menu
 * side, and it gates TimeTrial behind character level 5 and InstantDungeon behind _dungeonState.
 * Selecting a mode takes one tap and starting it takes a second tap on the same button; TimeTrial
 * and InstantDungeon starts spend one ticket from GameDataManager's time-trial count and then run
 * TicketUseActionCoroutine. Update calls RefreshEventTime about once a second, and that call can
 * force the mode back to Normal when the dungeon closes. Bottom tabs (blacksmith, market,
 * character stats) are switched by SetBottomTabState, which also registers or removes the Android
 * back-button handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

using UnityEngine.Analytics;

public class GameUIController : MonoBehaviour 
{
	/// <summary>
	/// Set by RefreshEventTime from the local weekday: DungeonOpen only on Saturday and Sunday,
	/// DungeonClose otherwise. SetModeUI and the dungeon button both refuse InstantDungeon while it
	/// is closed.
	/// </summary>
	public enum DungeonOpenState
	{
		DungeonClose = 0,
		DungeonOpen,
	}
	
	/// <summary>
	/// Written by RefreshEventTime: Event_12 or Event_22 only while the local time is strictly
	/// inside the 30 minutes after 12:00 or after 22:00, Event_None at every other time.
	/// </summary>
	public enum TimeTrialEventState
	{
		Event_None = 0,
		Event_12,
		Event_22,
	}
	
	
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy. The button lambdas and the popup callbacks reach
	/// the popup, quest and loading controllers through it.
	/// </summary>
	public static GameUIController _sharedInstance;
	
	// UI 컨트롤러들 참조 public field
	public GameManager _gameMgr;
	public PlayerController _playerCtrl;
	public CameraController _cameraCtrl;		
	/// <summary>
	/// Fetched in Awake from _playerCtrl. SetCharacterNewNotiUI dereferences it, so that method
	/// must not run before Awake.
	/// </summary>
	private PlayerParameterController _playerParamCtrl;
	public PopupUIController _popupUICtrl;
	public LoadingUIController _loadingUICtrl;
	public OpenChestUIController _openChestUICtrl;
	public ReviveUIController _reviveUICtrl;
	public TimeTrialRankUIController _timeTrialRankUICtrl;
	public TimeTrialRewardUIController _timeTrialRewardUICtrl;
	public MasterKeyInAppUIController _masterKeyInAppUICtrl;	
	public GameObject _menuUIPanel;

	// 상단 UI 참조 public field 
	public Text _goldText;				
	public Button _masterTicketButton;
	public Text _masterTicketText;
	public Image _ticketUseImage;
	public Image _inputBlockImage;

	// 게임 모드 참조 public field
    public RectTransform _adventureModeUIAnchor;
    public RectTransform _timeTrialModeUIAnchor;
	public GameObject _adventureStartPanel;
	public GameObject _timeTrialStartPanel;
	public GameObject _instantDungeonStartPanel;
	public Button _adventureModeButton;
	public Button _timeTrialModeButton;
	public Button _instantDungeonModeButton;
	public Button _timeTrialRankButton;
	public Button _timeTrialRewardButton;
	public Image _timeTrialRewardNotiImage;
	public Button _achievementButton;
	public Button _rankButton;
	public Button _gameCenterButton;
    /// <summary>
    /// True while the rank and achievement buttons are slid out by SetOnOffGooglePlayButton; the
    /// game-center button flips it on each tap.
    /// </summary>
    public bool _isGooglePlayButtonOn = false;
	
	// 퀘스트 참조 public field
	public Button _questButton;
	public QuestUIController _questUICtrl;
	public QuestProgressUIController _questProgressUICtrl;
	
	// 각 UI 잠금 제어용 public field
	public BlacksmithUIController _blacksmithUICtrl;
	public MarketUIController _marketUIController;
	public CharacterStatUICtrl _characterStatUICtrl;

	/// <summary>
	/// _menuTabButton, _menuTabIconImage and _menuTabButtonText are read in parallel with the same
	/// index i in SetBottomTabState, so the icon and text arrays need at least as many entries as
	/// the button array. Button slot i opens tab state i + 1.
	/// </summary>
	public Button[] _menuTabButton;
	public Image[] _menuTabIconImage;
	public Text[] _menuTabButtonText;
	/// <summary>
	/// Only slots 0 (blacksmith) and 2 (character stats) are driven here, by SetArmoryNewNotiUI and
	/// SetCharacterNewNotiUI.
	/// </summary>
	public Image[] _newNotiImage;
	public Image _tabFocusEffectImage;
	/// <summary>
	/// 0 means no tab is open; 1 to 3 mean blacksmith, market and character stats, matching the
	/// switch in SetBottomTabState.
	/// </summary>
	private int _bottomTabIndex = 0;

	/// <summary>
	/// Pointer positions shared by CharacterRotateButtonDown and CharacterRotateButtonDrag; oldPos
	/// always holds the position from the previous call.
	/// </summary>
	private Vector3 currPos = Vector3.zero;
	private Vector3 oldPos = Vector3.zero;	
	
	// speech bubble
	public Image _speechBubble;
	public Text _speechBubbleText;
	
	// screen effect UI
	public Image _screenEffectImage;
	
	// 시작하면서 지급할 골드
	public int _freeGoldAmount;
	
	// 조작 방지 okButtonEvent 블로킹 참조 public field
	public Camera _uiCamera;

	private bool _isModeCoverOpened = false;
	public DungeonOpenState _dungeonState;		// 던전 오픈 상태 여부
	public TimeTrialEventState _timeTrialEvent;		// 타임트라이얼 이벤트 여부

	/// <summary>
	/// Seconds accumulated by Update; once it exceeds 1 it triggers a refresh and is reset to 0.
	/// </summary>
	private float _refreshTime = 0;

	void Awake()
    {		
		// 각 UI 제어기
        _sharedInstance = GetComponent<GameUIController>();
	
		// 각종 재화 텍스트 초기화
		int gold  = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold);
		this._goldText.text = gold.ToString();

		this._playerParamCtrl = this._playerCtrl.GetComponent<PlayerParameterController>();

		// These lines are unconditional. Start later greys the button and hides the rank and
		// achievement buttons again if the local user is not authenticated.
		this._gameCenterButton.GetComponent<SpriteChangeController>().SetSprite(1);
		this._gameCenterButton.transform.Find("Text").GetComponent<Text>().enabled = false;

		this._achievementButton.gameObject.SetActive(true);
		this._rankButton.gameObject.SetActive(true);
		
		// Opens the quest UI with its second flag false, whereas the in-play back button passes
		// true. It also collapses the social buttons.
		this._questButton.onClick.AddListener(() =>
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			this._questUICtrl.SetOnOffQuestUI(true, false);
            SetOnOffGooglePlayButton(false);
		});
    }
	
    void Start()
    {
		// Both notification badges are computed once here; other code must call these methods
		// again when equipment or stat points change.
		SetArmoryNewNotiUI();
		SetCharacterNewNotiUI();

		// Must run before SetModeUI so that _dungeonState reflects today's weekday when SetModeUI
		// decides whether a stored InstantDungeon mode falls back to Normal.
		RefreshEventTime();

		// 시작 버튼 UI 세팅
		this.SetModeUI(GameManager._sharedIntance._gameMode);
		
		// Each button gets a speed between 0.5 and 0.8, drawn independently, so the three start
		// animations drift out of phase.
		this._adventureModeButton.GetComponent<Animation>()["StartButtonAnimation"].speed = 0.5f + Random.value * 0.3f;
		this._instantDungeonModeButton.GetComponent<Animation>()["StartButtonAnimation"].speed = 0.5f + Random.value * 0.3f;
		this._timeTrialModeButton.GetComponent<Animation>()["StartButtonAnimation"].speed = 0.5f + Random.value * 0.3f;

		// Level 5 is the same threshold that the time-trial click handler and SetModeUI enforce.
		if(PlayerController._sharedInstance._paramCtrl._characterLevel < 5)
		{
			this._timeTrialModeButton.transform.Find("LockedImage").GetComponent<Image>().enabled = true;
		}
		
		// 타임 트라이얼 랭킹 정보 받아오기 요청
		AuthorizeManager.GetSharedInstance().GetTimeTrialRank(this.RequestRankCallback);
		
		// 마스터키 보유횟수 표시
		this._masterTicketText.text = "x " + GameDataManager.GetTimeTrialCount();
		
		
		// 마스터키 보유 횟수 오픈 버튼 이벤트
		this._masterTicketButton.onClick.AddListener(() =>
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			this._masterKeyInAppUICtrl.SetOnOffMasterKeyInAppUI(true);
		});
		
		
		// 어드벤쳐, 타임트라이얼, 인스턴초 모드 변경 버튼 이벤트 등록
		this._adventureModeButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if(GameManager._sharedIntance._gameMode != GameManager.GameMode.Normal)
			{
				this.SetModeUI(GameManager.GameMode.Normal);
				this.SetSpeechBubbleLabel();	// speechBubbleUI 세팅
                SetOnOffGooglePlayButton(false);
			}
			else
			{
				// 시작 버튼 인벤트 등록 적용
				int waypointLevel = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointLevel);
	
				// Waypoint level 0 starts at once from the start tile and switches to the play UI.
				// Any other level hides the menu and goes through GameManager's waypoint start
				// instead.
				if(waypointLevel == 0)
				{
					AudioManager.GetSharedInstance().StopBGM();
					AudioManager.GetSharedInstance().PlayBGM(1, 1f);
					
					this._gameMgr.SetStartTile(false);
					
					if(PlayerController._sharedInstance._isInfiniteTrail == true)
					{
						PlayerController._sharedInstance._attackTrail.TrailEffectOn(true);
					}
					
					this.ChangePlayUI();	// play ui로 갱신
					
					this._gameMgr.SetTarget(true);	// 게임 시작 타겟팅 연출 세팅

					PlayUIController._sharedInstance.SetOnOffMinimap(true);
				}
				else
				{
					this._menuUIPanel.gameObject.SetActive(false);
					this._gameMgr.SetWaypointStart(false);
				}

				// 애널리틱스용 정보 송신 - 시작한 모드
				Dictionary<string, object> Labels = new Dictionary<string, object>();
				Labels.Add ("Selected Mode", "Adventure");
				Analytics.CustomEvent ("Game", Labels);
			}
		});

		// Two-tap flow: the first tap selects TimeTrial (refused below level 5 with a notice
		// popup); a tap while TimeTrial is already selected spends a ticket and launches.
		this._timeTrialModeButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if(GameManager._sharedIntance._gameMode != GameManager.GameMode.TimeTrial)
			{
				if(PlayerController._sharedInstance._paramCtrl._characterLevel < 5)
				{
					_sharedInstance._popupUICtrl.SetOnOkPopupUI(
						LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_TAPJOYDELEY_TITLE"),
						LocalizationManager.GetSharedInstance().GetLocalizedString("NOTICE_TIMEMODE"));
				}
				else
				{
					this.SetModeUI(GameManager.GameMode.TimeTrial);
					this.SetSpeechBubbleLabel();	// speechBubbleUI 세팅
                    SetOnOffGooglePlayButton(false);
				}
			}
			else
			{
				// 보유수량 확인 후 마스터키가 없다면 구매창 오픈
				int count = GameDataManager.GetTimeTrialCount();
				// With no tickets the purchase UI opens and the handler returns before anything is
				// deducted or logged.
				if(count == 0)
				{
					this._masterKeyInAppUICtrl.SetOnOffMasterKeyInAppUI(true);
					return;
				}
				
				// 타임트라이얼 도전 종료 시간
				System.DateTime closeTime = System.DateTime.Today;
				while(closeTime.DayOfWeek != System.DayOfWeek.Wednesday)
				{
					closeTime = closeTime.AddDays(1D);
				}
				
				// 타임트라이얼 종료 시간과 비교해서 다음주 수요일 10시로 변경
				if(System.DateTime.Compare(System.DateTime.Now, closeTime) >= 0)
				{
					closeTime = closeTime.AddDays(7D);	// 다음주로 변경
				}
				closeTime = closeTime.AddHours(10D);


				// The ticket is deducted before the 0.7 s ticket animation in
				// TicketUseActionCoroutine actually starts the run.
				GameDataManager.SetTimeTrialCount(count - 1);		// 도전 횟수 차감
                
				// 애널리틱스용 정보 송신 - 시작한 모드
				Dictionary<string, object> Labels = new Dictionary<string, object>();
				Labels.Add ("Selected Mode", "Time Trial");
				Analytics.CustomEvent ("Game", Labels);

				// 타임트라이얼 도전 시간대별 접속 유저
				Labels = new Dictionary<string, object>();
				// The hour is sent as its 0 to 23 string, so events group by the local hour of
				// entry.
				Labels.Add ("Time Trial Entrance", System.DateTime.Now.Hour.ToString());
				Analytics.CustomEvent ("Time Trial", Labels);

				this.TicketUseAction();
			}
		});
		
		// Same two-tap flow as TimeTrial. Here the gate is _dungeonState, and the same ticket
		// counter is spent.
		this._instantDungeonModeButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");

			if(GameManager._sharedIntance._gameMode != GameManager.GameMode.InstantDungeon)
			{
				if(this._dungeonState == DungeonOpenState.DungeonClose)
				{
					_sharedInstance._popupUICtrl.SetOnOkPopupUI(
						LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_TAPJOYDELEY_TITLE"),
						LocalizationManager.GetSharedInstance().GetLocalizedString("NOTICE_DUNGEON"));
				}
				else
				{
					this.SetModeUI(GameManager.GameMode.InstantDungeon);
					this.SetSpeechBubbleLabel();	// speechBubbleUI 세팅
                    SetOnOffGooglePlayButton(false);
				}
			}
			// 마스터키 조건
			else
			{
				// Checked again on the launch tap because Update re-evaluates _dungeonState every
				// second. A closed dungeon shows the notice and spends nothing.
				if(this._dungeonState == DungeonOpenState.DungeonClose)
				{
					_sharedInstance._popupUICtrl.SetOnOkPopupUI(
						LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_TAPJOYDELEY_TITLE"),
						LocalizationManager.GetSharedInstance().GetLocalizedString("NOTICE_DUNGEON"));
					return;
				}


				// 보유수량 확인 후 마스터키가 없다면 구매창 오픈
				int count = GameDataManager.GetTimeTrialCount();
				if(count == 0)
				{
					this._masterKeyInAppUICtrl.SetOnOffMasterKeyInAppUI(true);
					return;
				}

				// The mode is also written to GameDataManager, as SetModeUI does, so the stored
				// selection matches the mode that launches.
				GameManager._sharedIntance._gameMode = GameManager.GameMode.InstantDungeon;
				GameDataManager.SetSelectedMode(GameManager.GameMode.InstantDungeon);
				GameDataManager.SetTimeTrialCount(count - 1);		// 도전 횟수 차감

				// 애널리틱스용 정보 송신 - 시작한 모드
				Dictionary<string, object> Labels = new Dictionary<string, object>();
				Labels.Add ("Selected Mode", "Dungeon");
				Analytics.CustomEvent ("Game", Labels);
					
				this.TicketUseAction();
			}
		});
		
		
		// 타임 트라이얼 랭킹 버튼 이벤트 등록
		this._timeTrialRankButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");

			// 타임 트라이얼 랭킹 팝업 on
			this._timeTrialRankUICtrl.SetOnOffTimeTrialRankUI(true);
		});
		
		this._timeTrialRewardButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");

			this._timeTrialRewardUICtrl.SetOnOffUI(true);
		});

		// 이전 시즌 타임어택 보상 팝업체크 후 팝업 설정
		if(PlayerPrefs.GetInt("TimeTrialSeasonResult", 0) > 0)
		{
			this._timeTrialRewardNotiImage.gameObject.SetActive(true);
			this._timeTrialRewardUICtrl.SetRewardUI(PlayerPrefs.GetInt("TimeTrialSeasonResult", 0));
		}
		

		// 로그인 여부에 따라 버튼 이벤트 다르게 등록
		if(Social.localUser.authenticated)
		{
			this._gameCenterButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

			this._achievementButton.gameObject.SetActive(true);
			this._rankButton.gameObject.SetActive(true);
		}
		else
		{
			this._gameCenterButton.GetComponent<Image>().color = new Color(0.78f, 0.78f, 0.78f, 0.5f);

			this._achievementButton.gameObject.SetActive(false);
			this._rankButton.gameObject.SetActive(false);
		}



		// 게임센터 메인 버튼 이벤트 등록
		this._gameCenterButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if(Social.localUser.authenticated)
			{
                SetOnOffGooglePlayButton(!_isGooglePlayButtonOn);
			}
			else
			{
                _popupUICtrl.SetOnOkPopupUI(
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"),
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_GOOGLEPLAY"));
			}
		});


		// 랭크 버튼 이벤트 등록
		this._rankButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if(Social.localUser.authenticated)
			{
				Social.ShowLeaderboardUI();
			}
			else
			{
                _popupUICtrl.SetOnOkPopupUI(
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"),
                    LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_GOOGLEPLAY"));
			}
		});

		// 업적 버튼 이벤트 등록
		this._achievementButton.onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if(Social.localUser.authenticated)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				 _popupUICtrl.SetOnOkPopupUI(
                     LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"),
                     LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_GOOGLEPLAY"));
			}
		});
		
		// Starts the quest and free-chest countdowns; the free-chest one is refreshed again from
		// Update.
		_questUICtrl.RefreshRemainTime();
		_marketUIController.RefreshFreeChestTime();
		
		// State 0 puts every tab in its closed look at startup and removes any tab back-button
		// handler.
		this.SetBottomTabState(0);
				
		// Tapping the tab that is already open passes its own index, and SetBottomTabState treats
		// that as a close.
		this._menuTabButton[0].onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			this.SetBottomTabState(1);
            SetOnOffGooglePlayButton(false);
		});
		
		this._menuTabButton[1].onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			this.SetBottomTabState(2);
            SetOnOffGooglePlayButton(false);
		});
		
		this._menuTabButton[2].onClick.AddListener(() => 
		{
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			this.SetBottomTabState(3);
            SetOnOffGooglePlayButton(false);
		});
		
		this.SetSpeechBubbleLabel();
		
		
		// The flag is cleared before the popup is scheduled, so later reloads of this scene (for
		// example from GoToMainOkButtonEvent) do not show it again.
		if(GameDataManager.GetIsTutorialClear() == true && GameDataManager.GetIsFromCIScene() == true)
		{
			GameDataManager.SetIsFromCIScene(false);
			
			StartCoroutine(this.DelayFirstPurchasePopup());
		}
	}

	IEnumerator DelayFirstPurchasePopup()
	{
		// WaitForSeconds counts scaled time, so this delay does not advance while Time.timeScale
		// is 0.
		yield return new WaitForSeconds(0.5f);
		
		DailyFirstPurchaseUIController._sharedInstance.SetOnUI();
	}
	
	private void SetSpeechBubbleLabel()
	{
		// Random.Range with int arguments excludes the maximum, so Range(1, 6) picks tips 1 to 5
		// and Range(1, 13) picks 1 to 12.
		if(GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
		{
			// 팁 1~5 Tip!로 나오도록
			LocalizationManager.GetSharedInstance().SetLabelLocalization("TIME_HELP_" + Random.Range(1, 6), false, ref this._speechBubbleText);
		}
		else
		{
			// Range(0, 17) returns 0 to 16, and values 0 to 4 pass, so outside TimeTrial a
			// time-trial tip appears with probability 5/17 and a result tip with 12/17.
			if(Random.Range(0, 17) < 5)
			{
				LocalizationManager.GetSharedInstance().SetLabelLocalization("TIME_HELP_" + Random.Range(1, 6), false, ref this._speechBubbleText);
			}
			else
			{
				LocalizationManager.GetSharedInstance().SetLabelLocalization("RESULT_TIP_" + Random.Range(1, 13), false, ref this._speechBubbleText);
			}
		}
	}
	
	// 타임 어택 랭킹 동기화 완료 콜백
    private void RequestRankCallback(List<WebProtocol.ToClient.GetTimeattackRank.Rank> rankList, int myRank, long rankSize)
    {
		// Percentile rounded up: myRank 37 of rankSize 1000 gives 3.7, which becomes 4 and is
		// shown as "4%". The ranks 1 to 10 show as "#n" instead.
		float per = ((float)myRank /rankSize) * 100;		// 랭킹 퍼센트
		int ceilPer = Mathf.CeilToInt(per);		// 정수단위 올림 처리
		
		// A myRank of 0 means no rank yet and shows "-".
		if(myRank == 0)
		{
			this._timeTrialRankButton.transform.Find("RankText").GetComponent<Text>().text = "-";
		}
		else
		{
			this._timeTrialRankButton.transform.Find("RankText").GetComponent<Text>().text = myRank <= 10 ? "#" + myRank : ceilPer + "%";
		}

		// 타임어택 랭킹 업데이트
		this._timeTrialRankUICtrl.SetTimeTrialRank(rankList, myRank, rankSize);
        // 이전 시즌 랭킹 정보 세이브
        this._timeTrialRewardUICtrl.SetRank(myRank, rankSize);
    }

	public void CharacterRotateButtonDown()
	{
		// Both positions are reset to the press point, so the first drag frame rotates only by
		// movement made after the press.
		currPos = Input.mousePosition;
		oldPos = Input.mousePosition;
	}
	
	public void CharacterRotateButtonDrag()
	{
		currPos = Input.mousePosition;
		// The yaw in degrees is the horizontal pixel delta × 30 × deltaTime. For a 10 px drag to
		// the right at 60 fps, (-10) × 30 / 60 = -5°. oldPos is then advanced so the next call
		// uses only the new delta.
		PlayerController._sharedInstance.transform.Rotate(0f, (oldPos.x - currPos.x) * 30f * Time.deltaTime, 0f);
		oldPos = currPos;
	}
	
	/// <summary>
	/// Requests are clamped first: TimeTrial below level 5 and InstantDungeon while the dungeon is
	/// closed both become Normal.
	/// </summary>
	public void SetModeUI(GameManager.GameMode gameMode)
	{
		// 타임트라이얼 제한
		if(gameMode == GameManager.GameMode.TimeTrial)
		{
			if(PlayerController._sharedInstance._paramCtrl._characterLevel < 5)
			{
				gameMode = GameManager.GameMode.Normal;
			}
		}
		
		// 던전 제한
		if(gameMode == GameManager.GameMode.InstantDungeon)
		{
			if(this._dungeonState == GameUIController.DungeonOpenState.DungeonClose)
			{
				gameMode = GameManager.GameMode.Normal;
			}
		}
	
		// Uses the mode from before the overwrite on the next line to play the off animation on
		// the panel being left. Calling with the current mode plays its off and then its on
		// animation.
		switch(GameManager._sharedIntance._gameMode)
		{
		case GameManager.GameMode.Normal:
			this._adventureStartPanel.GetComponent<Animation>().Play("StartButtonPanelOffAnimation");
			break;
		case GameManager.GameMode.InstantDungeon:
			this._instantDungeonStartPanel.GetComponent<Animation>().Play("StartButtonPanelOffAnimation");
			break;
		case GameManager.GameMode.TimeTrial:
			this._timeTrialStartPanel.GetComponent<Animation>().Play("StartButtonPanelOffAnimation");
			break;
			
		default:
			break;
		}

		// Writes the shared GameManager mode and the stored selection together; the other methods
		// in this class read the mode back from GameManager.
		GameManager._sharedIntance._gameMode = gameMode;
		GameDataManager.SetSelectedMode(gameMode);

		
		switch(GameManager._sharedIntance._gameMode)
		{
		case GameManager.GameMode.Normal:		// 기본 모드
	
			this._timeTrialModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			this._adventureModeButton.transform.Find("SelectedEffect").gameObject.SetActive(true);
			this._instantDungeonModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			
			this._timeTrialModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			this._adventureModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(true);
			this._instantDungeonModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			
			this._adventureStartPanel.GetComponent<Animation>().Play("StartButtonPanelAnimation");
			
			break;
		case GameManager.GameMode.InstantDungeon:	// 인스턴트 던전
			
			this._timeTrialModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			this._adventureModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			this._instantDungeonModeButton.transform.Find("SelectedEffect").gameObject.SetActive(true);
			
			this._timeTrialModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			this._adventureModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			this._instantDungeonModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(true);
			
			this._instantDungeonStartPanel.GetComponent<Animation>().Play("StartButtonPanelAnimation");
			
			break;
		case GameManager.GameMode.TimeTrial:	// 타임 모드
			
			this._timeTrialModeButton.transform.Find("SelectedEffect").gameObject.SetActive(true);
			this._adventureModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			this._instantDungeonModeButton.transform.Find("SelectedEffect").gameObject.SetActive(false);
			
			this._timeTrialModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(true);
			this._adventureModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			this._instantDungeonModeButton.transform.Find("TapToPlayBackImage").gameObject.SetActive(false);
			
			this._timeTrialStartPanel.GetComponent<Animation>().Play("StartButtonPanelAnimation");
			
			break;
		}
		
		// Starts the anchor slide for the new mode, restarting it if a previous slide is still
		// running.
		this.SetGameModeUI();	// 게임모드 세팅 코루틴 호출
	}
	
	private void TicketUseAction()
	{
		this.StartCoroutine(this.TicketUseActionCoroutine());
	}
	
	
	/// <summary>
	/// Callers reach this coroutine only in TimeTrial or InstantDungeon mode.
	/// </summary>
	private IEnumerator TicketUseActionCoroutine()
	{
		// The input-block image is raised so no other menu tap lands during the 0.7 s before
		// launch.
		this._ticketUseImage.gameObject.SetActive(true);
		this._inputBlockImage.gameObject.SetActive(true);
	
		if(GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
		{
			// The ticket starts under the left button (x -210) for TimeTrial, or under the right
			// one (x 210) for the dungeon, and rises to local y -95 over 1 s. The launch below
			// happens at 0.7 s, before that tween ends.
			this._ticketUseImage.rectTransform.anchoredPosition = new Vector2(-210f, -257f);
			iTween.MoveTo(this._ticketUseImage.gameObject, iTween.Hash("y", -95, "time", 1f, "easetype", iTween.EaseType.easeOutQuad.ToString(), "islocal", true));
		}
		else if(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
		{
			this._ticketUseImage.rectTransform.anchoredPosition = new Vector2(210f, -257f);
			iTween.MoveTo(this._ticketUseImage.gameObject, iTween.Hash("y", -95, "time", 1f, "easetype", iTween.EaseType.easeOutQuad.ToString(), "islocal", true));
		}
		
		yield return new WaitForSeconds(0.7f);
		
		if(GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
		{
			this._menuUIPanel.gameObject.SetActive(false);
			this._gameMgr.SetWaypointStart(false);
		}
		else if(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
		{
			// The dungeon always starts with the lava background theme.
			GameManager._sharedIntance.InstantDungeonStart(BackgroundManager.BackgroundTheme.InstantDungeonLava);
			this._menuUIPanel.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Slides the rank button to local (-100, 60) and the achievement button to (-100, -60) over
    /// 0.2 s. Turning off returns both to the local origin. The flag is stored first so the
    /// game-center toggle reads the new state.
    /// </summary>
    public void SetOnOffGooglePlayButton(bool isOn)
    {
        _isGooglePlayButtonOn = isOn;

        if (isOn)
        {
            iTween.MoveTo(_rankButton.gameObject, 
                        iTween.Hash("position", new Vector3(-100f, 60f, 0f), "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
            iTween.MoveTo(_achievementButton.gameObject,
                        iTween.Hash("position", new Vector3(-100f, -60f, 0f), "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
        }
        else
        {
            iTween.MoveTo(_rankButton.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
            iTween.MoveTo(_achievementButton.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad.ToString()));
        }
    }

	// 퀘스트 진행 미완료건 수 UI 표시
	public void SetQuestNoti(int count)
	{
		// A count of 0 hides the badge; any other count shows it with the number.
		if(count == 0)
		{
			this._questButton.transform.Find("NotiImage").gameObject.SetActive(false);
		}
		else
		{
			this._questButton.transform.Find("NotiImage").gameObject.SetActive(true);

			this._questButton.transform.Find("NotiImage/Text").GetComponent<Text>().text = count.ToString();
		}
		
	}

	// 대장간 new 이미지 활성화/비활성화
	public void SetArmoryNewNotiUI()
	{
		bool isNew = false;
		// Scans four equipment types and uses Constants._equipmentCount[i] for each type's size,
		// so that array needs at least four entries. The break leaves only the inner loop, and
		// once isNew is true it stays true.
		for(int i = 0; i < 4; i++)
		{
			for(int j = 0; j < Constants._equipmentCount[i]; j++)
			{
				if(GameDataManager.GetIsNewEquipment((PlayerCostumeController.EquipmentType)i, j) == true)
				{
					isNew = true;
					break;
				}
			}
		}
		
		this._newNotiImage[0].enabled = isNew;
	}
	
	// 캐릭터 스탯 new 이미지 활성화/비활성화
	public void SetCharacterNewNotiUI()
	{
		// The badge is shown whenever at least one stat point is unspent.
		this._newNotiImage[2].enabled = this._playerParamCtrl._remainStatPoint > 0;
	}
	
	public void SetBottomTabState(int tabIndex)
	{
		// Closing path, taken for 0 or for the tab that is already open. It greys every tab,
		// restores the settings UI, the environment light and the main camera, and sets the index
		// back to 0.
		if(tabIndex == 0 || tabIndex == this._bottomTabIndex)
		{
			for(int i = 0; i < this._menuTabButton.Length; i++)
			{
				this._menuTabIconImage[i].CrossFadeColor(Color.grey, 0.01f, false, false);
				this._menuTabButtonText[i].CrossFadeColor(Color.grey, 0.01f, false, false);
			}
	
			this._tabFocusEffectImage.enabled = false;
			SettingUIController._sharedInstance.SetOnOff(true);
	
		
			this._blacksmithUICtrl.SetOnOffBlackSmithUI(false);
			this._marketUIController.SetOnOffMarketUI(false);
			this._characterStatUICtrl.SetOnOffCharacterStatUI(false);
		
			BackgroundManager._sharedInstance.SetEnvironmentLightOnOff(true);
			BackgroundManager._sharedInstance._marketLight.enabled = false;
	
			CameraController._sharedInstance.GetComponent<Camera>().enabled = true;
			CameraController._sharedInstance.SetOnOffCamera(true);
		
			this._bottomTabIndex = 0;

			// 아머 잠금 해제 애니메이션 중일 때 적용된 코스튬이 해제되서 다시 한번 설정이 완료돼야 함.
			PlayerController._sharedInstance.SetCostume();
		
			// Removes the tab back handler so the Android back button no longer targets a closed
			// tab.
			AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(this.TabUIBackButtonEvent);
		}
		else
		{
			for(int i = 0; i < this._menuTabButton.Length; i++)
			{
				if(i == (tabIndex - 1))
				{
					// Only slot tabIndex - 1 fades to white; the other slots fade to grey over the
					// same 0.15 s.
					this._menuTabIconImage[i].CrossFadeColor(Color.white, 0.15f, false, false);
					this._menuTabButtonText[i].CrossFadeColor(Color.white, 0.15f, false, false);
				}
				else
				{
					this._menuTabIconImage[i].CrossFadeColor(Color.grey, 0.15f, false, false);
					this._menuTabButtonText[i].CrossFadeColor(Color.grey, 0.15f, false, false);
				}
			}
	
			this._tabFocusEffectImage.enabled = true;
			// The focus effect moves only along x, to the world x of the selected button.
			iTween.MoveTo(this._tabFocusEffectImage.gameObject, iTween.Hash("x", this._menuTabButton[tabIndex-1].transform.position.x, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuart.ToString(), "name", "EffectMoveTween"));
	
			SettingUIController._sharedInstance.SetOnOff(false);
			BackgroundManager._sharedInstance.SetEnvironmentLightOnOff(false);
			CameraController._sharedInstance.SetOnOffCamera(false);
		
			switch(tabIndex)
			{
			case 1:
				this._blacksmithUICtrl.SetOnOffBlackSmithUI(true);
				this._marketUIController.SetOnOffMarketUI(false);
				this._characterStatUICtrl.SetOnOffCharacterStatUI(false);
				// The market light is on only for the blacksmith tab, even though the constant
				// suggests the market.
				BackgroundManager._sharedInstance._marketLight.enabled = true;
				break;
			case 2:
				this._blacksmithUICtrl.SetOnOffBlackSmithUI(false);
				this._marketUIController.SetOnOffMarketUI(true);
				this._characterStatUICtrl.SetOnOffCharacterStatUI(false);
				BackgroundManager._sharedInstance._marketLight.enabled = false;
				break;
			case 3:
				this._blacksmithUICtrl.SetOnOffBlackSmithUI(false);
				this._marketUIController.SetOnOffMarketUI(false);
				this._characterStatUICtrl.SetOnOffCharacterStatUI(true);
				BackgroundManager._sharedInstance._marketLight.enabled = false;
				break;
			}
		
			this._bottomTabIndex = tabIndex;
			
			// Removing before adding keeps exactly one registration when the player switches
			// directly between tabs.
			AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(this.TabUIBackButtonEvent);
			AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(this.TabUIBackButtonEvent);
		}
			
	}
	
	private void TabUIBackButtonEvent()
	{
		this.SetBottomTabState(0);
	}
	
	public void ChangePlayUI()
	{
		// All existing back-button handlers are cleared, so during play the back button only
		// reaches GamePlayBackButtonEvent.
		AndroidBackButtonManager._sharedInstance._isEnabled = true;
		AndroidBackButtonManager._sharedInstance.ClearBackButtonEvent();
		AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(this.GamePlayBackButtonEvent);
		
		this._menuUIPanel.gameObject.SetActive(false);
		
		this.SetOnOffPlayUI(true);
		// The combo counter is reset to 0 at the start of each run.
		PlayUIController._sharedInstance.SetComboCountUI(0);
		
		PlayUIController._sharedInstance.SetMinimapInfo();
		
		this._playerCtrl.SetFatalityBounds();
	}
	
	void GamePlayBackButtonEvent()
	{
		AudioManager.GetSharedInstance().PlayAudioSource("Button");
		// TimeTrial freezes the game with timeScale 0 behind a confirm popup: OK reloads the scene
		// and Cancel resumes. Other modes open the quest UI with its second flag true instead.
		if(GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
		{
			Time.timeScale = 0f;
			_sharedInstance._popupUICtrl.SetOnSelectPopupUI(
							LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TITLE"),
							LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_EXIT_TEXT"),
							GoToMainOkButtonEvent,
							TimeTrialPauseCancelEvent);
		}
		else
		{
			_sharedInstance._questUICtrl.SetOnOffQuestUI(true, true);
		}
		
	}
	
	// 확인을 누르면 메인화면으로
	void GoToMainOkButtonEvent()
	{
		_sharedInstance._loadingUICtrl.SetOnOffLoadingUI(true);
		// Time.timeScale is global and survives a scene load, so it is restored before GameScene
		// is reloaded.
		Time.timeScale = 1f;
		Application.LoadLevelAsync("GameScene");
	}
	
	// 취소를 누르면 타임어택 시간 복구
	void TimeTrialPauseCancelEvent()
	{
		Time.timeScale = 1f;
	}
	
	public void ScreenFadeInOut(bool isFadeIn)
	{
		this.StartCoroutine(this.FadeInOutAction(isFadeIn));
	}
	
	/// <summary>
	/// Drives _screenEffectImage alpha linearly over 0.3 s, at 1/0.3 ≈ 3.333 per second; at 0.15 s
	/// the fade-in alpha is 1 - 0.5 = 0.5. The loop is advanced with scaled deltaTime.
	/// </summary>
	IEnumerator FadeInOutAction(bool isFadeIn)
	{
		if(isFadeIn == true)
		{
			// 0.3초 동안 반투명화
			float duration = 0;
			while(duration < 0.3f)
			{
				this._screenEffectImage.color = new Color(0f, 0f, 0f, 1f - (duration * 3.3333333f));
				duration += Time.deltaTime;
				
				yield return null;
			}
			
			// The loop ends on the first frame past 0.3 s with alpha slightly off its target, so
			// the final value is snapped here.
			this._screenEffectImage.color = new Color(0f, 0f, 0f, 0f);
		}
		else
		{
			// 0.3초 동안 검은색으로
			float duration = 0;
			while(duration < 0.3f)
			{
				this._screenEffectImage.color = new Color(0f, 0f, 0f, 0f + (duration * 3.333333f));
				duration += Time.deltaTime;
				
				yield return null;
			}
			this._screenEffectImage.color = new Color(0f, 0f, 0f, 1f);
		}
	}
	
	// 캐릭터 공격 시퀀스
	public void ProcessTouchBegin()
	{
		this._playerCtrl.ProcessTouchDown();
	}
	
	public void ProcessTouchEnd()
	{
		this._playerCtrl.ProcessTouchUp();
	}
	
	// Play UI on/off 함수 
	public void SetOnOffPlayUI(bool isOn)
	{
		PlayUIController._sharedInstance.SetOnOffPlayUI(isOn);		
	}
	
	// 죽었을 경우 게임 오버 처리
	public void ChangeGameOverUI()
	{
		// Normal and InstantDungeon hide the camera, show gold and open the game-over UI.
		// TimeTrial does nothing in this switch.
		switch(GameManager._sharedIntance._gameMode)
		{
		case GameManager.GameMode.Normal:		// 기본 모드

			// 카메라 감춤
			CameraController._sharedInstance.SetOnOffCamera(false);

			// 플레이 바뀌면 골드 표시
			this._goldText.gameObject.SetActive(true);
			
			// 플레이 2 UI 에 있는 레코드 UI 감추기
			PlayUIController._sharedInstance._myRecordUICtrl.SetOffRecordUI();

			PlayUIController._sharedInstance._gameOverUICtrl.SetOnOffGameOverUI(true);
			
			break;
		case GameManager.GameMode.InstantDungeon:	// 인스턴트 던전

			// 카메라 감춤
			CameraController._sharedInstance.SetOnOffCamera(false);

			// 플레이 바뀌면 골드 표시
			this._goldText.gameObject.SetActive(true);
			
			// 플레이 2 UI 에 있는 레코드 UI 감추기
			PlayUIController._sharedInstance._myRecordUICtrl.SetOffRecordUI();

			PlayUIController._sharedInstance._gameOverUICtrl.SetOnOffGameOverUI(true);

			// 애널리틱스 로그
			if(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon && GameManager._sharedIntance._isBossStage == false)
			{
				Dictionary<string, object> Labels = new Dictionary<string, object>();
				Labels.Add ("Entrance Boss Stage", false);
				Analytics.CustomEvent ("Dungeon", Labels);
			}
			
			break;
		case GameManager.GameMode.TimeTrial:	// 타임 모드
			break;
		}
		
		// Counts game overs in every mode: the counter goes 0 → 1 with no ad, then 1 → 2, which
		// shows an interstitial and resets it to 0. So every second game over shows an ad.
		AdMobManager.GetSharedInstance()._interstitialCoolTime++;
		if(AdMobManager.GetSharedInstance()._interstitialCoolTime >= 2)
		{
			Debug.Log("Play Interstitial");
			AdMobManager.GetSharedInstance().SetOnInterstitialAd();
			AdMobManager.GetSharedInstance()._interstitialCoolTime = 0;
		}
	}
	
	void SetGameModeUI()
	{
		// StopCoroutine with a string stops only coroutines started by that same string, so both
		// calls must use the name. Restarting keeps two slides from moving the anchors at once.
		this.StopCoroutine("SetModeUICoroutine");
		this.StartCoroutine("SetModeUICoroutine");
	}
	
	private IEnumerator SetModeUICoroutine()
	{
		switch(GameManager._sharedIntance._gameMode)
		{
		// 시작 버튼을 땡겨서 붙여주는 코루틴
		case GameManager.GameMode.Normal:
		case GameManager.GameMode.InstantDungeon:
			
			// Lerps toward 161 but stops at 160. A lerp aimed exactly at 160 would only approach
			// it and never reach it. At 60 fps (t ≈ 0.33) starting from 0, the loop ends after
			// about 13 frames, and Mathf.Lerp clamps t, so a frame of 0.05 s or longer jumps
			// straight to the target.
			while(this._timeTrialModeUIAnchor.anchoredPosition.x < 160)
			{
				this._timeTrialModeUIAnchor.anchoredPosition = new Vector2(Mathf.Lerp(this._timeTrialModeUIAnchor.anchoredPosition.x, 161, Time.deltaTime * 20f), this._timeTrialModeUIAnchor.anchoredPosition.y);
				yield return null;
			}
			this._timeTrialModeUIAnchor.anchoredPosition = new Vector2(160, this._timeTrialModeUIAnchor.anchoredPosition.y);

			// Slides the adventure anchor back to 0 only after the time-trial anchor has finished,
			// using the same overshoot trick toward -1.
			while(this._adventureModeUIAnchor.anchoredPosition.x > 0)
			{
				this._adventureModeUIAnchor.anchoredPosition = new Vector2(Mathf.Lerp(this._adventureModeUIAnchor.anchoredPosition.x, -1, Time.deltaTime * 20f), this._adventureModeUIAnchor.anchoredPosition.y);
				yield return null;
			}
			this._adventureModeUIAnchor.anchoredPosition = new Vector2(0, this._adventureModeUIAnchor.anchoredPosition.y);
			
			break;
		case GameManager.GameMode.TimeTrial:
			
			// Mirror of the Normal case: the adventure anchor moves out to 160, then the
			// time-trial anchor returns to 0.
			while(this._adventureModeUIAnchor.anchoredPosition.x < 160)
			{
				this._adventureModeUIAnchor.anchoredPosition = new Vector2(Mathf.Lerp(this._adventureModeUIAnchor.anchoredPosition.x, 161, Time.deltaTime * 20f), this._adventureModeUIAnchor.anchoredPosition.y);
				yield return null;
			}
			this._adventureModeUIAnchor.anchoredPosition = new Vector2(160, this._adventureModeUIAnchor.anchoredPosition.y);

			while(this._timeTrialModeUIAnchor.anchoredPosition.x > 0)
			{
				this._timeTrialModeUIAnchor.anchoredPosition = new Vector2(Mathf.Lerp(this._timeTrialModeUIAnchor.anchoredPosition.x, -1, Time.deltaTime * 20f), this._timeTrialModeUIAnchor.anchoredPosition.y);
				yield return null;
			}
			this._timeTrialModeUIAnchor.anchoredPosition = new Vector2(0, this._timeTrialModeUIAnchor.anchoredPosition.y);
			
			break;
		}
	}
	
	private void RefreshEventTime()
	{
		System.DateTime compareDateA = System.DateTime.Today.AddHours(12D);
		System.DateTime compareDateB = System.DateTime.Today.AddHours(22D);
		// DateTime.Compare returns a negative value when the first time is earlier. So A < 0 means
		// now is after 12:00, and AB > 0 means now is before 12:30; the 22:00 pair works the same
		// way.
		int compareResultA = System.DateTime.Compare(compareDateA, System.DateTime.Now);
		int compareResultAB = System.DateTime.Compare(compareDateA.AddMinutes(30D), System.DateTime.Now);
		
		int compareResultB = System.DateTime.Compare(compareDateB, System.DateTime.Now);
		int compareResultBB = System.DateTime.Compare(compareDateB.AddMinutes(30D), System.DateTime.Now);

		// Both bounds are strict: at 12:10 the event is Event_12, but at exactly 12:30:00 AB is 0,
		// so the time falls through to the B checks and becomes Event_None.
		if(compareResultA < 0 && compareResultAB > 0)	// 12시대 이벤트 버튼 시간대
		{
			this._timeTrialModeButton.transform.Find("EventImage").gameObject.SetActive(true);
			this._timeTrialEvent = TimeTrialEventState.Event_12;
		}
		else if(compareResultB < 0 && compareResultBB > 0)	// 22시대 이벤트 버튼 시간대
		{
			this._timeTrialModeButton.transform.Find("EventImage").gameObject.SetActive(true);
			this._timeTrialEvent = TimeTrialEventState.Event_22;
		}
		else if(compareResultA > 0)	// 이벤트 시간대가 아닐 때, 12시 이전
		{
			this._timeTrialModeButton.transform.Find("EventImage").gameObject.SetActive(false);
			this._timeTrialEvent = TimeTrialEventState.Event_None;
		}
		else if(compareResultB > 0)	// 이벤트 시간대가 아닐 때, 22시 이전
		{
			this._timeTrialModeButton.transform.Find("EventImage").gameObject.SetActive(false);
			this._timeTrialEvent = TimeTrialEventState.Event_None;
		}
		else	// 이벤트 시간대가 다 지났을 때
		{
			this._timeTrialModeButton.transform.Find("EventImage").gameObject.SetActive(false);
			this._timeTrialEvent = TimeTrialEventState.Event_None;
		}
		
		// Uses the local weekday, re-evaluated each time this runs from Update.
		if(System.DateTime.Now.DayOfWeek == System.DayOfWeek.Saturday || 
			System.DateTime.Now.DayOfWeek == System.DayOfWeek.Sunday)
		{
			// 토, 일요일 던전 열기
			this._dungeonState = DungeonOpenState.DungeonOpen;

			this._instantDungeonModeButton.transform.Find("LockedImage").GetComponent<Image>().enabled = false;
			this._instantDungeonModeButton.transform.Find("Image_Reward").gameObject.SetActive(true);
		}
		else
		{
			// 토, 일요일 제외 던전 닫기
			this._dungeonState = DungeonOpenState.DungeonClose;

			this._instantDungeonModeButton.transform.Find("LockedImage").GetComponent<Image>().enabled = true;
			this._instantDungeonModeButton.transform.Find("Image_Reward").gameObject.SetActive(false);
		
			// If the weekend ends while InstantDungeon is selected, the next refresh switches the
			// menu back to Normal.
			if(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
			{
				this.SetModeUI(GameManager.GameMode.Normal);
			}
		}
	}
	
	void Update()
	{
		// The threshold is strictly greater than 1 s of scaled time, so the refresh runs slightly
		// less often than once per second and stops while Time.timeScale is 0.
		if(_refreshTime > 1f)
		{
			this._marketUIController.RefreshFreeChestTime();
			this.RefreshEventTime();
			_refreshTime = 0;
		}
		else
		{
			this._refreshTime += Time.deltaTime;
		}
	}
	
	// 파괴 처리
	void OnDestroy()
	{
		// After destruction, code that reads _sharedInstance gets null until the next Awake
		// assigns it again.
		_sharedInstance = null;
	}
}
