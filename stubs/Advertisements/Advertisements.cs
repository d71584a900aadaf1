// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready unless a test's own call makes one
// ready; that one then completes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }
    public static class Advertisement
    {
        static bool _ready;
        /// <summary>For tests only: makes one rewarded ad ready.</summary>
        public static void MakeReadyForTest() { _ready = true; }
        public static bool IsReady(string placementId) => _ready;
        public static void Show(string placementId, ShowOptions options)
        {
            bool ok = _ready;
            _ready = false;
            options?.resultCallback?.Invoke(ok ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
