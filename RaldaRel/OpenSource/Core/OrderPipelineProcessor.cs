/*
 * Loads order pipeline processor records for a host from its database through a stored procedure,
 * and caches them for one hour per host as a dictionary keyed by processor name.
 * GetConfiguredProcessors reads the site's order pipeline configuration section and turns the
 * processor names listed for one pipeline into records from that dictionary, in configured order.
 * GetAllConfiguredProcessors repeats this for every pipeline and merges the results without
 * repeating a processor id. The overloads without a host use SiteNavigation.GetHost().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.Caching;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core {
    /// <summary>
    /// Order Pipeline Processor.
    /// </summary>
    public class OrderPipelineProcessor : ILoadFromDataRow {
        private int orderPipelineProcessorId;
        private int orderStatusIdSource;
        private string name;
        private string displayName;
        private bool isDownloadBypass;
        private bool isWebDriven;

        public int OrderPipelineProcessorId {
            get { return orderPipelineProcessorId; }
        }

        public string Name {
            get { return name; }
        }

        public int OrderStatusIdSource {
            get { return orderStatusIdSource; }
        }

        public bool IsDownloadBypass {
            get { return isDownloadBypass; }
        }

        public bool IsWebDriven {
            get { return isWebDriven; }
        }

        public string DisplayName {
            get { return displayName; }
        }

        public OrderPipelineProcessor() {
        }

        /// <summary>
        /// The direct casts throw InvalidCastException if a required column holds DBNull, while
        /// displayName uses "as", so a DBNull display name becomes null. The method always returns
        /// true.
        /// </summary>
        public bool LoadFromDataRow(DataRow row) {
            orderPipelineProcessorId = (int)row["orderPipelineProcessorId"];
            name = (string)row["name"];
            orderStatusIdSource = (int)row["orderStatusIdSource"];
            isDownloadBypass = (bool)row["isDownloadBypass"];
            isWebDriven = (bool)row["isWebDriven"];
            displayName = row["displayName"] as string;
            return true;
        }

        public static Dictionary<string, OrderPipelineProcessor> GetAll() {
            return GetAll(SiteNavigation.GetHost());
        }

        public static Dictionary<string, OrderPipelineProcessor> GetAll(string host) {
            Dictionary<string, OrderPipelineProcessor> dict;
            // The host is part of the key so each host's processors are cached apart, e.g. host
            // "shop" gives "OrderPipelineProcessor_GetAll_shop".
            string cacheKey = string.Format("OrderPipelineProcessor_GetAll_{0}", host);
            object cacheValue = Utils.Cache.Get(cacheKey);
            if (null == cacheValue) {
                Database db = DBController.CreateDatabase(host);
                DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_OrderPipeline_Processor_GetAll");
                DataSet ds = db.ExecuteDataSet(dbCommand);
                dict = new Dictionary<string, OrderPipelineProcessor>();
                foreach (OrderPipelineProcessor item in new RecordList<OrderPipelineProcessor>(ds.Tables[0])) {
                    // Dictionary.Add throws ArgumentException on a duplicate name, so processor
                    // names must be unique per host; GetConfiguredProcessors looks processors up
                    // by this name.
                    dict.Add(item.Name, item);
                }

                // Absolute expiry one hour after loading, with no sliding renewal. The same
                // dictionary instance is handed to every caller until it expires, so changing it
                // changes what they all see.
                Utils.Cache.Insert(cacheKey, dict, null, DateTime.Now.AddHours(1), Cache.NoSlidingExpiration);
            } else {
                dict = (Dictionary<string, OrderPipelineProcessor>)cacheValue;
            }

            return dict;
        }

        public static List<OrderPipelineProcessor> GetConfiguredProcessors(string orderPipeline) {
            return GetConfiguredProcessors(SiteNavigation.GetHost(), orderPipeline);
        }

        public static List<OrderPipelineProcessor> GetConfiguredProcessors(string host, string orderPipeline) {
            List<OrderPipelineProcessor> processors = new List<OrderPipelineProcessor>();
            Dictionary<string, OrderPipelineProcessor> dict = GetAll(host);
            OrderPipelineConfigurationSection section = (OrderPipelineConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, OrderPipelineConfigurationSection.SectionName);
            foreach (OrderPipelineConfigurationElement element in section.ProcessorConfigurations) {
                // Pipeline names match case-insensitively, and the first matching element ends the
                // search.
                if (orderPipeline.Equals(element.Name, StringComparison.OrdinalIgnoreCase)) {
                    Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedElementCollection<Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedConfigurationElement> processorConfigurations = element.Processors;
                    for (int i = 0; i < processorConfigurations.Count; i++) {
                        Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedConfigurationElement processorConfig = processorConfigurations.Get(i);
                        string key = processorConfig.Name;
                        // The indexer throws KeyNotFoundException if the configuration names a
                        // processor the database did not return, and this lookup uses the
                        // dictionary's default case-sensitive comparison.
                        processors.Add(dict[key]);
                    }
                    return processors;
                }
            }

            // not found, return empty list
            return processors;
        }

        public static List<OrderPipelineProcessor> GetAllConfiguredProcessors(string host) {
            List<OrderPipelineProcessor> pipelineProcessors = new List<OrderPipelineProcessor>();
            // Used as a set of processor ids, so the first occurrence wins; for pipelines A with
            // ids [1,2] and B with [2,3], the result is [1,2,3], in pipeline order and then
            // configured order.
            Dictionary<int, bool> seenBefore = new Dictionary<int, bool>();

            foreach (string pipelineName in CoreHelper.GetAllOrderPipelines()) {
                List<OrderPipelineProcessor> processors = GetConfiguredProcessors(host, pipelineName);
                foreach (OrderPipelineProcessor processor in processors) {
                    if (!seenBefore.ContainsKey(processor.OrderPipelineProcessorId)) {
                        pipelineProcessors.Add(processor);
                        seenBefore.Add(processor.OrderPipelineProcessorId, true);
                    }
                }
            }

            return pipelineProcessors;
        }
    }
}
