/*
 * The "what's new" panel. Open shows GameConfig.notes - the version and title, then every tab's
 * name, title, lines and how-to - and hands the mouse to the panel: gameplay input off, cursor
 * free. Escape or the close button closes it and gives both back.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VideUnDesert.Player;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class PatchNotesPanel : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI body;
        [SerializeField] private Button closeButton;

        public bool IsOpen => panel != null && panel.activeSelf;

        private void Start()
        {
            if (closeButton != null) closeButton.onClick.AddListener(Close);
        }

        private void Update()
        {
            Keyboard keys = Keyboard.current;
            if (IsOpen && keys != null && keys.escapeKey.wasPressedThisFrame) Close();
        }

        public void Open()
        {
            PatchNotesConfig notes = Game.Config.notes;
            if (panel == null || notes == null) return;
            if (title != null) title.text = $"{notes.title} — {notes.version}";
            if (body != null) body.text = Body(notes);
            panel.SetActive(true);
            Hand(false);
        }

        private void Close()
        {
            if (!IsOpen) return;
            panel.SetActive(false);
            Hand(true);
        }

        private static string Body(PatchNotesConfig notes)
        {
            if (notes.notes == null) return string.Empty;
            var text = new StringBuilder();
            foreach (PatchNote note in notes.notes)
            {
                if (text.Length > 0) text.AppendLine();
                text.AppendLine($"{note.tab} : {note.title}");
                if (note.lines != null)
                {
                    foreach (string line in note.lines) text.AppendLine("• " + line);
                }
                if (!string.IsNullOrEmpty(note.howTo)) text.AppendLine(note.howTo);
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>Gives the controls to the game (true) or to the panel (false).</summary>
        internal static void Hand(bool toGame)
        {
            PlayerInputReader reader = FindAnyObjectByType<PlayerInputReader>();
            PlayerLook look = FindAnyObjectByType<PlayerLook>();
            if (reader != null) reader.GameplayEnabled = toGame;
            if (look != null) look.SetCursorLocked(toGame);
        }
    }
}
