/*
 * Produces the grand total line by adding up the Amount of every order total already computed, so
 * it covers only the lines whose providers sort before it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.OrderTotal
{
    public class GrandTotalOrderTotalProvider : OrderTotalProvider
    {
        public const string OrderTotalName = "Order Total";

        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize rejects a null or empty name, so a default name is supplied
            // here.
            if (string.IsNullOrEmpty(name))
                name = "GrandTotal OrderTotal Provider";

            base.Initialize(name, config);
        }

        public override Core.OrderTotal GetOrderTotal(Cart cart, TaxLocation taxLocation, List<Core.OrderTotal> orderTotals)
        {
            decimal orderTotal = 0;
            foreach (Core.OrderTotal total in orderTotals)
            {
                orderTotal += total.Amount;
            }
            return new Core.OrderTotal(OrderTotalName, orderTotal);
        }
    }
}
