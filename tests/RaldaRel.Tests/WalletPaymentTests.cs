/*
 * Each test runs inside a hosted request and drives a wallet payment provider against a local
 * service on a fixed port. Every provider call reports failure until PaymentTests.ApproveNext is
 * called for that port, and each approval covers a single answer. WalletOrder builds an order with
 * a stored authorization, which the Google Checkout and PayPal Express capture tests read back.
 * The last test removes the wallet configuration sections and expects every GetProvider call to
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using RaldaRel.Commercial.Payment;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Payment;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>
    /// PayPal Standard (J10), Google Checkout (J11) and PayPal Express capture against the PayPal and Google Checkout
    /// stand-ins, which answer unpaid unless the test approves the next answer.
    /// </summary>
    public class WalletPaymentTests
    {
        /// <summary>
        /// Passed both to each GetProvider call and to the authorization's Add, so the providers
        /// and the stored transactions use the same site.
        /// </summary>
        const string Host = SiteNavigation.DefaultHost;

        /// <summary>An order placed with a wallet's order number in its custom field, with the wallet's authorization stored.</summary>
        static Order WalletOrder(PaymentGatewayType gateway, CheckoutPaymentTypeEnum payment)
        {
            // A GUID suffix gives every run a new buyer, so repeated or parallel runs never share
            // orders or carts.
            string buyer = "wallet" + Guid.NewGuid().ToString("N");
            var home = new Address("Bo", "Buyer", null, "2 Side Street", null, "Springfield", "IL", "62701", 1, "555-0111", null);
            // The single 70 order total matches the authorization amount below, and the PayPal
            // Express test later expects a capture of exactly 70m.
            string number = Order.Add(buyer, buyer + "@example.com", "UPS Ground", home, home, payment, null,
                new List<OrderTotal> { new OrderTotal("Order Total", 70m) }, new List<CartItem> { new CartItem("BOOK-001", "", 2) }, "84" + DateTime.Now.Ticks % 10000000000000, 1);
            var authorization = new PaymentTransaction();
            authorization.PaymentGatewayType = gateway;
            authorization.PaymentTransactionType = PaymentTransactionType.Authorize;
            authorization.Amount = 70m;
            authorization.TransactionDate = DateTime.Now;
            authorization.AuthorizationCode = "AUTH-" + number;
            authorization.Success = true;
            // The authorization is stored under the order number before Order.Get reloads the
            // order, so capture code that looks up the order finds it.
            authorization.Add(Host, number);
            return Order.Get(number);
        }

        [Fact]
        public void PaypalStandardSendsTheBuyerToPaypalAndChecksThePaymentByPdtAndIpn()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                string number = OrderTests.PlaceOrder("paypal" + Guid.NewGuid().ToString("N"), CheckoutPaymentTypeEnum.PaypalStandard);
                PaypalStandardPaymentProvider provider = PaypalStandardPaymentProvider.GetProvider(Host);
                // The URL is built under de-DE, where a decimal would print as 55,00, yet the next
                // assertion expects amount=55.00, so the amount must be formatted independently of
                // the thread culture.
                string url = AspNetHost.InCulture("de-DE", () => provider.GetUploadOrderUrl(number));
                Assert.StartsWith("http://127.0.0.1:8442/us/cgi-bin/webscr?cmd=_xclick&business=sales%40example.com&amount=55.00&item_name=Order Number " + number, url);
                Assert.Contains("&return=" + HttpUtility.UrlEncode(SiteNavigation.PaypalPDTHandlerPage), url);
                var unset = new PaypalStandardPaymentProvider();
                // This provider is initialized without a server address, so the following
                // assertion shows that it falls back to the PayPal sandbox.
                unset.Initialize(null, new System.Collections.Specialized.NameValueCollection { { "enabled", "true" }, { "businessEmail", "sales@example.com" }, { "PDTId", "x" } });
                Assert.StartsWith("https://www.sandbox.paypal.com/", unset.GetUploadOrderUrl(number));

                // The buyer's browser: PayPal sends it back to the PDT page with the transaction id.
                var request = (HttpWebRequest)WebRequest.Create(url);
                // Redirects are turned off so the Location header, which carries the tx id, can be
                // read instead of being followed to the PDT page.
                request.AllowAutoRedirect = false;
                string location;
                using (var response = (HttpWebResponse)request.GetResponse())
                    location = response.Headers["Location"];
                Assert.StartsWith(SiteNavigation.PaypalPDTHandlerPage + "?tx=", location);
                string tx = HttpUtility.ParseQueryString(new Uri(location).Query)["tx"];

                Dictionary<string, string> values;
                string reply;
                // No approval is pending yet, so the PDT lookup fails and the reply begins with
                // FAIL.
                Assert.False(provider.GetPDTDetails(tx, out values, out reply));
                Assert.StartsWith("FAIL", reply);
                PaymentTests.ApproveNext(8442);
                Assert.True(provider.GetPDTDetails(tx, out values, out reply));
                Assert.Equal(number, values["custom"]);
                Assert.Equal("55.00", values["mc_gross"]);

                // A hand-built IPN body, with the receiver email URL-encoded. The approval made
                // for PDT was used up by that call, so this first verification fails again.
                string ipn = "txn_id=" + tx + "&receiver_email=sales%40example.com&mc_gross=55.00&custom=" + number;
                Assert.False(provider.VerifyIPN(ipn, out values));
                PaymentTests.ApproveNext(8442);
                Assert.True(provider.VerifyIPN(ipn, out values));
                Assert.Equal(number, values["custom"]);
            });
        }

        [Fact]
        public void GoogleCheckoutTakesTheCartThenCapturesShipsAndArchivesTheOrder()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                string user = "google" + Guid.NewGuid().ToString("N");
                Cart.AddItem(user, 1, "1,3", 2);
                GooglePaymentProvider provider = GooglePaymentProvider.GetProvider(Host);
                // Port 8443 is the Google service; ApproveNext(8443) below unlocks its next
                // answer.
                Assert.StartsWith("http://127.0.0.1:8443/checkout/view/buy?o=shoppingcart&shoppingcart=", provider.PostCart(Cart.Get(user), user));

                Order order = WalletOrder(PaymentGatewayType.Google_Checkout, CheckoutPaymentTypeEnum.GoogleCheckout);
                PaymentTransaction declined = provider.Capture(order);
                Assert.False(declined.Success);
                Assert.Equal("The charge was declined.", declined.Error);
                PaymentTests.ApproveNext(8443);
                PaymentTransaction capture = provider.Capture(order);
                Assert.True(capture.Success);
                Assert.Equal(PaymentGatewayType.Google_Checkout, capture.PaymentGatewayType);
                Assert.NotNull(capture.AuthorizationCode);

                // Tracking is added for every item of the order, and the order is then reloaded so
                // the object passed to Ship carries that tracking.
                ShipTracking.Add(1, "1Z999AA10123456784", DateTime.Now, order.OrderItems.Select(i => i.OrderItemId).ToList());
                order = Order.Get(order.OrderNumber);
                Assert.True(provider.Ship(order));
                Assert.True(provider.Archive(order));
            });
        }

        [Fact]
        public void GoogleCheckoutRefusesAnEmptyCartWithItsReply()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                string user = "empty" + Guid.NewGuid().ToString("N");
                // Adding an item and deleting it leaves a cart that exists but has no items.
                Cart.DeleteItem(Cart.AddItem(user, 1, "1,3", 1));
                // The provider reports the refusal through exception Data: IsGood, the service's
                // error message and the raw reply XML.
                var error = Assert.Throws<PaymentExecption>(() => GooglePaymentProvider.GetProvider(Host).PostCart(Cart.Get(user), user));
                Assert.Equal(false, error.Data["IsGood"]);
                Assert.Equal("The shopping cart has no items.", error.Data["ErrorMessage"]);
                Assert.Contains("<error-message>", (string)error.Data["ResponseXml"]);
            });
        }

        [Fact]
        public void PaypalExpressCapturesTheAuthorizationOfTheOrder()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                PaypalExpressPaymentProvider provider = PaypalExpressPaymentProvider.GetProvider(Host);
                Order order = WalletOrder(PaymentGatewayType.Paypal_Express_Checkout, CheckoutPaymentTypeEnum.PaypalExpress);
                PaymentTransaction refused = provider.Capture(order);
                Assert.False(refused.Success);
                Assert.Equal("Failure", refused.Response);
                Assert.Equal("The transaction cannot complete.", refused.Error);

                // PayPal Express uses the same port as PayPal Standard, so approval goes to 8442.
                PaymentTests.ApproveNext(8442);
                PaymentTransaction capture = provider.Capture(order);
                Assert.True(capture.Success);
                Assert.Equal(PaymentTransactionType.Capture, capture.PaymentTransactionType);
                Assert.Equal(70m, capture.Amount);

                // The order is placed by PlaceOrder, not WalletOrder, so no authorization is
                // stored for it, and capture throws instead of returning a failed transaction.
                Assert.Throws<ApplicationException>(() => provider.Capture(Order.Get(OrderTests.PlaceOrder("nopaypal" + Guid.NewGuid().ToString("N"), CheckoutPaymentTypeEnum.PaypalExpress))));
            });
        }

        [Fact]
        public void ASiteWithoutTheWalletSectionsHasNoWalletProviders()
        {
            // The pattern removes both the section declaration and the configuration element.
            // Group 2, inside the second alternative, is back-referenced so the closing tag
            // matches its opening name, and Singleline lets .*? span several lines.
            AspNetHost.Store(config => Regex.Replace(config,
                "<section name=\"(paypalStandard|paypalExpress|google)PaymentServiceConfiguration\"[^>]*>|<(paypalStandard|paypalExpress|google)PaymentServiceConfiguration .*?</\\2PaymentServiceConfiguration>",
                "", RegexOptions.Singleline)).Run(() =>
            {
                Assert.Null(PaypalStandardPaymentProvider.GetProvider(Host));
                Assert.Null(PaypalExpressPaymentProvider.GetProvider(Host));
                Assert.Null(GooglePaymentProvider.GetProvider(Host));
            });
        }
    }
}
