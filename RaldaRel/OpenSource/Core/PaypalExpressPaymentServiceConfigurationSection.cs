using System.Configuration;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Configuration for ppe
    /// </summary>
    public class PaypalExpressPaymentServiceConfigurationSection : ServiceConfigurationSection
    {
        /// <summary>
        /// the configuration section name
        /// </summary>
        public const string SectionName = "paypalExpressPaymentServiceConfiguration";
    }
}
