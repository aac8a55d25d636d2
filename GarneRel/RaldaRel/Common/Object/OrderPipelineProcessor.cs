/*
 * Holds one order pipeline processor row and works out which processors each named order pipeline
 * uses. GetAll loads every processor for a host once, keys them by name and keeps the dictionary
 * in the application cache with a SQL dependency. Later calls reuse the same instances until the
 * underlying data changes. GetConfiguredProcessors reads the host's orderPipelineConfiguration
 * section and maps the processor names listed for one pipeline onto that cached dictionary,
 * keeping the configured order. GetAllConfiguredProcessors repeats this for every pipeline
 * Utils.GetAllOrderPipelines returns and removes duplicates by id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using GarneRel.RaldaRel.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.Caching;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// Summary description for OrderPipelineStepProcessor.
    /// </summary>
    public class OrderPipelineProcessor : ILoadFromDataRow
    {
        #region 构造函数

        public OrderPipelineProcessor()
        { }

        #endregion

        #region 实现 ILoadFromDataRow 接口
        /// <summary>
        /// 使用 DataRow 中的数据初始化 OrderPipelineProcessor 类的一个新实例
        /// </summary>
        /// <param name="row">用于初始化 OrderPipelineProcessor 类新实例的 DataRow</param>
        /// <returns>若方法调用成功,则为 true；否则为 false</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // Direct casts throw InvalidCastException on DBNull, so these five columns must hold
            // values in every row.
            this.orderPipelineProcessorId = (int)row["orderPipelineProcessorId"];
            this.name = (string)row["name"];
            this.orderStatusIdSource = (int)row["orderStatusIdSource"];
            this.isDownloadBypass = (bool)row["isDownloadBypass"];
            this.isWebDriven = (bool)row["isWebDriven"];

            // displayName is read with as, so a DBNull becomes null; after loading, DisplayName
            // may be null while Name cannot be.
            this.displayName = row["displayName"] as string;
            return true;
        }
        #endregion

        #region 自定义公开 属性
        /// <summary>
        /// OrderPipelineProcessor Id
        /// </summary>
        public int OrderPipelineProcessorId
        {
            get { return this.orderPipelineProcessorId; }
        }

        /// <summary>
        /// OrderPipelineProcessor Name
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// OrderPipeLine Process Source OrderStatusId
        /// </summary>
        public int OrderStatusIdSource
        {
            get { return this.orderStatusIdSource; }
        }

        /// <summary>
        /// 是否过滤掉可下载产品
        /// </summary>
        public bool IsDownloadBypass
        {
            get { return this.isDownloadBypass; }
        }

        /// <summary>
        /// 该processor是否需要用户输入
        /// </summary>
        public bool IsWebDriven
        {
            get { return this.isWebDriven; }
        }

        /// <summary>
        /// 该processor的表述对象
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }
        
        #endregion

        #region 静态方法，读写数据库方
        /// <summary>
        /// 获取网站所有定义的OrderPipelineProcessor
        /// </summary>
        /// <returns>key为name,value为Object的字典</returns>
        public static Dictionary<string, OrderPipelineProcessor> GetAll()
        {
            // Delegates to the host overload using the host that SiteNavigation.GetHost() returns.
            return OrderPipelineProcessor.GetAll(SiteNavigation.GetHost());
        }

        /// <summary>
        /// 获取网站所有定义的OrderPipelineProcessor
        /// </summary>
        /// <returns>key为name,value为Object的字典</returns>
        public static Dictionary<string, OrderPipelineProcessor> GetAll(string host)
        {
            Dictionary<string, OrderPipelineProcessor> allOrderPipelineProcessors = null;
            // There is one cache entry per host; for example, host "shop1" gives the key
            // "OrderPipelineProcessor_GetAll_shop1".
            string key = String.Format("OrderPipelineProcessor_GetAll_{0}", host);
            object cached = Utils.Cache.Get(key);
            if (null == cached)
            {
                // 新建数据库对象
                Database database = DBController.CreateDatabase(host);

                // 使用存储特定命令
                DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_OrderPipeline_Processor_GetAll");
                // The dependency is built from the command before the command runs, as
                // SqlCacheDependency requires, so the query's change notification is registered
                // and the cache entry is dropped when the data changes.
                SqlCacheDependency sqlCacheDependency = DBController.GetSqlCacheDependency(host, (SqlCommand)dbCommand);

                // 返回数据集
                DataSet dataSet = (DataSet)database.ExecuteDataSet(dbCommand);

                allOrderPipelineProcessors = new Dictionary<string, OrderPipelineProcessor>();
                foreach (OrderPipelineProcessor step in new RecordList<OrderPipelineProcessor>(dataSet.Tables[0]))
                {
                    // Dictionary.Add throws ArgumentException if two rows share a name, so
                    // processor names must be unique per host; every later lookup uses these exact
                    // names as keys.
                    allOrderPipelineProcessors.Add(step.Name, step);
                }

                // The cached dictionary and its processor objects are the same instances handed to
                // every later caller, so changing them affects every user of this host's entry.
                Utils.Cache.Insert(key, allOrderPipelineProcessors, sqlCacheDependency);
            }
            else
            {
                // On a cache hit the database is not touched.
                allOrderPipelineProcessors = (Dictionary<string, OrderPipelineProcessor>)cached;
            }

            return allOrderPipelineProcessors;
        }

        /// <summary>
        /// 获取指定的Order Pipeline对应的所有的手工处理的processors
        /// </summary>
        /// <param name="orderPipeline">"Checkout" or "Finance"</param>
        /// <returns>可修改的所有符合条件的"OrderPipelineProcessor"的List</returns>
        public static List<OrderPipelineProcessor> GetConfiguredProcessors(string orderPipeline)
        {
            return GetConfiguredProcessors(SiteNavigation.GetHost(), orderPipeline);
        }

        /// <summary>
        /// 获取指定的Order Pipeline对应的所有的手工处理的processors
        /// </summary>
        /// <param name="host">网站标识</param>
        /// <param name="orderPipeline">"Checkout" or "Finance"</param>
        /// <returns>可修改的所有符合条件的"OrderPipelineProcessor"的List</returns>
        public static List<OrderPipelineProcessor> GetConfiguredProcessors(string host, string orderPipeline)
        {
            // 返回数据集
            List<OrderPipelineProcessor> configuredProcessors = new List<OrderPipelineProcessor>();

            // 获取全部Processors
            Dictionary<string, OrderPipelineProcessor> allOrderPipelineProcessors = OrderPipelineProcessor.GetAll(host);
            OrderPipelineConfigurationSection configurationSection = (OrderPipelineConfigurationSection)SqlConfigurationController.GetSection(host, "orderPipelineConfiguration");
            foreach (OrderPipelineConfigurationElement item in configurationSection.ProcessorConfigurations)
            {
                // Pipeline names match case-insensitively, so "checkout" selects a "Checkout"
                // element; orderPipeline must not be null because Equals is called on it.
                if (orderPipeline.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
                {
                    Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedElementCollection<Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedConfigurationElement> processors = item.Processors;
                    for (int i = 0; i < processors.Count; i++)
                    {
                        Microsoft.Practices.EnterpriseLibrary.Common.Configuration.NamedConfigurationElement processor = processors.Get(i);
                        string name = processor.Name;
                        // Each configured name must exist in the processor dictionary, or the
                        // indexer throws KeyNotFoundException. The list keeps the configured order
                        // and holds the same processor twice if the configuration lists it twice.
                        configuredProcessors.Add(allOrderPipelineProcessors[name]);
                    }

                    // Only the first matching configuration element is used; any later element
                    // with the same name is ignored.
                    return configuredProcessors;
                }
            }

            // When no element matches, the result is an empty list, not null.
            return configuredProcessors;
        }

        /// <summary>
        /// 获取所有定义在所有Order Pipeline里面的Processors,已经去掉了重复项目
        /// </summary>
        /// <param name="host">网站标识</param>
        /// <returns>可修改的所有符合条件的"OrderPipelineProcessor"的List</returns>
        public static List<OrderPipelineProcessor> GetAllConfiguredProcessors(string host)
        {
            // 返回数据集
            List<OrderPipelineProcessor> allConfiguredProcessors = new List<OrderPipelineProcessor>();
            // Serves only as a set of the processor ids already added.
            Dictionary<int, bool> processed = new Dictionary<int, bool>();

            foreach (string pipeline in Utils.GetAllOrderPipelines())
            {
                foreach (OrderPipelineProcessor processor in OrderPipelineProcessor.GetConfiguredProcessors(host, pipeline))
                {
                    // The first occurrence wins, and order follows pipeline order and then
                    // configured order: Checkout [A, B] and Finance [B, C] give [A, B, C].
                    if (!processed.ContainsKey(processor.OrderPipelineProcessorId))
                    {
                        allConfiguredProcessors.Add(processor);
                        processed.Add(processor.OrderPipelineProcessorId, true);
                    }
                }
            }

            return allConfiguredProcessors;
        }
        #endregion

        #region private字段
        private int orderPipelineProcessorId;
        private int orderStatusIdSource;
        private string name;
        private string displayName;
        private bool isDownloadBypass;
        private bool isWebDriven;
        #endregion
    }
}
