/*
 * Names three product lists, with Featured as the default 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ProductListType
    {
        // Fields
        Featured = 0,
        New = 1,
        Sale = 2
    }
}
