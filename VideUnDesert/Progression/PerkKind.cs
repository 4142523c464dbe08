/*
 * Kinds of perk reward, numbered explicitly so serialized values stay stable.
 */
namespace VideUnDesert.Progression
{
    public enum PerkKind
    {
        Stat = 0,
        Eclats = 1,
        Money = 2,
        Worker = 3,
    }
}
