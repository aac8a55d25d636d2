namespace RaldaRel.OpenSource.Core
{
    using System.Data.Linq;

    public partial class RENBELIXDataContext
    {
        /// <summary>
        /// Creates a data context on the current site's database.
        /// </summary>
        public static RENBELIXDataContext GetDataContext()
        {
            return new RENBELIXDataContext(ConfigurationController.SiteConfigurationController.GetSiteConnectionString(SiteNavigation.GetHost()));
        }

        public Table<ShipEstimate> ShipEstimates
        {
            get { return this.GetTable<ShipEstimate>(); }
        }
    }
}
