using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// PaymentTransaction is a representation of an actual or attempted transaction in the payment
    /// gateway.  This contains information about the result (success/failure) of the transaction.
    /// </summary>
    public class PaymentTransaction :  ILoadFromDataRow
    {
        private int transactionId;
        private PaymentGatewayType paymentGatewayType;
        private PaymentTransactionType transactionType;
        /// <summary>
        /// Defaults to the time the object is built, so Add records that moment unless
        /// TransactionDate is set first.
        /// </summary>
        private DateTime transactionDate = DateTime.Now;
        private decimal amount;
        private string authorizationCode;
        private string response;
        private string avs;
        private string cvv;
        private string error;
        private string debug;
        private bool success;

        /// <summary>
        /// TransactionId
        /// </summary>
        /// <returns>returns the integer link to the PaymentTransaction in the datbase</returns>
        public int TransactionId 
        { 
            get { return transactionId; }
        }
        /// <summary>
        /// PaymentGatewayType 
        /// </summary>
        public PaymentGatewayType PaymentGatewayType 
        { 
            get { return paymentGatewayType; }
            set { paymentGatewayType = value; }
        }
        /// <summary>
        /// PaymentTransactionType
        /// </summary>
        public PaymentTransactionType PaymentTransactionType 
        { 
            get { return transactionType; }
            set { transactionType = value; }
        }
        /// <summary>
        /// Amount
        /// </summary>
        public decimal Amount 
        { 
            get { return amount; }
            set { amount = value; }
        }
        /// <summary>
        /// AuthorizationCode
        /// </summary>
        public string AuthorizationCode 
        { 
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }
        /// <summary>
        /// Response
        /// </summary>
        public string Response 
        { 
            get { return response; }
            set { response = value; }
        }
        /// <summary>
        /// Address Verification Service information.
        /// </summary>
        /// <returns>the Address Verification Service information</returns>
        public string AVS 
        { 
            get { return avs; }
            set { avs = value; }
        }
        /// <summary>
        /// Card Verification Service information.
        /// </summary>
        /// <returns>the Card Verification Service information</returns>
        public string CVV 
        { 
            get { return cvv; }
            set { cvv = value; }
        }
        /// <summary>
        /// Error - returned by the payment gateway.
        /// </summary>
        /// <returns>any error returned by the payment gateway - may be null</returns>
        public string Error 
        { 
            get { return error; }
            set { error = value; }
        }
        /// <summary>
        /// Debug
        /// </summary>
        /// <returns>debug information returned by the payment gateway</returns>
        public string Debug 
        { 
            get { return debug; }
            set { debug = value; }
        }
        /// <summary>
        /// TransactionDate
        /// </summary>
        public DateTime TransactionDate 
        { 
            get { return transactionDate; }
            set { transactionDate = value; }
        }
        /// <summary>
        /// Success
        /// </summary>
        public bool Success 
        { 
            get { return success; }
            set { success = value; }
        }

        /// <summary>
        /// PaymentTransaction Constructor.
        /// </summary>
        public PaymentTransaction()
        {
        }
        /// <summary>
        /// LoadFromDatarow
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            // These direct casts throw if the column holds DBNull, so every column except the text
            // ones must be non-null. The enum casts unbox, so the id columns must hold int values.
            this.transactionId = (int)row["transactionId"];
            this.paymentGatewayType = (PaymentGatewayType)row["paymentGatewayTypeId"];
			this.transactionType = (PaymentTransactionType)row["paymentTransactionTypeId"];
            this.transactionDate = (DateTime)row["transactionDate"];
            this.amount = (decimal)row["amount"];
            // The text columns go through "as string", so a DBNull value becomes null here and
            // never throws.
            this.response = row["response"] as string;
            this.authorizationCode = row["authorizationCode"] as string;
            this.avs = row["avs"] as string;
            this.cvv = row["cvv"] as string;
            this.error = row["error"] as string;
            this.debug = row["debug"] as string;
            this.success = (bool)row["success"];

            return true;
        }

        #region Data Access

        /// <summary>
        /// Add
        /// </summary>
		public int Add(string orderNumber)
		{
			// Uses the current request's host to choose the database.
			return Add(SiteNavigation.GetHost(), orderNumber);
		}

        public int Add(string host, string orderNumber)
        {
            Database d = DBController.CreateDatabase(host);
            // The values are bound by position to the stored procedure's parameters, so this order
            // must match the procedure's parameter order, with success before error and debug.
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_PaymentTransaction_Add",
                orderNumber, (int)this.paymentGatewayType, (int)this.transactionType, 
                this.transactionDate, this.amount,
                this.response, this.authorizationCode, this.avs, this.cvv, this.success,
                this.error, this.debug);
            object ret = d.ExecuteScalar(comm);
            // The scalar is parsed from its string form, so a null result or a non-integer value
            // throws. The result is only returned; TransactionId on this instance keeps its
            // current value.
            return int.Parse(ret.ToString());
        }

        #endregion
    }

}
