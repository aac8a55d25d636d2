using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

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

        public static List<RENBELIXAttribute> GetAll(string host)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<RENBELIXAttribute>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_Attribute_GetAll")).Tables[0]);
        }

        public static RENBELIXAttribute Get(string host, int attributeId)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<RENBELIXAttribute>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_Attribute_Get", attributeId)).Tables[0])[0];
        }

        /// <summary>
        /// Adds an attribute: its name, the name shown, whether a value must be chosen, how values are chosen
        /// (SelectionTypeEnum) and its place in lists; returns its id.
        /// </summary>
        public static int Add(string host, string name, string displayName, bool isRequired, int selectionTypeId, int sortOrder)
        {
            Database db = DBController.CreateDatabase(host);
            return Convert.ToInt32(db.ExecuteScalar(db.GetStoredProcCommand("RENBELIX_Attribute_Add", name, displayName, isRequired, selectionTypeId, sortOrder)));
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
