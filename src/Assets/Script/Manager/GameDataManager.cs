/*
 * Reads and writes saved player progress and settings in Unity's PlayerPrefs, with long and bool
 * values going through the PlayerPrefsX helper. Each stored key is the name of a GameDataID or
 * AchievementID member, sometimes followed by a number such as a quest slot, an equipment index or
 * a gem index, so "WeaponLevel" with index 3 becomes "WeaponLevel3". The generic SetGameData,
 * AddGameData and GetGameData pass values boxed as object and accept only a listed subset of IDs.
 * The other data has typed getter and setter pairs. Each getter supplies a default that is
 * returned when the key has never been written.
 */
using UnityEngine;

/// <summary>
/// The class has no fields and every member is static, so all shared state lives in PlayerPrefs and
/// any caller in any scene reads the same values.
/// </summary>
public class GameDataManager
{
    /// <summary>
    /// Keys are built with ToString(), so renaming a member changes its key and leaves earlier
    /// saved values unread; the members' integer values are never stored, so reordering them does
    /// not affect saved data.
    /// </summary>
    public enum GameDataID
    {
        /// <summary>
        /// The two recharge times are stored as strings, and their getter returns "0" when nothing
        /// was saved.
        /// </summary>
        FreeGoldRechargeTime, FreeChestRechargeTime, FreeChestGetCount,
        WaypointDistance, WaypointPos, WaypointLevel,
        /// <summary>
        /// Each Index key holds one number per equipment type, while each Level key is suffixed
        /// with an item index so every item has its own level.
        /// </summary>
        WeaponIndex, HelmIndex, UpperArmorIndex, LowerArmorIndex,
        WeaponLevel, HelmLevel, UpperArmorLevel, LowerArmorLevel,
        /// <summary>
        /// Like the Level keys, these flags are stored per item, with the item index appended to
        /// the name.
        /// </summary>
        IsWeaponNew, IsHelmNew, IsUpperArmorNew, IsLowerArmorNew,
        Gold, PlayerExp, HealthPoint, AttackPoint, FatalityPoint,
        /// <summary>
        /// QuestRefreshTime, QuestType, QuestClearCount and QuestRequiredCount get a quest slot
        /// index appended; QuestMonsterType gets the integer of a GameManager.QuestType instead.
        /// </summary>
        QuestRefreshTime, QuestType, QuestClearCount, QuestRequiredCount, QuestMonsterType, QuestShrineType, ReachStepStoneQuestTargetIndex,
        IsTutorialClear, IsRating, BestScore, SelectedLanguageCode,
        IsRegisterNotification, IsClearNotification,
        ShareKey, QuestReceiveCount, InterstitialAdCoolTime,
        TimeTrialBestScore, TimeTrialCount, SelectedMode, TimeTrialSeason, TimeTrialGemCount, IsPushNotificationOn,
        QuestSkipTime, MasterTicketAdTime, IsTimeTrialGemLevelUp
    }

