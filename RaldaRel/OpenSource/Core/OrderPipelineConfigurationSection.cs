using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// The order pipelines of a site ("orderPipelineConfiguration"): each names its processors in order.
    /// </summary>
    public class OrderPipelineConfigurationSection : SerializableConfigurationSection
    {
        public const string SectionName = "orderPipelineConfiguration";

        [ConfigurationProperty("pipelines")]
        public NamedElementCollection<OrderPipelineConfigurationElement> ProcessorConfigurations
        {
            get { return (NamedElementCollection<OrderPipelineConfigurationElement>)this["pipelines"]; }
        }
    }

    /// <summary>
    /// One pipeline: its name and the names of its processors.
    /// </summary>
    public class OrderPipelineConfigurationElement : NamedConfigurationElement
    {
        [ConfigurationProperty("processors")]
        public NamedElementCollection<NamedConfigurationElement> Processors
        {
            get { return (NamedElementCollection<NamedConfigurationElement>)this["processors"]; }
        }
    }
}
