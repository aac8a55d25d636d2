/*
 * Lists five product sort orders, and FeaturedItem, being 0, is the default.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ProductSortBy
    {
        // Fields
        AlphabeticalAsc = 1,
        AlphabeticalDesc = 2,
        FeaturedItem = 0,
        PriceAesc = 3,
        PriceDesc = 4
    }
}
