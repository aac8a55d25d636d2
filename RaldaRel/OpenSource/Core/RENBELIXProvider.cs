/*
 * Abstract provider base; subclasses must list their configuration settings as ProviderAttribute
 * entries.
 */
namespace RaldaRel.OpenSource.Core
{
    using System.Configuration.Provider;
    using System.Collections.Generic;

    public abstract class RENBELIXProvider : ProviderBase
    {
        public abstract List<ProviderAttribute> GetConfigurationSettings();
    }
}