    /// <summary>
    /// Achievement counters use these names directly as PlayerPrefs keys, in the same key space as
    /// GameDataID, so a member named like a GameDataID member would share its stored value.
    /// </summary>
    public enum AchievementID
    {
        KillGoblin,
        KillFrog,
        KillSkeleton,
        EnterBossStage,
        KillMinos,
        GetPowerShrine,
        GetFatalityShrine,
        GetHealthShrine,
        GetGoldShrine,
        SuccessFatality,
        SuccessHaymaker,
        SuccessNormalAttack,
        Death_Fall_InField,
        Death_By_Goblin,
        Death_By_Frog,
        Death_By_Skeleton,
        Jump,
        EarnedGold,
        Death_By_MinosAttack,
        Death_By_MinosFall,
        GetMultiplePower,
        BuyLargeChest,
        Reset,
        GetFreeLargeChest,
        GetFreeGoldChestFromAd,
        GetXpBuffFromAd,
        RiverOfFlame_Death_Fall,
        RiverOfFlame_Death_By_Monster,
        RiverOfFlame_Death_By_Boss,
        RiverOfFlame_Clear,
        RiverOfFlame_Get_Small_Chest,
        RiverOfFlame_Get_Large_Chest,
    }
    /// <summary>
    /// The value is unboxed with an exact cast, so its runtime type must match the branch: a boxed
    /// int passed for PlayerExp, or a boxed long passed for Gold, throws InvalidCastException
    /// before anything is written.
    /// </summary>
    public static void SetGameData(GameDataID dataId, object value)
    {
        switch (dataId)
        {
            // Strings are stored as given; GetGameData returns "0" for these IDs when they are
            // unset.
            case GameDataID.FreeGoldRechargeTime:
            case GameDataID.FreeChestRechargeTime:
                {
                    PlayerPrefs.SetString(dataId.ToString(), (string)value);
                    break;
                }
            // PlayerExp is the only ID here kept as a long, so callers must pass a long, for
            // example 100L rather than 100.
            case GameDataID.PlayerExp:
                {
                    PlayerPrefsX.SetLong(dataId.ToString(), (long)value);
                    break;
                }
            // The equipment Index IDs can be set here as well as through SetEquipmentIndex,
            // because both write the same key.
            case GameDataID.FreeChestGetCount:
            case GameDataID.WaypointDistance:
            case GameDataID.WaypointPos:
            case GameDataID.WaypointLevel:
            case GameDataID.WeaponIndex:
            case GameDataID.HelmIndex:
            case GameDataID.UpperArmorIndex:
            case GameDataID.LowerArmorIndex:
            case GameDataID.Gold:
            case GameDataID.HealthPoint:
            case GameDataID.AttackPoint:
            case GameDataID.FatalityPoint:
                {
                    PlayerPrefs.SetInt(dataId.ToString(), (int)value);
                    break;
                }
            // Any other ID, such as BestScore, is only logged and not stored; those values have
            // their own typed setters further down.
            default:
                {
                    Debug.LogError("Wrong Data Id : " + dataId.ToString());
                    break;
                }
        }
    }
    /// <summary>
    /// Reads the current value, adds the given amount and writes the sum back, so the value's boxed
    /// type must match the ID just as in SetGameData.
    /// </summary>
    public static void AddGameData(GameDataID dataId, object value)
    {
        switch (dataId)
        {
            case GameDataID.PlayerExp:
                {
                    // With nothing saved, adding 250L stores 250; a second call adding 50L stores
                    // 300.
                    PlayerPrefsX.SetLong(dataId.ToString(), PlayerPrefsX.GetLong(dataId.ToString(), 0) + (long)value);
                    break;
                }
            // This list is narrower than SetGameData's: the equipment Index IDs cannot be added to
            // and fall to the error branch.
            case GameDataID.Gold:
            case GameDataID.HealthPoint:
            case GameDataID.AttackPoint:
            case GameDataID.FatalityPoint:
            case GameDataID.FreeChestGetCount:
            case GameDataID.WaypointDistance:
            case GameDataID.WaypointPos:
            case GameDataID.WaypointLevel:
                {
                    // The current value comes from GetGameData, so its defaults apply: with no
                    // saved WaypointDistance, adding 5 stores 15 because the default is 10.
                    PlayerPrefs.SetInt(dataId.ToString(), (int)GetGameData(dataId) + (int)value);
                    break;
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    break;
                }
        }
    }
    /// <summary>
    /// Returns a boxed value that callers must unbox to the exact type: string for the recharge
    /// times, long for PlayerExp and int for the rest.
    /// </summary>
    public static object GetGameData(GameDataID dataId)
    {
        switch (dataId)
        {
            case GameDataID.FreeGoldRechargeTime:
            case GameDataID.FreeChestRechargeTime:
                {
                    return PlayerPrefs.GetString(dataId.ToString(), "0");
                }
            case GameDataID.PlayerExp:
                {
                    return PlayerPrefsX.GetLong(dataId.ToString(), 0);
                }
            // WaypointPos, WaypointDistance and WaypointLevel each have a separate case so they
            // can have their own defaults; only WaypointDistance departs from 0.
            case GameDataID.WaypointPos:
                {
                    return PlayerPrefs.GetInt(dataId.ToString(), 0);
                }
            case GameDataID.WaypointDistance:
                {
                    // A never-saved WaypointDistance reads as 10, and AddGameData starts counting
                    // from that value.
                    return PlayerPrefs.GetInt(dataId.ToString(), 10);
                }
            case GameDataID.WaypointLevel:
                {
                    return PlayerPrefs.GetInt(dataId.ToString(), 0);
                }
            case GameDataID.FreeChestGetCount:
            case GameDataID.WeaponIndex:
            case GameDataID.HelmIndex:
            case GameDataID.UpperArmorIndex:
            case GameDataID.LowerArmorIndex:
            case GameDataID.Gold:
            case GameDataID.HealthPoint:
            case GameDataID.AttackPoint:
            case GameDataID.FatalityPoint:
                {
                    return PlayerPrefs.GetInt(dataId.ToString(), 0);
                }
            // Returning null means a caller that unboxes the result to int or long gets a
            // NullReferenceException for an unsupported ID.
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    return null;
                }
        }
    }

    /// <summary>
    /// Looks up the per-item level key for the given equipment type. When no level was saved, item
    /// 0 of every type reads as level 1 and any other index reads as 0. For example, with empty
    /// prefs, Helm index 0 gives 1 and Helm index 4 gives 0.
    /// </summary>
    public static int GetEquipmentLevel(PlayerCostumeController.EquipmentType equipmentType, int index)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    // The key is the level name plus the item index, for example "WeaponLevel2"
                    // for index 2.
                    return PlayerPrefs.GetInt(GameDataID.WeaponLevel.ToString() + index, (index == 0) ? 1 : 0);
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    return PlayerPrefs.GetInt(GameDataID.HelmLevel.ToString() + index, (index == 0) ? 1 : 0);
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    return PlayerPrefs.GetInt(GameDataID.UpperArmorLevel.ToString() + index, (index == 0) ? 1 : 0);
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    return PlayerPrefs.GetInt(GameDataID.LowerArmorLevel.ToString() + index, (index == 0) ? 1 : 0);
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    return 0;
                }
        }
    }

    /// <summary>
    /// Stores which item index is equipped for the given type, writing the same keys that
    /// SetGameData and GetGameData use for the Index IDs.
    /// </summary>
    public static void SetEquipmentIndex(PlayerCostumeController.EquipmentType equipmentType, int index)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    PlayerPrefs.SetInt(GameDataID.WeaponIndex.ToString(), index);
                    break;
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    PlayerPrefs.SetInt(GameDataID.HelmIndex.ToString(), index);
                    break;
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    PlayerPrefs.SetInt(GameDataID.UpperArmorIndex.ToString(), index);
                    break;
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    PlayerPrefs.SetInt(GameDataID.LowerArmorIndex.ToString(), index);
                    break;
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    break;
                }
        }
    }

    /// <summary>
    /// No default is passed, so PlayerPrefs.GetInt returns 0 for an unset key, which matches the 0
    /// that GetGameData gives for the same keys.
    /// </summary>
    public static int GetEquipmentIndex(PlayerCostumeController.EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    return PlayerPrefs.GetInt(GameDataID.WeaponIndex.ToString());
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    return PlayerPrefs.GetInt(GameDataID.HelmIndex.ToString());
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    return PlayerPrefs.GetInt(GameDataID.UpperArmorIndex.ToString());
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    return PlayerPrefs.GetInt(GameDataID.LowerArmorIndex.ToString());
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    return 0;
                }
        }
    }

    /// <summary>
    /// Writes the keys read by GetEquipmentLevel; storing 0 for item 0 overrides its default of 1.
    /// </summary>
    public static void SetEquipmentLevel(PlayerCostumeController.EquipmentType equipmentType, int index, int level)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    PlayerPrefs.SetInt(GameDataID.WeaponLevel.ToString() + index, level);
                    break;
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    PlayerPrefs.SetInt(GameDataID.HelmLevel.ToString() + index, level);
                    break;
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    PlayerPrefs.SetInt(GameDataID.UpperArmorLevel.ToString() + index, level);
                    break;
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    PlayerPrefs.SetInt(GameDataID.LowerArmorLevel.ToString() + index, level);
                    break;
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    break;
                }
        }
    }

    /// <summary>
    /// Reads the per-item new flag through PlayerPrefsX, returning false for items that were never
    /// flagged.
    /// </summary>
    public static bool GetIsNewEquipment(PlayerCostumeController.EquipmentType equipmentType, int index)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    return PlayerPrefsX.GetBool(GameDataID.IsWeaponNew.ToString() + index, false);
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    return PlayerPrefsX.GetBool(GameDataID.IsHelmNew.ToString() + index, false);
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    return PlayerPrefsX.GetBool(GameDataID.IsUpperArmorNew.ToString() + index, false);
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    return PlayerPrefsX.GetBool(GameDataID.IsLowerArmorNew.ToString() + index, false);
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    return false;
                }
        }
    }

    /// <summary>
    /// Uses the same per-item keys as GetIsNewEquipment, so setting false clears the flag for that
    /// one item only.
    /// </summary>
    public static void SetIsNewEquipment(PlayerCostumeController.EquipmentType equipmentType, int index, bool isNew)
    {
        switch (equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                {
                    PlayerPrefsX.SetBool(GameDataID.IsWeaponNew.ToString() + index, isNew);
                    break;
                }
            case PlayerCostumeController.EquipmentType.Helm:
                {
                    PlayerPrefsX.SetBool(GameDataID.IsHelmNew.ToString() + index, isNew);
                    break;
                }
            case PlayerCostumeController.EquipmentType.UpperArmor:
                {
                    PlayerPrefsX.SetBool(GameDataID.IsUpperArmorNew.ToString() + index, isNew);
                    break;
                }
            case PlayerCostumeController.EquipmentType.LowerArmor:
                {
                    PlayerPrefsX.SetBool(GameDataID.IsLowerArmorNew.ToString() + index, isNew);
                    break;
                }
            default:
                {
                    Debug.LogError("Wrong Data Id");
                    break;
                }
        }
    }

    /// <summary>
    /// Each quest slot keeps its own refresh time string under the QuestRefreshTime name plus the
    /// slot index.
    /// </summary>
    public static void SetQuestRefreshTime(int questSlotIndex, string refreshTime)
    {
        PlayerPrefs.SetString(GameDataID.QuestRefreshTime.ToString() + questSlotIndex, refreshTime);
    }

    public static string GetQuestRefreshTime(int questSlotIndex)
    {
        // "0" is returned for a slot whose refresh time was never stored.
        return PlayerPrefs.GetString(GameDataID.QuestRefreshTime.ToString() + questSlotIndex, "0");
    }

    /// <summary>
    /// Skip times are kept per slot in the same way as refresh times, under the QuestSkipTime name.
    /// </summary>
    public static void SetQuestSkipTime(int questSlotIndex, string refreshTime)
    {
        PlayerPrefs.SetString(GameDataID.QuestSkipTime.ToString() + questSlotIndex, refreshTime);
    }

    public static string GetQuestSkipTime(int questSlotIndex)
    {
        return PlayerPrefs.GetString(GameDataID.QuestSkipTime.ToString() + questSlotIndex, "0");
    }

    /// <summary>
    /// The charge time is stored under the MasterTicketAdTime key, not under a key named after this
    /// method.
    /// </summary>
    public static void SetFreeMasterTicketChargeTime(string chargeTime)
    {
        PlayerPrefs.SetString(GameDataID.MasterTicketAdTime.ToString(), chargeTime);
    }

    public static string GetFreeMasterTicketChargeTime()
    {
        return PlayerPrefs.GetString(GameDataID.MasterTicketAdTime.ToString(), "0");
    }

    /// <summary>
    /// The quest type is saved as its integer value, so reordering GameManager.QuestType would
    /// change which type earlier saves map to.
    /// </summary>
    public static void SetQuestType(int questSlotIndex, GameManager.QuestType questType)
    {
        PlayerPrefs.SetInt(GameDataID.QuestType.ToString() + questSlotIndex, (int)questType);
    }

    public static GameManager.QuestType GetQuestType(int questSlotIndex)
    {
        // An unset slot reads as 0, which is cast to whichever QuestType member has the value 0.
        return (GameManager.QuestType)PlayerPrefs.GetInt(GameDataID.QuestType.ToString() + questSlotIndex, 0);
    }

    public static void SetQuestClearCount(int questSlotIndex, int clearCount)
    {
        PlayerPrefs.SetInt(GameDataID.QuestClearCount.ToString() + questSlotIndex, clearCount);
    }

    public static int GetQuestClearCount(int questSlotIndex)
    {
        return PlayerPrefs.GetInt(GameDataID.QuestClearCount.ToString() + questSlotIndex, 0);
    }

    public static void SetQuestRequiredCount(int questSlotIndex, int requiredCount)
    {
        PlayerPrefs.SetInt(GameDataID.QuestRequiredCount.ToString() + questSlotIndex, requiredCount);
    }

    public static int GetQuestRequiredCount(int questSlotIndex)
    {
        return PlayerPrefs.GetInt(GameDataID.QuestRequiredCount.ToString() + questSlotIndex, 0);
    }

    /// <summary>
    /// The monster type is stored per quest type rather than per slot, so two slots holding the
    /// same quest type share one stored monster.
    /// </summary>
    public static void SetQuestMonsterType(GameManager.QuestType questType, MonsterController.MonsterType monsterType)
    {
        PlayerPrefs.SetInt(GameDataID.QuestMonsterType.ToString() + (int)questType, (int)monsterType);
    }

    public static MonsterController.MonsterType GetQuestMonsterType(GameManager.QuestType questType)
    {
        // If no value was saved for this quest type, the unsuffixed QuestMonsterType key is read
        // instead, and 0 is used only when that key is also missing.
        return (MonsterController.MonsterType)PlayerPrefs.GetInt(GameDataID.QuestMonsterType.ToString() + (int)questType, PlayerPrefs.GetInt(GameDataID.QuestMonsterType.ToString(), 0));
    }

    /// <summary>
    /// Only one shrine type is stored, with no slot or quest type in the key.
    /// </summary>
    public static void SetQuestShrineType(TargetTileController.ShrineType shrineType)
    {
        PlayerPrefs.SetInt(GameDataID.QuestShrineType.ToString(), (int)shrineType);
    }

    public static TargetTileController.ShrineType GetQuestShrineType()
    {
        return (TargetTileController.ShrineType)PlayerPrefs.GetInt(GameDataID.QuestShrineType.ToString(), 0);
    }

    public static int GetReachStepStoneQuestTargetIndex()
    {
        // Returns 100 when no target index has been saved.
        return PlayerPrefs.GetInt(GameDataID.ReachStepStoneQuestTargetIndex.ToString(), 100);
    }

    public static void SetReachStepStoneQuestTargetIndex(int index)
    {
        PlayerPrefs.SetInt(GameDataID.ReachStepStoneQuestTargetIndex.ToString(), index);
    }

    /// <summary>
    /// Overwrites the counter; AddAchievementCount is the incrementing form.
    /// </summary>
    public static void SetAchievementCount(AchievementID id, int count)
    {
        PlayerPrefs.SetInt(id.ToString(), count);
    }

    public static int GetAchievementCount(AchievementID id)
    {
        return PlayerPrefs.GetInt(id.ToString(), 0);
    }

    /// <summary>
    /// Reads the counter with a default of 0 and writes back the sum, so the first call with amount
    /// 3 stores 3.
    /// </summary>
    public static void AddAchievementCount(AchievementID id, int amount)
    {
        PlayerPrefs.SetInt(id.ToString(), PlayerPrefs.GetInt(id.ToString(), 0) + amount);
    }

    /// <summary>
    /// Booleans here are stored as the ints 1 and 0.
    /// </summary>
    public static void SetIsTutorialClear(bool isClear)
    {
        PlayerPrefs.SetInt(GameDataID.IsTutorialClear.ToString(), (isClear) ? 1 : 0);
    }

    public static bool GetIsTutorialClear()
    {
        // Only a stored 1 counts as true; any other value reads as false.
        return (PlayerPrefs.GetInt(GameDataID.IsTutorialClear.ToString(), 0) == 1) ? true : false;
    }

    public static bool GetIsRating()
    {
        return (PlayerPrefs.GetInt(GameDataID.IsRating.ToString(), 0) == 1) ? true : false;
    }

    public static void SetIsRating(bool isRating)
    {
        PlayerPrefs.SetInt(GameDataID.IsRating.ToString(), (isRating) ? 1 : 0);
    }

    public static int GetBestScore()
    {
        return PlayerPrefs.GetInt(GameDataID.BestScore.ToString(), 0);
    }

    public static void SetBestScore(int score)
    {
        PlayerPrefs.SetInt(GameDataID.BestScore.ToString(), score);
    }

    public static float GetTimeTrialBestScore()
    {
        return PlayerPrefs.GetFloat(GameDataID.TimeTrialBestScore.ToString(), 0f);
    }

    public static void SetTimeTrialBestScore(float distance)
    {
        PlayerPrefs.SetFloat(GameDataID.TimeTrialBestScore.ToString(), distance);
    }

    public static int GetSelectedLanguageIndex()
    {
        // -1 is returned when no language has been stored, so callers can tell an unset value from
        // index 0.
        return PlayerPrefs.GetInt(GameDataID.SelectedLanguageCode.ToString(), -1);
    }

    public static void SetSelectedLanguageIndex(int languageIndex)
    {
        PlayerPrefs.SetInt(GameDataID.SelectedLanguageCode.ToString(), languageIndex);
    }

    public static bool GetIsRegisterNotification()
    {
        // Any nonzero value counts as true here, unlike the getters that compare with 1; the
        // setters write only 0 or 1, so both forms agree on values this class wrote.
        return (PlayerPrefs.GetInt(GameDataID.IsRegisterNotification.ToString(), 0) == 0) ? false : true;
    }

    public static void SetIsRegisterNotification(bool isRegist)
    {
        PlayerPrefs.SetInt(GameDataID.IsRegisterNotification.ToString(), (isRegist) ? 1 : 0);
    }

    public static bool GetIsClearNotification()
    {
        return (PlayerPrefs.GetInt(GameDataID.IsClearNotification.ToString(), 0) == 0) ? false : true;
    }

    public static void SetIsClearNotification(bool isClear)
    {
        PlayerPrefs.SetInt(GameDataID.IsClearNotification.ToString(), (isClear) ? 1 : 0);
    }

    public static string GetShareKey()
    {
        // Returns "USERNAME" until a share key has been stored.
        return PlayerPrefs.GetString(GameDataID.ShareKey.ToString(), "USERNAME");
    }

    public static void SetShareKey(string shareKey)
    {
        PlayerPrefs.SetString(GameDataID.ShareKey.ToString(), shareKey);
    }

    public static int GetQuestReceiveCount()
    {
        return PlayerPrefs.GetInt(GameDataID.QuestReceiveCount.ToString(), 0);
    }

    public static void SetQuestReceiveCount(int count)
    {
        PlayerPrefs.SetInt(GameDataID.QuestReceiveCount.ToString(), count);
    }

    public static int GetInterstitialAdCoolTime()
    {
        // Defaults to 2 when nothing has been saved.
        return PlayerPrefs.GetInt(GameDataID.InterstitialAdCoolTime.ToString(), 2);
    }

    public static void SetInterstitialAdCoolTime(int coolTime)
    {
        PlayerPrefs.SetInt(GameDataID.InterstitialAdCoolTime.ToString(), coolTime);
    }

    public static int GetTimeTrialCount()
    {
        // Defaults to 5 when nothing has been saved.
        return PlayerPrefs.GetInt(GameDataID.TimeTrialCount.ToString(), 5);
    }

    public static void SetTimeTrialCount(int count)
    {
        PlayerPrefs.SetInt(GameDataID.TimeTrialCount.ToString(), count);
    }

    /// <summary>
    /// The stored int is cast to GameMode without a range check, and an unset value gives the
    /// member with value 0.
    /// </summary>
    public static GameManager.GameMode GetSelectedMode()
    {
        int selectedMode = PlayerPrefs.GetInt(GameDataID.SelectedMode.ToString(), 0);
        return (GameManager.GameMode)selectedMode;
    }

    public static void SetSelectedMode(GameManager.GameMode gameMode)
    {
        PlayerPrefs.SetInt(GameDataID.SelectedMode.ToString(), (int)gameMode);
    }

    public static int GetTimeTrialSeason()
    {
        return PlayerPrefs.GetInt(GameDataID.TimeTrialSeason.ToString(), 0);
    }

    public static void SetTimeTrialSeason(int season)
    {
        PlayerPrefs.SetInt(GameDataID.TimeTrialSeason.ToString(), season);
    }

    /// <summary>
    /// Gem counts are kept per gem index, under the TimeTrialGemCount name plus the index.
    /// </summary>
    public static int GetTimeTrialGemCount(int index)
    {
        return PlayerPrefs.GetInt(GameDataID.TimeTrialGemCount.ToString() + index, 0);
    }

    public static void SetTimeTrialGemCount(int index, int count)
    {
        PlayerPrefs.SetInt(GameDataID.TimeTrialGemCount.ToString() + index, count);
    }

    public static bool GetIsPushNotificationOn()
    {
        // The default is 1, so push notifications read as on until something is stored.
        return (PlayerPrefs.GetInt(GameDataID.IsPushNotificationOn.ToString(), 1) == 1) ? true : false;
    }

    public static void SetIsPushNotificationOn(bool isOn)
    {
        PlayerPrefs.SetInt(GameDataID.IsPushNotificationOn.ToString(), (isOn) ? 1 : 0);
    }

    /// <summary>
    /// The level-up flag is stored per gem index as 1 or 0.
    /// </summary>
    public static void SetIsTimeTrialGemLevelUp(int gemIndex, bool isLevelUp)
    {
        PlayerPrefs.SetInt(GameDataID.IsTimeTrialGemLevelUp.ToString() + gemIndex, (isLevelUp) ? 1 : 0);
    }

    public static bool GetIsTimeTrialGemLevelUp(int gemIndex)
    {
        return (PlayerPrefs.GetInt(GameDataID.IsTimeTrialGemLevelUp.ToString() + gemIndex, 0) == 1) ? true : false;
    }

    /// <summary>
    /// This flag uses a literal key rather than a GameDataID name, and reads as true until it has
    /// been set.
    /// </summary>
    public static bool GetIsFromCIScene()
    {
        return (PlayerPrefs.GetInt("IsFromCIScene", 1) == 1) ? true : false;
    }

    public static void SetIsFromCIScene(bool isCIScene)
    {
        PlayerPrefs.SetInt("IsFromCIScene", (isCIScene) ? 1 : 0);
    }



}
