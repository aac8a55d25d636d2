/*
 * Represents a role with a discount rate and a minimum order amount, and reads or writes roles
 * through stored procedures. GetAll and Get turn the first result table into RENBELIXRole objects
 * with RecordList, while Add, Update and Delete pass plain values. Update and Delete find the role
 * by name, not by roleId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Domain object holding persisted data about a role that has been created in GarneRel.RaldaRel.
    /// </summary>
    public class RENBELIXRole : ILoadFromDataRow
    {
        private int roleId;
        private string name;
        private decimal discountRate;
        private decimal minOrderAmount;

		#region Propery
		/// <summary>
		/// RoleId
		/// </summary>
        public int RoleId { get { return roleId; } }
		/// <summary>
		/// DiscountRate 
		/// </summary>
        public decimal DiscountRate { get { return discountRate; } }
		/// <summary>
		/// minOrderAmount 
		/// </summary>
        public decimal MinOrderAmount { get { return minOrderAmount; } }
		/// <summary>
		/// Name 
		/// </summary>
        public string Name { get { return name; } }

        #endregion 

		#region Constructor
	
        /// <summary>
        /// Fields are filled only by LoadFromDataRow, so an object made here keeps default values.
        /// </summary>
        public RENBELIXRole() { }

        #endregion

		#region ILoadFromDataRow Members
   
        /// <summary>
        /// LoadFromDataRow
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            // All four columns are cast directly, so a DBNull in any of them throws.
            this.roleId = (int)row["roleId"];
            this.name = (string)row["name"];
            this.discountRate = (decimal)row["discountRate"];
            this.minOrderAmount = (decimal)row["minOrderAmount"];
            return true;
        }
    	#endregion

		#region DataAccess

		/// <summary>
		/// Returns the roles from the first result table; no paging or filter values are sent.
		/// </summary>
		public static List<RENBELIXRole> GetAll()
		{
			Database db = DBController.CreateDatabase();
			DbCommand comm = db.GetStoredProcCommand("RENBELIX_Role_GetAll");
			DataSet ds = db.ExecuteDataSet(comm);
			return new RecordList<RENBELIXRole>(ds.Tables[0]);
		}

		/// <summary>
		/// Gives the role from the first row, or null when the procedure returns no rows.
		/// </summary>
		public static RENBELIXRole Get(string name)
		{
			Database db = DBController.CreateDatabase();
			DbCommand comm = db.GetStoredProcCommand("RENBELIX_Role_Get", name);
			DataSet ds = db.ExecuteDataSet(comm);
			RecordList<RENBELIXRole> roles = new RecordList<RENBELIXRole>(ds.Tables[0]);
			if (roles == null || roles.Count == 0) return null;
			return roles[0];
		}
		
        public static int Add(string name, decimal discountRate, decimal minOrderAmount)
        {
            Database d = DBController.CreateDatabase();
            // Arguments bind by position to the procedure's parameters, and the scalar result is
            // converted to int.
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Role_Add", name, discountRate, minOrderAmount);
            return System.Convert.ToInt32(d.ExecuteScalar(comm));
        }

		/// <summary>
		/// The name is the only value sent that can identify the role; discountRate and
		/// minOrderAmount carry the new values.
		/// </summary>
		public static void Update(string name, decimal discountRate, decimal minOrderAmount)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Role_Update", name, discountRate, minOrderAmount);
            d.ExecuteNonQuery(comm);
        }

	    /// <summary>
	    /// Identifies the role by name alone, as Update does.
	    /// </summary>
	    public static void Delete(string name)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Role_Delete", name);
            d.ExecuteNonQuery(comm);
        }

        #endregion
    }
}
