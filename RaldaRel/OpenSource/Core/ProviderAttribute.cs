/*
 * Holds one named configuration setting, with a display name, a value type, an optional control
 * type and a required flag. Only Value can change after construction, and the class is marked
 * serializable.
 */
using System;

namespace RaldaRel.OpenSource.Core
{
    [Serializable]
    public class ProviderAttribute
    {
        private string name;
        private string displayName;
        private ConfigurationValueType type;
        private string controlType;
        private string value;
        private bool isRequired = false;

        public string DisplayName { get { return this.displayName; } }
        public string Name { get { return this.name; } }
        public ConfigurationValueType Type { get { return this.type; } }
        public string ControlType { get { return this.controlType; } }
        public bool IsRequired { get { return this.isRequired; } }
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Passes isRequired as false to the four-argument constructor, so ControlType stays null.
        /// </summary>
        public ProviderAttribute(string name, string displayName, ConfigurationValueType type) :
            this(name, displayName, type, false) { }


        public ProviderAttribute(string name, string displayName, ConfigurationValueType type, bool isRequired)
        {
            this.name = name;
            this.displayName = displayName;
            this.type = type;
            this.isRequired = isRequired;
        }

        /// <summary>
        /// Sets a control type in place of a display name, so DisplayName stays null and IsRequired
        /// keeps its default of false.
        /// </summary>
        public ProviderAttribute( string name, ConfigurationValueType type, string controlType)
        {
            this.name = name;
            this.type = type;
            this.controlType = controlType;
        }
    }
}
