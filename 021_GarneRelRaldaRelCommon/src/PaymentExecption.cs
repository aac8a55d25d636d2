using System;

namespace GarneRel.RaldaRel.Common
{
    #region PaymentExecption
    public class PaymentExecption : ApplicationException
    {
        public PaymentExecption(string message) : base(message) { }
    }
    #endregion
}
