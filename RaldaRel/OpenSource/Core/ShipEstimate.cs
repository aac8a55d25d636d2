/*
 * Maps one row of the ship-estimate lookup table for LINQ to SQL, with an identity key, a required
 * text estimate and an optional lead time in days. Each setter raises PropertyChanging before
 * storing and PropertyChanged after, and only when the value differs, which a change-tracking data
 * context uses to notice edits. LoadFromDataRow fills the same properties from a plain DataRow
 * through those setters. The static Delete removes a row through a data context it opens and
 * disposes.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace RaldaRel.OpenSource.Core
{
    [Table(Name = "dbo.RENBELIX_Ship_Estimate_lkp")]
    public class ShipEstimate : ILoadFromDataRow, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance with an empty property name is sent for every PropertyChanging, so
        /// handlers learn that something will change but not which property.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// AutoSync.OnInsert with IsDbGenerated makes LINQ to SQL take the key from the database
        /// after an insert rather than writing this property.
        /// </summary>
        [Column(Storage = "_ShipEstimateId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, Name = "shipEstimateId")]
        public int ShipEstimateId
        {
            get
            {
                return this._ShipEstimateId;
            }
            set
            {
                // Equal values skip the body, so assigning the current value raises no events.
                if ((this._ShipEstimateId != value))
                {
                    this.SendPropertyChanging();
                    this._ShipEstimateId = value;
                    this.SendPropertyChanged("ShipEstimateId");
                }
            }
        }

        [Column(Storage = "_Estimate", DbType = "NVarChar(150) NOT NULL", CanBeNull = false, Name = "estimate")]
        public string Estimate
        {
            get
            {
                return this._Estimate;
            }
            set
            {
                if ((this._Estimate != value))
                {
                    this.SendPropertyChanging();
                    this._Estimate = value;
                    this.SendPropertyChanged("Estimate");
                }
            }
        }

        [Column(Storage = "_LeadTimeDays", DbType = "Int", Name = "leadTimeDays")]
        public System.Nullable<int> LeadTimeDays
        {
            get
            {
                return this._LeadTimeDays;
            }
            set
            {
                // Nullable comparison: null to 5 or 5 to null counts as a change, null to null
                // does not.
                if ((this._LeadTimeDays != value))
                {
                    this.SendPropertyChanging();
                    this._LeadTimeDays = value;
                    this.SendPropertyChanged("LeadTimeDays");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private int _ShipEstimateId;
        private string _Estimate;
        private System.Nullable<int> _LeadTimeDays;
        /// <summary>
        /// Goes through the property setters, so subscribed handlers get events for each value that
        /// differs from the current one. A DBNull id or estimate makes the cast throw.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            this.ShipEstimateId = (int)row["shipEstimateId"];
            this.Estimate = (string)row["estimate"];
            this.LeadTimeDays = DBHelper.ToNullableInt(row["leadTimeDays"]);
            return true;
        }

        protected virtual void SendPropertyChanging()
        {
            // Copying the handler to a local first means an unsubscribe on another thread between
            // the check and the call cannot leave it null.
            PropertyChangingEventHandler handler = this.PropertyChanging;
            if ((handler != null))
            {
                handler(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static void Delete(int shipEstimateId)
        {
            RENBELIXDataContext db = RENBELIXDataContext.GetDataContext();

            try
            {
                // Single throws InvalidOperationException when no estimate or more than one has
                // this id, before anything is deleted; the finally block still disposes the
                // context.
                ShipEstimate item = db.ShipEstimates.Single(s => s.ShipEstimateId == shipEstimateId);
                db.ShipEstimates.DeleteOnSubmit(item);
                db.SubmitChanges();
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
