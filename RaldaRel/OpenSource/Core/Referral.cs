/*
 * Holds one referral record (id, source text, sort order) filled from a data row, and reads the
 * rows of a stored procedure's first result table into an array of these records.
 */
using System.Data;
using System.Data.Common;

namespace RaldaRel.OpenSource.Core {
    public class Referral : ILoadFromDataRow {
        private int referralId;

        /// <summary>
        /// Read-only from outside; only LoadFromDataRow sets it.
        /// </summary>
        public int ReferralId {
            get { return referralId; }
        }
        private string source;

        public string Source {
            get { return source; }
            set { source = value; }
        }
        private int sortOrder;

        public int SortOrder {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        public Referral() { }

        /// <summary>
        /// The integer casts throw if a column is missing or DBNull, while a DBNull source becomes
        /// null; it otherwise always returns true.
        /// </summary>
        public bool LoadFromDataRow(DataRow row) {
            // referralId (integer)
            referralId = (int)row["referralId"];

            // source (nvarchar)
            source = row["source"] as string;

            // sortOrder (integer)
            sortOrder = (int)row["sortOrder"];

            return true;
        }

        ///<summary>Get the full list of Referrals.</summary>
        ///<returns>An array of Referral objects.</returns>
        public Referral[] GetAll() {
            // This is an instance method but does not use this object's fields.
            Microsoft.Practices.EnterpriseLibrary.Data.Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Referral_GetAll");

            DataSet dsReferral = database.ExecuteDataSet(dbCommand);

            // Only the first table of the result set is used.
            RecordList<Referral> referrals = new RecordList<Referral>(dsReferral.Tables[0]);

            return referrals.ToArray();
        }
    }
}
