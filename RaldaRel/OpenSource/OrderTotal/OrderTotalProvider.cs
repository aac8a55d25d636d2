/*
 * Abstract base for the providers that each contribute one line to an order's totals, loaded
 * through the .NET provider model.
 */
using System.Collections.Generic;
using System.Configuration.Provider;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.OrderTotal
{
    public abstract class OrderTotalProvider : ProviderBase
    {
        public abstract Core.OrderTotal GetOrderTotal(Cart cart, TaxLocation taxLocation, List<Core.OrderTotal> orderTotals);

        /// <summary>
        /// Describes the enabled and sortOrder settings that OrderTotalService parses for every
        /// configured provider; a new list is built on each call, and overrides can add entries.
        /// </summary>
        public virtual List<ProviderAttribute> GetConfigurationSettings()
        {
            var configurationAttributes = new List<ProviderAttribute>
                                              {
                                                  new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean),
                                                  new ProviderAttribute("sortOrder", "Sort Order", ConfigurationValueType.Int)
                                              };
            return configurationAttributes;
        }

    }
}
