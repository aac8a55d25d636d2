/*
 * Abstract contract for credit card payment providers: each subclass authorizes, captures, sells
 * or refunds against an order and returns a payment transaction.
 */
using System.Configuration.Provider;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Payment
{
    public abstract class CreditCardPaymentProvider : RENBELIXProvider
    {
        public abstract PaymentTransaction Authorize(Order order);
        public abstract PaymentTransaction Capture(Order order);
        public abstract PaymentTransaction Sale(Order order);

        /// <summary>
        /// Takes an explicit amount, so a refund need not match the order total.
        /// </summary>
        public abstract PaymentTransaction Refund(Order order, decimal amount);

        /// <summary>
        /// The name shown to shoppers.
        /// </summary>
        public virtual string DisplayName
        {
            // Defaults to the provider's Name; subclasses override this to show shoppers something
            // else.
            get { return Name; }
        }
    }
}
