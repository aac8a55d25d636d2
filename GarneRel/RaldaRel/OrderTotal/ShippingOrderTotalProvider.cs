using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using GarneRel.RaldaRel.Common.Object;
using System.Web;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Adds the shipping charge for the method stored in the current session.
    /// </summary>
    class ShippingOrderTotalProvider : OrderTotalProvider
    {
        /// <summary>
        /// Initializes the provider.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize throws on a null or empty name, so a default is set.
            if (String.IsNullOrEmpty(name))
                name = "Shipping OrderTotal Provider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Gets the <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> object of the order
        /// </summary>
        /// <returns>
        /// The <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> if a shipping method is selected, otherwise a null
        /// </returns>
        public override GarneRel.RaldaRel.Common.Object.OrderTotal GetOrderTotal(GarneRel.RaldaRel.Common.Object.Cart cart, GarneRel.RaldaRel.Common.Object.TaxLocation taxLocation, List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals)
        {
            // Needs a current HTTP context with session state; the method is read from the
            // "ShippingMethod" session key.
            ShippingMethod sm = (ShippingMethod) HttpContext.Current.Session["ShippingMethod"];
            // With no method chosen yet, returning null keeps shipping out of the totals list.
            if (null == sm)
                return null;
            return new GarneRel.RaldaRel.Common.Object.OrderTotal("Shipping", sm.Price, sm.Name);
        }

    }
}
