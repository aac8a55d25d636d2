using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Configuration;

using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Core;

namespace RaldaRel.Commercial.Payment
{
    /// <summary>
    /// Payment option with no online gateway, configured per host through a "Provider settings"
    /// section; it keeps only an on/off flag and a label for display.
    /// </summary>
    public class OfflinePaymentProvider : RENBELIXProvider
    {
        #region Members and Properties

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
        }

        #endregion

        #region Static Methods

        public static OfflinePaymentProvider GetProvider()
        {
            // Resolves the provider for whichever host the current request belongs to.
            return GetProvider(SiteNavigation.GetHost());
        }

        public static OfflinePaymentProvider GetProvider(string host)
        {
            OfflinePaymentServiceConfigurationSection config = (OfflinePaymentServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, OfflinePaymentServiceConfigurationSection.SectionName);
            // A host without this configuration section gets null rather than an exception, so
            // callers must check the result.
            if (config == null) return null;

            // The section's DefaultProvider value is a key into its Providers list; only that one
            // entry is built.
            System.Configuration.ProviderSettings defaultProvider = config.Providers[config.DefaultProvider];
            // InstantiateProvider creates the configured type and calls Initialize with the
            // entry's name and parameters; the cast fails if that type is not an
            // OfflinePaymentProvider.
            return (OfflinePaymentProvider)ProvidersHelper.InstantiateProvider(defaultProvider, typeof(OfflinePaymentProvider));
        }

        #endregion

        #region Methods

        public override void Initialize(string name, NameValueCollection config)
        {
            // This ensures base initialization always receives a non-empty name.
            if (string.IsNullOrEmpty(name))
                name = "OfflinePaymentProvider";

            base.Initialize(name, config);

            // A missing or unparsable "enabled" value leaves the provider disabled, because
            // TryParse sets false on failure.
            bool.TryParse(config["enabled"], out enabled);
            displayName = config["displayName"];

            if (string.IsNullOrEmpty(displayName))
                displayName = Name;
            
        }


        #endregion

        #region Configuration Methods

        public override string Name
        {
            get { return "Offline Payment"; }
        }

        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            // These keys must match the ones Initialize reads: "enabled" and "displayName".
            List<ProviderAttribute> ro = new List<ProviderAttribute>();

            ro.Add(new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean));
            ro.Add(new ProviderAttribute("displayName", "Display Name", ConfigurationValueType.String));

            return ro;
        }

        #endregion
    }
}
