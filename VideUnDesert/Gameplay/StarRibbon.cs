/*
 * Stand-in for the ending's cinematic side of the ribbon of stars rising from the ember jar into
 * the night sky. It holds the values the ending reports read, at rest (not playing).
 */
namespace VideUnDesert.Gameplay
{
    public sealed class StarRibbon
    {
        public bool Playing { get; private set; }
        public bool Sustaining { get; private set; }
        public float Progress { get; private set; }
    }
}
