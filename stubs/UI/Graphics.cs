/*
 * Stand-in for the engine's interface widgets: Graphic and Image (colour), Selectable and
 * Button (colours, interactable, an onClick event whose listeners Invoke calls). Nothing is drawn.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; }
        public bool raycastTarget { get; set; }
    }

    public sealed class Image : Graphic
    {
    }

    public struct ColorBlock
    {
        public Color highlightedColor;
        public Color pressedColor;
    }

    public class Selectable : Behaviour
    {
        public Graphic targetGraphic { get; set; }
        public ColorBlock colors { get; set; }
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
