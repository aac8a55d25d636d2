using System;
using System.Collections.Specialized;
using System.Configuration.Provider;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Core;
using ComOrder = RaldaRel.Commercial.Core.ComOrder;




namespace RaldaRel.Commercial.OrderPipeline {
  /// <summary>
  /// A provider for processing orders.
  /// </summary>
  public abstract class ComOrderProcessorProvider : OrderProcessorProvider {
    /// <summary>
    /// Does the step's work for one order; throwing marks that order failed instead of advancing
    /// it.
    /// </summary>
    protected abstract void ProcessComOrder(
        string host, ComOrder order, IConfigurationSource cfgSrc);

    /// <summary>
    /// The commercial step of an order that is a commercial order.
    /// </summary>
    protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
    {
      ProcessComOrder(host, (ComOrder)order, cfgSrc);
    }
    protected override int ProcessOrders(string host, 
        IConfigurationSource cfgSrc, int orderStatusIdSource) 
    {
      // Counts only orders that processed and advanced, so failed orders are excluded from the
      // returned total.
      int orderCount = 0;
      foreach (ComOrder order in ComOrder.GetByStatus(host, orderStatusIdSource)) 
      {
        try 
        {
          ProcessComOrder( host, order, cfgSrc );
          order.SetToNextStatusInPipeline(host,
              string.Format("Order Processor ({0}) completed successfully.",
                  this.Name));
          orderCount++;
        }
        catch (OrderProcessorExecption) 
        {
          // Rethrown so a pipeline-level failure aborts processing instead of marking just this
          // order failed.
          throw;
        }
        catch (Exception ex) 
        {
          // A failing order is set to Problem and the loop moves on to the next order; only
          // OrderProcessorExecption stops the whole run.
          Order.SetStatus(host, order.OrderId, (int)KnownOrderStatus.Problem, "Order Processor (" + this.Name
              + string.Format(") failed due to {0}.", ex.Message));

          // Payment steps e-mail the site address with the order number; every other step hands
          // the exception to the "Unhandled Policy" handler.
          if (this is IPaymentProcessorProvider) {
            var siteCfg = (SiteConfigurationSection)cfgSrc.GetSection(SiteConfigurationSection.SectionName);

            NameValueCollection nameValues = new NameValueCollection();
            nameValues.Add("Order.OrderNumber", order.OrderNumber);

            EmailManager.Send(host, "PaymentFailure", nameValues,
                siteCfg.SiteEmailAddress,
                new string[] { siteCfg.SiteEmailAddress }, null
                ); // for now let administrator know that payment failed.
          } else {
            ExceptionPolicy.HandleException(ex, "Unhandled Policy");
          }
        }
      }
      return orderCount;
    }
  }
}
