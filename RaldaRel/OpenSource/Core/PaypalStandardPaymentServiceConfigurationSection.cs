/*
 * Declares the configuration section name for the PayPal standard payment service, on top of
 * ServiceConfigurationSection.
 */
using System.ServiceModel;
using System.ServiceModel.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Core
{
    public class PaypalStandardPaymentServiceConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "paypalStandardPaymentServiceConfiguration";
    }
}
