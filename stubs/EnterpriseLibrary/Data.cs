// Stand-in for Enterprise Library's Data block: Database over ADO.NET, with stored-procedure parameter discovery.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>A database reached through an ADO.NET provider; each command opens its own connection.</summary>
    public abstract class Database
    {
        private static readonly Dictionary<string, DbParameter[]> discovered = new Dictionary<string, DbParameter[]>();
        private readonly string connectionString;
        private readonly DbProviderFactory factory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            this.connectionString = connectionString;
            this.factory = dbProviderFactory;
        }

        public DbConnection CreateConnection()
        {
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            DbCommand command = factory.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = storedProcedureName;
            return command;
        }

        /// <summary>Discovers the procedure's parameters and assigns the values to them in order.</summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            DbParameter[] parameters;
            string key = connectionString + ":" + storedProcedureName;
            lock (discovered)
            {
                if (!discovered.TryGetValue(key, out parameters))
                {
                    DbCommand discovery = GetStoredProcCommand(storedProcedureName);
                    DeriveParameters(discovery);
                    parameters = new DbParameter[discovery.Parameters.Count];
                    discovery.Parameters.CopyTo(parameters, 0);
                    discovery.Parameters.Clear();
                    discovered[key] = parameters;
                }
            }
            foreach (DbParameter p in parameters)
                command.Parameters.Add(((ICloneable)p).Clone());
            int index = 0;
            foreach (DbParameter p in command.Parameters)
            {
                if (p.Direction == ParameterDirection.ReturnValue)
                    continue;
                if (index >= parameterValues.Length)
                    break;
                p.Value = parameterValues[index++] ?? DBNull.Value;
            }
            if (index != parameterValues.Length)
                throw new InvalidOperationException(string.Format("The number of parameters does not match number of values for stored procedure {0}.", storedProcedureName));
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, value);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, DBNull.Value);
        }

        private void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            DbParameter parameter = factory.CreateParameter();
            parameter.ParameterName = BuildParameterName(name);
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[BuildParameterName(name)].Value;
        }

        public virtual string BuildParameterName(string name)
        {
            return name;
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            command.Connection = CreateConnection();
            command.Connection.Open();
            try
            {
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                command.Connection.Close();
                throw;
            }
        }

        /// <summary>
        /// Always opens a new connection. Enterprise Library's Database reuses the connection of an
        /// ambient TransactionScope instead, so commands here share no connection inside a
        /// transaction.
        /// </summary>
        public object ExecuteScalar(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteScalar();
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet dataSet = new DataSet();
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            using (DbConnection connection = CreateConnection())
            {
                command.Connection = connection;
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
            }
            return dataSet;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteDataSet(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteNonQuery(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteScalar(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        /// <summary>Fills the command's parameters with those the server declares for the procedure.</summary>
        protected abstract void DeriveParameters(DbCommand discoveryCommand);
    }
}
