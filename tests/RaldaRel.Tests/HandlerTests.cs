/*
 * Checks the store's HTTP handlers and its category site map as ASP.NET serves them from the
 * shared test web folder. AspNetHost.Web.Get sends each request through HttpRuntime and collects
 * status, headers and body, while Run and RunInRequest execute checks inside the application's
 * domain to look at cached files and the site map. The folder is made new on each run, so its disk
 * caches begin empty.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>The HTTP handlers (J3-J5) and the category site map (J6), as ASP.NET runs them in the store's web folder.</summary>
    public class HandlerTests
    {
        [Fact]
        public void StoredImageIsServedWithItsTypeAndCachedOnDisk()
        {
            AspNetHost.Response png = AspNetHost.Web.Get("dbimage.axd", "id=1");
            Assert.Equal(200, png.Status);
            Assert.Equal("image/png", png.Headers["Content-Type"]);
            // The body is expected to start with the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Body.Take(4));

            AspNetHost.Response resized = AspNetHost.Web.Get("dbimage.axd", "id=1&width=1&height=1");
            Assert.Equal("image/jpeg", resized.Headers["Content-Type"]);
            // An unknown image id is expected to fail with status 500.
            Assert.Equal(500, AspNetHost.Web.Get("dbimage.axd", "id=999").Status);
            AspNetHost.Web.Run(() => Assert.True(File.Exists(Path.Combine(HttpRuntime.AppDomainAppPath, "Images", SiteNavigation.DefaultHost, "1.png"))));
        }

        [Fact]
        public void DrawnButtonIsAPngOfTheAskedSizeAndBadInputIsSentToTheBadRequestPage()
        {
            // %23 is an encoded #, so both colours arrive as #FF0000.
            AspNetHost.Response button = AspNetHost.Web.Get("dyimage.axd", "type=button&textname=AddToCart&width=90&height=24&color=%23FF0000&backcolor=%23FF0000");
            Assert.True(200 == button.Status, button.Text);
            Assert.Equal("image/x-png", button.Headers["Content-Type"]);
            using (var image = new Bitmap(new MemoryStream(button.Body)))
            {
                Assert.Equal(new Size(90, 24), image.Size);
                // With text and back colour both red, a pixel near the top middle is expected to
                // be pure red whatever it falls on.
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), image.GetPixel(45, 3).ToArgb());
            }
            // Exactly one cached file may match, with the AddToCart text name appearing as
            // Add-to-Cart; this holds because the Images cache starts empty each run and only this
            // request asks for that button.
            AspNetHost.Web.Run(() => Assert.Single(Directory.GetFiles(Path.Combine(HttpRuntime.AppDomainAppPath, "Images", SiteNavigation.DefaultHost), "button__*Add-to-Cart*.png")));

            AspNetHost.Response badColour = AspNetHost.Web.Get("dyimage.axd", "type=bar&text=Hi&color=%23zz0000");
            Assert.Equal(302, badColour.Status);
            Assert.EndsWith("/BadRequest.aspx", badColour.Headers["Location"]);
            // The border colour decodes to ../../web, a path rather than a colour, and is expected
            // to get 302 like the bad colour.
            Assert.Equal(302, AspNetHost.Web.Get("dyimage.axd", "type=boxHeader&text=Hi&bordercolor=..%2F..%2Fweb").Status);
            // Don%27t decodes to Don't; a text name with an apostrophe is still expected to draw
            // with 200.
            Assert.Equal(200, AspNetHost.Web.Get("dyimage.axd", "type=button&textname=Don%27t").Status);
        }

        [Fact]
        public void StoredFileIsServedByNameAndAMissingOneGivesNothing()
        {
            AspNetHost.Response file = AspNetHost.Web.Get("dbfile.axd", "name=terms.txt");
            Assert.Equal(200, file.Status);
            Assert.Equal("text/plain", file.Headers["Content-Type"]);
            Assert.Equal("Goods can be returned within 30 days.", file.Text);
            // A missing name gives an empty body; its status is not checked.
            Assert.Empty(AspNetHost.Web.Get("dbfile.axd", "name=missing.txt").Body);
            AspNetHost.Web.Run(() => Assert.Equal("Goods can be returned within 30 days.", File.ReadAllText(new DbFile().GetFile(SiteNavigation.DefaultHost, "terms.txt"))));
        }

        [Fact]
        public void SiteMapListsCategoriesAndProductsUnderTheirCategory()
        {
            // RunInRequest sets HttpContext.Current to a GET of this path, so CurrentNode resolves
            // from it; the page=2 query leaves the node and its Url unchanged.
            AspNetHost.Web.RunInRequest("Store/Category/Apparel/Shirts.aspx", "page=2", () =>
            {
                SiteMapNode shirts = SiteMap.Provider.CurrentNode;
                Assert.Equal("Shirts", shirts.Title);
                Assert.Equal("Apparel", shirts.ParentNode.Title);
                Assert.Equal(new[] { "Apparel", "Books" }, SiteMap.Provider.RootNode.ChildNodes.Cast<SiteMapNode>().Select(n => n.Title).Take(2));
                Assert.Equal("/Store/Category/Apparel/Shirts.aspx", shirts.Url);
            });
            AspNetHost.Web.RunInRequest("Store/Product/SHIRT-001.aspx", "", () =>
            {
                SiteMapNode product = SiteMap.Provider.CurrentNode;
                Assert.Equal("Shirts", product.ParentNode.Title);
                // An unknown SKU is expected to have no node.
                Assert.Null(SiteMap.Provider.FindSiteMapNode("/Store/Product/NO-SUCH-SKU.aspx"));
            });
        }
    }
}
