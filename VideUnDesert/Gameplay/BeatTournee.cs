/*
 * Stand-in for the round beat's cinematic side (the gaze guided along the crew watching, the
 * watchers moving and the workers' lines). It holds the values the ending reports read, at rest;
 * Phase is set by the director.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatTournee : EndingBeat
    {
        public float Guiding { get; private set; }
        public int WatchersMoved { get; private set; }
        public int WorkerLines { get; private set; }
        public int WorkerLinesSeen { get; private set; }
    }
}
