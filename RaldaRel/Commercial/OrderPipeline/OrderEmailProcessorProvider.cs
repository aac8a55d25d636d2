/*
 * Sends an order email from a configured template. Site tokens are built first and the order then
 * adds its own; the mail goes from the site address to the order's email, with the site address
 * and every configured order confirmation address on the blind copy list.
 */
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Specialized;
using System.Configuration.Provider;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class OrderEmailProcessorProvider: OrderProcessorProvider
    {
        private string emailTemplate;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            // Template name from the emailTemplate setting, passed unchanged to EmailManager.Send.
            this.emailTemplate = config["emailTemplate"];
        }

        protected override void ProcessOrder(string host, Order order, IConfigurationSource cfgSrc)
        {
            SendOrderEmail(host, order, cfgSrc, this.emailTemplate);
        }

        /// <summary>
        /// Takes the template as an argument instead of reading the field. cfgSrc must hold both
        /// the site and store sections, since the casts and property reads are not null-checked.
        /// </summary>
        public static void SendOrderEmail(string host, Order order, IConfigurationSource cfgSrc, string emailTemplate)
        {
            SiteConfigurationSection siteSection = (SiteConfigurationSection)cfgSrc.GetSection(SiteConfigurationSection.SectionName);
            StoreConfigurationSection storeSection = (StoreConfigurationSection)cfgSrc.GetSection(StoreConfigurationSection.SectionName);

            NameValueCollection tokens = Utils.GetSiteTokens(siteSection);
            order.AddTokens(siteSection, tokens);

            List<string> bccEmailAddresses = new List<string>();
            bccEmailAddresses.Add(siteSection.SiteEmailAddress);

            foreach (NamedConfigurationElement email in storeSection.OrderConfirmationEmailAddresses)
            {
                bccEmailAddresses.Add(email.Name);
            }

            EmailManager.Send(host, emailTemplate,
                tokens,
                siteSection.SiteEmailAddress,
                new string[] { order.Email },
                bccEmailAddresses);
        }
    }
}
