/*
 * Loads one language's strings from an XML resource into a key-to-text table, picks a font to
 * match, and serves both to UI labels and other callers through one shared instance. A language is
 * an integer index from 0 to 14. LocalCodeToLocalIndex turns a system language code into that
 * index, and LocalIndexToLocalCode turns it into the suffix of the resource name. LoadScript must
 * run before any lookup, since the table starts empty and the font starts unset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager _sharedInstance;

    public int _localIndex = 0;
    private Font _currFont;

    private Dictionary<string, string> _scriptDictionary = new Dictionary<string, string>();

    /// <summary>
    /// The first call creates a GameObject carrying this component and keeps it across scene loads;
    /// later calls return that same instance.
    /// </summary>
    public static LocalizationManager GetSharedInstance() 
    {
        if (_sharedInstance == null)
        {
            GameObject _go = new GameObject("LocalizationManager");
            _sharedInstance = _go.AddComponent<LocalizationManager>();
            DontDestroyOnLoad(_go);
        }

        return _sharedInstance;
    }

    public void LoadScript(int localIndex)
    {
        // Clearing first makes each call replace the table rather than merge two languages. The
        // font and index change before the XML is read, so a failed load leaves them updated
        // beside an empty table.
        _scriptDictionary.Clear();

        LoadLocalFont(localIndex);
        string localCode = LocalIndexToLocalCode(localIndex);

        _localIndex = localIndex;

        TextAsset xmlFile = Resources.Load("LocalizationXML/local_" + localCode) as TextAsset;

        var xd = new XmlDocument();
        xd.LoadXml(xmlFile.text);

        var _nodeData = xd.SelectSingleNode("text/Jump_Warrior");

        // Each child element's name becomes the key and its inner text the value; Dictionary.Add
        // throws if two children share a name.
        foreach (XmlNode _node in _nodeData.ChildNodes)
        {
            _scriptDictionary.Add(_node.LocalName, _node.InnerText);
        }
    }

    public void LoadLocalFont(int localIndex)
    {
        // Indexes 2 to 4 and any unlisted index get the built-in Arial font.
        switch (localIndex)
        {
            //영어, 스페인어, 프랑스, 이탈리아
            case 0:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 13:
            case 14:
                _currFont = Resources.Load<Font>("UI/Font/Russo_One");
                break;
            //한국어
            case 1:
                _currFont = Resources.Load<Font>("UI/Font/GodoB");
                break;
            //일본어, 중국어(간체), 중국어(번체)
            case 2:
            case 3:
            case 4:
                _currFont = Resources.GetBuiltinResource<Font>("Arial.ttf");
                break;
            //러시아어, 베트남어
            case 5:
            case 12:
                _currFont = Resources.Load<Font>("UI/Font/NotoSans-Bold");
                break;
            //태국어
            case 11:
                _currFont = Resources.Load<Font>("UI/Font/NotoSansThai-Bold");
                break;
            default:
                _currFont = Resources.GetBuiltinResource<Font>("Arial.ttf");
                break;
        }
    }

    public Font GetCurrentLocalFont()
    {
        return _currFont;
    }

    /// <summary>
    /// An unknown id only logs, leaving the label's text and font as they were. With isFixedFont
    /// set, the label keeps its own font while its text still changes.
    /// </summary>
    public void SetLabelLocalization(string strId, bool isFixedFont, ref Text uiText)
    {
        if (!_scriptDictionary.ContainsKey(strId))
        {
            Debug.Log("ID does not exist. : " + strId + uiText.name);

            return;
        }

        uiText.text = _scriptDictionary[strId];

        if (!isFixedFont)
        {
            uiText.font = _currFont;
        }
    }

    /// <summary>
    /// Returns null for an unknown id, so callers must check the result before use.
    /// </summary>
    public string GetLocalizedString(string strId)
    {
        if (!_scriptDictionary.ContainsKey(strId))
        {
            Debug.Log("ID does not exist. : " + strId);

            return null;
        }

        return _scriptDictionary[strId];
    }

    /// <summary>
    /// These are resource suffixes and do not all match the codes accepted below. For example,
    /// "zh_HK" maps to 4, which loads "local_tw". Indexes outside 0 to 14 fall back to English.
    /// </summary>
    public string LocalIndexToLocalCode(int index)
    {
        switch (index)
        {
            case 0: return "en";
            case 1: return "ko";
            case 2: return "jp";
            case 3: return "ch";
            case 4: return "tw";
            case 5: return "ru";
            case 6: return "de";
            case 7: return "es";
            case 8: return "fr";
            case 9: return "it";
            case 10: return "br";
            case 11: return "th";
            case 12: return "vn";
            case 13: return "id";
            case 14: return "my";
            default: return "en";
        }
    }

    public int LocalCodeToLocalIndex(string localCode)
    {
        // Several spellings share one index, and any code not listed maps to 0.
        switch (localCode)
        {
            case "en": return 0;
            case "ko": return 1;
            case "ja": return 2;
            case "zh-Hans": return 3;
            case "zh_CN": return 3;
            case "zh-Hant": return 4;
            case "zh_TW": return 4;
            case "zh_HK": return 4;
            case "zh-HK": return 4;
            case "ru": return 5;
            case "de": return 6;
            case "es": return 7;
            case "fr": return 8;
            case "it": return 9;
            case "pt": return 10;
            case "th": return 11;
            case "vi": return 12;
            case "id": return 13;
            case "in": return 13;
            case "ms": return 14;
            default: return 0;
        }
    }
}
