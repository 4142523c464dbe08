/*
 * What every beat object of the ending shares: Phase, the cue of the line the beat is at while the
 * director runs it, empty otherwise. The director sets it as it speaks each line.
 */
namespace VideUnDesert.Gameplay
{
    public abstract class EndingBeat
    {
        public string Phase { get; internal set; } = string.Empty;
    }
}
