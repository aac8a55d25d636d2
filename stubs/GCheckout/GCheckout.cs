// Stand-in for the Google Checkout client library (GCheckout), written from what GooglePaymentProvider calls: a
// shopping-cart post and the order commands charge, add tracking data, deliver and archive. Each request is the
// XML document of Google Checkout's API (namespace http://checkout.google.com/schema/2), posted over HTTP with the
// merchant's id and key as basic authentication; the reply is read into a GCheckoutResponse. The server is the
// appSettings key "GCheckout.ServerUrl" when set, else Google's sandbox or production address.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GCheckout.Util;

namespace GCheckout
{
    public enum EnvironmentType { Sandbox, Production }

    /// <summary>A request to the Google Checkout server: its document and the API it is posted to.</summary>
    public abstract class GCheckoutRequest
    {
        internal static readonly XNamespace Schema = "http://checkout.google.com/schema/2";
        private readonly string merchantId, merchantKey, api;
        private readonly EnvironmentType environment;

        protected GCheckoutRequest(string merchantId, string merchantKey, EnvironmentType environment, string api)
        {
            this.merchantId = merchantId;
            this.merchantKey = merchantKey;
            this.environment = environment;
            this.api = api;
        }

        protected abstract XElement GetXml();

        /// <summary>Posts the request and reads the reply; an HTTP error's body is read as the reply.</summary>
        public GCheckoutResponse Send()
        {
            string server = ConfigurationManager.AppSettings["GCheckout.ServerUrl"]
                ?? (environment == EnvironmentType.Sandbox ? "https://sandbox.google.com/checkout/" : "https://checkout.google.com/");
            var client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(merchantId + ":" + merchantKey));
            client.Headers[HttpRequestHeader.ContentType] = "application/xml; charset=UTF-8";
            client.Headers[HttpRequestHeader.Accept] = "application/xml; charset=UTF-8";
            try
            {
                return new GCheckoutResponse(client.UploadString(server.TrimEnd('/') + "/api/checkout/v2/" + api + "/Merchant/" + merchantId, GetXml().ToString()));
            }
            catch (WebException e) when (e.Response != null)
            {
                using (var reader = new StreamReader(e.Response.GetResponseStream()))
                    return new GCheckoutResponse(reader.ReadToEnd());
            }
        }
    }
}

namespace GCheckout.Util
{
    /// <summary>A reply: a checkout redirect, a received request, or an error.</summary>
    public class GCheckoutResponse
    {
        public GCheckoutResponse(string responseXml)
        {
            ResponseXml = responseXml;
            try
            {
                XElement reply = XElement.Parse(responseXml);
                SerialNumber = (string)reply.Attribute("serial-number");
                RedirectUrl = (string)reply.Element(GCheckoutRequest.Schema + "redirect-url");
                ErrorMessage = (string)reply.Element(GCheckoutRequest.Schema + "error-message");
                IsGood = reply.Name.LocalName == "checkout-redirect" || reply.Name.LocalName == "request-received";
            }
            catch (XmlException e)
            {
                ErrorMessage = e.Message;
            }
        }

        public bool IsGood { get; private set; }
        public string RedirectUrl { get; private set; }
        public string ResponseXml { get; private set; }
        public string ErrorMessage { get; private set; }
        public string SerialNumber { get; private set; }
    }
}

namespace GCheckout.AutoGen
{
    public enum USAreas { CONTINENTAL_48, FULL_50_STATES, ALL }
}

namespace GCheckout.Checkout
{
    using GCheckout.AutoGen;

    /// <summary>Where a shipping method may go.</summary>
    public class ShippingRestrictions
    {
        private bool worldArea;

        /// <summary>
        /// Only the world area can be allowed here. The library's state, zip-pattern and
        /// country-area allowances and its exclusions have no counterpart.
        /// </summary>
        public void AddAllowedWorldArea()
        {
            worldArea = true;
        }

        internal XElement ToXml(string name)
        {
            return new XElement(GCheckoutRequest.Schema + name, new XElement(GCheckoutRequest.Schema + "allowed-areas",
                worldArea ? new XElement(GCheckoutRequest.Schema + "world-area") : null));
        }
    }

    /// <summary>Posts a shopping cart; the reply's redirect address is the buyer's checkout page.</summary>
    public class CheckoutShoppingCartRequest : GCheckoutRequest
    {
        private static readonly XNamespace g = Schema;
        private readonly string currency;
        private readonly int cartExpirationMinutes;
        private readonly List<XElement> items = new List<XElement>(), shippingMethods = new List<XElement>(), taxRules = new List<XElement>();
        private readonly List<XNode> merchantPrivateData = new List<XNode>();

        public CheckoutShoppingCartRequest(string merchantId, string merchantKey, EnvironmentType environment, string currency, int cartExpirationMinutes)
            : base(merchantId, merchantKey, environment, "merchantCheckout")
        {
            this.currency = currency;
            // Any value is kept, 0 included, and the cart always gets a good-until-date of now
            // plus these minutes. The GCheckout library reads 0 as a cart that does not expire and
            // then writes no expiration.
            this.cartExpirationMinutes = cartExpirationMinutes;
        }

        public bool MerchantCalculatedTax { get; set; }
        public string MerchantCalculationsUrl { get; set; }
        public string ContinueShoppingUrl { get; set; }
        public string EditCartUrl { get; set; }

