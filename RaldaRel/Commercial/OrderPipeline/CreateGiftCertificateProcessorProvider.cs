/*
 * Order pipeline step that goes through every item of an order and asks each gift-certificate item
 * to create its certificate for the given host; items of any other product type are left
 * untouched.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class CreateGiftCertificateProcessorProvider :OrderProcessorProvider
    {
        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            foreach (OrderItem item in order.OrderItems)
            {
                if (ProductTypeEnum.GiftCertificate == item.ProductType)
                {
                    item.CreateGiftCertificate(host);
                }
            }
        }
    }
}
