/*
 * Builds the order total lines by loading the providers listed in the order total configuration
 * section, keeping the enabled ones ordered by sortOrder, and calling each in turn with the lines
 * produced so far, so later providers such as tax or grand total can sum earlier ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace RaldaRel.OpenSource.OrderTotal
{
    using System.Configuration;
    using System.Configuration.Provider;
    using System.Web;
    using System.Web.Configuration;
    using Core;
    using Tax;

    public class OrderTotalService
    {
        public static List<Core.OrderTotal> GetOrderTotals(Cart cart, TaxLocation taxLocation)
        {
            var config = (OrderTotalServiceConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(OrderTotalServiceConfigurationSection.SectionName);
            // A missing section yields null rather than an empty list.
            if (null == config)
                return null;

            // Every configured provider is instantiated before the enabled filter applies, the
            // query runs only when the foreach enumerates it, and OrderBy keeps configuration
            // order for equal sortOrder values.
            var providers = from active in (from ps in config.Providers.Cast<ProviderSettings>()
                                            let provider =
                                                (OrderTotalProvider)
                                                ProvidersHelper.InstantiateProvider(ps, typeof(OrderTotalProvider))
                                            select new { ps, provider })
                            where bool.Parse(active.ps.Parameters["enabled"])
                            orderby int.Parse(active.ps.Parameters["sortOrder"])
                            select active.provider;

            var orderTotalItems = new List<Core.OrderTotal>();

            foreach (OrderTotalProvider orderTotalProvider in providers)
            {
                Core.OrderTotal orderTotal = orderTotalProvider.GetOrderTotal(cart, taxLocation, orderTotalItems);
                if (null != orderTotal)
                    orderTotalItems.Add(orderTotal);
            }

            return orderTotalItems;
        }
    }
}
