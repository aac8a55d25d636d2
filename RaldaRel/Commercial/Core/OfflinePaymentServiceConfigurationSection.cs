using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Configuration of the offline payment option.
    /// </summary>
    public class OfflinePaymentServiceConfigurationSection : ServiceConfigurationSection
    {
        /// <summary>
        /// The configuration section name.
        /// </summary>
        public const string SectionName = "offlinePaymentServiceConfiguration";
    }
}
