/*
 * Where a research entry stands, from owned to blocked by a parent or by level.
 */
namespace VideUnDesert.Progression
{
    public enum ResearchStatus
    {
        Owned = 0,
        Available = 1,
        NeedsParent = 2,
        NeedsLevel = 3,
    }
}
