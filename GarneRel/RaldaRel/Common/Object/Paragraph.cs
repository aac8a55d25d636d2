/*
 * Turns stored paragraph rows into objects whose text is shown only when their conditions match
 * the current request, and wraps the stored procedures that read and write those rows. Load reads
 * a paragraph by id or by name, keeps it in a per-host cache tied to a SQL cache dependency, and
 * fills it through LoadFromDataRow. ResolvedText checks the comma-separated conditions against the
 * request, then resolves URLs in the text and swaps in tokens. Add, Update and Delete only run
 * procedures and leave any cached copies to their dependency.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Caching;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// Fields are set only by LoadFromDataRow and exposed read-only, so a loaded instance can be
    /// kept in the cache and shared.
    /// </summary>
    public class Paragraph : ILoadFromDataRow
    {
        private int paragraphId;
        private int sortOrder;
        private string name;
        private string conditions;
        private string text;

        #region Public propreties

        public int ParagraphId { get { return paragraphId; } }

        public int SortOrder { get { return sortOrder; } }

        public string Name { get { return name; } }

        public string Conditions { get { return conditions; } }

        public string Text { get { return text; } }

        /// <summary>
        /// Returns null when any condition fails, otherwise the text after URL resolution and then
        /// token replacement, so callers must treat null as "do not show".
        /// </summary>
        public string ResolvedText { get {return CheckCondition() ? ReplaceTokens(SiteNavigation.ResolveUrlInText(text)) : null ;}  }

        #endregion

        #region Utility functions

        /// <summary>
        /// Conditions look like "discountgroup=true,https=false" and every recognised pair must
        /// match for the result to be true; null or empty conditions always pass.
        /// </summary>
        private bool CheckCondition()
        {
            if (!string.IsNullOrEmpty(conditions))
            {
                string[] conditionList = conditions.Split(new char[] { ',' });
                foreach (string condition in conditionList)
                {
                    // Parts are not trimmed, so "https = true" yields the key "https " and no
                    // match.
                    string[] condPair =  condition.Split(new char[] { '=' });

                    // Pairs without exactly one '=' (such as "a=b=c" or "https") are skipped
                    // rather than failing the check.
                    if (2 == condPair.Length) // cond name = cond value
                    {
                        // Keys compare case-insensitively; an unknown key falls through and does
                        // not block the paragraph.
                        switch (condPair[0].ToLower())
                        {
                            case "discountgroup":
                                if (WebUtils.IsDiscountGroup() != GetBoolean(condPair[1]))
                                    return false;
                                break;

                            case "https":
                                bool isSecure = false;
                                // Outside a request the connection counts as not secure, so
                                // "https=false" passes and "https=true" fails.
                                if (null != System.Web.HttpContext.Current)
                                    isSecure = System.Web.HttpContext.Current.Request.IsSecureConnection;

                                if (isSecure != GetBoolean(condPair[1]))
                                    return false;
                                break;
                        }
                    }
                }
            }

            return true;
        }

        private string ReplaceTokens(string text)
        {
            // Each pass rebuilds the map, so the token value follows the current request's scheme.
            Dictionary<string, string> tokenMap = new Dictionary<string, string>();
            // mapping
            // Outside a request the connection counts as not secure, as in the condition check.
            tokenMap.Add("%HTTP_SSL%", null != System.Web.HttpContext.Current && System.Web.HttpContext.Current.Request.IsSecureConnection ? "https://ssl" : "http://www");

            foreach (string key in tokenMap.Keys)
            {
                text = text.Replace(key, tokenMap[key]);
            }
            return text;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case; any other text, including empty,
        /// makes the result false.
        /// </summary>
        private bool GetBoolean(string value)
        {
            bool result = true;
            bool.TryParse(value, out result);
            return result;
        }

        #endregion Utility functions
	
        #region Constructors

        public Paragraph()
        {
        }

        #endregion

        #region ILoadFromDataRow Members

        /// <summary>
        /// Null in name or conditions becomes a null string through "as"; paragraphId, text and
        /// sortOrder are hard casts and throw on null or on a different column type.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            this.paragraphId = (int)row["paragraphId"];
            this.name = row["name"] as string;
            this.conditions = row["conditions"] as string;
            this.text = (string)row["text"];
            this.sortOrder = (int)row["sortOrder"];
            return true;
        }

        #endregion

        #region CRUD

        public static Paragraph Load(int paragraphId)
        {
            Paragraph paragraph = null;
            // The host is part of the key so each site keeps its own copy, e.g. host "shop" and id
            // 5 give "shop_Paragraph_id_5"; the name lookup uses a separate key, so one paragraph
            // can be cached twice.
            string cacheKey = string.Format("{0}_Paragraph_id_{1}", SiteNavigation.GetHost(), paragraphId);

            object obj = Utils.Cache.Get(cacheKey);
            if (null == obj)
            {
                // create the DatabaseProviderFactory and the database object
                Database db = DBController.CreateDatabase();

                // set the stored procedure name
                DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_Get",
                                                              paragraphId
                                                              );

                // The dependency is built from the command before it runs, as SQL cache
                // dependencies must be attached before execution; the cast needs a SQL Server
                // command and throws otherwise.
                SqlCacheDependency dependency = DBController.GetSqlCacheDependency((SqlCommand)dbCommand);

                // Execute the dataset
                DataSet ds = db.ExecuteDataSet(dbCommand);

                RecordList<Paragraph> recordList = new RecordList<Paragraph>(ds.Tables[0]);
                // A missing paragraph is not cached, so every lookup of an unknown id goes back to
                // the database.
                if (null == recordList || 0 == recordList.Count)
                    return null;

                // Only the first row is used if the procedure returns several.
                paragraph = recordList[0];

                Utils.Cache.Insert(cacheKey, paragraph, dependency);
            }
            else
                paragraph = (Paragraph)obj;

            return paragraph;
        }

        public static Paragraph Load(string name)
        {
            Paragraph paragraph = null;
            // Same flow as the id lookup, keyed as host plus "_Paragraph_name_" plus the name.
            string cacheKey = string.Format("{0}_Paragraph_name_{1}", SiteNavigation.GetHost(), name);

            object obj = Utils.Cache.Get(cacheKey);
            if (null == obj)
            {
                // create the DatabaseProviderFactory and the database object
                Database db = DBController.CreateDatabase();

                // set the stored procedure name
                DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_GetByName",
                                                              name
                                                              );

                SqlCacheDependency dependency = DBController.GetSqlCacheDependency((SqlCommand)dbCommand);

                // Execute the dataset
                DataSet ds = db.ExecuteDataSet(dbCommand);

                RecordList<Paragraph> recordList = new RecordList<Paragraph>(ds.Tables[0]);
                // As with the id lookup, nothing is cached when no row comes back.
                if (null == recordList || 0 == recordList.Count)
                    return null;

                paragraph = recordList[0];

                Utils.Cache.Insert(cacheKey, paragraph, dependency);
            }
            else
                paragraph = (Paragraph)obj;

            return paragraph;
        }

        public static int Add(string pageName, string content)
        {
            // create the DatabaseProviderFactory and the database object
            Database db = DBController.CreateDatabase();

            // set the stored procedure name
            DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_Add",
                                                            pageName,
                                                            content);

            // Returns the first column of the first row the procedure yields, converted to int.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand));
        }

        public static void Update(int paragraphId, string content, int sortOrder)
        {
            // create the DatabaseProviderFactory and the database object
            Database db = DBController.CreateDatabase();

            // set the stored procedure name
            DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_Update",
                                                            paragraphId,
                                                            content,
                                                            sortOrder);

            // No cache entry is removed here; copies made by Load rely on their SQL cache
            // dependency to expire.
            db.ExecuteNonQuery(dbCommand);
        }

        public static void Update(string name, string content)
        {
            // create the DatabaseProviderFactory and the database object
            Database db = DBController.CreateDatabase();

            // set the stored procedure name
            DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_UpdateByName",
                                                            name,
                                                            content
                                                            );

            // Like the id-based update, this leaves cached copies to their dependency.
            db.ExecuteNonQuery(dbCommand);
        }

        public static void Delete(int paragraphId)
        {
            // create the DatabaseProviderFactory and the database object
            Database db = DBController.CreateDatabase();

            // set the stored procedure name
            DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_Paragraph_Delete",
                                                            paragraphId);

            // Deletion also relies on the cache dependency to drop cached copies.
            db.ExecuteNonQuery(dbCommand);
        }

        #endregion CRUD
    }
}
