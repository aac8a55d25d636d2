namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Web.Caching;
    using System.Data.OleDb;
    using System.Data.Sql;

    using ConfigurationController;

    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// Database controll class.
    /// </summary>
    public static class DBController
    {
        /// <summary>
        /// Records which connection strings have already had SqlDependency.Start called, so each is
        /// started once per process. Keys ignore case.
        /// </summary>
        private static Dictionary<string, bool> startedSqlDependency = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initialize a Database(in EnterpriseLibrary.Data) that based on current host and configuration
        /// </summary>
        /// <returns>Database object</returns>
        public static Database CreateDatabase()
        {
            return CreateDatabase(SiteNavigation.GetHost());
        }

        /// <summary>
        /// Initialize a Database(in EnterpriseLibrary.Data) that based on current host
        /// </summary>
        /// <param name="connectionStringName">which connnection string that will apply</param>
        /// <returns>Database object</returns>
        public static Database CreateDatabase(string connectionStringName)
        {
            return ConfigurationController.SiteConfigurationController.CreateDatabase(connectionStringName);
        }

        /// <summary>
        /// Get Sql Dependency
        /// </summary>
        /// <returns>a SqlCacheDependency object</returns>
        public static SqlCacheDependency GetSqlCacheDependency(SqlCommand cmd)
        {
            return GetSqlCacheDependency(SiteNavigation.GetHost(), cmd);
        }

        /// <summary>
        /// Get Sql Dependency
        /// </summary>
        /// <param name="host">Host name</param>
        /// <param name="cmd">Sql Command object</param>
        /// <returns>a SqlCacheDependency object</returns>
        public static SqlCacheDependency GetSqlCacheDependency(string host, SqlCommand cmd)
        {

            // The dependency is keyed by the resolved connection string, so hosts sharing a
            // database share one started listener.
            string connectionString = SiteConfigurationController.GetSiteConnectionString(host);

            // The dictionary is read and written only under the lock, as requests may race.
            lock (startedSqlDependency)
            {
                if (startedSqlDependency.ContainsKey(connectionString) == false)
                {
                    // SqlDependency.Start must have run for this connection string before a
                    // SqlCacheDependency built from a command on it will receive change notifications.
                    SqlDependency.Start(connectionString);
                    startedSqlDependency.Add(connectionString, true);
                }
            }

            // The command must still be executed after this for the dependency to be registered
            // with the server.
            return new SqlCacheDependency(cmd);

        }
    }
}
