/*
 * Exercises the store's data classes against the demo database: carts, products and reviews, users
 * and stored cards, task scheduling, and payment transactions. Each test runs inside
 * AspNetHost.Web. Most tests create rows under a name or SKU built from a new Guid, so repeated
 * runs don't collide with earlier data. Reads that must see fresh cart state go through GetCart,
 * which starts a new HttpContext before reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>The other joined classes (J24): carts, products, users, cards, e-mail, stored binaries, tasks, transactions.</summary>
    public class StoreObjectsTests
    {
        /// <summary>Cart.Get keeps the cart for the rest of the request, so each read is a request of its own.</summary>
        static Cart GetCart(string userName)
        {
            // Replacing HttpContext.Current drops whatever the previous context held, including
            // the cart Cart.Get kept, so the following Get reads the store again. Response output
            // goes to a throwaway StringWriter.
            HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("cart.aspx", "", new StringWriter()));
            return Cart.Get(userName);
        }

        [Fact]
        public void CartItemsAreAddedMergedUpdatedAndMigrated()
        {
            AspNetHost.Web.Run(() =>
            {
                string visitor = "anon" + Guid.NewGuid().ToString("N");
                // Adds one of product 1 with selections "1,3" and returns the new cart item's id.
                int shirt = Cart.AddItem(visitor, 1, "1,3", 1, null);
                // Adding the same product with the same selections merges into the existing item.
                // The same id comes back, and the quantity becomes 1 + 2 = 3.
                Assert.Equal(shirt, Cart.AddItem(visitor, 1, "1,3", 2, null));
                int book = Cart.AddItem(visitor, 2, "", 1, null);
                Cart cart = GetCart(visitor);
                Assert.Equal(3, cart.CartItems.Single(i => i.CartItemId == shirt).Quantity);
                // The subtotal is 3 shirts × 25 + 1 book × 35 = 110.
                Assert.Equal(3 * 25m + 35m, cart.SubTotal);

                // Quantity 0 removes the book, which leaves only the shirt, now at quantity 1.
                Cart.UpdateItemQuantities(new Dictionary<int, int> { { shirt, 1 }, { book, 0 } });
                // After Migrate, the items belong to the new name and the visitor has no cart.
                Cart.Migrate(visitor, visitor + "-member");
                Assert.Null(GetCart(visitor));
                // The stored selection ids "1,3" come back as attribute name and value text.
                Assert.Equal("Color: Red, Size: M", GetCart(visitor + "-member").CartItems.Single().AttributeSelectionsText);
                // Read in the request that the last GetCart opened, the visitor still has no cart.
                Assert.Null(Cart.Get(visitor));
            });
        }

        [Fact]
        public void ProductLoadsWithItsLookupsImagesDescriptorsAndCategories()
        {
            AspNetHost.Web.Run(() =>
            {
                // Loading by SKU brings the manufacturer, tax type, images and descriptors along
                // with the product. Categories come from a separate call.
                Product book = Product.Load("BOOK-001");
                Assert.Equal(35m, book.OurPrice);
                Assert.Equal("Paper Press", book.Manufacturer.Name);
                Assert.True(book.TaxType.IsExempt);
                Assert.Equal("Cover", book.Images.Single().Title);
                Assert.Equal("About", book.ProductDescriptors.Single().Title);
                Assert.Equal("Books", Product.GetCategories("BOOK-001").Single().Name);
                Assert.True(Product.Load("EBOOK-001").ShipType.IsDownloadable);
                // FullPath joins the parent and child category names with '/'.
                Assert.Equal("Apparel/Shirts", Product.GetCategories("SHIRT-001").Single().FullPath);
            });
        }

        [Fact]
        public void ProductIsAddedWithItsDetailsListedFoundUpdatedAndReviewed()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                // The 8-character random suffix keeps the SKU unique across runs.
                string sku = "MUG-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // The value text holds a semicolon and the image title below holds a comma. The
                // assertions check that both come back unchanged.
                var size = new ProductAttribute(null, new List<ProductAttributeValue> { new ProductAttributeValue(null, "Big; tall", 5, 1.5m) });
                // The new attribute takes Size's Attribute from SHIRT-001, so the mug's value is
                // listed under the existing attribute named Size.
                var sizeAttribute = Product.Load("SHIRT-001").ProductAttributes.Single(a => a.Attribute.Name == "Size").Attribute;
                size.Attribute = sizeAttribute;
                // Arguments are positional, and prices are passed as strings: "9.50" comes back as
                // OurPrice 9.50. The call returns the new product's id.
                int id = Product.Add("Zebra's Mug " + sku, sku, "A mug", "4", 12m, "", "9.50", "", 1, "", 1, 1, 1, 1, 1, "1", 1, "", "", "", null, "7", "", "true",
                    new[] { new CategoryInformation("Books", 3, true, 1) }, new[] { new ProductImage(2, "Side, view") { IsDefault = true } },
                    new List<ProductDescriptor> { new ProductDescriptor("Care", "Hand wash", false) }, new List<ProductAttribute> { size });

                Product mug = Product.Load(sku);
                Assert.Equal(id, mug.ProductId);
                Assert.Equal(9.50m, mug.OurPrice);
                Assert.Equal("Side, view", mug.Images.Single().Title);
                Assert.Equal("Big; tall", mug.ProductAttributes.Single().Values.Single().Value);
                Assert.Equal(new[] { "Books" }, Product.GetCategories(sku).Select(c => c.Name));

                int total;
                // With these arguments, two Books products match: EBOOK-001 first, then the mug.
                // BOOK-001 is not in the result.
                List<Product> books = Product.GetProducts("Books", 10, 0, ProductSortBy.PriceDesc, null, null, 20m, false, out total);
                Assert.Equal(2, total);
                Assert.Equal(new[] { "EBOOK-001", sku }, books.Select(p => p.SKU));
                Assert.Contains(Product.GetProducts(ProductListType.Sale, 10, 0, ProductSortBy.AlphabeticalDesc, null, null, null, true, out total), p => p.SKU == sku);
                // The lower-case query "zebra" finds the product named "Zebra's Mug", so the name
                // match ignores case.
                Assert.Equal(sku, Product.Search(0, "zebra", 10, 0, null).Single().SKU);
                // Each %SKU:...% token is replaced with product HTML. The checks below expect the
                // mug's name with its apostrophe encoded as &#39;, and output that ends with
                // </table>, so the unknown SKU's token adds nothing after the table.
                string summary = Utils.ReplaceSKUTokens(SiteNavigation.DefaultHost, "%SKU:" + sku + "%%SKU:NO-SUCH-SKU%");
                Assert.Contains(">Zebra&#39;s Mug " + sku + "</a>", summary);
                Assert.EndsWith("</table>", summary);

                // A new review is not listed by product: GetByProductId stays empty until Update
                // sets the review to 2.
                ProductReview.Add("reviewer", id, "Nice", 5, "Holds coffee.", "Rev", DateTime.Now);
                Assert.Empty(ProductReview.GetByProductId(id));
                // GetAll returns the review before Update, and First picks the one for this
                // product.
                ProductReview review = ProductReview.GetAll(1, 10, 0, null, null).First(r => r.Product.ProductId == id);
                ProductReview.Update(review.ProductReviewId, 2);
                Assert.Equal("Holds coffee.", ProductReview.GetByProductId(id).Single().Comments);

                // Once deleted, the product is no longer found by Load, which returns null.
                Product.Delete(id);
                Assert.Null(Product.Load(sku));
            });
        }

        [Fact]
        public void UserWithBillingAddressAndEncryptedCards()
        {
            AspNetHost.Web.Run(() =>
            {
                string name = "user" + Guid.NewGuid().ToString("N");
                // The address country is given as id 4, which the next check expects to load as
                // Ireland.
                User.AddUser(name, true, 2, null, "Ann", "Lee", null, "3 Hill Road", null, "Cork", "Cork", "T12", 4, "555", null, DateTime.Now);
                User user = User.GetUser(name);
                Assert.Equal("Ireland", user.Address.Country.Name);

                // The card number is stored encrypted, and Get returns it decrypted next to the
                // encrypted form. CVV2 comes back as an empty string.
                CreditCard.Add(name, 2, "5500000000000004", "Ann Lee", "2031", "01", "321", "555");
                CreditCard card = CreditCard.Get(name).Single();
                Assert.Equal("5500000000000004", card.CardNumber);
                Assert.NotEqual(card.CardNumber, card.EncryptedCardNumber);
                Assert.Equal("MasterCard", card.CreditCardType.Type);
                Assert.Equal("", card.CVV2);

                string tag = Guid.NewGuid().ToString("N");
                // Two users share the tag and are created a minute apart. Searching within the
                // last hour, sorted by userName descending with page size 1, returns only the "b"
                // user.
                User.AddUser("a" + tag, false, 2, null, "Al", "Lee", null, "3 Hill Road", null, "Cork", "Cork", "T12", 4, "555", null, DateTime.Now.AddMinutes(-2));
                User.AddUser("b" + tag, false, 2, null, "Bo", "Lee", null, "3 Hill Road", null, "Cork", "Cork", "T12", 4, "555", null, DateTime.Now.AddMinutes(-1));
                Assert.Equal("b" + tag, User.Search(tag, DateTime.Now.AddHours(-1), DateTime.Now, 1, 0, "userName desc").Single().UserName);
            });
        }

        [Fact]
        public void TaskRunsOncePerIntervalAndTransactionsAreKeptWithTheOrder()
        {
            AspNetHost.Web.Run(() =>
            {
                string task = "task" + Guid.NewGuid().ToString("N");
                // The first check for a new task name returns true and records the run, so an
                // immediate second check within the interval of 60 returns false.
                Assert.True(Task.IsScheduledToRun(SiteNavigation.DefaultHost, task, 60, null));
                Assert.False(Task.IsScheduledToRun(SiteNavigation.DefaultHost, task, 60, null));
                // With a start time a day ahead, even a task that has never run is not due.
                Assert.False(Task.IsScheduledToRun(SiteNavigation.DefaultHost, task + "later", 60, DateTime.Now.AddDays(1)));

                var auth = new PaymentTransaction { PaymentGatewayType = PaymentGatewayType.AuthorizeNet, PaymentTransactionType = PaymentTransactionType.Authorize,
                    Amount = 92.5m, TransactionDate = DateTime.Now, Success = true, AuthorizationCode = "T1,A1", Response = "Approved" };
                // Add stores the transaction with order number 100001, and that order's last
                // authorization then returns it.
                auth.Add(SiteNavigation.DefaultHost, "100001");
                Assert.Equal("T1,A1", Order.Get("100001").GetLastAuthorizationTransaction().AuthorizationCode);
                // Adding to an order number that doesn't exist throws.
                Assert.ThrowsAny<Exception>(() => auth.Add(SiteNavigation.DefaultHost, "no such order"));
            });
        }
    }
}
