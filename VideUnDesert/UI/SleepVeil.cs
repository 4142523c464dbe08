/*
 * Stand-in for the ending's cinematic side of the veil of sleep: the warm glow over closed eyes
 * and the line written across it. It holds the values the ending reports read, at rest (no glow,
 * no line).
 */
namespace VideUnDesert.UI
{
    public sealed class SleepVeil
    {
        public float Glow { get; private set; }
        public float Warmth { get; private set; }
        public bool LineShown { get; private set; }
        public string Line { get; private set; } = string.Empty;
        public float LineAlpha { get; private set; }
    }
}
