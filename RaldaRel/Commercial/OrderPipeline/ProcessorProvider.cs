/*
 * Requires every processor to have a name and, on each run, calls Proccess once for every host
 * that has a site configuration source.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using System.Configuration.Provider;

namespace RaldaRel.Commercial.OrderPipeline
{
    public abstract class ProcessorProvider : RunnableProvider
    {
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            // Subclasses match pipeline processors and tasks by this name, so an empty one stops
            // initialization.
            if (string.IsNullOrEmpty(name))
                throw new ApplicationException("ProcessorProvider must define Name property");

            base.Initialize(name, config);
        }

        protected override void Run()
        {
            Dictionary<string, IConfigurationSource> allSiteCfgSrc = ConfigurationController.SiteConfigurationController.GetCfgSrcs();
            // Hosts run one after another; an exception from one leaves Run and skips the hosts
            // after it until the next scheduled run.
            foreach (string host in allSiteCfgSrc.Keys)
            {
                IConfigurationSource cfgSrc = allSiteCfgSrc[host];
                Proccess(host, cfgSrc);
            }
        }

        protected abstract int Proccess(string host, IConfigurationSource cfgSrc);
    }
}
