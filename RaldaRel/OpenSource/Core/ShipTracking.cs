using System;
using System.Collections.Generic; 
using System.Data; 
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Represents a tracking number associated with a line item in an order.
	/// </summary>
    public class ShipTracking : ILoadFromDataRow
    {
        //Private Properties
        private int shipTrackingId;
		private int carrierId;
		private string trackingNumber;
        private DateTime shipDate;
		private ShipCarrier carrier;

        //Public properties
		public int ShipTrackingId		{ get { return shipTrackingId; } }
		public int CarrierId			{ get { return carrierId; } }
		public string TrackingNumber	{ get { return trackingNumber; } }
        public DateTime ShipDate		{ get { return shipDate; } }
        public ShipCarrier Carrier      { get { return carrier; } }

        /// <summary>
        /// Returns the url for this shipTracking's tracking number using the ship carrier's url format.
        /// </summary>
        public string TrackingUrl
        {
            // Throws if the carrier was never loaded, since only LoadFromDataRow sets it; the
            // number fills placeholder {0} of the carrier's format.
            get { return String.Format(carrier.TrackingUrlFormat, this.trackingNumber); }
        }

        // Constructors
        public ShipTracking()
        { }

        //Public methods
        /// <summary>
        /// Loads this ShipTracking instance using the given datarow and its related parent rows.
        /// </summary>
        /// <param name="row">Row from the ShipTracking table</param>
        /// <returns>True if successful, otherwise an exception is thrown.</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // Direct casts throw on DBNull, so every one of these columns must be non-null in the
            // row.
            this.shipTrackingId = (int)row["shipTrackingId"];
            this.carrierId = (int)row["carrierId"];
            this.trackingNumber = (string)row["trackingNumber"];
            this.shipDate = (DateTime)row["shipDate"];

            // get the ship carrier
            if (row.Table.DataSet.Relations.Contains("shiptracking_shipcarrier"))
            {
                // Takes the first parent row; with no matching carrier row the indexer throws
                // instead of leaving the carrier null.
                carrier = (ShipCarrier)(new RecordList<ShipCarrier>(row.GetParentRows("shiptracking_shipcarrier")))[0];
            }
            else
            {
                throw new ApplicationException("Ship Carrier data is expected when loading ShipTracking.");
            }

            // Never returns false; any failure surfaces as an exception.
            return true;
        }
        /// <summary>
        /// Deletes an order item shiptracking 
        /// </summary>
        /// <param name="shipTrackingId">Id of the record to delete</param>
        public static void Delete(int shipTrackingId)
        {
            Database database = DBController.CreateDatabase();
            // The id is passed positionally, so its order must match the stored procedure's
            // parameters.
            System.Data.Common.DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_ShipTracking_Delete", shipTrackingId);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Adds a shiptracking for multiple order items with the given information.
        /// </summary>
        /// <param name="carrierId">Id of the ship carrier shipining the items</param>
        /// <param name="trackingNumber">The tracking number for the order items</param>
        /// <param name="shipDate">Date order items shiped</param>
        /// <param name="orderItemids">Ids of order items to associate with shiptracking</param>
        public static void Add(int carrierId, string trackingNumber, DateTime shipDate, List<int> orderItemids)
        {
            // An empty list skips the call entirely, so no tracking row is created without at
            // least one order item.
            if (orderItemids.Count > 0)
            {
                Database database = DBController.CreateDatabase();
                // Order item ids travel as one converted string, so the stored procedure must
                // parse that same format.
                System.Data.Common.DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_ShipTracking_Add",
                    carrierId, trackingNumber, shipDate, Utils.ConvertIdsToString( orderItemids ) );

                database.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Updates multiple order item shiptracking with the given information.
        /// </summary>
        /// <param name="carrierId">Id of the ship carrier shipining the items</param>
        /// <param name="trackingNumber">The tracking number for the order items</param>
        /// <param name="shipDate">Date order items shiped</param>
        /// <param name="orderItemids">Ids of order items to associate with shiptracking</param>
        public static void Update(int shipTrackingId, int carrierId, string trackingNumber, DateTime shipDate, List<int> orderItemids)
        {
            // With no order items nothing is updated, not even carrier, number or date.
            if (orderItemids.Count > 0)
            {
                Database database = DBController.CreateDatabase();
                System.Data.Common.DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_ShipTracking_Update",
                    shipTrackingId, carrierId, trackingNumber, shipDate, Utils.ConvertIdsToString(orderItemids));

                database.ExecuteNonQuery(dbCommand);
            }
        }
    }
}
