/*
 * Works out the player's level, gem levels and combat statistics from saved game data and equipped
 * items, and handles gaining experience and levelling up. RefreshParameter reads saved values
 * through GameDataManager and EquipmentInfoManager and fills the arrays that the getters read;
 * Awake runs it once after creating those arrays. AddExp adds experience to the saved data, raises
 * the level by at most one per call, and starts a coroutine that finishes the level-up UI after
 * three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class PlayerParameterController : MonoBehaviour
{
	/// <summary>
	/// Several names share values: TotalStat equals GetChance, Hp equals Health, StandardAtk equals
	/// Attack, and IncreaseAttack is 11.
	/// </summary>
	public enum StatType
	{
		Health,
		Attack,
		Fatality,
		HpStolen,
		HealthRegen,
		GoldBoost,
		XpBoost,
		AdditionalHealth,
		AdditionalAttack,
		GetChance,
		Name,
		TotalStat = GetChance,
		Hp = Health,
		StandardAtk = Attack,
		IncreaseAttack = Name + 1,
		IncreaseDefense
	}

	public int _characterLevel;
	public int _characterAttack;
	public long _exp;

	/// <summary>
	/// These three arrays are indexed by the first three stat types (Health, Attack, Fatality);
	/// _statistics covers Health through GetChance.
	/// </summary>
	public int[] _statPoint;
	public float[] _pointPlusStat;
	public float[] _statistics;

	public int _remainStatPoint;
	public int[] _gemLevel;

	void Awake()
	{
		_statPoint = new int[3];
		_pointPlusStat = new float[3];
		_statistics = new float[10];
		_gemLevel = new int[5];
		RefreshParameter();
	}

	public void RefreshParameter()
	{
		_exp = (long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp);
		// Scans from the highest level down, so the first threshold met sets the level; below
		// every threshold the previous level is kept.
		for(int i = Constants._levelLimit - 1; i >= 0; --i)
		{
			if(_exp >= Constants._requiredExp[i])
			{
				_characterLevel = i + 1;
				break;
			}
		}

		for(int i = 0; i < 5; ++i)
		{
			int gemCount = GameDataManager.GetTimeTrialGemCount(i);
			int remainCount = 0;
			int max = 0;
			int sum = 0;
			// Each tier costs 8% more, rounded up: 15, then 17, with running totals 15 and 32. A
			// count of 0 gives level 1 and a count of 20 gives level 2.
			while(gemCount >= sum)
			{
				max = (max == 0) ? 15 : Mathf.CeilToInt(max * 1.08f);
				++remainCount;
				sum += max;
			}

			_gemLevel[i] = remainCount;
		}

		for(int i = 0; i < _statistics.Length; ++i)
		{
			_statistics[i] = Constants._defaultStat[i];
			if(i < 3)
			{
				// Stat points are read from the three data IDs that follow on from HealthPoint.
				int statPointBase = (int)GameDataManager.GameDataID.HealthPoint;
				_statPoint[i] = (int)GameDataManager.GetGameData((GameDataManager.GameDataID)(statPointBase + i));
				_pointPlusStat[i] = _statPoint[i] * Constants._statIncreaseValue[i];
				_statistics[i] += _pointPlusStat[i];
			}

			float equipmentStat = 0.0f;
			// Adds this stat's value from each of the four equipment slots.
			for(int j = 0; j < 4; ++j)
			{
				int equipmentIndex = GameDataManager.GetEquipmentIndex((PlayerCostumeController.EquipmentType)j);
				int equipmentLevel = GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)j, equipmentIndex);
				float stat = EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo((PlayerCostumeController.EquipmentType)j, equipmentIndex, equipmentLevel, (StatType)i);
				equipmentStat += stat;
			}

			switch((StatType)i)
			{
			case StatType.Fatality:
				// Fatality is a percentage of its default: a default of 2 with a bonus of 10 gives
				// 2.2.
				_statistics[i] = Constants._defaultStat[i] * (1 + (_pointPlusStat[i] + equipmentStat) * 0.01f);
				break;
			case StatType.AdditionalAttack:
				// Attack has a lower index, so it already holds its points and equipment before
				// this multiplier is applied.
				_statistics[(int)StatType.Attack] *= 1 + equipmentStat * 0.01f;
				break;
			case StatType.AdditionalHealth:
				_statistics[(int)StatType.Health] += equipmentStat;
				break;
			default:
				_statistics[i] += equipmentStat;
				break;
			}
		}

		// Each level of gem 3 adds 2% attack, rounded up.
		_statistics[(int)StatType.Attack] = Mathf.Ceil(_statistics[(int)StatType.Attack] * (1 + _gemLevel[3] * 2 * 0.01f));
		// Three stat points are earned for each level above 1, less the points already spent.
		_remainStatPoint = (_characterLevel - 1) * 3 - _statPoint[0] - _statPoint[1] - _statPoint[2];
	}

	public int GetHealth()
	{
		return (int)_statistics[(int)StatType.Health];
	}

	public int GetAttack()
	{
		return (int)_statistics[(int)StatType.Attack];
	}

	public float GetFatalityDiameter()
	{
		return _statistics[(int)StatType.Fatality];
	}

	public float GetGoldBoost()
	{
		return _statistics[(int)StatType.GoldBoost];
	}

	public float GetHpStolen()
	{
		return _statistics[(int)StatType.HpStolen];
	}

	public int GetHpRegen()
	{
		return (int)_statistics[(int)StatType.HealthRegen];
	}

	public bool AddExp(long exp, int monsterLevel)
	{
		if(GameManager._sharedIntance._gameMode == GameManager.GameMode.TimeTrial)
			return false;

		// Lower-level monsters give less experience: a level 10 player killing a level 8 monster
		// gets exp/3, using integer division.
		long addExp = (monsterLevel >= _characterLevel) ? exp : exp / (_characterLevel + 1 - monsterLevel);
		// XpBoost is a percentage, so 100 exp with a boost of 20 gives 120.
		addExp += (long)(addExp * _statistics[(int)StatType.XpBoost] * 0.01f);
		GameDataManager.AddGameData(GameDataManager.GameDataID.PlayerExp, addExp);

		// _requiredExp[_characterLevel] is the threshold for the next level. At the level cap,
		// experience is clamped to it instead.
		if((long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp) >= Constants._requiredExp[_characterLevel])
		{
			if(_characterLevel == Constants._levelLimit)
			{
				GameDataManager.SetGameData(GameDataManager.GameDataID.PlayerExp, Constants._requiredExp[_characterLevel]);
				return false;
			}
			
			_characterLevel++;
			Analytics.CustomEvent("Game", new Dictionary<string, object>
			                      {
				{"Level Up", "Lv." + _characterLevel}
			});

			AudioManager.GetSharedInstance().PlayAudioSource("LevelUp");
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/Effect/LevelUp"));
			obj.transform.position = transform.position;
			
			// Refills HP to the current health value.
			PlayerController._sharedInstance._playerHp = GetHealth();
			PlayUIController._sharedInstance.SetPlayerHp(PlayerController._sharedInstance._playerHp, PlayerController._sharedInstance._playerHp);
			Destroy(obj, 5);

			// The back button stays disabled until the coroutine turns it back on.
			AndroidBackButtonManager._sharedInstance._isEnabled = false;
			PlayUIController._sharedInstance.SetOnOffLevelUpPopupUI(true, _characterLevel); 
			StartCoroutine(SetOnLevelUpUICoroutine());
			return true;
		}

		return false;
	}

	/// <summary>
	/// After three seconds, swaps the popup for the level-up UI.
	/// </summary>
	IEnumerator SetOnLevelUpUICoroutine()
	{
		yield return new WaitForSeconds(3);
		AndroidBackButtonManager._sharedInstance._isEnabled = true;
		PlayUIController._sharedInstance._levelUpUICtrl.SetOnOffLevelUpUI(true);
		PlayUIController._sharedInstance.SetOnOffLevelUpPopupUI(false, _characterLevel); 
	}
}
