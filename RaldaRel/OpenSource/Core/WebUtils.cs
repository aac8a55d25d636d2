namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Web;
    using System.Web.Caching;
    using System.Xml;

    /// <summary>
    /// Helpers of the web application.
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// Traces why a cache entry went away.
        /// </summary>
        public static void CacheItemRemovedCallback(string key, object value, CacheItemRemovedReason reason)
        {
            Trace.WriteLine(string.Format("Cache entry {0} removed: {1}", key, reason));
        }

        /// <summary>
        /// Whether the current user is in the store's wholesale role.
        /// </summary>
        public static bool IsDiscountGroup()
        {
            string role = WholesaleRoleName();
            HttpContext context = HttpContext.Current;
            return !string.IsNullOrEmpty(role) && context != null && context.User != null && context.User.IsInRole(role);
        }

        /// <summary>
        /// Gets a price less the wholesale role's discount rate.
        /// </summary>
        public static decimal GetDiscountPrice(decimal price)
        {
            RENBELIXRole role = RENBELIXRole.Get(WholesaleRoleName());
            return role == null ? price : Utils.Round(price * (1 - role.DiscountRate));
        }

        private static string WholesaleRoleName()
        {
            StoreConfigurationSection store = (StoreConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(StoreConfigurationSection.SectionName);
            return store == null ? null : store.WholesaleRoleName;
        }

        private static readonly Dictionary<string, string> knownMimes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" }, { ".png", "image/png" },
            { ".bmp", "image/bmp" }, { ".ico", "image/x-icon" }, { ".css", "text/css" }, { ".js", "application/x-javascript" },
            { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".xml", "text/xml" },
            { ".pdf", "application/pdf" }, { ".zip", "application/zip" }, { ".swf", "application/x-shockwave-flash" }
        };

        /// <summary>
        /// Downloads a web address; its content type comes back too. Null when the download fails.
        /// </summary>
        public static byte[] GetWebPageData(string url, ref string contentType)
        {
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    byte[] data = client.DownloadData(url);
                    contentType = client.ResponseHeaders[System.Net.HttpResponseHeader.ContentType];
                    return data;
                }
            }
            catch (System.Net.WebException ex)
            {
                Trace.TraceWarning("{0} could not be downloaded: {1}", url, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Whether a content type is one of the images the store keeps (JPEG, GIF, PNG).
        /// </summary>
        public static bool IsImageContentTypeAllowed(string contentType)
        {
            string mime = (contentType ?? string.Empty).Split(';')[0].Trim().ToLowerInvariant();
            return mime == "image/jpeg" || mime == "image/gif" || mime == "image/png";
        }

        /// <summary>
        /// Gets the content type of a file by its extension; null for an unknown one.
        /// </summary>
        public static string GetKnownMime(string path)
        {
            string mime;
            return knownMimes.TryGetValue(Path.GetExtension(path) ?? string.Empty, out mime) ? mime : null;
        }

        /// <summary>
        /// Lets browsers and proxies keep a response for a day.
        /// </summary>
        public static void SetCacheable(HttpCachePolicy cache)
        {
            cache.SetCacheability(HttpCacheability.Public);
            cache.SetExpires(DateTime.Now.AddDays(1));
            cache.SetMaxAge(TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Loads a theme's configuration, App_Themes\&lt;theme&gt;\Theme.xml of the web application.
        /// </summary>
        public static XmlDocument LoadThemeConfigXml(string theme)
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(Path.Combine(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Themes"), theme), "Theme.xml"));
            return document;
        }
    }
}
