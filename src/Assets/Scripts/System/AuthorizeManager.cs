/*
 * Talks to the game server through a single AuthorizeManager, which is created on first use and
 * survives scene loads. Authorize sends the device identifier, stores the returned share key when
 * the call succeeds, and then runs SaveGameData. SaveGameData packs a snapshot of player state and
 * data checksums into one request, then calls saveEndCallback once and clears it. The time-trial
 * season reward is a two-step exchange: first call GetTimeTrialSeasonResult(false) to cache the
 * mail identifiers and tier, then call it with true to claim the reward using those cached values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using WebProtocol;

// 게임 서버 인증, 저장, 타임트라이얼 랭킹과 시즌 보상 우편 처리
public class AuthorizeManager : MonoBehaviour
{
    public delegate void VoidCallback();
    /// <summary>
    /// On failure this receives a null list, rank 0 and size 1.
    /// </summary>
    public delegate void RankCallback(List<ToClient.GetTimeattackRank.Rank> rankList, int myRank, long rankSize);

    /// <summary>
    /// Only GetSharedInstance assigns this, so a component added any other way is never registered
    /// here.
    /// </summary>
    private static AuthorizeManager _sharedInstance;

    // 서버 주소 (Resources/Setting/ServerAddress 설정에서 읽음)
    public static string _serverAddress;

    /// <summary>
    /// This is one-shot: it is cleared before it is invoked, so a callback assigned while the old
    /// one runs is kept for the next save.
    /// </summary>
    public VoidCallback saveEndCallback;

    /// <summary>
    /// The check step fills these two fields and the accept step reads them; if accept runs first,
    /// both are still 0.
    /// </summary>
    private int _seasonPostType;
    private int _seasonPostIndex;

    public static AuthorizeManager GetSharedInstance()
    {
        // Unity's null comparison is also true for a destroyed object, so a new one is created
        // after the old one is destroyed.
        if (_sharedInstance == null)
        {
            GameObject go = new GameObject("AuthorizeManager");
            _sharedInstance = go.AddComponent<AuthorizeManager>();
            DontDestroyOnLoad(go);
        }

        return _sharedInstance;
    }

    public static string GetServerAddress()
    {
        // The file is read only once and then cached; Trim drops surrounding whitespace such as a
        // trailing newline.
        if (string.IsNullOrEmpty(_serverAddress))
        {
            TextAsset setting = Resources.Load("Setting/ServerAddress") as TextAsset;
            _serverAddress = setting.text.Trim();
        }

        return _serverAddress;
    }

    private void Send(Request request, WebProtocolManager.ResponseDelegate responseDelegate)
    {
        //씬이 바뀌어도 응답을 받도록 관리자 아래에 둠
        WebProtocolManager webManager = WebProtocolManager.Instance();
        webManager.transform.SetParent(transform);
        // Every request resolves the address, but only the first one loads the setting file.
        webManager.SendRequest(GetServerAddress(), request, responseDelegate);
    }

    // 인증 후 저장까지 마치면 saveEndCallback 호출
    public void Authorize()
    {
        StartCoroutine(AuthorizeCoroutine());
    }

    private IEnumerator AuthorizeCoroutine()
    {
        // The request goes out one frame after Authorize is called.
        yield return null;

        ToServer.AuthorizedV2 request = new ToServer.AuthorizedV2();
        request.extern_id = SystemInfo.deviceUniqueIdentifier;

        Send(request, (Response res) =>
        {
            ToClient.Authorized response = res as ToClient.Authorized;
            if (response.code == 0)
            {
                // The share key is kept only when code is 0; the save below runs in both branches.
                GameDataManager.SetShareKey(response.share_key);
            }
            else
            {
                Debug.Log("Authorize failed : " + response.message);
            }

            SaveGameData();
        });
    }

    public void SaveGameData()
    {
        ToServer.SaveV2 request = new ToServer.SaveV2();
        // Each value is the MD5 hex string of that asset's text; the localization key uses the
        // code of the current local index, for example "local_" plus that code.
        request.checksum.Add("armor", Checksum("EquipmentXML/armor"));
        request.checksum.Add("weapon", Checksum("EquipmentXML/weapon"));
        request.checksum.Add("local_" + LocalizationManager.GetSharedInstance().LocalIndexToLocalCode(LocalizationManager.GetSharedInstance()._localIndex),
            Checksum("LocalizationXML/local_" + LocalizationManager.GetSharedInstance().LocalIndexToLocalCode(LocalizationManager.GetSharedInstance()._localIndex)));

        request.user.Add("level", PlayerLevel());
        request.user.Add("exp", (long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp));
        request.user.Add("gold", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold));
        request.user.Add("time_ticket", GameDataManager.GetTimeTrialCount());
        request.user.Add("way_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointPos));
        request.user.Add("next_way_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointDistance));
        request.user.Add("get_way_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointLevel));
        request.user.Add("health_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint));
        request.user.Add("attack_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.AttackPoint));
        request.user.Add("fatality_point", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.FatalityPoint));
        // Equipped indices are sent with a letter prefix, so helmet index 3 becomes "H3".
        request.user.Add("helmet", "H" + GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.Helm));
        request.user.Add("armor", "A" + GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.UpperArmor));
        request.user.Add("boots", "B" + GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.LowerArmor));
        request.user.Add("weapon", "W" + GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.Weapon));

        string[] itemPrefix = { "W", "H", "A", "B" };
        // The loop casts type to EquipmentType, so it pairs itemPrefix[type] with that enum value;
        // the number of items per type comes from Constants._equipmentCount. For example, type 1
        // with i 4 gives the key "H4".
        for (int type = 0; type < 4; type++)
        {
            for (int i = 0; i < Constants._equipmentCount[type]; i++)
            {
                request.items.Add(itemPrefix[type] + i, GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i));
            }
        }

        string[] questSlot = { "5m", "2h", "12h" };
        // Three quest slots (0 to 2) each add four keys, such as "quest_2h_goal". A refresh time
        // that cannot be parsed is sent as 0.
        for (int i = 0; i < 3; i++)
        {
            double refreshTime = 0;
            double.TryParse(GameDataManager.GetQuestRefreshTime(i), out refreshTime);
            request.general.Add("quest_" + questSlot[i], (int)GameDataManager.GetQuestType(i));
            request.general.Add("quest_" + questSlot[i] + "_goal", GameDataManager.GetQuestRequiredCount(i));
            request.general.Add("quest_" + questSlot[i] + "_progress", GameDataManager.GetQuestClearCount(i));
            request.general.Add("quest_" + questSlot[i] + "_duration", refreshTime);
        }
        double freeGoldTime = 0;
        // The recharge time is stored as a string; if it does not parse, 0 is sent.
        double.TryParse((string)GameDataManager.GetGameData(GameDataManager.GameDataID.FreeGoldRechargeTime), out freeGoldTime);
        request.general.Add("arrive_quest", GameDataManager.GetReachStepStoneQuestTargetIndex());
        request.general.Add("free_gold_time", freeGoldTime);
        request.general.Add("free_gold_cnt", (int)GameDataManager.GetGameData(GameDataManager.GameDataID.FreeChestGetCount));
        request.general.Add("purchase_cnt", PlayerPrefs.GetInt("IsFirstPurchase", 0));

        string[] achievementName =
        {
            "kill_goblin_cnt", "kill_prog_cnt", "kill_skeleton_cnt", "enter_boss_cnt", "kill_minotaurs_cnt",
            "get_str_cnt", "get_cri_cnt", "get_hp_cnt", "get_luck_cnt", "fatality_cnt", "haymaker_cnt", "attack_cnt",
            "drop_cnt", "die_goblin_cnt", "die_prog_cnt", "die_skeleton_cnt", "jump_cnt", "gold_accrue",
            "die_minotaurs", "die_minotaurs_drop", "get_boss_atk_cnt", "buy_big_box_cnt", "reset_stats_cnt",
            "get_small_box_free_cnt", "get_small_box_ads_cnt", "get_exp_cnt", "die_dungeon_drop_cnt",
            "die_dungeon_without_boss_cnt", "die_dungeon_boss_cnt", "kill_dungeon_boss_cnt",
            "get_small_box_dungeon_cnt", "get_big_box_dungeon_cnt"
        };
        // The name at index i is paired with the count for AchievementID i, so inserting a name
        // shifts every later pairing.
        for (int i = 0; i < achievementName.Length; i++)
        {
            request.achievement.Add(achievementName[i], GameDataManager.GetAchievementCount((GameDataManager.AchievementID)i));
        }

        Send(request, (Response res) =>
        {
            ToClient.SaveV2 response = res as ToClient.SaveV2;
            if (response.code != 0)
            {
                Debug.Log("Save failed : " + response.message);
            }
            else if (response.armor_link != string.Empty || response.weapon_link != string.Empty)
            {
                Debug.Log("Equipment data update : " + response.armor_link + " " + response.weapon_link);
            }

            // The field is copied and cleared before the call.
            VoidCallback callback = saveEndCallback;
            saveEndCallback = null;
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Scans from the highest level down and returns i+1 for the first threshold that exp reaches.
    /// Say _requiredExp is [0,100,300]; then exp 150 stops at i=1 and returns level 2. If exp is
    /// below every threshold, the result is 1.
    /// </summary>
    private int PlayerLevel()
    {
        long exp = (long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp);
        for (int i = Constants._levelLimit - 1; i >= 0; --i)
        {
            if (exp >= Constants._requiredExp[i])
            {
                return i + 1;
            }
        }
        return 1;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the asset text and writes each byte as two lowercase hex digits,
    /// so the result is 32 characters long.
    /// </summary>
    private string Checksum(string path)
    {
        TextAsset asset = Resources.Load(path) as TextAsset;
        StringBuilder builder = new StringBuilder();
        using (MD5 md5 = MD5.Create())
        {
            foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(asset.text)))
            {
                builder.Append(b.ToString("x2"));
            }
        }
        return builder.ToString();
    }

    public void GetTimeTrialRank(RankCallback callback)
    {
        ToServer.GetTimeattackRank request = new ToServer.GetTimeattackRank();
        // Asks for the first 50 entries, starting at position 0.
        request.begin = 0;
        request.length = 50;

        Send(request, (Response res) =>
        {
            ToClient.GetTimeattackRank response = res as ToClient.GetTimeattackRank;
            if (response.code == 0)
            {
                callback(response.ranks, response.myRank, response.rankSize);
            }
            else
            {
                callback(null, 0, 1);
            }
        });
    }

    // 지난 시즌 타임트라이얼 보상 우편 확인 (false) 또는 수령 (true)
    public void GetTimeTrialSeasonResult(bool isAccept)
    {
        // On the check step, a successful reply with a time-attack mail caches its identifiers,
        // season and tier. A successful reply without one resets the tier to 0. A reply with a
        // nonzero code changes nothing.
        if (!isAccept)
        {
            Send(new ToServer.GetMail(), (Response res) =>
            {
                ToClient.GetMail response = res as ToClient.GetMail;
                if (response.code == 0 && response.timeattack != null)
                {
                    _seasonPostType = response.timeattack.post_type;
                    _seasonPostIndex = response.timeattack.post_idx;
                    GameDataManager.SetTimeTrialSeason(response.timeattack.season_idx);
                    PlayerPrefs.SetInt("TimeTrialSeasonResult", response.timeattack.tier);
                }
                else if (response.code == 0)
                {
                    PlayerPrefs.SetInt("TimeTrialSeasonResult", 0);
                }
            });
            return;
        }

        // The accept step relies on the post type and index cached by the check step.
        ToServer.AcceptMail request = new ToServer.AcceptMail();
        request.post_type = _seasonPostType;
        request.post_idx = _seasonPostIndex;

        Send(request, (Response res) =>
        {
            if (res.code == 0)
            {
                int tier = PlayerPrefs.GetInt("TimeTrialSeasonResult", 0);
                // The reward is based on the tier saved by the check step; for example, tier 2
                // adds 20 tickets. The tier is then reset to 0.
                GameDataManager.SetTimeTrialCount(GameDataManager.GetTimeTrialCount() + GetSeasonRewardTicket(tier));
                PlayerPrefs.SetInt("TimeTrialSeasonResult", 0);
                if (GameUIController._sharedInstance != null)
                {
                    GameUIController._sharedInstance._masterTicketText.text = "x " + GameDataManager.GetTimeTrialCount();
                }
            }

            if (GameUIController._sharedInstance != null)
            {
                // The loading UI is hidden whether or not the claim succeeded.
                GameUIController._sharedInstance._loadingUICtrl.SetOnOffLoadingUI(false);
            }
        });
    }

    // 시즌 순위 등급별 보상 마스터키 수
    private int GetSeasonRewardTicket(int tier)
    {
        // Any tier other than 1, 2 or 3, including 0, gives 5.
        switch (tier)
        {
            case 1: return 30;
            case 2: return 20;
            case 3: return 10;
            default: return 5;
        }
    }

    public void AwakeTimeAttack()
    {
        // The server's reply is ignored.
        Send(new ToServer.AwakeTimeattack(), (Response res) => { });
    }

    // 타임트라이얼 기록 전송
    public void AddTimeTrialRank(float score, float duration, int normal, int critical, int haymaker)
    {
        ToServer.AddTimeattackRankV2 request = new ToServer.AddTimeattackRankV2();
        request.score = score;
        request.duration = duration;
        request.normal = normal;
        request.critical = critical;
        request.haymaker = haymaker;

        // Fire-and-forget: nothing reports whether the record was accepted.
        Send(request, (Response res) => { });
    }
}
