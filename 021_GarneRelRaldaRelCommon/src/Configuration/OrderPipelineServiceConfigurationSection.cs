using System.Configuration;

namespace GarneRel.RaldaRel.Common.Configuration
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
