/*
 * Numbers eight payment gateways from 1 to 8, declared out of numeric order, and none of them is
 * the default 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum PaymentGatewayType
    {
        // Fields
        AuthorizeNet = 4,
        Check_OR_Money_Order = 5,
        CyberSource = 3,
        Google_Checkout = 6,
        LinkPoint = 8,
        Paypal_DirectPay = 1,
        Paypal_Express_Checkout = 2,
        Paypal_Standard = 7
    }
}
