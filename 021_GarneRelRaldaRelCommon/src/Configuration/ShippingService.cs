using System.Configuration;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace GarneRel.RaldaRel.Common.Configuration
{
    #region Service Configuration Section

    public abstract class ServiceConfigurationSection : SerializableConfigurationSection
    {
        private const string providersProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        [ConfigurationProperty(providersProperty, IsRequired = true)]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)base[providersProperty]; }
        }

        [ConfigurationProperty(defaultProviderProperty, IsRequired = true)]
        public string DefaultProvider
        {
            get { return (string)base[defaultProviderProperty]; }
            set { base[defaultProviderProperty] = value; }
        }
    }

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
