// A plain stand-in for the UnityEngine.Advertisements part of the Unity engine (the ad service), not
// the engine: only what the scripts in src/ call, plus the answer that the host chose for the player.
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
        static bool initialized;
        /// <summary>How the player answers every ad shown from now on; set by the host.</summary>
        public static ShowResult playerAnswer = ShowResult.Finished;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("ad: " + placementId + ", " + playerAnswer);
            options.resultCallback?.Invoke(playerAnswer);
        }
    }
}
