/*
 * Sends buyers to PayPal Standard checkout and later confirms their payments with PayPal.
 * GetProvider builds a new instance from the current host's configuration section, and Initialize
 * reads the on/off switch, the sandbox choice, an optional endpoint override, the business email
 * and the PDT token. GetUploadOrderUrl builds the redirect, putting the order number in custom so
 * it comes back with the payment data. GetPDTDetails checks a returning buyer's transaction id,
 * and VerifyIPN checks a notification body. All three use the endpoint from GetPaypalUrl.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Payment
{
    public class PaypalStandardPaymentProvider : RENBELIXProvider
    {
        private bool useSandBox = true;
        /// <summary>
        /// While false, businessEmail and PDTId are never read from configuration and stay null.
        /// </summary>
        private bool enabled = false;
        private string businessEmail;
        private string PDTId;
        /// <summary>
        /// Null when the key is absent, which makes GetPaypalUrl fall back to the sandbox or live
        /// address.
        /// </summary>
        private string gatewayUrl;

        public override void Initialize(string name, NameValueCollection config)
        {
            if(string.IsNullOrEmpty(name))
                name = "PaypalStandardPaymentProvider";

            base.Initialize(name, config);

            // TryParse yields false on a missing or unparsable value, so the provider is disabled
            // and the required-key checks below are skipped.
            bool.TryParse(config["enabled"], out this.enabled);

            // A missing or invalid key keeps the sandbox; the live endpoint needs "false".
            if(!bool.TryParse(config["useSandBox"], out this.useSandBox)) this.useSandBox = true;
            this.gatewayUrl = config["gatewayUrl"];

            // Only an enabled provider must have a business email and PDT token, so a disabled one
            // initializes without them.
            if(this.enabled)
            {
                this.businessEmail = config["businessEmail"];

                if(this.enabled && string.IsNullOrEmpty(this.businessEmail))
                    throw new ProviderException("Paypal Standard business Email is empty");

                this.PDTId = config["PDTId"];

                if(this.enabled && string.IsNullOrEmpty(this.PDTId))
                    throw new ProviderException("Paypal Standard PTD Id is empty");

            }
        }

        /// <summary>
        /// Fixed display text, independent of the name passed to Initialize.
        /// </summary>
        public override string Name
        {
            get
            {
                return "PayPal Standard Checkout";
            }
        }

        public bool Enabled
        {
            get { return this.enabled; }
        }

        /// <summary>
        /// Describes the keys Initialize reads so they can be edited; gatewayUrl is read by
        /// Initialize but not listed here.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            List<ProviderAttribute> attributes = new List<ProviderAttribute>();

            attributes.Add(new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean));
            attributes.Add(new ProviderAttribute("useSandBox", "Use Sandbox", ConfigurationValueType.Boolean));
            attributes.Add(new ProviderAttribute("businessEmail", "Business Email", ConfigurationValueType.String, true));
            attributes.Add(new ProviderAttribute("PDTId", "PDT Identity Token", ConfigurationValueType.String, true));

            return attributes;
        }

        public static PaypalStandardPaymentProvider GetProvider()
        {
            return PaypalStandardPaymentProvider.GetProvider(SiteNavigation.GetHost());
        }

        /// <summary>
        /// Returns null when the host has no PayPal section; otherwise it instantiates the
        /// section's default provider entry, and ProvidersHelper runs Initialize, so the
        /// configuration checks happen on every call.
        /// </summary>
        public static PaypalStandardPaymentProvider GetProvider(string host)
        {
            PaypalStandardPaymentServiceConfigurationSection section = (PaypalStandardPaymentServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, PaypalStandardPaymentServiceConfigurationSection.SectionName);

            if(null == section)
                return null;

            ProviderSettings providerSettings = section.Providers[section.DefaultProvider];

            PaypalStandardPaymentProvider provider = (PaypalStandardPaymentProvider)ProvidersHelper.InstantiateProvider(providerSettings, typeof(PaypalStandardPaymentProvider));

            return provider;
        }

        /// <summary>
        /// Builds a single-item "_xclick" checkout link for an existing order; PayPal later returns
        /// the order number as "custom" in PDT and IPN data.
        /// </summary>
        public string GetUploadOrderUrl(string orderNumber)
        {
            Order order = Order.Get(orderNumber);

            StringBuilder builder = new StringBuilder();

            builder.Append(this.GetPaypalUrl()).Append("?cmd=_xclick")
            .Append("&business=").Append(HttpUtility.UrlEncode(this.businessEmail));

            // Invariant culture keeps a dot as the decimal separator whatever the server culture
            // is. Math.Round's default midpoint rule rounds to even, so a decimal total of 2.125
            // becomes 2.12.
            builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "&amount={0}", Math.Round(order.OrderTotalAmount, 2));
            builder.AppendFormat("&item_name=Order Number {0}", orderNumber);
            builder.AppendFormat("&custom={0}", orderNumber);
            builder.Append("&no_shipping=1");
            builder.AppendFormat("&first_name={0}", HttpUtility.UrlEncode(order.ShippingAddress.FirstName));
            builder.AppendFormat("&last_name={0}", HttpUtility.UrlEncode(order.ShippingAddress.LastName));
            builder.AppendFormat("&address1={0}", HttpUtility.UrlEncode(order.ShippingAddress.Address1));
            builder.AppendFormat("&address2={0}", HttpUtility.UrlEncode(order.ShippingAddress.Address2));
            builder.AppendFormat("&city={0}", HttpUtility.UrlEncode(order.ShippingAddress.City));
            builder.AppendFormat("&state={0}", HttpUtility.UrlEncode(order.ShippingAddress.State));
            builder.AppendFormat("&country={0}", order.ShippingAddress.Country.CodeISO3166);
            builder.AppendFormat("&zip={0}", HttpUtility.UrlEncode(order.ShippingAddress.Zipcode));
            // PayPal sends the buyer to the PDT handler page after payment, with the transaction
            // id that GetPDTDetails takes, and to the checkout page on cancel.
            builder.AppendFormat("&return={0}", HttpUtility.UrlEncode(SiteNavigation.PaypalPDTHandlerPage));
            builder.AppendFormat("&cancel_return={0}", HttpUtility.UrlEncode(SiteNavigation.CheckoutPage));

            return builder.ToString();
        }

        /// <summary>
        /// Posts the PDT token and transaction id with cmd "_notify-synch". It returns true only
        /// when the first response line is SUCCESS, and fills values from the key=value lines
        /// either way. The decoded response text is also handed back to the caller. Errors from the
        /// web request are not caught here.
        /// </summary>
        public bool GetPDTDetails(string tx, out Dictionary<string, string> values, out string response)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(this.GetPaypalUrl());
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            string strRequest = string.Format("cmd=_notify-synch&at={0}&tx={1}", this.PDTId, tx);

            request.ContentLength = strRequest.Length;

            using(StreamWriter writer = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII))
            {
                writer.Write(strRequest);
            }

            response = null;

            using(StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                // The whole body is URL-decoded before it is split into lines, so the values come
                // out decoded.
                response = HttpUtility.UrlDecode(reader.ReadToEnd());
            }

            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool firstLine = true;
            bool success = false;

            foreach(string token in response.Split('\n'))
            {
                string tokenTrimmed = token.Trim();

                // Only the first line carries the status; an empty body yields one empty token and
                // therefore false.
                if(firstLine)
                {
                    success = tokenTrimmed.Equals("SUCCESS", StringComparison.OrdinalIgnoreCase);
                    firstLine = false;
                }
                else
                {
                    // The split is at the first '=', so "item_name=a=b" gives the key "item_name"
                    // and the value "a=b". A repeated key, compared case-insensitively, makes Add
                    // throw.
                    int equalSignIndex = tokenTrimmed.IndexOf('=');

                    if(equalSignIndex >= 0)
                        values.Add(tokenTrimmed.Substring(0, equalSignIndex), tokenTrimmed.Substring(equalSignIndex + 1));
                }
            }

            return success;
        }

        /// <summary>
        /// Sends the received notification back to PayPal and returns true only for a VERIFIED
        /// answer. Values come from the caller's formString, not from PayPal's response.
        /// </summary>
        public bool VerifyIPN(string formString, out Dictionary<string, string> values)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(this.GetPaypalUrl());
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            // PayPal verifies the notification by comparing this body with what it sent, so
            // formString must be the raw body as received.
            string strRequest = string.Format("{0}&cmd=_notify-validate", formString);

            request.ContentLength = strRequest.Length;

            using(StreamWriter writer = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII))
            {
                writer.Write(strRequest);
            }

            string response = null;

            using(StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                response = HttpUtility.UrlDecode(reader.ReadToEnd());
            }

            //are the values verified?
            bool verified = response.Trim().Equals("VERIFIED", StringComparison.OrdinalIgnoreCase);

            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Unlike GetPDTDetails, these values are not URL-decoded, and a repeated key makes Add
            // throw.
            foreach(string token in formString.Split('&'))
            {
                string tokenTrimmed = token.Trim();

                int equalSignIndex = tokenTrimmed.IndexOf('=');

                if(equalSignIndex >= 0)
                    values.Add(tokenTrimmed.Substring(0, equalSignIndex), tokenTrimmed.Substring(equalSignIndex + 1));
            }

            return verified;
        }

        private string GetPaypalUrl()
        {
            // Checkout, confirmation fetches and notification checks all go to the same endpoint;
            // the cmd value selects the operation. The "gatewayUrl" setting replaces either address.
            return this.gatewayUrl ?? (this.useSandBox ? "https://www.sandbox.paypal.com/us/cgi-bin/webscr" : "https://www.paypal.com/us/cgi-bin/webscr");
        }
    }
}
