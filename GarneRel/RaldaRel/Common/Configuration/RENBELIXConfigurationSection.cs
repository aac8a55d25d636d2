using System.Collections.Generic;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace GarneRel.RaldaRel.Common.Configuration
{
    /// <summary>
    /// Represents the RENBELIX configuration section within a configuration file.
    /// </summary>
    public class RENBELIXConfigurationSection : SerializableConfigurationSection
	{
		/// <summary>
		/// Name of the RENBELIX configuration section.
		/// </summary>
        public const string SectionName = "renbelixConfiguration";

		/// <summary>
		/// Must match the element name used in the config file and the key read in the getter.
		/// Because IsRequired is true, a section without this element fails to load.
		/// </summary>
		private const string renbelixProperty = "RENBELIX";
		/// <summary>
		/// Get the Web Key's Dictionary.
		/// </summary>
		[ConfigurationProperty(renbelixProperty, IsRequired = true)]
		public NamedElementCollection<NameValueConfigurationElement> RENBELIX//RENBELIX stores Web.Config's Special Keys and Values.
		{
			get
			{
				// The base indexer is keyed by the same constant, so renaming it changes the
				// element name in the config file too.
				return (NamedElementCollection<NameValueConfigurationElement>)base[renbelixProperty];
			}
		}

        /// <summary>
        /// Gets the <see cref="RENBELIXConfigurationSection"/> section from the configuration.
        /// </summary>
        /// <value>
        /// The <see cref="RENBELIXConfigurationSection"/> object, or <see langword="null"></see> if one doesn't exist.
        /// </value>
		public static RENBELIXConfigurationSection GetSection()
		{
			// The cast assumes the section registered under SectionName is of this type.
			return (RENBELIXConfigurationSection)ConfigurationController.GetSection(RENBELIXConfigurationSection.SectionName);
		}

    }
}
