/*
 * Named configuration element that holds one required string attribute, value, alongside the name
 * supplied by NamedConfigurationElement.
 */
namespace RaldaRel.OpenSource.Core
{
    using System.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

    public class ColorConfigurationElement : NamedConfigurationElement
    {
        private const string valueProperty = "value";

        /// <summary>
        /// The configuration system needs this parameterless constructor to create elements while
        /// it reads a collection.
        /// </summary>
        public ColorConfigurationElement()
        {

        }

        public ColorConfigurationElement(string name, string value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Kept in the base element's property bag under the attribute name, so reads and writes go
        /// through the configuration system.
        /// </summary>
        [ConfigurationProperty(valueProperty, IsRequired = true)]
        public string Value
        {
            get
            {
                return (string)this[valueProperty];
            }
            set
            {
                this[valueProperty] = value;
            }
        }

    }
}
