/*
 * Computes a Tax line by summing the earlier order total lines and taxing the share of that sum
 * matching the taxable fraction of the cart subtotal, at the rate for the tax location.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Tax;

namespace RaldaRel.OpenSource.OrderTotal
{
    class TaxOrderTotalProvider : OrderTotalProvider
    {
        public override void Initialize(string name, NameValueCollection config)
        {
            if (String.IsNullOrEmpty(name))
                name = "Tax OrderTotal Provider";

            base.Initialize(name, config);
        }

        public override Core.OrderTotal GetOrderTotal(Cart cart, TaxLocation taxLocation, List<Core.OrderTotal> orderTotals)
        {
            decimal taxRate = TaxService.GetProvider().GetTaxRate(taxLocation);

            decimal preTaxTotal = 0;
            foreach (Core.OrderTotal orderTotal in orderTotals)
            {
                preTaxTotal += orderTotal.Amount;
            }
            decimal taxApplicableOnOrderTotal = 0;
            if (0 != cart.SubTotal) //account for instance where subtotal = 0
                taxApplicableOnOrderTotal = Core.Utils.Round(preTaxTotal * cart.TaxableSubTotal / cart.SubTotal * taxRate);
            return new Core.OrderTotal("Tax", taxApplicableOnOrderTotal);
        }
    }
}
