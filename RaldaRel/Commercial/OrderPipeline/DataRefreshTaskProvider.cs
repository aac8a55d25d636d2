/*
 * Scheduled task that, on each run, recalculates the product counts per category for the given
 * host and ignores the configuration source.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class DataRefreshTaskProvider : TaskProvider
    {
        protected override void RunTask(string host, IConfigurationSource cfgSrc)
        {
            Category.UpdateProductCount(host);
        }
    }
}
