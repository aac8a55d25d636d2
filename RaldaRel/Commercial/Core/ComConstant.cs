using System.Globalization;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Constants of the commercial store.
    /// </summary>
    public static class ComConstant
    {
        /// <summary>
        /// Reserved SKUs: cart items that are no catalogue product (such as "GIFT-CERTIFICATE"), priced by the item.
        /// </summary>
        public static class Reserved
        {
            /// <summary>
            /// Gets the name shown for a reserved SKU: its words, capitalized ("GIFT-CERTIFICATE" gives "Gift Certificate").
            /// </summary>
            public static string GetFriendlySKUName(string sku)
            {
                return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(sku.Replace('-', ' ').Replace('_', ' ').ToLowerInvariant());
            }
        }
    }
}
