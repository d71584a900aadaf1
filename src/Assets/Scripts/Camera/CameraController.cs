/*
 * Keeps the game camera behind the player, turned toward the next target, and exposes itself
 * through _sharedInstance from Awake to OnDestroy. SetWaypointStartActionAngle fixes a side view
 * of the origin and stops following. SetWaitInputAngle resumes following and stores the targets
 * that LateUpdate reads each frame to place and aim the camera. CameraShakeOn adds random jitter
 * for a given time.
 */
using UnityEngine;

// 게임 화면 카메라: 캐릭터 뒤에서 다음 타겟을 바라봄
public class CameraController : MonoBehaviour
{
    public static CameraController _sharedInstance;

    public Vector3 _followOffset = new Vector3(0f, 9f, -13f);
    public Vector3 _startActionOffset = new Vector3(6f, 4f, -10f);

    private Camera _camera;
    private Transform _lookTarget;
    private Transform _alternativeTarget;
    private bool _isStartAction;
    private float _shakeTime;
    private Vector3 _shakeAmount;

    void Awake()
    {
        _sharedInstance = GetComponent<CameraController>();
        _camera = GetComponent<Camera>();
    }

    public void SetOnOffCamera(bool isOn)
    {
        _camera.enabled = isOn;
    }

    public void SetTheme(BackgroundManager.BackgroundTheme theme)
    {
        _camera.clearFlags = CameraClearFlags.Skybox;
        // The lava dungeon uses a 55 degree field of view, and every other theme uses 60.
        _camera.fieldOfView = theme == BackgroundManager.BackgroundTheme.InstantDungeonLava ? 55f : 60f;
    }

    // 웨이포인트 시작 연출 시점: 시작 타일을 옆에서 바라봄
    public void SetWaypointStartActionAngle()
    {
        _isStartAction = true;
        // The start tile is taken to be at the world origin.
        Vector3 startTile = Vector3.zero;
        transform.position = startTile + _startActionOffset;
        transform.LookAt(startTile + new Vector3(0, 1, 0));
    }

    // 입력 대기 시점: 다음 타겟 (같은 순번의 이벤트 타일이 있으면 둘 다) 을 바라봄
    public void SetWaitInputAngle(Transform alternativeTarget)
    {
        _isStartAction = false;
        // The player's next target is read once, here, and not refreshed each frame.
        _lookTarget = PlayerController._sharedInstance._nextTargetTransform;
        _alternativeTarget = alternativeTarget;
    }

    public void CameraShakeOn(Vector3 amount, float time)
    {
        _shakeAmount = amount;
        _shakeTime = time;
    }

    void LateUpdate()
    {
        // While the start action is on, the fixed view set earlier stays untouched.
        if (_isStartAction || PlayerController._sharedInstance == null)
        {
            return;
        }

        Transform player = PlayerController._sharedInstance.transform;
        // With no look target, the focus is 10 units ahead of the player.
        Vector3 focus = player.position + player.forward * 10f;
        if (_lookTarget != null)
        {
            focus = _lookTarget.position;
            if (_alternativeTarget != null)
            {
                // With two targets, the camera faces their midpoint.
                focus = (focus + _alternativeTarget.position) * 0.5f;
            }
        }

        Vector3 direction = focus - player.position;
        // Flattening keeps only the horizontal direction, so the offset turns around the vertical
        // axis. Directions shorter than 0.1 units use the identity rotation instead of
        // LookRotation of a near-zero vector.
        direction.y = 0;
        Quaternion yaw = direction.sqrMagnitude > 0.01f ? Quaternion.LookRotation(direction) : Quaternion.identity;
        // Facing +z, the offset (0, 9, -13) puts the camera 9 units up and 13 behind the player.
        transform.position = player.position + yaw * _followOffset;
        transform.LookAt(focus);

        if (_shakeTime > 0)
        {
            _shakeTime -= Time.deltaTime;
            // Jitter is added after LookAt, so the view shifts without re-aiming; each axis varies
            // within plus or minus its amount until the time runs out.
            transform.position += new Vector3(Random.Range(-_shakeAmount.x, _shakeAmount.x), Random.Range(-_shakeAmount.y, _shakeAmount.y), Random.Range(-_shakeAmount.z, _shakeAmount.z));
        }
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }
}
