// Stand-in for UnityEngine.SceneManagement: SceneManager, LoadSceneMode. Not Unity's code; written from the game's calls.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.s_pendingScene = sceneName;
            Engine.s_pendingAdditive = mode == LoadSceneMode.Additive;
        }
    }
}
