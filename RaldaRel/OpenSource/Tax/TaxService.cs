using System.Web.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Tax
{
    /// <summary>
    /// Gives the tax provider of the current site.
    /// </summary>
    public static class TaxService
    {
        /// <summary>
        /// Creates the default provider of the site's taxServiceConfiguration section.
        /// </summary>
        public static TaxProvider GetProvider()
        {
            var config = (TaxServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(TaxServiceConfigurationSection.SectionName);
            return (TaxProvider)ProvidersHelper.InstantiateProvider(config.Providers[config.DefaultProvider], typeof(TaxProvider));
        }
    }
}
