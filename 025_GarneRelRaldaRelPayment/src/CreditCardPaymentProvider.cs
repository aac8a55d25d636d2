using System.Configuration.Provider;
using GarneRel.RaldaRel.Common;
using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.Payment
{
    /// <summary>
    /// Every operation receives the whole order; Refund alone takes an explicit amount, so partial
    /// refunds are possible.
    /// </summary>
    public abstract class CreditCardPaymentProvider : RENBELIXProvider
    {
        public abstract PaymentTransaction Authorize(Order order);
        public abstract PaymentTransaction Capture(Order order);
        public abstract PaymentTransaction Sale(Order order);

        public abstract PaymentTransaction Refund(Order order, decimal amount);
    }
}
