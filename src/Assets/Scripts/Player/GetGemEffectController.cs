/*
 * Plays the gem pickup: particles and a sound start at once, and after _flyTime the gem UI is
 * refreshed.
 */
using System.Collections;
using UnityEngine;

// 타임트라이얼 보석 획득 연출: 캐릭터에서 UI 보석 아이콘으로 날아감
public class GetGemEffectController : MonoBehaviour
{
    public ParticleSystem _gemParticle;
    public float _flyTime = 0.5f;

    public void CreateGem(int gemIndex, int amount, Transform uiTarget)
    {
        _gemParticle.Emit(amount);
        AudioManager.GetSharedInstance().PlayAudioSource("GemGet");
        StartCoroutine(ArriveCoroutine(gemIndex));
    }

    private IEnumerator ArriveCoroutine(int gemIndex)
    {
        yield return new WaitForSeconds(_flyTime);
        // The count is read when the delay ends, so it includes gems added during the flight.
        PlayUIController._sharedInstance.SetTimeTrialGemUI(gemIndex, GameManager._sharedIntance._timeTrialGemCount[gemIndex]);
    }
}
