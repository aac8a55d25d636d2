/*
 * Declares the store-wide configuration section, read under the name storeConfiguration through
 * ConfigurationController.SiteConfigurationController in GetSection. Each property maps to an XML
 * attribute named by a private constant, and each read goes through the base class indexer with a
 * cast to the declared type. Required attributes must appear in the section, while optional ones
 * fall back to their DefaultValue. Order confirmation addresses form a nested collection of named
 * elements rather than a single attribute.
 */
namespace RaldaRel.OpenSource.Core
{
    using System.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

    public class StoreConfigurationSection : SerializableConfigurationSection
    {
        public const string SectionName = "storeConfiguration";

        /// <summary>
        /// These constants are the attribute names as written in the XML and differ from the C#
        /// property names; for example config files use ownSSL for OwnSSL and
        /// storeLocationTelephone for Phone.
        /// </summary>
        private const string storeNameProperty = "storeName";
        private const string storeURLProperty = "storeURL";
        private const string storeOwnSSLProperty = "ownSSL";
        private const string enableRichHtmlEditorProperty = "enableRichHtmlEditor";

        private const string storeLocationAddressProperty = "storeLocationAddresss";
        private const string storeLocationCityProperty = "storeLocationCity";
        private const string storeLocationCountryProperty = "storeLocationCountry";
        private const string storeLocationStateProperty = "storeLocationState";
        private const string storeLocationZipcodeProperty = "storeLocationZipcode";
        private const string storeLocationPhoneProperty = "storeLocationTelephone";
        private const string storeLocationPhoneExtProperty = "storeLocationPhoneExt";
        private const string storeLocationFaxProperty = "storeLocationFax";
        private const string storeLocationFaxExtProperty = "storeLocationFaxExt";

        /// <summary>
        /// A plain string attribute, unlike the confirmation addresses, which come from child
        /// elements.
        /// </summary>
        private const string saleEmailAddressesProperty = "saleEmailAddress";
        private const string orderConfirmationEmailAddressesProperty = "orderConfirmationEmailAddresses";

        private const string homepageTitleProperty = "homepageTitle";
        private const string metaTagDescriptionProperty = "metaTagDescription";
        private const string metaTagKeywordsProperty = "metaTagKeywords";

        private const string productWeightUnitProperty = "productWeightUnit";


        private const string migrationProperty = "migration";

        private const string showStockProperty = "showStock";

        private const string wholesaleRoleNameProperty = "wholesaleRoleName";

        /// <summary>
        /// Read as an int, and 30 when the attribute is absent.
        /// </summary>
        private const string creditCardCleanupDaysProperty = "creditCardCleanupDays";

        /// <summary>
        /// Required, with no default, so the section fails to load without it.
        /// </summary>
        [ConfigurationProperty(storeNameProperty, IsRequired = true)]
        public string Name
        {
            get { return (string)this[storeNameProperty]; }
            set { this[storeNameProperty] = value; }
        }

        [ConfigurationProperty(storeURLProperty, IsRequired = true)]
        public string URL
        {
            get { return (string)this[storeURLProperty]; }
            set { this[storeURLProperty] = value; }
        }

        /// <summary>
        /// An optional flag that reads false when the attribute is absent.
        /// </summary>
        [ConfigurationProperty(storeOwnSSLProperty, IsRequired = false, DefaultValue=false)]
        public bool OwnSSL
        {
            get { return (bool)this[storeOwnSSLProperty]; }
            set { this[storeOwnSSLProperty] = value; }
        }

        /// <summary>
        /// The only optional flag here whose default is true.
        /// </summary>
        [ConfigurationProperty(enableRichHtmlEditorProperty, IsRequired = false, DefaultValue = true)]
        public bool EnableRichHtmlEditor
        {
            get { return (bool)this[enableRichHtmlEditorProperty]; }
            set { this[enableRichHtmlEditorProperty] = value; }
        }

        /// <summary>
        /// The address, city, country, state and zipcode attributes are all required and have no
        /// default.
        /// </summary>
        [ConfigurationProperty(storeLocationAddressProperty, IsRequired = true)]
        public string LocationAddress
        {
            get { return (string)this[storeLocationAddressProperty]; }
            set { this[storeLocationAddressProperty] = value; }
        }

        [ConfigurationProperty(storeLocationCityProperty, IsRequired = true)]
        public string LocationCity
        {
            get { return (string)this[storeLocationCityProperty]; }
            set { this[storeLocationCityProperty] = value; }
        }

        [ConfigurationProperty(storeLocationCountryProperty, IsRequired = true)]
        public string LocationCountry
        {
            get { return (string)this[storeLocationCountryProperty]; }
            set { this[storeLocationCountryProperty] = value; }
        }

        [ConfigurationProperty(storeLocationStateProperty, IsRequired = true)]
        public string LocationState
        {
            get { return (string)this[storeLocationStateProperty]; }
            set { this[storeLocationStateProperty] = value; }
        }

        [ConfigurationProperty(storeLocationZipcodeProperty, IsRequired = true)]
        public string LocationZipcode
        {
            get { return (string)this[storeLocationZipcodeProperty]; }
            set { this[storeLocationZipcodeProperty] = value; }
        }

