using UnityEngine;

//튜토리얼 안내 문구 순서
public enum UIOrder
{
    Jump,
    Success,
    Wait,
    ComboJump,
    AngleJump,
    Text,
    NormalAttack,
    FatalityAttack,
    Start
}

//타임트라이얼 보석 종류
public enum GemType
{
    Sapphire,
    Emerald,
    Diamond,
    Ruby,
    Topaz
}

//배경음 순서 (GameManager에서 등록하는 순서)
public enum BGM
{
    Main,
    Field,
    Boss,
    Die
}

public static class Constants
{
    //장비 종류별 개수 (무기, 투구, 갑옷, 신발, 팔찌)
    public static int[] _equipmentCount = { 3, 3, 3, 3, 0 };

    //캐릭터 최대 레벨과 레벨별 누적 필요 경험치
    public const int _levelLimit = 30;
    public static long[] _requiredExp =
    {
        0, 100, 250, 450, 700, 1000, 1400, 1900, 2500, 3200,
        4000, 5000, 6200, 7600, 9200, 11000, 13000, 15300, 17900, 20800,
        24000, 27600, 31600, 36000, 40800, 46000, 51700, 57900, 64600, 71800,
        79500
    };

    //스탯 기본값 (StatType 순서)
    public static float[] _defaultStat = { 100f, 10f, 2f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };
    //스탯 포인트당 증가량 (체력, 공격력, 페이탈리티 %)
    public static float[] _statIncreaseValue = { 5f, 1f, 1f };

    public static string[] _statStringKey =
    {
        "STAT_HP", "STAT_ATTACK", "STAT_FATALITY", "STAT_LIFEDRAIN", "STAT_HPREGEN", "STAT_GOLDBOOST",
        "STAT_XPBOOST", "STAT_ADDHP", "STAT_ADDATTACK", "STAT_GETCHANCE", "STAT_NAME", "STAT_INCREASEATTACK", "STAT_INCREASEDEFENSE"
    };

    public static string[] _rarityStringKey = { "RARITY_NORMAL", "RARITY_UNCOMMON", "RARITY_MAGIC", "RARITY_UNIQUE", "RARITY_LEGENDARY" };
    public static Color[] _rarityColor =
    {
        new Color32(255, 255, 255, 255), new Color32(96, 220, 64, 255), new Color32(64, 150, 255, 255),
        new Color32(190, 90, 255, 255), new Color32(255, 160, 0, 255)
    };

    //인앱 상품 (상자 12개, 6개, 1개, 마스터키 10개, 100개, 일일 첫 구매)
    public static string[] _productId =
    {
        "jumpwarrior.chest12", "jumpwarrior.chest6", "jumpwarrior.chest1",
        "jumpwarrior.masterkey10", "jumpwarrior.masterkey100", "jumpwarrior.dailyfirst"
    };

    //튜토리얼 문구 (UIOrder 순서)
    public static string[] _tutorialScript =
    {
        "TUTORIAL_JUMP", "TUTORIAL_SUCCESS", "TUTORIAL_WAIT", "TUTORIAL_COMBOJUMP", "TUTORIAL_ANGLEJUMP",
        "TUTORIAL_TEXT", "TUTORIAL_NORMALATTACK", "TUTORIAL_FATALITYATTACK", "TUTORIAL_START"
    };

    //몬스터 종류별 (MonsterType 순서)
    public static string[] _monsterTypeKey = { "MONSTER_FROG", "MONSTER_GOBLIN", "MONSTER_SKELETON" };
    public static string[] _monsterNameKey = { "MONSTER_FROG_THEME", "MONSTER_GOBLIN_THEME", "MONSTER_SKELETON_THEME" };
    public static float[] _monsterHeight = { 2.5f, 3f, 3.5f };
    public static float[] _monsterStartHp = { 30f, 40f, 35f };
    public static float[] _monsterStartAp = { 5f, 6f, 8f };
    public static float _monsterHpGrowthRate = 1.1f;
    public static float _monsterApGrowthRate = 1.08f;
    public static float _bossHeight = 6f;

    //신전 이름 (ShrineType 순서)
    public static string[] _shrineNameKey = { "SHRINE_POWER", "SHRINE_FATALITY", "SHRINE_GOLD", "SHRINE_EXP", "SHRINE_CURSE" };

    //장비 인덱스별 캐릭터 렌더러 인덱스
    public static int[] _weaponRendererIndex = { 0, 1, 2 };
    public static int[] _helmRendererIndex = { 0, 1, 2 };
    public static int[] _upperArmorRendererIndex = { 0, 1, 2 };
    public static int[] _lowerArmorRendererIndex = { 0, 1, 2 };

    public static string _interstitialAdId = "ca-app-pub-0000000000000000/0000000000";
}
