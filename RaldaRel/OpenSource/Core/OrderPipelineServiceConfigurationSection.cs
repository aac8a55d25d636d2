/*
 * Names the configuration section for order pipeline services and takes all its settings from the
 * ServiceConfigurationSection base class.
 */
using System.Configuration;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Represent the orderPipelineServiceConfiguration section
    /// </summary>
    public class OrderPipelineServiceConfigurationSection : ServiceConfigurationSection
    {

        #region Section name
        public const string SectionName = "orderPipelineServiceConfiguration";
        #endregion
    }
}
