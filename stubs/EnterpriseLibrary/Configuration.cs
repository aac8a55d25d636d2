// Stand-in for Enterprise Library's Common.Configuration: the configuration base classes the program derives from.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>A configuration section; the program's sections derive from it.</summary>
    public abstract class SerializableConfigurationSection : ConfigurationSection
    {
    }
}
