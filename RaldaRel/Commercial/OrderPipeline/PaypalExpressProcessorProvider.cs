/*
 * Captures PayPal Express payments for orders in the pipeline; Capture is the only accepted
 * action, and any other value throws OrderProcessorExecption, which the base class rethrows. The
 * transaction is stored against the order number before its success is checked, and a failed
 * capture throws PaymentExecption so the order is set to Problem and a payment failure email goes
 * out.
 */
using System;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Payment;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Specialized;
using System.Configuration.Provider;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class PaypalExpressProcessorProvider : OrderProcessorProvider, IPaymentProcessorProvider
    {
        private string action;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            this.action = config["action"];
        }

        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            PaypalExpressPaymentProvider provider = PaypalExpressPaymentProvider.GetProvider(host);

            PaymentTransaction transaction = null;

            switch (this.action)
            {
                case "Capture": transaction = provider.Capture(order);
                    break;
                default:
                    throw new OrderProcessorExecption(String.Format("Paypal Express processor configuration issue. Action ({0}) is not recognized", this.action));
            }

            // There is no zero-total check here, so a capture is requested for every order.
            transaction.Add(host, order.OrderNumber);

            if (!transaction.Success)
                throw new PaymentExecption("Payment transaction failed");
        }
    }
}
