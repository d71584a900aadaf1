// Stand-in for Google Play Games: activating it changes nothing; the user is never signed in and every report answers false.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { UnityEngine.Debug.Log("PlayGamesPlatform activated (not signed in)"); return Instance; }
        public void ReportProgress(string achievementId, double progress, Action<bool> callback) { callback(false); }
    }
}
