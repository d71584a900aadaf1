/*
 * Drives the Minotaur boss through its entrance, charge attack, stun loop, hits, escape and death,
 * using legacy Animation clips, iTween moves and coroutines. BossEntrance must be called first. It
 * picks the boss level from the game mode or from the player's tile index, derives HP and attack
 * from the growth constants, and starts the entrance. Attack advances the shared boss-stage turn
 * and charges the player. HitByPlayer either starts a stun loop or, at zero HP, clears the stage
 * and sinks the body. The stun loop is always started by its name string, so Attack and Runaway
 * can stop it by that name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossController : MonoBehaviour {
	/// <summary>
	/// Zero means unset; outside Instant Dungeon, BossEntrance computes a level only when this is
	/// zero.
	/// </summary>
	public int _bossLevel;
	public int _hp;
	public int _maxHp;
    public int _attack;
	public long _exp;
	public string _name;

	public Collider _attackCollider;

	private Animation _animation;
	/// <summary>
	/// Alternates between 2 and 3 to pick skill_02 or skill_03 for each stun cycle.
	/// </summary>
	private int _stunAniIndex = 2;
    
	void Awake()
    {
		_animation = GetComponent<Animation>();
	}
    
	void Start() {}

    /// <summary>
    /// Multiplies the first start HP by the growth rate level-1 times, then truncates; a level of 1
    /// or lower returns the start value. Example: start 100 and rate 1.1 at level 3 give 121.
    /// </summary>
    int GetMonsterHp(int level)
    {        
        float hp = Constants._monsterStartHp [0];
        for(int i = 0; i < level - 1; i++)
        {
            hp *= Constants._monsterHpGrowthRate;
        }
        return (int)hp;
    }

    int GetMonsterAttack(int level)
    {        
		float atk = Constants._monsterStartAp [0];
		for(int i = 0; i < level - 1; i++)
		{
			atk *= Constants._monsterApGrowthRate;
		}
		return (int)atk;
    }
        
	public void BossEntrance(Transform target) {
		// If in Instant Dungeon always use player boss level
		if (GameManager._sharedIntance._gameMode == GameManager.GameMode.InstantDungeon) {
			// Rounds the character level up to a multiple of 5: level 7 gives 10, and level 5
			// stays 5.
			_bossLevel = ((PlayerController._sharedInstance._paramCtrl._characterLevel - 1) / 5 + 1) * 5;
			_name = LocalizationManager.GetSharedInstance().GetLocalizedString("MONSTER_MINOTAURS_THEME1");
		} else {
			_name = LocalizationManager.GetSharedInstance().GetLocalizedString("MONSTER_MINOTAURS_THEME0");

			// Calculate boss level
			if(_bossLevel == 0)
			{
				int currTileIndex = 0;
				int bossLevelTileIndex = 0;
				int currBossLevel = 0;

				// The gaps between boss tiles grow 5, 6, 7 and so on, and the loop counts those
				// steps until it reaches the player's tile. Example: tile 12 passes 5 and 11 and
				// stops at 18, giving a count of 3.
				for(int i = PlayerController._sharedInstance._currTileIndex; i > currTileIndex; )
				{
					currTileIndex += 5 + currBossLevel;
					bossLevelTileIndex++;
					currBossLevel = bossLevelTileIndex;
				}

				// Rounds the count down to a multiple of 5 and adds 5, so 3 gives 5 and 7 gives
				// 10.
				_bossLevel = bossLevelTileIndex / 5 * 5 + 5;
			}
        
		}

		if(_bossLevel >= 100)
			_bossLevel = 100;

		// The boss has 5.5 times the HP of a regular monster at its level, and 1.8 times the
		// attack below.
		_maxHp = (int)(GetMonsterHp(_bossLevel) * 5.5f);
		// HP is reset only when it is zero, so a nonzero value set before this call is kept.
		if(_hp == 0)
		{
			_hp = _maxHp;
		}

		_attack = (int)(GetMonsterAttack(_bossLevel) * 1.8f);

		// The attack collider stays off until the charge in AttackCoroutine, so only that charge
		// breaks floor tiles.
		_attackCollider.enabled = false;
		StartCoroutine(BossEntranceCoroutine(target));
	}

	IEnumerator BossEntranceCoroutine(Transform target)
    {
		iTween.MoveTo(gameObject, iTween.Hash("position", target.position, "time", 1.0f, "easetype", iTween.EaseType.easeInQuad));

		// Starts the clip 1.5 seconds in. The waits below total 3 seconds before the boss idles
		// and turns toward the player at its own height.
		AnimationState state = _animation["skill_01"];
		state.time = 1.5f;
		_animation.Play ("skill_01");

		yield return new WaitForSeconds (0.6f);
		AudioManager.GetSharedInstance ().PlayAudioSource ("Minotaur Entrance");

		yield return new WaitForSeconds (1.4f);
		_animation.CrossFade ("normal_01", 0.2f);

		yield return new WaitForSeconds (1.0f);
		_animation.CrossFade ("idle");

		iTween.LookTo (gameObject, new Vector3 (PlayerController._sharedInstance.transform.position.x, transform.position.y, PlayerController._sharedInstance.transform.position.z), 0.5f);
	}
    
	public void Attack()
	{
		BossStageController._sharedInstance._bossStageTurn++;
		PlayUIController._sharedInstance.SetBossLeftTurnUI (BossStageController._sharedInstance._bossStageTurn);

		// Stopping by name works only because the stun loop is always started with its name
		// string.
		StopCoroutine ("BossStunCoroutine");
		StartCoroutine(AttackCoroutine());
	}
    
	IEnumerator AttackCoroutine()
    {
        //Go to target
        Vector3 playerPos = PlayerController._sharedInstance.transform.position;
        playerPos = new Vector3 (playerPos.x, 0, playerPos.z);

		// The charge target is 2 units short of the player on the boss's side, at height 0.
		Vector3 targetPos = playerPos + (transform.position - playerPos).normalized * 2f;

		iTween.LookTo (gameObject, targetPos, 0.3f);
        
		yield return new WaitForSeconds (0.5f);
		AudioManager.GetSharedInstance ().PlayAudioSource ("Minotaur Attack");
		_animation.CrossFade ("skill_01");

		yield return new WaitForSeconds (2f);
		_attackCollider.enabled = true;
        
        //Attack to target
		iTween.MoveTo (gameObject, iTween.Hash
                    ("position", targetPos,
                        "time", 0.5f,
                        "easetype", iTween.EaseType.linear.ToString(),
                        "name", "BossAttack"));

		yield return new WaitForSeconds (0.5f);
		_attackCollider.enabled = false;

		// If the player has not landed safely, the charge hits them; otherwise the player switches
		// to attacking the boss unless already in that state.
		if (!BossStageController._sharedInstance._isSafeLanding) {
			PlayerController._sharedInstance.HitByBoss ();
		} else {
			if (PlayerController._sharedInstance._playerState != PlayerController.PlayerState.AttackToBoss) {
				PlayerController._sharedInstance.AttackToBossState();
			}
		}

		_animation.CrossFade ("idle");
	}

	void OnTriggerEnter (Collider coll)
	{
		// While the collider is on during a charge, each floor tile it touches gets a crash
		// effect, destroyed after 3 seconds, plus a camera shake, and is then removed through
		// BossStageController.
		if (coll.tag == "BossStageFloor") {
			GameObject destoryEffect = (GameObject)Instantiate(Resources.Load("Prefab/Effect/FloorCrashEffect"));
			destoryEffect.transform.position = coll.transform.position + new Vector3(0, 2.5f, 0);
			CameraController._sharedInstance.CameraShakeOn (new Vector3(0.3f, 0.3f, 0.3f), 0.3f);

			Destroy(destoryEffect, 3);
			BossStageController._sharedInstance.DestroyFloor (coll.gameObject);
		}
	}
        
	/// <summary>
	/// Plays a stun clip from 6 seconds in, flips the clip for next time, and restarts itself by
	/// name after 0.75 seconds. It loops until stopped by name or by StopAllCoroutines.
	/// </summary>
	IEnumerator BossStunCoroutine()
	{
		AnimationState state = _animation ["skill_0" + _stunAniIndex];
		state.time = 6;
		_animation.CrossFade ("skill_0" + _stunAniIndex, 0.3f);

		_stunAniIndex = _stunAniIndex == 2 ? 3 : 2;

		yield return new WaitForSeconds (0.75f);
		StartCoroutine ("BossStunCoroutine");
	}
    
	public void HitByPlayer(int damage)
	{
		_hp -= damage;

		// HP is clamped at 0. Both branches play the death clip and push the boss 3 units back,
		// but only this branch clears the stage.
		if (_hp <= 0) {
			_hp = 0;

			GetComponent<Animation>().CrossFade("death_01", 0.3f);
			AudioManager.GetSharedInstance ().PlayAudioSource ("Minotaur Kill");
            
			Vector3 targetPos = transform.position + -transform.forward * 3f;
			iTween.MoveTo (gameObject, iTween.Hash(
				"position", targetPos,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear.ToString()));
			        
			GameUIController._sharedInstance._questUICtrl.ProcessQuestClear (GameManager.QuestType.KillMino, 1);
			BossStageController._sharedInstance.BossStageClear ();

			// Ends any running stun or hit coroutine before the death sequence starts.
			StopAllCoroutines ();
			StartCoroutine (DieCoroutine ());
		} else {
			GetComponent<Animation>().CrossFade("death_01", 0.1f);
			AudioManager.GetSharedInstance ().PlayAudioSource ("Monster Hit" + Random.Range (1, 3));

			Vector3 targetPos = transform.position + -transform.forward * 3f;
			iTween.MoveTo (gameObject, iTween.Hash(
				"position", targetPos,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear.ToString()));

			StartCoroutine (HitByPlayerCoroutine ());
		}
	}
    
	/// <summary>
	/// Lets the knockback play for a second before entering the stun loop.
	/// </summary>
	IEnumerator HitByPlayerCoroutine()
	{
		yield return new WaitForSeconds (1f);
		StartCoroutine ("BossStunCoroutine");
	}
    
	public void Runaway()
	{
		StopCoroutine ("BossStunCoroutine");
		StartCoroutine (RunawayCoroutine());
	}
    
	IEnumerator RunawayCoroutine()
	{
		_animation.CrossFade("normal_01");
		AudioManager.GetSharedInstance ().PlayAudioSource ("Minotaur Escape");

		yield return new WaitForSeconds(1.3f);
		        
		AnimationState state = _animation ["skill_01"];
		state.time = 1.5f;
		_animation.CrossFade("skill_01", 0.5f);

		// Turns the boss to its left, then leaps 15 units along forward plus up, which by then
		// points that way.
		iTween.LookTo (gameObject, transform.position - transform.right, 0.3f);

		yield return new WaitForSeconds(0.5f);
		Vector3 targetPos = transform.position + (transform.forward + transform.up) * 15f;
		iTween.MoveTo (gameObject, iTween.Hash(
			"position", targetPos,
			"time", 1f,
			"easetype", iTween.EaseType.easeOutQuad.ToString()));
    }
    
    /// <summary>
    /// Waits 3 seconds for the death clip, then lowers the boss to local y -5 over one second.
    /// </summary>
    IEnumerator DieCoroutine()
    {
		yield return new WaitForSeconds (3f);
		iTween.MoveTo (gameObject, iTween.Hash ("y", -5, "time", 1f, "easetype", iTween.EaseType.linear.ToString (), "islocal", true));
    }

	void Update()
	{
	}

}
