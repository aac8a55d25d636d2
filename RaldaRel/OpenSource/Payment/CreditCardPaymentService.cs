/*
 * Finds the credit card payment provider for a site host. It reads that host's payment
 * configuration section, picks the entry named as the default provider, and instantiates it. If
 * the host has no such section, it falls back to the null provider.
 */
using System.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Payment
{
    public class CreditCardPaymentService
    {
        public static CreditCardPaymentProvider GetProvider()
        {
            // Delegates using the host returned by SiteNavigation.GetHost.
            return GetProvider(SiteNavigation.GetHost());
        }

        public static CreditCardPaymentProvider GetProvider(string host)
        {
            CreditCardPaymentServiceConfigurationSection cfg = (CreditCardPaymentServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, CreditCardPaymentServiceConfigurationSection.SectionName);

            // Without a section, the site gets a provider whose payment operations throw.
            if (null == cfg)
                return NullCreditCardPaymentProvider.CreateInstance();

            ProviderSettings settings = cfg.Providers[cfg.DefaultProvider];
            // Puts the host into the provider's initialization parameters, so the new instance
            // knows which site it serves.
            settings.Parameters["host"] = host;
            CreditCardPaymentProvider provider = (CreditCardPaymentProvider)System.Web.Configuration.ProvidersHelper.InstantiateProvider(settings, typeof(CreditCardPaymentProvider));

            return provider;
        }

    }
}
