// Stand-in for the Facebook SDK (Facebook.Unity): Init completes and calls back; ActivateApp logs.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Action onInitComplete) { IsInitialized = true; onInitComplete?.Invoke(); }
        public static void ActivateApp() { UnityEngine.Debug.Log("FB.ActivateApp"); }
    }
}
