namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Marks a pipeline step that takes payments: when it fails, the site is mailed the PaymentFailure template.
    /// </summary>
    public interface IPaymentProcessorProvider
    {
    }
}
