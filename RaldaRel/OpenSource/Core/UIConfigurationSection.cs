using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A site's look ("uiConfiguration"): theme, named colours, logo and image sizes.
    /// </summary>
    public class UIConfigurationSection : SerializableConfigurationSection
    {
        public const string SectionName = "uiConfiguration";

        /// <summary>
        /// Gets the current site's section.
        /// </summary>
        public static UIConfigurationSection GetSection()
        {
            return (UIConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(SectionName);
        }

        /// <summary>
        /// The theme whose configuration (App_Themes\&lt;theme&gt;\Theme.xml) holds the site's texts.
        /// </summary>
        [ConfigurationProperty("parentThemes", DefaultValue = "Default")]
        public string ParentThemes
        {
            get { return (string)this["parentThemes"]; }
        }

        [ConfigurationProperty("logoFilename", DefaultValue = "")]
        public string LogoFilename
        {
            get { return (string)this["logoFilename"]; }
        }

        [ConfigurationProperty("productSummaryImageWidth", DefaultValue = 150)]
        public int ProductSummaryImageWidth
        {
            get { return (int)this["productSummaryImageWidth"]; }
        }

        [ConfigurationProperty("productSummaryImageHeight", DefaultValue = 150)]
        public int ProductSummaryImageHeight
        {
            get { return (int)this["productSummaryImageHeight"]; }
        }

        /// <summary>
        /// The named colours ("Background Color", ...), HTML colour values.
        /// </summary>
        [ConfigurationProperty("colors")]
        public NamedElementCollection<ColorConfigurationElement> Colors
        {
            get { return (NamedElementCollection<ColorConfigurationElement>)this["colors"]; }
        }
    }
}
