/*
 * Loads pages with their paragraphs from stored procedures into read-only DbPage objects, and adds
 * or deletes pages by name or id. GetAll and Load both get a DataSet whose first table holds pages
 * and second holds paragraphs. SetDBRelations names those tables and links them on pageId, and
 * only then does RecordList build pages from the page table, since LoadFromDataRow needs that
 * link. GetAll keeps the procedure's total row count in the current request's items so GetAllCount
 * can read it later in the same request. Load keeps single pages in a cache keyed by host and
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// Domain object holding persisted data about a Page that has been created in GarneRel.RaldaRel.
    /// </summary>
    public class DbPage : ILoadFromDataRow
    {
        private int pageId;
        private string name;
        private bool deletable;
        /// <summary>
        /// Set only by LoadFromDataRow, from the rows linked through page_paragraph; a DbPage made
        /// with the public constructor keeps it null.
        /// </summary>
        private List<Paragraph> paragraphs;

		#region Properties
		/// <summary>
		/// Page Id
		/// </summary>
        public int PageId { get { return pageId; } }
		/// <summary>
		/// Page Name
		/// </summary>
        public string Name { get { return name; } }
		/// <summary>
		/// Page Delete
		/// </summary>
        public bool Deletable { get { return deletable; } }
		/// <summary>
		/// Paragraphs.
		/// </summary>
        public List<Paragraph> Paragraphs 
        { 
            get { return paragraphs; } 
        }

        #endregion
		#region Contructor 

        /// <summary>
        /// Leaves every field at its default; data arrives only through LoadFromDataRow.
        /// </summary>
        public DbPage() { }

        #endregion
		#region ILoadFromDataRow Members

		/// <summary>
		/// LoadFromDataRow
		/// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            // These direct casts need non-null columns of exactly these types; a DBNull value
            // makes the cast throw.
            this.pageId = (int)row["pageId"];
            this.name = (string) row["name"];
            this.deletable = (bool) row["deletable"];

            // The relation exists only after SetDBRelations has run on the row's DataSet, so a row
            // from any other DataSet throws below instead of giving a page without paragraphs.
            if (row.Table.DataSet.Relations.Contains("page_paragraph"))
            {
                this.paragraphs = new RecordList<Paragraph>(row.GetChildRows("page_paragraph"));
            }
            else
            {
                throw new ApplicationException("Paragraph data is expected when loading Page.");
            }
            return true;
        }

        #endregion

		#region DataAccess

        /// <summary>
        /// rowsPerPage and rowIndex go to the procedure unchanged; sortBy is a column name,
        /// optionally followed by " DESC".
        /// </summary>
        public static List<DbPage> GetAll(int rowsPerPage, int rowIndex, string sortBy)
        {
            Database d = DBController.CreateDatabase();
            DbCommand cmd = d.GetStoredProcCommand("RENBELIX_Page_GetAll");

            d.AddInParameter(cmd, "@rowsPerPage", DbType.Int32, rowsPerPage);
            d.AddInParameter(cmd, "@rowIndex", DbType.Int32, rowIndex);
            // With a null or empty sortBy, neither @orderBy nor @asc is added and the procedure's
            // own ordering applies.
            if (!String.IsNullOrEmpty(sortBy))
            {
                bool asc = true;
                // Example: "name DESC" has length 9, so cutting the last 5 characters leaves
                // "name" with asc false; any other ending, such as lowercase " desc", stays in the
                // column name with asc true.
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    asc = false;
                }
                
                d.AddInParameter(cmd, "@orderBy", DbType.String, sortBy);
                d.AddInParameter(cmd, "@asc", DbType.Boolean, asc);
            }
            d.AddOutParameter(cmd, "@total", DbType.Int32, 4);

            DataSet ds = d.ExecuteDataSet(cmd);
            // The output parameter can only be read once ExecuteDataSet has run.
            int count = (int)d.GetParameterValue(cmd, "@total");

            // Must come before RecordList, because loading each page reads the page_paragraph
            // relation.
            SetDBRelations(ds);
            List<DbPage> pages = new RecordList<DbPage>(ds.Tables["Page"]);

            // save count for GetAllCount later
            if (!(null == System.Web.HttpContext.Current))
                System.Web.HttpContext.Current.Items[GetAllCountCacheKey()] = count;

            return pages;
        }

        public static int GetAllCount()
        {
            // Stays 0 when there is no HTTP context or GetAll has not run earlier in the same
            // request for this host.
            int count = 0;
            // Retrieve from memory!
            if (System.Web.HttpContext.Current != null 
                && null != System.Web.HttpContext.Current.Items[GetAllCountCacheKey()])
                count = (int)System.Web.HttpContext.Current.Items[GetAllCountCacheKey()];

            return count;
        }

        private static string GetAllCountCacheKey()
        { 
            // The host in the key keeps counts for different hosts apart within a request.
            return String.Format("DbPageGetAll_{0}", SiteNavigation.GetHost());
        }

        public static DbPage Load(string name)
        {  
            DbPage pg = null;            
            // The key holds both host and page name, so the same name on two hosts is cached
            // separately.
            string c_key = String.Format("{0}_DbPage_name_{1}", SiteNavigation.GetHost(), name);
            object o = Utils.Cache.Get(c_key);
            if (null == o)
            {               
                Database d = DBController.CreateDatabase();
                DbCommand cmd = d.GetStoredProcCommand("RENBELIX_Page_GetByName", name);

                // Cache dependent on associate Page.
                System.Web.Caching.SqlCacheDependency sqlDep = DBController.GetSqlCacheDependency((System.Data.SqlClient.SqlCommand)cmd);

                DataSet ds = d.ExecuteDataSet(cmd);
                SetDBRelations(ds);

                List<DbPage> pages = new RecordList<DbPage>(ds.Tables[0]);
                // An empty result returns before the insert, so a missing name is queried again on
                // every call.
                if (pages != null && pages.Count > 0) pg = pages[0];
                else
                    return null;

                // The SqlCacheDependency built from the command evicts this entry when SQL Server
                // reports a change to the command's results.
                Utils.Cache.Insert(c_key, pg, sqlDep);
            }
            else
            {
                // Every caller gets the same cached instance until eviction, including its
                // Paragraphs list.
                pg = (DbPage)o;
            }

            return pg;
        }
  
        public static int Add(string name)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Page_Add", name);
            // The procedure's scalar result is converted to int and returned.
            return System.Convert.ToInt32(d.ExecuteScalar(comm));
        }

        public static void Delete(int pageId)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Page_Delete", pageId);
            d.ExecuteNonQuery(comm);
        }

        #endregion Data Access

        #region Helpers
        /// <summary>
        /// Setup appropriate relations among the tables in a dataset of DbPage.
        /// </summary>
        private static void SetDBRelations(DataSet ds)
        {
            // Expects at least two result tables, pages first. Adding the relation also adds
            // constraints, so a paragraph whose pageId has no page row makes this throw.
            int i = 0;
            ds.Tables[i++].TableName = "Page";
            ds.Tables[i++].TableName = "Paragraph";

            ds.Relations.Add("page_paragraph",
                ds.Tables["Page"].Columns["pageId"], ds.Tables["Paragraph"].Columns["pageId"]);
        }
        #endregion Helpers
    }
}
