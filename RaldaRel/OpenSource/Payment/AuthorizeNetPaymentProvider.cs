/*
 * Sends credit card transactions to the Authorize.Net gateway by posting form fields over HTTP,
 * and turns the pipe-delimited reply into a PaymentTransaction. Initialize must run first, because
 * every request reads the login, transaction key, test flag and optional gateway URL it stores,
 * through GetCommonForm and getPostUrl. Authorize and Sale share AuthorizeOrSale and differ only
 * in the transaction type they send. Capture finishes an earlier authorization by sending the
 * gateway transaction id kept in that authorization's AuthorizationCode. Exceptions raised while
 * posting are caught and reported in the returned transaction's Error instead of being thrown.
 */
using System;
using System.Configuration.Provider;
using System.Net;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace RaldaRel.OpenSource.Payment
{
    public class AuthorizeNetPaymentProvider : CreditCardPaymentProvider
    {
        /// <summary>
        /// Sent as x_version on every request; the reply fields read below by position (0, 2, 3, 4,
        /// 5, 6 and 38) are taken from replies to requests carrying this value.
        /// </summary>
        private const string version = "3.1";
        /// <summary>
        /// Sent as x_delim_char and also used to split the reply, so the request and the parsing
        /// always agree on the separator.
        /// </summary>
        private const string delim_char = "|";
        /// <summary>
        /// Test mode stays on until Initialize reads the configuration.
        /// </summary>
        private bool testTransaction = true;
        private string login;
        private string transactionKey;
        private string gatewayUrl;

        private string getPostUrl()
        {
            // Test mode posts to the test host; otherwise transactions go to the live gateway. The
            // "gatewayUrl" setting replaces either.
            return gatewayUrl ?? (testTransaction ? "https://test.authorize.net/gateway/transact.dll" : "https://secure.authorize.net/gateway/transact.dll");
        }

        /// <summary>
        /// Uses a fixed provider name when none is given, then throws ProviderException if login or
        /// transactionKey is null or empty. gatewayUrl is optional: a missing key yields null, so
        /// getPostUrl picks the host from the test flag.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "AuthorizeNetPaymentProvider";
            }
            
            // Initialize base provider.
            base.Initialize(name, config);

            // Initialize AuthorizeNetPaymentProvider.
            login = config["login"];
            if (string.IsNullOrEmpty(login))
            {
                throw new ProviderException("Login ID is empty");
            }
            // A missing or invalid setting keeps test mode; live mode needs "false".
            if (!bool.TryParse(config["testTransaction"], out testTransaction)) testTransaction = true;
            transactionKey = config["transactionKey"];
            gatewayUrl = config["gatewayUrl"];
            if (string.IsNullOrEmpty(transactionKey))
            {
                throw new ProviderException("Transaction Key is empty");
            }
        }

        /// <summary>
        /// Fixed whatever name Initialize received; DisplayName returns the same text.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Authorize.Net";
            }
        }

        public override string DisplayName
        {
            get
            {
                return Name;
            }
        }


        public override Core.PaymentTransaction Authorize(Core.Order order)
        {
            return AuthorizeOrSale(order, true);
        }

        /// <summary>
        /// Throws ApplicationException when the order returns no last authorization transaction.
        /// </summary>
        public override Core.PaymentTransaction Capture(Core.Order order)
        {
            Core.PaymentTransaction tran = order.GetLastAuthorizationTransaction();
            if (null == tran)
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");

            // An approved reply stores AuthorizationCode as "field6,field4", so the part before
            // the first comma is the gateway transaction id, e.g. "555,AUTH1" sends x_trans_id
            // 555.
            string[] refDetail = tran.AuthorizationCode.Split(',');

            WebClient client = new WebClient();

            NameValueCollection form = GetCommonForm();
            form.Add("x_type", "PRIOR_AUTH_CAPTURE");
            // Rounded to two decimals, e.g. 12.345 becomes 12.34 under the default banker's
            // rounding, and written with a decimal point whatever the culture.
            form.Add("x_amount", Math.Round(order.OrderTotalAmount, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.Add("x_trans_id", refDetail[0]);

            string httpError = null;
            string responseString = null;

            try
            {
                // UploadValues posts the form URL-encoded and returns the response body, read here
                // as ASCII. On any exception its message is kept for Error and responseString
                // stays null, which marks the transaction unsuccessful below.
                byte[] bytes = client.UploadValues(getPostUrl(), form);
                responseString = System.Text.Encoding.ASCII.GetString(bytes);
            }
            catch (Exception ex)
            {
                httpError = ex.Message;
            }
            finally
            {
                client.Dispose();
            }

            Core.PaymentTransaction transaction = new Core.PaymentTransaction();
            transaction.PaymentGatewayType = Core.PaymentGatewayType.AuthorizeNet;
            transaction.PaymentTransactionType = Core.PaymentTransactionType.Capture;
            // Records the unrounded order total, while the gateway received the two-decimal value.
            transaction.Amount = order.OrderTotalAmount;

            if (null != responseString)
            {
                // With x_encap_char empty, fields arrive without quotes. Example: a reply starting
                // "1|1|1|Approved text|AUTH1|Y|555|" gives Response "Approved (1: Approved text)"
                // and AuthorizationCode "555,AUTH1".
                string[] result = responseString.Split(delim_char.ToCharArray());

                // Field 0 is the response code. A value other than 1, 2 or 3 leaves Response and
                // Success unset here; for 3 the whole reply becomes Error.
                switch (result[0])
                {
                    case "1":  //Approved
                        transaction.Response = string.Format("Approved ({0}: {1})", result[2], result[3]);
                        transaction.AuthorizationCode = string.Format("{0},{1}", result[6], result[4]);
                        transaction.Success = true;
                        break;
                    case "2": //Declined
                        transaction.Response = string.Format("Declined ({0}: {1})", result[2], result[3]);
                        transaction.Success = false;
                        break;
                    case "3": //Error
                        transaction.Response = "Error";
                        transaction.Success = false;
                        httpError = responseString;
                        break;
                    default:  //unknown
                        break;
                }
                // Set only when a reply arrived, in local time.
                transaction.TransactionDate = DateTime.Now;
            }
            else
            {
                transaction.Success = false;
            }

            transaction.Error = httpError;
            return transaction;
        }

        public override Core.PaymentTransaction Sale(Core.Order order)
        {
            return AuthorizeOrSale(order, false);
        }


        /// <summary>
        /// Always throws; no request is sent.
        /// </summary>
        public override Core.PaymentTransaction Refund(Core.Order order, decimal amount)
        {
            throw new ApplicationException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Lists the settings Initialize reads, apart from gatewayUrl.
        /// </summary>
        public override List<Core.ProviderAttribute> GetConfigurationSettings()
        {
            List<Core.ProviderAttribute> result = new List<Core.ProviderAttribute>();
            result.Add(new Core.ProviderAttribute("testTransaction", "Test Transaction", Core.ConfigurationValueType.Boolean));
            result.Add(new Core.ProviderAttribute("login", "API Login ID", Core.ConfigurationValueType.String, true));
            result.Add(new Core.ProviderAttribute("transactionKey", "Transaction Key", Core.ConfigurationValueType.Password, true));
            return result;
        }

        /// <summary>
        /// The gateway form takes booleans as the upper-case words TRUE and FALSE.
        /// </summary>
        private string ConvertANBool(bool b)
        {
            return b ? "TRUE" : "FALSE";
        }

        /// <summary>
        /// Builds a new collection on each call with the fields every request shares: credentials,
        /// test flag, a delimited reply with no relay and no encapsulation character, version, card
        /// method and USD currency. Callers then add their own fields to it.
        /// </summary>
        private NameValueCollection GetCommonForm()
        {
            NameValueCollection form = new NameValueCollection();
            form.Add("x_login", login);
            form.Add("x_tran_key", transactionKey);
            form.Add("x_test_request", ConvertANBool(testTransaction));
            form.Add("x_delim_data", ConvertANBool(true));
            form.Add("x_delim_char", delim_char);
            form.Add("x_encap_char", "");
            form.Add("x_version", version);
            form.Add("x_relay_response", ConvertANBool(false));
            form.Add("x_method", "CC");
            form.Add("x_currency_code", "USD");
            return form;
        }

        /// <summary>
        /// authorizeOnly true sends AUTH_ONLY, leaving the charge to a later Capture; false sends
        /// AUTH_CAPTURE, which authorizes and captures in one request.
        /// </summary>
        private Core.PaymentTransaction AuthorizeOrSale(Core.Order order, bool authorizeOnly)
        {
            WebClient client = new WebClient();

            NameValueCollection form = GetCommonForm();
            form.Add("x_type", authorizeOnly ? "AUTH_ONLY" : "AUTH_CAPTURE");
            // Rounded to two decimals, e.g. 12.345 becomes 12.34 under the default banker's
            // rounding, and written with a decimal point whatever the culture.
            form.Add("x_amount", Math.Round(order.OrderTotalAmount, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.Add("x_card_num", order.CreditCard.CardNumber);
            // Month and year are joined with no separator, so their own string forms decide the
            // result, e.g. "07" and "26" give "0726".
            form.Add("x_exp_date", string.Format("{0}{1}", order.CreditCard.ExpireMonth, order.CreditCard.ExpireYear));
            // Card code and company are added only when non-empty; the other billing fields are
            // always sent, even when empty.
            if(!string.IsNullOrEmpty(order.CreditCard.CVV2))
                form.Add("x_card_code", order.CreditCard.CVV2);
            form.Add("x_first_name", order.BillingAddress.FirstName);
            form.Add("x_last_name", order.BillingAddress.LastName);
            if (!string.IsNullOrEmpty(order.BillingAddress.CompanyName))
                form.Add("x_company", order.BillingAddress.CompanyName);
            // Address2 is appended after a space when present, e.g. "1 Main St" and "Apt 4" give
            // "1 Main St Apt 4".
            form.Add("x_address", string.IsNullOrEmpty(order.BillingAddress.Address2) ? order.BillingAddress.Address1 : order.BillingAddress.Address1 + " " + order.BillingAddress.Address2);
            form.Add("x_city", order.BillingAddress.City);
            form.Add("x_state", order.BillingAddress.State);
            form.Add("x_zip", order.BillingAddress.Zipcode);
            // Sends the country as its ISO 3166 code.
            form.Add("x_country", order.BillingAddress.Country.CodeISO3166);
            form.Add("x_phone", order.BillingAddress.Phone);
            form.Add("x_email", order.Email);
            form.Add("x_invoice_num", order.OrderNumber);
            form.Add("x_customer_ip", order.UserIp);

            string httpError = null;
            string responseString = null;

            try
            {
                byte[] bytes = client.UploadValues(getPostUrl(), form);
                responseString = System.Text.Encoding.ASCII.GetString(bytes);
            }
            catch (Exception ex)
            {
                httpError = ex.Message;
            }
            finally
            {
                client.Dispose();
            }

            Core.PaymentTransaction transaction = new Core.PaymentTransaction();
            transaction.PaymentGatewayType = Core.PaymentGatewayType.AuthorizeNet;
            // Records whether this was an authorization only or a full sale, matching the x_type
            // sent.
            transaction.PaymentTransactionType = authorizeOnly ? Core.PaymentTransactionType.Authorize : Core.PaymentTransactionType.Sale;
            transaction.Amount = order.OrderTotalAmount;

            if (null != responseString)
            {
                string[] result = responseString.Split(delim_char.ToCharArray());

                switch (result[0])
                {
                    case "1":  //Approved
                        transaction.Response = string.Format("Approved ({0}: {1})", result[2], result[3]);
                        transaction.AuthorizationCode = string.Format("{0},{1}", result[6], result[4]);
                        //additional fields
                        transaction.AVS = result[5];
                        // AVS (field 5) and CVV (field 38) results are read only for approved
                        // replies.
                        transaction.CVV = result[38];
                        transaction.Success = true;
                        break;
                    case "2": //Declined
                        transaction.Response = string.Format("Declined ({0}: {1})", result[2], result[3]);
                        transaction.Success = false;
                        break;
                    case "3": //Error
                        transaction.Response = "Error";
                        transaction.Success = false;
                        httpError = responseString;
                        break;
                    default:  //unknown
                        break;
                }
                transaction.TransactionDate = DateTime.Now;
            }
            else
            {
                transaction.Success = false;
            }

            transaction.Error = httpError;
            return transaction;
        }
    }
}
