// Small working replacement of the PlayerPrefsX helper: long and bool values kept in PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString()); }
    public static long GetLong(string key, long defaultValue) =>
        long.TryParse(PlayerPrefs.GetString(key, ""), out long v) ? v : defaultValue;
    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    public static bool GetBool(string key, bool defaultValue) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
}
