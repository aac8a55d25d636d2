// Stand-in for Enterprise Library's SqlDatabase: SQL Server through System.Data.SqlClient.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }

        public override string BuildParameterName(string name)
        {
            return name.StartsWith("@") ? name : "@" + name;
        }

        /// <summary>Reads the procedure's parameters from INFORMATION_SCHEMA.PARAMETERS.</summary>
        protected override void DeriveParameters(DbCommand discoveryCommand)
        {
            string name = discoveryCommand.CommandText;
            int dot = name.LastIndexOf('.');
            // The schema prefix is dropped and SCHEMA_NAME() is used instead, so "other.Proc"
            // reads Proc in the caller's default schema. Enterprise Library's derivation through
            // SqlCommandBuilder uses the named schema.
            name = name.Substring(dot + 1).Trim('[', ']');
            using (SqlConnection connection = (SqlConnection)CreateConnection())
            {
                connection.Open();
                // No @RETURN_VALUE parameter is added here, unlike with
                // SqlCommandBuilder.DeriveParameters.
                SqlCommand query = new SqlCommand("SELECT PARAMETER_NAME, DATA_TYPE, PARAMETER_MODE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE " +
                    "FROM INFORMATION_SCHEMA.PARAMETERS WHERE SPECIFIC_NAME = @name AND SPECIFIC_SCHEMA = SCHEMA_NAME() AND ORDINAL_POSITION > 0 " +
                    "ORDER BY ORDINAL_POSITION", connection);
                query.Parameters.AddWithValue("@name", name);
                using (SqlDataReader reader = query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        SqlParameter parameter = new SqlParameter();
                        parameter.ParameterName = BuildParameterName(reader.GetString(0));
                        parameter.SqlDbType = ToSqlDbType(reader.GetString(1));
                        string mode = reader.GetString(2);
                        parameter.Direction = mode == "IN" ? ParameterDirection.Input : mode == "OUT" ? ParameterDirection.Output : ParameterDirection.InputOutput;
                        if (!reader.IsDBNull(3))
                            parameter.Size = (int)Math.Min(Convert.ToInt64(reader.GetValue(3)), int.MaxValue);
                        if (parameter.SqlDbType == SqlDbType.Decimal && !reader.IsDBNull(4))
                        {
                            parameter.Precision = Convert.ToByte(reader.GetValue(4));
                            parameter.Scale = Convert.ToByte(reader.GetValue(5));
                        }
                        discoveryCommand.Parameters.Add(parameter);
                    }
                }
            }
        }

        private static SqlDbType ToSqlDbType(string dataType)
        {
            // date, datetime2 and timestamp become DateTime, and unlisted types become NVarChar,
            // rather than each getting its exact SqlDbType.
            switch (dataType.ToLowerInvariant())
            {
                case "int": case "integer": case "mediumint": return SqlDbType.Int;
                case "bigint": return SqlDbType.BigInt;
                case "smallint": return SqlDbType.SmallInt;
                case "tinyint": return SqlDbType.TinyInt;
                case "bit": return SqlDbType.Bit;
                case "decimal": case "numeric": return SqlDbType.Decimal;
                case "money": case "smallmoney": return SqlDbType.Money;
                case "float": case "double": case "real": return SqlDbType.Float;
                case "datetime": case "date": case "timestamp": case "smalldatetime": case "datetime2": return SqlDbType.DateTime;
                case "uniqueidentifier": case "uuid": return SqlDbType.UniqueIdentifier;
                case "varbinary": case "binary": case "blob": case "longblob": case "mediumblob": case "image": return SqlDbType.VarBinary;
                case "xml": return SqlDbType.Xml;
                default: return SqlDbType.NVarChar;
            }
        }
    }
}
