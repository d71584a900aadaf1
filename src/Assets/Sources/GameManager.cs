/*
 * Runs one play session. Awake sets up the static instance, frame rate, selected mode, ad managers
 * and Facebook. Start registers sounds, loads the first background, then picks the tutorial, a
 * fresh run or a restart at the saved waypoint. Play tiles are kept in _tileTransformList.
 * GenerateTargetTile keeps that list filled until the last tile is 70 units ahead of the player,
 * spaces tiles with GetNextDistance and numbers them with _currTargetIndex and _createdIndex.
 * SetTarget then aims the player at the first qualifying tile whose _index is past the player's
 * _currTileIndex, so tiles must be generated before SetTarget runs. Until the tutorial is cleared,
 * GenerateTargetTile drives the ProgressTutorialCoroutine phase machine instead, and
 * AddTimeTrialGem scores gems by the player's z position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;

/// <summary>
/// Scene-level controller reached through the static _sharedIntance. The start coroutines, tile
/// generation and SetTarget all share its fields. _currTargetIndex is the index stamped on the next
/// generated tile, _createdIndex counts generated targets for GetNextDistance, and _eventTileIndex
/// is the target index at which the next monster-plus-event pair spawns.
/// </summary>
public class GameManager : MonoBehaviour
{
    //*ShareObjects_____________________________________________________________________________________________________________________________
    //GameManager
    public static GameManager _sharedIntance;
    //*ManagerObjects_____________________________________________________________________________________________________________________________
    public BackgroundManager _backgroundManager;
    public GameUIController _gameUICtrl;
    public CameraController _cameraCtrl;
    //*PlayDatas_____________________________________________________________________________________________________________________________
    //지나온 타겟 위치 리스트
    private List<Transform> _tileTransformList = new List<Transform>();
    //타일 타입 인덱스 리스트
    public List<TargetTileController.TileType> _tileTypeList = new List<TargetTileController.TileType>();
    /// <summary>
    /// Waypoint tile the player starts on. Start fills it from InitThemeBackground,
    /// SetStartTile(true) destroys and recreates it, and the start coroutines play particle systems
    /// found under it by child name.
    /// </summary>
    public GameObject _startWaypointTile;
    /// <summary>
    /// First target index after the saved waypoint. SetStartTile(true) sets it to WaypointPos + 1
    /// and copies it into _currTargetIndex.
    /// </summary>
    public int _startTargetIndex = 1;
    //게임 내에서 진행된 턴
    public int _currTargetIndex = 1;
    //생성된 몬스터 넘버
    public int _createdIndex = 1;
    //클리어한 턴 수
    public int _clearCount;
    //콤보 카운트
    public int _comboCount;
    //골드 카운트
    public int _goldCount;
    //이벤트 타일 지정 인덱스
    public int _eventTileIndex;
    //보스 타일
    public TargetTileController _bossPortalTile;
    //웨이포인트 경유여부
    public bool _isGetWaypoint;
    //타일 타입 인덱스
    private int _tileTypeIndex;
    //이벤트 타일 타입 리스트
    private List<TargetTileController.TileType> _eventTileTypeIndexList = new List<TargetTileController.TileType>();
    public List<TargetTileController.ShrineType> _shrineTileTypeIndexList = new List<TargetTileController.ShrineType>();
    //캐릭터 위치
    private Transform _playerTransform;
    public bool _isBossStage;
    /// <summary>
    /// Per-gem counts for this run, indexed 0 to 4. AddTimeTrialGem picks extra slots with
    /// Random.Range(0, 5), so the array must keep five entries.
    /// </summary>
    public int[] _timeTrialGemCount;
    //현재 게임의 모드
    public GameMode _gameMode;
    //타임트라이얼 시간
    public float _timeTrialRemainTime = 20f;
    //튜토리얼 페이즈
    public TutorialPhase _tutorialPhase;
    //긴 거리 인덱스
    private int _longDistantIndex;
    //튜토리얼 중 확인해야하는 캐릭터 정보
    private Vector3 _tutorialPrevPos;
    /// <summary>
    /// Together with _tutorialPrevPos, this is the player pose saved at the start of each tutorial
    /// phase; RetryTutorialCoroutine restores the player to it.
    /// </summary>
    private Quaternion _tutorialPrevRot;

    /// <summary>
    /// Awake runs before any Start in the scene, so other objects can already read _sharedIntance,
    /// the selected _gameMode and the zeroed gem slots from their own Start methods.
    /// </summary>
    void Awake()
    {
        //리소스 메모리 정리
        Resources.UnloadUnusedAssets();
        // Resources.UnloadUnusedAssets and GC.Collect run once per scene load, before this session
        // creates tiles and effects, releasing memory left unreferenced by the previous scene.
        System.GC.Collect();
        //Instance
        _sharedIntance = GetComponent<GameManager>();
        Application.targetFrameRate = 60;
        //Load Local equip info
        EquipmentInfoManager.GetSharedInstance();
        _goldCount = 0;

        //게임 모드를 불러옴
        _gameMode = GameDataManager.GetSelectedMode();
        // Five slots, one per gem index, all starting at zero for this run.
        _timeTrialGemCount = new int[5];
        _timeTrialGemCount[0] = 0;
        _timeTrialGemCount[1] = 0;
        _timeTrialGemCount[2] = 0;
        _timeTrialGemCount[3] = 0;
        _timeTrialGemCount[4] = 0;

        //광고 관리자 미리 실행
        AdMobManager.GetSharedInstance();
        // Calling the accessors creates the ad singletons now, before any ad is requested during
        // play.
        RewardedAdManager.GetSharedInstace();

        //Facebook 초기화 SDK
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            //Handle FB.Init  
            FB.Init(() => {
                // FB.Init completes asynchronously, so ActivateApp is called from its completion
                // callback; when the SDK is already initialized, it is called directly above.
                FB.ActivateApp();
            });
        }
    }

    /// <summary>
    /// Start runs after every Awake, in this order: per-run quest reset, audio registration,
    /// back-button hook, player stats, Forest theme and music, then at most one start path.
    /// </summary>
    void Start()
    {
        // Requires PlayerController._sharedInstance to be set already. The cached transform is
        // passed to every 3D clip below and is the reference point for tile distances in
        // GenerateTargetTile and AddTimeTrialGem.
        _playerTransform = PlayerController._sharedInstance.transform;

        //Quest Reset
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(QuestType.ContinuesKill);
        // With the call above, five run-scoped quest types (the two streak types and the three "in
        // this game" counts) are reported as failed each time the scene starts, before any play
        // happens.
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(QuestType.ContinuesFatality);
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(QuestType.FatalityAttackInThisGame);
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(QuestType.KillTheMonsterInThisGame);
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(QuestType.KillTheParticularMonsterInThisGame);


        //Set BGM voice
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/MainBgm", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/InGameBgm", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/BossBgm", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/DieBgm", false);

        //Add 2DSound
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Button", "Button", 1f);
        // Clips are looked up later by their key string, not by resource path. The start
        // coroutines call PlayAudioSource("Teleport"), so renaming a key here breaks those
        // callers.
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Teleport", "Teleport", 1f);
        //Add 3DSound
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/JUMP", "Jump", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/Landing", "Landing", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/AttackNormal", "AttackNormal", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/FatalitySwing", "FatalitySwing", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/FatalityEffect", "FatalityEffect", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/MonsterHit1", "Monster Hit1", _playerTransform, 1f, 100f);
        // Monster Hit1 and Monster Hit2 are separate keys loaded from the same MonsterHit1
        // resource path.
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/MonsterHit1", "Monster Hit2", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/FrogAttack", "FrogAttack", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/FrogDeath", "FrogDeath", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/SkeletonAttack", "Skeleton Attack", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/SkeletonDeath", "Skeleton Death", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/GoblinAttack", "GoblinAttack", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/GoblinDeath", "GoblinDeath", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/MonsterPortalClose", "MonsterPortalClose", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/MonsterPortalOpen", "MonsterPortalOpen", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/CoinGet", "CoinGet", _playerTransform, 1f, 100f);

        //Add Sound
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/LevelUp", "LevelUp", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/GetItem", "GetItem", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/MinotaurAppear", "Minotaur Entrance", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/MinotaurAttack", "Minotaur Attack", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/MinotaurEscape", "Minotaur Escape", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/MinotaurKill", "Minotaur Kill", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/ChestFall", "Chest Fall", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/ChestGet", "Chest Get", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/ChestOpen", "Chest Open", 1f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/Death", "Death", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/DestoryPlatform", "Destroy Platform", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Quest", "Quest Progress", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/QuestClear", "Quest Clear", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Result", "Result", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/RisePlatform", "Rise Platform", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/ShrineGet", "Shrine Get", 1f);
        AudioManager.GetSharedInstance().Add3DAudioClip("Sounds/SFX/DeathFall", "DeathFall", _playerTransform, 1f, 100f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Equip", "Equip", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/GemExpUp", "GemExpUp", 1f, true);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/GemLvUp", "GemLvUp", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/GemGet", "GemGet", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Warring", "Warnning", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/Spin", "Spin", 1f, true);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/SpinStop", "SpinStop", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/SpinGet", "SpinGet", 1f);
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/TicketGet", "TicketGet", 1f);

        // MainBackButtonEvent becomes the scene's back-button action. SetWaypointStart and
        // InstantDungeonStart turn the manager's _isEnabled off while their sequences run.
        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(MainBackButtonEvent);

        // The scene always opens on the Forest theme. The camera and background use it, and the
        // waypoint object returned by InitThemeBackground becomes _startWaypointTile, which
        // SetStartTile and the start coroutines rely on.
        BackgroundManager.BackgroundTheme theme = BackgroundManager.BackgroundTheme.Forest;
        //배경 초기화 및 웨이포인트 오브젝트 가져옴

        PlayerController._sharedInstance.SetPlayerStat();

        //게임 배경을 최초로 활성화
        _cameraCtrl.SetTheme(theme);
        _startWaypointTile = _backgroundManager.InitThemeBackground(theme);

        //배경음 재생
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM(0, 1f);

        //또한 마지막 웨이포인트 격파 정보가 있을 경우 튜토리얼 클리어지정
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointLevel) > 0)
        {
            // Any saved WaypointLevel above zero forces the tutorial flag to cleared, so a player
            // with waypoint progress never takes the tutorial branch below, whatever the flag held
            // before.
            GameDataManager.SetIsTutorialClear(true);
        }

        //저장 시 튜토리얼을 진행중이었을 경우
        if (GameDataManager.GetIsTutorialClear() == false)
        {
            //// 튜토리얼 시작
            GameUIController._sharedInstance.ChangePlayUI();
            PlayUIController._sharedInstance.SetProgressUI();
            // Tutorial path. SetStartTile(false) keeps the current indices and calls
            // GenerateTargetTile, which only starts ProgressTutorialCoroutine. Its None case has
            // no yield, so the FixedJumpPhase tile already exists when SetTarget(true) runs.
            SetStartTile(false);
            SetTarget(true);
        }
        else
        {
            // IsRestart is a one-shot flag, cleared as soon as it is seen. When it is 0 and the
            // tutorial is cleared, Start calls no start routine at all.
            if (PlayerPrefs.GetInt("IsRestart", 0) == 1)
            {
                //기존 predsave는 False로 변경
                PlayerPrefs.SetInt("IsRestart", 0);
                int waypointLevel = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointLevel);

                // With WaypointLevel 0 the run starts from the scene's start tile with indices
                // unchanged. Otherwise SetWaypointStart(true) resumes at the saved waypoint and
                // skips the teleport-out animation.
                if (waypointLevel == 0) // 첫 플레이중에 저장된 거면 메인 처리를하고
                {
                    AudioManager.GetSharedInstance().StopBGM();
                    AudioManager.GetSharedInstance().PlayBGM(1, 1f);

                    SetStartTile(false);
                    _gameUICtrl.ChangePlayUI();
                    SetTarget(true);
                    PlayUIController._sharedInstance.SetOnOffMinimap(true);
                }
                else // 시작할때 웨이포인트에 있는 경우면여기로오게됨
                {
                    //메뉴창을 먼저 비활성화합니다.
                    _gameUICtrl._menuUIPanel.gameObject.SetActive(false);
                    // The menu panel is hidden first because the restart sequence places the
                    // player without the teleport-out animation.
                    SetWaypointStart(true);
                }
            }
        }

        // IsRestore only triggers a localized OK popup with a null callback; nothing else in this
        // method depends on it.
        if (PlayerPrefs.GetInt("IsRestore",0) == 1)
        {
            Debug.Log("Restore Popup Open");
            _gameUICtrl._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_RESTORE_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_RESTORE"), null);
        }

        _timeTrialGemCount = new int[5] { 0, 0, 0, 0, 0 };
    }

    /// <summary>
    /// Shows a localized two-button popup. QuitButtonEvent is the confirm callback and the other
    /// callback is null.
    /// </summary>
    private void MainBackButtonEvent()
    {
        int lanIndex = LocalizationManager.GetSharedInstance()._localIndex;
        _gameUICtrl._popupUICtrl.SetOnSelectPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_ANDROID_QUIT_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_ANDROID_QUIT_TEXT"), QuitButtonEvent, null);
    }

    private void QuitButtonEvent()
    {
        // Application.Quit closes the app on device builds and has no effect in the Editor.
        Application.Quit();
    }

    //*웨이포인트 시작_____________________________________________________________________________________________________________________________
    public void SetWaypointStart(bool isRestart)
    {
        // The back button is disabled before the coroutine starts, so the quit popup cannot open
        // during the scripted start sequence.
        AndroidBackButtonManager._sharedInstance._isEnabled = false;
        StartCoroutine(WaypointStartAction(isRestart));
    }

    /// <summary>
    /// A fresh start waits 0.5 + 0.5 + 1.5 + 0.3 s through the teleport-out phase, then 0.5 + 0.5 +
    /// 0.2 + 1.5 + 1 s after the start tile is rebuilt: about 6.5 s in all, or 3.7 s on restart.
    /// SetStartTile(true) must run after any theme change and before the particles are played,
    /// because it replaces _startWaypointTile.
    /// </summary>
    private IEnumerator WaypointStartAction(bool isRestart)
    {
        if (isRestart == false)
        {
            yield return new WaitForSeconds(0.5f);
            _startWaypointTile.transform.Find("TeleportEffectParticle").GetComponent<ParticleSystem>().Play();
            AudioManager.GetSharedInstance().PlayAudioSource("Teleport");
            yield return new WaitForSeconds(0.5f);
            PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Disappear);
            //카메라 이동
            yield return new WaitForSeconds(1.5f);
            GameUIController._sharedInstance.ScreenFadeInOut(false);
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            // On restart the teleport-out phase is skipped and the player is placed directly at
            // (0, 30, 0).
            PlayerController._sharedInstance.transform.position = new Vector3(0, 30f, 0);
        }

        _cameraCtrl.SetWaypointStartActionAngle();

        GameUIController._sharedInstance.ScreenFadeInOut(true);

        //배경음 변경
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM((int)BGM.Field, 1f);

        // TimeTrial을 위한 배경변경
        if (_gameMode == GameMode.TimeTrial)
        {
            Debug.Log("Set Background Theme : " + _gameMode);
            // TimeTrial switches the background here, before SetStartTile creates the new start
            // tile and the first generated tiles, which read _backgroundManager._backgroundTheme.
            _backgroundManager.InitThemeBackground(BackgroundManager.BackgroundTheme.TimeTrial);
        }

        // Rebuilds the start tile at the saved waypoint and generates the first tiles. The
        // particle calls below use the new _startWaypointTile, not the one destroyed inside this
        // call.
        SetStartTile(true);
        //웨이포인트 이펙트 출력
        _startWaypointTile.transform.Find("WaypointEffectParticle").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.5f);
        //이펙트 출력
        _startWaypointTile.transform.Find("TeleportEffectParticle").GetComponent<ParticleSystem>().Play();
        AudioManager.GetSharedInstance().PlayAudioSource("Teleport");
        yield return new WaitForSeconds(0.5f);
        //캐릭터 이벤트 호출
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Appear);
        yield return new WaitForSeconds(0.2f);
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Rotation);
        yield return new WaitForSeconds(1.5f);
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Return);
        yield return new WaitForSeconds(1f);
        //UI를 재생폼으로 변환
        _gameUICtrl.ChangePlayUI();
        // Only Normal and InstantDungeon turn the minimap on here; TimeTrial runs leave it as it
        // was.
        if (_gameMode == GameMode.Normal || _gameMode == GameMode.InstantDungeon)
        {
            PlayUIController._sharedInstance.SetOnOffMinimap(true);
        }
        //타일 재정렬 호출
        SetTarget(false);
        //진행바 호출
        PlayUIController._sharedInstance.SetProgressUI();
    }

    //인스턴스 던젼에서 시작
    public void InstantDungeonStart(BackgroundManager.BackgroundTheme theme)
    {
        // The mode is switched before the coroutine starts, so the SetStartTile and
        // GenerateTargetTile calls inside it follow dungeon rules. That means no boss waypoint, a
        // Chest and KeyTile event bag, and the fixed closing portal.
        AndroidBackButtonManager._sharedInstance._isEnabled = false;
        _gameMode = GameMode.InstantDungeon;
        StartCoroutine(InstantDungeonStartActionCoroutine(theme));
    }

    /// <summary>
    /// Follows the fresh-start branch of WaypointStartAction, with three differences. It loads the
    /// given theme through BackgroundManager._sharedInstance, runs InitBossStage(theme) after the
    /// start tile is rebuilt, and always turns the minimap on.
    /// </summary>
    private IEnumerator InstantDungeonStartActionCoroutine(BackgroundManager.BackgroundTheme theme)
    {        
        yield return new WaitForSeconds(0.5f);
        _startWaypointTile.transform.Find("TeleportEffectParticle").GetComponent<ParticleSystem>().Play();
        AudioManager.GetSharedInstance().PlayAudioSource("Teleport");
        yield return new WaitForSeconds(0.5f);
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Disappear);
        //카메라 이동
        yield return new WaitForSeconds(1.5f);

        GameUIController._sharedInstance.ScreenFadeInOut(false);
        yield return new WaitForSeconds(0.3f);

        _cameraCtrl.SetWaypointStartActionAngle();

        GameUIController._sharedInstance.ScreenFadeInOut(true);
        //배경음 변경
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM((int)BGM.Field, 1f);
        BackgroundManager._sharedInstance.InitThemeBackground(theme);

        SetStartTile(true);
        //웨이포인트 이펙트 출력
        _startWaypointTile.transform.Find("WaypointEffectParticle").GetComponent<ParticleSystem>().Play();
        // InitBossStage receives the same theme that was just loaded into the background.
        BossStageController._sharedInstance.InitBossStage(theme);
        yield return new WaitForSeconds(0.5f);
        //이펙트 출력
        _startWaypointTile.transform.Find("TeleportEffectParticle").GetComponent<ParticleSystem>().Play();
        AudioManager.GetSharedInstance().PlayAudioSource("Teleport");
        yield return new WaitForSeconds(0.5f);
        //캐릭터 이벤트 호출
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Appear);
        yield return new WaitForSeconds(0.2f);
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Rotation);
        yield return new WaitForSeconds(1.5f);
        PlayerController._sharedInstance.PlayWaypointStartAction((int)WaypointStartPhase.Return);
        yield return new WaitForSeconds(1f);
        //UI를 재생폼으로 변환
        _gameUICtrl.ChangePlayUI();
        //타일 재정렬 호출
        SetTarget(false);
        //진행바 호출
        PlayUIController._sharedInstance.SetProgressUI();
        PlayUIController._sharedInstance.SetOnOffMinimap(true);
    }

    //다음 타일 순서에 따른 몬스터의 거리
    private float GetNextDistance(int createdIndex, int targetTileIndex)
    {
        // Returns the forward gap to the next tile, uniformly between minDes and maxDes. Past
        // target index 150 the bands tighten. From createdIndex 30 (20 after index 150), each
        // block of ten gets one long gap: at every tenth count, _longDistantIndex is set to that
        // count plus Random.Range(0, 10), which is 0 to 9, and the target with that createdIndex
        // gets exactly 18.
        float minDes = 0f;
        float maxDes = 0f;

        if (targetTileIndex <= 150)
        {
            if (createdIndex <= 10)
            {
                minDes = 13f;
                maxDes = 14f;
            }
            else if (createdIndex <= 20)
            {
                minDes = 13f;
                maxDes = 15f;
            }
            else if (createdIndex <= 30)
            {
                if (createdIndex == 30)
                {
                    // Example: createdIndex 30 with an offset of 4 gives _longDistantIndex 34.
                    // Target 34 is then spaced 18, while 31 to 33 and 35 to 39 take the 11-to-15
                    // band of the next branch. An offset of 0 gives the long gap to target 30
                    // itself.
                    _longDistantIndex = 30 + UnityEngine.Random.Range(0, 10);
                }

                if (createdIndex == _longDistantIndex)
                {
                    minDes = 18f;
                    maxDes = 18f;
                }
                else
                {
                    minDes = 12f;
                    maxDes = 15f;
                }
            }
            else
            {
                // Counts 40, 50 and so on re-roll the long-gap target within their next ten.
                // _longDistantIndex is a field so the choice survives between calls.
                if (createdIndex % 10 == 0)
                {
                    _longDistantIndex = createdIndex + UnityEngine.Random.Range(0, 10);
                }

                if (createdIndex == _longDistantIndex)
                {
                    minDes = 18f;
                    maxDes = 18f;
                }
                else
                {
                    minDes = 11f;
                    maxDes = 15f;
                }
            }
        }
        else 
        {
            // Past target index 150 the first ten created targets use 11 to 13, and the long-gap
            // cycle starts at 20 instead of 30.
            if (createdIndex <= 10)
            {
                minDes = 11f;
                maxDes = 13f;
            }
            else if (createdIndex <= 20)
            {
                if (createdIndex == 20)
                {
                    _longDistantIndex = 20 + UnityEngine.Random.Range(0, 10);
                }

                if (createdIndex == _longDistantIndex)
                {
                    minDes = 18f;
                    maxDes = 18f;
                }
                else
                {
                    minDes = 11f;
                    maxDes = 14f;
                }
            }
            else if (createdIndex <= 30)
            {
                if (createdIndex == 30)
                {
                    _longDistantIndex = 30 + UnityEngine.Random.Range(0, 10);
                }

                if (createdIndex == _longDistantIndex)
                {
                    minDes = 18f;
                    maxDes = 18f;
                }
                else
                {
                    minDes = 10f;
                    maxDes = 15f;
                }
            }
            else
            {
                if (createdIndex % 10 == 0)
                {
                    _longDistantIndex = createdIndex + UnityEngine.Random.Range(0, 10);
                }

                if (createdIndex == _longDistantIndex)
                {
                    minDes = 18f;
                    maxDes = 18f;
                }
                else
                {
                    minDes = 10f;
                    maxDes = 15f;
                }
            }
        }
        // Random.value is in [0, 1]. For example, bounds 13 and 15 with Random.value 0.25 give
        // 13.5, and the long-gap cases with both bounds at 18 always return 18.
        return Mathf.Lerp(minDes,maxDes,UnityEngine.Random.value);
    }

    /// <summary>
    /// With isWaypointStart false, indices and the start tile stay as they are and only the event
    /// index and generation run. With true, play resumes from the saved WaypointPos on a freshly
    /// created start tile.
    /// </summary>
    public void SetStartTile(bool isWaypointStart)
    {
        if (isWaypointStart)
        {
            //시작 타일 갱신
            PlayerController._sharedInstance._currTileIndex = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointPos);
            // Example: saved WaypointPos 40 sets the player's _currTileIndex to 40 and both target
            // indices to 41. SetTarget looks for an _index above 40, so it can pick the first
            // generated tile, numbered 41.
            _startTargetIndex = PlayerController._sharedInstance._currTileIndex + 1;
            _currTargetIndex = _startTargetIndex;
            //시작 타일 삭제 및 초기화
            Destroy(_startWaypointTile);
            _startWaypointTile = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.Waypoint, new Vector3(0, -12.5f, 0), _createdIndex, _currTargetIndex);
            _startWaypointTile.transform.Find("Waypoint").GetComponent<Collider>().enabled = false;
            _backgroundManager.SetThemeWaypointStart();
        }

        if (_gameMode == GameMode.TimeTrial)
        {
            // TimeTrial sets the event index to 999999, so GenerateTargetTile's event branch is
            // not taken until _currTargetIndex reaches that value.
            _eventTileIndex = 999999;
        }
        else
        {
            // Each Random.Range(3, 10) roll is 3 to 9, so the sum is 6 to 18 and integer halving
            // gives 3 to 9, with middle values more likely. Rolls 4 and 7 give 11 / 2 = 5, putting
            // the first event pair five targets ahead.
            _eventTileIndex = _currTargetIndex + (Random.Range(3, 10) + Random.Range(3, 10)) / 2;
        }

        GenerateTargetTile();
    }

    /// <summary>
    /// Each loop pass creates one target (or a monster plus event pair), appends it to
    /// _tileTransformList, measures des from the player's z to the new tile, and advances both
    /// counters. The loop stops once des reaches 70. While the tutorial is not cleared, the method
    /// only advances the tutorial.
    /// </summary>
    public void GenerateTargetTile()
    {
        if (GameDataManager.GetIsTutorialClear() == false)
        {
            ProgressTutorial();
            return;
        }
        //컨테이너 리스트로부터 순서대로 타일을 생성하여 2마리 정도를 미리 생성
        int tileTransformCount = _tileTransformList.Count;
        //컨테이너가 0일 경우는 마지막으로 생성된 타일 값을 가져오는것을 방지
        float des = tileTransformCount == 0 ? 0 : _tileTransformList[tileTransformCount - 1].position.z - _playerTransform.position.z;
        
        // Example: last tile at z 120 with the player at 60 gives des 60, so one more tile is
        // made. A gap of 13 added to the last tile's local z of 120 places it at 133, des becomes
        // 73 and the loop ends. An empty list starts des at 0 and adds no base z.
        while (des < 70f)
        {
            // Instant dungeons have a fixed end. When the last tile's z falls inside a window (245
            // to 265 on the lava theme, 25 to 45 otherwise), an inactive Portal tile is placed at
            // z 280 or 60 and the method returns. Once the last tile is past 275 or 55, nothing
            // more is generated. Neither return advances the counters.
            if(_tileTransformList.Count > 0 && _gameMode == GameMode.InstantDungeon)
            {
                float height = _tileTransformList[_tileTransformList.Count - 1].transform.position.z;
                if(BackgroundManager._sharedInstance._backgroundTheme == BackgroundManager.BackgroundTheme.InstantDungeonLava)
                {
                    if (height < 265f && height > 245f)
                    {
                        // A last tile below 252 first gets one extra monster halfway to 270. For
                        // example, height 248 puts it at Lerp(248, 270, 0.5) = 259, before the
                        // portal at 280.
                        if (height < 252f)
                        {
                            GameObject lavaMonster = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.MonsterTile, new Vector3(0, -12f, Mathf.Lerp(height, 270f, 0.5f)), _createdIndex, _currTargetIndex);
                            _tileTransformList.Add(lavaMonster.transform);
                        }

                        GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.Portal, new Vector3(0, -12f, 280f), _createdIndex, _currTargetIndex);
                        des = 280f - _playerTransform.position.z;
                        currTarget.SetActive(false);
                        _tileTransformList.Add(currTarget.transform);                    
                        return;
                    }
                    else if (_tileTransformList[_tileTransformList.Count - 1].transform.position.z > 275f)
                        return;
                }
                else
                {
                    if (height < 45f && height > 25f)
                    {
                        // Same rule for the other dungeon themes: height 30 adds a monster at
                        // Lerp(30, 50, 0.5) = 40, then the portal goes at 60.
                        if (height < 32f)
                        {
                            GameObject lavaMonster = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.MonsterTile, new Vector3(0, -12f, Mathf.Lerp(height, 50f, 0.5f)), _createdIndex, _currTargetIndex);
                            _tileTransformList.Add(lavaMonster.transform);
                        }

                        GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.Portal, new Vector3(0, -12f, 60f), _createdIndex, _currTargetIndex);
                        des = 60f - _playerTransform.position.z;
                        currTarget.SetActive(false);
                        _tileTransformList.Add(currTarget.transform);
                        return;
                    }
                    else if (_tileTransformList[_tileTransformList.Count - 1].transform.position.z > 55f)
                        return;
                }   
            }
            //일정 거리를 진행되면 보스 포탈 생성
            int bossWaypointDistance = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointPos) + (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointDistance);
            // Normal mode places a Waypoint tile when _currTargetIndex equals saved WaypointPos +
            // WaypointDistance, so 40 + 50 makes target 90 the waypoint. The match is exact and
            // checked before the event branch, so that target is never an event pair.
            if (_gameMode == GameMode.Normal && bossWaypointDistance == _currTargetIndex)
            {
                float nextDistance = GetNextDistance(_createdIndex, _currTargetIndex);

                if (_tileTransformList.Count > 0)
                {
                    nextDistance += _tileTransformList[_tileTransformList.Count - 1].transform.localPosition.z;
                }

                // Random.value * 9 - 4.5 spreads the waypoint sideways between x -4.5 and 4.5.
                GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.Waypoint, new Vector3(Random.value * 9 - 4.5f, -12.5f, nextDistance), _createdIndex, _currTargetIndex);
                des = nextDistance - _playerTransform.position.z;

                _tileTransformList.Add(currTarget.transform);
            }
            else if (_eventTileIndex <= _currTargetIndex)
            {
                // The next event is rescheduled 3 to 9 targets ahead, by the same averaged-roll
                // rule as SetStartTile.
                _eventTileIndex = _currTargetIndex + (Random.Range(3, 10) + Random.Range(3, 10)) / 2;

                //이벤트 몬스터 인덱스일 경우
                TargetTileController.TileType eventTileType = TargetTileController.TileType.Shrine;

                //주기적으로 타일 타입을 변경시켜 셔플되지 않도록 한다.
                if (_tileTypeIndex % 2 == 1)
                {
                    eventTileType = TargetTileController.TileType.Shrine;
                }
                else
                {
                    //게임모드 별로 이벤트 타일 지정
                    if (_gameMode == GameMode.InstantDungeon)
                    {
                        // The bag is refilled only when empty, and each draw removes the drawn
                        // entry. Every entry of a fill is therefore used before the bag repeats,
                        // and the Chest, Chest fill yields two Chests.
                        if (_eventTileTypeIndexList.Count == 0)
                        {
                            _eventTileTypeIndexList.Add(TargetTileController.TileType.Chest);
                            _eventTileTypeIndexList.Add(TargetTileController.TileType.KeyTile);
                        }
                    }
                    else
                    {
                        if (_eventTileTypeIndexList.Count == 0)
                        {
                            // Contents depend on state at refill time. Below target 50, character
                            // level under 5 gets two Chests and higher levels get Chest, KeyTile
                            // and WheelOfFortune; from target 50 on, Portal is added. A bag filled
                            // before 50 is emptied before the larger set applies.
                            if (_currTargetIndex < 50)
                            {
                                if (PlayerController._sharedInstance._paramCtrl._characterLevel < 5)
                                {
                                    _eventTileTypeIndexList.Add(TargetTileController.TileType.Chest);
                                    _eventTileTypeIndexList.Add(TargetTileController.TileType.Chest);
                                }
                                else
                                {
                                    _eventTileTypeIndexList.Add(TargetTileController.TileType.Chest);
                                    _eventTileTypeIndexList.Add(TargetTileController.TileType.KeyTile);
                                    _eventTileTypeIndexList.Add(TargetTileController.TileType.WheelOfFortune);
                                }
                            }
                            else
                            {
                                _eventTileTypeIndexList.Add(TargetTileController.TileType.Portal);
                                _eventTileTypeIndexList.Add(TargetTileController.TileType.Chest);
                                _eventTileTypeIndexList.Add(TargetTileController.TileType.KeyTile);
                                _eventTileTypeIndexList.Add(TargetTileController.TileType.WheelOfFortune);
                            }
                        }                        
                    }

                    //각 리스팅 하나씩 타일을 생성한다.
                    eventTileType = _eventTileTypeIndexList[Random.Range(0, _eventTileTypeIndexList.Count)];
                    // List.Remove drops only the first matching entry, so after one Chest is drawn
                    // from Chest, Chest, the other Chest remains for the next draw.
                    _eventTileTypeIndexList.Remove(eventTileType);
                }

                // _tileTypeIndex cycles 0, 1, 2. Of every three events, the one drawn at 1 is a
                // Shrine and those at 0 and 2 come from the bag.
                _tileTypeIndex++;
                if (_tileTypeIndex == 3)
                {
                    _tileTypeIndex = 0;
                }

                float nextDistance = GetNextDistance(_createdIndex, _currTargetIndex);
                
                if (_tileTransformList.Count > 0)
                {
                    nextDistance += _tileTransformList[_tileTransformList.Count - 1].transform.localPosition.z;
                }

                // Monster and event go on opposite sides. With isRight, the monster sits at x -4
                // to -3 and the event at 3 to 4; otherwise the sides are mirrored. The event's z
                // is jittered up to 1 either way around nextDistance.
                bool isRight = Random.value > 0.5f ? true : false;

                GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.MonsterTile, new Vector3(isRight ? -4 + Random.value * 1f : 4 - Random.value * 1f, -12f, nextDistance), _createdIndex, _currTargetIndex, true);
                GameObject eventTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, eventTileType, new Vector3(isRight ? 4 - Random.value * 1f : -4 + Random.value * 1f, -12f, nextDistance + 1f - Random.value * 2f), _createdIndex, _currTargetIndex);

                // Both tiles carry the same _currTargetIndex and _createdIndex. The event
                // transform is added before the monster, and that order is the order SetTarget
                // scans.
                des = nextDistance - _playerTransform.position.z;
                _tileTransformList.Add(eventTarget.transform);
                _tileTransformList.Add(currTarget.transform);
            }
            else
            {
                //일반 몬스터 인덱스일 경우
                float nextDistance = GetNextDistance(_createdIndex, _currTargetIndex);

                if (_tileTransformList.Count > 0)
                {
                    nextDistance += _tileTransformList[_tileTransformList.Count - 1].transform.localPosition.z;
                }

                GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.MonsterTile, new Vector3(Random.value * 9 - 4.5f, -12f, nextDistance), _createdIndex, _currTargetIndex);
                des = nextDistance - _playerTransform.position.z;

                _tileTransformList.Add(currTarget.transform);
            }

            // The counters advance once per pass whichever branch ran, so an event pair uses a
            // single target number.
            _currTargetIndex++;
            _createdIndex++;
        }
    }

    /// <summary>
    /// Builds the fixed tiles for one tutorial phase and numbers them like normal targets.
    /// FixedJumpPhase places its tile at absolute z 17; every other case measures from the last
    /// list entry, so it needs at least one tile already in the list.
    /// </summary>
    public void GenerateTutorialTile(TutorialPhase phase)
    {
        switch (phase)
        {
            case TutorialPhase.FixedJumpPhase:
                GameObject currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(0, -12f, 17f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;
            case TutorialPhase.ThreeTimeFixedJumpPhase1:
                // Three empty tiles straight ahead at +12, +10 and +18. Each reads the last entry
                // after the previous Add, so they chain: a last tile at 17 gives 29, 39 and 57.
                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 12f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;

                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 10f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;

                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 18f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;

            case TutorialPhase.ControllJumpPhase:
                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(-4, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 12f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;
            case TutorialPhase.ThreeTimeControllJumpPhase1:
                // The last tile is first moved to x 0, matching the coroutine's placement of the
                // player at x 0. Three tiles then zigzag at x -3, 3 and -3, spaced 12, 9 and 15
                // ahead.
                _tileTransformList[_tileTransformList.Count - 1].position = new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z);

                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(-3, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 12f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;

                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(3, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 9f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;

                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialEmptyTile, new Vector3(-3, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 15f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;

            case TutorialPhase.NormalAttackPhase:
                _tileTransformList[_tileTransformList.Count - 1].position = new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                // The normal-attack and fatality phases each re-centre the last tile, then add one
                // TutorialMonsterTile 15 ahead: at x -4 here and at x 0 in the fatality case.
                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialMonsterTile, new Vector3(-4, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 15f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;

            case TutorialPhase.FatalityAttackPhase:
                _tileTransformList[_tileTransformList.Count - 1].position = new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                currTarget = TargetTileController.CreateTile(_playerTransform, _backgroundManager._backgroundTheme, TargetTileController.TileType.TutorialMonsterTile, new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z + 15f), _createdIndex, _currTargetIndex);
                _tileTransformList.Add(currTarget.transform);

                _currTargetIndex++;
                _createdIndex++;
                break;
        }
    }

    /// <summary>
    /// Called from GenerateTargetTile whenever the tutorial is not cleared. Each call handles the
    /// current phase once and moves it to the next.
    /// </summary>
    public void ProgressTutorial()
    {
        StartCoroutine(ProgressTutorialCoroutine());
    }

    /// <summary>
    /// Each case sets the next _tutorialPhase before its first yield, so a call arriving during the
    /// waits acts on the new phase. Most cases then play UI, fade, move the player onto the new
    /// tiles, call SetTarget and save the pose for RetryTutorial.
    /// </summary>
    IEnumerator ProgressTutorialCoroutine()
    {     
        switch (_tutorialPhase)
        {
            case TutorialPhase.None:
                // This case has no yield, so it finishes inside the StartCoroutine call. Its tile
                // and saved pose exist as soon as ProgressTutorial returns.
                _tutorialPhase = TutorialPhase.FixedJumpPhase;
                GenerateTutorialTile(_tutorialPhase);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Jump, 1f);
                break;
            case TutorialPhase.FixedJumpPhase:
                // FixedJumpPhase only advances to WaitRelease; the step-one success sequence runs
                // on the following call.
                _tutorialPhase = TutorialPhase.WaitRelease;
                break;
            case TutorialPhase.WaitRelease:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "1 Step" },
                });

                _tutorialPhase = TutorialPhase.ThreeTimeFixedJumpPhase1;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Success, 0f);
                yield return new WaitForSeconds(1.5f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                PlayUIController._sharedInstance.StopTutorialUI();
                GenerateTutorialTile(_tutorialPhase);
                // While the screen is faded out, the player is moved to height 0 at the x and z of
                // the target set by the previous SetTarget, after this phase's tiles have been
                // created.
                _playerTransform.position = new Vector3(PlayerController._sharedInstance._nextTargetTransform.position.x, 0f, PlayerController._sharedInstance._nextTargetTransform.position.z);
                yield return new WaitForSeconds(0.3f);

                GameUIController._sharedInstance.ScreenFadeInOut(true);
                yield return new WaitForSeconds(0.8f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.ComboJump, 0f);

                // SetTarget runs after the new tiles exist, so its scan can reach them. The pose
                // saved next is where RetryTutorial returns the player.
                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeFixedJumpPhase1:
                _tutorialPhase = TutorialPhase.ThreeTimeFixedJumpPhase2;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Wait, 0f);
                yield return new WaitForSeconds(0.5f);
                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeFixedJumpPhase2:
                _tutorialPhase = TutorialPhase.ThreeTimeFixedJumpPhase3;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Wait, 0f);
                yield return new WaitForSeconds(0.5f);
                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeFixedJumpPhase3:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "2 Step" },
                });

                _tutorialPhase = TutorialPhase.ControllJumpPhase;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Success, 0f);
                yield return new WaitForSeconds(1.5f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                _playerTransform.position = new Vector3(PlayerController._sharedInstance._nextTargetTransform.position.x, 0f, PlayerController._sharedInstance._nextTargetTransform.position.z);
                PlayUIController._sharedInstance.StopTutorialUI();
                GenerateTutorialTile(_tutorialPhase);
                GameUIController._sharedInstance.ScreenFadeInOut(true);
                yield return new WaitForSeconds(0.8f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.AngleJump, 0f);

                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;

            case TutorialPhase.ControllJumpPhase:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "3 Step" },
                });

                _tutorialPhase = TutorialPhase.ThreeTimeControllJumpPhase1;
                yield return new WaitForSeconds(1f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                // From here on the player is placed at x 0 on the last tile's z, which is why the
                // next GenerateTutorialTile first moves that tile to x 0.
                _playerTransform.position = new Vector3(0, 0f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                GenerateTutorialTile(_tutorialPhase);
                yield return new WaitForSeconds(0.3f);

                GameUIController._sharedInstance.ScreenFadeInOut(true);
                yield return new WaitForSeconds(0.8f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.ComboJump, 0f);

                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeControllJumpPhase1:
                _tutorialPhase = TutorialPhase.ThreeTimeControllJumpPhase2;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Wait, 0f);
                yield return new WaitForSeconds(0.5f);
                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeControllJumpPhase2:
                _tutorialPhase = TutorialPhase.ThreeTimeControllJumpPhase3;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Wait, 0f);
                yield return new WaitForSeconds(0.5f);
                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;
            case TutorialPhase.ThreeTimeControllJumpPhase3:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "4 Step" },
                });

                _tutorialPhase = TutorialPhase.NormalAttackPhase;
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Success, 0f);
                yield return new WaitForSeconds(1.5f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                PlayUIController._sharedInstance.StopTutorialUI();
                _playerTransform.position = new Vector3(0, 0f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                GenerateTutorialTile(_tutorialPhase);
                yield return new WaitForSeconds(0.3f);

                GameUIController._sharedInstance.ScreenFadeInOut(true);
                yield return new WaitForSeconds(0.8f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.NormalAttack, 0f);

                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;

            case TutorialPhase.NormalAttackPhase:
                _tutorialPhase = TutorialPhase.NormalAttackEndPhase;
                yield return new WaitForSeconds(0.9f);
                // After 0.9 s the game is frozen with timeScale 0 and the attack UI is shown. A
                // WaitForSeconds started now would not finish while scaled time is stopped, so the
                // case ends here; NormalAttackEndPhase runs on the next ProgressTutorial call.
                Time.timeScale = 0f;
                PlayUIController._sharedInstance.SetOnOffAttackTutorialUI(true);
                break;

            case TutorialPhase.NormalAttackEndPhase:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "5 Step" },
                });

                _tutorialPhase = TutorialPhase.FatalityAttackPhase;
                yield return new WaitForSeconds(1.0f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                _playerTransform.position = new Vector3(0, 0f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                GenerateTutorialTile(_tutorialPhase);                
                // HP is set back to 100 in both the controller and the HP bar before the fatality
                // step starts.
                PlayerController._sharedInstance._playerHp = 100;
                PlayUIController._sharedInstance.SetPlayerHp(100, 100);
                GameUIController._sharedInstance.ScreenFadeInOut(true);                
                yield return new WaitForSeconds(0.8f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.FatalityAttack, 0f);

                _sharedIntance.SetTarget(false);
                _tutorialPrevPos = _playerTransform.position;
                _tutorialPrevRot = _playerTransform.rotation;
                break;

            case TutorialPhase.FatalityAttackPhase:
                Analytics.CustomEvent("Tutorial", new Dictionary<string, object>
                {
                  { "Tutorial Clear", "6 Step" },
                });

                // The tutorial is recorded as cleared through GameDataManager and the
                // IsTutorialClearStage pref, and the phase returns to None.
                GameDataManager.SetIsTutorialClear(true);

                //게임 튜토리얼의 모든 부분을 클리어하면 튜토리얼이 완료되었음을 저장합니다.
                PlayerPrefs.SetInt("IsTutorialClearStage", 1);

                _tutorialPhase = TutorialPhase.None;
                yield return new WaitForSeconds(2f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Text, 0.5f);
                yield return new WaitForSeconds(3f);
                PlayUIController._sharedInstance.StopTutorialUI();

                yield return new WaitForSeconds(0.5f);
                PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.Start, 0f);
                yield return new WaitForSeconds(3f);

                GameUIController._sharedInstance.ScreenFadeInOut(false);
                yield return new WaitForSeconds(0.3f);
                PlayUIController._sharedInstance.StopTutorialUI();

                //타일 초기화
                foreach (Transform tile in _tileTransformList)
                {
                    // Every tutorial tile gets _index 0, the player's _currTileIndex becomes 0 and
                    // both counters return to 1. SetTarget needs an _index above the player's, so
                    // it skips all tutorial tiles and can reach the new ones numbered from 1.
                    tile.GetComponent<TargetTileController>()._index = 0;
                }

                PlayerController._sharedInstance._currTileIndex = 0;
                _createdIndex = 1;
                _currTargetIndex = 1;

                _tileTransformList[_tileTransformList.Count - 1].position = new Vector3(0, -12f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                // The current target's object is destroyed and the player stands at x 0 on the
                // last tutorial tile, whose z becomes the base for GenerateTargetTile. That call
                // now sees the tutorial as cleared and runs normal generation.
                Destroy(PlayerController._sharedInstance._nextTargetTransform.gameObject);
                _playerTransform.position = new Vector3(0, 0f, _tileTransformList[_tileTransformList.Count - 1].position.z);
                GenerateTargetTile();

                GameUIController._sharedInstance.ScreenFadeInOut(true);
                yield return new WaitForSeconds(0.3f);
                SetTarget(false);
                PlayUIController._sharedInstance.SetOnOffMinimap(true);
                break;
        }
    }

    /// <summary>
    /// Restarts the current tutorial phase without changing _tutorialPhase.
    /// </summary>
    public void RetryTutorial()
    {
        StartCoroutine(RetryTutorialCoroutine());
    }

    /// <summary>
    /// Behind a fade, restores full HP and the pose saved at the start of the phase, revives the
    /// player, re-aims with SetTarget and repositions the background tiles.
    /// </summary>
    IEnumerator RetryTutorialCoroutine()
    {
        GameUIController._sharedInstance.ScreenFadeInOut(false);
        yield return new WaitForSeconds(0.3f);
        PlayerController._sharedInstance._playerHp = 100;
        PlayUIController._sharedInstance.SetPlayerHp(100, 100);
        PlayerController._sharedInstance.transform.position = _tutorialPrevPos;
        PlayerController._sharedInstance.transform.rotation = _tutorialPrevRot;
        PlayerController._sharedInstance.ReviveTutorialDieState();
        SetTarget(false);
        BackgroundManager._sharedInstance.RepositionBackgroundTile();

        // In the fatality phase, the last tile's Arrow child is shown again and the target's
        // MonsterController is regenerated.
        if (_tutorialPhase == TutorialPhase.FatalityAttackPhase)
        {
            PlayUIController._sharedInstance.PlayTutorialUI((int)UIOrder.FatalityAttack, 0f);
            _tileTransformList[_tileTransformList.Count - 1].Find("Arrow").gameObject.SetActive(true);
            PlayerController._sharedInstance._nextTargetTransform.GetComponent<MonsterController>().RegenerateMonster();
        }

        yield return new WaitForSeconds(0.5f);
        GameUIController._sharedInstance.ScreenFadeInOut(true);
    }

    /// <summary>
    /// Scans _tileTransformList in order. A Normal, Waypoint or TutorialEmptyTile tile becomes the
    /// target once its _index exceeds the player's _currTileIndex; any other tile type is
    /// remembered in lastNormalTile. Without a match, the last remembered tile becomes the target,
    /// and an empty list changes nothing.
    /// </summary>
    public void SetTarget(bool isDelay)
    {
        TargetTileController lastNormalTile = null;
        for (int i = 0; i < _tileTransformList.Count; i++)
        {
            TargetTileController tile = _tileTransformList[i].GetComponent<TargetTileController>();
            if (tile._tileType == TargetTileController.TileType.Normal || tile._tileType == TargetTileController.TileType.Waypoint || tile._tileType == TargetTileController.TileType.TutorialEmptyTile)
            {
                if (tile._index > PlayerController._sharedInstance._currTileIndex)
                {
                    PlayerController._sharedInstance.SetNextTarget(tile._monsterObj.transform);
                    PlayerController._sharedInstance.SetWaitInput(isDelay);
                    if (lastNormalTile != null)
                    {
                        // The camera gets the remembered tile only when its _index equals the
                        // chosen tile's _index; otherwise it gets null.
                        CameraController._sharedInstance.SetWaitInputAngle(lastNormalTile._index == tile._index ? lastNormalTile.transform : null);
                    }
                    else
                    {
                        CameraController._sharedInstance.SetWaitInputAngle(null);
                    }
                    return;
                }

            }
            else
            {
                lastNormalTile = tile;
            }
        }

        // Fallback aiming uses the last non-matching tile with no camera reference, and it also
        // takes isDelay.
        if (lastNormalTile != null)
        {
            PlayerController._sharedInstance.SetNextTarget(lastNormalTile._monsterObj.transform);
            PlayerController._sharedInstance.SetWaitInput(isDelay);
            CameraController._sharedInstance.SetWaitInputAngle(null);
        }
    }

    /// <summary>
    /// Returns the live list itself, so callers that change it also change what SetTarget and
    /// GenerateTargetTile see.
    /// </summary>
    public List<Transform> GetTileTransform()
    {
        return _tileTransformList;
    }

    //*Other Methods______________________________________________________________________________________________________________________________
    //시간 제한에 따른 구슬 획득
    public void AddTimeTrialGem(int gemIndex)
    {
        //캐릭터 z위치에 따라서 금강석 재화 획득개수를 결정지음
        float height = _playerTransform.position.z;

        // Below z 400, the amount grows by one per 100 units. (int)height is cast before dividing,
        // so z 250 gives 2, and Random.Range(3, 5) yields 3 or 4 because the int overload excludes
        // its maximum.
        if (height < 400f)
        {
            int heightCount = (int)height / 100;            
            int gemAmount = UnityEngine.Random.Range(1 + heightCount, 3 + heightCount);
            _timeTrialGemCount[gemIndex] += gemAmount;
            PlayerController._sharedInstance._getGemEffect.CreateGem(gemIndex, gemAmount, PlayUIController._sharedInstance._timeTrialGemImage[gemIndex].transform);

            //보석 게임경험치 획득시 다른 보석 또한 추가 획득
            if (gemIndex == (int)GemType.Emerald)
            {
                // An Emerald pickup may also grant the same amount to a random slot from 0 to 4,
                // which can be Emerald again. The chance is gemLevel * 3 against Random.Range(0,
                // 100): level 10 passes rolls 0 to 29, and level 34 or more always passes.
                int extraGemChance = PlayerController._sharedInstance._paramCtrl._gemLevel[gemIndex] * 3;
                if (UnityEngine.Random.Range(0, 100) < extraGemChance)
                {
                    int extraGemIndex = UnityEngine.Random.Range(0, 5);
                    _timeTrialGemCount[extraGemIndex] += gemAmount;
                    StartCoroutine(ExtraGemEffect(extraGemIndex, gemAmount));
                }
            }
        }
        else
        {
            // From z 400 on, the amount is a flat 5 or 6 and the bonus chance is gemLevel * 0.5.
            // Level 10 gives 5, so rolls 0 to 4 succeed.
            int gemAmount = UnityEngine.Random.Range(5,7);
            _timeTrialGemCount[gemIndex] += gemAmount;
            PlayerController._sharedInstance._getGemEffect.CreateGem(gemIndex, gemAmount, PlayUIController._sharedInstance._timeTrialGemImage[gemIndex].transform);

            //보석 게임경험치 획득시 다른 보석 또한 추가 획득
            if (gemIndex == (int)GemType.Emerald)
            {
                float extraGemChance = PlayerController._sharedInstance._paramCtrl._gemLevel[gemIndex] * 0.5f;
                if (UnityEngine.Random.Range(0, 100) < extraGemChance)
                {
                    int extraGemIndex = UnityEngine.Random.Range(0, 5);
                    _timeTrialGemCount[extraGemIndex] += gemAmount;
                    StartCoroutine(ExtraGemEffect(extraGemIndex, gemAmount));
                }
            }
        }
    }
    //이벤트 딜레이 후 획득
    private IEnumerator ExtraGemEffect(int gemIndex, int amount)
    {
        // The count was already added by AddTimeTrialGem; this only shows the extra gem's effect
        // 0.2 s after the main one.
        yield return new WaitForSeconds(0.2f);
        PlayerController._sharedInstance._getGemEffect.CreateGem(gemIndex, amount, PlayUIController._sharedInstance._timeTrialGemImage[gemIndex].transform);
    }    

    //게임이 종료 되었을 때
    private void OnDestroy() {
        // Clears the static reference when this object is destroyed, so code reading
        // _sharedIntance after the scene unloads gets null rather than the destroyed component.
        _sharedIntance = null;
    }

    //게임의 모드의 종류
    public enum GameMode {
        /// <summary>
        /// Only Normal places boss waypoint tiles. InstantDungeon ends at a fixed portal, and
        /// TimeTrial sets the event index to 999999 and switches the background theme.
        /// </summary>
        Normal,
        InstantDungeon,
        TimeTrial
    }

    //게임에서 수행되어야하는 퀘스트 모드
    public enum QuestType {
        /// <summary>
        /// Start reports five of these as failed on each scene start: ContinuesKill,
        /// ContinuesFatality, FatalityAttackInThisGame, KillTheMonsterInThisGame and
        /// KillTheParticularMonsterInThisGame.
        /// </summary>
        None,
        Clear,
        KillTheParticularMonster,
        FatalityAttack,
        GetGold,
        BehindAttack,
        NormalAttackKill,
        GetShrine,
        KillMino,
        KillTheMonsterInThisGame,
        KillTheParticularMonsterInThisGame,
        FatalityAttackInThisGame,
        ContinuesKill,
        ContinuesFatality,
        DroptheCorpse,
        FlySkull,
        Haymaker,
        ReachStepStone
    }

    //튜토리얼 진행 단계
    public enum TutorialPhase {
        /// <summary>
        /// ProgressTutorialCoroutine walks these in the listed order, from None through
        /// FatalityAttackPhase and back to None, setting each successor explicitly.
        /// GenerateTutorialTile has tiles only for FixedJumpPhase, ThreeTimeFixedJumpPhase1,
        /// ControllJumpPhase, ThreeTimeControllJumpPhase1, NormalAttackPhase and
        /// FatalityAttackPhase.
        /// </summary>
        None,
        FixedJumpPhase,
        WaitRelease,
        ThreeTimeFixedJumpPhase1,
        ThreeTimeFixedJumpPhase2,
        ThreeTimeFixedJumpPhase3,
        ControllJumpPhase,
        ThreeTimeControllJumpPhase1,
        ThreeTimeControllJumpPhase2,
        ThreeTimeControllJumpPhase3,
        NormalAttackPhase,
        NormalAttackEndPhase,
        FatalityAttackPhase
    }
}
