/*
 * Holds one selection type record, an integer id and a type string, and reads them from the
 * database through the RENBELIX_SelectionType_GetAll stored procedure. GetAll runs that procedure,
 * takes only the first result table and turns it into an array through RecordList. LoadFromDataRow
 * fills an existing instance from a single row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace GarneRel.RaldaRel.Common.Object
{
    [Serializable]
    public class SelectionType : ILoadFromDataRow
    {
        private int selectionTypeId;
        private string type;

        #region Public Properties

        public int SelectionTypeId
        {
            get { return selectionTypeId; }
            set { selectionTypeId = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion


        public SelectionType()
        {
        }

        public SelectionType(int selectionTypeId, string type)
        {
            this.selectionTypeId = selectionTypeId;
            this.type = type;
        }


        /// <summary>
        /// Copies both columns with direct casts, so a DBNull or differently typed value throws
        /// InvalidCastException instead of returning false. Whenever it returns, the result is
        /// true.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            selectionTypeId = (int)row["selectionTypeId"];
            type = (string)row["type"];
            return true;
        }


        public static SelectionType[] GetAll()
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database database = DBController.CreateDatabase();

            DbCommand getOptionTypesCommand = database.GetStoredProcCommand("RENBELIX_SelectionType_GetAll");
            DataSet dataSet = database.ExecuteDataSet(getOptionTypesCommand);

            RecordList<SelectionType> list = new RecordList<SelectionType>(dataSet.Tables[0]);
            return list.ToArray();
        }

    }
}
