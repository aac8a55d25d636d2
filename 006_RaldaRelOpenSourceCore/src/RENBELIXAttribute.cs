using System;
using System.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A product attribute such as colour or size.
    /// </summary>
    [Serializable]
    public class RENBELIXAttribute : ILoadFromDataRow
    {
        private int attributeId;
        private string name;
        private bool isRequired;

        public int AttributeId
        {
            get { return attributeId; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Whether a value must be chosen before the product goes into a cart.
        /// </summary>
        public bool IsRequired
        {
            get { return isRequired; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            attributeId = (int)row["attributeId"];
            name = (string)row["name"];
            isRequired = (bool)row["isRequired"];
            return true;
        }

        /// <summary>
        /// Names the attribute table of a product result ("Attribute") and returns the index after it.
        /// </summary>
        public static int SetAttributeTableRelations(DataSet ds, int tableIndex)
        {
            ds.Tables[tableIndex++].TableName = "Attribute";
            return tableIndex;
        }
    }
}
