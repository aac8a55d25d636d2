/*
 * Adds a Shipping line priced from the ShippingMethod stored in the current HTTP session, ignoring
 * the cart, tax location and earlier lines.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.OrderTotal
{
    class ShippingOrderTotalProvider : OrderTotalProvider
    {
        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
                name = "Shipping OrderTotal Provider";

            base.Initialize(name, config);
        }

        public override Core.OrderTotal GetOrderTotal(Cart cart, TaxLocation taxLocation, List<Core.OrderTotal> orderTotals)
        {
            ShippingMethod shippingMethod = (ShippingMethod)HttpContext.Current.Session["ShippingMethod"];
            // With no shipping method in the session it returns null, which OrderTotalService
            // skips, so no Shipping line appears.
            if (null == shippingMethod)
                return null;
            return new Core.OrderTotal("Shipping", shippingMethod.Price, shippingMethod.Name);
        }
    }
}
