using System;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A test of one named value: equal (or not equal) to a text, or to one of the texts of a comma-separated list;
    /// texts compare without case.
    /// </summary>
    [Serializable]
    public class Condition
    {
        private string name;
        private ConditionOperator conditionOperator;
        private ConditionValueType valueType;
        private string value;

        /// <summary>
        /// The name of the value tested.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public Condition(string name, ConditionOperator conditionOperator, ConditionValueType valueType, string value)
        {
            this.name = name;
            this.conditionOperator = conditionOperator;
            this.valueType = valueType;
            this.value = value;
        }

        /// <summary>
        /// Gets whether a value meets the condition.
        /// </summary>
        public bool IsMet(string actual)
        {
            bool equal = valueType == ConditionValueType.List
                ? Array.Exists(value.Split(','), v => string.Equals(v.Trim(), actual, StringComparison.OrdinalIgnoreCase))
                : string.Equals(value, actual, StringComparison.OrdinalIgnoreCase);
            return equal == (conditionOperator == ConditionOperator.Equal);
        }
    }
}
