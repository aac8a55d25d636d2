using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// How a product is delivered (lookup row); a downloadable type ships nothing.
    /// </summary>
    public class ShipType : ILoadFromDataRow
    {
        private int shipTypeId;
        private string type;
        private bool isDownloadable;

        public int ShipTypeId
        {
            get { return shipTypeId; }
        }

        public string Type
        {
            get { return type; }
        }

        public bool IsDownloadable
        {
            get { return isDownloadable; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            shipTypeId = (int)row["shipTypeId"];
            type = (string)row["type"];
            isDownloadable = (bool)row["isDownloadable"];
            return true;
        }

        /// <summary>
        /// Gets whether a shipping method is the name of one of the site's downloadable ship types.
        /// </summary>
        public static bool IsDownloadMethod(string host, string shippingMethod)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_ShipType_GetAll");
            foreach (ShipType shipType in new RecordList<ShipType>(db.ExecuteDataSet(cmd).Tables[0]))
                if (shipType.IsDownloadable && string.Equals(shipType.Type, shippingMethod, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
