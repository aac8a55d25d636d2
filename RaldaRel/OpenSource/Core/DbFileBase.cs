using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Web.Caching;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Web;

namespace RaldaRel.OpenSource.Core
{
    #region DbFileBase

    public abstract class DbFileBase
    {
        private class NamedTimeStamp
        {
            public string Name;
            public DateTime TimeStamp;
            public NamedTimeStamp(string name, DateTime timeStamp)
            {
                Name = name;
                TimeStamp = timeStamp;
            }
        }

        #region Methods to override

        protected abstract string TimeStampProc { get; }
        protected abstract string GetFilePath(string host);
        protected abstract void CreateFile(string host, object key, string localFileSpec);

        #endregion

        public string GetFile(object key)
        {
            return GetFile(SiteNavigation.GetHost(),key);
        }

        public string GetFile(string host, object key)
        {
            string localPath = GetFilePath(host);
            if (!Directory.Exists(localPath))
                Directory.CreateDirectory(localPath);

            NamedTimeStamp timeStamp;
            string tsCacheKey = string.Format("{0}_{1}_{2}", host, GetType(), key.ToString());
            object obj = Utils.Cache.Get(tsCacheKey);
            if (null == obj)
            {
                SqlCacheDependency dep;
                timeStamp = GetTimeStamp(host, key.ToString(), out dep);
                if (null == timeStamp)
                    return null;

                Utils.Cache.Insert(tsCacheKey, timeStamp, dep);
            }
            else
            {
                timeStamp = (NamedTimeStamp)obj;
            }

            string localFileSpec = Path.Combine(localPath, timeStamp.Name);
            if (File.Exists(localFileSpec))
            {
                DateTime lastTimeUpdated = File.GetLastWriteTime(localFileSpec);
                // return filename if file is the latest
                if (lastTimeUpdated >= timeStamp.TimeStamp)
                    return localFileSpec;

                // otherwise delete the file then recreate
                File.Delete(localFileSpec);
            }

            CreateFile(host, key, localFileSpec);
            // return the name of the file
            return localFileSpec;
        }

        /// <summary>
        /// With noTimeStampCheck, a file already written under the key's name is used without asking the database.
        /// </summary>
        public string GetFile(string host, object key, bool noTimeStampCheck)
        {
            string localFileSpec = Path.Combine(GetFilePath(host), key.ToString());
            if (noTimeStampCheck && File.Exists(localFileSpec))
                return localFileSpec;
            return GetFile(host, key);
        }

        /// <summary>
        /// Forgets the cached time stamp of a key on the current site, so the next GetFile reads the database.
        /// </summary>
        public void ClearCache(object key)
        {
            Utils.Cache.Remove(string.Format("{0}_{1}_{2}", SiteNavigation.GetHost(), GetType(), key.ToString()));
        }

        /// <summary>
        /// name is used to name the image file. must be a unqie filename
        /// </summary>
        private NamedTimeStamp GetTimeStamp(string host, object key, out SqlCacheDependency dep)
        {
            NamedTimeStamp timeStamp = null;
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand(TimeStampProc, key);
            dep = DBController.GetSqlCacheDependency(host, (SqlCommand)cmd);
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                if (reader.Read())
                    timeStamp = new NamedTimeStamp(reader[0].ToString(), (DateTime)reader["timeUpdated"]);
            }

            return timeStamp;
        }
    }
    #endregion
}
