/*
 * Reads shipping carriers: each carrier's id, name and tracking-URL format come from one DataRow,
 * and GetAll loads the rows the carrier procedure returns from the default database.
 */
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

namespace RaldaRel.OpenSource.Core
{
    public class ShipCarrier : ILoadFromDataRow
    {
        private int carrierId;
        private string name;
        private string trackingUrlFormat;

        #region Properties
        public int CarrierId
        {
            get { return carrierId; }
        }

        public string Name
        {
            get { return name; }
        }
        public string TrackingUrlFormat
        {
            get { return trackingUrlFormat; }
        }
        #endregion

        /// <summary>
        /// All three columns are cast directly, so a DBNull name or tracking format throws
        /// InvalidCastException instead of becoming null.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            this.carrierId = (int)row["carrierId"];
            this.name = (string)row["name"];
            this.trackingUrlFormat = (string)row["trackingUrlFormat"];

            return true;
        }

        public static List<ShipCarrier> GetAll()
        {
            Database database = DBController.CreateDatabase();
            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_ShipCarrier_GetAll");
            System.Data.DataSet dsView = database.ExecuteDataSet(oleDbCommand);

            // Only the first result table is read.
            return new RecordList<ShipCarrier>(dsView.Tables[0]);
        }
    }
}
