/*
 * Adds a Subtotal line equal to the cart's SubTotal, ignoring the tax location and earlier lines;
 * tax and grand total providers that sort after it include this amount in their sums.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.OrderTotal
{
    public class SubtotalOrderTotalProvider : OrderTotalProvider
    {
        public const string OrderTotalName = "Subtotal";

        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
                name = "Subtotal OrderTotal Provider";

            base.Initialize(name, config);
        }

        public override Core.OrderTotal GetOrderTotal(Cart cart, TaxLocation taxLocation, List<Core.OrderTotal> orderTotals)
        {
            return new Core.OrderTotal(OrderTotalName, cart.SubTotal);
        }
    }
}
