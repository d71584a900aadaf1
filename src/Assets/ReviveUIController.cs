/*
 * Shows a revive prompt with an ad-revive button and a decline button; each plays a button sound
 * and logs the choice to analytics. SetOnReviveUIController must run first: it stores both
 * callbacks, routes the Android back button to decline, shows the panel and places a progress
 * marker. Declining runs the ignore callback, then SetOffReviveUI unhooks back and hides the
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ReviveUIController : MonoBehaviour
{
	public delegate void VoidCallback();

	public Image _progressDotImage;
	private event VoidCallback _reviveButtonCallback;
	private event VoidCallback _ignoreButtonCallback;
	public Button _ignoreButton;
	public Button _adButton;

	private void Start()
	{
		_ignoreButton.onClick.AddListener(delegate () {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			BackButtonEvent();
			Analytics.CustomEvent("Adv", new Dictionary<string, object>
				{ { "Dungeon Revive", false } });
		}
		);
		// Unlike decline, this does not call SetOffReviveUI, so the panel stays visible unless the
		// revive callback hides it.
		_adButton.onClick.AddListener(delegate () {
			AudioManager.GetSharedInstance().PlayAudioSource("Button");
			if (_reviveButtonCallback != null)
			{
				_reviveButtonCallback();
			}
			Analytics.CustomEvent("Adv", new Dictionary<string, object>
				{ { "Dungeon Revive", true } });
		}
		);
	}

	public void SetOnReviveUIController(VoidCallback reviveCallback, VoidCallback ignoreButtonCallback)
	{
		AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(BackButtonEvent);
		AndroidBackButtonManager._sharedInstance._isEnabled = true;
		this.gameObject.SetActive(true);
		_reviveButtonCallback = reviveCallback;
		_ignoreButtonCallback = ignoreButtonCallback;

		// Maps player z 0 to x -202 and z 280 to 198; for example z 140 gives -202 + 400 × 0.5 =
		// -2.
		_progressDotImage.rectTransform.anchoredPosition = new Vector2(-202f + 400f * (PlayerController._sharedInstance.transform.position.z / 280f), 15f);
	}

	void BackButtonEvent() {
		if (_ignoreButtonCallback != null) {
			_ignoreButtonCallback();
		}
		SetOffReviveUI();
	}

	public void SetOffReviveUI()
	{
		AndroidBackButtonManager._sharedInstance._isEnabled = false;
		AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(BackButtonEvent);
		this.gameObject.SetActive(false);
	}
}
