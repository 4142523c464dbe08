/*
 * Stand-in for the engine's Input System package, mouse: one always-present device with a left
 * button, and a movement delta and scroll that last one frame.
 */
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public sealed class Mouse
    {
        private Mouse()
        {
        }

        public static Mouse current { get; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl();
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();

        internal void EndFrame()
        {
            delta.Set(Vector2.zero);
            scroll.Set(Vector2.zero);
        }

        internal void Clear()
        {
            leftButton.Clear();
            EndFrame();
        }
    }
}
