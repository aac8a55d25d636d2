namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// This is the base class that associated User Controls must be inherited from. 
    /// </summary>
    public class CustomUserControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// This field should be saved withen the control to be retrived later with the NewConfiguredValue property.
        /// </summary>
        protected string configuredValue;

        /// <summary>
        /// Set this property to save the configuration to the control before saving it from the user to the ProviderAttributes.
        /// </summary>
        public string ConfiguredValue
        {
            // Reads through the overridable NewConfiguredValue, so a derived control can return
            // what the user entered instead of the value set here.
            get { return this.NewConfiguredValue; }
            set { this.configuredValue = value; }
        }
        /// <summary>
        /// This property will get the last saved value and will be used to save the value to the ProviderAttributes.
        /// </summary>
        public virtual string NewConfiguredValue { get { return this.configuredValue; } }       
    }
}
