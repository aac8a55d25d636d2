/*
 * Holds a PayPal token and payer id as a serializable pair, through plain get/set properties that
 * check nothing and default to null.
 */
using System;


namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// Encapsulates information about a paypal transaction
    /// </summary>
    [Serializable]
    public class PaypalPaymentInfo
    {


        private string token;
        private string payerId;


        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public string PayerId
        {
            get { return payerId; }
            set { payerId = value; }
        }

    }

}
