using System.Web.Configuration;
using System.Security.Cryptography;

namespace RaldaRel.OpenSource.Core
{
    #region "OrderTotalServiceConfigurationSection"
    /// <summary>
    /// Section that carries the order-total service settings; it adds nothing beyond the base
    /// ServiceConfigurationSection, so every setting it accepts comes from that base class.
    /// </summary>
    public class OrderTotalServiceConfigurationSection:ServiceConfigurationSection
    {
        /// <summary>
        /// The name of the section in the configuration file.
        /// </summary>
        public const string SectionName = "orderTotalServiceConfiguration";
        #region "Construtor"

        /// <summary>
        /// Default Constructor
        /// </summary>
        public OrderTotalServiceConfigurationSection()
        {
        }
        #endregion
    }
    #endregion
}
