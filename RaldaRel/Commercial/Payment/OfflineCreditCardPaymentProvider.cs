/*
 * Handles credit card payments that are keyed offline by reusing the credit card provider base
 * while refusing every online card operation. Initialize supplies a default name when none is
 * given, then defers to the base class. Authorize, Capture, Sale and Refund each throw
 * NotImplementedException, so callers must not route online payment requests here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Payment;

namespace RaldaRel.Commercial.Payment
{
    #region OfflineCreditCardPaymentProvider

    /// <summary>
    /// Offline credit card payment provider for keying offline credit card payment transactions
    /// </summary>
    public class OfflineCreditCardPaymentProvider : CreditCardPaymentProvider
    {

        #region Constructors

        #endregion

        #region Public Methods

        public override void Initialize(string name, NameValueCollection config)
        {
            // A null or empty name is replaced by the class name, so the base Initialize always
            // gets a non-empty name.
            if (String.IsNullOrEmpty(name)) name = "OfflineCreditCardPaymentProvider";
            base.Initialize(name, config);
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            // The display label is fixed and does not follow the name passed to Initialize.
            get { return "Offline Credit Card Payment"; }
        }

        #endregion

        #region Payment Methods

        public override PaymentTransaction Authorize(Order order)
        {
            throw new NotImplementedException("Authorize method shouldn't be called for OfflineCreditCardPaymentProvider");
        }

        public override PaymentTransaction Capture(Order order)
        {
            throw new NotImplementedException("Capture method shouldn't be called for OfflineCreditCardPaymentProvider");
        }

        public override PaymentTransaction Sale(Order order)
        {
            throw new NotImplementedException("Sale method shouldn't be called for OfflineCreditCardPaymentProvider");
        }

        public override PaymentTransaction Refund(Order order, decimal amount)
        {
            // Refund throws for any order and amount, including zero.
            throw new NotImplementedException();
        }

        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            // A new empty list is returned on each call, so this provider exposes no configuration
            // settings.
            return new List<ProviderAttribute>();
        }
        #endregion
    }
    #endregion
}
