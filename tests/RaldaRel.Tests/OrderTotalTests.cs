/*
 * Builds the order total lines for a demo cart at an Illinois location with OrderTotalService,
 * inside a request whose session holds the chosen shipping method. The order of the lines, and
 * whether tax includes shipping, follow the providers' sortOrder and enabled attributes in
 * web.config. One test rewrites those attributes through AspNetHost.Store. Tax rates come from the
 * provider that TaxService returns.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.OrderTotal;
using RaldaRel.OpenSource.Tax;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Order totals (J7) and the table-based tax rate (J8) in requests of the demo store.</summary>
    public class OrderTotalTests
    {
        /// <summary>Two shirts (50, taxable) and a handbook on sale (35, tax exempt).</summary>
        static Cart DemoCart()
        {
            // Each call uses a fresh user, so the cart holds only these two lines.
            string user = "totals" + Guid.NewGuid().ToString("N");
            Cart.AddItem(user, 1, "1,3", 2);
            Cart.AddItem(user, 2, null, 1);
            return Cart.Get(user);
        }

        /// <summary>Gives the request a session, with the shipping method chosen at checkout when there is one.</summary>
        static void ChooseShipping(ShippingMethod method)
        {
            // Builds an in-process session with a 20-minute timeout and attaches it to the current
            // context. The simulated request is given this session so that
            // Session["ShippingMethod"] can be set.
            var session = new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
            HttpContext.Current.Session["ShippingMethod"] = method;
        }

        static readonly TaxLocation Springfield = new TaxLocation("US", "IL", "62701");

        [Fact]
        public void CartTotalsAreSubtotalShippingTaxAndOrderTotalInConfiguredOrder()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                ChooseShipping(new ShippingMethod("UPS Ground", 10m));
                var totals = OrderTotalService.GetOrderTotals(DemoCart(), Springfield);

                Assert.Equal(new[] { "Subtotal", "Shipping", "Tax", "Order Total" }, totals.Select(t => t.Name));
                // Tax: (85 + 10) * 50 / 85 taxable * 6.25%
                Assert.Equal(new[] { 85m, 10m, 3.49m, 98.49m }, totals.Select(t => t.Amount));
                // The Shipping line carries the method's name as its note.
                Assert.Equal("UPS Ground", totals[1].Note);
            });
        }

        [Fact]
        public void TaxRateSumsTheTableRowsWhoseConditionsHold()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                TaxProvider provider = TaxService.GetProvider();
                Assert.Equal(0.0625m, provider.GetTaxRate(Springfield));
                Assert.Equal(0.075m, provider.GetTaxRate(new TaxLocation("us", "il", "60602")));
                Assert.Equal(0.05m, provider.GetTaxRate(new TaxLocation("US", "WI", "53703")));
                // A location that no table row matches gets a rate of 0.
                Assert.Equal(0m, provider.GetTaxRate(new TaxLocation("CA", "ON", "M5V 2T6")));
            });
        }

        [Fact]
        public void TaxCoversOnlyTheLinesBeforeItAndADisabledProviderIsLeftOut()
        {
            // Moves the provider at sortOrder 2 to 5 and disables the one at 4. The lines then
            // read Subtotal, Tax, Shipping, with no Order Total.
            var host = AspNetHost.Store(config => config
                .Replace("enabled=\"true\" sortOrder=\"2\"", "enabled=\"true\" sortOrder=\"5\"")
                .Replace("enabled=\"true\" sortOrder=\"4\"", "enabled=\"false\" sortOrder=\"4\""));
            host.RunInRequest("checkout.aspx", "", () =>
            {
                ChooseShipping(new ShippingMethod("UPS Ground", 10m));
                var totals = OrderTotalService.GetOrderTotals(DemoCart(), Springfield);

                Assert.Equal(new[] { "Subtotal", "Tax", "Shipping" }, totals.Select(t => t.Name));
                // 85 * 50 / 85 * 6.25% = 3.125, rounded away from zero
                Assert.Equal(3.13m, totals[1].Amount);
            });
        }

        [Fact]
        public void NoShippingLineUntilAMethodIsChosenAndNoTaxOnAnEmptyCart()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                ChooseShipping(null);
                var totals = OrderTotalService.GetOrderTotals(DemoCart(), Springfield);
                Assert.Equal(new[] { "Subtotal", "Tax", "Order Total" }, totals.Select(t => t.Name));
                // With no shipping line, tax is 85 × 50 / 85 × 6.25% = 3.125, rounded to 3.13, and
                // the total is 85 + 3.13 = 88.13.
                Assert.Equal(new[] { 85m, 3.13m, 88.13m }, totals.Select(t => t.Amount));
            });
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                ChooseShipping(null);
                string user = "emptied" + Guid.NewGuid().ToString("N");
                // AddItem returns the item that DeleteItem removes, which leaves the user with an
                // empty cart. All three lines, including tax, then come out as 0.
                Cart.DeleteItem(Cart.AddItem(user, 1, "1,3", 1));
                var totals = OrderTotalService.GetOrderTotals(Cart.Get(user), Springfield);
                Assert.Equal(new[] { 0m, 0m, 0m }, totals.Select(t => t.Amount));
            });
        }
    }
}
