/*
 * Loads the scene named in nextScene, the main menu by default, as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VideUnDesert.Core
{
    public sealed class BootLoader : MonoBehaviour
    {
        [SerializeField] private string nextScene = SceneNames.MainMenu;

        private void Start()
        {
            SceneManager.LoadScene(nextScene);
        }
    }
}
