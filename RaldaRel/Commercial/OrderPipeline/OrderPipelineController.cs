/*
 * Starts and stops the background workers of the order pipeline. Start creates each provider
 * listed in the order pipeline service section, then each provider in the task section, and runs
 * every one on its own thread. The static dictionary links each provider to its thread, so Stop
 * can signal all of them and then wait for them.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

using System.Web.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public static class OrderPipelineController
    {
        /// <summary>
        /// Shared by Start and Stop; only Start adds entries, and nothing removes them.
        /// </summary>
        private static Dictionary<RunnableProvider, Thread> providers = new Dictionary<RunnableProvider, Thread>();
        

        /// <summary>
        /// Start the order process thread and the task thread
        /// </summary>
        public static void Start()
        {
            // start the order process thread
            OrderPipelineServiceConfigurationSection opscs = (OrderPipelineServiceConfigurationSection)ConfigurationManager.GetSection(OrderPipelineServiceConfigurationSection.SectionName);
            Start(opscs.Providers);
            // start the task thread
            TaskConfigurationSection tcs = (TaskConfigurationSection)ConfigurationManager.GetSection(TaskConfigurationSection.SectionName);
            Start(tcs.Providers);
        }

        /// <summary>
        /// stop the threads
        /// </summary>
        public static void Stop()
        {
            // Every provider is flagged before any thread is joined, so the providers wind down
            // together instead of one after another.
            foreach (RunnableProvider provider in providers.Keys)
            {
                provider.Stop = true;
            }
            foreach (Thread thread in providers.Values)
            {
                thread.Join();
            }
        }

        private static void Start(ProviderSettingsCollection psc)
        {
            foreach (ProviderSettings setting in psc)
            {
                // The provider is built from the type and attributes given in configuration and
                // then cast to RunnableProvider; this fails if the configured type does not fit.
                RunnableProvider provider = (RunnableProvider)ProvidersHelper.InstantiateProvider(setting, typeof(RunnableProvider));
                Thread thread = new Thread(new ThreadStart(provider.StartRun));
                providers.Add(provider, thread);
                thread.Start();
            }
        }

    }
}
