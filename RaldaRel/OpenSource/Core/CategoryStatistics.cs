/*
 * Reads a category's product count and product quantity by running a stored procedure for the
 * category id and taking the first row of its first result table. Get runs the procedure into a
 * DataSet and builds a RecordList from that table, while LoadFromDataRow fills one instance from
 * one row.
 */
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace RaldaRel.OpenSource.Core
{
    public class CategoryStatistics : ILoadFromDataRow
    {
        int productCount;
        public int ProductCount
        {
            get { return this.productCount; }
        }

        int productQuantity;
        public int ProductQuantity
        {
            get { return this.productQuantity; }
        }

        public CategoryStatistics(){ }

        public bool LoadFromDataRow(DataRow row)
        {
            // A null result from the conversion becomes 0.
            this.productCount = DBHelper.ToNullableInt(row["productCount"]) ?? 0;
            this.productQuantity = DBHelper.ToNullableInt(row["productQuantity"]) ?? 0;

            return true;
        }

        public static CategoryStatistics Get(int categoryId)
        {
            Database database = DBController.CreateDatabase();
            // The category id is passed by position as the procedure's parameter value.
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Category_GetStatistics", categoryId);

            DataSet dataSet = database.ExecuteDataSet(dbCommand);

            RecordList<CategoryStatistics> listStatistics = new RecordList<CategoryStatistics>(dataSet.Tables[0]);
            // Only the first row is returned, and any further rows are ignored.
            return listStatistics[0];
        }
        
    }
}
