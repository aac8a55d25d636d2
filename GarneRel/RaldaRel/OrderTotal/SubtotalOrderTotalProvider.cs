using System.Collections.Generic;
using System.Collections.Specialized;
using GarneRel.RaldaRel.Common.Object;
using System;
using GarneRel.RaldaRel.Common.Business;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Provider class for order total objects.  This class provides the default implementation for the
    /// Subtotal provider for the order totals
    /// </summary>
    public class SubtotalOrderTotalProvider : OrderTotalProvider
    {
        /// <summary>
        /// The name for the current provider instance
        /// </summary>
        public const string OrderTotalName = "Subtotal";

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize rejects a null or empty name, so a fallback name is used.
            if (String.IsNullOrEmpty(name))
                name = "Subtotal OrderTotal Provider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Gets the <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> object of the order
        /// </summary>
        /// <returns>
        /// The <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> holding the subtotal of the cart
        /// </returns>
        public override GarneRel.RaldaRel.Common.Object.OrderTotal GetOrderTotal(GarneRel.RaldaRel.Common.Object.Cart cart, GarneRel.RaldaRel.Common.Object.TaxLocation taxLocation, List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals)
        {
            // Ignores the earlier totals and the tax location; the amount depends only on the
            // cart, so it can run first.
            return new GarneRel.RaldaRel.Common.Object.OrderTotal(OrderTotalName, cart.SubTotal);
        }

    }
}
