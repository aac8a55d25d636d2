/*
 * Declares a configuration section type based on ServiceConfigurationSection, found in config
 * files under the SectionName constant.
 */
namespace GarneRel.RaldaRel.Common.Configuration
{
    using System.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

    public class OrderTotalServiceConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "orderTotalServiceConfiguration";
    }
}
