 /*
  * Fallback provider used when a site has no credit card configuration section. Its name tells
  * shoppers that cards are not accepted, every payment operation throws, and it exposes no
  * configuration settings.
  */
 using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Configuration;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Payment
{
    public class NullCreditCardPaymentProvider : CreditCardPaymentProvider
    {
        public override string Name
        {
            get { return "Don't accept Credit Card"; }
        }

        public override PaymentTransaction Authorize(Order order)
        {
            // Any attempt to take or refund a payment through this provider ends in an exception.
            throw new Exception("The method or operation is not implemented.");
        }

        public override PaymentTransaction Capture(Order order)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override PaymentTransaction Sale(Order order)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override PaymentTransaction Refund(Order order, decimal amount)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Empty list, so this provider has no settings to show or edit.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            return new List<ProviderAttribute>();
        }

        public static NullCreditCardPaymentProvider CreateInstance()
        {
            string name = "Don't accept Credit Card";
            // Builds an assembly-qualified type name, the full class name followed by the assembly
            // name, which ProvidersHelper uses to load the type.
            string type = typeof(NullCreditCardPaymentProvider).FullName + ", " + typeof(NullCreditCardPaymentProvider).Assembly.GetName().Name;
            // Created through ProvidersHelper, like configured providers, so the instance is
            // initialized with this name and type.
            return (NullCreditCardPaymentProvider)System.Web.Configuration.ProvidersHelper.InstantiateProvider(new ProviderSettings(name, type), typeof(NullCreditCardPaymentProvider));
           
        }
    }
}