        private XElement Price(string name, decimal amount)
        {
            return new XElement(g + name, new XAttribute("currency", currency), amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AddItem(string name, string description, decimal price, int quantity, params XmlNode[] privateItemData)
        {
            items.Add(new XElement(g + "item", new XElement(g + "item-name", name), new XElement(g + "item-description", description),
                Price("unit-price", price), new XElement(g + "quantity", quantity),
                new XElement(g + "merchant-private-item-data", privateItemData.Select(node => XElement.Parse(node.OuterXml)))));
        }

        public void AddCountryTaxRule(USAreas area, double rate, bool shippingTaxed)
        {
            taxRules.Add(new XElement(g + "default-tax-rule", new XElement(g + "shipping-taxed", shippingTaxed ? "true" : "false"),
                new XElement(g + "rate", rate.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new XElement(g + "tax-area", new XElement(g + "us-country-area", new XAttribute("country-area", area)))));
        }

        public void AddMerchantCalculatedShippingMethod(string name, decimal defaultCost, ShippingRestrictions restrictions, ShippingRestrictions addressFilters)
        {
            shippingMethods.Add(new XElement(g + "merchant-calculated-shipping", new XAttribute("name", name), Price("price", defaultCost),
                restrictions.ToXml("shipping-restrictions"), addressFilters.ToXml("address-filters")));
        }

        public void AddMerchantPrivateDataNode(XmlNode node)
        {
            merchantPrivateData.Add(XElement.Parse(node.OuterXml));
        }

        protected override XElement GetXml()
        {
            // edit-cart-url, continue-shopping-url and merchant-calculations-url are written as
            // empty elements when their properties are unset. The GCheckout library leaves unset
            // URLs out of the cart.
            return new XElement(g + "checkout-shopping-cart",
                new XElement(g + "shopping-cart",
                    new XElement(g + "cart-expiration", new XElement(g + "good-until-date", DateTime.UtcNow.AddMinutes(cartExpirationMinutes).ToString("yyyy-MM-ddTHH:mm:ssZ"))),
                    new XElement(g + "merchant-private-data", merchantPrivateData),
                    new XElement(g + "items", items)),
                new XElement(g + "checkout-flow-support", new XElement(g + "merchant-checkout-flow-support",
                    new XElement(g + "edit-cart-url", EditCartUrl),
                    new XElement(g + "continue-shopping-url", ContinueShoppingUrl),
                    new XElement(g + "tax-tables", new XAttribute("merchant-calculated", MerchantCalculatedTax ? "true" : "false"),
                        new XElement(g + "default-tax-table", new XElement(g + "tax-rules", taxRules))),
                    new XElement(g + "merchant-calculations", new XElement(g + "merchant-calculations-url", MerchantCalculationsUrl)),
                    new XElement(g + "shipping-methods", shippingMethods))));
        }
    }
}

namespace GCheckout.OrderProcessing
{
    /// <summary>A command on an order that Google Checkout holds, named by its Google order number.</summary>
    public abstract class OrderProcessingRequest : GCheckoutRequest
    {
        private readonly string googleOrderNumber, command;

        protected OrderProcessingRequest(string merchantId, string merchantKey, string environment, string googleOrderNumber, string command)
            : base(merchantId, merchantKey, (EnvironmentType)Enum.Parse(typeof(EnvironmentType), environment), "request")
        {
            this.googleOrderNumber = googleOrderNumber;
            this.command = command;
        }

        protected virtual IEnumerable<XElement> GetContent()
        {
            return Enumerable.Empty<XElement>();
        }

        protected override XElement GetXml()
        {
            return new XElement(Schema + command, new XAttribute("google-order-number", googleOrderNumber), GetContent());
        }
    }

    /// <summary>Charges the order's authorized amount.</summary>
    public class ChargeOrderRequest : OrderProcessingRequest
    {
        public ChargeOrderRequest(string merchantId, string merchantKey, string environment, string googleOrderNumber)
            : base(merchantId, merchantKey, environment, googleOrderNumber, "charge-order") { }
    }

    /// <summary>Adds a shipment's carrier and tracking number.</summary>
    public class AddTrackingDataRequest : OrderProcessingRequest
    {
        private readonly string carrier, trackingNumber;

        public AddTrackingDataRequest(string merchantId, string merchantKey, string environment, string googleOrderNumber, string carrier, string trackingNumber)
            : base(merchantId, merchantKey, environment, googleOrderNumber, "add-tracking-data")
        {
            this.carrier = carrier;
            this.trackingNumber = trackingNumber;
        }

        protected override IEnumerable<XElement> GetContent()
        {
            yield return new XElement(Schema + "tracking-data", new XElement(Schema + "carrier", carrier), new XElement(Schema + "tracking-number", trackingNumber));
        }
    }

    /// <summary>Marks the order delivered; Google mails the buyer when sendEmail is true.</summary>
    public class DeliverOrderRequest : OrderProcessingRequest
    {
        private readonly bool sendEmail;

        public DeliverOrderRequest(string merchantId, string merchantKey, string environment, string googleOrderNumber, bool sendEmail)
            : base(merchantId, merchantKey, environment, googleOrderNumber, "deliver-order")
        {
            this.sendEmail = sendEmail;
        }

        protected override IEnumerable<XElement> GetContent()
        {
            yield return new XElement(Schema + "send-email", sendEmail ? "true" : "false");
        }
    }

    /// <summary>Archives the order.</summary>
    public class ArchiveOrderRequest : OrderProcessingRequest
    {
        public ArchiveOrderRequest(string merchantId, string merchantKey, string environment, string googleOrderNumber)
            : base(merchantId, merchantKey, environment, googleOrderNumber, "archive-order") { }
    }
}
