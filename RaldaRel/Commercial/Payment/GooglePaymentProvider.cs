/*
 * Wraps the GCheckout merchant API as a configurable payment provider. Initialize reads the
 * enabled flag, sandbox choice, merchant credentials and login flag, and the static GetProvider
 * overloads build an instance from the host's site configuration section. PostCart turns a cart
 * into a checkout request and returns the redirect URL Google gives back. Capture, Ship and
 * Archive then act on an existing Google order whose number is read from order.CustomField. All
 * four use the credentials and environment stored by Initialize, so an instance must be
 * initialized before any of them runs.
 */
using System;
using System.Configuration.Provider;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using System.Web.Configuration;
using RaldaRel.OpenSource.Core;
using GCheckout;
using GCheckout.Checkout;
using GCheckout.OrderProcessing;
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Shipping;

namespace RaldaRel.Commercial.Payment
{
    /// <summary>
    /// Payment provider for GooglePayment service
    /// </summary>
    public class GooglePaymentProvider : RENBELIXProvider
    {
        /// <summary>
        /// Stays false unless the "enabled" setting parses as true; while false, Initialize skips
        /// everything else, so the merchant fields stay null and useSandBox keeps its default.
        /// </summary>
        private bool enabled = false;
        private bool requireLogin = false;
        /// <summary>
        /// Chooses EnvironmentType.Sandbox over Production in every request this class sends.
        /// </summary>
        private bool useSandBox = true;

        /// <summary>
        /// Both credentials are passed to every GCheckout request made by PostCart, Capture, Ship
        /// and Archive.
        /// </summary>
        private string merchantId;
        private string merchantKey;

        /// <summary>
        /// Initialize provider
        /// </summary>
        /// <param name="name"></param>
        /// <param name="config"></param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Falls back to a fixed name so base.Initialize, which needs a name, can still run.
            if (string.IsNullOrEmpty(name))
            {
                name = "GoogleCheckoutPaymentProvider";
            }

            base.Initialize(name, config);
            // bool.TryParse leaves false on a missing or unparsable value, so only "true" in any
            // letter case enables the provider.
            bool.TryParse(config["enabled"], out enabled);

            if (enabled)
            {
                // A missing or malformed "useSandBox" keeps the sandbox default.
                if (!bool.TryParse(config["useSandBox"], out useSandBox)) useSandBox = true;

                merchantId = config["merchantId"];
                // An enabled provider with no merchant ID, or with no key below, fails to load
                // with a ProviderException.
                if (enabled && string.IsNullOrEmpty(merchantId))
                {
                    throw new ProviderException("MerchantId is empty");
                }

                merchantKey = config["merchantKey"];
                if (enabled && string.IsNullOrEmpty(merchantKey))
                {
                    throw new ProviderException("merchantKey is empty");
                }

                // Like enabled, a missing or malformed value leaves this false.
                bool.TryParse(config["requireLogin"], out requireLogin);
            }
        }

        /// <summary>
        /// Provider name
        /// </summary>
        public override string Name
        {
            // Always returns this fixed text, whatever name was passed to Initialize.
            get { return "Google Check"; }
        }

