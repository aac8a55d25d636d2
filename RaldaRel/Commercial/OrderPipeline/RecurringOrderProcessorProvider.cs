/*
 * Periodic processor that bills the recurring order items that are due as of now. Proccess goes
 * through each due item and passes it to ProcessOrder. ProcessOrder prices the item with GetPrice,
 * charges the user's first credit card on file through a new completed order, adds a note about
 * the result to the original order and then advances the item's billing fields.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class RecurringOrderProcessorProvider : ProcessorProvider
    {
        protected override int Proccess(string host, IConfigurationSource cfgSrc)
        {  
            int count = 0;
            // An exception for one item is passed to the exception policy and the loop moves on to
            // the next item; the returned count includes items that failed.
            foreach (OrderItem item in OrderItem.GetAllRecurringToProcess(host, DateTime.Now))
            {
                try
                {
                    this.ProcessOrder(host, item);
                }
                catch(Exception ex)
                {
                    ExceptionPolicy.HandleException(ex, "Unhandled Policy");
                }
                count++;
            }
            return count;
        }

        private void ProcessOrder(string host, OrderItem item)
        {
            string customField;
            decimal subtotal = this.GetPrice(host, item, out customField);
            // A zero or negative price only adds a note, but the billing fields are still advanced
            // below, so that cycle is never billed.
            if (subtotal > 0)
            {
                List<OrderTotal> totals = new List<OrderTotal>();
                // Subtotal and order total are equal because no tax or shipping lines are added.
                totals.Add(new OrderTotal("Subtotal", subtotal));
                totals.Add(new OrderTotal("Order Total", subtotal));
                User user = User.GetUser(host, item.UserId.Value);
                List<CreditCard> ccs = CreditCard.Get(host, user.UserName);
                // Without a card the item throws before its billing fields are updated, so it
                // stays due and is tried again on a later run.
                if(null == ccs || 0 == ccs.Count) 
                    throw new ApplicationException(String.Format("Username: {0} doesn't have credit card on file and failed to charge the recurring order (orderItemId {1}).", user.UserName, item.OrderItemId));
                // The user's address is passed for both address arguments, and the first card in
                // the list is charged.
                string orderNumber = Order.AddRecurring(host, 
                                    item.OrderItemId, 
                                    subtotal, 
                                    customField,  
                                    user.Email, 
                                    user.Address, user.Address, CheckoutPaymentTypeEnum.CreditCard, ccs[0],
                                    totals, (int)OrderStatusType.Completed);
                Order.AddNote(host, item.OrderId, String.Format("Created the recurring order# {0} for the billing cycle from {1:d} to {2:d}", orderNumber, item.NextBillingDate, BillingCycle.GetNextBillingDate(item.NextBillingDate.Value, item.BillingCycle.Value)));
            }
            else
            {
                Order.AddNote(host, item.OrderId, String.Format("Skipped creating the recurring orde for the billing cycle from {0:d} to {1:d} due to zero subtotal.", item.NextBillingDate, BillingCycle.GetNextBillingDate(item.NextBillingDate.Value, item.BillingCycle.Value)));
            }
            item.UpdateRecurringBillingFields(host);
        }

        private decimal GetPrice(string host, OrderItem item, out string customField)
        {
            DateTime billingDate = BillingCycle.GetNextBillingDate(item.NextBillingDate.Value, item.BillingCycle.Value);
            // For example, a custom field of 'Gold plan' gives 'Gold plan billed from X to Y.',
            // where X is the item's next billing date and Y is that date moved forward by one
            // billing cycle, both in short date format.
            customField = String.Format("{0} billed from {1:d} to {2:d}.", item.CustomField, item.NextBillingDate, billingDate);
            return item.TotalPrice;
        }
    }
}
