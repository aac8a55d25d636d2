/*
 * Describes a navigation tab and offers stored-procedure based list, add, update and delete
 * operations. GetAll serves the list from a per-host cache entry and reloads it from the database
 * only on a miss, attaching a SQL cache dependency to the new entry. LoadFromDataRow fills each
 * Tab's read-only fields from one result row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Data = Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
	/// <summary>
	/// returns a summary about a given Tab
	/// </summary>
	public class Tab : ILoadFromDataRow
	{
		#region private fields
		private int     tabId;
		private int     sortOrder;
		private string  name;
		private string  link;
		#endregion

		#region public properties
		/// <summary>
		/// gets the TabId
		/// </summary>
		public int TabId
		{
			get { return this.tabId; }
		}

		public int SortOrder
		{
			get { return this.sortOrder; }
		}

		/// <summary>
		/// gets the Name
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// gets the Link
		/// </summary>
		public string Link
		{
			get { return this.link; }
		}
		#endregion

		#region constructors
		public Tab()
		{ }
		#endregion

        #region ILoadFromDataRow Members

        public bool LoadFromDataRow(DataRow row)
        {
            this.tabId = (int)row["tabId"];
            // Name uses as string, so a DBNull name becomes null, while link and the two integer
            // columns are hard casts that throw on DBNull.
            this.name = row["name"] as string;
            this.link = (string)row["link"];
            this.sortOrder = (int)row["sortOrder"];
            return true;
        }

        #endregion
        
        #region data access methods
        public static List<Tab> GetAll()
        {
			List<Tab> tabs = null;
			// The host is part of the key so each host keeps its own list, e.g. host "a" uses key
			// "a_Tab_GetAll".
			string cacheKey = string.Format("{0}_Tab_GetAll",
				SiteNavigation.GetHost());

			object cache = Utils.Cache.Get(cacheKey);

			if (cache == null)
			{
				Data.Database db = Controller.DBController.CreateDatabase();

				System.Data.Common.DbCommand cmd =
					db.GetStoredProcCommand("RENBELIX_Tab_GetAll");

				// The dependency is built from the command before it is executed, since a
				// SqlCommand-based dependency registers its change notification when that command
				// runs; the cast throws if the command is not a SqlCommand.
				System.Web.Caching.SqlCacheDependency dependency =
					Controller.DBController.GetSqlCacheDependency((System.Data.SqlClient.SqlCommand)cmd);

				DataSet ds = db.ExecuteDataSet(cmd);

				tabs = new RecordList<Tab>(ds.Tables[0]);

				Utils.Cache.Insert(cacheKey, tabs, dependency);
			}
			else
				tabs = (List<Tab>)cache;

			return tabs;
        }

        
        /// <summary>
        /// adds a custom tab
        /// </summary>
        /// <param name="name"></param>
        /// <param name="link"></param>
        public static int Add(string name, string link)
        {
			Data.Database db = Controller.DBController.CreateDatabase();
			// Converts the first column of the first returned row; if no row comes back,
			// ExecuteScalar yields null and Convert.ToInt32 gives 0.
			return Convert.ToInt32(db.ExecuteScalar(
				db.GetStoredProcCommand("RENBELIX_Tab_Add", name, link)));
        }

        /// <summary>
        /// updates a tab
        /// </summary>
        /// <param name="tabId"></param>
        public static void Update(int tabId, string name, string link, int sortOrder)
        {
			Data.Database db = Controller.DBController.CreateDatabase();
			db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_Tab_Update",
				tabId, name, link, sortOrder));
        }

        /// <summary>
        /// deletes a tab
        /// </summary>
        /// <param name="tabId"></param>
        public static void Delete(int tabId)
        {
			Data.Database db = Controller.DBController.CreateDatabase();
			db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_Tab_Delete",
				tabId));
        }
        #endregion
	}
}
