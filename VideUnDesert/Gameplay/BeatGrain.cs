/*
 * Stand-in for the last-grain beat's cinematic side (the player carrying the grain to the funnel
 * on a tether, Marcel's reminders, the grain's ride up the funnel). It holds the values the ending
 * reports read, at rest; Phase is set by the director.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatGrain : EndingBeat
    {
        public bool CanDropNow { get; private set; }
        public int Reminders { get; private set; }
        public string LastReminder { get; private set; } = string.Empty;
        public float TetherPull { get; private set; }
        public float RideProgress { get; private set; }
        public float RideSpeed { get; private set; }
    }
}
