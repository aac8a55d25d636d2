/*
 * Holds one row of a measure lookup table and provides static calls to list, add, update and
 * delete such rows through stored procedures whose names are built from the family name the caller
 * passes. GetAll runs the query and hands the first result table to RecordList to build the list.
 * Each static call creates its own Database from DBController, so no state is shared between
 * calls.
 */
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public class Measure : ILoadFromDataRow
    {

        int id;
        int sortOrder;
        string measure;

        public int Id { get { return id; } }
        public string MeasureName { get { return measure; } }
        public int SortOrder { get { return sortOrder; } }

        public Measure()
        {
        }

        public bool LoadFromDataRow(DataRow row)
        {
            // These casts throw if a column is missing, holds DBNull or has another type, so the
            // row must carry Id, measure and sortOrder.
            id = (int)row["Id"];
            measure = (string)row["measure"];
            sortOrder = (int)row["sortOrder"];

            // Always returns true; failures show up as exceptions instead.
            return true;
        }

        #region Static
        /// <summary>
        /// sprocName selects the procedure family: "Weight" calls RENBELIX_Weight_GetAll, so one class
        /// serves every measure table.
        /// </summary>
        public static List<Measure> GetAll(string sprocName)
        {
            Database db = DBController.CreateDatabase();
            DbCommand comm = db.GetStoredProcCommand("RENBELIX_" + sprocName + "_GetAll");
            DataSet ds = db.ExecuteDataSet(comm);
            // Only the first result table is read; any further tables the procedure returns are
            // ignored.
            return new RecordList<Measure>(ds.Tables[0]);
        }

        public static int Add(string sprocName, string measureName, int sortOrder)
        {
            Database db = DBController.CreateDatabase();
            // Parameter values are matched by position, so their order must follow the procedure's
            // parameter order.
            DbCommand comm = db.GetStoredProcCommand("RENBELIX_" + sprocName + "_Add", measureName, sortOrder);
            object id = db.ExecuteScalar(comm);
            // Going through the string form accepts any numeric type whose text is a plain
            // integer; a null result throws here.
            return int.Parse(id.ToString());
        }

        public static void Update(string sprocName, int Id, string measureName, int sortOrder)
        {
            Database db = DBController.CreateDatabase();
            DbCommand comm = db.GetStoredProcCommand("RENBELIX_" + sprocName + "_Update", Id, measureName, sortOrder);
            db.ExecuteNonQuery(comm);
        }

        public static void Delete(string sprocName, int Id)
        {
            Database db = DBController.CreateDatabase();
            DbCommand comm = db.GetStoredProcCommand("RENBELIX_" + sprocName + "_Delete", Id);
            db.ExecuteNonQuery(comm);
        }
        #endregion //Static
    }
}
