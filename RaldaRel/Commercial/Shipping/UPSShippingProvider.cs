/*
 * Fetches live shipping rates from the UPS XML Rating service and turns them into shipping methods
 * sorted by price. Initialize must run first: it reads credentials, the ship-from location, fee,
 * markup and enabled service names from configuration. GetShippingMethods calls GetResponseXml,
 * which fills two XML templates with escaped settings plus the package's destination and weight,
 * posts them to the address chosen by GetUrl and returns the raw reply. Each RatedShipment in the
 * reply is mapped through the codeName table, kept only if its name is enabled, then priced with
 * fee and markup and sorted with CompareMethod. Any exception inside GetShippingMethods is passed
 * to an Enterprise Library exception policy instead of propagating directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Xml.Linq;
using System.Configuration.Provider;
using System.Collections.Specialized;

using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Shipping;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace RaldaRel.Commercial.Shipping
{
    /// <summary>
    /// Shipping methods are identified by their display names from codeName, not by UPS service
    /// codes: enabledMethods holds names, and each returned ShippingMethod carries the name for the
    /// code UPS sent.
    /// </summary>
    public class UPSShippingProvider : ShippingProvider
    {
        //https://wwwcie.ups.com/ups.app/xml/Rate
        //https://onlinetools.ups.com/ups.app/xml/Rate
        private static readonly Dictionary<string, string> codeName = new Dictionary<string, string>()
        {
             { "01", "UPS Next Day Air" },
             { "02", "UPS Second Day Air" },
             { "03", "UPS Ground" },
             { "07", "UPS Worldwide Express" },
             { "08", "UPS Worldwide Expedited" },
             { "11", "UPS Standard" },
             { "12", "UPS Three-Day Select" },
             { "13", "UPS Next Day Air Saver" },
             { "14", "UPS Next Day Air Early A.M." },
             { "54", "UPS Worldwide Express Plus" },
             { "59", "UPS Second Day Air A.M." },
             { "65", "UPS Saver" }
        };

        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "UPSShippingProvider";
            }
            base.Initialize(name, config);

            // A missing or unparsable "enabled" or "useProduction" value leaves the flag false.
            // "gatewayUrl" is read even when the provider is disabled.
            bool.TryParse(config["enabled"], out this.enabled);
            bool.TryParse(config["useProduction"], out this.useProduction);
            this.gatewayUrl = config["gatewayUrl"];

            // The required settings are checked only when the provider is enabled; any that is
            // null or empty stops initialization with a ProviderException.
            if (this.enabled)
            {
                this.accessKey = config["accessKey"];
                if (string.IsNullOrEmpty(this.accessKey))
                {
                    throw new ProviderException("Access Key is empty");
                }

                this.userId = config["userId"];
                if (string.IsNullOrEmpty(this.userId))
                {
                    throw new ProviderException("User ID is empty");
                }

                this.password = config["password"];
                if (string.IsNullOrEmpty(this.password))
                {
                    throw new ProviderException("Password is empty");
                }

                this.shipFromPostalCode = config["shipFromPostalCode"];
                if (string.IsNullOrEmpty(this.shipFromPostalCode))
                {
                    throw new ProviderException("Ship From Postal Code is empty");
                }

                this.shipFromCountryCode = config["shipFromCountryCode"];
                if (string.IsNullOrEmpty(this.shipFromCountryCode))
                {
                    throw new ProviderException("Ship From Country Code is empty");
                }

                // A missing or unparsable handling fee or markup becomes 0, not an error. Both are
                // written with a decimal point whatever the culture.
                decimal.TryParse(config["handlingFee"], NumberStyles.Number, CultureInfo.InvariantCulture, out this.handlingFee);
                decimal.TryParse(config["markupPercentage"], NumberStyles.Number, CultureInfo.InvariantCulture, out this.markupPercentage);

                // The list is split on commas only, and entries are later compared exactly with
                // codeName values, so a space after a comma stays part of the name. For example,
                // "UPS Ground, UPS Saver" enables only UPS Ground.
                this.enabledMethods = config["enabledShippingMethods"] == null ? new string[] { } : config["enabledShippingMethods"].Split(',');
            }
        }

        public override string Name
        {
            get { return "UPS Realtime Rates"; }
        }

        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            // The keys added here are the ones Initialize reads from config.
            List<ProviderAttribute> attributes = base.GetConfigurationSettings();
            attributes.Add(new ProviderAttribute("useProduction", "Send to Production Server", ConfigurationValueType.Boolean));
            attributes.Add(new ProviderAttribute("accessKey", "Access Key", ConfigurationValueType.String, true));
            attributes.Add(new ProviderAttribute("userId", "User ID", ConfigurationValueType.String, true));
            attributes.Add(new ProviderAttribute("password", "Password", ConfigurationValueType.Password, true));
            attributes.Add(new ProviderAttribute("shipFromPostalCode", "Ship From Postcal Code", ConfigurationValueType.String, true));
            attributes.Add(new ProviderAttribute("shipFromCountryCode", "Ship From Country Code", ConfigurationValueType.String, true));

            attributes.Add(new ProviderAttribute("handlingFee", "Handling Fee (e.g. 4.00) ", ConfigurationValueType.String));
            attributes.Add(new ProviderAttribute("markupPercentage", "Markup Percentage (e.g. 10)", ConfigurationValueType.String));

            attributes.Add(new ProviderAttribute("enabledShippingMethods", "Enabled Shipping Services", ConfigurationValueType.ShippingMethodConfig));

            return attributes;
        }

        /// <summary>
        /// Returns every name in codeName, whether enabled or not, sorted alphabetically.
        /// </summary>
        public List<string> GetAllShippingMethodNames()
        {
            //while sending rate requests, UPS Envelopes are not supported
            var result = codeName.Values.ToList();
            result.Sort();
            return result;
        }


        /// <summary>
        /// Lists only the enabled names, each with a price of 20; nothing is sent to UPS.
        /// </summary>
        public override List<ShippingMethod> GetAllShippingMethods()
        {
            //while sending rate requests, UPS Envelopes are not supported
            return codeName.Values.Where(m => enabledMethods.Contains(m)).Select(m => new ShippingMethod(m, 20)).ToList();
        }

        public override List<ShippingMethod> GetShippingMethods(ShippingPackage package)
        {
            var result = new List<ShippingMethod>();
            try
            {
                var responseXml = GetResponseXml(package);
                XDocument doc = XDocument.Load(new StringReader(responseXml));

                // Single throws if the reply has no ResponseStatusCode or more than one. That
                // exception, like every other in this block, goes to the catch below.
                if(doc.Descendants("ResponseStatusCode").Single().Value != "1")
                {
                    var errors = doc.Descendants("Error").Select(error => 
                        new { ErrorCode = error.Descendants("ErrorCode").Single().Value, ErrorDescription = error.Descendants("ErrorDescription").Single().Value });
                    var message = new StringBuilder();
                    foreach(var e in errors)
                    {
                        //we should encourage merchants to set up shipping addresses in their hosting account
                        if(e.ErrorCode == "111210")
                        {
                            return result;
                        }
                        message.AppendFormat("ErrorCode: {0} Description {1}, ", e.ErrorCode, e.ErrorDescription);
                    }
                    // Every other error is collected into one message and thrown, so it reaches
                    // the exception policy instead of the caller.
                    throw new ApplicationException(message.ToString());
                }

                var shippingMethods = doc.Descendants("RatedShipment").Select(shipment =>
                    new { Code = shipment.Element("Service").Element("Code").Value, Price = shipment.Element("TotalCharges").Element("MonetaryValue").Value });
                foreach (var shippingMethod in shippingMethods)
                {
                    // A service code missing from codeName is skipped.
                    if (codeName.ContainsKey(shippingMethod.Code) && enabledMethods.Contains(codeName[shippingMethod.Code]))
                    {
                        var price = decimal.Parse(shippingMethod.Price, CultureInfo.InvariantCulture);
                        result.Add(new ShippingMethod(codeName[shippingMethod.Code], Utils.Round(price + handlingFee + (price * markupPercentage / 100))));
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionPolicy.HandleException(ex, "Unhandled Policy");
            }
            //sort the returned result by price from low to high
            result.Sort(CompareMethod);
            return result;
        }

        //UPS XML rate request format reference:
        //http://www.ups.com/gec/techdocs/pdf/rate_xml_user_guide.pdf
        private const string headerFormat = "<?xml version=\"1.0\"?>\n<AccessRequest xml:lang=\"en-US\">\n<AccessLicenseNumber>{0}</AccessLicenseNumber><UserId>{1}</UserId><Password>{2}</Password></AccessRequest>";
        /// <summary>
        /// The header and this request are appended into one body. {0} and {1} take the ship-from
        /// postal and country codes, {2} and {3} the destination, and {4} the weight. RequestOption
        /// "shop" lets the reply carry several RatedShipment elements, which GetShippingMethods
        /// loops over.
        /// </summary>
        private const string xmlFormat = "<?xml version=\"1.0\"?>\n<RatingServiceSelectionRequest xml:lang=\"en-US\">"
+ @"<Request>"
+   @"<TransactionReference>"
+       @"<CustomerContext>Rating and Service</CustomerContext>"
+       @"<XpciVersion>1.0001</XpciVersion>"
+   @"</TransactionReference>"
+   @"<RequestAction>Rate</RequestAction>"
+   @"<RequestOption>shop</RequestOption>"
+ @"</Request>"
+ @"<PickupType>"
+     @"<Code>03</Code>" //03 - Drop Off at UPS, 01 - Daily Pickup
+ @"</PickupType>"
+ @"<Shipment>"
+     @"<Shipper>"
+         @"<Address>"
+             @"<PostalCode>{0}</PostalCode>"
+             @"<CountryCode>{1}</CountryCode>"
+         @"</Address>"
+     @"</Shipper>"
+     @"<ShipTo>"
+         @"<Address>"
+             @"<PostalCode>{2}</PostalCode>"
+             @"<CountryCode>{3}</CountryCode>"
+         @"</Address>"
+     @"</ShipTo>"
+     @"<Package>"
+         @"<PackagingType>"
+             @"<Code>02</Code>"
+             @"<Description>My Package</Description>"
+         @"</PackagingType>"
+         @"<Description>Rate Shopping</Description>"
+         @"<PackageWeight>"
+             @"<Weight>{4}</Weight>"
+         @"</PackageWeight>"
+     @"</Package>"
+     @"<ShipmentServiceOptions/>"
+ @"</Shipment>"
+ @"</RatingServiceSelectionRequest>";

        private string GetResponseXml(ShippingPackage package)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GetUrl());
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            //Ensure weight always be greater than 0.1
            decimal weight = Math.Max((decimal)package.Weight, (decimal)0.1);

            ASCIIEncoding ascii = new ASCIIEncoding();

            StringBuilder strg = new StringBuilder();
            // Every configured and package value is escaped first, so characters such as &, < or "
            // in a password or postal code cannot break the XML.
            strg.AppendFormat(headerFormat, EscapeXml(accessKey), EscapeXml(userId), EscapeXml(password));
            strg.AppendFormat(xmlFormat, EscapeXml(shipFromPostalCode), EscapeXml(shipFromCountryCode), EscapeXml(package.ToZipcode), EscapeXml(package.ToCountryCode), weight.ToString(CultureInfo.InvariantCulture));

            // ASCII encoding turns any character outside ASCII into '?'. ContentLength must be the
            // byte count and must be set before the request stream is written.
            byte[] byte1 = ascii.GetBytes(strg.ToString());
            request.ContentLength = byte1.Length;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(byte1, 0, byte1.Length);
            }
            string responseXml = null;
            // GetResponse throws a WebException for HTTP error statuses; GetShippingMethods
            // catches it.
            HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();

            using (var reader = new StreamReader(httpWebResponse.GetResponseStream()))
            {
                responseXml = reader.ReadToEnd();
            }

            return responseXml;
        }

        private static string EscapeXml(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }

        private string GetUrl()
        {
            // Requests go to the testing server unless useProduction is true; the "gatewayUrl" setting replaces
            // either address.
            if (gatewayUrl != null)
            {
                return gatewayUrl;
            }
            else if (!useProduction)
            {
                return testingUrl;
            }
            else
            {
                return productionUrl;
            }
        }


        // comparison of two shipping methods in price
        // e.m1 == e.m2 -------0
        // e.m1 > e.m2  -------1
        // e.m1 < e.m2 --------(-1)
        private static int CompareMethod(ShippingMethod m1, ShippingMethod m2)
        {
            // CompareMethod is passed to List.Sort in GetShippingMethods, so methods run from
            // cheapest to most expensive.
            if (m1.Price == m2.Price)
            {
                return 0;
            }
            else if (m1.Price > m2.Price)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// These two addresses are used only when gatewayUrl is not set.
        /// </summary>
        private const string productionUrl = "https://onlinetools.ups.com/ups.app/xml/Rate";
        private const string testingUrl = "https://wwwcie.ups.com/ups.app/xml/Rate";
        /// <summary>
        /// Defaults to false, so requests go to the testing server unless configuration says
        /// otherwise.
        /// </summary>
        private bool useProduction = false;
        private string gatewayUrl;
        private bool enabled = false;
        private string accessKey;
        private string userId;
        private string password;
        private string shipFromPostalCode;
        private string shipFromCountryCode;
        /// <summary>
        /// Both default to 0 when the setting is absent or unparsable, leaving the UPS charge
        /// unchanged.
        /// </summary>
        private decimal handlingFee;
        private decimal markupPercentage;
        /// <summary>
        /// Set only by Initialize when the provider is enabled; otherwise it stays null.
        /// </summary>
        private string[] enabledMethods;

    }

}
