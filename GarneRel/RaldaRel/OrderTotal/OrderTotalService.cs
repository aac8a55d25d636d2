using System.Collections.Generic;
using System.Configuration;
using System.Web.Configuration;
using GarneRel.RaldaRel.Common.Configuration;
using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Provider class for the configured order total services
    /// </summary>
    public class OrderTotalService
    {
        /// <summary>
        /// Gets the order totals for the configured order total providers
        /// </summary>
        /// <param name="cart">The shopping cart</param>
        /// <param name="taxLocation">The tax location of the order</param>
        /// <returns>The <see cref="T:List&lt;OrderTotal&gt;"/> for the configured order total providers</returns>
        public static List<GarneRel.RaldaRel.Common.Object.OrderTotal> GetOrderTotals(Cart cart, TaxLocation taxLocation)
        {
            // Without this section no totals are worked out, and callers get null rather than an
            // empty list.
            OrderTotalServiceConfigurationSection section = (OrderTotalServiceConfigurationSection)SqlConfigurationController.GetSection("orderTotalServiceConfiguration");
            if (null == section)
                return null;

            SortedList<int, OrderTotalProvider> providers = new SortedList<int, OrderTotalProvider>();
            foreach (ProviderSettings providerSetting in section.Providers)
            {
                // Disabled providers are skipped before instantiation, so their sortOrder is never
                // read.
                if (bool.Parse(providerSetting.Parameters["enabled"]))
                {
                    OrderTotalProvider provider = (OrderTotalProvider)ProvidersHelper.InstantiateProvider(providerSetting, typeof(OrderTotalProvider));
                    // SortedList.Add throws when two enabled providers share a sortOrder, so each
                    // enabled one needs a distinct value.
                    providers.Add(int.Parse(providerSetting.Parameters["sortOrder"]), provider);
                }
            }

            List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals = new List<GarneRel.RaldaRel.Common.Object.OrderTotal>();
            // Providers run in ascending sortOrder, and each sees only the totals added before it;
            // reordering changes tax and grand total results.
            foreach (OrderTotalProvider provider in providers.Values)
            {
                GarneRel.RaldaRel.Common.Object.OrderTotal orderTotal = provider.GetOrderTotal(cart, taxLocation, orderTotals);
                // A null result (for example no shipping method chosen) is left out, so later
                // providers do not see it.
                if (null != orderTotal)
                    orderTotals.Add(orderTotal);
            }

            return orderTotals;
        }
    }
}
