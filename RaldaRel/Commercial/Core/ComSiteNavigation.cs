using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Addresses of the commercial store's pages and handlers.
    /// </summary>
    public static class ComSiteNavigation
    {
        /// <summary>
        /// The handler Google Checkout calls back to calculate shipping and tax, as an absolute secure URL.
        /// </summary>
        public static string GoogleCheckoutMerchantCalculationHandler
        {
            get { return SiteNavigation.ResolveAbsoluteUrl(true, "GoogleCheckoutMerchantCalculation.axd"); }
        }
    }
}
