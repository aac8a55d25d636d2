/*
 * Gives two theme override modes, with PartialOverride as the default 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ThemesOverrideType
    {
        // Fields
        FullOverride = 1,
        PartialOverride = 0
    }
}
