using System.Collections.Generic;
using GarneRel.RaldaRel.Common.Configuration;
using GarneRel.RaldaRel.Common.Object;
using System.Configuration.Provider;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Provider class for order total objects.  This class provides the base of the provider model.  
    /// </summary>
    public abstract class OrderTotalProvider : ProviderBase
    {
        /// <summary>
        /// Gets the <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> object of the order
        /// </summary>
        /// <returns>
        /// The <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> if the object is found in the datasource, otherwise a null
        /// </returns>
        public abstract GarneRel.RaldaRel.Common.Object.OrderTotal GetOrderTotal(GarneRel.RaldaRel.Common.Object.Cart cart, GarneRel.RaldaRel.Common.Object.TaxLocation taxLocation, List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals);

        /// <summary>
        /// Gets the list of configurable values for the provider.  If the provider does not need configuration,
        /// it will return an empty list
        /// </summary>
        /// <returns>
        /// The <see cref="T:IList&lt;ProviderAttribute&gt;"/> that represent the configurable values for provider.
        /// </returns>
        public virtual List<ProviderAttribute> GetConfigurationSettings()
        {
            // Every provider gets these two settings; GetOrderTotals reads "enabled" with
            // bool.Parse and "sortOrder" with int.Parse, so both must be present and parseable in
            // each stored provider entry.
            List<ProviderAttribute> list = new List<ProviderAttribute>();
            list.Add(new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean));
            list.Add(new ProviderAttribute("sortOrder", "Sort Order", ConfigurationValueType.Integer));
            // Overrides that need more settings should add to this list rather than replace it, or
            // the enabled and sort order values stop being offered.
            return list;
        }
    }
}
