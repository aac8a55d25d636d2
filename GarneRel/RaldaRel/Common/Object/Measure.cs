using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Data;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;
using GarneRel.RaldaRel;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// 单位基类，购物车内的单位计量都是共享一个存储过程
    /// 通过传递存储过程名称来解决单位的添加修改和删除
    /// </summary>
    public class Measure : ILoadFromDataRow
    {
        /// <summary>
        /// One class serves every unit kind; each kind has its own procedure family named "RENBELIX_" +
        /// sprocName + action, so sprocName "Size" calls RENBELIX_Size_GetAll, RENBELIX_Size_Add,
        /// RENBELIX_Size_Update and RENBELIX_Size_Delete.
        /// </summary>
        private int id;
        private int sortOrder;
        private string measure;

        /// <summary>
        /// 唯一标识
        /// </summary>
        public int Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string MeasureName
        {
            get { return this.measure; }
        }

        /// <summary>
        /// 排序值
        /// </summary>
        public int SortOrder
        {
            get { return this.sortOrder; }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Measure()
        { }

        /// <summary>
        /// 根据dataRow加载
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool LoadFromDataRow(DataRow row)
        {
            this.id = (int)row["Id"];
            this.measure = (string)row["measure"];
            // Every row must carry Id, measure and sortOrder; a NULL in any of them throws on the
            // cast.
            this.sortOrder = (int)row["sortOrder"];
            return true;
        }


        #region 单位

        #region 取值

        /// <summary>
        /// 获取单位列表
        /// </summary>
        /// <param name="sprocName"></param>
        /// <returns></returns>
        public static List<Measure> GetAll(string sprocName)
        {
            Database database = DBController.CreateDatabase();
            // sprocName becomes part of the procedure name, not a parameter value; a name with no
            // matching procedure makes the call fail.
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_" + sprocName + "_GetAll"));

            return new RecordList<Measure>(ds.Tables[0]);
        }

        #endregion

        #region 添加修改删除

        // Add
        /// <summary>
        /// 添加单位
        /// </summary>
        /// <param name="sprocName">存储过程名称</param>
        /// <param name="measureName">单位名称</param>
        /// <returns>int</returns>
        public static int Add(string sprocName, string measureName, int sortOrder)
        {
            Database database = DBController.CreateDatabase();
            // The Add procedure must return the new id as the first column of the first row. No
            // row gives a null scalar and ToString throws; a non-numeric value makes int.Parse
            // throw.
            return int.Parse(database.ExecuteScalar(database.GetStoredProcCommand("RENBELIX_" + sprocName + "_Add",
                                                            measureName, sortOrder)).ToString());
        }

        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="sprocName">存储过程名称</param>
        /// <param name="Id">类型ID</param>
        /// <param name="measureName">单位名称</param>
        public static void Update(string sprocName, int Id, string measureName, int sortOrder)
        {
            Database database = DBController.CreateDatabase();
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_" + sprocName + "_Update",
                                                                    Id, measureName, sortOrder));
        }

        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="sprocName">存储过程名称</param>
        /// <param name="Id">单位ID</param>
        public static void Delete(string sprocName, int Id)
        {
            Database databse = DBController.CreateDatabase();
            databse.ExecuteNonQuery(databse.GetStoredProcCommand("RENBELIX_" + sprocName + "_Delete",
                                                                Id));
        }

        #endregion

        #endregion
    }
}
