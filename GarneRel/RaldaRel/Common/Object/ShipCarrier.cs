/*
 * Represents a shipping carrier loaded from the database: an id, a name and a tracking URL format,
 * exposed only through getters. GetAll runs RENBELIX_ShipCarrier_GetAll and builds a RecordList
 * from the first result table, which it returns as a List<ShipCarrier>.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    public class ShipCarrier : ILoadFromDataRow
    {
        #region Private Fields

        private int carrierId;
        private string name;
        private string trackingUrlFormat;
        
        #endregion

        #region Public Properties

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


        public ShipCarrier()
        {
        }

        /// <summary>
        /// This is the only place the fields get values, because the properties have no setters. A
        /// DBNull in any of the three columns makes its cast throw InvalidCastException.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            carrierId = (int)row["carrierId"];
            name = (string)row["name"];
            trackingUrlFormat = (string)row["trackingUrlFormat"];
            return true;
        }

        public static List<ShipCarrier> GetAll()
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database database = DBController.CreateDatabase();

            DbCommand getShipCarriersCommand = database.GetStoredProcCommand("RENBELIX_ShipCarrier_GetAll");
            DataSet shipCarriersDataSet = database.ExecuteDataSet(getShipCarriersCommand);

            return new RecordList<ShipCarrier>(shipCarriersDataSet.Tables[0]);
        }

    }
}
