/*
 * Kinds of order, numbered explicitly so stored values stay stable.
 */
namespace VideUnDesert.Progression
{
    public enum OrderKind
    {
        Sell = 0,
        Rush = 1,
        Hand = 2,
        FullLoads = 3,
        Finds = 4,
        Scarabs = 5,
        Crew = 6,
        Machine = 7,
        Pump = 8,
    }
}
