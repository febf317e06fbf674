// A plain stand-in for the UnityEngine.SceneManagement part of the Unity engine, not the engine:
// only what the scripts in src/ call.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame, through the builder in Host.Scenes.</summary>
        public static void LoadScene(string sceneName)
        {
            Host.pendingScene = sceneName;
        }
    }
}
