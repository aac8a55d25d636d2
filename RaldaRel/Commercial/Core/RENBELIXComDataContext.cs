using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// LINQ to SQL access to the commercial store's tables of a site.
    /// </summary>
    public class RENBELIXComDataContext : DataContext
    {
        private static MappingSource mappingSource = new AttributeMappingSource();

        public RENBELIXComDataContext(string connection) : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Creates a data context on a site's database.
        /// </summary>
        public static RENBELIXComDataContext GetDataContext(string host)
        {
            return new RENBELIXComDataContext(ConfigurationController.SiteConfigurationController.GetSiteConnectionString(host));
        }

        public Table<DbHtml> DbHtmls
        {
            get { return this.GetTable<DbHtml>(); }
        }
    }

    /// <summary>
    /// A post stored as HTML, such as a newsletter article; "~" in its data and address stands for the site's address.
    /// </summary>
    [Table(Name = "dbo.RENBELIX_Html")]
    public class DbHtml
    {
        [Column(Name = "htmlId", IsPrimaryKey = true)]
        public int HtmlId { get; set; }

        [Column(Name = "timeCreated")]
        public DateTime TimeCreated { get; set; }

        [Column(Name = "createdByUserId")]
        public int CreatedByUserId { get; set; }

        [Column(Name = "title")]
        public string Title { get; set; }

        [Column(Name = "data")]
        public string Data { get; set; }

        [Column(Name = "url")]
        public string Url { get; set; }
    }
}
