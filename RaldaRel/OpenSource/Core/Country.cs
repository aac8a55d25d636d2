/*
 * Serializable data object for one country row, filled from stored procedure results through
 * RecordList and LoadFromDataRow. GetAll can target a given host's database, while Get and
 * GetFromCodeISO3166 query the default database and return the first matching row or null. Setters
 * change only the in-memory object.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// 用于表示国家的类
    /// </summary>
    [Serializable()]
    public class Country : ILoadFromDataRow
    {
        #region public properties
        /// <summary>
        /// Read-only: the id is assigned only by LoadFromDataRow, so a Country built with the
        /// default constructor reports 0.
        /// </summary>
        public int CountryId
        {
            get
            {
                return this.countryId;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public string CodeISO3166
        {
            get
            {
                return this.codeISO3166;
            }
            set
            {
                this.codeISO3166 = value;
            }
        }
        public int SortOrder
        {
            get
            {
                return this.sortOrder;
            }
            set
            {
                this.sortOrder = value;
            }
        }
        #endregion

        #region private fields
        // 表示国家的Id
        private int countryId;
        // 表示国家的名称
        private string name;
        // 表示国家的代码
        private string codeISO3166;
        // 表示国家的排序
        private int sortOrder;
        #endregion

        #region constructors
        /// <summary>
        /// 初始化 Country 类的新实例
        /// </summary>
        public Country() { }
        #endregion

        #region ILoadFromDataRow Members

        /// <summary>
        /// 使用 DataRow 中的数据初始化 Country 类的一个新实例
        /// </summary>
        /// <param name="row">要载入的 DataRow</param>
        /// <returns>若方法调用成功,则为 true；否则为 false</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // Direct casts mean a missing column or a DBNull value throws; the method returns true
            // whenever it completes.
            this.countryId = (int)row["countryId"];
            this.name = (string)row["name"];
            this.codeISO3166 = (string)row["codeISO3166"];
            this.sortOrder = (int)row["sortOrder"];
            return true;
        }

        #endregion

        #region static methods

        /// <summary>
        /// 获取所有的国家
        /// </summary>
        /// <returns>包含上述信息的Country对象列表</returns>
        public static List<Country> GetAll()
        {
            // Delegates with the current host; rows come back in the order the procedure returns
            // them, since nothing here sorts by SortOrder.
            return Country.GetAll(SiteNavigation.GetHost());
        }

        /// <summary>
        /// 获取所有的国家
        /// </summary>
        /// <param name="host">网站标识</param>
        /// <returns>包含上述信息的Country对象列表</returns>
        public static List<Country> GetAll(string host)
        {
            // 数据库对象
            Database database = DBController.CreateDatabase(host);

            // 命令对象
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Country_GetAll");

            // 返回数据集
            DataSet dataSet = database.ExecuteDataSet(dbCommand);

            // 生成返回的数据列表
            return new RecordList<Country>(dataSet.Tables[0]);
        }

        /// <summary>
        /// 通过国家编号获取指定的国家详细信息
        /// </summary>
        /// <param name="countryId">国家编号</param>
        /// <returns>指定的国家详细信息对象</returns>
        public static Country Get(Int32 countryId)
        {
            // 数据库对象
            Database database = DBController.CreateDatabase();
            // 命令对象
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Country_Get", countryId);

            // 返回数据集
            DataSet dataSet = database.ExecuteDataSet(dbCommand);

            // 生成返回的数据列表
            List<Country> countries = new RecordList<Country>(dataSet.Tables[0]);
            // Queries the default database rather than a host's; when several rows come back the
            // first is returned, and when none come back the result is null.
            if (countries != null && countries.Count > 0)
                return countries[0];
            else
                return null;
        }

        /// <summary>
        /// 通过国家代码获取指定的国家详细信息
        /// </summary>
        /// <param name="codeISO3166">国家代码</param>
        /// <returns>指定的国家详细信息对象</returns>
        public static Country GetFromCodeISO3166(string codeISO3166)
        {
            // 数据库对象
            Database database = DBController.CreateDatabase();
            // 命令对象
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Country_GetFromCodeISO3166", codeISO3166);
            // 返回数据集
            DataSet dataSet = database.ExecuteDataSet(dbCommand);

            // 生成返回的数据列表
            RecordList<Country> countries = new RecordList<Country>(dataSet.Tables[0]);
            // Follows the same rule as Get: null when nothing matches, otherwise the first row, so
            // a duplicated code yields whichever row the procedure returns first.
            if (null == countries || 0 == countries.Count)
                return null;
            else
                return countries[0];
        }
        #endregion
    }
}
