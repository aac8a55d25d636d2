namespace GarneRel.RaldaRel.Common
{
    using System.Configuration.Provider;
    using System.Collections.Generic;
    using GarneRel.RaldaRel.Common.Configuration;

    /// <summary>
    /// Providers report their own settings as a list of ProviderAttribute.
    /// </summary>
    public abstract class RENBELIXProvider : ProviderBase
    {
        public abstract List<ProviderAttribute> GetConfigurationSettings();
    }
}
