/*
 * Stand-in for the engine's interface layout components and their value types: settings stored
 * only, no layout is computed.
 */
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperCenter
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    public sealed class LayoutElement : Behaviour
    {
        /// <summary>
        /// These default to 0 here; Unity's LayoutElement starts them at -1, meaning unset.
        /// </summary>
        public float minWidth { get; set; }
        public float preferredWidth { get; set; }
        public float preferredHeight { get; set; }
        public float flexibleWidth { get; set; }
    }

    public abstract class LayoutGroup : Behaviour
    {
        /// <summary>
        /// Padding starts null here, unlike Unity's LayoutGroup, which starts with an empty
        /// RectOffset.
        /// </summary>
        public RectOffset padding { get; set; }
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; }
        public bool childForceExpandHeight { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }

    public sealed class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public sealed class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public sealed class ContentSizeFitter : Behaviour
    {
        public enum FitMode
        {
            PreferredSize
        }

        public FitMode verticalFit { get; set; }
    }
}
