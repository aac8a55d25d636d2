/*
 * Each test builds a throwaway site with AspNetHost from a web.config that maps the rr tag prefix
 * to a control namespace. It requests one page and checks the rendered HTML with string and regex
 * assertions. The tests cover a tab strip in its two content modes, a paged grid, and ListView
 * pagers reached through a rewritten path.
 */
using GarneRel.RaldaRel.WebControls;
using Xunit;

namespace RaldaRel.Tests
{
    public class WebControlsTests
    {
        /// <summary>
        /// Registers the rr prefix for one namespace; the last test swaps only the namespace
        /// attribute.
        /// </summary>
        const string WebConfig = "<configuration><system.web><compilation debug=\"true\"/><pages>" +
            "<controls><add tagPrefix=\"rr\" namespace=\"GarneRel.RaldaRel.WebControls\" assembly=\"RaldaRel\"/></controls>" +
            "</pages></system.web></configuration>";

        [Fact]
        public void TabStripRendersTabsAndShowsOnlyTheActiveOne()
        {
            // The first strip marks its second tab Active. The second strip uses MultiView mode
            // and marks no tab active.
            var host = AspNetHost.Create(WebConfig, "tabs.aspx",
                "<%@ Page Language=\"C#\" %><html><head runat=\"server\"><title>t</title></head><body><form runat=\"server\">" +
                "<rr:TabStrip ID=\"ts\" runat=\"server\"><rr:Tab runat=\"server\" TabTitle=\"First\">one</rr:Tab>" +
                "<rr:Tab runat=\"server\" TabTitle=\"Second\" Active=\"true\">two</rr:Tab></rr:TabStrip>" +
                "<rr:TabStrip ID=\"mv\" runat=\"server\" ContentMode=\"MultiView\"><rr:Tab runat=\"server\" TabTitle=\"A\">alpha</rr:Tab>" +
                "<rr:Tab runat=\"server\" TabTitle=\"B\">beta</rr:Tab></rr:TabStrip></form></body></html>");
            int status;
            string html = host.Get("tabs.aspx", "", out status);
            // Passing the HTML as the message shows the page's error text if the status is not
            // 200.
            Assert.True(200 == status, html);
            // The active tab is the second one, so its click handler carries index 1.
            Assert.Matches("class=\"TabActive\"[^>]*onTabClick\\(this,1\\)", html);
            // In the default mode, inactive tab content is still rendered but hidden with
            // display:none. In MultiView mode only the shown view, alpha, reaches the page.
            Assert.Matches("display:none;\"><div>\\s*one", html);
            Assert.Contains("alpha", html);
            Assert.DoesNotContain("beta", html);
        }
    
        [Fact]
        public void OlderGridPagesWithRowNumbersAndItsPagerTemplate()
        {
            // Five items at two per page with PageIndex 1 show the second page, rows 3 and 4. The
            // total is ceiling(5/2) = 3 pages, so row 5 is absent.
            var host = AspNetHost.Create(WebConfig, "grid.aspx",
                "<%@ Page Language=\"C#\" %><script runat=\"server\">void Page_Load(object s, EventArgs e) {" +
                " g.DataSource = new[] { \"a\", \"b\", \"c\", \"d\", \"e\" }; g.PageIndex = 1; g.DataBind(); }</script>" +
                "<html><body><form runat=\"server\"><rr:RENBELIXGridView ID=\"g\" runat=\"server\" AllowPaging=\"true\"" +
                " PageSize=\"2\" PageSizeList=\"2,4\" ShowRowNumber=\"true\"/></form></body></html>");
            int status;
            string html = host.Get("grid.aspx", "", out status);
            Assert.True(200 == status, html);
            Assert.Contains("Show rows:", html);
            Assert.Contains(">3.<", html);
            Assert.DoesNotContain(">5.<", html);
            Assert.Matches("lblTotalNumberOfPages[^>]*>3<", html);
        }
    
        [Fact]
        public void PagedGridShowsItsPagerTextsAndPagerFieldsKeepTheRequestedAddress()
        {
            // The same tag names are resolved from another namespace, whose grid renders "Show
            // rows :" instead of "Show rows:". Global.asax rewrites /Shirts.aspx to list.aspx, so
            // the pager links must keep the address the browser requested.
            var host = AspNetHost.Create(WebConfig.Replace("namespace=\"GarneRel.RaldaRel.WebControls\"", "namespace=\"RaldaRel.OpenSource.WebControls\""), "list.aspx",
                "<%@ Page Language=\"C#\" %><script runat=\"server\">void Page_Load(object s, EventArgs e) {" +
                " var data = new[] { \"a\", \"b\", \"c\", \"d\", \"e\" }; g.DataSource = data; g.PageIndex = 1; g.DataBind(); lv.DataSource = data; lv.DataBind(); }</script>" +
                "<html><body><form runat=\"server\"><rr:RENBELIXGridView ID=\"g\" runat=\"server\" AllowPaging=\"true\" PageSize=\"2\" PageSizeList=\"2,4\" ShowRowNumber=\"true\"/>" +
                "<asp:ListView ID=\"lv\" runat=\"server\"><LayoutTemplate><asp:PlaceHolder ID=\"itemPlaceholder\" runat=\"server\"/></LayoutTemplate>" +
                "<ItemTemplate>[<%# Container.DataItem %>]</ItemTemplate></asp:ListView>" +
                "<asp:DataPager ID=\"dp\" runat=\"server\" PagedControlID=\"lv\" PageSize=\"2\" QueryStringField=\"page\"><Fields>" +
                "<rr:RENBELIXNextPreviousPagerField QueryStringField=\"page\" ShowFirstPageButton=\"true\"/><rr:RENBELIXNumericPagerField QueryStringField=\"page\"/>" +
                "</Fields></asp:DataPager><asp:DataPager ID=\"dp2\" runat=\"server\" PagedControlID=\"lv\" PageSize=\"2\" QueryStringField=\"pageno\">" +
                "<Fields><rr:RENBELIXNumericPagerField/></Fields></asp:DataPager></form></body></html>",
                "Global.asax", "<%@ Application Language=\"C#\" %><script runat=\"server\">void Application_BeginRequest(object s, EventArgs e) {" +
                " if (Request.Path.EndsWith(\"/Shirts.aspx\")) Context.RewritePath(\"~/list.aspx\"); }</script>");
            int status;
            // With page=2, the next link points to page 3 and the first-page link points to page
            // 1, and both keep cat=3.
            string html = host.Get("Shirts.aspx", "cat=3&page=2", out status);
            Assert.True(200 == status, html);
            Assert.Contains("Show rows :&nbsp;", html);
            Assert.Contains("title=\"Next Page\"", html);
            Assert.Contains("href=\"/Shirts.aspx?cat=3&amp;page=3\"", html);
            Assert.Contains("href=\"/Shirts.aspx?cat=3&amp;page=1\"", html);
            Assert.Contains(">3.<", html);
            // The second pager reads pageno, so its links keep the existing page=2 and append
            // their own field.
            Assert.Contains("href=\"/Shirts.aspx?cat=3&amp;page=2&amp;pageno=3\"", html);
        }
    }
}
