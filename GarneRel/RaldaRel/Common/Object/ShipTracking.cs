using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    public class ShipTracking : ILoadFromDataRow
    {
        private ShipCarrier carrier;
        private int shipTrackingId;
        private int carrierId;
        private string trackingNumber;
        private DateTime shipDate;

        public int ShipTrackingId
        {
            get { return shipTrackingId; }
        }

        public int CarrierId
        {
            get { return carrierId; }
        }

        public string TrackingNumber
        {
            get { return trackingNumber; }
        }

        public DateTime ShipDate
        {
            get { return shipDate; }
        }

        public ShipCarrier Carrier
        {
            get { return carrier; }
        }

        public string TrackingUrl
        {
            // The carrier must already be loaded, or this throws. Its format puts the tracking
            // number at {0}, so "track?id={0}" with "ABC123" gives "track?id=ABC123".
            get { return string.Format(carrier.TrackingUrlFormat, trackingNumber); }
        }

        public ShipTracking() { }

        // Populate a ShipTracking from a data row.
        public bool LoadFromDataRow(DataRow row)
        {
            // These casts throw on DBNull, so every column must be non-null.
            shipTrackingId = (int)row["shipTrackingId"];
            carrierId = (int)row["carrierId"];
            trackingNumber = (string)row["trackingNumber"];
            shipDate = (DateTime)row["shipDate"];

            // Carrier rows must be loaded with this relation, or loading fails.
            if (row.Table.DataSet.Relations.Contains("shiptracking_shipcarrier"))
            {
                // Takes the first parent carrier row and assumes one exists.
                carrier = new RecordList<ShipCarrier>(row.GetParentRows("shiptracking_shipcarrier"))[0];
            }
            else
            {
                throw new ApplicationException("Ship Carrier data is expected when loading ShipTracking.");
            }

            return true;
        }
        /// <summary>
        /// Deletes the specified order shipping tracking information.
        /// </summary>
        /// <param name="shipTrackingId">The ship tracking id.</param>
        public static void Delete(int shipTrackingId)
        {
            Database db = DBController.CreateDatabase();
            // Values are matched to the procedure's parameters by position, so their order must
            // follow the procedure's.
            DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_ShipTracking_Delete", shipTrackingId);
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Adds new shipping tracking to the specified order items.
        /// </summary>
        /// <param name="carrierId">The carrier id.</param>
        /// <param name="trackingNumber">The tracking number.</param>
        /// <param name="shipDate">The ship date.</param>
        /// <param name="orderItemids">The order items.</param>
        public static void Add(int carrierId, string trackingNumber, DateTime shipDate, List<int> orderItemids)
        {
            // An empty list writes nothing and raises no error. A null list throws.
            if (orderItemids.Count > 0)
            {
                Database db = DBController.CreateDatabase();
                // All order item ids travel as one string argument.
                DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_ShipTracking_Add", carrierId, trackingNumber, shipDate, Utils.ConvertIdsToString(orderItemids));
                db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Updates the specified ship tracking.
        /// </summary>
        /// <param name="shipTrackingId">The ship tracking id.</param>
        /// <param name="carrierId">The carrier id.</param>
        /// <param name="trackingNumber">The tracking number.</param>
        /// <param name="shipDate">The ship date.</param>
        /// <param name="orderItemids">The order items.</param>
        public static void Update(int shipTrackingId, int carrierId, string trackingNumber, DateTime shipDate, List<int> orderItemids)
        {
            // An empty list skips the whole update, so changes to carrier, number or date are
            // dropped too.
            if (orderItemids.Count > 0)
            {
                Database db = DBController.CreateDatabase();
                DbCommand dbCommand = db.GetStoredProcCommand("RENBELIX_ShipTracking_Update", shipTrackingId, carrierId, trackingNumber, shipDate, Utils.ConvertIdsToString(orderItemids));
                db.ExecuteNonQuery(dbCommand);
            }
        }
    }
}
