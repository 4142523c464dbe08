/*
 * Identifiers for the player stats that bonuses raise; Structures reads several of them for slots,
 * drone units, belt length and output.
 */
namespace VideUnDesert.Progression
{
    public enum Stat
    {
        Hand = 0,
        Reach = 1,
        Capacity = 2,
        Speed = 3,
        Battery = 4,
        Crew = 5,
        CrewSpeed = 6,
        Machine = 7,
        MachineLoad = 8,
        Price = 9,
        Pump = 10,
        /// <summary>
        /// PumpSlots, RelaySlots, BeltSlots, ClaimSlots and IndustrySlots are each added to a
        /// definition's baseSlots through SlotStat.
        /// </summary>
        PumpSlots = 11,
        RelaySlots = 12,
        Detector = 13,
        FindValue = 14,
        ScarabRate = 15,
        FeverTime = 16,
        OrderReward = 17,
        MeteorRate = 18,
        EclatGain = 19,
        Industry = 20,
        IndustrySlots = 21,
        BeltSlots = 22,
        ClaimSlots = 23,
        Drones = 24,
        BeltLength = 25,
    }
}
