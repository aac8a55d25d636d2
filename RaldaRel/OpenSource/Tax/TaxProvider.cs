using System.Configuration.Provider;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Tax
{
    /// <summary>
    /// Base for tax plug-ins; the site's tax service section names the one in use.
    /// </summary>
    public abstract class TaxProvider : ProviderBase
    {
        /// <summary>
        /// Gets the tax rate of a location, as a fraction (0.0625 for 6.25%).
        /// </summary>
        public abstract decimal GetTaxRate(TaxLocation taxLocation);
    }
}
