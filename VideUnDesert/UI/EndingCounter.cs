/*
 * Stand-in for the ending's cinematic side of the big grain counter that counts the desert down to
 * its last grain. It holds the values the ending reports read, at rest (hidden, empty).
 */
namespace VideUnDesert.UI
{
    public sealed class EndingCounter
    {
        public string Text { get; private set; } = string.Empty;
        public bool Shown { get; private set; }
        public float Alpha { get; private set; }
    }
}
