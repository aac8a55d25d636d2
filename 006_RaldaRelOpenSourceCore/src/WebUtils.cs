namespace RaldaRel.OpenSource.Core
{
    using System.Diagnostics;
    using System.Web;
    using System.Web.Caching;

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
    }
}
