using System.Collections.Generic;
using System.Collections.Specialized;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Shipping
{
    /// <summary>
    /// Base for carrier plug-ins: each lists the methods it offers and quotes a package's methods.
    /// </summary>
    public abstract class ShippingProvider : RENBELIXProvider
    {
        private bool enabled;

        /// <summary>
        /// Whether the site offers the carrier's methods ("enabled" setting).
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            bool.TryParse(config["enabled"], out enabled);
        }

        /// <summary>
        /// The setting every carrier has; carriers add their own.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            return new List<ProviderAttribute> { new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean) };
        }

        /// <summary>
        /// The enabled methods, with the carrier's usual prices.
        /// </summary>
        public abstract List<ShippingMethod> GetAllShippingMethods();

        /// <summary>
        /// The enabled methods quoted for a package, cheapest first.
        /// </summary>
        public abstract List<ShippingMethod> GetShippingMethods(ShippingPackage package);
    }
}
