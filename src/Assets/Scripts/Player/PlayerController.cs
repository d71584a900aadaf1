/*
 * Drives the player character through the state held in _playerState. Touch input charges and
 * releases a parabolic jump, and callers outside this class then report what was landed on through
 * public state methods such as SetAttackState, ShrineState or LandingFloorState. Most of those
 * methods call Land, run a coroutine for the fight or reward, and end in Resume, which asks
 * GameManager for new tiles and the next target unless the tutorial, a level-up or death takes
 * over. SetNextTarget has to come before SetWaitInput, which aims at that target and snapshots it.
 * Death ends in game over, a dungeon revive or the time trial record, depending on GameManager's
 * mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//웨이포인트 시작 연출 단계
public enum WaypointStartPhase
{
    /// <summary>
    /// PlayWaypointStartAction casts its int argument to this enum, so 0 to 3 select these phases
    /// in declaration order and any other value matches no case.
    /// </summary>
    Disappear,
    Appear,
    Rotation,
    Return
}

// 캐릭터 조작: 입력 대기, 점프, 착지 후 공격과 이벤트, 보스 스테이지, 사망
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Only WaitInput accepts touches. SetWaitInput, SetDieState and SetTutorialDieState all refuse
    /// to act once Death is set, so Death is left only where code assigns another state directly.
    /// </summary>
    public enum PlayerState
    {
        Idle,
        WaitInput,
        Jumping,
        Landing,
        Attack,
        Death,
        EntranceBossStage,
        WaitBossAttackState,
        HitByBoss,
        AttackToBoss
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code sees null once this player is
    /// destroyed.
    /// </summary>
    public static PlayerController _sharedInstance;

    public PlayerState _playerState;
    public PlayerParameterController _paramCtrl;

    /// <summary>
    /// ClearTutorial rolls this back to the index saved when input opened if a tutorial jump lands
    /// on the wrong tile.
    /// </summary>
    public int _currTileIndex;
    public Transform _nextTargetTransform;
    public int _playerHp;
    /// <summary>
    /// Saved on entering the boss stage and on each boss-stage floor landing; revive returns here,
    /// and EndTimeTrial moves the player here before the distance is recorded.
    /// </summary>
    public Vector3 _revivePos;

    /// <summary>
    /// Half of the parameter diameter; SetFatalityBounds doubles it back, times _fatalityBonus, to
    /// scale the bounds object.
    /// </summary>
    public float _fatalityRadius;
    /// <summary>
    /// Multiplier on the fatality area: 1 normally, 1.5 from the fatality shrine, 0.5 from its
    /// debuff, back to 1 when _fatalityBonusCount runs out.
    /// </summary>
    public float _fatalityBonus = 1f;
    /// <summary>
    /// Charges left on the fatality, attack and gold shrine buffs; DecreaseBuffCount takes one from
    /// each positive count per fight.
    /// </summary>
    public int _fatalityBonusCount;
    public int _attackBonusCount;
    public int _goldBonusCount;
    /// <summary>
    /// While set, KillReward uses a flat 100 percent gold boost instead of the parameter boost plus
    /// combo.
    /// </summary>
    public bool _isGoldBonus;
    public bool _isXpBonus;
    public float _xpBonus = 1f;

    /// <summary>
    /// Kept newest first with each type at most once by ShrineState's remove-then-insert.
    /// </summary>
    public List<TargetTileController.ShrineType> _earnedShrineList = new List<TargetTileController.ShrineType>();
    public List<TargetTileController.ChestType> _earnedChestList = new List<TargetTileController.ChestType>();

    /// <summary>
    /// These counts and the duration are sent with the time trial record in EndTimeTrial.
    /// </summary>
    public int _haymakerCnt;
    public int _fatalityCnt;
    public int _normalAttackCnt;
    public float _timeTrialDuration;

    public bool _isInfiniteTrail;
    public AttackTrailController _attackTrail;
    public GetGemEffectController _getGemEffect;
    public GameObject _fatalityBoundsObj;

    //점프: 누르고 있는 시간만큼 거리가 늘어남
    public float _minJumpDistance = 6f;
    /// <summary>
    /// With these defaults a quick tap jumps 6, and the 25 cap is reached after (25 - 6) / 15,
    /// about 1.27 seconds of holding.
    /// </summary>
    public float _maxJumpDistance = 25f;
    public float _chargeSpeed = 15f;
    /// <summary>
    /// Flight time of every jump whatever its distance, so longer jumps go faster rather than
    /// higher.
    /// </summary>
    public float _jumpTime = 0.8f;
    //입력 대기 중 좌우로 흔들리는 조준 각도와 속도
    public float _aimSweepAngle = 45f;
    /// <summary>
    /// At speed 1.5, one full cycle of the sine sweep takes 2π / 1.5, about 4.2 seconds.
    /// </summary>
    public float _aimSweepSpeed = 1.5f;

    private Rigidbody _rigidbody;
    private Animation _animation;
    private bool _isCharging;
    private float _holdTime;
    /// <summary>
    /// Touch-downs before this Time.time are ignored.
    /// </summary>
    private float _inputEnableTime;
    private bool _isAimSweep;
    private float _baseYaw;
    private float _sweepStartTime;
    /// <summary>
    /// Set on the first SetWaitInput after the tutorial outside the boss stage and never cleared
    /// here, so that run-start setup happens once per player object.
    /// </summary>
    private bool _isRunStarted;
    private bool _isAdBuffUIOn;
    private bool _isTimeTrialEnd;
    /// <summary>
    /// Consecutive player hits in the boss stage; reset on entry and whenever the boss lands a hit.
    /// </summary>
    private int _bossAttackCombo;
    /// <summary>
    /// Target and tile index as they were when input opened, compared in ClearTutorial after
    /// landing.
    /// </summary>
    private Transform _aimTargetTransform;
    private int _aimFromTileIndex;

    void Awake()
    {
        _sharedInstance = GetComponent<PlayerController>();
        _paramCtrl = GetComponent<PlayerParameterController>();
        _rigidbody = GetComponent<Rigidbody>();
        _animation = GetComponent<Animation>();
        // Kinematic until a jump, so gravity and collisions leave the waiting player where it is.
        _rigidbody.isKinematic = true;
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetPlayerStat()
    {
        // Parameters are refreshed first so the health and fatality diameter read below reflect
        // current stats.
        _paramCtrl.RefreshParameter();
        _playerHp = _paramCtrl.GetHealth();
        _fatalityRadius = _paramCtrl.GetFatalityDiameter() * 0.5f;
        // Resets the shrine multiplier but not its charge count.
        _fatalityBonus = 1f;
        SetCostume();
        SetFatalityBounds();
    }

    public void SetCostume()
    {
        GetComponent<PlayerCostumeController>().SetPlayerCostume();
    }

    public void SetFatalityBounds()
    {
        // Example: radius 1.5 with the shrine bonus 1.5 gives 4.5 on x and z; the height scale
        // stays 1.
        float diameter = _fatalityRadius * _fatalityBonus * 2f;
        _fatalityBoundsObj.transform.localScale = new Vector3(diameter, 1f, diameter);
    }

    public void SetNextTarget(Transform target)
    {
        _nextTargetTransform = target;
    }

    public void SetWaitInput(bool isDelay)
    {
        //죽은 캐릭터는 다시 입력을 받지 않음 (부활은 상태를 먼저 되돌림)
        if (_playerState == PlayerState.Death)
        {
            return;
        }

        _playerState = PlayerState.WaitInput;
        _aimTargetTransform = _nextTargetTransform;
        _aimFromTileIndex = _currTileIndex;
        _isCharging = false;
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        // A delayed call blocks touches for 1 second, otherwise for 0.1 second.
        _inputEnableTime = Time.time + (isDelay ? 1f : 0.1f);
        _animation.CrossFade("idle");

        if (_nextTargetTransform != null)
        {
            Vector3 direction = _nextTargetTransform.position - transform.position;
            // Atan2(x, z) measures yaw from +z, so a target in direction (1, 0, 1) gives 45
            // degrees; within 0.1 horizontally the unstable angle is replaced by 0.
            _baseYaw = direction.x * direction.x + direction.z * direction.z > 0.01f ? Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg : 0f;
            transform.rotation = Quaternion.Euler(0, _baseYaw, 0);
        }

        //튜토리얼의 고정 점프 단계에서는 조준이 타겟으로 고정됨
        GameManager.TutorialPhase phase = GameManager._sharedIntance._tutorialPhase;
        // The sweep runs after the tutorial and in the controlled-jump phases; in any other
        // tutorial phase the player keeps facing the target.
        _isAimSweep = GameDataManager.GetIsTutorialClear() || phase == GameManager.TutorialPhase.ThreeTimeControllJumpPhase1 ||
            phase == GameManager.TutorialPhase.ThreeTimeControllJumpPhase2 || phase == GameManager.TutorialPhase.ThreeTimeControllJumpPhase3 ||
            phase == GameManager.TutorialPhase.ControllJumpPhase;
        _sweepStartTime = Time.time;

        if (!_isRunStarted && GameDataManager.GetIsTutorialClear() && !GameManager._sharedIntance._isBossStage)
        {
            _isRunStarted = true;
            //메뉴에서 바꾼 스탯으로 시작
            SetPlayerStat();
            PlayUIController._sharedInstance.SetPlayerHp(_playerHp, _playerHp);
            PlayUIController._sharedInstance.SetOnOffAdBuffUI(true);
            _isAdBuffUIOn = true;
            // The newbie buff icon is shown only below character level 5.
            if (_paramCtrl._characterLevel < 5)
            {
                PlayUIController._sharedInstance.SetOnOffNewbeeBuffIcon(true);
            }
        }
    }

    public void ProcessTouchDown()
    {
        // Touches are ignored outside WaitInput, before the input delay ends, or while paused with
        // timeScale 0.
        if (_playerState != PlayerState.WaitInput || Time.time < _inputEnableTime || Time.timeScale == 0f)
        {
            return;
        }

        // In the fixed-jump tutorial phase the press itself advances the tutorial.
        if (!GameDataManager.GetIsTutorialClear() && GameManager._sharedIntance._tutorialPhase == GameManager.TutorialPhase.FixedJumpPhase)
        {
            GameManager._sharedIntance.ProgressTutorial();
        }

        // From here Update stops the sweep and grows _holdTime, so the facing at touch-down
        // becomes the jump direction.
        _isCharging = true;
        _holdTime = 0f;
        _animation.CrossFade("charge");
    }

    public void ProcessTouchUp()
    {
        // A release without a matching press, or after the state has changed, is ignored.
        if (!_isCharging || _playerState != PlayerState.WaitInput)
        {
            return;
        }

        _isCharging = false;
        // Example: holding 0.5 seconds gives 6 + 7.5 = 13.5; holding 2 seconds gives 36, clamped
        // to 25.
        float distance = Mathf.Clamp(_minJumpDistance + _holdTime * _chargeSpeed, _minJumpDistance, _maxJumpDistance);
        Jump(transform.forward, distance);

        AudioManager.GetSharedInstance().PlayAudioSource("Jump");
        GameDataManager.AddAchievementCount(GameDataManager.AchievementID.Jump, 1);
        GameUIController._sharedInstance._questProgressUICtrl.QuestProgressUIOff();
        //광고 버프 창은 첫 점프에 닫힘
        if (_isAdBuffUIOn)
        {
            _isAdBuffUIOn = false;
            PlayUIController._sharedInstance.SetOnOffAdBuffUI(false);
        }
    }

    // 같은 높이에 착지하는 포물선 점프
    private void Jump(Vector3 direction, float distance)
    {
        // The vertical part of the facing is dropped so it cannot change the arc.
        direction.y = 0;
        _rigidbody.isKinematic = false;
        // Horizontal speed distance / T covers the distance in the flight time, and vertical speed
        // g * T / 2 brings the player back to its start height after T. With gravity -9.81 and T
        // 0.8 that is 3.92 upward, an apex about 0.78 above the start, and 16.875 forward for a
        // 13.5 jump.
        _rigidbody.velocity = direction.normalized * (distance / _jumpTime) + Vector3.up * (-Physics.gravity.y * _jumpTime * 0.5f);
        _playerState = PlayerState.Jumping;
        _animation.CrossFade("jump");
    }

    private void Land()
    {
        // Land also sets Landing; callers that need a different state assign it afterwards.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        _playerState = PlayerState.Landing;
        _animation.CrossFade("landing");
    }

    private void LookAtTarget()
    {
        // Height is flattened so the player turns only about y, and the turn is skipped within 0.1
        // horizontally, where there is no usable direction.
        Vector3 target = _nextTargetTransform.position;
        target.y = transform.position.y;
        if ((target - transform.position).sqrMagnitude > 0.01f)
        {
            transform.LookAt(target);
        }
    }

    void Update()
    {
        if (_playerState == PlayerState.WaitInput && _isAimSweep && !_isCharging)
        {
            //보스 스테이지에서는 발판을 모두 겨눌 수 있도록 더 넓게 흔들림
            float sweepAngle = GameManager._sharedIntance._isBossStage ? _aimSweepAngle * 2f : _aimSweepAngle;
            // Example: 1.2 seconds into the sweep at speed 1.5, sin(1.8) ≈ 0.97, so the yaw is
            // about 44 degrees off the base at the normal 45-degree angle.
            float yaw = _baseYaw + Mathf.Sin((Time.time - _sweepStartTime) * _aimSweepSpeed) * sweepAngle;
            transform.rotation = Quaternion.Euler(0, yaw, 0);
        }

        if (_isCharging)
        {
            _holdTime += Time.deltaTime;
        }

        //타임트라이얼 시간 종료
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial && !_isTimeTrialEnd &&
            PlayUIController._sharedInstance.gameObject.activeSelf && GameManager._sharedIntance._timeTrialRemainTime <= 0f)
        {
            // Checked every frame, but only while the play UI is shown and until _isTimeTrialEnd
            // is set.
            EndTimeTrial();
        }
    }

    //*웨이포인트 시작 연출_____________________________________________________________________________________________________________________________
    public void PlayWaypointStartAction(int phase)
    {
        switch ((WaypointStartPhase)phase)
        {
            case WaypointStartPhase.Disappear:
                _rigidbody.isKinematic = true;
                _playerState = PlayerState.Idle;
                // Lifts the player to height 30 over 0.5 seconds; iTween receives the easing by
                // name.
                iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(transform.position.x, 30f, transform.position.z), "time", 0.5f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                break;
            case WaypointStartPhase.Appear:
                // Reappears 5 above the origin, facing 180 degrees, and drops to the origin in 0.2
                // seconds.
                transform.position = new Vector3(0, 5f, 0);
                transform.rotation = Quaternion.Euler(0, 180f, 0);
                iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad.ToString()));
                break;
            case WaypointStartPhase.Rotation:
                _animation.CrossFade("victory");
                // Turns back to yaw 0 over 1.5 seconds; the Return phase then sets that rotation
                // outright.
                iTween.RotateTo(gameObject, new Vector3(0, 0, 0), 1.5f);
                break;
            case WaypointStartPhase.Return:
                transform.rotation = Quaternion.identity;
                _animation.CrossFade("idle");
                break;
        }
    }

    //*착지 처리_____________________________________________________________________________________________________________________________
    public void FatalityAttackState(bool isHaymaker)
    {
        Land();
        // The coroutine reads a MonsterController from _nextTargetTransform, so the current target
        // must be a monster.
        StartCoroutine(FatalityAttackCoroutine(isHaymaker));
    }

    private IEnumerator FatalityAttackCoroutine(bool isHaymaker)
    {
        _playerState = PlayerState.Attack;
        MonsterController monsterCtrl = _nextTargetTransform.GetComponent<MonsterController>();
        LookAtTarget();
        // A fatality also spends one charge of each active shrine buff.
        DecreaseBuffCount();

        _animation.CrossFade(isHaymaker ? "haymaker" : "fatality");
        AudioManager.GetSharedInstance().PlayAudioSource("FatalitySwing");
        TrailOn(true);
        PlayUIController._sharedInstance.PlayFatalityTextEffect(monsterCtrl.transform.position, isHaymaker);

        yield return new WaitForSeconds(0.3f);

        AudioManager.GetSharedInstance().PlayAudioSource("FatalityEffect");
        // The damage text shows the monster's remaining hp, since a fatality kills outright.
        PlayUIController._sharedInstance.PlayAttackTextEffect(monsterCtrl._hp);
        monsterCtrl.Die();

        // The combo grows before KillReward, so this kill's gold already counts the new combo.
        GameManager._sharedIntance._comboCount++;
        PlayUIController._sharedInstance.SetComboCountUI(GameManager._sharedIntance._comboCount);

        QuestUIController questUICtrl = GameUIController._sharedInstance._questUICtrl;
        GameDataManager.AddAchievementCount(isHaymaker ? GameDataManager.AchievementID.SuccessHaymaker : GameDataManager.AchievementID.SuccessFatality, 1);
        questUICtrl.ProcessQuestClear(GameManager.QuestType.FatalityAttack, 1);
        questUICtrl.ProcessQuestClear(GameManager.QuestType.FatalityAttackInThisGame, 1);
        questUICtrl.ProcessQuestClear(GameManager.QuestType.ContinuesFatality, 1);
        if (isHaymaker)
        {
            questUICtrl.ProcessQuestClear(GameManager.QuestType.Haymaker, 1);
            if (monsterCtrl._monsterType == MonsterController.MonsterType.Skeleton)
            {
                questUICtrl.ProcessQuestClear(GameManager.QuestType.FlySkull, 1);
            }
        }

        // In time trial, isFatality true makes this kill add 2 seconds instead of 1.
        bool isLevelUp = KillReward(monsterCtrl, true);

        yield return new WaitForSeconds(0.5f);
        TrailOn(false);
        Resume(isLevelUp);
    }

    public void SetAttackState()
    {
        Land();
        StartCoroutine(NormalAttackCoroutine());
    }

    private IEnumerator NormalAttackCoroutine()
    {
        _playerState = PlayerState.Attack;
        MonsterController monsterCtrl = _nextTargetTransform.GetComponent<MonsterController>();
        LookAtTarget();

        // A normal attack breaks the fatality chain: the combo goes back to 0 and the
        // continuous-fatality quest fails.
        GameManager._sharedIntance._comboCount = 0;
        PlayUIController._sharedInstance.SetComboCountUI(0);
        GameUIController._sharedInstance._questUICtrl.ProcessQuestFailed(GameManager.QuestType.ContinuesFatality);

        // Behind means further along z than the monster; it counts for the BehindAttack quest
        // after the kill.
        bool isBehind = transform.position.z > monsterCtrl.transform.position.z;
        // Read before DecreaseBuffCount, so the last attack charge still doubles this whole fight:
        // with a count of 1 the bonus holds, then the count drops to 0 and the shrine leaves the
        // list.
        bool isAttackBonus = _attackBonusCount > 0;
        DecreaseBuffCount();
        TrailOn(true);

        while (true)
        {
            _animation.CrossFade("attack");
            AudioManager.GetSharedInstance().PlayAudioSource("AttackNormal");
            int damage = _paramCtrl.GetAttack() * (isAttackBonus ? 2 : 1);
            PlayUIController._sharedInstance.PlayAttackTextEffect(damage);

            // Life drain is a truncated percent of the hit: damage 20 at 15 percent heals 3, never
            // above max health.
            int lifeDrain = (int)(damage * _paramCtrl.GetHpStolen() * 0.01f);
            if (lifeDrain > 0)
            {
                _playerHp = Mathf.Min(_paramCtrl.GetHealth(), _playerHp + lifeDrain);
                PlayUIController._sharedInstance.PlayLifeDrainTextEffect(lifeDrain);
                PlayUIController._sharedInstance.SetPlayerHp(_paramCtrl.GetHealth(), _playerHp);
            }

            // The exchange ends when HitByPlayer returns true; otherwise the monster strikes back
            // after 0.4 seconds, so each round lasts 0.8 seconds.
            if (monsterCtrl.HitByPlayer(damage))
            {
                break;
            }

            yield return new WaitForSeconds(0.4f);

            monsterCtrl.PlayAttack();
            _playerHp = Mathf.Max(0, _playerHp - monsterCtrl._attack);
            PlayUIController._sharedInstance.PlayDamageEffect();
            PlayUIController._sharedInstance.PlayDamageTextEffect(monsterCtrl._attack);
            PlayUIController._sharedInstance.SetPlayerHp(_paramCtrl.GetHealth(), _playerHp);

            if (_playerHp <= 0)
            {
                TrailOn(false);
                // Indexed by the monster type's int value, so this order has to follow
                // MonsterType.
                GameDataManager.AchievementID[] deathBy = { GameDataManager.AchievementID.Death_By_Frog, GameDataManager.AchievementID.Death_By_Goblin, GameDataManager.AchievementID.Death_By_Skeleton };
                GameDataManager.AddAchievementCount(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon ?
                    GameDataManager.AchievementID.RiverOfFlame_Death_By_Monster : deathBy[(int)monsterCtrl._monsterType], 1);
                // SetDieState stops every coroutine on this component, this one included, so the
                // yield break is reached only if Death was already set.
                SetDieState(false);
                yield break;
            }

            yield return new WaitForSeconds(0.4f);
        }

        GameDataManager.AddAchievementCount(GameDataManager.AchievementID.SuccessNormalAttack, 1);
        GameUIController._sharedInstance._questUICtrl.ProcessQuestClear(GameManager.QuestType.NormalAttackKill, 1);
        if (isBehind)
        {
            GameUIController._sharedInstance._questUICtrl.ProcessQuestClear(GameManager.QuestType.BehindAttack, 1);
        }

        // Regen is applied once per normal kill, capped at max health.
        int regen = _paramCtrl.GetHpRegen();
        if (regen > 0)
        {
            _playerHp = Mathf.Min(_paramCtrl.GetHealth(), _playerHp + regen);
            PlayUIController._sharedInstance.PlayHpRegenTextEffect(regen);
            PlayUIController._sharedInstance.SetPlayerHp(_paramCtrl.GetHealth(), _playerHp);
        }

        bool isLevelUp = KillReward(monsterCtrl, false);

        yield return new WaitForSeconds(0.5f);
        TrailOn(false);
        Resume(isLevelUp);
    }

    // 몬스터 처치 보상 (골드, 경험치, 퀘스트, 타임트라이얼 시간과 보석), 레벨업이면 true
    private bool KillReward(MonsterController monsterCtrl, bool isFatality)
    {
        QuestUIController questUICtrl = GameUIController._sharedInstance._questUICtrl;
        // Every kill counts for the general kill quests; the particular-monster quests count only
        // when their stored monster type matches.
        questUICtrl.ProcessQuestClear(GameManager.QuestType.KillTheMonsterInThisGame, 1);
        questUICtrl.ProcessQuestClear(GameManager.QuestType.ContinuesKill, 1);
        if (GameDataManager.GetQuestMonsterType(GameManager.QuestType.KillTheParticularMonster) == monsterCtrl._monsterType)
        {
            questUICtrl.ProcessQuestClear(GameManager.QuestType.KillTheParticularMonster, 1);
        }
        if (GameDataManager.GetQuestMonsterType(GameManager.QuestType.KillTheParticularMonsterInThisGame) == monsterCtrl._monsterType)
        {
            questUICtrl.ProcessQuestClear(GameManager.QuestType.KillTheParticularMonsterInThisGame, 1);
        }

        GameDataManager.AchievementID[] killAchievement = { GameDataManager.AchievementID.KillFrog, GameDataManager.AchievementID.KillGoblin, GameDataManager.AchievementID.KillSkeleton };
        GameDataManager.AddAchievementCount(killAchievement[(int)monsterCtrl._monsterType], 1);

        // The boost is a percent: the gold shrine fixes it at 100, doubling gold and ignoring
        // combo; otherwise it is the parameter boost plus the current combo.
        float goldBoost = _isGoldBonus ? 100f : _paramCtrl.GetGoldBoost() + GameManager._sharedIntance._comboCount;
        // Example: 50 gold with boost 10 and combo 3 gives 50 * 1.13 = 56.5, truncated to 56.
        int gold = (int)(monsterCtrl._gold * (1f + goldBoost * 0.01f));
        GameManager._sharedIntance._goldCount += gold;
        GameDataManager.AddGameData(GameDataManager.GameDataID.Gold, gold);
        GameDataManager.AddAchievementCount(GameDataManager.AchievementID.EarnedGold, gold);
        questUICtrl.ProcessQuestClear(GameManager.QuestType.GetGold, gold);
        PlayUIController._sharedInstance.AddGold(GameManager._sharedIntance._goldCount);
        AudioManager.GetSharedInstance().PlayAudioSource("CoinGet");
        GameManager._sharedIntance._clearCount++;

        // Time trial kills give time and a gem but no experience, so they never report a level-up.
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
        {
            float bonusTime = isFatality ? 2f : 1f;
            GameManager._sharedIntance._timeTrialRemainTime += bonusTime;
            PlayUIController._sharedInstance.PlayTimeTrialBonusTimeTextEffect(bonusTime);
            // Random.Range with ints excludes the upper bound, so the gem index is 0 to 4, one per
            // GemType value.
            GameManager._sharedIntance.AddTimeTrialGem(Random.Range(0, 5));
            return false;
        }

        // Experience is scaled by _xpBonus and truncated to long; AddExp also receives the monster
        // level, and its result is the level-up flag.
        bool isLevelUp = _paramCtrl.AddExp((long)(monsterCtrl._exp * _xpBonus), monsterCtrl._monsterLevel);
        PlayUIController._sharedInstance.SetPlayerExp();
        return isLevelUp;
    }

    private void TrailOn(bool isOn)
    {
        // With the infinite trail on, the trail is left as it is rather than switched with each
        // attack.
        if (!_isInfiniteTrail)
        {
            _attackTrail.TrailEffectOn(isOn);
        }
    }

    // 신전 버프 남은 횟수 차감
    private void DecreaseBuffCount()
    {
        // A count drops only while positive, and reaching 0 ends its buff. Fights decrement before
        // their reward, so a gold count of 5 doubles the next four kills and the fifth ends the
        // buff before its gold is paid.
        if (_attackBonusCount > 0 && --_attackBonusCount == 0)
        {
            _earnedShrineList.Remove(TargetTileController.ShrineType.Attack);
        }
        if (_fatalityBonusCount > 0 && --_fatalityBonusCount == 0)
        {
            _earnedShrineList.Remove(TargetTileController.ShrineType.Fatality);
            _earnedShrineList.Remove(TargetTileController.ShrineType.FatalityDebuff);
            // Fatality and its debuff share one count, so ending it clears both and restores the
            // normal bounds.
            _fatalityBonus = 1f;
            SetFatalityBounds();
        }
        if (_goldBonusCount > 0 && --_goldBonusCount == 0)
        {
            _earnedShrineList.Remove(TargetTileController.ShrineType.Gold);
            _isGoldBonus = false;
        }
        // The buff icons are refreshed after every decrement, whether or not a buff ended.
        PlayUIController._sharedInstance.SetBuffIconUI(false);
    }

    // 행동이 끝나면 타일을 더 만들고 다음 입력을 기다림 (레벨업이면 레벨업 창이 이어서 처리)
    private void Resume(bool isLevelUp)
    {
        if (!GameDataManager.GetIsTutorialClear() || isLevelUp || _playerState == PlayerState.Death)
        {
            return;
        }

        // The portal check runs before new tiles are generated and the next target is set.
        OpenDungeonPortal();
        GameManager._sharedIntance.GenerateTargetTile();
        GameManager._sharedIntance.SetTarget(false);
    }

    private IEnumerator ResumeCoroutine(float delay, bool isLevelUp)
    {
        yield return new WaitForSeconds(delay);
        Resume(isLevelUp);
    }

    // 던전: 포탈 앞 마지막 타일에 도착하면 포탈이 열림
    private void OpenDungeonPortal()
    {
        if (GameManager._sharedIntance._gameMode != GameManager.GameMode.InstantDungeon)
        {
            return;
        }

        // Only inactive portal tiles open, once the player is within 30 along z before one: a
        // portal at z 200 opens when the player passes z 170.
        foreach (Transform tile in GameManager._sharedIntance.GetTileTransform())
        {
            TargetTileController tileCtrl = tile.GetComponent<TargetTileController>();
            if (tileCtrl._tileType == TargetTileController.TileType.Portal)
            {
                if (!tile.gameObject.activeSelf && transform.position.z > tile.position.z - 30f)
                {
                    tile.gameObject.SetActive(true);
                    AudioManager.GetSharedInstance().PlayAudioSource("MonsterPortalOpen");
                }
            }
        }
    }

    public void WaypointState()
    {
        Land();
        _animation.CrossFade("victory");
        // A waypoint plays the victory animation and resumes after 1 second.
        StartCoroutine(ResumeCoroutine(1f, false));
    }

    public void ShrineState(TargetTileController.ShrineType shrineType)
    {
        Land();
        LookAtTarget();

        switch (shrineType)
        {
            case TargetTileController.ShrineType.Attack:
                // The attack shrine lasts 3 fights; fatality, gold and the debuff last 5.
                _attackBonusCount = 3;
                GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetPowerShrine, 1);
                break;
            case TargetTileController.ShrineType.Fatality:
                // The fatality shrine and its debuff replace each other, so at most one of them is
                // in the list.
                _earnedShrineList.Remove(TargetTileController.ShrineType.FatalityDebuff);
                _fatalityBonus = 1.5f;
                _fatalityBonusCount = 5;
                GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetFatalityShrine, 1);
                break;
            case TargetTileController.ShrineType.Gold:
                _isGoldBonus = true;
                _goldBonusCount = 5;
                GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetGoldShrine, 1);
                break;
            case TargetTileController.ShrineType.Xp:
                _isXpBonus = true;
                // The xp shrine sets no charge count, unlike the others.
                _xpBonus = 2f;
                break;
            case TargetTileController.ShrineType.FatalityDebuff:
                _earnedShrineList.Remove(TargetTileController.ShrineType.Fatality);
                _fatalityBonus = 0.5f;
                _fatalityBonusCount = 5;
                break;
        }

        _earnedShrineList.Remove(shrineType);
        _earnedShrineList.Insert(0, shrineType);
        // Applies the new multiplier: with radius 1, the shrine gives a diameter of 3 and the
        // debuff 1.
        SetFatalityBounds();
        PlayUIController._sharedInstance.SetBuffIconUI(true);
        AudioManager.GetSharedInstance().PlayAudioSource("Shrine Get");

        StartCoroutine(ResumeCoroutine(0.5f, false));
    }

    public void FindChestState(TargetTileController.ChestType chestType)
    {
        Land();
        // Chests collect in the list for the run; dungeon chest achievements count Small
        // separately and every other type as large.
        _earnedChestList.Add(chestType);
        PlayUIController._sharedInstance.PlayGetChestUI(chestType);

        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
        {
            GameDataManager.AddAchievementCount(chestType == TargetTileController.ChestType.Small ?
                GameDataManager.AchievementID.RiverOfFlame_Get_Small_Chest : GameDataManager.AchievementID.RiverOfFlame_Get_Large_Chest, 1);
        }

        StartCoroutine(ResumeCoroutine(0.5f, false));
    }

    public void TicketGetState(int count)
    {
        Land();
        // The ticket count is stored through GameDataManager and the label shows it as "x N".
        GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + count);
        GameUIController._sharedInstance._masterTicketText.text = "x " + GameDataManager.GetTimeTrialCount();
        PlayUIController._sharedInstance.PlayGetMasterTicketUI(count);
        AudioManager.GetSharedInstance().PlayAudioSource("TicketGet");

        StartCoroutine(ResumeCoroutine(0.5f, false));
    }

    // 0: 중앙 (고급 상자), 1~6: 바깥 칸 보상
    public void LandingWheelOfFortune(int landingIndex)
    {
        Land();
        StartCoroutine(WheelOfFortuneCoroutine(landingIndex));
    }

    private IEnumerator WheelOfFortuneCoroutine(int landingIndex)
    {
        // The reward arrives 1.5 seconds after landing, and Resume follows 0.5 seconds later.
        yield return new WaitForSeconds(1.5f);

        // Index 0 gives a Great chest, 2 a Small and 4 a Large chest, 5 one ticket; 1, 3, 6 and
        // any other index give index * 100 gold, so 3 gives 300.
        switch (landingIndex)
        {
            case 0:
                _earnedChestList.Add(TargetTileController.ChestType.Great);
                PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Great);
                break;
            case 2:
            case 4:
                TargetTileController.ChestType chestType = landingIndex == 2 ? TargetTileController.ChestType.Small : TargetTileController.ChestType.Large;
                _earnedChestList.Add(chestType);
                PlayUIController._sharedInstance.PlayGetChestUI(chestType);
                break;
            case 5:
                GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + 1);
                GameUIController._sharedInstance._masterTicketText.text = "x " + GameDataManager.GetTimeTrialCount();
                PlayUIController._sharedInstance.PlayGetMasterTicketUI(1);
                break;
            default:
                int gold = landingIndex * 100;
                GameManager._sharedIntance._goldCount += gold;
                GameDataManager.AddGameData(GameDataManager.GameDataID.Gold, gold);
                PlayUIController._sharedInstance.AddGold(GameManager._sharedIntance._goldCount);
                AudioManager.GetSharedInstance().PlayAudioSource("CoinGet");
                break;
        }
        AudioManager.GetSharedInstance().PlayAudioSource("SpinGet");

        yield return new WaitForSeconds(0.5f);
        Resume(false);
    }

    //*보스 스테이지_____________________________________________________________________________________________________________________________
    public void PortalGetState()
    {
        Land();
        _playerState = PlayerState.EntranceBossStage;
        StartCoroutine(PortalCoroutine());
    }

    private IEnumerator PortalCoroutine()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Teleport");
        // The screen fades out, and the stage is built and the player moved only after 0.5 seconds
        // behind the fade.
        GameUIController._sharedInstance.ScreenFadeInOut(false);
        yield return new WaitForSeconds(0.5f);

        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.Normal)
        {
            // Only normal mode builds the boss stage here, themed after the current background.
            BossStageController._sharedInstance.InitBossStage(BackgroundManager._sharedInstance._backgroundTheme);
        }

        //보스 스테이지 입구로 이동
        transform.position = BossStageController._sharedInstance._entranceTransform.position + new Vector3(0, -1f, 0);
        transform.rotation = Quaternion.identity;
        GameUIController._sharedInstance.ScreenFadeInOut(true);
    }

    public void EntranceInstantDungeon(Vector3 entrancePos)
    {
        // Sets up the boss fight in every mode; only the analytics event below checks for the
        // dungeon.
        _playerState = PlayerState.EntranceBossStage;
        _rigidbody.isKinematic = true;
        transform.position = new Vector3(entrancePos.x, entrancePos.y - 1f, entrancePos.z);
        // The entrance is the revive point until the first floor landing replaces it.
        _revivePos = transform.position;

        GameManager._sharedIntance._isBossStage = true;
        _bossAttackCombo = 0;
        PlayUIController._sharedInstance.SetOnOffMinimap(false);
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM((int)BGM.Boss, 1f);
        GameDataManager.AddAchievementCount(GameDataManager.AchievementID.EnterBossStage, 1);
        if (GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
        {
            UnityEngine.Analytics.Analytics.CustomEvent("Dungeon", new Dictionary<string, object> { { "Entrance Boss Stage", true } });
        }

        BossStageController bossStageCtrl = BossStageController._sharedInstance;
        bossStageCtrl._bossCtrl.gameObject.SetActive(true);
        bossStageCtrl._isDisplayUI = true;
        bossStageCtrl._bossCtrl.BossEntrance(bossStageCtrl.GetBossStandPoint());
        PlayUIController._sharedInstance.SetOnOffBossLeftTurnUI(true);
        PlayUIController._sharedInstance.SetBossLeftTurnUI(0);

        // Input opens 3 seconds after entry.
        StartCoroutine(BossStageWaitInputCoroutine(3f));
    }

    private IEnumerator BossStageWaitInputCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Checked after the delay, since the stage may have ended or the player died while
        // waiting.
        if (BossStageController._sharedInstance._isStageEnd || _playerState == PlayerState.Death)
        {
            yield break;
        }

        SetNextTarget(BossStageController._sharedInstance._bossCtrl.transform);
        // SetNextTarget runs first so SetWaitInput aims at the boss; false gives the short
        // 0.1-second input delay.
        SetWaitInput(false);
        CameraController._sharedInstance.SetWaitInputAngle(null);
    }

    public void LandingFloorState()
    {
        Land();
        _playerState = PlayerState.WaitBossAttackState;
        // Each floor landing becomes the new revive point.
        _revivePos = transform.position;
        LookAtTarget();
    }

    public void AttackToBossState()
    {
        _playerState = PlayerState.AttackToBoss;
        StartCoroutine(AttackToBossCoroutine());
    }

    private IEnumerator AttackToBossCoroutine()
    {
        BossController bossCtrl = BossStageController._sharedInstance._bossCtrl;
        LookAtTarget();

        //연속으로 반격에 성공할수록 공격력이 오름
        int baseAttack = _paramCtrl.GetAttack();
        // Each consecutive hit adds half the base attack: base 20 gives 20, then 30, then 40.
        int attack = (int)(baseAttack * (1f + 0.5f * _bossAttackCombo));
        if (_bossAttackCombo > 0)
        {
            int prevAttack = (int)(baseAttack * (1f + 0.5f * (_bossAttackCombo - 1)));
            // From the second hit on, the UI shows the step from the previous value to the new
            // one, 20 to 30 in that example.
            PlayUIController._sharedInstance.SetOnOffAttackUpUI(true, prevAttack, attack);
            GameDataManager.AddAchievementCount(GameDataManager.AchievementID.GetMultiplePower, 1);
        }
        _bossAttackCombo++;

        _animation.CrossFade("attack");
        AudioManager.GetSharedInstance().PlayAudioSource("AttackNormal");
        TrailOn(true);
        yield return new WaitForSeconds(0.3f);

        PlayUIController._sharedInstance.PlayAttackTextEffect(attack);
        bossCtrl.HitByPlayer(attack);

        yield return new WaitForSeconds(1f);
        TrailOn(false);
        PlayUIController._sharedInstance.SetOnOffAttackUpUI(false);

        // Input reopens only if the stage is still running and nothing, such as a boss hit or
        // death, changed the state during the 1.3 seconds.
        if (!BossStageController._sharedInstance._isStageEnd && _playerState == PlayerState.AttackToBoss)
        {
            SetNextTarget(bossCtrl.transform);
            SetWaitInput(false);
        }
    }

    public void HitByBoss()
    {
        _playerState = PlayerState.HitByBoss;
        // A boss hit breaks the chain, so the next player hit starts again at base attack.
        _bossAttackCombo = 0;

        BossController bossCtrl = BossStageController._sharedInstance._bossCtrl;
        _playerHp = Mathf.Max(0, _playerHp - bossCtrl._attack);
        PlayUIController._sharedInstance.PlayDamageEffect();
        PlayUIController._sharedInstance.PlayDamageTextEffect(bossCtrl._attack);
        PlayUIController._sharedInstance.SetPlayerHp(_paramCtrl.GetHealth(), _playerHp);
        CameraController._sharedInstance.CameraShakeOn(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);

        if (_playerHp <= 0)
        {
            GameDataManager.AddAchievementCount(GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon ?
                GameDataManager.AchievementID.RiverOfFlame_Death_By_Boss : GameDataManager.AchievementID.Death_By_MinosAttack, 1);
            SetDieState(false);
            return;
        }

        //튕겨 올랐다가 서 있던 발판 위로 떨어짐
        _rigidbody.isKinematic = false;
        // With gravity -9.81, an upward speed of 4 rises about 0.82 before falling back.
        _rigidbody.velocity = Vector3.up * 4f;
        _animation.CrossFade("hit");
    }

    public void RecoveryInBossStage()
    {
        Land();
        // Input reopens 0.5 seconds after this landing.
        StartCoroutine(BossStageWaitInputCoroutine(0.5f));
    }

    // 보스 스테이지 종료 (처치 또는 도주): 던전은 결과 화면, 일반 모드는 포탈로 돌아가 이어서 진행
    public void EndBossStage(bool isClear)
    {
        StartCoroutine(EndBossStageCoroutine(isClear));
    }

    private IEnumerator EndBossStageCoroutine(bool isClear)
    {
        bool isDungeon = GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon;
        bool isLevelUp = false;

        if (isClear)
        {
            GameDataManager.AddAchievementCount(isDungeon ? GameDataManager.AchievementID.RiverOfFlame_Clear : GameDataManager.AchievementID.KillMinos, 1);
            // A dungeon clear gives an Epic chest, a normal boss kill a Great chest.
            TargetTileController.ChestType rewardChest = isDungeon ? TargetTileController.ChestType.Epic : TargetTileController.ChestType.Great;
            _earnedChestList.Add(rewardChest);
            PlayUIController._sharedInstance.PlayGetChestUI(rewardChest);

            BossController bossCtrl = BossStageController._sharedInstance._bossCtrl;
            // Boss experience is 50 per boss level: level 4 gives 200.
            isLevelUp = _paramCtrl.AddExp(bossCtrl._bossLevel * 50, bossCtrl._bossLevel);
            PlayUIController._sharedInstance.SetPlayerExp();
        }

        yield return new WaitForSeconds(3f);

        if (isDungeon)
        {
            // Death blocks further input before the game-over screen.
            _playerState = PlayerState.Death;
            CameraController._sharedInstance.SetOnOffCamera(false);
            GameUIController._sharedInstance.ChangeGameOverUI();
            yield break;
        }

        GameUIController._sharedInstance.ScreenFadeInOut(false);
        yield return new WaitForSeconds(0.3f);

        GameManager._sharedIntance._isBossStage = false;
        BossStageController._sharedInstance._bossCtrl.gameObject.SetActive(false);
        Transform portal = GameManager._sharedIntance._bossPortalTile.transform;
        // The player returns on top of the boss portal tile, raised by the stone height.
        transform.position = portal.position + new Vector3(0, TargetTileController._stoneHeight, 0);
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM((int)BGM.Field, 1f);
        PlayUIController._sharedInstance.SetOnOffMinimap(true);
        GameUIController._sharedInstance.ScreenFadeInOut(true);

        _playerState = PlayerState.Landing;
        //레벨업 창이 아직 열려 있으면 보상을 받을 때 이어서 진행
        Resume(isLevelUp && PlayUIController._sharedInstance._levelUpUICtrl.gameObject.activeSelf);
    }

    //*사망_____________________________________________________________________________________________________________________________
    public void SetDieState(bool isFall)
    {
        // Re-entry is refused, so a second cause of death cannot restart the sequence.
        if (_playerState == PlayerState.Death)
        {
            return;
        }

        _playerState = PlayerState.Death;
        _isCharging = false;
        // Stops attack, boss and resume coroutines on this component before DieCoroutine starts
        // below, so only the death sequence keeps running.
        StopAllCoroutines();

        AudioManager.GetSharedInstance().PlayAudioSource(isFall ? "DeathFall" : "Death");
        AudioManager.GetSharedInstance().StopBGM();
        AudioManager.GetSharedInstance().PlayBGM((int)BGM.Die, 1f);
        _animation.CrossFade("death");

        if (isFall)
        {
            GameDataManager.AchievementID fallAchievement = GameDataManager.AchievementID.Death_Fall_InField;
            // A dungeon fall takes precedence over a boss-stage fall; any other fall counts as a
            // field fall.
            if (GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon)
            {
                fallAchievement = GameDataManager.AchievementID.RiverOfFlame_Death_Fall;
            }
            else if (GameManager._sharedIntance._isBossStage)
            {
                fallAchievement = GameDataManager.AchievementID.Death_By_MinosFall;
            }
            GameDataManager.AddAchievementCount(fallAchievement, 1);
        }

        StartCoroutine(DieCoroutine());
    }

    private IEnumerator DieCoroutine()
    {
        // After 1.5 seconds the body is frozen where it has come to rest.
        yield return new WaitForSeconds(1.5f);
        _rigidbody.isKinematic = true;
        _rigidbody.velocity = Vector3.zero;

        switch (GameManager._sharedIntance._gameMode)
        {
            case GameManager.GameMode.Normal:
                // Normal mode shows the record for 2.5 seconds before game over.
                PlayUIController._sharedInstance._myRecordUICtrl.SetOnRecordUI();
                yield return new WaitForSeconds(2.5f);
                GameUIController._sharedInstance.ChangeGameOverUI();
                break;
            case GameManager.GameMode.InstantDungeon:
                // The dungeon offers a revive, passing the handlers for accepting and refusing it.
                GameUIController._sharedInstance._reviveUICtrl.SetOnReviveUIController(ReviveButtonEvent, IgnoreReviveButtonEvent);
                break;
            case GameManager.GameMode.TimeTrial:
                // A time trial death ends the trial the same way as time running out.
                EndTimeTrial();
                break;
        }
    }

    // 던전 부활: 광고 시청 후 마지막 착지 위치에서 다시 시작
    private void ReviveButtonEvent()
    {
        // The first callback restores the player after the ad; the second shows the no-ad popup.
        RewardedAdManager.GetSharedInstace().ShowAd(() =>
        {
            GameUIController._sharedInstance._reviveUICtrl.SetOffReviveUI();
            transform.position = _revivePos;
            _playerHp = _paramCtrl.GetHealth();
            PlayUIController._sharedInstance.SetPlayerHp(_playerHp, _playerHp);
            AudioManager.GetSharedInstance().StopBGM();
            AudioManager.GetSharedInstance().PlayBGM(GameManager._sharedIntance._isBossStage ? (int)BGM.Boss : (int)BGM.Field, 1f);
            _playerState = PlayerState.Landing;

            // In the boss stage input reopens on its own after 0.5 seconds; elsewhere GameManager
            // sets the next target.
            if (GameManager._sharedIntance._isBossStage)
            {
                StartCoroutine(BossStageWaitInputCoroutine(0.5f));
            }
            else
            {
                GameManager._sharedIntance.SetTarget(false);
            }
        }, () =>
        {
            GameUIController._sharedInstance._popupUICtrl.SetOnOkPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TITLE"), LocalizationManager.GetSharedInstance().GetLocalizedString("POPUP_NOADV_TEXT"));
        });
    }

    private void IgnoreReviveButtonEvent()
    {
        GameUIController._sharedInstance.ChangeGameOverUI();
    }

    // 타임트라이얼 종료: 기록 전송 후 기록 화면
    private void EndTimeTrial()
    {
        if (_isTimeTrialEnd)
        {
            return;
        }

        // Set first, so a later check in Update or a death cannot run this a second time.
        _isTimeTrialEnd = true;
        _playerState = PlayerState.Death;
        _isCharging = false;
        //진행 중이던 전투도 여기서 끝남
        StopAllCoroutines();
        //기록은 마지막으로 착지한 위치까지
        _rigidbody.isKinematic = true;
        transform.position = _revivePos;
        // The record sends the z of the revive point as the distance, with the duration and attack
        // counts.
        AuthorizeManager.GetSharedInstance().AddTimeTrialRank(transform.position.z, _timeTrialDuration, _normalAttackCnt, _fatalityCnt, _haymakerCnt);
        PlayUIController._sharedInstance._myRecordUICtrl.SetOnTimeTrialRecordUI();
    }

    //*튜토리얼_____________________________________________________________________________________________________________________________
    public void ClearTutorial(bool isEmptyTile, bool isFatality)
    {
        Land();

        //겨눈 발판이 아닌 곳에 착지하면 떨어진 것과 같이 그 단계를 다시 시도
        if (_nextTargetTransform != _aimTargetTransform)
        {
            // The tile index goes back to where the jump started, and the progress UI is refreshed
            // before the retry.
            _currTileIndex = _aimFromTileIndex;
            PlayUIController._sharedInstance.SetProgressUI();
            SetTutorialDieState();
            return;
        }

        // An empty tile needs no fight, so the tutorial simply moves on.
        if (isEmptyTile)
        {
            GameManager._sharedIntance.ProgressTutorial();
            return;
        }

        StartCoroutine(TutorialAttackCoroutine(isFatality));
    }

    private IEnumerator TutorialAttackCoroutine(bool isFatality)
    {
        MonsterController monsterCtrl = _nextTargetTransform.GetComponent<MonsterController>();
        LookAtTarget();

        if (GameManager._sharedIntance._tutorialPhase == GameManager.TutorialPhase.NormalAttackPhase)
        {
            //일반 공격: 서로 한 번씩 공격 (공격 설명 후 다음 단계)
            GameManager._sharedIntance.ProgressTutorial();
            _animation.CrossFade("attack");
            AudioManager.GetSharedInstance().PlayAudioSource("AttackNormal");
            // Damage stops 1 short of the monster's hp so it survives this hit: hp 30 and attack
            // 50 give 29.
            int damage = Mathf.Min(_paramCtrl.GetAttack(), monsterCtrl._hp - 1);
            monsterCtrl.HitByPlayer(damage);
            PlayUIController._sharedInstance.PlayAttackTextEffect(damage);
            yield return new WaitForSeconds(0.4f);
            monsterCtrl.PlayAttack();
            // Player hp floors at 1, so this counterattack cannot kill.
            _playerHp = Mathf.Max(1, _playerHp - monsterCtrl._attack);
            PlayUIController._sharedInstance.PlayDamageEffect();
            PlayUIController._sharedInstance.PlayDamageTextEffect(monsterCtrl._attack);
            PlayUIController._sharedInstance.SetPlayerHp(_paramCtrl.GetHealth(), _playerHp);
            yield break;
        }

        if (isFatality)
        {
            _animation.CrossFade("fatality");
            AudioManager.GetSharedInstance().PlayAudioSource("FatalitySwing");
            PlayUIController._sharedInstance.PlayFatalityTextEffect(monsterCtrl.transform.position, false);
            yield return new WaitForSeconds(0.3f);
            AudioManager.GetSharedInstance().PlayAudioSource("FatalityEffect");
            PlayUIController._sharedInstance.PlayAttackTextEffect(monsterCtrl._hp);
            monsterCtrl.Die();
            // The tutorial advances only after the kill, 0.3 seconds into the swing.
            GameManager._sharedIntance.ProgressTutorial();
            yield break;
        }

        //페이탈리티 실패: 일반 공격을 주고받은 뒤 다시 시도
        _animation.CrossFade("attack");
        AudioManager.GetSharedInstance().PlayAudioSource("AttackNormal");
        yield return new WaitForSeconds(0.4f);
        monsterCtrl.PlayAttack();
        PlayUIController._sharedInstance.PlayDamageEffect();
        yield return new WaitForSeconds(0.6f);
        // RetryTutorial runs 1 second after the failed swing.
        GameManager._sharedIntance.RetryTutorial();
    }

    public void SetTutorialDieState()
    {
        if (_playerState == PlayerState.Death)
        {
            return;
        }

        // Unlike SetDieState, this leaves coroutines, music and achievements alone and hands
        // control back to the tutorial after 1 second.
        _playerState = PlayerState.Death;
        _isCharging = false;
        AudioManager.GetSharedInstance().PlayAudioSource("DeathFall");
        StartCoroutine(TutorialDieCoroutine());
    }

    private IEnumerator TutorialDieCoroutine()
    {
        yield return new WaitForSeconds(1f);
        GameManager._sharedIntance.RetryTutorial();
    }

    public void ReviveTutorialDieState()
    {
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        // Clears Death directly, since the guard in SetWaitInput would otherwise keep input
        // closed.
        _playerState = PlayerState.Landing;
        _animation.CrossFade("idle");
    }
}
