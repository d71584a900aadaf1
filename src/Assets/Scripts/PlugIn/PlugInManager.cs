using System.Globalization;
using UnityEngine;

// 기기 네이티브 정보 제공 (언어 코드)
public class PlugInManager : MonoBehaviour
{
    public static PlugInManager _sharedInstance;

    void Awake()
    {
        _sharedInstance = GetComponent<PlugInManager>();
    }

    // 기기 언어 코드 (iOS: en, ko, ja, zh-Hans, zh-Hant / Android: zh_CN, zh_TW, in ...)
    public string GetLanguageCode()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        string name = culture.Name;

        if (name.StartsWith("zh"))
        {
            if (name.StartsWith("zh-Hans") || name.StartsWith("zh-Hant"))
            {
                return name.Substring(0, 7);
            }

            return name.Replace('-', '_');
        }

        return culture.TwoLetterISOLanguageName;
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }
}
