/*
 * Quotes FedEx shipping rates for one package through the RateAvailableServices SOAP service.
 * Initialize reads the account, origin and pricing settings, but checks them only when the
 * provider is enabled. GetShippingMethods builds a single request from those settings and from the
 * package's destination and weight. It keeps the rate of each returned service whose name is in
 * the enabled list, adds the handling fee and the markup, and sorts the results by price. Every
 * service name passes through StandardizeName, so the enabled list, GetAllShippingMethodNames and
 * the quotes all share one spelling.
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
	public class FedexShippingProvider : ShippingProvider
	{
		bool useProduction;
		string gatewayUrl;

		bool enabled;
		String userKey;
		string securityCode;
		string accountNumber;
		string meterNumber;
		string shipFromPostalCode;
		string shipFromCountryCode;
		/// <summary>
		/// Flat amount added to every quoted rate.
		/// </summary>
		decimal handlingFee;
		/// <summary>
		/// Percentage of the rate added on top, for example 10 for ten percent.
		/// </summary>
		decimal markupPercentage;
		/// <summary>
		/// Names in StandardizeName spelling, such as "FEDEX GROUND". They are matched exactly and
		/// case-sensitively with no trimming, so the configured list is comma-separated with no
		/// spaces around the commas.
		/// </summary>
		string[] enabledMethods;

		public override void Initialize(string name, NameValueCollection config)
		{
			if (string.IsNullOrEmpty(name))
			{
				name = "FedexShippingProvider";
			}
			base.Initialize(name, config);

			// A missing or unreadable value parses as false, which leaves the provider disabled,
			// and then none of the settings below are read or checked.
			bool.TryParse(config["enabled"], out enabled);
			bool.TryParse(config["useProduction"], out useProduction);
			gatewayUrl = config["gatewayUrl"];

			if (enabled)
			{
				userKey = config["userKey"];
				if (string.IsNullOrEmpty(userKey))
				{
					throw new ProviderException("User Key is empty");
				}
				securityCode = config["securityCode"];
				if (string.IsNullOrEmpty(securityCode))
				{
					throw new ProviderException("Security Code is empty");
				}
				accountNumber = config["accountNumber"];
				if (string.IsNullOrEmpty(accountNumber))
				{
					throw new ProviderException("Account Number is empty");
				}
				meterNumber = config["meterNumber"];
				if (string.IsNullOrEmpty(meterNumber))
				{
					throw new ProviderException("Meter Number is empty");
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
				// Parsed with the invariant culture, so a dot is the decimal separator. A missing
				// or unreadable value leaves 0, which adds nothing to rates.
				decimal.TryParse(config["handlingFee"], NumberStyles.Number, CultureInfo.InvariantCulture, out handlingFee);
				decimal.TryParse(config["markupPercentage"], NumberStyles.Number, CultureInfo.InvariantCulture, out markupPercentage);
				// When the setting is absent, the list is empty and no service is offered.
				enabledMethods = config["enabledShippingMethods"] == null ? new string[0] : config["enabledShippingMethods"].Split(',');
			}
		}

		public override string Name { get { return "Fedex Realtime Rates"; } }

		public override List<ProviderAttribute> GetConfigurationSettings()
		{
			List<ProviderAttribute> settings = base.GetConfigurationSettings();
			settings.Add(new ProviderAttribute("useProduction", "Send to Production Server", ConfigurationValueType.Boolean));
			settings.Add(new ProviderAttribute("userKey", "User Key", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("securityCode", "Security Code", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("accountNumber", "Account Number", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("meterNumber", "Meter Number", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("shipFromPostalCode", "Ship From Postcal Code", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("shipFromCountryCode", "Ship From Country Code", ConfigurationValueType.String, true));
			settings.Add(new ProviderAttribute("handlingFee", "Handling Fee (e.g. 4.00) ", ConfigurationValueType.String));
			settings.Add(new ProviderAttribute("markupPercentage", "Markup Percentage (e.g. 10)", ConfigurationValueType.String));
			settings.Add(new ProviderAttribute("enabledShippingMethods", "Enabled Shipping Services", ConfigurationValueType.ShippingMethodConfig));
			return settings;
		}

		/// <summary>
		/// Lists every service the proxy's ServiceType enum knows, sorted and in standardized
		/// spelling, whatever the enabled list holds.
		/// </summary>
		public List<string> GetAllShippingMethodNames()
		{
			List<string> list = new List<string>();
			foreach (var v in Enum.GetValues(typeof(ServiceType)))
			{
				list.Add(StandardizeName((ServiceType)v));
			}
			list.Sort();
			return list;
		}

		/// <summary>
		/// Unlike GetAllShippingMethodNames, this keeps only enabled services, in enum order, each
		/// at a fixed price of 10, and calls FedEx for nothing.
		/// </summary>
		public override List<ShippingMethod> GetAllShippingMethods()
		{
			List<ShippingMethod> list = new List<ShippingMethod>();
			foreach (var v in Enum.GetValues(typeof(ServiceType)))
			{
				string name = StandardizeName((ServiceType)v);
				if (enabledMethods.Contains(name))
				{
					list.Add(new ShippingMethod(name, 10M));
				}
			}
			return list;
		}

		public override List<ShippingMethod> GetShippingMethods(ShippingPackage package)
		{
			List<ShippingMethod> list = new List<ShippingMethod>();
			
			RateAvailableServicesRequest request = new RateAvailableServicesRequest();
			request.WebAuthenticationDetail = new WebAuthenticationDetail();
			request.WebAuthenticationDetail.UserCredential = new WebAuthenticationCredential();
			// The user key and security code from Initialize authenticate the request; the account
			// and meter numbers identify the client.
			request.WebAuthenticationDetail.UserCredential.Key = userKey;
			request.WebAuthenticationDetail.UserCredential.Password = securityCode;

			request.ClientDetail = new ClientDetail();
			request.ClientDetail.AccountNumber = accountNumber;
			request.ClientDetail.MeterNumber = meterNumber;

			request.TransactionDetail = new TransactionDetail();
			request.TransactionDetail.CustomerTransactionId = "Rate Available Request";

			// Rate available services request v2.0 requires the Version element to be set as follows
			request.Version = new VersionId();

			// origin
			request.Origin = new Address();
			// Only the postal code and country code locate the origin; the street, city and state
			// are sent empty.
			request.Origin.StreetLines = new string[] { "" };
			request.Origin.City = "";
			request.Origin.StateOrProvinceCode = "";
			request.Origin.PostalCode = shipFromPostalCode;
			request.Origin.CountryCode = shipFromCountryCode;

			// recipient
			request.Destination = new Address();
			request.Destination.StreetLines = new string[] { "" };
			request.Destination.City = "";
			// The destination is taken from the package's state, postal code and country.
			request.Destination.StateOrProvinceCode = package.ToState;
			request.Destination.PostalCode = package.ToZipcode;
			request.Destination.CountryCode = package.ToCountryCode;

			request.CurrencyType = "USD";
			request.DropoffType = DropoffType.DROP_BOX;
			// Only the dropoff type is flagged as specified, which makes the serializer write it.
			request.DropoffTypeSpecified = true;
			request.CarrierCodeSpecified = false;
			request.ServiceTypeSpecified = false;
			request.PackagingTypeSpecified = false;
			// ShipDate is serialized as a date only, so just today's local date is sent.
			request.ShipDate = DateTime.Now;
			request.RateRequestTypes = new RateRequestType[] { RateRequestType.ACCOUNT };

			// single package, at least 1 lb
			request.RateRequestPackageSummary = new RateRequestPackageSummary();
			request.RateRequestPackageSummary.PieceCount = "1";
			request.RateRequestPackageSummary.TotalWeight = new Weight();
			// A 0.4 lb package is sent as 1 lb, while heavier weights pass through unchanged in
			// pounds.
			request.RateRequestPackageSummary.TotalWeight.Value = (double)(package.Weight < 1 ? 1 : package.Weight);
			request.RateRequestPackageSummary.TotalWeight.Units = WeightUnits.LB;

			// The constructor has already set Url from its application setting or the beta
			// address, and the production branch below replaces that address.
			RateAvailableServicesService service = new RateAvailableServicesService();
			// Without production, the web reference's default URL is used; the "gatewayUrl" setting replaces the
			// production address.
			if (useProduction)
			{
				service.Url = gatewayUrl ?? "https://gateway.fedex.com:443/web-services";
			}

			try
			{
				RateAvailableServicesReply reply = service.rateAvailableServices(request);
				
				// check if the request is successful
				if (reply.HighestSeverity != NotificationSeverityType.ERROR && reply.HighestSeverity != NotificationSeverityType.FAILURE)
				{
					// process the response
					foreach (RateAndServiceOptions rt in reply.Options)
					{
						// Within each service option, only the first package rate of each shipment
						// detail is used. The inner loop stops after one entry, or at once when
						// the service is not enabled.
						foreach (RatedShipmentDetail rsd in rt.RatedShipmentDetails)
						{
							foreach (RatedPackageDetail sShipmentRate in rsd.RatedPackages)
							{
								var name = StandardizeName(rt.ServiceDetail.ServiceType);
								if (!enabledMethods.Contains(name)) break;
								decimal price = sShipmentRate.PackageRateDetail.NetCharge.Amount;
								// The price is the rate plus the flat handling fee plus the markup
								// percent of the rate, then Utils.Round: a 20.00 rate with fee
								// 4.00 and markup 10 gives 20.00 + 4.00 + 2.00 = 26.00.
								list.Add(new ShippingMethod(name, Utils.Round(price + handlingFee + price * markupPercentage / 100)));
								break;
							}
						}
					}
				}
				else
				{
					// An ERROR or FAILURE reply becomes an exception carrying the first
					// notification's message, which the handler below takes like any other
					// failure.
					throw new ApplicationException(reply.Notifications[0].Message);
				}
			}
			catch (Exception ex)
			{
				// Every failure, network errors included, goes to the "Unhandled Policy" exception
				// policy, and its return value is ignored. Unless the policy itself throws, the
				// method goes on and returns the methods gathered so far, possibly none.
				ExceptionPolicy.HandleException(ex, "Unhandled Policy");
			}
			// Cheapest first. List.Sort is unstable, so methods of equal price may come back in
			// either order.
			list.Sort(CompareMethod);
			return list;
		}

		static string StandardizeName(ServiceType type)
		{
			// Underscores become spaces and the enum casing is kept: FEDEX_2_DAY gives "FEDEX 2
			// DAY".
			return type.ToString().Replace('_', ' ');
		}

		static int CompareMethod(ShippingMethod m1, ShippingMethod m2)
		{
			// Orders by price ascending, returning -1, 0 or 1.
			return m1.Price == m2.Price ? 0 : (m1.Price > m2.Price ? 1 : -1);
		}
	}
}
