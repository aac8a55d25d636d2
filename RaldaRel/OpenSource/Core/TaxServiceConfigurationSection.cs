/*
 * Declares the configuration section name for the tax service, reusing
 * ServiceConfigurationSection's behaviour unchanged.
 */
using System.ServiceModel;
using System.ServiceModel.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Core
{
    public class TaxServiceConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "taxServiceConfiguration";
    }
}
