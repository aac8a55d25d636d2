/*
 * ProductType holds one product type, an id and a name, loaded from a DataRow whose name column is
 * productType. GetAll runs the type-listing stored procedure and returns the first result table as
 * a list, with RecordList calling LoadFromDataRow for each row.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Data;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// 商品类别，这个类别和数据库相关联
    /// 一个商品有且只有一个商品类别，一个类别包含多种商品
    /// </summary>
    public class ProductType : ILoadFromDataRow
    {
        private int productTypeId;
        private string type;

        /// <summary>
        /// 类型ID
        /// </summary>
        public int ProductTypeId
        {
            get { return this.productTypeId; }
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductType()
        {}

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool LoadFromDataRow(DataRow row)
        {
            this.productTypeId = (int)row["productTypeId"];
            // The column is named productType, not type, and the cast throws InvalidCastException
            // on DBNull.
            this.type = (string)row["productType"];
            return true;
        }

        /// <summary>
        /// 从数据库取出类型值
        /// </summary>
        /// <returns></returns>
        public List<ProductType> GetAll()
        {
            // GetAll reads no instance state, but it is an instance method, so callers need a
            // ProductType object to call it.
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_ProductType_GetAll"));

            return new RecordList<ProductType>(ds.Tables[0]);
        }
    }
}
