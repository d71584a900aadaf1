/*
 * Shows the end-of-run results screen. The normal mode shows the reached tile index and raises the
 * stored best score if it was beaten. The time trial mode uses the player's z position as the
 * distance, shows the gem counts, and then starts a coroutine. That coroutine awards distance gems
 * into slot 3, animates the distance counter, plays the reward effect and popup, then closes the
 * screen, opens the time trial slot UI and counts toward an interstitial ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyRecordUIController : MonoBehaviour {
    [SerializeField]
    public Text _recordText;

    [SerializeField]
    public Text _bestRecordText;

    [SerializeField]
    public GameObject[] _timeTrialGemUI;

    [SerializeField]
    public ParticleSystem _timeTrialGemEffect;

    [SerializeField]
    public GameObject _timeTrialGemRewardUI;

    [SerializeField]
    public Text _timeTrialGemRewardText;

    public void SetOnRecordUI() {
        gameObject.SetActive(true);

        _recordText.text = PlayerController._sharedInstance._currTileIndex.ToString();
        // The stored best is replaced only when strictly beaten.
        if (GameDataManager.GetBestScore() < PlayerController._sharedInstance._currTileIndex) {
            GameDataManager.SetBestScore(PlayerController._sharedInstance._currTileIndex);
        }
        _bestRecordText.text = GameDataManager.GetBestScore().ToString();
    }

    public void SetOnTimeTrialRecordUI() {
        gameObject.SetActive(true);

        // Starts at "0m" because the coroutine counts the distance up from zero after a two-second
        // pause.
        _recordText.text = "0m";
        if (GameDataManager.GetTimeTrialBestScore() < PlayerController._sharedInstance.transform.position.z) {
            GameDataManager.SetTimeTrialBestScore(PlayerController._sharedInstance.transform.position.z);
        }
        _bestRecordText.text = GameDataManager.GetTimeTrialBestScore().ToString("F2") + "m";

        // Every entry in _timeTrialGemUI needs a matching index in _timeTrialGemCount. Slot 3 is
        // updated again later once distance gems are added.
        for (int i = 0; i < _timeTrialGemUI.Length; i++) {
            _timeTrialGemUI[i].SetActive(true);
            _timeTrialGemUI[i].transform.Find("Text").GetComponent<Text>().text = "x" + GameManager._sharedIntance._timeTrialGemCount[i];
        }

        StartCoroutine(GetDistanceGemAction());
    }

    IEnumerator GetDistanceGemAction() {
        yield return new WaitForSeconds(2.0f);

        int denominator = 0;
        float posZ = PlayerController._sharedInstance.transform.position.z;
        float duration = 1.0f;
        // Longer runs get a longer count-up and a smaller divisor, which means more gems per
        // meter. For example, posZ 250 gives duration 3, denominator 22 and rewardCount
        // (int)(250/22) = 11.
        if (posZ < 100.0f) {
            denominator = 30;
        } else if (posZ < 200.0f) {
            duration = 2.0f;
            denominator = 26;
        } else if (posZ < 300.0f) {
            duration = 3.0f;
            denominator = 22;
        } else if (posZ < 400.0f) {
            duration = 4.0f;
            denominator = 18;
        } else {
            duration = 5.0f;
            denominator = 14;
        }

        int rewardCount = (int)(posZ / denominator);

        // The reward is added to the shared count up front, so the slot label updated after the
        // popup shows the new total.
        GameManager._sharedIntance._timeTrialGemCount[3] += rewardCount;

        float t = 0;
        float currPos = 0;
        AudioManager.GetSharedInstance().PlayAudioSource("GemExpUp");
        // The frame-stepped loop can stop short of posZ, so the exact final distance is written
        // after the loop.
        while (t < duration) {
            currPos = Mathf.Lerp(0.0f, posZ, t / duration);
            _recordText.text = currPos.ToString("F2") + "m";

            t += Time.deltaTime;
            yield return null;
        }
        AudioManager.GetSharedInstance().StopAudioSource("GemExpUp");
        _recordText.text = posZ.ToString("F2") + "m";

        // Emits one particle per gem awarded. This is zero when posZ is below the denominator, for
        // example under 30 m.
        _timeTrialGemEffect.Emit(rewardCount);

        yield return new WaitForSeconds(1.0f);

        _timeTrialGemRewardText.text = "x " + rewardCount;
        _timeTrialGemRewardUI.SetActive(true);
        _timeTrialGemUI[3].transform.Find("Text").GetComponent<Text>().text = "x" + GameManager._sharedIntance._timeTrialGemCount[3];

        yield return new WaitForSeconds(2.0f);

        _timeTrialGemRewardUI.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        CameraController._sharedInstance.SetOnOffCamera(false);
        SetOffRecordUI();
        PlayUIController._sharedInstance._timeTrialSlotUICtrl.SetOnSlotUI();


        // Shows an interstitial on every second time trial result, then resets the counter.
        AdMobManager.GetSharedInstance()._interstitialCoolTime++;
        if (AdMobManager.GetSharedInstance()._interstitialCoolTime >= 2) {
            AdMobManager.GetSharedInstance().SetOnInterstitialAd();
            AdMobManager.GetSharedInstance()._interstitialCoolTime = 0;
        }
    }

    public void SetOffRecordUI() {
        gameObject.SetActive(false);
    }
}
