/*
 * Saves the game now and then, with the player's pose, through SaveGame. SaveNow writes at once
 * and says whether anything was written: never while saving is suppressed or the ending owns the
 * state. Starting the Game scene lifts the suppression a level reset leaves behind, once the old
 * level can no longer be written over the new one.
 */
using UnityEngine;
using VideUnDesert.Player;

namespace VideUnDesert.Gameplay
{
    public sealed class AutoSave : MonoBehaviour
    {
        [SerializeField] private PlayerLook player;
        [SerializeField] private float intervalSeconds = 60f;

        private float timer;

        private void Start()
        {
            SaveGame.Suppressed = false;
            timer = intervalSeconds;
        }

        private void Update()
        {
            timer -= Time.unscaledDeltaTime;
            if (timer > 0f) return;
            timer = intervalSeconds;
            SaveNow();
        }

        public bool SaveNow()
        {
            if (EndingDirector.Busy || player == null) return false;
            return SaveGame.Save(player.transform.position, player.Pan);
        }
    }
}
