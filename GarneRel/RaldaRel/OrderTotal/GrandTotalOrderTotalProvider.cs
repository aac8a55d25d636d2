using System.Collections.Generic;
using System.Collections.Specialized;
using GarneRel.RaldaRel.Common.Object;
using System;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Provider class for order total objects.  This class provides the default implementation for the
    /// GrandTotal provider for the order totals
    /// </summary>
    public class GrandTotalOrderTotalProvider : OrderTotalProvider
    {
        /// <summary>
        /// The name for the current provider
        /// </summary>
        public const string OrderTotalName = "Order Total";

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize throws on a null or empty name, so a default is supplied
            // here.
            if (String.IsNullOrEmpty(name))
                name = "GrandTotal OrderTotal Provider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Gets the <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> object of the order
        /// </summary>
        /// <returns>
        /// The <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> holding the sum of the previous order totals
        /// </returns>
        public override GarneRel.RaldaRel.Common.Object.OrderTotal GetOrderTotal(GarneRel.RaldaRel.Common.Object.Cart cart, GarneRel.RaldaRel.Common.Object.TaxLocation taxLocation, List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals)
        {
            // Sums every total produced by providers with a lower sort order; with none before it
            // the result is zero. Example: subtotal 100, shipping 10, tax 8.8 give 118.8.
            decimal total = 0;
            foreach (GarneRel.RaldaRel.Common.Object.OrderTotal item in orderTotals)
            {
                // Whatever runs after this provider is not included, so it should have the highest
                // sort order.
                total += item.Amount;
            }
            return new GarneRel.RaldaRel.Common.Object.OrderTotal(OrderTotalName, total);
        }

    }
}
