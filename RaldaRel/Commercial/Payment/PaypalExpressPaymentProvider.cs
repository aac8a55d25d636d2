/*
 * Captures PayPal Express Checkout payments through PayPal's name-value API. Initialize reads the
 * API credentials and the endpoint choice from the provider's configuration, and GetProvider
 * builds an initialized instance from a site's configuration section. Capture looks up the order's
 * last authorization and posts a DoCapture request to the address GetApiUrl picks. It then turns
 * PayPal's reply, or a network failure, into a PaymentTransaction that it returns to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Payment
{
    /// <summary>
    /// Payment provider for PayPal Express Checkout: captures the payment that PayPal authorized at checkout, through
    /// PayPal's name-value API.
    /// </summary>
    public class PaypalExpressPaymentProvider : RENBELIXProvider
    {
        private bool useSandBox = true;
        private string apiUsername;
        private string apiPassword;
        private string apiSignature;
        private string gatewayUrl;

        /// <summary>
        /// Initialize provider
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize rejects an empty name, so a default name is supplied first.
            if (string.IsNullOrEmpty(name))
                name = "PaypalExpressPaymentProvider";

            base.Initialize(name, config);

            // A missing or unreadable value falls back to true, so only an explicit "false"
            // selects PayPal's live endpoint.
            if (!bool.TryParse(config["useSandBox"], out useSandBox)) useSandBox = true;
            apiUsername = config["apiUsername"];
            // Each of the three credentials must be present. An empty one stops initialization
            // with a ProviderException, so a misconfigured site fails when the provider is created
            // rather than at capture time.
            if (string.IsNullOrEmpty(apiUsername))
                throw new ProviderException("API Username is empty");
            apiPassword = config["apiPassword"];
            if (string.IsNullOrEmpty(apiPassword))
                throw new ProviderException("API Password is empty");
            apiSignature = config["apiSignature"];
            if (string.IsNullOrEmpty(apiSignature))
                throw new ProviderException("API Signature is empty");
            // Optional: left null when absent, which GetApiUrl treats as a request for the default
            // address.
            gatewayUrl = config["gatewayUrl"];
        }

        /// <summary>
        /// Provider name
        /// </summary>
        public override string Name
        {
            // This is a fixed display name, independent of the name passed to Initialize.
            get { return "PayPal Express Checkout"; }
        }

        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            // The three settings marked true are exactly the ones Initialize refuses when empty.
            // gatewayUrl is read by Initialize but is not offered here.
            return new List<ProviderAttribute>
            {
                new ProviderAttribute("useSandBox", "Use Sandbox", ConfigurationValueType.Boolean),
                new ProviderAttribute("apiUsername", "API Username", ConfigurationValueType.String, true),
                new ProviderAttribute("apiPassword", "API Password", ConfigurationValueType.Password, true),
                new ProviderAttribute("apiSignature", "API Signature", ConfigurationValueType.Password, true)
            };
        }

        /// <summary>
        /// Gets the PayPal Express provider of a site; null when the site has no paypalExpressPaymentServiceConfiguration section.
        /// </summary>
        public static PaypalExpressPaymentProvider GetProvider(string host)
        {
            // GetSection throws ConfigurationErrorsException when the host is not a configured
            // site, and returns null when the site has no such section.
            var config = (PaypalExpressPaymentServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, PaypalExpressPaymentServiceConfigurationSection.SectionName);
            if (config == null)
                return null;
            // InstantiateProvider creates the type named by the default provider's settings and
            // checks that it is a PaypalExpressPaymentProvider. It then calls Initialize with
            // those settings' parameters, so the credential checks run here.
            return (PaypalExpressPaymentProvider)ProvidersHelper.InstantiateProvider(config.Providers[config.DefaultProvider], typeof(PaypalExpressPaymentProvider));
        }

        /// <summary>
        /// Captures the order total against the order's last successful authorization, whose authorization code is
        /// PayPal's authorization id. A refused capture comes back as an unsuccessful transaction.
        /// </summary>
        public PaymentTransaction Capture(Order order)
        {
            // The capture needs the authorization id PayPal returned at checkout, which is held as
            // that transaction's authorization code.
            PaymentTransaction auth = order.GetLastAuthorizationTransaction();
            if (auth == null)
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");

            NameValueCollection form = new NameValueCollection();
            form.Add("METHOD", "DoCapture");
            form.Add("VERSION", "56.0");
            form.Add("USER", apiUsername);
            form.Add("PWD", apiPassword);
            form.Add("SIGNATURE", apiSignature);
            form.Add("AUTHORIZATIONID", auth.AuthorizationCode);
            // The total is rounded with Utils.Round and written with two decimals and a dot
            // whatever the thread's culture: 19.5 becomes "19.50".
            form.Add("AMT", Utils.Round(order.OrderTotalAmount).ToString("0.00", CultureInfo.InvariantCulture));
            form.Add("CURRENCYCODE", "USD");
            form.Add("COMPLETETYPE", "Complete");
            form.Add("INVNUM", order.OrderNumber);

            PaymentTransaction transaction = new PaymentTransaction();
            transaction.PaymentGatewayType = PaymentGatewayType.Paypal_Express_Checkout;
            transaction.PaymentTransactionType = PaymentTransactionType.Capture;
            // Amount records the unrounded order total, while AMT above carries the rounded one.
            transaction.Amount = order.OrderTotalAmount;
            transaction.TransactionDate = DateTime.Now;
            try
            {
                // PayPal answers with a URL-encoded name-value string, which ParseQueryString
                // decodes into fields.
                string reply = Encoding.ASCII.GetString(new WebClient().UploadValues(GetApiUrl(), form));
                NameValueCollection values = HttpUtility.ParseQueryString(reply);
                transaction.Response = values["ACK"];
                // Both Success and SuccessWithWarning count as captured. Any other ACK, or none,
                // gives an unsuccessful transaction, with PayPal's first long error message in
                // Error.
                transaction.Success = values["ACK"] == "Success" || values["ACK"] == "SuccessWithWarning";
                // The new transaction keeps the capture's own transaction id, not the
                // authorization id it was made against.
                transaction.AuthorizationCode = values["TRANSACTIONID"];
                transaction.Error = values["L_LONGMESSAGE0"];
                transaction.Debug = reply;
            }
            catch (WebException ex)
            {
                // Only network and HTTP failures are caught and returned as a failed capture; any
                // other exception reaches the caller.
                transaction.Success = false;
                transaction.Error = ex.Message;
            }
            return transaction;
        }

        /// <summary>
        /// useSandBox chooses between PayPal's sandbox and live name-value endpoints.
        /// </summary>
        private string GetApiUrl()
        {
            // The "gatewayUrl" setting replaces either address.
            return gatewayUrl ?? (useSandBox ? "https://api-3t.sandbox.paypal.com/nvp" : "https://api-3t.paypal.com/nvp");
        }
    }
}