        /// <summary>
        /// The empty default does not lift the requirement: the attribute must still appear in the
        /// section.
        /// </summary>
        [ConfigurationProperty(storeLocationPhoneProperty, IsRequired = true, DefaultValue="")]
        public string Phone
        {
            get { return (string)this[storeLocationPhoneProperty]; }
            set { this[storeLocationPhoneProperty] = value; }
        }

        /// <summary>
        /// The extension and fax fields are optional and read as empty strings when absent, not
        /// null.
        /// </summary>
        [ConfigurationProperty(storeLocationPhoneExtProperty, IsRequired = false, DefaultValue="")]
        public string PhoneExt
        {
            get { return (string)this[storeLocationPhoneExtProperty]; }
            set { this[storeLocationPhoneExtProperty] = value; }
        }

        [ConfigurationProperty(storeLocationFaxProperty, IsRequired = false, DefaultValue = "")]
        public string Fax
        {
            get { return (string)this[storeLocationFaxProperty]; }
            set { this[storeLocationFaxProperty] = value; }
        }

        [ConfigurationProperty(storeLocationFaxExtProperty, IsRequired = false, DefaultValue = "")]
        public string FaxExt
        {
            get { return (string)this[storeLocationFaxExtProperty]; }
            set { this[storeLocationFaxExtProperty] = value; }
        }

        [ConfigurationProperty(saleEmailAddressesProperty, IsRequired = true)]
        public string SaleEmailAddress
        {
            get { return (string)this[saleEmailAddressesProperty]; }
            set { this[saleEmailAddressesProperty] = value; }
        }

        /// <summary>
        /// Has no setter; the configuration system creates the collection from child elements, each
        /// of which needs a name, so callers add to it rather than replace it.
        /// </summary>
        [ConfigurationProperty(orderConfirmationEmailAddressesProperty, IsRequired = true)]
        public NamedElementCollection<NamedConfigurationElement> OrderConfirmationEmailAddresses
        {
            get { return (NamedElementCollection<NamedConfigurationElement>)this[orderConfirmationEmailAddressesProperty]; }

        }

        /// <summary>
        /// An empty string when absent.
        /// </summary>
        [ConfigurationProperty(homepageTitleProperty, IsRequired = false, DefaultValue="")]
        public string HomepageTitle
        {
            get { return (string)this[homepageTitleProperty]; }
            set { this[homepageTitleProperty] = value; }
        }

        /// <summary>
        /// The meta description and keywords are both required, with no default.
        /// </summary>
        [ConfigurationProperty(metaTagDescriptionProperty, IsRequired = true)]
        public string MetaTagDescription
        {
            get { return (string)this[metaTagDescriptionProperty]; }
            set { this[metaTagDescriptionProperty] = value; }
        }

        [ConfigurationProperty(metaTagKeywordsProperty, IsRequired = true)]
        public string MetaTagKeywords
        {
            get { return (string)this[metaTagKeywordsProperty]; }
            set { this[metaTagKeywordsProperty] = value; }
        }

        /// <summary>
        /// Defaults to lb; the text passes through as written, with no check against a set of
        /// units.
        /// </summary>
        [ConfigurationProperty(productWeightUnitProperty, IsRequired=false, DefaultValue="lb")]
        public string ProductWeightUnit
        {
            get { return (string)this[productWeightUnitProperty]; }
            set { this[productWeightUnitProperty] = value; }
        }


        /// <summary>
        /// A required boolean with no default, so the section does not load without it, and its
        /// text must parse as a bool.
        /// </summary>
        [ConfigurationProperty(migrationProperty, IsRequired = true)]
        public bool Migration
        {
            get { return (bool)this[migrationProperty]; }
            set { this[migrationProperty] = value; }
        }

        /// <summary>
        /// Reads false when absent.
        /// </summary>
        [ConfigurationProperty(showStockProperty, IsRequired = false, DefaultValue = false)]
        public bool ShowStock
        {
            get { return (bool)this[showStockProperty]; }
            set { this[showStockProperty] = value; }
        }

        /// <summary>
        /// Reads as an empty string, not null, when absent.
        /// </summary>
        [ConfigurationProperty(wholesaleRoleNameProperty, IsRequired = false, DefaultValue="")]
        public string WholesaleRoleName
        {
            get { return (string)this[wholesaleRoleNameProperty]; }
            set { this[wholesaleRoleNameProperty] = value; }
        }

        [ConfigurationProperty(creditCardCleanupDaysProperty, IsRequired = false, DefaultValue = 30)]
        public int CreditCardCleanupDays
        {
            get { return (int)this[creditCardCleanupDaysProperty]; }
            set { this[creditCardCleanupDaysProperty] = value; }
        }

        #region Convenient Static Methods

        /// <summary>
        /// Casts the result to this type, so a section of another type under this name throws,
        /// while a null from the controller comes back as null.
        /// </summary>
        public static StoreConfigurationSection GetSection()
        {
            return (StoreConfigurationSection) ConfigurationController.SiteConfigurationController.GetSection(StoreConfigurationSection.SectionName);
        }
        #endregion Convenient Static Methods

    }
}
