// Stand-in for Unity Ads (UnityEngine.Advertisements): every ad is ready once initialised and is
// watched to the end at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized;

        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }

        public static bool IsReady(string placementId = null) { return isInitialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!isInitialized) { showOptions?.resultCallback?.Invoke(ShowResult.Failed); return; }
            Engine.Print("[ad] " + placementId + " shown to the end");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
