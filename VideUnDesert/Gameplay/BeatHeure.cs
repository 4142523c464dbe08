/*
 * Stand-in for the "13 h 41" beat's cinematic side (the clock starting again and the sunset). It
 * holds only the Phase the director sets, which the ending reports read.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatHeure : EndingBeat
    {
    }
}
