namespace RaldaRel.Commercial.Shipping.RateAvailableServicesWebReference {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum CarrierCodeType {
        
        /// <remarks/>
        FDXE,
        
        /// <remarks/>
        FDXG,
        
        /// <remarks/>
        FDXC,

        /// <remarks/>
        FXCC,

        /// <remarks/>
        FXFR,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum CodAddTransportationChargesType {
        
        /// <remarks/>
        ADD_ACCOUNT_COD_SURCHARGE,
        
        /// <remarks/>
        ADD_ACCOUNT_NET_CHARGE,
        
        /// <remarks/>
        ADD_ACCOUNT_NET_FREIGHT,
        
        /// <remarks/>
        ADD_ACCOUNT_TOTAL_CUSTOMER_CHARGE,
        
        /// <remarks/>
        ADD_LIST_COD_SURCHARGE,
        
        /// <remarks/>
        ADD_LIST_NET_CHARGE,
        
        /// <remarks/>
        ADD_LIST_NET_FREIGHT,
        
        /// <remarks/>
        ADD_LIST_TOTAL_CUSTOMER_CHARGE,
        
        /// <remarks/>
        ADD_SHIPMENT_MULTIWEIGHT_NET_CHARGE,
        
        /// <remarks/>
        ADD_SHIPMENT_MULTIWEIGHT_NET_FREIGHT,
        
        /// <remarks/>
        ADD_SUM_OF_ACCOUNT_NET_CHARGES,
        
        /// <remarks/>
        ADD_SUM_OF_ACCOUNT_NET_FREIGHT,
        
        /// <remarks/>
        ADD_SUM_OF_LIST_NET_CHARGES,
        
        /// <remarks/>
        ADD_SUM_OF_LIST_NET_FREIGHT,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum CodCollectionType {
        
        /// <remarks/>
        ANY,
        
        /// <remarks/>
        CASH,

        /// <remarks/>
        GUARANTEED_FUNDS,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum CodReturnReferenceIndicatorType {
        
        /// <remarks/>
        INVOICE,
        
        /// <remarks/>
        PO,
        
        /// <remarks/>
        REFERENCE,
        
        /// <remarks/>
        TRACKING,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum DangerousGoodsAccessibilityType {
        
        /// <remarks/>
        ACCESSIBLE,
        
        /// <remarks/>
        INACCESSIBLE,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum DayOfWeekType {
        
        /// <remarks/>
        MON,
        
        /// <remarks/>
        TUE,
        
        /// <remarks/>
        WED,
        
        /// <remarks/>
        THU,
        
        /// <remarks/>
        FRI,
        
        /// <remarks/>
        SAT,
        
        /// <remarks/>
        SUN,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum DropoffType {
        
        /// <remarks/>
        BUSINESS_SERVICE_CENTER,
        
        /// <remarks/>
        DROP_BOX,
        
        /// <remarks/>
        REGULAR_PICKUP,
        
        /// <remarks/>
        REQUEST_COURIER,

        /// <remarks/>
        STATION,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fedex.com/ws/rateavailableservices/v2")]
    public enum EMailLabelAllowedSpecialServiceType {
        
        /// <remarks/>
        SATURDAY_DELIVERY,
        
        /// <remarks/>
        SATURDAY_PICKUP,
    }
}
