/*
 * Quotes postal rates for a package by sending a GET request with an XML query string to the rate
 * service and turning the XML reply into priced shipping methods. Initialize must run first: it
 * reads the settings, and only when "enabled" is true does it check the sender fields and load the
 * fee, markup and enabled method names that GetAllShippingMethods and GetShippingMethods need.
 * GetShippingMethods picks the domestic or international request by the destination country, keeps
 * only enabled services and adds the handling fee and markup. It returns the methods sorted
 * cheapest first.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Shipping.RateAvailableServicesWebReference;
using RaldaRel.OpenSource.Shipping;
using Address = RaldaRel.Commercial.Shipping.RateAvailableServicesWebReference.Address;

using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace RaldaRel.Commercial.Shipping
{
	public class USPSShippingProvider : ShippingProvider
	{
		const string productionUrl = "http://production.shippingapis.com/ShippingAPI.dll";
		const string testingUrl = "http://testing.shippingapis.com/ShippingAPITest.dll";
		/// <summary>
		/// Placeholders are base URL, user ID, origin ZIP, destination ZIP, pounds and ounces; the
		/// string values arrive already escaped by EncodeRequestValue.
		/// </summary>
		const string domesticUrlFormat = "{0}?API=RateV3&XML=<RateV3Request USERID=\"{1}\"><Package ID=\"RENBELIX_Package\"><Service>ALL</Service><ZipOrigination>{2}</ZipOrigination><ZipDestination>{3}</ZipDestination><Pounds>{4}</Pounds><Ounces>{5}</Ounces><Container>RECTANGULAR</Container><Size>Regular</Size><Machinable>true</Machinable></Package></RateV3Request>";
		/// <summary>
		/// Placeholders are base URL, user ID, pounds, ounces and the destination country's name,
		/// not its code.
		/// </summary>
		const string internationalUrlFormat = "{0}?API=IntlRate&XML=<IntlRateRequest USERID=\"{1}\"><Package ID=\"RENBELIX_Package\"><Pounds>{2}</Pounds><Ounces>{3}</Ounces><MailType>Package</MailType><Country>{4}</Country></Package></IntlRateRequest>";

		bool useProduction;
		string gatewayUrl;

		/// <summary>
		/// Read from the same "enabled" setting as the base class's own field, and it controls
		/// which other settings are loaded.
		/// </summary>
		bool enabled;
		String userId;
		string shipFromPostalCode;
		string shipFromCountryCode;
		decimal handlingFee;
		decimal markupPercentage;
		string[] enabledMethods;

		/// <summary>
		/// Shared by every instance; these fixed prices are what GetAllShippingMethods returns,
		/// while GetShippingMethods uses live rates instead.
		/// </summary>
		static readonly List<ShippingMethod> allShippingMethods = new List<ShippingMethod>
		{
			new ShippingMethod("First-Class", 4M),
			new ShippingMethod("Priority Mail", 6M),
			new ShippingMethod("Priority Mail Flat-Rate Box", 10M),
			new ShippingMethod("Priority Mail Flat-Rate Envelope", 10M),
			new ShippingMethod("Express Mail", 20M),
			new ShippingMethod("Express Mail PO to PO", 20M),
			new ShippingMethod("Express Mail Flat-Rate Envelope", 20M),
			new ShippingMethod("Parcel Post", 4M),
			new ShippingMethod("Bound Printed Matter", 7M),
			new ShippingMethod("Media Mail", 6M),
			new ShippingMethod("Library", 5M),
			new ShippingMethod("First-Class Mail International", 10M),
			new ShippingMethod("Priority Mail International", 20M),
			new ShippingMethod("Priority Mail International Flat Rate Box", 25M),
			new ShippingMethod("Priority Mail International Flat Rate Envelope", 10M),
			new ShippingMethod("Express Mail International (EMS)", 25M),
			new ShippingMethod("Express Mail International (EMS) Flat Rate Envelope", 25M),
			new ShippingMethod("Global Express Guaranteed", 50M),
		};

		public override void Initialize(string name, NameValueCollection config)
		{
			if (string.IsNullOrEmpty(name))
			{
				name = "USPSShippingProvider";
			}
			base.Initialize(name, config);

			// TryParse leaves false when the value is missing or not "true"/"false", so the
			// provider stays disabled by default.
			bool.TryParse(config["enabled"], out enabled);
			bool.TryParse(config["useProduction"], out useProduction);
			gatewayUrl = config["gatewayUrl"];

			if (enabled)
			{
				userId = config["userId"];
				if (string.IsNullOrEmpty(userId))
				{
					throw new ProviderException("User ID is empty");
				}
				shipFromPostalCode = config["shipFromPostalCode"];
				if (string.IsNullOrEmpty(shipFromPostalCode))
				{
					throw new ProviderException("Ship From Postal Code is empty");
				}
				shipFromCountryCode = config["shipFromCountryCode"];
				if (string.IsNullOrEmpty(shipFromCountryCode))
				{
					throw new ProviderException("Ship From Country Code is empty");
				}
				// A missing or unparsable fee or markup becomes 0; the invariant culture means
				// "4.00" parses whatever the server's culture.
				decimal.TryParse(config["handlingFee"], NumberStyles.Number, CultureInfo.InvariantCulture, out handlingFee);
				decimal.TryParse(config["markupPercentage"], NumberStyles.Number, CultureInfo.InvariantCulture, out markupPercentage);
				// Names are split on commas without trimming, so "Media Mail, Library" stores "
				// Library" and that method never matches.
				enabledMethods = config["enabledShippingMethods"] == null ? new string[0] : config["enabledShippingMethods"].Split(',');
			}
		}

		/// <summary>
		/// Fixed, whatever name was passed to Initialize.
		/// </summary>
		public override string Name { get { return "USPS Realtime Rates"; } }

		public override List<ProviderAttribute> GetConfigurationSettings()
		{
			List<ProviderAttribute> settings = base.GetConfigurationSettings();
			settings.Add(new ProviderAttribute("useProduction", "Send to Production Server", ConfigurationValueType.Boolean));
			settings.Add(new ProviderAttribute("userId", "User ID", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("shipFromPostalCode", "Ship From Postcal Code", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("shipFromCountryCode", "Ship From Country Code", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("handlingFee", "Handling Fee (e.g. 4.00) ", ConfigurationValueType.String));
			settings.Add(new ProviderAttribute("markupPercentage", "Markup Percentage (e.g. 10)", ConfigurationValueType.String));
			settings.Add(new ProviderAttribute("enabledShippingMethods", "Enabled Shipping Services", ConfigurationValueType.ShippingMethodConfig));
			return settings;
		}

		/// <summary>
		/// Every known name, enabled or not, in alphabetical order.
		/// </summary>
		public List<string> GetAllShippingMethodNames()
		{
			List<string> list = (from m in allShippingMethods select m.Name).ToList();
			list.Sort();
			return list;
		}

		public override List<ShippingMethod> GetAllShippingMethods()
		{
			return (from m in allShippingMethods where enabledMethods.Contains(m.Name) select m).ToList();
		}

		public override List<ShippingMethod> GetShippingMethods(ShippingPackage package)
		{
			List<ShippingMethod> list = new List<ShippingMethod>();
			try
			{
				// The weight times 16 is rounded to a whole number of ounces, with at least 1: 2.3
				// gives 36.8, then 37, sent as 2 pounds 5 ounces; 0.01 gives 0, raised to 1 ounce.
				var pounds = Math.Max(Convert.ToInt32(package.Weight * 16), 1);
				var pound = pounds / 16;
				var ounce = pounds % 16;
				string url = IsDomestic(package) ? string.Format(domesticUrlFormat, GetUrl(), EncodeRequestValue(userId), EncodeRequestValue(shipFromPostalCode), EncodeRequestValue(package.ToZipcode), pound.ToString(), ounce.ToString())
					: string.Format(internationalUrlFormat, GetUrl(), EncodeRequestValue(userId), pound.ToString(), ounce.ToString(), EncodeRequestValue(Country.GetFromCodeISO3166(package.ToCountryCode).Name));
				string body = new WebClient().DownloadString(url);
				XDocument xml = XDocument.Load(new StringReader(body));
				// Any Error element in the reply becomes one exception listing each description;
				// Single throws if an Error does not have exactly one Description.
				if (xml.Descendants("Error").Count() > 0)
				{
					var errors = from error in xml.Descendants("Error")
					             select new {Description = error.Descendants("Description").Single().Value };
					StringBuilder sb = new StringBuilder();
					foreach (var error in errors)
					{
						sb.AppendFormat("Error: {0}, ", error.Description);
					}
					throw new ApplicationException(sb.ToString());
				}

				var postage = "Postage";
				var serviceName = "MailService";
				var rateName = "Rate";
				// The international reply uses different element names for the service entry, its
				// name and its price.
				if (!IsDomestic(package))
				{
					postage = "Service";
					serviceName = "SvcDescription";
					rateName = "Postage";
				}

				// A service entry missing the name or price element makes Value throw, which ends
				// the loop in the catch below.
				var methods = from postages in xml.Descendants(postage)
				              select new { Name = postages.Element(serviceName).Value, Price = postages.Element(rateName).Value };
				foreach (var method in methods)
				{
					// Only services whose returned name exactly equals a configured name are
					// offered.
					if (enabledMethods.Contains(method.Name))
					{
						// The service writes the price with a decimal point whatever the server's culture.
						decimal price = decimal.Parse(method.Price, CultureInfo.InvariantCulture);
						// Markup applies to the carrier price only: price 10, fee 2 and markup 10
						// give 10 + 2 + 1 = 13 before Utils.Round.
						list.Add(new ShippingMethod(method.Name, Utils.Round(price + handlingFee + price * markupPercentage / 100)));
					}
				}
			}
			catch (Exception ex)
			{
				// The bool HandleException returns is not used, so once the call returns the
				// method sorts and returns whatever methods were added so far, possibly none.
				ExceptionPolicy.HandleException(ex, "Unhandled Policy");
			}
			list.Sort(CompareMethod);
			return list;
		}

		private bool IsDomestic(ShippingPackage package)
		{
			return package.ToCountryCode.Equals("US", StringComparison.OrdinalIgnoreCase);
		}

		private static string EncodeRequestValue(string value)
		{
			// The value sits inside XML that sits inside a query string, so it is XML-escaped
			// first, then URL-escaped: "A&B" becomes "A&amp;B", then "A%26amp%3BB".
			return Uri.EscapeDataString(SecurityElement.Escape(value ?? string.Empty));
		}

		string GetUrl()
		{
			// The "gatewayUrl" setting replaces either address.
			return gatewayUrl ?? (useProduction ? productionUrl : testingUrl);
		}

		static int CompareMethod(ShippingMethod m1, ShippingMethod m2)
		{
			// Orders by ascending price; List.Sort is not stable, so methods with equal prices may
			// come back in either order.
			return m1.Price == m2.Price ? 0 : (m1.Price > m2.Price ? 1 : -1);
		}
	}
}
