/*
 * Changes scene for any caller: Load hands the scene's name to the SceneManager.
 */
using UnityEngine.SceneManagement;

namespace VideUnDesert.UI
{
    public static class ScreenFade
    {
        public static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
        }
    }
}
