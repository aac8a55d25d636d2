namespace RaldaRel.OpenSource.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Helpers over the site's configuration.
    /// </summary>
    public static class CoreHelper
    {
        /// <summary>
        /// Gets the names of the order pipelines configured for the current site.
        /// </summary>
        public static IEnumerable<string> GetAllOrderPipelines()
        {
            List<string> names = new List<string>();
            OrderPipelineConfigurationSection section = (OrderPipelineConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(OrderPipelineConfigurationSection.SectionName);
            if (section != null)
                foreach (OrderPipelineConfigurationElement element in section.ProcessorConfigurations)
                    names.Add(element.Name);
            return names;
        }

        /// <summary>
        /// Gets the folder of the current site's generated images: the site's image folder (DbImage.GetImagePath).
        /// </summary>
        public static string GetImagePath()
        {
            return DbImage.GetImagePath();
        }
    }
}
