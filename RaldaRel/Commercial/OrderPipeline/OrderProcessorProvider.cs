/*
 * Base for order pipeline steps. Proccess sets the thread culture to en-IE, finds the configured
 * pipeline processor whose name matches this provider, and runs ProcessOrder on every order in
 * that processor's source status. An order handled without an exception moves to its next pipeline
 * status; other failures set it to Problem and either send a payment failure email or go to the
 * exception policy. The returned count is the number of orders advanced.
 */
using System;
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace RaldaRel.Commercial.OrderPipeline
{
    public abstract class OrderProcessorProvider : ProcessorProvider
    {
        protected override int Proccess(string host, IConfigurationSource cfgSrc)
        {
            try
            {
                // The culture governs formatting and parsing done by subclasses, such as currency
                // text in order notes.
                System.Threading.Thread.CurrentThread.CurrentUICulture
                                = new System.Globalization.CultureInfo("en-IE");
                System.Threading.Thread.CurrentThread.CurrentCulture
                                = System.Globalization.CultureInfo.CreateSpecificCulture("en-IE");

                int status = 0;
                foreach (OrderPipelineProcessor processor in OrderPipelineProcessor.GetAllConfiguredProcessors(host))
                {
                    // Names are compared ignoring case and only the first match is processed; with
                    // no match nothing runs and 0 is returned.
                    if (0 == String.Compare(this.Name, processor.Name, true))
                    {
                        status += this.ProcessOrders(host, cfgSrc, processor.OrderStatusIdSource);
                        break;
                    }
                }

                return status;
            }
            catch (Exception ex)
            {
                // Tags the exception with the host before it leaves, so handlers further up can
                // tell which site failed.
                ex.Data.Add("host", host);
                throw;
            }
        }

        protected virtual int ProcessOrders(string host, IConfigurationSource cfgSrc, int orderStatusIdSource)
        {
            int runs = 0;

            foreach (Order order in Order.GetByStatus(host, orderStatusIdSource))
            {
                try
                {
                    this.ProcessOrder(host, order, cfgSrc);
                    order.SetToNextStatusInPipeline(host, string.Format("Order Processor ({0}) completed successfully.", this.Name));
                    ++runs;
                }
                catch (OrderProcessorExecption)
                {
                    // Configuration errors are not order errors: rethrowing leaves this and the
                    // remaining orders in their status for the next run.
                    throw;
                }
                catch (Exception ex)
                {
                    Order.SetStatus(host, order.OrderId, (int)KnownOrderStatus.Problem, string.Format("Order Processor ({0}) failed due to {1}.", this.Name, ex.Message));

                    // Payment providers alert the site address with the order number; others pass
                    // the exception to the policy, and in both cases the loop goes on to the next
                    // order.
                    if (this is IPaymentProcessorProvider)
                    {
                        SiteConfigurationSection siteSection = (SiteConfigurationSection)cfgSrc.GetSection(SiteConfigurationSection.SectionName);

                        System.Collections.Specialized.NameValueCollection tokens = new System.Collections.Specialized.NameValueCollection();
                        tokens.Add("Order.OrderNumber", order.OrderNumber);

                        EmailManager.Send(host, "PaymentFailure",
                            tokens,
                            siteSection.SiteEmailAddress,
                            new string[] { siteSection.SiteEmailAddress },
                            null);
                    }
                    else
                    {
                        ExceptionPolicy.HandleException(ex, "Unhandled Policy");
                    }
                }
            }
            return runs;
        }

        protected abstract void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc);
    }
}
