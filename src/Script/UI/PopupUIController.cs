/*
 * Shows a popup in one of two modes: a single OK button, or OK and cancel together. Each show call
 * stores the caller's callbacks before activating the popup. Start wires both buttons once; each
 * plays a click sound, runs its stored callback, hides the popup and unregisters the Android
 * back-button handler. The back handler is registered on each show and acts as cancel.
 */
using UnityEngine;
using UnityEngine.UI;

/* 팝업 UI */
public class PopupUIController : MonoBehaviour
{
    public Text _titleText, _scriptText;
    public Button _cancelButton, _okButton;
    /// <summary>
    /// Each SetOn call overwrites these, so only the latest caller's callbacks fire.
    /// </summary>
    public event OkButtonEvent _okButtonCallback;
    public event CancelButtonEvent _cancelButtonCallback;

    public delegate void OkButtonEvent();

    public delegate void CancelButtonEvent();

    // Use this for initialization
    void Start()
    {
        _okButton.onClick.AddListener(delegate
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            
            if (_okButtonCallback != null)
            {
                _okButtonCallback();
            }
            
            SetOffPopupUI();
            AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
        });

        _cancelButton.onClick.AddListener(delegate
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            if(_cancelButtonCallback != null)
            {
                _cancelButtonCallback();
            }
            SetOffPopupUI();
           AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
        });
    }

    public void SetOnOkPopupUI(string titleText, string scriptText, OkButtonEvent okCallback = null)
    {
        gameObject.SetActive(true);
        _okButtonCallback = okCallback;
        // Cleared so that a cancel callback left from an earlier select popup cannot run when back
        // closes an OK-only popup.
        _cancelButtonCallback = null;

        _titleText.text = titleText;
        _scriptText.text = scriptText;

        _cancelButton.gameObject.SetActive(false);
        _okButton.gameObject.SetActive(true);

        // Cancel is hidden here, so OK sits at x 0. Select mode moves it to x 146, beside cancel.
        _okButton.transform.localPosition = new Vector3( 0, -131, 0);

        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
    }

    public void SetOnSelectPopupUI(string titleText, string scriptText, OkButtonEvent okCallback, CancelButtonEvent cancelCallback)
    {
        gameObject.SetActive(true);
        _okButtonCallback = okCallback;
        _cancelButtonCallback = cancelCallback;

        _titleText.text = titleText;
        _scriptText.text = scriptText;

        _cancelButton.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(true);

        _okButton.transform.localPosition = new Vector3(146, -131, 0);
        AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
    }

    void BackButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");

        // In OK-only mode this is null, so back only closes the popup.
        if (_cancelButtonCallback != null)
        {
            _cancelButtonCallback();
        }
        SetOffPopupUI();
    }

    public void SetOffPopupUI()
    {
        this.gameObject.SetActive(false);
    }
}
