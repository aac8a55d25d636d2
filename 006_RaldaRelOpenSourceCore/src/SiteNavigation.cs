namespace RaldaRel.OpenSource.Core
{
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
    }
}
