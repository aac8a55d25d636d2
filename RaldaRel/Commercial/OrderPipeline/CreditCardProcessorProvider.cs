/*
 * Runs a credit card authorization, capture or sale for an order in the pipeline, chosen by the
 * action from configuration. Any transaction the host's provider returns is recorded against the
 * order number before its result is checked, so failed attempts are stored as well. A failed
 * transaction throws PaymentExecption, which the base class turns into a Problem status and a
 * payment failure email.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Payment;
using RaldaRel.Commercial.Payment;
using System.Configuration.Provider;
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class CreditCardProcessorProvider : OrderProcessorProvider, IPaymentProcessorProvider
    {
        private string action;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            this.action = config["action"];
        }

        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            CreditCardPaymentProvider provider = CreditCardPaymentService.GetProvider(host);

            PaymentTransaction transaction = null;

            // An unknown action throws OrderProcessorExecption, which the base class rethrows
            // instead of marking the order, ending the batch.
            switch (this.action)
            {
                case "Authorization": transaction = provider.Authorize(order);
                    break;
                case "Capture":
                    // Orders with a total of zero or less are not charged; a note is added and the
                    // order still moves to its next status.
                    if(order.OrderTotalAmount > 0)
                        transaction = provider.Capture(order);
                    else
                        SkipCapture(host, order);
                    break;
                case "Sale":
                    if (order.OrderTotalAmount > 0)
                        transaction = provider.Sale(order);
                    else
                        SkipCapture(host, order);
                    break;
                default:
                    throw new OrderProcessorExecption(String.Format("Credit card processor configuration issue. Action ({0}) is not recognized", this.action));
            }

            if(null != transaction)
            {
              transaction.Add(host, order.OrderNumber);

              if (!transaction.Success)
                  throw new PaymentExecption("Payment transaction failed");
            }
        }

        private void SkipCapture(string host, Order order)
        {
            // {0:C} uses the thread culture, which the base class sets to en-IE before processing.
            Order.AddNote(host, order.OrderId, string.Format("Total order amount is {0:C}. Skip capturing.", order.OrderTotalAmount));
        }
    }
}
