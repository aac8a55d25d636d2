/*
 * Numbers four card brands from 1, so an unset 0 matches none.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum CreditCartTypeEnum
    {
        // Fields
        Amex = 3,
        Discover = 4,
        MasterCard = 2,
        Visa = 1
    }
}
