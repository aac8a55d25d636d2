/*
 * Reads and writes named binary files held in a per-host database through stored procedures, and
 * lets the base class keep local disk copies of them. Get loads one record with its content,
 * GetAllWithoutContent lists every record with content allowed to be null, and Set stores a record
 * in the default database. The overrides give the base class a timestamp procedure name, a folder
 * per host, and a way to write a record's bytes to a given path.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO;

namespace RaldaRel.OpenSource.Core
{
    public class DbFile : DbFileBase
    {
        #region data members

        private int fileId;
        private string name;
        private string mime;
        private DateTime timeUpdated;
        /// <summary>
        /// Null for records loaded by GetAllWithoutContent when the bits column is DBNull.
        /// </summary>
        private byte[] bits;

        #endregion

        #region properties

        public int FileId
        {
            get { return fileId; }
        }

        public string Name
        {
            get { return name; }
        }

        public string MIME
        {
            get { return mime; }
        }

        public DateTime TimeUpdated
        {
            get { return timeUpdated; }
        }

        public byte[] Bits
        {
            get { return bits; }
        }

        /// <summary>
        /// Stored procedure name handed to the base class for timestamp lookups.
        /// </summary>
        protected override string TimeStampProc
        {
            get { return "RENBELIX_File_GetTimeStamp"; }
        }

        #endregion

        #region local files

        /// <summary>
        /// For host "a.com", the inner Combine gives Files\a.com, which is then appended to the
        /// template path.
        /// </summary>
        protected override string GetFilePath(string host)
        {
            // Builds Files\<host> under the application root.
            return Path.Combine(Utils.GetTemplatePath(), Path.Combine("Files", host));
        }

        /// <summary>
        /// The key must be a string file name; any other key type fails the cast with
        /// InvalidCastException.
        /// </summary>
        protected override void CreateFile(string host, object key, string localFileSpec)
        {
            DbFile file = DbFile.Get(host, (string)key);
            // WriteAllBytes replaces any file already at the path.
            File.WriteAllBytes(localFileSpec, file.Bits);
        }

        #endregion

        #region constructors

        public DbFile()
        {
        }

        public DbFile(int fileId, string name, byte[] bits, string mime, DateTime timeUpdated)
        {
            this.fileId = fileId;
            this.name = name;
            this.bits = bits;
            this.mime = mime;
            this.timeUpdated = timeUpdated;
        }

        #endregion

        #region static methods

        /// <summary>
        /// Only the first row is read, and null is returned when no row matches; every column is
        /// cast directly, so a DBNull value throws.
        /// </summary>
        public static DbFile Get(string host, string name)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_File_Get", name);
            DbFile file = null;
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    file = new DbFile(
                        (int)reader["fileId"],
                        (string)reader["name"],
                        (byte[])reader["bits"],
                        (string)reader["mime"],
                        (DateTime)reader["timeUpdated"]);
                }
            }
            return file;
        }

        public static List<DbFile> GetAllWithoutContent()
        {
            return GetAllWithoutContent(SiteNavigation.GetHost());
        }

        /// <summary>
        /// Unlike Get, the bits column is checked for DBNull and mapped to null, so rows without
        /// content still load.
        /// </summary>
        public static List<DbFile> GetAllWithoutContent(string host)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_File_GetAll_NoBits");
            List<DbFile> files = new List<DbFile>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    files.Add(new DbFile(
                        (int)reader["fileId"],
                        (string)reader["name"],
                        DBNull.Value == reader["bits"] ? null : (byte[])reader["bits"],
                        (string)reader["mime"],
                        (DateTime)reader["timeUpdated"]));
                }
            }
            return files;
        }

        /// <summary>
        /// Writes to the default database rather than a named host; a null scalar converts to 0.
        /// </summary>
        public static int Set(string name, byte[] bits, string mime)
        {
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_File_Set", name, bits, mime);
            return Convert.ToInt32(db.ExecuteScalar(cmd));
        }

        #endregion
    }
}
