/*
 * Runs the order pipeline steps configured in web.config's orderPipelineServiceConfiguration on
 * orders created in a chosen status, then checks status, notes, transactions and the mail files
 * written. Step builds a provider either from the configured entry or from ad-hoc settings.
 * RunOnce calls the non-public Run by reflection, so each step runs exactly once with no timing
 * involved. PlaceOrder creates a card-paid download order with one line, and MailWith finds the
 * mail sent about an order. One test instead starts the controller's own threads and stops them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web.Configuration;
using RaldaRel.Commercial.OrderPipeline;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>
    /// The order pipeline (J15) and its payment (J16), e-mail, gift-certificate and recurring-billing steps (J17), as
    /// web.config configures them, against the demo store and the stand-ins.
    /// </summary>
    public class PipelineTests
    {
        const string Host = SiteNavigation.DefaultHost;

        /// <summary>A step of web.config's orderPipelineServiceConfiguration, created as the controller creates it.</summary>
        static RunnableProvider Step(string name)
        {
            var section = (OrderPipelineServiceConfigurationSection)ConfigurationManager.GetSection("orderPipelineServiceConfiguration");
            // InstantiateProvider creates the type named in the entry and initializes it with the
            // entry's attributes.
            return (RunnableProvider)ProvidersHelper.InstantiateProvider(section.Providers[name], typeof(RunnableProvider));
        }

        static RunnableProvider Step(string name, Type type, string setting, string value)
        {
            // Ad-hoc settings carry only this one parameter. They are used to set a single
            // attribute, or a name that web.config does not list.
            var settings = new ProviderSettings(name, type.AssemblyQualifiedName);
            settings.Parameters[setting] = value;
            return (RunnableProvider)ProvidersHelper.InstantiateProvider(settings, typeof(RunnableProvider));
        }

        /// <summary>One scheduled run of a step, as its thread makes it (for every site); the thread's culture is kept.</summary>
        internal static void RunOnce(RunnableProvider step)
        {
            // The cultures are saved before the run and restored in finally, even when the step
            // throws.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                typeof(RunnableProvider).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(step, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        /// <summary>An order in a status, paid by card, with one line of a product and its total.</summary>
        internal static Order PlaceOrder(int status, string sku, int quantity, decimal total, string customField)
        {
            string buyer = "pipe" + Guid.NewGuid().ToString("N");
            var home = new Address("Bo", "Buyer", null, "2 Side Street", null, "Springfield", "IL", "62701", 1, "555-0111", null);
            var card = new CreditCard(1, "4111111111111111", "Bo Buyer", "2030", "12", "123", "555-0111");
            // customField becomes both the item's custom field and the order's custom field, and
            // status sets the starting pipeline status.
            string number = Order.Add(buyer, buyer + "@example.com", "Download/Service", home, home, CheckoutPaymentTypeEnum.CreditCard, card,
                new List<OrderTotal> { new OrderTotal("Order Total", total) }, new List<CartItem> { new CartItem(sku, "", quantity, customField) }, customField, status);
            return Order.Get(number);
        }

        static int StatusOf(Order order)
        {
            return Order.Get(Host, order.OrderId).OrderStatus.StatusId;
        }

        /// <summary>The mail about an order (sent since it was placed) with a whole header line.</summary>
        internal static string MailWith(string text, Order order)
        {
            string folder = Environment.GetEnvironmentVariable("MAIL_FOLDER") ?? "/tmp/raldarel-mail";
            // Only files written no earlier than one second before the order's creation are
            // searched. The header must end at the order number followed by CRLF, so a longer
            // number that begins with the same digits does not match.
            return Directory.GetFiles(folder).Where(file => File.GetLastWriteTime(file) >= order.Created.AddSeconds(-1))
                .Select(File.ReadAllText).FirstOrDefault(mail => mail.Contains(text + order.OrderNumber + "\r\n"));
        }

        [Fact]
        public void StartRunsEachConfiguredStepOnItsOwnThreadAndStopEndsThem()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Order placed = PlaceOrder(1, "BOOK-001", 1, 35m, null);
                OrderPipelineController.Start();
                // Polls for at most 60 × 500 ms = 30 s until the order leaves status 1.
                for (int i = 0; i < 60 && StatusOf(placed) == 1; i++)
                    Thread.Sleep(500);
                // Stop runs on a task with a 30-second wait, so a Stop that hangs fails the test
                // instead of blocking it.
                var stopping = System.Threading.Tasks.Task.Run(() => OrderPipelineController.Stop());
                Assert.True(stopping.Wait(TimeSpan.FromSeconds(30)));

                Assert.NotEqual(1, StatusOf(placed));
                Assert.NotNull(MailWith("Subject: Your order ", placed));
            });
        }

        [Fact]
        public void AnApprovedCardOrderMovesOnAndADeclinedOneBecomesAProblemWithAMailToTheSite()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Order approved = PlaceOrder(2, "SHIRT-001", 1, 25m, null), declined = PlaceOrder(2, "SHIRT-001", 1, 25m, null);
                // Only the approved order's number is approved; the other order gets the gateway's
                // default decline.
                PaymentTests.ApproveNext(8441, approved.OrderNumber);
                RunOnce(Step("CreditCardAuthorization"));

                Order order = Order.Get(Host, approved.OrderId);
                Assert.Equal(4, order.OrderStatus.StatusId);
                Assert.True(order.GetLastAuthorizationTransaction().Success);
                Assert.Contains(order.OrderNotes, n => n.Note == "Order Processor (CreditCardAuthorization) completed successfully.");

                order = Order.Get(Host, declined.OrderId);
                // The declined order goes to status 99, gets a failure note and its one failed
                // transaction, and a mail goes to the store's address.
                Assert.Equal(99, order.OrderStatus.StatusId);
                Assert.False(order.PaymentTransactions.Single().Success);
                Assert.Contains(order.OrderNotes, n => n.Note == "Order Processor (CreditCardAuthorization) failed due to Payment transaction failed.");
                string mail = MailWith("Subject: Payment failed for order ", declined);
                Assert.Contains("To: store@example.com", mail);
            });
        }

        [Fact]
        public void GoogleCheckoutStepsCaptureTheChargeThenShipAndArchive()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                // The digits of "84" plus ticks modulo 10^13 give a Google order number that
                // differs between runs. It is stored as the order's custom field.
                string googleOrder = "84" + DateTime.Now.Ticks % 10000000000000;
                Order order = PlaceOrder(10, "BOOK-001", 1, 35m, googleOrder);
                // A successful authorization is recorded by hand. The step at status 10 then
                // captures it at the gateway on port 8443 and moves the order to 7.
                var authorization = new PaymentTransaction { PaymentGatewayType = PaymentGatewayType.Google_Checkout, PaymentTransactionType = PaymentTransactionType.Authorize,
                    Amount = 35m, TransactionDate = DateTime.Now, Success = true };
                authorization.Add(Host, order.OrderNumber);
                PaymentTests.ApproveNext(8443, googleOrder);
                RunOnce(Step("GoogleCheckout"));
                order = Order.Get(Host, order.OrderId);
                Assert.Equal(7, order.OrderStatus.StatusId);
                Assert.True(order.PaymentTransactions.Single(t => t.PaymentTransactionType == PaymentTransactionType.Capture).Success);

                Order shipped = PlaceOrder(11, "BOOK-001", 1, 35m, googleOrder + "1");
                ShipTracking.Add(1, "1Z999AA10123456784", DateTime.Now, shipped.OrderItems.Select(i => i.OrderItemId).ToList());
                RunOnce(Step("GoogleCheckoutShip"));
                Assert.Contains(Order.Get(Host, shipped.OrderId).OrderNotes, n => n.Note == "Order Processor (GoogleCheckoutShip) completed successfully.");

                Order refused = PlaceOrder(11, "BOOK-001", 1, 35m, "");
                RunOnce(Step("GoogleCheckoutShip"));
                Assert.Equal(99, StatusOf(refused));
            });
        }

        [Fact]
        public void TheOrderEmailStepsMailTheBuyerThroughTheTemplate()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Order first = PlaceOrder(1, "SHIRT-001", 2, 50m, null), second = PlaceOrder(1, "SHIRT-001", 1, 25m, null);
                // The configured OrderEmail step mails the buyer and moves each order from status
                // 1 to 2.
                RunOnce(Step("OrderEmail"));
                string mail = MailWith("Subject: Your order ", first);
                Assert.Contains("To: " + first.Email, mail);
                Assert.Contains("orders@example.com", mail);
                Assert.Equal(2, StatusOf(first));

                Order third = PlaceOrder(1, "SHIRT-001", 1, 25m, null);
                // The same step, built as ComOrderEmailProcessorProvider with the template set
                // explicitly, has the same effect.
                RunOnce(Step("OrderEmail", typeof(ComOrderEmailProcessorProvider), "emailTemplate", "OrderReceived"));
                Assert.NotNull(MailWith("Subject: Your order ", third));
                Assert.Equal(2, StatusOf(third));
            });
        }

        [Fact]
        public void AGiftCertificateItemGetsACertificateWorthItsTotal()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                // Quantity 2 with a total of 50 yields one certificate row worth 50.0000, whose
                // note is the item's custom field; the order moves from 4 to 6.
                Order order = PlaceOrder(4, "GIFT-CERTIFICATE", 2, 50m, "For Ann, with love");
                RunOnce(Step("CreateGiftCertificate"));
                Assert.Equal(6, StatusOf(order));

                // GROUP_CONCAT joins all rows, so the single value asserted also shows that
                // exactly one certificate was created.
                Assert.Equal("50.0000|For Ann, with love", TaskTests.Sql("SELECT GROUP_CONCAT(CONCAT(amount, '|', note) SEPARATOR ';') " +
                    "FROM RENBELIX_GiftCertificate WHERE orderItemId = @p0", order.OrderItems.Single().OrderItemId));
            });
        }

        [Fact]
        public void RecurringItemsGetTheirNextBillingDateAndADueItemItsChildOrder()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                // A monthly subscription item at status 6 gets a next billing date one month from
                // now and moves to status 3.
                Order subscription = PlaceOrder(6, "NEWSLETTER-MONTHLY", 1, 5m, null);
                RunOnce(Step("RecurringBillingUpdate"));
                Order order = Order.Get(Host, subscription.OrderId);
                Assert.Equal(DateTime.Now.AddMonths(1).Date, order.OrderItems.Single().NextBillingDate.Value.Date);
                Assert.Equal(3, order.OrderStatus.StatusId);

                // The demo user's newsletter (order 100002) is due; the user now has a card on file.
                CreditCard.Add(Host, "demo", 1, "4111111111111111", "Dana Demo", "2030", "12", "123", "555-0100");
                // The due date is taken before the run, because the step advances it by exactly
                // one month from that date, not from today.
                DateTime due = Order.Get(Host, 2).OrderItems.Single().NextBillingDate.Value;
                RunOnce(Step("RecurringOrder"));
                Order parent = Order.Get(Host, 2);
                Assert.Equal(due.AddMonths(1), parent.OrderItems.Single().NextBillingDate.Value);
                string note = parent.OrderNotes.Select(n => n.Note).Single(n => n.StartsWith("Created the recurring order# "));
                // The child order's number is the first word after the note's prefix.
                Order child = Order.Get(note.Substring("Created the recurring order# ".Length).Split(' ')[0]);
                Assert.Equal(2, child.ParentOrderId);
                Assert.Equal(7, child.OrderStatus.StatusId);
                Assert.Equal(5m, child.OrderTotalAmount);
                // The child order has order 2 as parent, status 7 and a total of 5, and is charged
                // to the card just stored for "demo".
                Assert.StartsWith(" billed from ", child.OrderItems.Single().CustomField);
                Assert.Equal("4111111111111111", child.CreditCard.CardNumber);
            });
        }

        [Fact]
        public void AZeroTotalIsNotCapturedButNotedAndMovedOn()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                // With a total of 0 at status 3, the capture step records no transaction, adds a
                // note and moves the order to 7.
                Order order = PlaceOrder(3, "BOOK-001", 1, 0m, null);
                RunOnce(Step("CreditCardCapture"));
                order = Order.Get(Host, order.OrderId);
                Assert.Equal(7, order.OrderStatus.StatusId);
                Assert.Contains(order.OrderNotes, n => n.Note == "Total order amount is €0.00. Skip capturing.");
                Assert.Empty(order.PaymentTransactions);
            });
        }

        [Fact]
        public void AnUnknownActionStopsTheStepAndAStepOfNoProcessorRowDoesNothing()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                Order order = PlaceOrder(2, "BOOK-001", 1, 35m, null);
                // An unrecognized action makes the step throw, and the order at status 2 is left
                // untouched.
                var error = Assert.Throws<OrderProcessorExecption>(() => RunOnce(Step("CreditCardAuthorization", typeof(CreditCardProcessorProvider), "action", "Refund")));
                Assert.Equal("Credit card processor configuration issue. Action (Refund) is not recognized", error.Message);
                Assert.Equal(2, StatusOf(order));

                Order waiting = PlaceOrder(1, "BOOK-001", 1, 35m, null);
                // A step name with no matching processor leaves the order at status 1, and no mail
                // is sent.
                RunOnce(Step("NoSuchStep", typeof(OrderEmailProcessorProvider), "emailTemplate", "OrderReceived"));
                Assert.Equal(1, StatusOf(waiting));
                Assert.Null(MailWith("Subject: Your order ", waiting));
            });
        }
    }
}
