// The rest of the FedEx RateAvailableServices v2 proxy: the service class and the request and reply types that
// FedexShippingProvider and the two Reference files use, with only the members they use.
namespace RaldaRel.Commercial.Shipping.RateAvailableServicesWebReference {
    using System;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [WebServiceBinding(Name = "RateAvailableServicesServiceSoapBinding", Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    [System.ComponentModel.DesignerCategory("code")]
    public class RateAvailableServicesService : SoapHttpClientProtocol {

        /// <summary>The application setting that holds the service's address.</summary>
        public const string UrlSetting = "RateAvailableServicesWebReference.RateAvailableServicesService";

        /// <remarks/>
        public RateAvailableServicesService() {
            // When the application setting named by UrlSetting is present, it sets the address;
            // otherwise the FedEx beta address is used. FedexShippingProvider replaces Url after
            // construction only in production mode.
            string urlSetting = ConfigurationManager.AppSettings[UrlSetting];
            this.Url = urlSetting ?? "https://gatewaybeta.fedex.com:443/web-services";
        }

        /// <remarks/>
        [SoapDocumentMethod("http://fedex.com/ws/rateavailableservices/v2/rateAvailableServices", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("RateAvailableServicesReply", Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
        public RateAvailableServicesReply rateAvailableServices([XmlElement(Namespace = "http://fedex.com/ws/rateavailableservices/v2")] RateAvailableServicesRequest RateAvailableServicesRequest) {
            // Invoke serializes the request as a document-literal bare SOAP body, posts it to Url
            // and deserializes the reply element. The single result is the reply, and a SOAP fault
            // surfaces as an exception instead.
            object[] results = this.Invoke("rateAvailableServices", new object[] { RateAvailableServicesRequest });
            return (RateAvailableServicesReply)results[0];
        }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RateAvailableServicesRequest {
        /// <summary>
        /// XmlSerializer writes each public property as a child element named after the property,
        /// and leaves out those that are null.
        /// </summary>
        public WebAuthenticationDetail WebAuthenticationDetail { get; set; }
        public ClientDetail ClientDetail { get; set; }
        public TransactionDetail TransactionDetail { get; set; }
        public VersionId Version { get; set; }
        public Address Origin { get; set; }
        public Address Destination { get; set; }
        public string CurrencyType { get; set; }
        public DropoffType DropoffType { get; set; }
        /// <summary>
        /// The serializer writes DropoffType only while this flag is true; the flag itself is not
        /// sent because it is XmlIgnore.
        /// </summary>
        [XmlIgnore]
        public bool DropoffTypeSpecified { get; set; }
        [XmlIgnore]
        public bool CarrierCodeSpecified { get; set; }
        [XmlIgnore]
        public bool ServiceTypeSpecified { get; set; }
        [XmlIgnore]
        public bool PackagingTypeSpecified { get; set; }
        /// <summary>
        /// The date data type writes only the date part, in yyyy-MM-dd form, and drops the time of
        /// day.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime ShipDate { get; set; }
        /// <summary>
        /// Each array entry is written as its own RateRequestTypes element, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("RateRequestTypes")]
        public RateRequestType[] RateRequestTypes { get; set; }
        public RateRequestPackageSummary RateRequestPackageSummary { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class WebAuthenticationDetail {
        public WebAuthenticationCredential UserCredential { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class WebAuthenticationCredential {
        /// <summary>
        /// The provider puts its user key in Key and its security code in Password.
        /// </summary>
        public string Key { get; set; }
        public string Password { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class TransactionDetail {
        /// <summary>
        /// The provider sends a fixed label here.
        /// </summary>
        public string CustomerTransactionId { get; set; }
    }

    /// <summary>The version of the service; the request must name v2.0.0 of "crs".</summary>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class VersionId {
        /// <summary>
        /// With these defaults, a plain new VersionId() names version 2.0.0 of service "crs", which
        /// is all the provider sets.
        /// </summary>
        public string ServiceId { get; set; } = "crs";
        public int Major { get; set; } = 2;
        public int Intermediate { get; set; }
        public int Minor { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Address {
        /// <summary>
        /// Each street line becomes its own StreetLines element; the provider sends a single empty
        /// line.
        /// </summary>
        [XmlElement("StreetLines")]
        public string[] StreetLines { get; set; }
        public string City { get; set; }
        public string StateOrProvinceCode { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RateRequestPackageSummary {
        /// <summary>
        /// This is held as a string but serialized as a non-negative integer, so it must contain
        /// digits only; the provider writes "1".
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string PieceCount { get; set; }
        public Weight TotalWeight { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Weight {
        public WeightUnits Units { get; set; }
        /// <summary>
        /// The value is in the Units given; the provider always sends pounds.
        /// </summary>
        public double Value { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public enum WeightUnits { KG, LB }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public enum RateRequestType { ACCOUNT, LIST }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RateAvailableServicesReply {
        /// <summary>
        /// The provider treats ERROR and FAILURE as a failed request; NOTE, SUCCESS and WARNING let
        /// it go on to read Options.
        /// </summary>
        public NotificationSeverityType HighestSeverity { get; set; }
        /// <summary>
        /// A repeated element; the provider reports only the first message.
        /// </summary>
        [XmlElement("Notifications")]
        public Notification[] Notifications { get; set; }
        /// <summary>
        /// A repeated element that the provider walks one service option at a time.
        /// </summary>
        [XmlElement("Options")]
        public RateAndServiceOptions[] Options { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public enum NotificationSeverityType { ERROR, FAILURE, NOTE, SUCCESS, WARNING }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Notification {
        public string Message { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RateAndServiceOptions {
        [XmlElement("RatedShipmentDetails")]
        public RatedShipmentDetail[] RatedShipmentDetails { get; set; }
        /// <summary>
        /// Names the service that the rates in RatedShipmentDetails belong to.
        /// </summary>
        public ServiceDetail ServiceDetail { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class ServiceDetail {
        public ServiceType ServiceType { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public enum ServiceType {
        /// <summary>
        /// Member names turn into shipping method names with underscores replaced by spaces. A
        /// reply naming a service that is not listed here fails deserialization.
        /// </summary>
        FEDEX_GROUND, GROUND_HOME_DELIVERY, FEDEX_EXPRESS_SAVER, FEDEX_2_DAY, STANDARD_OVERNIGHT, PRIORITY_OVERNIGHT,
        FIRST_OVERNIGHT, INTERNATIONAL_ECONOMY, INTERNATIONAL_PRIORITY, INTERNATIONAL_FIRST,
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RatedShipmentDetail {
        /// <summary>
        /// The provider prices from the first entry only.
        /// </summary>
        [XmlElement("RatedPackages")]
        public RatedPackageDetail[] RatedPackages { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class RatedPackageDetail {
        public PackageRateDetail PackageRateDetail { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class PackageRateDetail {
        /// <summary>
        /// The net charge is the amount that the provider's handling fee and markup are applied to.
        /// </summary>
        public Money NetCharge { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Money {
        /// <summary>
        /// Not read by the provider, which asks for USD rates.
        /// </summary>
        public string Currency { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>The types the Reference files name and the requests leave out.</summary>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class TaxpayerIdentification { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Contact { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class HoldAtLocationDetail { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class DangerousGoodsDetail { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class EMailNotificationDetail { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class ReturnShipmentDetail { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class ShipmentDryIceDetail { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public class Localization { }

    /// <remarks/>
    [XmlType(Namespace = "http://fedex.com/ws/rateavailableservices/v2")]
    public enum ShipmentSpecialServiceType { COD }
}
