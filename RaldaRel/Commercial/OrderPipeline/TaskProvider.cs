/*
 * Base for scheduled tasks: for each host, Task.IsScheduledToRun decides from the task name, run
 * interval and optional start time whether the task is due, and RunTask is called only when it is.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Configuration.Provider;
using System.Collections.Specialized;

namespace RaldaRel.Commercial.OrderPipeline
{
    public abstract class TaskProvider : ProcessorProvider
    {
        private int taskRunInterval = 120;
        /// <summary>
        /// Minutes after midnight from the startat setting; 90 gives 01:30 of the current day.
        /// </summary>
        private double? startat = null;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);

            if (null != config["taskRunInterval"])
                this.taskRunInterval = int.Parse(config["taskRunInterval"]);

            if (null != config["startat"])
                this.startat = double.Parse(config["startat"]);
        }

        protected override int Proccess(string host, IConfigurationSource cfgSrc)
        {
            try
            {

                DateTime? startRunAt = null;

                if (this.startat.HasValue)
                {
                    startRunAt = DateTime.Today.AddMinutes(this.startat.Value);
                }

                if (RaldaRel.OpenSource.Core.Task.IsScheduledToRun(host, this.Name, this.taskRunInterval, startRunAt))
                    this.RunTask(host, cfgSrc);
                // Returns 1 whether or not the task ran.
                return 1;
            }
            catch (Exception ex)
            {
                // Attaches the host and rethrows, so the failure skips the remaining hosts in this
                // pass.
                ex.Data.Add("host", host);
                throw;
            }
        }

        protected abstract void RunTask(string host, IConfigurationSource cfgSrc);
    }
}
