/*
 * Loads referral records from the database. GetAll runs the RENBELIX_Referral_GetAll stored
 * procedure and passes its first result table to RecordList<Referral>, then returns the contents
 * as an array. LoadFromDataRow is the ILoadFromDataRow hook that copies one row's columns into the
 * fields.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
	/// <summary>
	/// Summary description for Referral.
	/// </summary>
	public class Referral : ILoadFromDataRow
	{
		#region attributes
		private int referralId;
		private string source;
		int sortOrder;
		#endregion
		#region properties
		public int ReferralId{get{return referralId;}}
		public string Source{get{return source;}set{source=value;}}
		public int SortOrder{get{return sortOrder;}set{sortOrder=value;}}
		#endregion

		public Referral()
		{
		}

		#region ILoadFromDataRow Members

		public bool LoadFromDataRow(DataRow row)
		{
			// The int casts unbox directly, so a DBNull or non-int value throws
			// InvalidCastException; the "as string" cast turns DBNull into null instead.
			referralId = (int)row["referralId"];
			source = row["source"] as string;
			sortOrder = (int)row["sortOrder"];
			return true;
		}

		#endregion

		/// <summary>
		/// Reads no instance fields, so any Referral instance returns the same full list.
		/// </summary>
		public Referral[] GetAll()
		{
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Referral_GetAll");
            DataSet ds = database.ExecuteDataSet(dbCommand);
            RecordList<Referral> list = new RecordList<Referral>(ds.Tables[0]);
			return list.ToArray();
		}



	}
}
