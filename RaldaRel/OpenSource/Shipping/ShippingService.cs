using System.Collections.Generic;
using System.Configuration;
using System.Web.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Shipping
{
    /// <summary>
    /// The shipping methods of the current site, from the carriers of its shippingServiceConfiguration section.
    /// </summary>
    public static class ShippingService
    {
        /// <summary>
        /// Lists the methods that the site's enabled carriers offer, with their usual prices.
        /// </summary>
        public static List<ShippingMethod> GetAllShippingMethods(Cart cart)
        {
            var config = (ShippingServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(ShippingServiceConfigurationSection.SectionName);
            var methods = new List<ShippingMethod>();
            foreach (ProviderSettings settings in config.Providers)
            {
                var provider = (ShippingProvider)ProvidersHelper.InstantiateProvider(settings, typeof(ShippingProvider));
                if (provider.Enabled)
                    methods.AddRange(provider.GetAllShippingMethods());
            }
            return methods;
        }
    }
}
