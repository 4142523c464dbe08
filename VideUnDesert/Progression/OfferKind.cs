/*
 * Categories of offer the shop can present, each with a fixed integer value.
 */
namespace VideUnDesert.Progression
{
    public enum OfferKind
    {
        Tool = 0,
        Container = 1,
        Machine = 2,
        Crew = 3,
        Structure = 4,
        Industry = 5,
    }
}
