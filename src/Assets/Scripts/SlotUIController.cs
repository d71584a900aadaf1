/*
 * Animates one vertical reel of seven images spaced 100 units apart. SetStartPosition lays the
 * images out, and SpinStart launches SpinCoroutine, which scrolls them down at constant speed and
 * wraps each image that drops below -100 back up by 700. It then eases into the final spot with
 * easeOutBack and invokes the finish callback. _startIndex and _targetMoveAmount carry state
 * between spins, and GetSelectedIndex derives the result from them once a spin has settled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SlotUIController : MonoBehaviour
{
    public delegate void VoidCallback();
    public event VoidCallback _spinFinishCallback;

    private Image[] _slotItemImage;
    private RectTransform _slotAnchorRectTransform;

    private float _totalMoveAmount = 0f;
    private float _targetMoveAmount = 0f;
    private int _startIndex;

    void Awake()
    {
        _slotAnchorRectTransform = GetComponent<RectTransform>();
        _slotItemImage = new Image[7];
        for (int i = 0; i < _slotItemImage.Length; i++)
        {
            // Requires children named SlotItemImage0 through SlotItemImage6.
            _slotItemImage[i] = transform.Find("SlotItemImage" + i).GetComponent<Image>();
        }
    }

    public void SetStartPosition(int index)
    {
        _startIndex = index;
        // Folds the index into 0..6, e.g. 9 becomes 2, so image i sits at (i-2)*100 and image 2
        // lands at 0.
        if (_startIndex >= 7)
        {
            _startIndex -= 7;
        }
        for (int i = 0; i < _slotItemImage.Length; i++)
        {
            _slotItemImage[i].rectTransform.anchoredPosition = new Vector2(0f, (i * 100) - _startIndex * 100);
        }
    }

    public int GetSelectedIndex()
    {
        // The cast happens before the integer division. For example, start 3 and target -1800 give
        // 18 steps, and (3+18+2)%7 = 2.
        return ((_startIndex + (int)_targetMoveAmount / -100) + 2) % 7;
    }


    public void SpinStart(bool isFirstSpin ,VoidCallback finishCallback)
    {
        if (!isFirstSpin)
        {
            // Carries the previous result forward so that the next spin starts from where the last
            // one stopped.
            _startIndex = GetSelectedIndex();
        }

        _totalMoveAmount = 0f;
        _spinFinishCallback = finishCallback;
        StartCoroutine(SpinCoroutine());
        // Random.Range with int arguments excludes the upper bound, so the target is -1500 to
        // -2200 in whole 100-unit steps.
        _targetMoveAmount = Random.Range(15, 23) * -100;
    }

    IEnumerator SpinCoroutine()
    {
        // Covers two thirds of the target per second, so the constant-speed phase lasts about 1.5
        // seconds.
        float moveAmount = (_targetMoveAmount * 2f / 3f) * Time.deltaTime;
        _totalMoveAmount += moveAmount;
        for (int i = 0; i < _slotItemImage.Length; i++)
        {
            _slotItemImage[i].rectTransform.anchoredPosition = new Vector2(0f, _slotItemImage[i].rectTransform.anchoredPosition.y + moveAmount);
            if (_slotItemImage[i].rectTransform.anchoredPosition.y < -100)
            {
                // 700 is seven images times 100, which keeps the reel continuous.
                _slotItemImage[i].rectTransform.anchoredPosition = new Vector2(0f, _slotItemImage[i].rectTransform.anchoredPosition.y + 700);
            }
        }

        yield return null;

        if (_totalMoveAmount > _targetMoveAmount)
        {
            StartCoroutine(SpinCoroutine());
        }
        else
        {
            float duration = 0f;
            float targetPos = 0f;
            float prevPos = 0f;
			AudioManager.GetSharedInstance().PlayAudioSource("SpinStop");
            while (duration < 0.4f)
            {
                targetPos = easeOutBack(_totalMoveAmount, _targetMoveAmount - 200, (duration * 1 / 0.4f));
                // On the first eased frame prevPos takes the current value, so no jump is applied.
                if (prevPos == 0f)
                {
                    prevPos = targetPos;
                }

                duration += Time.deltaTime;
                for (int i = 0; i < _slotItemImage.Length; i++)
                {
                    _slotItemImage[i].rectTransform.anchoredPosition = new Vector2(0f, _slotItemImage[i].rectTransform.anchoredPosition.y + (targetPos - prevPos));
                }

                prevPos = targetPos;
                yield return null;
            }

            if (_spinFinishCallback != null)
            {
                _spinFinishCallback();
            }
        }
    }

    public static float easeOutBack(float start, float end, float value)
    {
        float s = 1.70158f;
        end -= start;
        // Remaps value to -1..0. An input of 0 returns start and 1 returns end, overshooting in
        // between by the factor s.
        value = (value) - 1;
        return end * ((value) * value * ((s + 1) * value + s) + 1) + start;
    }
}
