/*
 * Stand-in for the night beat's cinematic side (falling asleep under the stars, with reminders
 * and repeats while the player stays idle and the seals of the night). It holds the values the
 * ending reports read, at rest; Phase is set by the director.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatNuit : EndingBeat
    {
        public bool Interactive { get; private set; }
        public float Idle { get; private set; }
        public int Reminders { get; private set; }
        public int Repeats { get; private set; }
        public int Seals { get; private set; }
    }
}
