/*
 * Says whether a condition value is Text, the default 0, or List.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ConditionValueType
    {
        // Fields
        List = 1,
        Text = 0
    }
}
