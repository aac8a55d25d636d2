/*
 * Connects the store to the Google Checkout service through the GCheckout library. Initialize
 * reads the merchant credentials and the sandbox flag, and GetProvider builds a configured
 * instance for a host from that host's SQL-backed configuration section. PostCart sends the cart
 * and returns the URL to send the buyer to. Capture, Ship and Archive then act on the resulting
 * order, which is identified by order.CustomField. Every request uses the same merchantId,
 * merchantKey and useSandBox fields, so Initialize must run before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Xml;
using GCheckout;
using GCheckout.AutoGen;
using GCheckout.Checkout;
using GCheckout.OrderProcessing;
using GCheckout.Util;
using GarneRel.RaldaRel.Common;
using GarneRel.RaldaRel.Common.Configuration;
using GarneRel.RaldaRel.Common.Object;
using GarneRel.RaldaRel.Shipping;

namespace GarneRel.RaldaRel.Payment
{
    public class GooglePaymentProvider : RENBELIXProvider
    {
        /// <summary>
        /// Starts as true and is overwritten in Initialize, which falls back to true when the
        /// setting is missing or invalid.
        /// </summary>
        private bool useSandBox = true;
        /// <summary>
        /// Stays false unless the "enabled" setting parses as true. While false, empty credentials
        /// are accepted.
        /// </summary>
        private bool enabled = false;
        private string merchantId;
        private string merchantKey;
        /// <summary>
        /// Runs when ProvidersHelper.InstantiateProvider builds the provider from its settings'
        /// Parameters. An empty name is replaced with a default before it reaches the base class.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "GoogleCheckoutPaymentProvider";
            }

            base.Initialize(name, config);

            // A missing or unparseable useSandBox keeps the sandbox; Production needs "false".
            bool.TryParse(config["enabled"], out enabled); ;
            if (!bool.TryParse(config["useSandBox"], out useSandBox)) useSandBox = true;

            merchantId = config["merchantId"];
            // The credential checks apply only to an enabled provider. For example, enabled="true"
            // with no merchantId throws a ProviderException, while enabled="false" loads without
            // one.
            if (enabled && string.IsNullOrEmpty(merchantId))
            {
                throw new ProviderException("MerchantId is empty");
            }
            merchantKey = config["merchantKey"];
            if (enabled && string.IsNullOrEmpty(merchantKey))
            {
                throw new ProviderException("merchantKey is empty");
            }




        }
        /// <summary>
        /// Returns fixed text whatever name was passed to Initialize.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Google Check";
            }
        }
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }
        /// <summary>
        /// The keys match those read in Initialize. The merchant key is marked as a password value.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            List<ProviderAttribute> attributes = new List<ProviderAttribute>();
            attributes.Add(new ProviderAttribute("enabled", "Enabled", ConfigurationValueType.Bool));
            attributes.Add(new ProviderAttribute("useSandBox", "Use Sandbox", ConfigurationValueType.Bool));
            attributes.Add(new ProviderAttribute("merchantId", "Merchant ID", ConfigurationValueType.String));
            attributes.Add(new ProviderAttribute("merchantKey", "Merchant Key", ConfigurationValueType.Password));
            return attributes;
        }
        public static GooglePaymentProvider GetProvider()
        {
            return GetProvider(SiteNavigation.GetHost());
        }
        /// <summary>
        /// Returns null when the host has no googlePaymentServiceConfiguration section. Otherwise
        /// it takes the section's default provider entry and builds a new instance on every call.
        /// </summary>
        public static GooglePaymentProvider GetProvider(string host)
        {
            GooglePaymentServiceConfigurationSection section =
                                   (GooglePaymentServiceConfigurationSection)SqlConfigurationController.GetSection(host, "googlePaymentServiceConfiguration");
            if (null == section)
                return null;
            ProviderSettings providerSettings = section.Providers[section.DefaultProvider];
            // Adds the host to the settings so it reaches Initialize inside config.
            providerSettings.Parameters["host"] = host;
            GooglePaymentProvider provider = (GooglePaymentProvider)ProvidersHelper.InstantiateProvider(providerSettings, typeof(GooglePaymentProvider));

            return provider;
        }


        //Send/PostCart, Capture the Pay, Instruct the Delivery, Archive/Close
        public string PostCart(Cart cart,string userName)
        {
            
            // All prices added to this request are stated in USD.
            CheckoutShoppingCartRequest request = new CheckoutShoppingCartRequest(merchantId, merchantKey,
            useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production,
            "USD", 10);
            
            XmlDocument doc = new XmlDocument();
            XmlNode node;
            // Each cart line becomes one item: the name joins the product name and selection text
            // (for example "Shirt" and "Red L" give "Shirt Red L"), and the unit price is
            // FinalPrice. The sku and attributeIds nodes go with the item as its private data.
            foreach (CartItem item in cart.CartItems)
            {
                XmlNode skuNode = doc.CreateElement("sku");
                skuNode.InnerText = item.Product.SKU;
                node = doc.CreateElement("attributeIds");
                node.InnerText = item.AttributeValueIds;
                request.AddItem(item.Product.ProductName + " " + item.AttributeSelectionsText, item.Product.ShortDescription, (decimal)item.Product.FinalPrice, (int)item.Quantity, new XmlNode[] { skuNode, node });
            }

            // Tax is computed by the merchant calculation handler. The country rule covers all US
            // areas at a 0.0 rate.
            request.MerchantCalculatedTax = true;

            request.AddCountryTaxRule(USAreas.ALL, 0.0, true);

            // One restrictions object that allows every world area is used both as the allowed
            // areas and as the address filter for each shipping method.
            ShippingRestrictions restrictions = new ShippingRestrictions();
            restrictions.AddAllowedWorldArea();
            foreach (ShippingMethod method in ShippingService.GetAllShippingMethods(cart))
            {
                // Each shipping method's price for this cart is sent as its default cost.
                request.AddMerchantCalculatedShippingMethod(method.Name,(decimal)method.Price, restrictions, restrictions);
            }

            // This handler receives the service's calculation callbacks for the tax and shipping
            // set up above.
            request.MerchantCalculationsUrl = SiteNavigation.GoogleCheckoutMerchantCalculationHandler;
           
            
            // The user name travels as private order data so the order can later be tied to the
            // account.
            node = doc.CreateElement("username");
            node.InnerText = userName;
            request.AddMerchantPrivateDataNode(node);

            request.ContinueShoppingUrl = SiteNavigation.HomePage;
            request.EditCartUrl = SiteNavigation.CartPage;
            // On success the caller gets the URL to redirect the buyer to. On failure the full
            // response is attached to the thrown exception's Data.
            GCheckoutResponse response = request.Send();
            if (response.IsGood)
            {
                return response.RedirectUrl;
            }
            else
            {

                PaymentExecption exception = new PaymentExecption("Goolge Checkout exception");
                exception.Data.Add("ResponseXml", response.ResponseXml);
                exception.Data.Add("RedirectUrl", response.RedirectUrl);
                exception.Data.Add("IsGood", response.IsGood);
                exception.Data.Add("ErrorMessage", response.ErrorMessage);
                throw exception;
            }
        }

        /// <summary>
        /// Throws unless the order has an authorization transaction. A failed charge does not
        /// throw; it comes back as a transaction with Success false and the service's error
        /// message. The amount recorded is the whole OrderTotalAmount, and the transaction is
        /// returned without being stored here.
        /// </summary>
        public PaymentTransaction Capture(Order order)
        {
            PaymentTransaction authorizationTransaction = order.GetLastAuthorizationTransaction();
            if (null == authorizationTransaction)
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");

            EnvironmentType environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;
            ChargeOrderRequest request = new ChargeOrderRequest(
                merchantId,
                merchantKey,
                environment.ToString(),
               order.CustomField
            );

            GCheckoutResponse response = request.Send();

            PaymentTransaction transaction = new PaymentTransaction();
            transaction.PaymentGatewayType = PaymentGatewayType.GoogleCheckout;
            transaction.PaymentTransactionType = PaymentTransactionType.Charge;
            transaction.Amount = order.OrderTotalAmount;
            transaction.TransactionDate = DateTime.Now;
            transaction.Response = response.ResponseXml;
            transaction.Success = response.IsGood;
            // The response serial number is kept as the authorization code.
            transaction.AuthorizationCode = response.SerialNumber;
            transaction.Error = response.ErrorMessage;

            return transaction;
        }
        /// <summary>
        /// Sends one tracking request per ShipTracking and then a deliver request. The result
        /// reflects only the deliver request, because tracking responses are not checked.
        /// </summary>
        public bool Ship(Order order)
        {
            EnvironmentType environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;
            // With no tracking list the order is still marked delivered.
            if (null != order.ShipTrackings)
            {
                foreach (ShipTracking tracking in order.ShipTrackings)
                {

                    AddTrackingDataRequest request = new AddTrackingDataRequest(
                        merchantId,
                        merchantKey,
                        environment.ToString(),
                        order.CustomField,
                        tracking.Carrier.Name,
                        tracking.TrackingNumber
                    );

                    request.Send();
                }
            }


            DeliverOrderRequest deliverRequest = new DeliverOrderRequest(
                merchantId,
                merchantKey,
                environment.ToString(),
                order.CustomField,
                false
            );
            GCheckoutResponse response = deliverRequest.Send();


            return response.IsGood;
        }

        /// <summary>
        /// Returns whether the service accepted the archive request for the order.
        /// </summary>
        public bool Archive(Order order)
        {
            EnvironmentType environment = useSandBox ? EnvironmentType.Sandbox : EnvironmentType.Production;
            ArchiveOrderRequest request = new ArchiveOrderRequest(
                merchantId,
                merchantKey,
                environment.ToString(),
                order.CustomField
            );

            GCheckoutResponse response = request.Send();
            return response.IsGood;
        }
        

        

    }
}
