/*
 * Stops the whole site once the ending has stopped it - crew, machine, pumps and industry - and
 * lets it run again otherwise. Refresh reads EndingState.Stopped into Frozen, which the site's
 * workers check every frame, and parks the machine at once. TakeLoads settles what is still in
 * transit, the crew's barrows and the machine's load, selling them so the receipt counts them.
 */
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public static class SiteFreeze
    {
        public static bool Frozen { get; private set; }

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            Frozen = false;
        }

        public static void Refresh()
        {
            Frozen = EndingState.Stopped;
            Excavator machine = Excavator.Instance;
            if (Frozen && machine != null)
            {
                machine.DigHeld = false;
                machine.Drive(0f, 0f);
                machine.SetEngine(false);
            }
        }

        public static void TakeLoads()
        {
            if (WorkSite.Instance != null) WorkSite.Instance.TakeLoads();
            GameState state = Game.State;
            if (state.machineGrains <= 0d) return;
            state.machineSold += state.machineGrains;
            Merchant.Sell(state.machineGrains);
            state.machineGrains = 0d;
            state.NotifyChanged();
        }
    }
}
