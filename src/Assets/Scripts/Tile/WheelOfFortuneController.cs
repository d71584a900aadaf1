using UnityEngine;

// 행운의 바퀴 타일: 착지한 칸을 표시하고 바퀴를 돌림
public class WheelOfFortuneController : MonoBehaviour
{
    //0 : 중앙 육각형, 1~6 : 바깥 칸
    public void SetLandingState(int landingState)
    {
        Transform anchor = transform.Find("Anchor");
        iTween.RotateTo(anchor.gameObject, new Vector3(0, 360 + landingState * 60, 0), 1f);
        AudioManager.GetSharedInstance().PlayAudioSource("SpinStop");
    }
}
