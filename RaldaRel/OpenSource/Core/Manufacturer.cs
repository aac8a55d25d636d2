/*
 * Manufacturer rows are read and written through stored procedures on a database obtained from
 * DBController, and instances are filled only through LoadFromDataRow from a result table, so
 * their properties are read-only snapshots. The parameterless GetAll and the Add overload without
 * a host pass SiteNavigation.GetHost() to their host overloads, while Get, Update and Delete call
 * CreateDatabase with no argument.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public class Manufacturer : ILoadFromDataRow
    {
        private int manufacturerId;
        private string name;
        private string url;
        private int? imageId;

        public int ManufacturerId
        {
            get { return manufacturerId; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Url
        {
            get { return url; }
        }

        public int? ImageId
        {
            get { return this.imageId; }
        }

        public Manufacturer()
        {

        }

        /// <summary>
        /// The direct casts on manufacturerId and name throw for DBNull or mismatched types, while
        /// url uses as, so a DBNull url becomes null; the method always reports true.
        /// </summary>
        public Boolean LoadFromDataRow(DataRow row)
        {
            this.manufacturerId = (int)row["manufacturerId"];
            this.name = (string)row["name"];
            this.imageId = DBHelper.ToNullableInt(row["imageId"]);
            this.url = row["url"] as string;
            return true;
        }

        public static Manufacturer[] GetAll()
        {
            return GetAll(SiteNavigation.GetHost());
        }

        public static Manufacturer[] GetAll(string host)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Manufacturer_GetAll");
            DataSet ds = db.ExecuteDataSet(cmd);
            // Only the first table of the result set is turned into records.
            RecordList<Manufacturer> recordList = new RecordList<Manufacturer>(ds.Tables[0]);

            return recordList.ToArray();
        }

        public static Manufacturer Get(int manufacturerId)
        {
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Manufacturer_Get", manufacturerId);
            DataSet ds = db.ExecuteDataSet(cmd);
            RecordList<Manufacturer> recordList = new RecordList<Manufacturer>(ds.Tables[0]);
            // Yields the first matching record, or null when the procedure returned no rows.
            if (recordList != null && recordList.Count > 0)
                return recordList[0];
            else
                return null;
        }

        public static int Add(String name, int? imageId, String url)
        {
            return Add(SiteNavigation.GetHost(), name, imageId, url);
        }

        public static int Add(String host, String name, int? imageId, String url)
        {
            Database db = DBController.CreateDatabase(host);
            // Values are passed positionally, so their order must match the stored procedure's
            // parameter order.
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Manufacturer_Add", name, imageId, url);
            object result = db.ExecuteScalar(cmd);
            // ExecuteScalar gives the first column of the first row, taken as the new id; a result
            // of 42 becomes "42" and then 42, and a null result throws before parsing.
            return int.Parse(result.ToString());
        }

        public static void Update(int manufacturerId, String name, int? imageId, String url)
        {
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Manufacturer_Update", manufacturerId, name, imageId, url);
            db.ExecuteNonQuery(cmd);
        }

        public static void Delete(int manufacturerId)
        {
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Manufacturer_Delete", manufacturerId);
            db.ExecuteNonQuery(cmd);
        }
    }
}
