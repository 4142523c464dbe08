/*
 * Stand-in for the ending's cinematic side of the full-screen title, such as the hour card. It
 * holds the values the ending reports read, at rest (hidden, empty).
 */
namespace VideUnDesert.UI
{
    public sealed class EndingTitle
    {
        public bool Shown { get; private set; }
        public string Text { get; private set; } = string.Empty;
        public float Alpha { get; private set; }
    }
}
