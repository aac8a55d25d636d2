/*
 * Sends credit card authorizations, sales and captures to the Authorize.Net AIM gateway as posted
 * form fields, and turns the pipe-delimited reply into a PaymentTransaction. Initialize must run
 * first: it stores the login, transaction key and test flag that GetCommonForm copies into each
 * request and that getPostUrl uses to pick the test or live endpoint. Authorize and Sale both go
 * through AuthorizeOrSale and differ only in x_type. Capture takes the gateway transaction id that
 * an earlier approved authorization saved in its AuthorizationCode. Exceptions raised while
 * posting are not rethrown; their message lands in the returned transaction's Error, with Success
 * false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Net;
using GarneRel.RaldaRel.Common.Object;
using GarneRel.RaldaRel.Common.Configuration;

namespace GarneRel.RaldaRel.Payment
{
    /// <summary>
    /// Implements <see cref="CreditCardPaymentProvider"/> in Authoriz.Net API (AIM)
    /// http://www.authorize.net/support/AIM_guide_SCC.pdf
    /// </summary>
    public class AuthorizeNetPaymentProvider : CreditCardPaymentProvider
    {
        /// <summary>
        /// API version this provider
        /// </summary>
        private const string version = "3.1";
        /// <summary>
        /// The delimeter character uses in Authorize.Net transaction response
        /// </summary>
        private const string delim_char = "|";

        /// <summary>
        /// API login, sent as x_login; Initialize throws ProviderException when it is missing or
        /// empty.
        /// </summary>
        private string login;
        private string transactionKey;
        /// <summary>
        /// Starts as true and stays true unless the config says otherwise; it selects both the
        /// endpoint and the x_test_request flag.
        /// </summary>
        private bool testTransaction = true;

        public override void Initialize(string name, NameValueCollection config)
        {
            // A missing name is replaced with a default before it is passed to the base
            // initializer.
            if (String.IsNullOrEmpty(name)) name = "AuthorizeNetPaymentProvider";
            base.Initialize(name, config);

            login = config["login"];
            if (String.IsNullOrEmpty(login))
                throw new ProviderException("Login ID is empty");
            // A missing or unparsable value keeps test mode; the live gateway needs "false".
            if (!bool.TryParse(config["testTransaction"], out testTransaction)) testTransaction = true;
            // Sent as x_tran_key with every request; an empty value stops initialization with a
            // ProviderException.
            transactionKey = config["transactionKey"];
            if (String.IsNullOrEmpty(transactionKey))
                throw new ProviderException("Transaction Key is empty");
        }

        /// <summary>
        /// Returns the name of this provider.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Authorize.Net";
            }
        }

        /// <summary>
        /// Authorizes a transaction for the order total.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public override PaymentTransaction Authorize(Order order)
        {
            return AuthorizeOrSale(order, true);
        }

        /// <summary>
        /// Captures the given amount for a previously authorized transaction. 
        /// </summary>        
        public override PaymentTransaction Capture(Order order)
        {
            //Retrieve the original data of the auhtorize transaction
            PaymentTransaction authTransaction = order.GetLastAuthorizationTransaction();
            // A capture needs an earlier authorization; with none, this throws rather than
            // returning a failed transaction.
            if (null == authTransaction)
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");

            //Extract the TransactionID from the AuthorizationCode
            string[] ids = authTransaction.AuthorizationCode.Split(',');

            //Construct the Capture request
            WebClient request = new WebClient();
            NameValueCollection form = GetCommonForm();
            form.Add("x_type", "PRIOR_AUTH_CAPTURE");
            // Rounds to two places and formats with the invariant culture, so the decimal
            // separator is "." whatever the server culture; 12.125 becomes "12.12" because
            // Math.Round rounds halves to even by default.
            form.Add("x_amount", Math.Round(order.OrderTotalAmount, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
            // AuthorizeOrSale stores AuthorizationCode as "transactionId,approvalCode", so the
            // first part is the gateway id the capture refers to; for a stored "123,ABC" this
            // sends "123".
            form.Add("x_trans_id", ids[0]);
            //Post and get the responses
            string errors = null;
            string data = null;

            try
            {                
                // Any exception from the post, such as a timeout or an HTTP error status, is
                // caught below, leaving data null and the message in errors.
                byte[] responses = request.UploadValues(getPostUrl(), form);
                data = ASCIIEncoding.ASCII.GetString(responses);                
            }
            catch (Exception e)
            {
                errors = e.Message;
            }
            //Parse the responses
            PaymentTransaction transaction = new PaymentTransaction();
            transaction.PaymentGatewayType = PaymentGatewayType.AuthorizeNet;
            transaction.PaymentTransactionType = PaymentTransactionType.Capture;
            transaction.Amount = order.OrderTotalAmount;
            // A null data means the post failed, so no response fields are read and
            // TransactionDate is not set.
            if (null != data)
            {
                // Because x_encap_char is empty, the fields arrive unquoted and a plain split
                // works; field 0 is the response code, 2 and 3 the reason code and text, 4 the
                // approval code and 6 the transaction id.
                string[] responsefields = data.Split(delim_char[0]);
                switch (responsefields[0])
                {
                    case ("1"):
                        transaction.Response = String.Format("Approved ({0}: {1})", responsefields[2], responsefields[3]);
                        // The same "transactionId,approvalCode" shape that Capture splits, so this
                        // result can itself be read back the same way.
                        transaction.AuthorizationCode = String.Format("{0},{1}", responsefields[6], responsefields[4]);
                        transaction.Success = true;
                        break;
                    case ("2"):
                        transaction.Response = String.Format("Declined ({0}: {1})", responsefields[2], responsefields[3]);
                        transaction.Success = false;
                        break;
                    // For a gateway error, the whole raw reply is kept as the error text.
                    case ("3"):
                        transaction.Response = "Error";
                        transaction.Success = false;
                        errors = data;
                        break;
                    // Any other response code sets neither Response nor Success here.
                    default: break;
                }
                // Set whenever a reply was received, in server local time, whatever the response
                // code.
                transaction.TransactionDate = DateTime.Now;
            }
            else
            {
                transaction.Success = false;
            }
            // Holds the exception message, the raw error reply, or null when the gateway approved
            // or declined.
            transaction.Error = errors;

            return transaction;
        }

        /// <summary>
        /// Performs a combined authorization and capture transaction.
        /// </summary>
        public override PaymentTransaction Sale(Order order)
        {
            return (AuthorizeOrSale(order, false));
        }


        public override PaymentTransaction Refund(Order order, decimal amount)
        {
            throw new ApplicationException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Keys match the ones Initialize reads from config; the transaction key is flagged as an
        /// encrypted value.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            List<ProviderAttribute> settings = new List<ProviderAttribute>();
            settings.Add(new ProviderAttribute("testTransaction", "Test Transaction", ConfigurationValueType.Boolean));
            settings.Add(new ProviderAttribute("login", "API Login ID", ConfigurationValueType.String));
            settings.Add(new ProviderAttribute("transactionKey", "Transaction Key", ConfigurationValueType.EncryptedString));
            return settings;
        }

        /// <summary>
        /// The live endpoint is used only when testTransaction has been set to false.
        /// </summary>
        private string getPostUrl()
        {
            if (testTransaction)
                return "https://test.authorize.net/gateway/transact.dll";
            else
                return "https://secure.authorize.net/gateway/transact.dll";
        }

        /// <summary>
        /// Converts bool value to AN compatible string.
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private string ConvertANBool(bool b)
        {
            return b?"TRUE":"FALSE";
        }

        /// <summary>
        /// Creates name-value collection of common request parameters.
        /// </summary>
        /// <returns></returns>
        private NameValueCollection GetCommonForm()
        {
            // Fields shared by every request: credentials, a delimited reply using delim_char, no
            // relay response, card payment method and US dollars.
            NameValueCollection form = new NameValueCollection();
            form.Add("x_login", login);
            form.Add("x_tran_key", transactionKey);
            form.Add("x_test_request", this.ConvertANBool(testTransaction));
            form.Add("x_delim_data", this.ConvertANBool(true));
            form.Add("x_delim_char", delim_char);
            // An empty encapsulation character keeps quotes out of the reply fields, which the
            // parsing code relies on.
            form.Add("x_encap_char", "");
            form.Add("x_version", version);
            form.Add("x_relay_response", this.ConvertANBool(false));
            form.Add("x_method", "CC");
            form.Add("x_currency_code", "USD");
            return form;
        }

        /// <summary>
        /// Performs authorize only (AUTH_ONLY) or auth & capture (AUTH_CAPTURE) transactions.
        /// </summary>
        /// <param name="order"></param>
        /// <param name="authorizeOnly"></param>
        /// <returns></returns>
        private PaymentTransaction AuthorizeOrSale(Order order, bool authorizeOnly)
        {
            //Construct the request
            WebClient request = new WebClient();            
            NameValueCollection form = GetCommonForm();
            // This type field is the only difference between an authorization and a sale request.
            form.Add("x_type", authorizeOnly ? "AUTH_ONLY" : "AUTH_CAPTURE");
            form.Add("x_amount", Math.Round(order.OrderTotalAmount, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.Add("x_card_num", order.CreditCard.CardNumber);
            form.Add("x_exp_date", order.CreditCard.ExpireMonth + order.CreditCard.ExpireYear);
            form.Add("x_card_code", order.CreditCard.CVV2);
            form.Add("x_first_name", order.BillingAddress.FirstName);
            form.Add("x_last_name", order.BillingAddress.LastName);
            // Company is added only when present, so an empty name sends no x_company field at
            // all.
            if (!String.IsNullOrEmpty(order.BillingAddress.CompanyName))
                form.Add("x_company", order.BillingAddress.CompanyName);
            // Address2, when present, is joined to Address1 with a single space into one x_address
            // value.
            form.Add("x_address", String.IsNullOrEmpty(order.BillingAddress.Address2)?
                order.BillingAddress.Address1:order.BillingAddress.Address1+" "+order.BillingAddress.Address2);
            form.Add("x_city", order.BillingAddress.City);
            form.Add("x_state", order.BillingAddress.State);
            form.Add("x_zip", order.BillingAddress.Zipcode);
            form.Add("x_country", order.BillingAddress.Country.CodeISO3166);
            form.Add("x_invoice_num", order.OrderNumber);
            form.Add("x_customer_ip", order.UserIp);
            //Post and get the responses
            string errors = null;
            string data = null;

            try
            {                
                // As in Capture, failures here are caught and reported through the returned
                // transaction instead of thrown.
                byte[] responses = request.UploadValues(getPostUrl(), form);
                data = ASCIIEncoding.ASCII.GetString(responses);                
            }
            catch (Exception e)
            {
                errors = e.Message;
            }
            //Parse the responses
            PaymentTransaction transaction = new PaymentTransaction();
            transaction.PaymentGatewayType = PaymentGatewayType.AuthorizeNet;
            // The recorded type follows the same flag that chose x_type, so it matches what was
            // sent to the gateway.
            transaction.PaymentTransactionType = authorizeOnly?
                PaymentTransactionType.Authorize:PaymentTransactionType.Sale;
            transaction.Amount = order.OrderTotalAmount;
            if (null != data)
            {
                string[] responsefields = data.Split(delim_char[0]);
                switch (responsefields[0])
                {
                    case ("1"):
                        transaction.Response = String.Format("Approved ({0}: {1})", responsefields[2], responsefields[3]);
                        // Saved as "transactionId,approvalCode" so that Capture can later take the
                        // id from the first part.
                        transaction.AuthorizationCode = String.Format("{0},{1}", responsefields[6], responsefields[4]);
                        // Field 5 carries the address verification result and field 38 the card
                        // code check result; both are stored only on approval.
                        transaction.AVS = responsefields[5];
                        transaction.CVV = responsefields[38];
                        transaction.Success = true;
                        break;
                    case ("2"):
                        transaction.Response = String.Format("Declined ({0}: {1})", responsefields[2], responsefields[3]);
                        transaction.Success = false;
                        break;
                    case ("3"):
                        transaction.Response = "Error";
                        transaction.Success = false;
                        // For a gateway error, the whole raw reply is kept as the error text.
                        errors = data;
                        break;
                    default: break;
                }
                // Set whenever a reply was received, in server local time, whatever the response
                // code.
                transaction.TransactionDate = DateTime.Now;
            }
            else
            {
                transaction.Success = false;
            }
            // Holds the exception message, the raw error reply, or null when the gateway approved
            // or declined.
            transaction.Error = errors;

            return transaction;
        }


    }
}
