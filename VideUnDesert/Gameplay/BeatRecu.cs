/*
 * Stand-in for the receipt beat's cinematic side (the staging around the printed receipt, which
 * the ReceiptPanel itself prints). It holds only the Phase the director sets, which the ending
 * reports read.
 */
namespace VideUnDesert.Gameplay
{
    public sealed class BeatRecu : EndingBeat
    {
    }
}
