/*
 * Helpers for reading nullable database values and for running a stored procedure into a DataSet.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public static class DBHelper
    {
        #region Convertion

        /// <summary>
        /// DBNull becomes null; any other value is unboxed, so a boxed value of another type (a
        /// long, for example) or a C# null throws.
        /// </summary>
        public static int? ToNullableInt(object o)
        {
            if (DBNull.Value == o)
                return null;
            else
                return (int)o;
        }

        public static decimal? ToNullableDecimal(object o)
        {
            if (DBNull.Value == o)
                return null;
            else
                return (decimal)o;
        }

        public static bool? ToNullableBoolean(object o)
        {
            if (DBNull.Value == o)
                return null;
            else
                return (bool)o;
        }

        public static DateTime? ToNullableDateTime(object o)
        {
            if (DBNull.Value == o)
                return null;
            else
                return (DateTime)o;
        }

        #endregion

        public static DataSet ExecuteSQL(string sproc, params object[] parameterValues)
        {
            Database db = DBController.CreateDatabase();
            // Without values the plain overload is used; otherwise the values are assigned to the
            // procedure's parameters in the order given.
            DbCommand cmd = parameterValues.Length > 0 ? db.GetStoredProcCommand(sproc, parameterValues) : db.GetStoredProcCommand(sproc);
            return db.ExecuteDataSet(cmd);
        }
    }
}
