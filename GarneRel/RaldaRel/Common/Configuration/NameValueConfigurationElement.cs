/*
 * A named configuration element that holds a single required string under the "value" attribute,
 * so a configuration collection can carry name/value pairs looked up by name.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.ComponentModel.Design;
using System.Configuration;
namespace GarneRel.RaldaRel.Common.Configuration {
    public class NameValueConfigurationElement : NamedConfigurationElement {
        private const string valueProperty = "value";
        public NameValueConfigurationElement() {
        }
        public NameValueConfigurationElement(string name, string value) : base(name) {
            this.Value = value;
        }
        /// <summary>
        /// Because IsRequired is true, loading configuration fails when an element has no "value"
        /// attribute.
        /// </summary>
        [ConfigurationProperty(valueProperty, IsRequired = true)]
        public string Value {
            get {
                // The getter and setter both use the element's property bag under the same key, so
                // the constant and the attribute name must stay identical.
                return (string)this[valueProperty];
            }
            set {
                this[valueProperty] = value;
            }
        }
    }
}
