namespace ConfigurationController
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;

    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

    /// <summary>
    /// Finds each site's database and configuration by the site's name (the host). Every connection string of
    /// the application (not of the machine's configuration) names a site; a site's sections are read from RENBELIX.config beside the application's
    /// configuration file, or from the application's configuration when that file is absent.
    /// </summary>
    public static class SiteConfigurationController
    {
        /// <summary>
        /// The file holding the sites' sections.
        /// </summary>
        public const string SiteConfigurationFile = "RENBELIX.config";

        private static Dictionary<string, IConfigurationSource> cfgSrcs;

        /// <summary>
        /// Creates the Database of a site.
        /// </summary>
        /// <param name="host">Site name, which is also the name of its connection string</param>
        public static Database CreateDatabase(string host)
        {
            return new SqlDatabase(GetSiteConnectionString(host));
        }

        /// <summary>
        /// Gets the connection string of a site.
        /// </summary>
        public static string GetSiteConnectionString(string host)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[host];
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("No connection string is configured for the site '{0}'.", host));
            return settings.ConnectionString;
        }

        /// <summary>
        /// Gets a configuration section of the current site.
        /// </summary>
        public static object GetSection(string sectionName)
        {
            return GetSection(RaldaRel.OpenSource.Core.SiteNavigation.GetHost(), sectionName);
        }

        /// <summary>
        /// Gets a configuration section of a site; null when the site does not configure it.
        /// </summary>
        public static object GetSection(string host, string sectionName)
        {
            IConfigurationSource cfgSrc;
            if (!GetCfgSrcs().TryGetValue(host, out cfgSrc))
                throw new ConfigurationErrorsException(string.Format("The site '{0}' is not configured.", host));
            return cfgSrc.GetSection(sectionName);
        }

        /// <summary>
        /// Gets the configuration source of every site, by site name.
        /// </summary>
        public static Dictionary<string, IConfigurationSource> GetCfgSrcs()
        {
            if (cfgSrcs == null)
            {
                string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                string file = Path.Combine(folder, SiteConfigurationFile);
                IConfigurationSource source = File.Exists(file) ? (IConfigurationSource)new FileConfigurationSource(file) : new SystemConfigurationSource();
                Dictionary<string, IConfigurationSource> sources = new Dictionary<string, IConfigurationSource>(StringComparer.OrdinalIgnoreCase);
                // The sites are the connection strings of the application, not those of the machine's configuration.
                ConnectionStringSettingsCollection machine = ConfigurationManager.OpenMachineConfiguration().ConnectionStrings.ConnectionStrings;
                foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
                {
                    if (machine[settings.Name] == null)
                        sources[settings.Name] = source;
                }
                cfgSrcs = sources;
            }
            return cfgSrcs;
        }
    }
}
