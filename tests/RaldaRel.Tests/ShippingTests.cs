/*
 * Checks the rates that the configured shipping carriers quote, with each test running inside a
 * request for checkout.aspx. Carriers() builds each provider from the site's shipping
 * configuration section. DemoCart() fills a fresh cart, the carriers quote for a package made from
 * it or from fixed values, and Quotes() joins each result into one string to compare with expected
 * text. Error cases are checked through the trace log that Trace() reads from App_Data, so the
 * tests rely on the carriers writing their replies and errors there.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Shipping;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Shipping rates (J14) from the carriers of the demo store, against the USPS, UPS and FedEx stand-ins.</summary>
    public class ShippingTests
    {
        /// <summary>The carriers of the site's shippingServiceConfiguration, by name, as the shipping service creates them.</summary>
        static Dictionary<string, ShippingProvider> Carriers()
        {
            // The section is read through the site configuration controller, and the cast fails if
            // the section stored under SectionName is of another type.
            var config = (ShippingServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(ShippingServiceConfigurationSection.SectionName);
            // ToDictionary throws on duplicate provider names, so every configured carrier needs a
            // unique name. Each call creates new provider objects.
            return config.Providers.Cast<ProviderSettings>().ToDictionary(s => s.Name,
                s => (ShippingProvider)ProvidersHelper.InstantiateProvider(s, typeof(ShippingProvider)));
        }

        /// <summary>Two shirts (0.5 lb each) and the handbook (2 lb).</summary>
        static Cart DemoCart()
        {
            // A random user name gives each run a cart of its own, so items left from earlier runs
            // can't change the weight asserted below.
            string user = "ship" + Guid.NewGuid().ToString("N");
            Cart.AddItem(user, 1, "1,3", 2);
            Cart.AddItem(user, 2, null, 1);
            return Cart.Get(user);
        }

        static string Quotes(List<ShippingMethod> methods)
        {
            // Prices go through decimal's default ToString, which follows the current culture. The
            // culture-switched call below calls ToList inside InCulture, so only the carriers'
            // work runs under de-DE and the formatting here still uses the test's culture.
            return string.Join("; ", methods.Select(m => m.Name + " " + m.Price));
        }

        static string Trace()
        {
            // The whole log is read on every call, so entries from earlier calls and earlier runs
            // are also matched by the Contains and DoesNotContain checks.
            return File.ReadAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "trace.log"));
        }

        [Fact]
        public void EachCarrierQuotesItsEnabledMethodsForADemoCartCheapestFirst()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Cart cart = DemoCart();
                // Weight is the sum of quantity × product weight: 2 × 0.5 + 1 × 2 = 3.
                // Weight.Value throws if a product in the cart has no weight.
                var package = new ShippingPackage(cart.CartItems.Sum(i => i.Quantity * i.Product.Weight.Value), "10001", "NY", "US");
                Assert.Equal(3m, package.Weight);
                var carriers = Carriers();

                // Zone 6 (627 to 100); USPS: handling 1.00 and 10% markup, UPS: handling 2.00, FedEx: 5% markup.
                Assert.Equal("Media Mail 11.56; Priority Mail 21.90; Express Mail 61.61", Quotes(carriers["USPS"].GetShippingMethods(package)));
                Assert.Equal("UPS Ground 16.10; UPS Second Day Air 41.20; UPS Next Day Air 69.20", Quotes(carriers["UPS"].GetShippingMethods(package)));
                Assert.Equal("FEDEX GROUND 16.80; FEDEX 2 DAY 44.10; PRIORITY OVERNIGHT 88.20", Quotes(carriers["FedEx"].GetShippingMethods(package)));
                // A server whose decimal separator is a comma quotes the same.
                Assert.Equal("Media Mail 11.56; Priority Mail 21.90; Express Mail 61.61; UPS Ground 16.10; UPS Second Day Air 41.20; UPS Next Day Air 69.20",
                    Quotes(AspNetHost.InCulture("de-DE", () => new[] { "USPS", "UPS" }.SelectMany(name => Carriers()[name].GetShippingMethods(package)).ToList())));

                // This call takes the cart, not the package. Its expected list holds 13 methods,
                // including the international ones checked below. Its first three are not in price
                // order, and their prices differ from the quotes for 10001 above.
                List<ShippingMethod> all = ShippingService.GetAllShippingMethods(cart);
                Assert.Equal(13, all.Count);
                Assert.Equal("Priority Mail 6; Express Mail 20; Media Mail 6", Quotes(all.Take(3).ToList()));
                Assert.Contains(all, m => m.Name == "UPS Worldwide Expedited" && m.Price == 20m);
                Assert.Contains(all, m => m.Name == "INTERNATIONAL PRIORITY" && m.Price == 10m);
            });
        }

        [Fact]
        public void AbroadUspsAsksByCountryNameAndUpsGivesNothingWhereItHasNoService()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                var carriers = Carriers();
                Assert.Equal("Priority Mail International 34.00; Express Mail International (EMS) 46.10",
                    Quotes(carriers["USPS"].GetShippingMethods(new ShippingPackage(2m, "K1A 0B1", "ON", "CA"))));
                // Single() fails unless FedEx returns exactly one method for Canada.
                Assert.Equal("INTERNATIONAL PRIORITY", carriers["FedEx"].GetShippingMethods(new ShippingPackage(2m, "K1A 0B1", "ON", "CA")).Single().Name);

                // UPS answers Brazil with an empty list, and the code 111210 must not reach the
                // trace log.
                Assert.Empty(carriers["UPS"].GetShippingMethods(new ShippingPackage(2m, "01000-000", "SP", "BR")));
                Assert.DoesNotContain("111210", Trace());
            });
        }

        [Fact]
        public void AnErrorReplyOfEachCarrierLeavesNoMethodsAndIsHandledByThePolicy()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                var carriers = Carriers();
                // Postal code 00000 makes each carrier reply with an error. Each call must return
                // an empty list rather than throw.
                var unknownZip = new ShippingPackage(2m, "00000", "NY", "US");
                Assert.Empty(carriers["USPS"].GetShippingMethods(unknownZip));
                Assert.Empty(carriers["UPS"].GetShippingMethods(unknownZip));
                Assert.Empty(carriers["FedEx"].GetShippingMethods(unknownZip));
                // Each of the three expected lines is one carrier's own error text, as written to
                // the trace.
                string trace = Trace();
                Assert.Contains("Error: Invalid Zip Code.", trace);
                Assert.Contains("ErrorCode: 111285 Description The postal code 00000 is invalid for US.", trace);
                Assert.Contains("Destination postal code missing or invalid.", trace);
            });
        }
    }
}
