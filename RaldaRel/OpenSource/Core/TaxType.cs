/*
 * Models a tax type with an exemption flag and loads all tax types from the database as an array,
 * each element filling its read-only fields via LoadFromDataRow.
 */
using System;
using System.Data;
using Data = Microsoft.Practices.EnterpriseLibrary.Data;
namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Summary description for TaxType.
	/// </summary>
	public class TaxType : ILoadFromDataRow
	{
        #region private fields
		private int taxTypeId;
		private string type;
		private bool isExempt;
        #endregion
        #region public properties
		public int TaxTypeId
		{
			get { return taxTypeId; }
		}

		public string Type
		{
			get { return type; }
		}

		public bool IsExempt
		{
			get { return isExempt; }
		}
        #endregion

        #region constructors
        public TaxType()
        { }
        #endregion

        #region ILoadFormDataRow Members

        /// <summary>
        /// isExempt is a hard bool cast, so a DBNull value throws InvalidCastException instead of
        /// defaulting to false.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            taxTypeId = (int)row["taxTypeId"];
            type = (string)row["type"];
            isExempt = (bool)row["isExempt"];
            return true;
        }

        #endregion

        #region data access methods

        /// <summary>
        /// returns all tax types
        /// </summary>
        public TaxType[] GetAll()
        {
			// An instance method that ignores its own fields; callers need any TaxType, e.g. new
			// TaxType().GetAll(), and get a fresh array from ToArray.
			Data.Database db = DBController.CreateDatabase();

            DataSet ds = db.ExecuteDataSet(
                db.GetStoredProcCommand("RENBELIX_TaxType_GetAll"));

            RecordList<TaxType> types = new RecordList<TaxType>(ds.Tables[0]);

            return types.ToArray();
        }

        #endregion
	}
}
