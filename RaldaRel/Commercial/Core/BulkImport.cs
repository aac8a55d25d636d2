using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// An uploaded product file waiting to be imported: tab-separated lines, the first a header.
    /// </summary>
    public class BulkImport : ILoadFromDataRow
    {
        private int bulkImportId;
        private string data;

        public int BulkImportId
        {
            get { return bulkImportId; }
        }

        public string Data
        {
            get { return data; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            bulkImportId = (int)row["bulkImportId"];
            data = (string)row["data"];
            return true;
        }

        /// <summary>
        /// Gets a site's imports that are not completed yet, oldest first.
        /// </summary>
        public static List<BulkImport> GetNew(string host)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<BulkImport>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_BulkImport_GetNew")).Tables[0]);
        }

        /// <summary>
        /// Records an import as completed, with its count of product lines, of those imported and its log.
        /// </summary>
        public static void MarkAsCompleted(string host, int bulkImportId, int total, int successful, string log)
        {
            Database db = DBController.CreateDatabase(host);
            db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_BulkImport_MarkAsCompleted", bulkImportId, total, successful, log));
        }
    }
}
