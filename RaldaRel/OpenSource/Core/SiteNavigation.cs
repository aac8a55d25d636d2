namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Configuration;
    using System.Web;

    /// <summary>
    /// Names the current site and builds the site's URLs.
    /// </summary>
    public static class SiteNavigation
    {
        /// <summary>
        /// The site served when a request's host names no site of its own, and outside a request.
        /// </summary>
        public const string DefaultHost = "raldarel";

        /// <summary>
        /// The page a request with bad parameters is sent to.
        /// </summary>
        public static string BadRequestPage
        {
            get { return ResolveUrl("BadRequest.aspx"); }
        }

        /// <summary>
        /// The store's home page, as an absolute URL for outside services.
        /// </summary>
        public static string HomePage
        {
            get { return ResolveAbsoluteUrl(false, "Default.aspx"); }
        }

        /// <summary>
        /// The shopper's cart page, as an absolute URL for outside services.
        /// </summary>
        public static string CartPage
        {
            get { return ResolveAbsoluteUrl(false, "Cart.aspx"); }
        }

        /// <summary>
        /// The checkout page, as an absolute URL for outside services.
        /// </summary>
        public static string CheckoutPage
        {
            get { return ResolveAbsoluteUrl(false, "Checkout.aspx"); }
        }

        /// <summary>
        /// The page PayPal returns the buyer to with the payment data transfer token, as an absolute URL.
        /// </summary>
        public static string PaypalPDTHandlerPage
        {
            get { return ResolveAbsoluteUrl(false, "PaypalPDTHandler.aspx"); }
        }

        /// <summary>
        /// Gets the name of the current site: the request's host when a connection string of that name exists.
        /// </summary>
        public static string GetHost()
        {
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                string host = context.Request.Url.Host.ToLowerInvariant();
                if (ConfigurationManager.ConnectionStrings[host] != null)
                    return host;
            }
            return DefaultHost;
        }

        /// <summary>
        /// Gets the URL of an application-relative path ("Images/a.gif") on this site.
        /// </summary>
        public static string ResolveUrl(string url)
        {
            string root = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.TrimEnd('/') + "/" + url.TrimStart('~', '/');
        }

        /// <summary>
        /// Gets the absolute URL of an application-relative path on the current request's site.
        /// </summary>
        public static string ResolveAbsoluteUrl(bool secure, string url)
        {
            Uri request = HttpContext.Current.Request.Url;
            return (secure ? "https" : "http") + "://" + request.Authority + (url.StartsWith("/") ? url : ResolveUrl(url));
        }

        /// <summary>
        /// Gets the absolute URL of a path on a site, from the site's store URL.
        /// </summary>
        public static string ResolveAbsoluteUrl(string host, params string[] parts)
        {
            StoreConfigurationSection store = (StoreConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, StoreConfigurationSection.SectionName);
            return store.URL.TrimEnd('/') + "/" + ConcatenatePartsToUrl(parts);
        }

        /// <summary>
        /// Gets the URL of a file of the web application from its physical path.
        /// </summary>
        public static string UnMapPath(string physicalPath)
        {
            string root = HttpRuntime.AppDomainAppPath ?? string.Empty;
            string relative = physicalPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? physicalPath.Substring(root.Length) : physicalPath;
            return ResolveUrl(relative.Replace('\\', '/'));
        }

        /// <summary>
        /// Gets the rewritten URL of a store page, such as Store/Product/&lt;sku&gt;.aspx.
        /// </summary>
        public static string GetRewriterUrl(string type, string name)
        {
            return ResolveUrl(ConcatenatePartsToUrl("Store", type, name) + ".aspx");
        }

        /// <summary>
        /// Gets the absolute rewritten URL of a store page on a site.
        /// </summary>
        public static string GetHostRewriterUrl(string host, string type, string name)
        {
            return ResolveAbsoluteUrl(host, ConcatenatePartsToUrl("Store", type, name) + ".aspx");
        }

        /// <summary>
        /// Joins the non-empty parts with "/".
        /// </summary>
        public static string ConcatenatePartsToUrl(params string[] names)
        {
            return string.Join("/", Array.FindAll(names, n => !string.IsNullOrEmpty(n)));
        }

        /// <summary>
        /// Gets a URL of this application relative to its root ("/shop/Store/a.aspx?x=1" gives "Store/a.aspx?x=1").
        /// </summary>
        public static string GetRelativePathToApplicatonRoot(string url)
        {
            string root = (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/') + "/";
            return url.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? url.Substring(root.Length) : url.TrimStart('/');
        }
    }
}
