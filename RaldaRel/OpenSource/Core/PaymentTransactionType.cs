/*
 * Numbers five payment transaction kinds from 1 to 5, and none is 0.
 */
using System;
namespace RaldaRel.OpenSource.Core
{
    public enum PaymentTransactionType
    {
        // Fields
        Authorize = 1,
        Capture = 3,
        Refund = 4,
        Sale = 2,
        Void = 5
    }
}
