/*
 * Stand-in for the waking beat's cinematic side (dawn, waking alone or among the crew, the
 * workers' first lines). It holds the values the ending reports read, at rest; Phase is set by
 * the director.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatReveil : EndingBeat
    {
        public bool Alone { get; private set; }
        public int WorkerLines { get; private set; }
        public int WorkerLinesSeen { get; private set; }
        public bool FirstLineSeen { get; private set; }
    }
}
