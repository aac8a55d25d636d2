/*
 * Message-only ApplicationException type that callers can catch apart from other errors.
 */
using System;

namespace RaldaRel.OpenSource.Core
{
    #region PaymentExecption
    public class PaymentExecption : ApplicationException
    {
        public PaymentExecption(string message) : base(message) { }
    }
    #endregion
}
