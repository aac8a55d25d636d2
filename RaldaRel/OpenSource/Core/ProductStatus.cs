/*
 * Models a product status row and loads all statuses from the database into an array, each entry
 * filled through LoadFromDataRow from the first result table.
 */
using System;
using System.Data;
using Data = Microsoft.Practices.EnterpriseLibrary.Data;
namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Summary description for ProductStatus.
	/// </summary>
	public class ProductStatus : ILoadFromDataRow
	{
        #region private fields
        private int statusId;
        private string status;
        #endregion
        #region public properties
        public int StatusId
        {
            get { return statusId; }
        }

        public string Status
        {
            get { return status; }
        }
        #endregion

        #region constructors

        public ProductStatus()
        { }
        #endregion

        #region ILoadFromDataRow Members

        public bool LoadFromDataRow(DataRow row)
        {
            statusId = (int)row["statusId"];
            status = (string)row["status"];
            return true;
        }

        #endregion

        #region data access methods
        /// <summary>
        /// GetAll is an instance method, so it is called on some ProductStatus object, e.g. new
        /// ProductStatus().GetAll(); it does not read that object's fields and returns a new array
        /// from ToArray.
        /// </summary>
        public ProductStatus[] GetAll()
        {
			Data.Database db = DBController.CreateDatabase();

            DataSet ds = db.ExecuteDataSet(
                db.GetStoredProcCommand("RENBELIX_ProductStatus_GetAll"));

            RecordList<ProductStatus> statuses = new RecordList<ProductStatus>(ds.Tables[0]);

            return statuses.ToArray();
        }
        #endregion
	}
}
