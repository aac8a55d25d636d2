 using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Configuration;

namespace GarneRel.RaldaRel.Payment
{
    public class NullCreditCardPaymentProvider : CreditCardPaymentProvider
    {
        public override string Name
        {
            get { return "Don't accept Credit Card"; }
        }

        public override GarneRel.RaldaRel.Common.Object.PaymentTransaction Authorize(GarneRel.RaldaRel.Common.Object.Order order)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override GarneRel.RaldaRel.Common.Object.PaymentTransaction Capture(GarneRel.RaldaRel.Common.Object.Order order)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override GarneRel.RaldaRel.Common.Object.PaymentTransaction Sale(GarneRel.RaldaRel.Common.Object.Order order)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override GarneRel.RaldaRel.Common.Object.PaymentTransaction Refund(GarneRel.RaldaRel.Common.Object.Order order, decimal amount)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// No settings to configure, so an empty list is returned rather than null.
        /// </summary>
        public override List<GarneRel.RaldaRel.Common.Configuration.ProviderAttribute> GetConfigurationSettings()
        {
            return new List<GarneRel.RaldaRel.Common.Configuration.ProviderAttribute>();
        }

        public static NullCreditCardPaymentProvider CreateInstance()
        {
            // Must match the Name property so the instance reads the same either way it is
            // inspected.
            string name = "Don't accept Credit Card";
            // Type string is "FullName, AssemblyName", the form the provider helper needs to load
            // the type.
            string type = typeof(NullCreditCardPaymentProvider).FullName + ", " + typeof(NullCreditCardPaymentProvider).Assembly.GetName().Name;
            return (NullCreditCardPaymentProvider)System.Web.Configuration.ProvidersHelper.InstantiateProvider(new ProviderSettings(name, type), typeof(NullCreditCardPaymentProvider));
           
        }
    }
}
