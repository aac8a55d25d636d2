/*
 * Order pipeline step that has every item of an order refresh its recurring billing fields for the
 * host, whatever the item's product type.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class RecurringBillingUpdateProcessorProvider : OrderProcessorProvider
    {
        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            foreach(OrderItem item in order.OrderItems)
            {
                item.UpdateRecurringBillingFields(host);
            }
        }
    }
}
