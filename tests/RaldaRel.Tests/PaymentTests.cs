/*
 * Sends card payments through the provider that CreditCardPaymentService gives the default host,
 * with orders placed by OrderTests.PlaceOrder. The local gateways decline each request unless
 * ApproveNext has first posted to their control endpoint, so each approved call is preceded by its
 * own ApproveNext. CardHost rewrites the credit-card section of the store's web.config to swap
 * providers or remove the section. Transactions are saved with Add and read back from a freshly
 * loaded order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using RaldaRel.Commercial.Payment;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Payment;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>
    /// Card payments through the site's configured provider (J9, J12, J13), against the Authorize.Net and LinkPoint
    /// stand-ins, which decline unless the test approves the next answer.
    /// </summary>
    public class PaymentTests
    {
        const string Host = SiteNavigation.DefaultHost;

        /// <summary>The control request of a payment stand-in: its next answer (for a key, such as an order number) is approved.</summary>
        internal static void ApproveNext(int port, string key = null)
        {
            // Posts an empty body. A key limits the approval to requests for that key, as
            // PipelineTests does with order numbers.
            new WebClient().UploadString("http://127.0.0.1:" + port + "/control/approve-next" + (key == null ? "" : "?key=" + key), "");
        }

        /// <summary>A demo order paid by card, read back as the pipeline reads it.</summary>
        static Order CardOrder()
        {
            return Order.Get(OrderTests.PlaceOrder("pay" + Guid.NewGuid().ToString("N"), CheckoutPaymentTypeEnum.CreditCard));
        }

        /// <summary>The store with another credit-card section (none when null).</summary>
        static AspNetHost CardHost(string providers)
        {
            // With null, both the section declaration and the section element are removed.
            // Otherwise the element is replaced by one provider named Card that is made the
            // default. Singleline lets .* span the element's lines.
            return AspNetHost.Store(config => providers == null
                ? Regex.Replace(config, "<section name=\"creditCardPaymentServiceConfiguration\"[^>]*>|<creditCardPaymentServiceConfiguration .*</creditCardPaymentServiceConfiguration>", "", RegexOptions.Singleline)
                : Regex.Replace(config, "<creditCardPaymentServiceConfiguration .*</creditCardPaymentServiceConfiguration>",
                    "<creditCardPaymentServiceConfiguration defaultProvider=\"Card\"><providers>" + providers + "</providers></creditCardPaymentServiceConfiguration>",
                    RegexOptions.Singleline));
        }

        [Fact]
        public void AuthorizeNetAuthorizesCapturesThatAuthorizationAndSells()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                CreditCardPaymentProvider provider = CreditCardPaymentService.GetProvider(Host);
                Assert.Equal("Authorize.Net", provider.DisplayName);
                Order order = CardOrder();

                // Port 8441 is the gateway behind the default provider.
                ApproveNext(8441);
                PaymentTransaction authorization = provider.Authorize(order);
                Assert.True(authorization.Success);
                Assert.Equal("Approved (1: This transaction has been approved.)", authorization.Response);
                Assert.Equal("M", authorization.CVV);
                authorization.Add(Host, order.OrderNumber);

                order = Order.Get(Host, order.OrderId);
                ApproveNext(8441);
                PaymentTransaction capture = provider.Capture(order);
                Assert.True(capture.Success);
                Assert.Equal(PaymentTransactionType.Capture, capture.PaymentTransactionType);
                // The capture carries the authorization code of the stored authorization.
                Assert.Equal(authorization.AuthorizationCode, capture.AuthorizationCode);

                ApproveNext(8441);
                PaymentTransaction sale = provider.Sale(order);
                Assert.True(sale.Success);
                // The sale is for the order total placed by PlaceOrder, 55.
                Assert.Equal(55m, sale.Amount);

                Order fraction = Order.Get(OrderTests.PlaceOrder("pay" + Guid.NewGuid().ToString("N"), CheckoutPaymentTypeEnum.CreditCard, 55.50m));
                ApproveNext(8441);
                // A 55.50 total under de-DE, where the decimal separator is a comma, must still be
                // charged successfully.
                Assert.True(AspNetHost.InCulture("de-DE", () => provider.Sale(fraction)).Success);
            });
        }

        [Fact]
        public void ADeclinedChargeIsAFailedTransactionThatIsStoredWithTheOrder()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Order order = CardOrder();
                // No approval is queued, so the gateway declines.
                PaymentTransaction declined = CreditCardPaymentService.GetProvider(Host).Authorize(order);
                Assert.False(declined.Success);
                Assert.Equal("Declined (2: This transaction has been declined.)", declined.Response);

                declined.Add(Host, order.OrderNumber);
                PaymentTransaction stored = Order.Get(Host, order.OrderId).PaymentTransactions.Single();
                Assert.Equal(PaymentGatewayType.AuthorizeNet, stored.PaymentGatewayType);
                Assert.Equal(PaymentTransactionType.Authorize, stored.PaymentTransactionType);
                Assert.False(stored.Success);
                // A failed authorization is stored with the order but is not returned as its last
                // authorization.
                Assert.Null(Order.Get(Host, order.OrderId).GetLastAuthorizationTransaction());
            });
        }

        [Fact]
        public void CaptureWithoutAnAuthorizationIsRefusedBeforeTheGatewayIsAsked()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                // No gateway approval is queued; the refusal comes from the missing stored
                // authorization and is thrown as ApplicationException.
                var error = Assert.Throws<ApplicationException>(() => CreditCardPaymentService.GetProvider(Host).Capture(CardOrder()));
                Assert.Equal("Order doesn't have a successful authorization transaction.", error.Message);
            });
        }

        [Fact]
        public void RefusedCredentialsComeBackAsTheGatewaysError()
        {
            // The transaction key is "wrong". Even with an approval queued, the gateway answers
            // with an error: Response is "Error" and the gateway's message goes to Error.
            CardHost("<add name=\"Card\" type=\"RaldaRel.OpenSource.Payment.AuthorizeNetPaymentProvider, RaldaRel\" testTransaction=\"true\" login=\"demo-login\" "
                + "transactionKey=\"wrong\" gatewayUrl=\"http://127.0.0.1:8441/gateway/transact.dll\" />").RunInRequest("checkout.aspx", "", () =>
            {
                ApproveNext(8441);
                PaymentTransaction transaction = CreditCardPaymentService.GetProvider(Host).Sale(CardOrder());
                Assert.False(transaction.Success);
                Assert.Equal("Error", transaction.Response);
                Assert.Contains("The merchant login ID or password is invalid", transaction.Error);
            });
        }

        [Fact]
        public void LinkPointAuthorizesCapturesAndSellsWithTheStoredClientCertificate()
        {
            // The client certificate is read from LINKPOINT_CERTS, or the default folder, and
            // stored with Binary.Add outside a request. The returned id is then written into the
            // provider's keyFile attribute.
            int keyFile = AspNetHost.Web.Run(() => Binary.Add(File.ReadAllBytes(
                Path.Combine(Environment.GetEnvironmentVariable("LINKPOINT_CERTS") ?? "/var/tmp/raldarel-linkpoint", "client.p12")), "linkpoint.p12"));
            CardHost("<add name=\"Card\" type=\"RaldaRel.Commercial.Payment.LinkPointePaymentProvider, RaldaRel\" storeNumber=\"1909000001\" keyFile=\""
                + keyFile + "\" certPassword=\"linkpoint\" gatewayHost=\"localhost\" />").RunInRequest("checkout.aspx", "", () =>
            {
                CreditCardPaymentProvider provider = CreditCardPaymentService.GetProvider(Host);
                Order order = CardOrder();
                // The first authorization has no approval queued and is declined with the
                // gateway's error text. Port 1130 is this provider's gateway.
                PaymentTransaction declined = provider.Authorize(order);
                Assert.False(declined.Success);
                Assert.Equal("DECLINED - SGS-005002: The card was declined.", declined.Error);

                ApproveNext(1130);
                PaymentTransaction authorization = provider.Authorize(order);
                Assert.True(authorization.Success);
                Assert.Equal("YNA", authorization.AVS);
                Assert.Equal(PaymentGatewayType.LinkPoint, authorization.PaymentGatewayType);
                authorization.Add(Host, order.OrderNumber);

                ApproveNext(1130);
                Assert.True(provider.Capture(Order.Get(Host, order.OrderId)).Success);
                ApproveNext(1130);
                // The sale runs under de-DE, and its Response is the gateway's "APPROVED".
                Assert.Equal("APPROVED", AspNetHost.InCulture("de-DE", () => provider.Sale(order)).Response);
            });
        }

        [Fact]
        public void OfflineCardsAreNotChargedOnlineAndASiteWithoutACardSectionAcceptsNoCards()
        {
            CardHost("<add name=\"Card\" type=\"RaldaRel.Commercial.Payment.OfflineCreditCardPaymentProvider, RaldaRel\" />").RunInRequest("checkout.aspx", "", () =>
            {
                CreditCardPaymentProvider provider = CreditCardPaymentService.GetProvider(Host);
                Assert.Equal("Offline Credit Card Payment", provider.DisplayName);
                // The offline card provider does not authorize online and throws
                // NotImplementedException.
                Assert.Throws<NotImplementedException>(() => provider.Authorize(CardOrder()));

                // The offline payment provider is configured separately and stays enabled when the
                // card section changes.
                OfflinePaymentProvider offline = OfflinePaymentProvider.GetProvider(Host);
                Assert.True(offline.Enabled);
                Assert.Equal("Bank transfer or cheque", offline.DisplayName);
            });
            CardHost(null).Run(() =>
            {
                CreditCardPaymentProvider provider = CreditCardPaymentService.GetProvider(Host);
                Assert.IsType<NullCreditCardPaymentProvider>(provider);
                // Assert.Throws requires exactly Exception, not a subclass, to come from the null
                // provider's Sale.
                Assert.Throws<Exception>(() => provider.Sale(null));
            });
        }
    }
}
