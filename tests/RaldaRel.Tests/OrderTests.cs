/*
 * Places, finds, searches, moves, edits and deletes orders of the demo store, each inside a
 * simulated request from AspNetHost. PlaceOrder puts one product into a fresh buyer's cart and
 * turns it into an order with fixed addresses, card and totals. Most tests then reread the order
 * by its number, so every change is checked through a fresh load rather than the object in hand.
 * Buyer names carry a GUID, so searches and last-order lookups see only the current test's orders.
 * PaymentTests and PipelineTests reuse PlaceOrder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Orders, their items and shipments (J19, J20) against the demo store.</summary>
    public class OrderTests
    {
        static Address Home()
        {
            return new Address("Bo", "Buyer", null, "2 Side; Street", null, "Springfield", "IL", "62701", 1, "555-0111", null);
        }

        /// <summary>
        /// Returns the new order number. Product 1 goes into the cart with quantity 2 and attribute
        /// list "1,4". The totals are passed in rather than computed: the default 55 matches 2 ×
        /// 27.50, and PaymentTests passes 55.50 to get a fractional amount.
        /// </summary>
        internal static string PlaceOrder(string buyer, CheckoutPaymentTypeEnum payment, decimal total = 55m)
        {
            Cart.AddItem(buyer, 1, "1,4", 2, null);
            var card = new CreditCard(1, "4111111111111111", "Bo Buyer", "2030", "12", "123", "555-0111");
            var totals = new List<OrderTotal> { new OrderTotal("Subtotal", total), new OrderTotal("Order Total", total) };
            return Order.Add(buyer, buyer, buyer + "@example.com", 0m, "UPS Ground", Home(), Home(), payment, card, totals, null);
        }

        [Fact]
        public void OrderFromACartTakesItsItemsAddressesCardAndTotalsAndEmptiesTheCart()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                string buyer = "buyer" + Guid.NewGuid().ToString("N");
                int stock = Product.Load(1).Quantity.Value;
                Order order = Order.Get(PlaceOrder(buyer, CheckoutPaymentTypeEnum.CreditCard));

                OrderItem item = order.OrderItems.Single();
                Assert.Equal(2, item.Quantity);
                Assert.Equal(27.50m, item.Price);
                Assert.Equal("Color:Red,Size:XL", item.AttributesString);
                Assert.Equal("2 Side; Street", order.ShippingAddress.Address1);
                Assert.Equal("United States", order.BillingAddress.Country.Name);
                Assert.Equal("4111111111111111", order.CreditCard.CardNumber);
                Assert.Equal(1, order.OrderStatus.StatusId);
                // The simulated request's address becomes the order's UserIp.
                Assert.Equal("127.0.0.1", order.UserIp);
                Assert.Equal(55m, order.OrderTotalAmount);
                Assert.Empty(Cart.Get(buyer).CartItems);
                Assert.Equal(stock - 2, Product.Load(1).Quantity.Value);
            });
        }

        [Fact]
        public void OrderWithoutACardPaymentStoresNoCardAndExternalItemsArePricedFromTheCatalogue()
        {
            AspNetHost.Web.RunInRequest("checkout.aspx", "", () =>
            {
                string buyer = "ext" + Guid.NewGuid().ToString("N");
                // With offline payment the stored order has no card, even though PlaceOrder still
                // passes one.
                Assert.Null(Order.Get(PlaceOrder(buyer, CheckoutPaymentTypeEnum.OfflinePayment)).CreditCard);

                var items = new List<CartItem> { new CartItem("BOOK-001", "", 3, "gift, wrapped") };
                // The order is added under de-DE culture to exercise decimal handling. The "EXT-"
                // custom field is the handle used to find the order again, and the trailing 1 is
                // the status argument, as in PipelineTests.PlaceOrder.
                string number = AspNetHost.InCulture("de-DE", () => Order.Add(buyer, buyer + "@example.com", "Download/Service", Home(), Home(),
                    CheckoutPaymentTypeEnum.OfflinePayment, null, new List<OrderTotal> { new OrderTotal("Order Total", 105.50m) }, items, "EXT-" + buyer, 1));
                Order order = Order.GetByCustomField("EXT-" + buyer);
                Assert.Equal(number, order.OrderNumber);
                // The unit price comes from the catalogue (35), while the total of 105.50 is
                // stored as given rather than as 3 × 35 = 105.
                Assert.Equal(35m, order.OrderItems.Single().Price);
                Assert.Equal(105.50m, order.OrderTotalAmount);
                Assert.Equal("gift, wrapped", order.OrderItems.Single().CustomField);
                // The external order is the buyer's later one, so it is the one GetLastOrder
                // returns.
                Assert.Equal(order.OrderId, Order.GetLastOrder(SiteNavigation.DefaultHost, buyer).OrderId);
            });
        }

        [Fact]
        public void SearchPagesOrdersAndKeepsTheTotalCountForTheRequest()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                string buyer = "page" + Guid.NewGuid().ToString("N");
                string first = PlaceOrder(buyer, CheckoutPaymentTypeEnum.OfflinePayment);
                string second = PlaceOrder(buyer, CheckoutPaymentTypeEnum.OfflinePayment);
                // A window of one hour either side of now is wide enough to contain both orders
                // just placed.
                DateTime from = DateTime.Now.AddHours(-1), to = DateTime.Now.AddHours(1);

                List<Order> page = Order.Search(buyer, from, to, 1, 1, 1, "orderNumber DESC");
                Assert.Equal(first, page.Single().OrderNumber);
                // The count covers both orders in the window, regardless of the one-row page
                // above.
                Assert.Equal(2, Order.GetOrderCount(buyer, from, to, 1));
                // Page 7 with a page size of 10 lies past the two matching orders, so it is empty.
                Assert.Empty(Order.Search(buyer, from, to, 7, 10, 0, null));
                // Sorting ascending by order number returns the orders in the order they were
                // placed.
                Assert.Equal(new[] { first, second }, Order.GetSummary(buyer, 10, 0, "orderNumber").Select(o => o.OrderNumber));
            });
        }

        [Fact]
        public void StatusMovesThroughTheConfiguredPipelineAndNotesAreKept()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                string buyer = "flow" + Guid.NewGuid().ToString("N");
                Order order = Order.Get(PlaceOrder(buyer, CheckoutPaymentTypeEnum.CreditCard));
                // The first move takes a card order from status 1 to 2 and stores the text as its
                // single note. Status 2 offers no pipeline actions.
                order.SetToNextStatusInPipeline("e-mailed");
                order = Order.Get(order.OrderNumber);
                Assert.Equal(2, order.OrderStatus.StatusId);
                Assert.Equal("e-mailed", order.OrderNotes.Single().Note);
                Assert.Empty(order.GetOrderPipelineActions());

                // Each move with no note then steps 2 → 4 → 6 → 5. At 5 the single action offered
                // is "Ship", and further moves go 5 → 3 → 7.
                foreach (int status in new[] { 4, 6, 5 })
                {
                    order.SetToNextStatusInPipeline(null);
                    order = Order.Get(order.OrderNumber);
                    Assert.Equal(status, order.OrderStatus.StatusId);
                }
                Assert.Equal("Ship", order.GetOrderPipelineActions().Single().Name);
                order.SetToNextStatusInPipeline(null);
                order = Order.Get(order.OrderNumber);
                Assert.Equal(3, order.OrderStatus.StatusId);
                order.SetToNextStatusInPipeline(null);
                Assert.Equal(7, Order.Get(order.OrderNumber).OrderStatus.StatusId);
                Assert.Contains(Order.GetByStatus(SiteNavigation.DefaultHost, 7), o => o.OrderNumber == order.OrderNumber);
            });
        }

        [Fact]
        public void DownloadOrdersSkipTheShippingStep()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                string buyer = "dl" + Guid.NewGuid().ToString("N");
                Order.Add(buyer, buyer + "@example.com", "Download/Service", Home(), Home(), CheckoutPaymentTypeEnum.OfflinePayment, null,
                    new List<OrderTotal> { new OrderTotal("Order Total", 20m) }, new List<CartItem> { new CartItem("EBOOK-001", "", 1, null) }, "DL-" + buyer, 6);
                Order order = Order.GetByCustomField("DL-" + buyer);
                order.SetToNextStatusInPipeline(null);
                Assert.Equal(3, Order.Get(order.OrderNumber).OrderStatus.StatusId);
            });
        }

        [Fact]
        public void AnotherUsersOrderIsHiddenOutsideOrderManagement()
        {
            AspNetHost.Web.RunInRequest("account.aspx", "", () =>
            {
                // Demo order 100001 is returned for its owner "demo" and is null for any other
                // user name.
                Assert.Null(Order.Get("100001", "someone else"));
                Assert.Equal("demo", User.GetUser(Order.Get("100001", "demo").UserId).UserName);
            });
        }

        [Fact]
        public void ItemsAreAddedChangedShippedAndDeletedWithRestock()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                Order order = Order.Get(PlaceOrder("items" + Guid.NewGuid().ToString("N"), CheckoutPaymentTypeEnum.OfflinePayment));
                int stock = Product.Load(2).Quantity.Value;
                // Adds product 2 (SKU BOOK-001) at price 30 with quantity 2, which takes 2 units
                // off its stock.
                OrderItem.Add(order.OrderId, 2, null, 30m, 2, null);
                order = Order.Get(order.OrderNumber);
                OrderItem book = order.OrderItems.Single(i => i.SKU == "BOOK-001");
                Assert.Equal(stock - 2, Product.Load(2).Quantity.Value);

                // Changing the item to price 28 and quantity 3 gives a TotalPrice of 28 × 3 = 84.
                OrderItem.Update(book.OrderItemId, 28m, 3);
                // Carrier id 2 and the tracking number apply to the listed item. The number then
                // appears in that item's tracking URL and in the order's tracking HTML.
                ShipTracking.Add(2, "9400100000000000000000", DateTime.Today, new List<int> { book.OrderItemId });
                order = Order.Get(order.OrderNumber);
                book = order.OrderItems.Single(i => i.SKU == "BOOK-001");
                Assert.Equal(84m, book.TotalPrice);
                Assert.Equal("USPS", book.ShipTracking.Carrier.Name);
                Assert.Contains("9400100000000000000000", book.ShipTracking.TrackingUrl);
                Assert.Contains("9400100000000000000000", order.ShipTrackingsHtml);

                // Restock removes the item and returns its current quantity to stock: stock − 2
                // after the add, then + 3, which is stock + 1. This shows that Update left the
                // stock alone.
                OrderItem.Restock(book.OrderItemId);
                Assert.Equal(stock + 1, Product.Load(2).Quantity.Value);
                Assert.DoesNotContain(Order.Get(order.OrderNumber).OrderItems, i => i.SKU == "BOOK-001");
            });
        }

        [Fact]
        public void OrderTokensCarryTheEncodedAddressAndTheDetailTable()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                Order order = Order.Get("100001");
                var tokens = new NameValueCollection();
                // AddTokens fills the collection with dotted keys such as
                // Order.ShippingAddress.Address, read from demo order 100001 and the site
                // configuration section.
                order.AddTokens(SiteConfigurationSection.GetSection(), tokens);
                Assert.Equal("100001", tokens["Order.OrderNumber"]);
                Assert.Equal("1 Main Street", tokens["Order.ShippingAddress.Address"]);
                Assert.Contains("Classic Shirt", tokens["Order.DetailHtml"]);
                Assert.Contains("1Z999AA10123456784", tokens["Order.ShipTrackings"]);
            });
        }

        [Fact]
        public void AddressIsUpdatedOrderMovesToAnotherUserAndIsDeleted()
        {
            AspNetHost.Web.RunInRequest("orders.aspx", "", () =>
            {
                string buyer = "move" + Guid.NewGuid().ToString("N");
                Order order = Order.Get(PlaceOrder(buyer, CheckoutPaymentTypeEnum.OfflinePayment));
                Address changed = Home();
                changed.City = "Shelbyville";
                // With true, only the billing address takes the new city; the shipping address
                // keeps Springfield.
                Order.UpdateAddress(order.OrderId, true, changed);
                order = Order.Get(order.OrderNumber);
                Assert.Equal("Shelbyville", order.BillingAddress.City);
                Assert.Equal("Springfield", order.ShippingAddress.City);

                // After the move the order is found under the new user name. After Delete, a
                // lookup by number returns null.
                Order.MoveToUser(order.OrderNumber, buyer + "-registered");
                Assert.NotNull(Order.Get(order.OrderNumber, buyer + "-registered"));
                order.Delete();
                Assert.Null(Order.Get(order.OrderNumber));
            });
        }
    }
}
