/*
 * Holds one product review status row and loads the full list of statuses from the database.
 * GetAll runs a stored procedure and turns the first result table into a RecordList of these
 * objects, which fill their two read-only fields through LoadFromDataRow.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Data = Microsoft.Practices.EnterpriseLibrary.Data;
namespace GarneRel.RaldaRel.Common.Object
{
	/// <summary>
	/// Summary description for ProductReviewStatus.
	/// </summary>
	public class ProductReviewStatus : ILoadFromDataRow
	{
        #region private fields
        private int productReviewStatusId;
        private string status;
        #endregion
        #region public properties
        public int ProductReviewStatusId
        {
            get { return productReviewStatusId; }
        }

        public string Status
        {
            get { return status; }
        }
        #endregion

        #region constructors

        public ProductReviewStatus()
        { }
        #endregion

        #region ILoadFromDataRow Members

        /// <summary>
        /// Both columns are cast directly, so a missing column throws ArgumentException and a
        /// DBNull value throws InvalidCastException; the method never returns false.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            productReviewStatusId = (int)row["productReviewStatusId"];
            status = (string)row["status"];
            return true;
        }

        #endregion

        #region data access methods
        public static List<ProductReviewStatus> GetAll()
        {
			Data.Database db = Controller.DBController.CreateDatabase();

            DataSet ds = db.ExecuteDataSet(
                db.GetStoredProcCommand("RENBELIX_Product_ReviewStatus_GetAll"));

            return new RecordList<ProductReviewStatus>(ds.Tables[0]);
        }
        #endregion
    }
}
