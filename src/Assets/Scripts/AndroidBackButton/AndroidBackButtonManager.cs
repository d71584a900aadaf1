/*
 * Keeps a stack of back-button callbacks that other code reaches through the static instance set
 * in Awake; each frame Update checks for Escape and runs the newest callback, so the bottom entry
 * keeps firing on every later press.
 */
using System.Collections.Generic;
using UnityEngine;

public class AndroidBackButtonManager : MonoBehaviour
{
    public delegate void VoidCallback();

    public static AndroidBackButtonManager _sharedInstance;

    private List<VoidCallback> _backButtonEventList = new List<VoidCallback>();
    
    public bool _isEnabled = true;

    private void Awake()
    {
        _sharedInstance = (AndroidBackButtonManager)GetComponent(typeof(AndroidBackButtonManager));
    }

    public void SetBackButtonEvent(VoidCallback backButtonEvent)
    {
        _backButtonEventList.Add(backButtonEvent);
    }

    public void RemoveBackButtonEvent(VoidCallback backButtonEvent)
    {
        Debug.Log(backButtonEvent);
        // List.Remove drops only the first matching delegate, so a callback added twice leaves one
        // copy behind.
        _backButtonEventList.Remove(backButtonEvent);
    }

    public void ClearBackButtonEvent()
    {
        _backButtonEventList.Clear();
    }
    
    // 최신 이벤트부터 실행하며, 마지막 하나가 아니면 콜백 목록에서 없앤다
    private void Update()
    {
        if (_isEnabled && Input.GetKeyDown(KeyCode.Escape) && _backButtonEventList.Count > 0)
        {
            VoidCallback backButtonEvent = _backButtonEventList[_backButtonEventList.Count - 1];

            if (_backButtonEventList.Count > 1)
            {
                _backButtonEventList.RemoveAt(_backButtonEventList.Count - 1);
            }
            
            // Because the entry is popped before the call, a callback that registers a new event
            // leaves it on top.
            backButtonEvent();
        }
    }
}
