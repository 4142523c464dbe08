/*
 * The main menu that the boot scene opens. Continue, shown only when a save exists, asks the Game
 * scene to load it; New game starts a fresh desert; Quit leaves the application. The cursor is
 * freed on arrival, since the game scene may have locked it.
 */
using UnityEngine;
using UnityEngine.UI;
using VideUnDesert.Core;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class MainMenu : MonoBehaviour
    {
        [SerializeField] private Button continueButton;
        [SerializeField] private Button newGameButton;
        [SerializeField] private Button quitButton;

        private void Start()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            continueButton.gameObject.SetActive(SaveGame.Exists);
            continueButton.onClick.AddListener(Continue);
            newGameButton.onClick.AddListener(NewGame);
            quitButton.onClick.AddListener(GameExit.Quit);
        }

        private void Continue()
        {
            SaveGame.ContinueRequested = true;
            ScreenFade.Load(SceneNames.Game);
        }

        private void NewGame()
        {
            Game.NewGame();
            SaveGame.ContinueRequested = false;
            ScreenFade.Load(SceneNames.Game);
        }
    }
}
