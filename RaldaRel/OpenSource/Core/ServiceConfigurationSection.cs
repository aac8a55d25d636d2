/*
 * Abstract base for a configuration section with a required providers collection and a required
 * defaultProvider name. Both are read through the section's property indexer under the names held
 * in the two constants.
 */
using System.Configuration;

namespace RaldaRel.OpenSource.Core
{
    public abstract class ServiceConfigurationSection : Microsoft.Practices.EnterpriseLibrary.Common.Configuration.SerializableConfigurationSection
    {
        private const string providersProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        [ConfigurationProperty(providersProperty, IsRequired = true)]
		public System.Configuration.ProviderSettingsCollection Providers
		{
			get
			{
                return (System.Configuration.ProviderSettingsCollection)this[providersProperty];
			}
		}

        [ConfigurationProperty(defaultProviderProperty, IsRequired = true)]
        public string DefaultProvider
        {
            get
            {
                // Nothing here checks that this name matches an entry in Providers.
                return (string)this[defaultProviderProperty];
            }
            set
            {
                this[defaultProviderProperty] = value;
            }
        }
    }
}
