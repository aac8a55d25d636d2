using System;
using GarneRel.RaldaRel.Common.Object;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace GarneRel.RaldaRel.OrderTotal
{
    /// <summary>
    /// Provider class to calculate tax for the shopping cart
    /// </summary>
    class TaxOrderTotalProvider : OrderTotalProvider
    {
        /// <summary>
        /// Initializes the provider.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize requires a non-empty name, hence this default.
            if (String.IsNullOrEmpty(name))
                name = "Tax OrderTotal Provider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Gets the <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> object of the order
        /// </summary>
        /// <returns>
        /// The <see cref="T:GarneRel.RaldaRel.Common.Object.OrderTotal"/> holding the tax of the order
        /// </returns>
        public override GarneRel.RaldaRel.Common.Object.OrderTotal GetOrderTotal(GarneRel.RaldaRel.Common.Object.Cart cart, GarneRel.RaldaRel.Common.Object.TaxLocation taxLocation, List<GarneRel.RaldaRel.Common.Object.OrderTotal> orderTotals)
        {
            decimal taxRate = GarneRel.RaldaRel.Tax.TaxService.GetProvider().GetTaxRate(taxLocation);
            decimal tax = 0;
            // The tax base is the sum of all totals computed before this provider, such as
            // subtotal and shipping.
            foreach (GarneRel.RaldaRel.Common.Object.OrderTotal item in orderTotals)
            {
                tax += item.Amount;
            }
            // Guards the division below; an empty cart gets zero tax.
            if (cart.SubTotal == 0)
                return new GarneRel.RaldaRel.Common.Object.OrderTotal("Tax", 0);
            // Scales the base by the taxable share of the subtotal. Example: base 110, taxable 50
            // of subtotal 100, rate 0.08 gives 110 * 50 / 100 * 0.08 = 4.4.
            return new GarneRel.RaldaRel.Common.Object.OrderTotal("Tax", tax * cart.TaxableSubTotal / cart.SubTotal * taxRate);
        }
    }
}
