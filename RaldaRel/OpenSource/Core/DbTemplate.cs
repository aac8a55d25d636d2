/*
 * Loads named text templates from a database and writes them out as files under a template folder
 * for each host. It builds on DbFileBase: this class supplies the file location, the timestamp
 * procedure name and the way a missing file is created. To create a file it fetches the template
 * row by name and passes the text to a replaceable writer delegate, which by default writes
 * straight to disk. Static methods list, add, update and delete templates through stored
 * procedures. Update and delete then clear the cached entry for that name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Web;
using System.IO;

namespace RaldaRel.OpenSource.Core
{
    public class DbTemplate : DbFileBase, ILoadFromDataRow
    {
        private int templateId;
        public int TemplateId
        {
            get { return templateId; }
        }

        private string name;
        public string Name
        {
            get { return name; }
        }

        private string template;
        public string Template
        {
            get { return template; }
        }

        private DateTime timeUpdated;
        public DateTime TimeUpdated
        {
            get { return timeUpdated; }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
        }

        protected override string TimeStampProc
        {
            get { return "RENBELIX_Template_GetTimeStampByName"; }
        }

        //the path to the template files
        private string templatePath = @"App_Data\Templates";

        //method calls to create the template file based on if the web app is running or not.
        private WriteTemplateFile wtf = new WriteTemplateFile(WriteTemplateContent);

        /// <summary>
        /// Keeps the default relative template folder and the disk writer; Update and Delete use
        /// this constructor only to reach ClearCache.
        /// </summary>
        public DbTemplate()
        {
        }

        public DbTemplate(string templatePath)
        {
            this.templatePath = templatePath;
        }

        /// <summary>
        /// Lets a caller swap the file writer, so file creation can be redirected without touching
        /// the disk.
        /// </summary>
        public DbTemplate(string templatePath, WriteTemplateFile wtf)
        {
            this.templatePath = templatePath;
            this.wtf = wtf;
        }

        /// <summary>
        /// Leaves DisplayName null.
        /// </summary>
        public DbTemplate(int templateId, string name, string template, DateTime timeUpdated)
            : this(templateId, name, template, timeUpdated, null)
        {
        }

        public DbTemplate(int templateId, string name, string template, DateTime timeUpdated, string displayName)
        {
            this.templateId = templateId;
            this.name = name;
            this.template = template;
            this.timeUpdated = timeUpdated;
            this.displayName = displayName;
        }

        /// <summary>
        /// The casts throw if templateId, name, template or timeUpdated is DBNull, while a DBNull
        /// DisplayName becomes null through "as"; the method always returns true.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            this.templateId = (int)row["templateId"];
            this.name = (string)row["name"];
            this.template = (string)row["template"];
            this.timeUpdated = (DateTime)row["timeUpdated"];
            this.displayName = row["DisplayName"] as string;

            return true;
        }

        public static DbTemplate Get(string name)
        {
            return Get(SiteNavigation.GetHost(), name);
        }

        /// <summary>
        /// Reads only the first row returned for the name and uses the database chosen for the
        /// given host.
        /// </summary>
        public static DbTemplate Get(string host, string name)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Template_GetByName", name);
            DbTemplate cat = null;
            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                // With no row the method returns null.
                if (reader.Read())
                    cat = new DbTemplate((int)reader["templateId"], (string)reader["name"], (string)reader["template"],
                        (DateTime)reader["timeUpdated"], reader["DisplayName"] as string);
            }

            return cat;
        }

        private static void WriteTemplateContent(string fileSpec, string templateContent)
        {
            File.WriteAllText(fileSpec, templateContent);
        }

        /// <summary>
        /// Outside a web request HttpContext.Current is null, so the folder hangs off
        /// Utils.GetTemplatePath(). Inside a request the physical application path is joined by
        /// plain string concatenation: with templatePath "App_Data\Templates" and host "shop",
        /// "App_Data\Templates\shop" is appended to that path.
        /// </summary>
        protected override string GetFilePath(string host)
        {
            string localFileSpec;
            HttpContext context = HttpContext.Current;

            if (null == context)
            {
                localFileSpec = Path.Combine(Path.Combine(Utils.GetTemplatePath(), this.templatePath), host);
            }
            else
            {
                localFileSpec = context.Request.PhysicalApplicationPath + System.IO.Path.Combine(this.templatePath, host);
            }
            return localFileSpec;
        }

        /// <summary>
        /// The key is cast to string as the template name. If Get finds no row it returns null, and
        /// reading Template then throws NullReferenceException.
        /// </summary>
        protected override void CreateFile(string host, object key, string localFileSpec)
        {
            DbTemplate template = DbTemplate.Get(host, (string)key);

            this.wtf(localFileSpec, template.Template);
        }

        /// <summary>
        /// Uses the default database rather than a host-specific one, and wraps the rows of the
        /// first result table.
        /// </summary>
        public static List<DbTemplate> GetAll()
        {
            Database database = DBController.CreateDatabase();

            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Template_GetAll");

            DataSet ds = database.ExecuteDataSet(cmd);

            return new RecordList<DbTemplate>(ds.Tables[0]);
        }

        public static int Add(string name, string template)
        {
            Database database = DBController.CreateDatabase();

            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Template_Add", name, template);

            // The procedure's first column of the first row is converted to int and returned to
            // the caller.
            return Convert.ToInt32(database.ExecuteScalar(cmd));
        }

        public static void Update(string name, string template)
        {
            Database database = DBController.CreateDatabase();

            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Template_Update", name, template);
            database.ExecuteNonQuery(cmd);

            // The cache entry is cleared only after the database write, so the next read sees the
            // new text.
            new DbTemplate().ClearCache(name);
        }

        public static void Delete(string name)
        {
            Database database = DBController.CreateDatabase();

            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Template_Delete", name);
            database.ExecuteNonQuery(cmd);

            // Same order as Update: first the row is removed, then the cached entry for that name.
            new DbTemplate().ClearCache(name);
        }
    }
}
