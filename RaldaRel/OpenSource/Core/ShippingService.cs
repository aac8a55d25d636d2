/*
 * Two configuration sections built on ServiceConfigurationSection, one for shipping and one for
 * card payment services. Each adds only a SectionName constant holding its configuration element
 * name.
 */
using System.Configuration;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace RaldaRel.OpenSource.Core
{
    #region Service Configuration Section

    public class ShippingServiceConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "shippingServiceConfiguration";
    }

    #region PaymentServiceConfigurationSection

    public class CreditCardPaymentServiceConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "creditCardPaymentServiceConfiguration";
    }

    #endregion

    #endregion
}
