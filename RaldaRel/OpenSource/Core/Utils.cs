namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Caching;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Helpers shared by the business objects.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The application's cache, also outside a request.
        /// </summary>
        public static Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// Gets the folder under which site templates are written when no request is running: the web
        /// application's folder when hosted, else the program's folder.
        /// </summary>
        public static string GetTemplatePath()
        {
            return HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Gets the folder of the running program (the installer's folder, or the web application's bin).
        /// </summary>
        public static string GetInstallPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Creates a folder and its parents when missing.
        /// </summary>
        public static void EnsurePathExist(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        #region Values sent to the stored procedures

        /// <summary>
        /// Escapes the separators of the packed strings (';' between fields, ',' between records) and the escape
        /// character itself as %3B, %2C and %25; the stored procedures undo it.
        /// </summary>
        public static string EscapeSeparators(string value)
        {
            if (value == null)
                return null;
            return value.Replace("%", "%25").Replace(";", "%3B").Replace(",", "%2C");
        }

        /// <summary>
        /// Gets a value as a packed-string field: "NULL" for null.
        /// </summary>
        public static string ToDBNullString(object value)
        {
            return value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Joins ids with ','.
        /// </summary>
        public static string ConvertIdsToString(IEnumerable<int> ids)
        {
            return string.Join(",", ids);
        }

        /// <summary>
        /// Turns the words of a search into a boolean full-text search (every word, as a prefix); null for none.
        /// </summary>
        public static string ConvertToFullTextSearchString(string keywords)
        {
            if (keywords == null)
                return null;
            StringBuilder search = new StringBuilder();
            foreach (Match word in Regex.Matches(keywords, @"[\w@.\-]+"))
                search.Append(search.Length == 0 ? "+" : " +").Append(word.Value.Trim('.', '-')).Append('*');
            return search.Length == 0 ? null : search.ToString();
        }

        /// <summary>
        /// Converts form text to a nullable value: empty text gives null.
        /// </summary>
        public static T ConvertNullableFromString<T>(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
                return default(T);
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value.Trim(), type, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts form text, or gives the default when it does not convert.
        /// </summary>
        public static T ChangeBadConversionToDefault<T>(string value, T defaultValue)
        {
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.CurrentCulture);
            }
            catch (Exception e)
            {
                if (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentNullException)
                    return defaultValue;
                throw;
            }
        }

        /// <summary>
        /// Gets null for empty text.
        /// </summary>
        public static string StringChangeEmptyToNull(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Rounds an amount to cents.
        /// </summary>
        public static decimal Round(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        #endregion

        #region Current user

        /// <summary>
        /// Gets the signed-in user's name, else the anonymous visitor's id; null outside a request.
        /// </summary>
        public static string GetUserName()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return null;
            if (context.User != null && context.User.Identity.IsAuthenticated)
                return context.User.Identity.Name;
            return context.Request.AnonymousID;
        }

        /// <summary>
        /// Whether the current user may see every order: administrators, and the program itself outside a request.
        /// </summary>
        public static bool CanManageOrder()
        {
            HttpContext context = HttpContext.Current;
            return context == null || context.User != null && context.User.IsInRole("Administrator");
        }

        #endregion

        #region Tokens

        /// <summary>
        /// Replaces each %name% of the tokens with its value.
        /// </summary>
        public static string ReplaceTokens(string content, NameValueCollection tokens)
        {
            if (content == null)
                return null;
            foreach (string key in tokens.AllKeys)
                content = content.Replace("%" + key + "%", tokens[key]);
            return content;
        }

        /// <summary>
        /// Gets the Site.* tokens of a site's mail from its site configuration.
        /// </summary>
        public static NameValueCollection GetSiteTokens(SiteConfigurationSection section)
        {
            NameValueCollection tokens = new NameValueCollection();
            tokens.Add("Site.URL", section.URL);
            tokens.Add("Site.EmailAddress", section.SiteEmailAddress);
            return tokens;
        }

        /// <summary>
        /// Gets the Store.* tokens of a site from its store configuration.
        /// </summary>
        public static NameValueCollection GetStoreTokens(string host)
        {
            NameValueCollection tokens = new NameValueCollection();
            StoreConfigurationSection store = (StoreConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, StoreConfigurationSection.SectionName);
            if (store == null)
                return tokens;
            tokens.Add("Store.Name", store.Name);
            tokens.Add("Store.URL", store.URL);
            tokens.Add("Store.Address", store.LocationAddress);
            tokens.Add("Store.City", store.LocationCity);
            tokens.Add("Store.State", store.LocationState);
            tokens.Add("Store.Zipcode", store.LocationZipcode);
            tokens.Add("Store.Country", store.LocationCountry);
            tokens.Add("Store.Phone", store.Phone);
            tokens.Add("Store.SaleEmailAddress", store.SaleEmailAddress);
            return tokens;
        }

        /// <summary>
        /// Replaces each %SKU:sku% with the product's summary.
        /// </summary>
        public static string ReplaceSKUTokens(string host, string content)
        {
            return Regex.Replace(content, "%SKU:(?<sku>[^%]+)%", m => Product.GetProductSummaryHtml(host, m.Groups["sku"].Value));
        }

        #endregion

        /// <summary>
        /// Gets a site's data folder, App_Data\&lt;host&gt; of the web application.
        /// </summary>
        public static string GetAppDataPath(string host)
        {
            string path = Path.Combine(Path.Combine(GetTemplatePath(), "App_Data"), host);
            EnsurePathExist(path);
            return path;
        }

        /// <summary>
        /// Reads an object of the type from its XML serialisation.
        /// </summary>
        public static object FromXml(Type type, string xml)
        {
            using (StringReader reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }

        /// <summary>
        /// Writes an object as XML.
        /// </summary>
        public static XElement ToXElement(object value)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return XElement.Parse(writer.ToString());
        }

        #region Request parameters

        /// <summary>
        /// Gets a query-string or form value of the current request; null when absent.
        /// </summary>
        public static string GetParameter(string name)
        {
            return GetParameter(name, null);
        }

        public static string GetParameter(string name, string defaultValue)
        {
            string value = HttpContext.Current.Request[name];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// Gets a whole-number parameter; 0 when absent or not a number.
        /// </summary>
        public static int GetIntParameter(string name)
        {
            return GetIntParameter(name, 0);
        }

        public static int GetIntParameter(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetParameter(name), out value) ? value : defaultValue;
        }

        public static int? GetNullableIntParameter(string name)
        {
            int value;
            return int.TryParse(GetParameter(name), out value) ? (int?)value : null;
        }

        #endregion

        /// <summary>
        /// Turns text into a piece of a URL or file name: runs of other characters than letters, digits and ":" (which
        /// separates the names of a category path) become "-".
        /// </summary>
        public static string GetUrlableString(string text)
        {
            return Regex.Replace(text, @"[^\p{L}\p{Nd}:]+", "-").Trim('-');
        }
    }
}
