/*
 * Shows a panel listing slot spin rewards and hides it from either the OK button or the Android
 * back button. Start fills six text fields with a localized reward name followed by a fixed
 * multiplier, so _rewardScriptText needs at least six entries. Opening enables
 * AndroidBackButtonManager and registers a back handler that hides the panel. Both close paths
 * disable the manager again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotRewardInfoUIController : MonoBehaviour
{
    public Button _okButton;
    public Text[] _rewardScriptText;

    void Start()
    {
        _okButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SetOnOffSlotRewardInfoUI(false);
        });

        _rewardScriptText[0].text = LocalizationManager.GetSharedInstance().GetLocalizedString("SPIN_REWARD_ALL") + "x100";
        _rewardScriptText[1].text = LocalizationManager.GetSharedInstance().GetLocalizedString("SPIN_REWARD_ALL") + "x30";
        _rewardScriptText[2].text = LocalizationManager.GetSharedInstance().GetLocalizedString("SPIN_REWARD_COLOR") + "x100";
        _rewardScriptText[3].text = LocalizationManager.GetSharedInstance().GetLocalizedString("SPIN_REWARD_COLOR") + "x30";
        _rewardScriptText[4].text = LocalizationManager.GetSharedInstance().GetLocalizedString("TICKET_NAME") + "x10";
        _rewardScriptText[5].text = LocalizationManager.GetSharedInstance().GetLocalizedString("TICKET_NAME") + "x3";
    }
    public void SetOnOffSlotRewardInfoUI(bool isOn)
    {
        if (isOn)
        {
            gameObject.SetActive(true);
            // The manager is enabled only while this panel is open; the registered handler turns
            // it off before hiding the panel.
            AndroidBackButtonManager._sharedInstance._isEnabled = true;
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(() =>
            {
                AndroidBackButtonManager._sharedInstance._isEnabled = false;
                this.gameObject.SetActive(false);
            });
        }
        else
        {
            AndroidBackButtonManager._sharedInstance._isEnabled = false;
            gameObject.SetActive(false);
        }
    }
}
