namespace RaldaRel.Commercial.Shipping.RateAvailableServicesWebReference {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public class Party {
        
        private string accountNumberField;
        
        private TaxpayerIdentification tinField;
        
        private Contact contactField;
        
        private Address addressField;
        
        /// <remarks/>
        public string AccountNumber {
            get {
                return this.accountNumberField;
            }
            set {
                this.accountNumberField = value;
            }
        }
        
        /// <remarks/>
        public TaxpayerIdentification Tin {
            get {
                return this.tinField;
            }
            set {
                this.tinField = value;
            }
        }
        
        /// <remarks/>
        public Contact Contact {
            get {
                return this.contactField;
            }
            set {
                this.contactField = value;
            }
        }
        
        /// <remarks/>
        public Address Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public class CodDetail {
        
        private CodAddTransportationChargesType addTransportationChargesField;
        
        private bool addTransportationChargesFieldSpecified;
        
        private CodCollectionType collectionTypeField;
        
        private Party codRecipientField;
        
        private CodReturnReferenceIndicatorType referenceIndicatorField;
        
        private bool referenceIndicatorFieldSpecified;
        
        /// <remarks/>
        public CodAddTransportationChargesType AddTransportationCharges {
            get {
                return this.addTransportationChargesField;
            }
            set {
                this.addTransportationChargesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AddTransportationChargesSpecified {
            get {
                return this.addTransportationChargesFieldSpecified;
            }
            set {
                this.addTransportationChargesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public CodCollectionType CollectionType {
            get {
                return this.collectionTypeField;
            }
            set {
                this.collectionTypeField = value;
            }
        }
        
        /// <remarks/>
        public Party CodRecipient {
            get {
                return this.codRecipientField;
            }
            set {
                this.codRecipientField = value;
            }
        }
        
        /// <remarks/>
        public CodReturnReferenceIndicatorType ReferenceIndicator {
            get {
                return this.referenceIndicatorField;
            }
            set {
                this.referenceIndicatorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReferenceIndicatorSpecified {
            get {
                return this.referenceIndicatorFieldSpecified;
            }
            set {
                this.referenceIndicatorFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public class ShipmentSpecialServicesRequested {
        
        private ShipmentSpecialServiceType[] specialServiceTypesField;
        
        private CodDetail codDetailField;
        
        private Money codCollectionAmountField;
        
        private HoldAtLocationDetail holdAtLocationDetailField;
        
        private DangerousGoodsDetail dangerousGoodsDetailField;
        
        private EMailNotificationDetail eMailNotificationDetailField;
        
        private ReturnShipmentDetail returnShipmentDetailField;
        
        private ShipmentDryIceDetail shipmentDryIceDetailField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SpecialServiceTypes")]
        public ShipmentSpecialServiceType[] SpecialServiceTypes {
            get {
                return this.specialServiceTypesField;
            }
            set {
                this.specialServiceTypesField = value;
            }
        }
        
        /// <remarks/>
        public CodDetail CodDetail {
            get {
                return this.codDetailField;
            }
            set {
                this.codDetailField = value;
            }
        }
        
        /// <remarks/>
        public Money CodCollectionAmount {
            get {
                return this.codCollectionAmountField;
            }
            set {
                this.codCollectionAmountField = value;
            }
        }
        
        /// <remarks/>
        public HoldAtLocationDetail HoldAtLocationDetail {
            get {
                return this.holdAtLocationDetailField;
            }
            set {
                this.holdAtLocationDetailField = value;
            }
        }
        
        /// <remarks/>
        public DangerousGoodsDetail DangerousGoodsDetail {
            get {
                return this.dangerousGoodsDetailField;
            }
            set {
                this.dangerousGoodsDetailField = value;
            }
        }
        
        /// <remarks/>
        public EMailNotificationDetail EMailNotificationDetail {
            get {
                return this.eMailNotificationDetailField;
            }
            set {
                this.eMailNotificationDetailField = value;
            }
        }
        
        /// <remarks/>
        public ReturnShipmentDetail ReturnShipmentDetail {
            get {
                return this.returnShipmentDetailField;
            }
            set {
                this.returnShipmentDetailField = value;
            }
        }
        
        /// <remarks/>
        public ShipmentDryIceDetail ShipmentDryIceDetail {
            get {
                return this.shipmentDryIceDetailField;
            }
            set {
                this.shipmentDryIceDetailField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public class ClientDetail {
        
        private string accountNumberField;
        
        private string meterNumberField;
        
        private Localization localizationField;
        
        /// <remarks/>
        public string AccountNumber {
            get {
                return this.accountNumberField;
            }
            set {
                this.accountNumberField = value;
            }
        }
        
        /// <remarks/>
        public string MeterNumber {
            get {
                return this.meterNumberField;
            }
            set {
                this.meterNumberField = value;
            }
        }
        
        /// <remarks/>
        public Localization Localization {
            get {
                return this.localizationField;
            }
            set {
                this.localizationField = value;
            }
        }
    }
}
