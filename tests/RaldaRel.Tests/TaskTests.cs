/*
 * Runs configured background tasks once each against the demo store and checks what they did in
 * the database and in the mail folder. Task() copies a provider's settings from the
 * taskConfiguration section under a new Guid-suffixed name, applies chosen overrides, and
 * instantiates the provider. Sql() runs parameterized statements for setup and for checks. Orders
 * and single runs go through the PipelineTests helpers, so these tests depend on those helpers'
 * behaviour.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using RaldaRel.Commercial.OrderPipeline;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>The background tasks (J18) of web.config's taskConfiguration, run as their threads run them, against the demo store.</summary>
    public class TaskTests
    {
        const string Host = SiteNavigation.DefaultHost;

        /// <summary>A configured task under a name of its own, so that the database schedules it afresh; settings can be changed.</summary>
        static RunnableProvider Task(string name, params string[] settingsAndValues)
        {
            // Providers[name] returns null for an unknown task, and the next line then throws.
            ProviderSettings configured = ((TaskConfigurationSection)ConfigurationManager.GetSection("taskConfiguration")).Providers[name];
            var settings = new ProviderSettings(name + Guid.NewGuid().ToString("N"), configured.Type);
            // Every configured parameter is copied before the overrides are applied, so an
            // override replaces the configured value.
            foreach (string key in configured.Parameters)
                settings.Parameters[key] = configured.Parameters[key];
            // Overrides come in key and value pairs: ("dailyMaxCount", "2") sets dailyMaxCount to
            // 2. An odd count throws IndexOutOfRangeException on the last key.
            for (int i = 0; i < settingsAndValues.Length; i += 2)
                settings.Parameters[settingsAndValues[i]] = settingsAndValues[i + 1];
            // InstantiateProvider creates the configured type and initializes it with the new name
            // and the copied parameters.
            return (RunnableProvider)ProvidersHelper.InstantiateProvider(settings, typeof(RunnableProvider));
        }

        /// <summary>Runs SQL with @p0, @p1... on the demo store's database; the first value of the first row.</summary>
        internal static object Sql(string sql, params object[] values)
        {
            // Each call opens its own connection, using the demo host's connection string from the
            // site configuration.
            using (var connection = new SqlConnection(ConfigurationController.SiteConfigurationController.GetSiteConnectionString(Host)))
            using (var command = new SqlCommand(sql, connection))
            {
                // Values bind by position: values[0] to @p0, values[1] to @p1, and so on.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows. Statements that return nothing are run here only for their effect.
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void DailyCleanupMasksStoredCardsOfCompletedOrdersAndKeepsTheStoreTidy()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                Order order = PipelineTests.PlaceOrder(7, "BOOK-001", 1, 35m, null);
                string user = "visitor" + Guid.NewGuid().ToString("N");
                // Inserts one track row 40 days old and one current row. The cleanup must delete
                // only the old one.
                Sql("INSERT INTO RENBELIX_UserTrack (userName, url, created) VALUES (@p0, 'Default.aspx', @p1), (@p0, 'Cart.aspx', @p2)",
                    user, DateTime.Now.AddDays(-40), DateTime.Now);

                PipelineTests.RunOnce(Task("DailyCleanup", "startat", "0"));

                // After cleanup, the order's stored card keeps only its last four digits and has
                // an empty CVV2.
                CreditCard card = Order.Get(Host, order.OrderId).CreditCard;
                Assert.NotEqual("4111111111111111", card.CardNumber);
                Assert.EndsWith("1111", card.CardNumber);
                Assert.Equal("", card.CVV2);
                // GROUP_CONCAT yields just "Cart.aspx", which shows the 40-day-old row is gone.
                Assert.Equal("Cart.aspx", Sql("SELECT GROUP_CONCAT(url) FROM RENBELIX_UserTrack WHERE userName = @p0", user));
                // After the cleanup, exactly one also-bought row must exist that pairs product 1
                // with product 2.
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM RENBELIX_Product_AlsoBought WHERE productId = 1 AND alsoBoughtProductId = 2")));
            });
        }

        [Fact]
        public void DataRefreshCountsTheCategoriesProductsAndRunsOnlyOnceWithinItsInterval()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                // The same provider object runs twice, so both runs share one schedule name.
                RunnableProvider task = Task("DataRefresh");
                Sql("UPDATE RENBELIX_Category SET productCount = 0");
                PipelineTests.RunOnce(task);
                // After the first run, category 1 counts one product.
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT productCount FROM RENBELIX_Category WHERE categoryId = 1")));

                Sql("UPDATE RENBELIX_Category SET productCount = 0");
                // The second run falls inside the task's interval and does nothing, so the count
                // stays at the 0 written just above.
                PipelineTests.RunOnce(task);
                Assert.Equal(0, Convert.ToInt32(Sql("SELECT productCount FROM RENBELIX_Category WHERE categoryId = 1")));
            });
        }

        [Fact]
        public void TopSellerResetIndexesTheUnitsSoldInTheLastMonth()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                string sku = "SELLER-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Product.Add("Best Seller", sku, "", "100", 2m, "", "", "", 1, "", 1, 1, 1, 1, 1, "", null, "", "", "", null, "0", "", "true",
                    new CategoryInformation[0], new ProductImage[0], null, null);
                // One order holds three units of the new product.
                PipelineTests.PlaceOrder(1, sku, 3, 6m, null);
                PipelineTests.RunOnce(Task("TopSellerReset"));
                // After the reset, activeIndex equals the units sold, 3.
                Assert.Equal(3, Convert.ToInt32(Sql("SELECT activeIndex FROM RENBELIX_Product WHERE sku = @p0", sku)));
            });
        }

        [Fact]
        public void EmailCampaignSendsTheQueuedMailWithItsPostUpToTheDailyCap()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                // Every pending mail is marked as sent first, so only the three rows inserted
                // below are queued.
                Sql("UPDATE RENBELIX_Email SET sent = NOW() WHERE sent IS NULL");
                string[] readers = Enumerable.Range(1, 3).Select(i => "reader" + i + Guid.NewGuid().ToString("N") + "@example.com").ToArray();
                foreach (string reader in readers)
                    Sql("INSERT INTO RENBELIX_Email (toAddress, emailCampaignId, htmlId, created) VALUES (@p0, 1, 1, NOW())", reader);
                DateTime started = DateTime.Now.AddSeconds(-1);

                // With dailyMaxCount at 2, the run sends two of the three queued mails.
                PipelineTests.RunOnce(Task("EmailCampaign", "dailyMaxCount", "2"));

                // The third reader, the last one inserted, is the one left unsent.
                Assert.Equal(readers[2], Sql("SELECT GROUP_CONCAT(toAddress) FROM RENBELIX_Email WHERE sent IS NULL"));
                // Mail is written as files to MAIL_FOLDER or a default path. Only files written
                // since one second before the run are searched.
                string folder = Environment.GetEnvironmentVariable("MAIL_FOLDER") ?? "/tmp/raldarel-mail";
                // Exactly one new file must be addressed to the first reader. The header lines end
                // with CRLF.
                string mail = Directory.GetFiles(folder).Where(f => File.GetLastWriteTime(f) >= started).Select(File.ReadAllText)
                    .Single(m => m.Contains("To: " + readers[0] + "\r\n"));
                Assert.Contains("Subject: Spring is here\r\n", mail);
                Assert.Contains("Dear " + readers[0], mail);
                Assert.Contains("<img src=\"http://localhost:8080/dbimage.axd?id=1\" />", mail);
                Assert.Contains("Read it at RaldaRel Demo Store</a> (Dana from the store", mail);
            });
        }

        [Fact]
        public void BulkImportAddsThenUpdatesAProductAndLogsTheLineThatFails()
        {
            AspNetHost.Web.RunInRequest("admin.aspx", "", () =>
            {
                string sku = "CUP-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // Each line has 19 tab-separated fields. The checks below show that "Home:Kitchen"
                // becomes the category path Home/Kitchen, and that the price and "Cup Makers"
                // become the product's price and manufacturer. Attribute text is appended after
                // the last field.
                Func<string, string, string, string> line = (name, price, attribute) => string.Join("\t", new[] { "Home:Kitchen", name, sku, "A cup.", "12", price,
                    "Cup Makers", "0.3", "", "", "", "", "", "", "", "", "", "", "" }) + attribute;
                // A header line comes first, then three data lines: Tea Cup at 5.00, a line priced
                // "five", and the same SKU at 7.00 with a Color row on a continuation line.
                string data = string.Join("\n", "header", line("Tea Cup", "5.00", ""), line("Broken Cup", "five", ""),
                    line("Tea Cup", "7.00", "\n\t\t\t\t\t\t\t\t\tColor\tBlue\t\t0.50\t6\t\t\t\t\t"));
                // Both statements run in one batch, and LAST_INSERT_ID returns the new import's
                // id.
                int id = Convert.ToInt32(Sql("INSERT INTO RENBELIX_BulkImport (data, created) VALUES (@p0, NOW()); SELECT LAST_INSERT_ID()", data));

                PipelineTests.RunOnce(Task("BulkImport"));

                // The run reads three data lines, succeeds on two, and sets completed.
                Assert.Equal("3,2", Sql("SELECT CONCAT(total, ',', successful) FROM RENBELIX_BulkImport WHERE bulkImportId = @p0 AND completed IS NOT NULL", id));
                string log = (string)Sql("SELECT log FROM RENBELIX_BulkImport WHERE bulkImportId = @p0", id);
                // The first line adds the product under the name 'Tea-Cup'. The line priced "five"
                // fails with a FormatException, which is logged, and the import goes on.
                Assert.StartsWith("Added Product 'Tea-Cup'\nError: 'System.FormatException", log);
                // The repeated SKU updates the existing product instead of adding a second one.
                Assert.EndsWith("Updated Product SKU '" + sku + "'\n", log);

                Product cup = Product.Load(Host, sku);
                // The price comes from the later line, 7.00.
                Assert.Equal(7m, cup.Price);
                Assert.Equal("Cup Makers", cup.Manufacturer.Name);
                Assert.Equal("Blue", cup.ProductAttributes.Single(a => a.Attribute.Name == "Color").Values.Single().Value);
                Assert.Equal("Home/Kitchen", Product.GetCategories(sku).Single().FullPath);
            });
        }
    }
}
