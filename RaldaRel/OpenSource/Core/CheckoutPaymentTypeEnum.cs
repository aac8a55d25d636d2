/*
 * Numbers seven checkout payment kinds in a row, from 1 to 7, inside nested regions.
 */
using System.Security.Cryptography;
using System.Web;
using System.Web.Configuration;
using System.Xml.XPath;
using System.Security;

namespace RaldaRel.OpenSource.Core
{
    #region "Core Interfaces and Enums"

    #region Payment and checkout

    public enum CheckoutPaymentTypeEnum
    {
        /// <summary>
        /// Credit Card
        /// </summary>
        CreditCard = 1,

        PaypalExpress = 2,

        GoogleCheckout = 3,

        /// <summary>
        /// Null is an ordinary member with the value 4, while an unset value is 0 and matches no
        /// member.
        /// </summary>
        Null = 4,

        PaypalStandard = 5,

        OfflineCreditCard = 6,

        OfflinePayment = 7,
    }

    #endregion

    #endregion
}
