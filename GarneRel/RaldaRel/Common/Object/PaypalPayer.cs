/*
 * Holds what is known about a PayPal payer: payment info, an address and the country name as
 * PayPal sent it. The constructor creates both payment info and address, so those getters never
 * return null; the two flags report whether enough data has been filled in.
 */
using System;
namespace GarneRel.RaldaRel.Common.Object {
    public class PaypalPayer {
        private PaypalPaymentInfo paypalPaymentInfo;
        private Address address;
        private string paypalCountryName;
        public PaypalPaymentInfo PaypalPaymentInfo {
            get {
                return paypalPaymentInfo;
            }
        }
        public Address Address {
            get {
                return address;
            }
        }
        public string PaypalCountryName {
            get {
                return paypalCountryName;
            }
            set {
                paypalCountryName = value;
            }
        }
        public PaypalPayer() {
            paypalPaymentInfo = new PaypalPaymentInfo();
            address = new Address();
        }
        /// <summary>
        /// This checks only that the address has a resolved Country. PaypalCountryName can be set
        /// while Country is still null, for example when the name did not match a known country.
        /// </summary>
        public bool IsCountryValid {
            get {
                return(null != address.Country);
            }
        }
        public bool IsPayerValid {
            get {
                // A payer counts as valid once PayPal's payer id is present; null and "" both make
                // this false.
                return!String.IsNullOrEmpty(paypalPaymentInfo.PayerId);
            }
        }
    }
}
