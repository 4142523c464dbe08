/*
 * Stand-in for the engine's Input System package, controls: buttons (pressed, pressed this
 * frame) and 2-D values. Press, Release and Set are stand-in only: the start program and the
 * tests work the devices between frames with them.
 */
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool down;
        private int pressedFrame = -1;

        internal ButtonControl()
        {
        }

        public bool isPressed => down;
        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

        // Stand-in only: the press shows in the next frame Engine.Step runs.
        public void Press()
        {
            if (!down)
            {
                down = true;
                pressedFrame = Time.frameCount + 1;
            }
        }

        public void Release() => down = false;

        internal void Clear()
        {
            down = false;
            pressedFrame = -1;
        }
    }

    public sealed class Vector2Control
    {
        private Vector2 value;

        internal Vector2Control()
        {
        }

        public Vector2 ReadValue() => value;

        // Stand-in only: mouse delta and scroll go back to zero at the end of each frame.
        public void Set(Vector2 value) => this.value = value;
    }
}
