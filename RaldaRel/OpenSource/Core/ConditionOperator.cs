/*
 * Gives the two condition operators, with Equal as the default 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ConditionOperator
    {
        // Fields
        Equal = 0,
        NotEqual = 1
    }
}
