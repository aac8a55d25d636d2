using System;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Billing cycles of recurring items: a cycle is a number of months.
    /// </summary>
    public static class BillingCycle
    {
        /// <summary>
        /// Gets the billing date that follows a billing date.
        /// </summary>
        public static DateTime GetNextBillingDate(DateTime from, int billingCycle)
        {
            return from.AddMonths(billingCycle);
        }
    }
}