        /// <summary>
        /// Status of google check provider
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
        }

        /// <summary>
        /// Customers require to login
        /// </summary>
        public bool RequireLogin
        {
            get { return requireLogin; }
        }

        /// <summary>
        /// Get google configuration
        /// </summary>
        /// <returns></returns>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            List<ProviderAttribute> configurationSettings = new List<ProviderAttribute>();

            // These keys match the config keys read by Initialize, so renaming one here must be
            // mirrored there.
            configurationSettings.Add(new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Boolean));
            configurationSettings.Add(new ProviderAttribute("useSandBox", "Use Sandbox", ConfigurationValueType.Boolean));
            configurationSettings.Add(new ProviderAttribute("merchantId", "Merchant ID", ConfigurationValueType.String, true));
            configurationSettings.Add(new ProviderAttribute("merchantKey", "Merchant Key", ConfigurationValueType.Password, true));
            configurationSettings.Add(new ProviderAttribute("requireLogin", "Require Login", ConfigurationValueType.Boolean));

            return configurationSettings;
        }

        /// <summary>
        /// Get google payment service provider for the host
        /// </summary>
        /// <returns></returns>
        public static GooglePaymentProvider GetProvider()
        {
            // Uses the host from SiteNavigation.GetHost, then defers to the overload below.
            string host = SiteNavigation.GetHost();
            return GetProvider(host);
        }

        /// <summary>
        /// Get google payment service provider for the host
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static GooglePaymentProvider GetProvider(string host)
        {
            GooglePaymentServiceConfigurationSection config = (GooglePaymentServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, GooglePaymentServiceConfigurationSection.SectionName);
            // A host with no Google payment section gets null, so callers must check before use.
            if (config == null)
            {
                return null;
            }

            // Writes the host into the default provider's parameters, which ProvidersHelper hands
            // to Initialize as the config collection.
            ProviderSettings setings = config.Providers[config.DefaultProvider];
            setings.Parameters["host"] = host;

            GooglePaymentProvider provider = (GooglePaymentProvider)ProvidersHelper.InstantiateProvider(setings, typeof(GooglePaymentProvider));

            return provider;
        }

        #region IPayment Members

        /// <summary>
        /// Serialize cart to xml to post to Google
        /// </summary>
        /// <param name="cart"></param>
        /// <returns></returns>
        public string PostCart(Cart cart, string userName)
        {
            ///Post the payment,receive a redirecturl
            CheckoutShoppingCartRequest request = new CheckoutShoppingCartRequest(
                merchantId, 
                merchantKey, 
                useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production,
                "USD",
                10);

            // Serves only as a factory for the custom XML nodes attached to each cart item and the
            // private data node.
            XmlDocument doc = new XmlDocument();

            foreach (CartItem item in cart.CartItems)
            {
                XmlNode sku = doc.CreateElement("sku");
                // Items without a Product are attribute-only entries, sent with their SKU and
                // attribute ids but no shipping data.
                if (item.Product == null)
                {
                    //attribute product
                    sku.InnerText = item.SKU;
                    
                    XmlNode attributesNode = doc.CreateElement("attributeIds");
                    attributesNode.InnerText = item.AttributeValueIds;

                    string attributeName = ComConstant.Reserved.GetFriendlySKUName(item.SKU);

                // The price comes from Decimal.Parse(item.CustomField), which throws if that field
                // is empty or not a number; for a friendly name "Gift" and ids "3,5" the
                // description would read "Gift (3,5)".
                request.AddItem(attributeName, string.Format("{0} ({1})", attributeName, item.AttributeValueIds), Decimal.Parse(item.CustomField), item.Quantity, sku, attributesNode);
                    continue;
                }

                // Product items carry shipping details (download flag, ship type, weight and
                // dimensions) as extra nodes for later merchant calculations.
                sku.InnerText = item.Product.SKU;

                XmlNode attributes = doc.CreateElement("attributeIds");
                attributes.InnerText = item.AttributeValueIds;

                XmlNode isDownloadable = doc.CreateElement("isDownloadable");
                isDownloadable.InnerText = item.Product.ShipType.IsDownloadable.ToString();

                XmlNode shippingType = doc.CreateElement("shippingType");
                shippingType.InnerText = item.Product.ShipType.Type;

                XmlNode weight = doc.CreateElement("weight");
                // Missing measurements are sent as 0 rather than omitted, so weight null becomes
                // "0".
                weight.InnerText = (item.Product.Weight ?? 0).ToString();

                XmlNode width = doc.CreateElement("width");
                width.InnerText = (item.Product.Width ?? 0).ToString();

                XmlNode height = doc.CreateElement("height");
                height.InnerText = (item.Product.Height ?? 0).ToString();

                XmlNode length = doc.CreateElement("length");
                length.InnerText = (item.Product.Length ?? 0).ToString();

                ///add item
                request.AddItem(
                    item.Product.ProductName + " " + item.AttributeSelectionsText,
                    item.Product.ShortDescription == null ? String.Empty : item.Product.ShortDescription,
                    item.UnitPrice, item.Quantity,
                        sku, attributes, isDownloadable, shippingType,
                        weight, width, height, length);
                }

            // Tax is left to the merchant calculation callback; the country rule adds a zero rate
            // for all US areas.
            request.MerchantCalculatedTax = true;
            request.AddCountryTaxRule(GCheckout.AutoGen.USAreas.ALL, 0, true);
            
            ///set shipping restrictions
            ShippingRestrictions shippingRestrictions = new ShippingRestrictions();
            // The one restriction set allows every world area and is passed as both restriction
            // arguments of each shipping method.
            shippingRestrictions.AddAllowedWorldArea();

            ///add shipping methods
            foreach (var method in ShippingService.GetAllShippingMethods(cart))
            {
                // Each method's price from ShippingService is its starting value; because the
                // methods are merchant-calculated, Google calls the handler URL set next to work
                // out final amounts.
                request.AddMerchantCalculatedShippingMethod(
                    method.Name, 
                    method.Price, 
                    shippingRestrictions, shippingRestrictions);
            }

            request.MerchantCalculationsUrl = ComSiteNavigation.GoogleCheckoutMerchantCalculationHandler;

            ///post user name in private merchant data
            XmlNode customNode = doc.CreateElement("username");
            customNode.InnerText = userName;
            request.AddMerchantPrivateDataNode(customNode);

            //redirect urls
            request.ContinueShoppingUrl = SiteNavigation.HomePage;
            request.EditCartUrl = SiteNavigation.CartPage;

            // Send posts the cart to Google; only a good response yields a redirect URL for the
            // browser.
            var response = request.Send();

            if (response.IsGood)
            {
                return response.RedirectUrl;
            }
            else
            {
                // A failed post throws, with the response XML, redirect URL, status and error
                // message kept in Data for logging.
                PaymentExecption exception = new PaymentExecption("Goolge Checkout exception");
                exception.Data.Add("ResponseXml", response.ResponseXml);
                exception.Data.Add("RedirectUrl", response.RedirectUrl);
                exception.Data.Add("IsGood", response.IsGood);
                exception.Data.Add("ErrorMessage", response.ErrorMessage);

                throw exception;
            }
        }

        /// <summary>
        /// Capture google authorized payment
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public PaymentTransaction Capture(Order order)
        {
            // Capture needs a prior authorization transaction on the order and throws without one.
            PaymentTransaction auth = order.GetLastAuthorizationTransaction();
            if (auth == null)
            {
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");
            }

            var environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;

            // The environment enum is passed by name, and order.CustomField supplies the Google
            // order number.
            ChargeOrderRequest request = new ChargeOrderRequest(merchantId, merchantKey, environment.ToString(), order.CustomField);
            var response = request.Send();


            // The transaction is built whether or not the charge succeeded, so callers must read
            // Success; Amount is always the full order total.
            PaymentTransaction transaction = new PaymentTransaction();
            transaction.PaymentGatewayType = PaymentGatewayType.Google_Checkout;
            transaction.PaymentTransactionType = PaymentTransactionType.Capture;
            transaction.Amount = order.OrderTotalAmount;
            transaction.TransactionDate = DateTime.Now;
            transaction.Response = response.ResponseXml;
            transaction.Success = response.IsGood;
            transaction.AuthorizationCode = response.SerialNumber;            
            transaction.Error = response.ErrorMessage;

            return transaction;
        }

        /// <summary>
        /// Ship order
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool Ship(Order order)
        {
            var environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;

            #region Add Tracking NO
            // Each tracking number goes out in its own request before delivery; those responses
            // are not checked, so a rejected tracking entry does not stop the delivery call.
            if (order.ShipTrackings != null)
            {
                foreach (var tracking in order.ShipTrackings)
                {
                    AddTrackingDataRequest tracksReq = new AddTrackingDataRequest(merchantId, merchantKey,
                        environment.ToString(), order.CustomField, tracking.Carrier.Name ,tracking.TrackingNumber);
                    var resp = tracksReq.Send();
                }
            }
            #endregion


            // Reports delivery of the order, and its response alone decides the return value.
            DeliverOrderRequest request = new DeliverOrderRequest(merchantId, merchantKey, environment.ToString(), order.CustomField , false);
            var response = request.Send();

            return response.IsGood;
        }

        /// <summary>
        /// Close order at Google wallet
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool Archive(Order order)
        {
            var environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;

            // Archive sends one request for the order and returns whether Google answered with a
            // good response.
            ArchiveOrderRequest request = new ArchiveOrderRequest(merchantId, merchantKey, environment.ToString(), order.CustomField);
            var response = request.Send();

            return response.IsGood;
        }
        #endregion        
    }
}
