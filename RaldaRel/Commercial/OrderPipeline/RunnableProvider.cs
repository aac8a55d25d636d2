/*
 * Scheduling loop for providers: StartRun polls once a second and calls Run whenever the next
 * scheduled time has passed, until Stop is set.
 */
using System;
using System.Data.Common;

using System.Configuration.Provider;
using System.Collections.Specialized;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace RaldaRel.Commercial.OrderPipeline
{
    public abstract class RunnableProvider : ProviderBase
    {
        public bool Stop = false;

        /// <summary>
        /// Minutes between runs, from the optional interval setting; defaults to 1.
        /// </summary>
        private int interval = 1;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            if (null != config["interval"])
                interval = Int32.Parse(config["interval"]);
        }

        public void StartRun()
        {
            DateTime nextScheduledRun = DateTime.Now;
            while (!Stop)
            {
                try
                {
                    if (nextScheduledRun <= DateTime.Now)
                    {
                        // The next time is set before Run, so a run longer than the interval is
                        // followed at once by another: with interval 5 and a 7-minute run, the
                        // next run starts as soon as it ends.
                        nextScheduledRun = DateTime.Now.AddMinutes(interval);
                        Run();
                    }
                    Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    // The loop keeps going unless the exception policy asks for a rethrow, which
                    // ends StartRun.
                    bool rethrow = ExceptionPolicy.HandleException(ex, "Unhandled Policy");
                    if (rethrow)
                        throw;
                }
            }
        }

        protected abstract void Run();
    }
}
