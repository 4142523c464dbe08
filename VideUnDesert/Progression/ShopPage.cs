/*
 * Pages of the shop, each with a fixed integer value.
 */
namespace VideUnDesert.Progression
{
    public enum ShopPage
    {
        Items = 0,
        Marcel = 1,
        Research = 2,
        Showcase = 3,
    }
}
