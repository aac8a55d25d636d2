/*
 * Performs Google Checkout actions for orders in the pipeline, chosen by the configured action.
 * Capture records a payment transaction, while ShipAndArchive reports the delivery and archives
 * the order only when the shipment is accepted.
 */
using System;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Payment;
using System.Collections.Specialized;
using System.Configuration.Provider;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class GoogleCheckoutProcessorProvider : OrderProcessorProvider, IPaymentProcessorProvider
    {
        private string action;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            this.action = config["action"];
        }

        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            GooglePaymentProvider provider = GooglePaymentProvider.GetProvider(host);

            PaymentTransaction transaction = null;

            switch (this.action)
            {
                case "Capture": transaction = provider.Capture(order); break;
                // This branch produces no transaction; a refused shipment throws
                // ApplicationException, Archive is not called, and the base class sets the order
                // to Problem and sends a payment failure email.
                case "ShipAndArchive":
                    if (provider.Ship(order))
                        provider.Archive(order);
                    else
                        throw new ApplicationException("Google Checkout did not accept the delivery");
                    break;
                default:
                    throw new OrderProcessorExecption(String.Format("Google Checkout processor configuration issue. Action ({0}) is not recognized", this.action));
            }

            // Only Capture sets transaction; it is stored before its success is checked.
            if (null != transaction)
            {
                transaction.Add(host, order.OrderNumber);

                if (!transaction.Success)
                    throw new PaymentExecption("Payment transaction failed");
            }
        }

    }
}
