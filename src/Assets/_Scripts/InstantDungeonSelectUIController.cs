/*
 * Runs the instant dungeon selection panel: it wires the panel's buttons, slides between two
 * dungeon pages, and keeps the first page's start button and its label in step with a countdown.
 * Awake registers every listener and starts a coroutine that restarts itself to refresh the
 * countdown every 0.2 seconds. The arrow buttons call SetIndex, which tweens both page images
 * sideways and hides the pressed arrow until the slide ends. Only the first start button launches
 * a dungeon; the second one just closes this panel and the menu panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstantDungeonSelectUIController : MonoBehaviour
{
    public Button _backButton;
    public Text _titleText;
    public Text _subTitleText;
    public Text[] _rewardText;
    public Text _tapToStartButtonText;
    public Button[] _tapToStartButton;
    public Image[] _instantDungeonUI;

    public Button _leftButton;
    public Button _rightButton;

	// Use this for initialization
	void Awake ()
	{
        _backButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SetOnOffInstantDungeonUI(false);
        });

	    _tapToStartButton[0].onClick.AddListener(() =>
	    {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
	        // Starts the lava-themed dungeon before hiding this panel and the menu panel.
	        GameManager._sharedIntance.InstantDungeonStart(BackgroundManager.BackgroundTheme.InstantDungeonLava);
            SetOnOffInstantDungeonUI(false);
	        GameUIController._sharedInstance._menuUIPanel.gameObject.SetActive(false);
	    });

	    _tapToStartButton[1].onClick.AddListener(() =>
	    {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
	        SetOnOffInstantDungeonUI(false);
            GameUIController._sharedInstance._menuUIPanel.gameObject.SetActive(false);
	    });

	    _leftButton.onClick.AddListener(() =>
	    {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SetIndex(0);
        });

	    _rightButton.onClick.AddListener(() =>
	    {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");
            SetIndex(1);
        });

	    StartCoroutine(RefreshInstantDungeonTimeCoroutine());
    }

    public void SetOnOffInstantDungeonUI(bool isOn)
    {
        gameObject.SetActive(isOn);
    }

    public void SetIndex(int index)
    {
        StartCoroutine(SetDungeonUICoroutine(index));
    }

    IEnumerator SetDungeonUICoroutine(int index)
    {
        // Index 0 moves page 0 to local x 0 and pushes page 1 to x 640. Any other index does the
        // reverse, moving page 0 to x -640 and page 1 to x 0.
        if (index == 0)
        {
            _leftButton.gameObject.SetActive(false);
            _titleText.text = "RIVER OF FLAME";

            iTween.MoveTo(_instantDungeonUI[0].gameObject, iTween.Hash("x", 0, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic.ToString()));
            iTween.MoveTo(_instantDungeonUI[1].gameObject, iTween.Hash("x", 640, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic.ToString()));
            // Waits 0.5 seconds, longer than the 0.3 second tween, so the opposite arrow reappears
            // only after the slide has finished.
            yield return new WaitForSeconds(0.5f);
            _rightButton.gameObject.SetActive(true);
        }
        else
        {
            _rightButton.gameObject.SetActive(false);
            _titleText.text = "TEST RIVER OF FLAME";

            iTween.MoveTo(_instantDungeonUI[0].gameObject, iTween.Hash("x", -640, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic.ToString()));
            iTween.MoveTo(_instantDungeonUI[1].gameObject, iTween.Hash("x", 0, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic.ToString()));
            yield return new WaitForSeconds(0.5f);
            _leftButton.gameObject.SetActive(true);
        }
    }

    void RefreshInstantDungeonTime()
    {
        double unlockTime = 0;
        double accTime = 0;

        TimeSpan spanUnlockTime = TimeSpan.FromSeconds(unlockTime);
        TimeSpan spanAccTime = TimeSpan.FromTicks(DateTime.Now.Ticks);
        accTime = spanAccTime.TotalSeconds;

        double totalTime = unlockTime - accTime;
        // A negative remainder means the unlock moment has passed, so the first start button is
        // enabled.
        if (totalTime < 0)
        {
            _tapToStartButton[0].interactable = true;
            _tapToStartButtonText.text = "TAP TO ENTER";
        }
        else
        {
            // Hours are computed but not shown. For example, 3725 seconds gives hour 1, minute 2
            // and second 5, and the label reads 02:05.
            var hour = (int)totalTime / 3600;
            var minute = ((int)totalTime - hour * 3600) / 60;
            var second = (int)totalTime % 60;

            _tapToStartButtonText.text = string.Format("{0:D2}", minute) + ":" + string.Format("{0:D2}", second);
            _tapToStartButton[0].interactable = false;
        }
    }

    IEnumerator RefreshInstantDungeonTimeCoroutine()
    {
        RefreshInstantDungeonTime();
        yield return new WaitForSeconds(0.2f);
        // Each pass starts a fresh coroutine instead of looping. Unity stops the chain when this
        // object is deactivated.
        StartCoroutine(RefreshInstantDungeonTimeCoroutine());
    }
}
