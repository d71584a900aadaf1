/*
 * Applies localized text and font to the Text on the same object. Awake either sets the string for
 * _id or, when _isDefaultSet is false, only swaps in the current language font unless _isFixedFont
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizationController : MonoBehaviour
{
    private Text _text;

    public string _id;
    public bool _isDefaultSet = true;
    public bool _isFixedFont;

    void Awake() 
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        if (_isDefaultSet)
        {
            SetLocalizedText(_id);
        }
        else
        {
            if (!_isFixedFont)
            {
                _text.font = LocalizationManager.GetSharedInstance().GetCurrentLocalFont();
			}
        }

    }

    public void SetLocalizedText(string id)
    {
        // Fetched here too because other scripts may call this before Awake has run.
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }

        _id = id;
        LocalizationManager.GetSharedInstance().SetLabelLocalization(_id,_isFixedFont, ref _text);

    }
}
