/*
 * Numbers three selection styles from 1 to 3, and none is 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum SelectionTypeEnum
    {
        // Fields
        MultiSelectionList = 2,
        SingleSelectionList = 1,
        UserInput = 3
    }
}
