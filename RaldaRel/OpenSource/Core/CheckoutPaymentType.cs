/*
 * Holds one checkout payment type row, its id and type text, and maps the id straight onto
 * CheckoutPaymentTypeEnum. A static helper tells whether a payment type involves a card.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public class CheckoutPaymentType : ILoadFromDataRow
    {
        private int checkoutPaymentTypeId;
        private string type;

        public int CheckoutPaymentTypeId { get { return checkoutPaymentTypeId; } }
        public string Type { get { return type; } }
        /// <summary>
        /// The id is cast directly, so stored ids must equal the enum values; an id with no
        /// matching member still casts without error.
        /// </summary>
        public CheckoutPaymentTypeEnum TypeEnum { get { return (CheckoutPaymentTypeEnum)checkoutPaymentTypeId; } }
        #region ILoadFromDataRow Members

        /// <summary>
        /// Whether the payment type carries a card (online or taken offline).
        /// </summary>
        public static bool IsCreditCardPayment(CheckoutPaymentTypeEnum type)
        {
            return type == CheckoutPaymentTypeEnum.CreditCard || type == CheckoutPaymentTypeEnum.OfflineCreditCard;
        }

        public bool LoadFromDataRow(DataRow row)
        {
            // Both columns are hard casts, so null or other column types throw instead of loading.
            this.checkoutPaymentTypeId = (int)row["checkoutPaymentTypeId"];
            this.type = (string)row["type"];
            return true;   
        }

        #endregion
    }
}
