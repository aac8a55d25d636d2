/*
 * Builds and sends an order email for each order the pipeline passes to this processor. Initialize
 * stores a template name from the provider config, and ProcessComOrder hands it with the order to
 * SendOrderEmail. That method merges site and order tokens, then mails the customer from the site
 * address with blind copies. Initialize must run first, or the template stays null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.OpenSource.Core;
using RaldaRel.Commercial.Core;
using ComOrder = RaldaRel.Commercial.Core.ComOrder;


namespace RaldaRel.Commercial.OrderPipeline {
  public class ComOrderEmailProcessorProvider : ComOrderProcessorProvider
  {
    private string emailTemplate;
    public override void Initialize(string name, NameValueCollection config)
    {
      base.Initialize(name, config);
      // A missing key leaves the field null; the value is reused for every order.
      emailTemplate = config["emailTemplate"];
    }

    protected override void ProcessComOrder(string host, ComOrder order,
        IConfigurationSource cfgSrc)
    {
      SendOrderEmail(host, order, cfgSrc, emailTemplate);
    }

    public static void SendOrderEmail(string host, ComOrder order, 
        IConfigurationSource cfgSrc, string emailTemplate)
    {
      SiteConfigurationSection siteConfig = 
          (SiteConfigurationSection)cfgSrc.GetSection(SiteConfigurationSection.SectionName);
      StoreConfigurationSection storeConfig =
          (StoreConfigurationSection)cfgSrc.GetSection(StoreConfigurationSection.SectionName);

      NameValueCollection nameValues = Utils.GetSiteTokens(siteConfig);
      // Order tokens go into the same collection as the site tokens, so the template can use both.
      order.AddTokens(siteConfig, nameValues);

      // The site address comes first, then each configured confirmation address by element name;
      // duplicates are kept.
      List<string> bcc = new List<string>();
      bcc.Add(siteConfig.SiteEmailAddress);

      foreach (NamedConfigurationElement emailElement 
          in storeConfig.OrderConfirmationEmailAddresses) 
      {
        bcc.Add(emailElement.Name);
      }

      EmailManager.Send(host, emailTemplate, nameValues, 
          siteConfig.SiteEmailAddress, 
          new string[] { order.Email }, bcc
          );
    }
  }
}
