/*
 * Stand-in for the engine's TextMeshPro package (interface text): the text and its style are
 * stored; nothing is drawn.
 */
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    public enum TextAlignmentOptions
    {
        Center
    }

    public enum TextWrappingModes
    {
        Normal
    }

    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TextWrappingModes textWrappingMode { get; set; }
    }

    public sealed class TextMeshProUGUI : TMP_Text
    {
    }
}
