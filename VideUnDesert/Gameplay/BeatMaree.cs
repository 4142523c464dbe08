/*
 * Stand-in for the tide beat's cinematic side (the water coming into the emptied desert). It holds
 * only the Phase the director sets, which the ending reports read.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatMaree : EndingBeat
    {
    }
}
