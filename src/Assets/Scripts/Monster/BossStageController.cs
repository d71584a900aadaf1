/*
 * Builds and runs the boss stage away from the course. InitBossStage rebuilds a 3x3 grid of
 * collider-only floors, an entrance trigger and the boss stand point, and resets the boss and the
 * stage flags. During the fight, CheckSafeLanding records the landed floor and its distance to the
 * boss, PlayBossStageAction makes the boss attack, and DestroyFloor sinks floors other than the
 * landed one. The stage ends as a failure once _bossStageTurn reaches _maxTurn, or as a success
 * through BossStageClear; _isStageEnd then blocks further actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 미노타우르스 보스 스테이지: 발판, 입구, 턴 진행
public class BossStageController : MonoBehaviour
{
    public static BossStageController _sharedInstance;

    public BossController _bossCtrl;
    public int _bossStageTurn;
    public bool _isSafeLanding;
    public bool _isDisplayUI;

    //보스 스테이지 위치 (코스 옆, 코스의 발판이 놓일 수 없는 곳)와 발판 배치
    public Vector3 _stagePosition = new Vector3(100f, -12f, 330f);
    public float _floorSpacing = 9f;
    public float _safeDistance = 11f;
    public int _maxTurn = 6;

    public List<GameObject> _floorList = new List<GameObject>();
    public Transform _entranceTransform;
    private GameObject _landedFloor;
    private Transform _bossStandPoint;
    public bool _isStageEnd;

    void Awake()
    {
        _sharedInstance = GetComponent<BossStageController>();
    }

    public void InitBossStage(BackgroundManager.BackgroundTheme theme)
    {
        // Old floors are destroyed and the list is cleared so that InitBossStage can run again.
        foreach (GameObject floor in _floorList)
        {
            Destroy(floor);
        }
        _floorList.Clear();

        //3x3 발판, 입구 쪽 가운데 발판에 입장 트리거
        for (int row = 0; row < 3; row++)
        {
            // The list index is row * 3 + column + 1. Index 1 is the middle floor of the entrance
            // row, and index 7 is the middle of the far row, at _stagePosition + (0, 0, 18).
            for (int column = -1; column <= 1; column++)
            {
                GameObject floor = new GameObject("BossStageFloor" + _floorList.Count);
                floor.tag = "BossStageFloor";
                floor.transform.position = _stagePosition + new Vector3(column * _floorSpacing, 0f, row * _floorSpacing);
                BoxCollider floorCollider = floor.AddComponent<BoxCollider>();
                // A 1-unit-high box centred at _stoneHeight - 0.5 puts the top face at exactly
                // _stoneHeight.
                floorCollider.center = new Vector3(0, TargetTileController._stoneHeight - 0.5f, 0);
                floorCollider.size = new Vector3(4f, 1f, 4f);
                _floorList.Add(floor);
            }
        }

        if (_entranceTransform != null)
        {
            // Only one entrance exists at a time; the previous one is destroyed.
            Destroy(_entranceTransform.gameObject);
        }
        GameObject entrance = new GameObject("BossStageEntrance");
        entrance.tag = "PlayerEntranceTag";
        entrance.transform.position = _floorList[1].transform.position + new Vector3(0, TargetTileController._stoneHeight + 1f, 0);
        BoxCollider entranceCollider = entrance.AddComponent<BoxCollider>();
        entranceCollider.isTrigger = true;
        entranceCollider.size = new Vector3(3f, 2f, 3f);
        _entranceTransform = entrance.transform;

        _bossStandPoint = new GameObject("BossPoint").transform;
        // The stand point is a child of floor 7, so it is destroyed along with that floor on the
        // next InitBossStage.
        _bossStandPoint.SetParent(_floorList[7].transform, false);
        _bossStandPoint.localPosition = new Vector3(0, TargetTileController._stoneHeight, 0);

        _bossCtrl.gameObject.SetActive(false);
        // The boss starts hidden, 10 units above the stand point's height, with hp and level
        // zeroed.
        _bossCtrl.transform.position = _floorList[7].transform.position + new Vector3(0, TargetTileController._stoneHeight + 10f, 0);
        _bossCtrl._hp = 0;
        _bossCtrl._bossLevel = 0;

        _bossStageTurn = 0;
        _isDisplayUI = false;
        _isStageEnd = false;
    }

    // 보스 등장 위치 (가장 안쪽 가운데 발판 위)
    public Transform GetBossStandPoint()
    {
        return _bossStandPoint;
    }

    // 착지한 발판이 보스와 충분히 가까우면 보스의 돌진을 피하고 반격할 수 있음
    public void CheckSafeLanding(GameObject floor)
    {
        _landedFloor = floor;
        Vector3 floorPos = floor.transform.position;
        Vector3 bossPos = _bossCtrl.transform.position;
        // Only the horizontal x/z distance counts. A floor next to floor 7 is 9 apart (safe when
        // _safeDistance is 11), while the entrance floor is 18 from a boss over floor 7 (not
        // safe).
        _isSafeLanding = Vector2.Distance(new Vector2(floorPos.x, floorPos.z), new Vector2(bossPos.x, bossPos.z)) <= _safeDistance;
    }

    public void PlayBossStageAction()
    {
        //처치나 도주로 끝난 스테이지는 다시 진행하지 않음
        if (_isStageEnd)
        {
            return;
        }

        // Reaching the turn limit ends the stage as a failure: the boss runs away, the turn UI
        // hides and the player is told the stage was not won.
        if (_bossStageTurn >= _maxTurn)
        {
            _isStageEnd = true;
            _isDisplayUI = false;
            _bossCtrl.Runaway();
            PlayUIController._sharedInstance.SetOnOffBossLeftTurnUI(false);
            PlayerController._sharedInstance.EndBossStage(false);
            return;
        }

        _bossCtrl.Attack();
    }

    public void DestroyFloor(GameObject floor)
    {
        //캐릭터가 서 있는 발판은 남김
        if (!_floorList.Contains(floor) || floor == _landedFloor)
        {
            return;
        }

        _floorList.Remove(floor);
        AudioManager.GetSharedInstance().PlayAudioSource("Destroy Platform");
        // The floor sinks 20 units over 1 second and is destroyed as the move ends.
        iTween.MoveTo(floor, iTween.Hash("position", floor.transform.position + new Vector3(0, -20f, 0), "time", 1f, "easetype", iTween.EaseType.easeInQuad.ToString()));
        Destroy(floor, 1f);
    }

    public void BossStageClear()
    {
        _isStageEnd = true;
        _isDisplayUI = false;
        PlayUIController._sharedInstance.SetOnOffBossLeftTurnUI(false);
        PlayerController._sharedInstance.EndBossStage(true);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }
}
