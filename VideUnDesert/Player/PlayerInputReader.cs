/*
 * Reads the keyboard and mouse for the player's components: W/A/S/D as the move axes, the mouse
 * delta as the look axes, Shift to sprint, Space to jump, the left button to attack and E to
 * interact. Every value is read from the devices when asked, so the order in which components
 * poll it within a frame does not matter. With GameplayEnabled false - a menu or the ending holds
 * the controls - every value rests at zero or false.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace VideUnDesert.Player
{
    public sealed class PlayerInputReader : MonoBehaviour
    {
        public bool GameplayEnabled { get; set; } = true;

        public Vector2 Move
        {
            get
            {
                Keyboard keys = Keyboard.current;
                if (!GameplayEnabled || keys == null) return Vector2.zero;
                float x = (keys.dKey.isPressed ? 1f : 0f) - (keys.aKey.isPressed ? 1f : 0f);
                float y = (keys.wKey.isPressed ? 1f : 0f) - (keys.sKey.isPressed ? 1f : 0f);
                return new Vector2(x, y);
            }
        }

        /// <summary>The mouse delta of this frame, in pointer units (not scaled by time).</summary>
        public Vector2 Look
        {
            get
            {
                Mouse mouse = Mouse.current;
                return GameplayEnabled && mouse != null ? mouse.delta.ReadValue() : Vector2.zero;
            }
        }

        /// <summary>Only a mouse is read, so the look axes are always pointer deltas.</summary>
        public bool LookFromPointer => true;

        public bool SprintHeld => GameplayEnabled && Keyboard.current != null && Keyboard.current.leftShiftKey.isPressed;
        public bool JumpPressed => GameplayEnabled && Keyboard.current != null && Keyboard.current.spaceKey.wasPressedThisFrame;
        public bool AttackHeld => GameplayEnabled && Mouse.current != null && Mouse.current.leftButton.isPressed;
        public bool AttackPressed => GameplayEnabled && Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame;
        public bool GameplayInteractPressed => GameplayEnabled && Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame;
    }
}
