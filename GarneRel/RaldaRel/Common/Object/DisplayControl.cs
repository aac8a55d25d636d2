/*
 * DisplayControl is a serializable record of a display control id and type, used to control how
 * products, sections and items are shown. It can be built by hand, filled from one DataRow through
 * LoadFromDataRow, or loaded in bulk by GetAll. GetAll runs a stored procedure and turns the first
 * result table into an array, with RecordList<DisplayControl> calling LoadFromDataRow once for
 * each row.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// 显示控件，商品、节、条目通过使用控制的显示方式来控制
    /// 一个返回对象，我将方法放这里，对控件直接操作
    /// </summary>
    [Serializable()]
    public class DisplayControl : ILoadFromDataRow
    {
        /// <summary>
        /// 显示控制Id
        /// </summary>
        private int displayControlId;
        public int DisplayControlId
        {
            get { return this.displayControlId; }
            set { displayControlId = value; }
        }

        /// <summary>
        /// 显示控制类型
        /// </summary>
        private string type;
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DisplayControl()
        {}
        /// <summary>
        /// Sets both fields directly, without touching the database.
        /// </summary>
        public DisplayControl(int displayControlId,
                                string type)
    	{
            this.displayControlId = displayControlId;
            this.type = type;
    	}

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // Both casts require non-null columns: a DBNull in displayControlId or type makes the
            // cast throw InvalidCastException.
            this.displayControlId = (int)row["displayControlId"];
            this.type = (string)row["type"];
            return true;
        }


        /// <summary>
        /// 取值
        /// </summary>
        /// <returns></returns>
        public static DisplayControl[] GetAll()
        {
            // Passes null as the selectionTypeId parameter value, so one procedure serves both the
            // filtered and the unfiltered call.
            return GetAll(null);
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="selectionTypeId"></param>
        /// <returns></returns>
        public static DisplayControl[] GetAll(Nullable<int> selectionTypeId)
        {
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_DisplayControl_GetAll", selectionTypeId));
            // Only the first result table is read; any further tables the procedure returns are
            // ignored.
            RecordList<DisplayControl> dcList = new RecordList<DisplayControl>(ds.Tables[0]);
            return dcList.ToArray();
        }
    }
}
