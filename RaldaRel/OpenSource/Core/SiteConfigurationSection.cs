using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A site's general settings ("siteConfiguration").
    /// </summary>
    public class SiteConfigurationSection : SerializableConfigurationSection
    {
        public const string SectionName = "siteConfiguration";

        /// <summary>
        /// Gets the current site's section.
        /// </summary>
        public static SiteConfigurationSection GetSection()
        {
            return (SiteConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(SectionName);
        }

        /// <summary>
        /// The culture of the site's texts, such as "en-US".
        /// </summary>
        [ConfigurationProperty("culture", DefaultValue = "en-US")]
        public string Culture
        {
            get { return (string)this["culture"]; }
        }

        /// <summary>
        /// The address the site's mail comes from and goes to for the staff.
        /// </summary>
        [ConfigurationProperty("siteEmailAddress")]
        public string SiteEmailAddress
        {
            get { return (string)this["siteEmailAddress"]; }
        }

        /// <summary>
        /// The site's address, such as "http://localhost:8080/".
        /// </summary>
        [ConfigurationProperty("url")]
        public string URL
        {
            get { return (string)this["url"]; }
        }
    }
}
