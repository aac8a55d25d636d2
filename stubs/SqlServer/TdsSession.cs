// Stand-in for SQL Server: one TDS connection, answered from a MariaDB connection.
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly string mariaDb;
        MySqlConnection db;
        int packetSize = 4096;
        byte[] tdsVersion = { 0x74, 0x00, 0x00, 0x04 };
        long transactionId;
        int notificationWaits;

        public TdsSession(TcpClient client, string mariaDb)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.mariaDb = mariaDb;
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null)
                        break;
                    var w = new TdsWriter();
                    if (Environment.GetEnvironmentVariable("SQLSERVER_TRACE") != null)
                        Console.WriteLine("request " + type + " " + message.Length);
                    switch (type)
                    {
                        case PreLogin: Send(PreLoginReply()); continue;
                        case Login7: Login(message, w); break;
                        case SqlBatch: Batch(message, w); break;
                        case Rpc: RpcRequest(message, w); break;
                        case TransactionManager: Transaction(message, w); break;
                        // The attention is acknowledged at once and cancels nothing, because each
                        // request has already run to its end before the next message is read; SQL
                        // Server stops the running request.
                        case Attention: w.Done(0xFD, DoneAttention, 0, 0); break;
                        default: w.Error(0, 16, "Unsupported request " + type); w.Done(0xFD, DoneError, 0, 0); break;
                    }
                    Send(w.ToArray());
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                if (db != null)
                    db.Dispose();
                client.Close();
            }
        }

        #region Packets

        byte[] ReadExact(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        byte[] ReadMessage(out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExact(8);
                if (header == null)
                    return null;
                type = header[0];
                byte[] body = ReadExact(((header[2] << 8) | header[3]) - 8);
                if (body == null)
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        void Send(byte[] data)
        {
            int max = packetSize - 8, offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = id++;
                Array.Copy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }

        static byte[] PreLoginReply()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), terminator.
            byte[][] values = { new byte[] { 14, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var reply = new List<byte>();
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                reply.AddRange(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)values[i].Length });
                offset += values[i].Length;
            }
            reply.Add(0xFF);
            foreach (byte[] v in values)
                reply.AddRange(v);
            return reply.ToArray();
        }

        #endregion

        #region Login

        void Login(byte[] m, TdsWriter w)
        {
            tdsVersion = new[] { m[7], m[6], m[5], m[4] };
            int requested = BitConverter.ToInt32(m, 8);
            // The user and password are not checked here but passed on as the MariaDB login, so
            // MariaDB's answer decides whether the TDS login succeeds.
            string user = LoginString(m, 40), password = DecodePassword(m, 44), database = LoginString(m, 68);
            var cs = new MySqlConnectionStringBuilder(mariaDb)
            {
                UserID = user,
                Password = password,
                AllowUserVariables = true,
                TreatTinyAsBoolean = true,
                ConvertZeroDateTime = true,
                IgnoreCommandTransaction = true,
                Pooling = false,
            };
            if (!string.IsNullOrEmpty(database))
                cs.Database = database;
            try
            {
                db = new MySqlConnection(cs.ConnectionString);
                db.Open();
                new MySqlCommand("SET SESSION sql_mode = 'MSSQL'", db).ExecuteNonQuery();
            }
            catch (MySqlException e)
            {
                w.Error(e.ErrorCode == MySqlErrorCode.UnknownDatabase ? 4060 : 18456, 14, e.Message);
                w.Done(0xFD, DoneError, 0, 0);
                return;
            }
            if (requested >= 512 && requested <= 32767)
                packetSize = requested;
            w.EnvChange(1, Utf16B(db.Database), Utf16B("master"));
            w.EnvChange(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0]);
            w.EnvChange(4, Utf16B(packetSize.ToString()), Utf16B("4096"));
            var ack = new TdsWriter();
            ack.Byte(1);
            ack.Bytes(tdsVersion);
            ack.BVarChar("SQL Server stand-in");
            ack.Bytes(new byte[] { 14, 0, 0, 0 });
            w.Byte(0xAD);
            w.UShort((ushort)ack.Length);
            w.Bytes(ack.ToArray());
            w.Done(0xFD, 0, 0, 0);
        }

        static string LoginString(byte[] m, int at)
        {
            int offset = BitConverter.ToUInt16(m, at), length = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, offset, length * 2);
        }

        static string DecodePassword(byte[] m, int at)
        {
            int offset = BitConverter.ToUInt16(m, at), length = BitConverter.ToUInt16(m, at + 2) * 2;
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                byte b = (byte)(m[offset + i] ^ 0xA5);
                bytes[i] = (byte)((b << 4) | (b >> 4));
            }
            return Encoding.Unicode.GetString(bytes);
        }

        static byte[] Utf16B(string s)
        {
            return Encoding.Unicode.GetBytes(s);
        }

        #endregion

        #region Requests

        static int SkipAllHeaders(byte[] m)
        {
            return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        }

        void Batch(byte[] m, TdsWriter w)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            Execute(sql, new List<MySqlParameter>(), w, false);
            w.Done(0xFD, 0, 0, 0);
        }

        void Transaction(byte[] m, TdsWriter w)
        {
            int at = SkipAllHeaders(m);
            int request = BitConverter.ToUInt16(m, at);
            try
            {
                // Only begin (5), commit (7) and rollback (8) have an effect here. The isolation
                // level and name sent with a begin are ignored, and any other request gets a plain
                // DONE without being carried out, whereas SQL Server acts on them.
                if (request == 5)
                {
                    new MySqlCommand("START TRANSACTION", db).ExecuteNonQuery();
                    // The transaction descriptor is only a per-connection counter.
                    w.EnvChange(8, BitConverter.GetBytes(++transactionId), new byte[0]);
                }
                else if (request == 7 || request == 8)
                {
                    new MySqlCommand(request == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
                    w.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(transactionId));
                }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (MySqlException e)
            {
                w.Error(e.Number, 16, e.Message);
                w.Done(0xFD, DoneError, 0, 0);
            }
        }

        void RpcRequest(byte[] m, TdsWriter w)
        {
            var r = new TdsReader(m, SkipAllHeaders(m));
            while (r.Position < m.Length)
            {
                string proc;
                int nameLength = r.UShort();
                if (nameLength == 0xFFFF)
                {
                    int id = r.UShort();
                    // Only procedure id 10 is recognised. Other ids, such as sp_prepare's, become
                    // an unknown procedure name and end in an error, whereas SQL Server runs them.
                    proc = id == 10 ? "sp_executesql" : "sp#" + id;
                }
                else
                {
                    proc = r.Unicode(nameLength);
                }
                // The RPC option flags are read and ignored, so no-metadata and recompile requests
                // have no effect here.
                r.UShort();
                var parameters = new List<RpcParameter>();
                while (r.Position < m.Length && m[r.Position] != 0x80 && m[r.Position] != 0xFF)
                    parameters.Add(r.Parameter());
                if (r.Position < m.Length)
                    r.Byte();

                if (proc == "sp_executesql")
                    ExecuteSql(parameters, w);
                else
                    CallProcedure(proc, parameters, w);
            }
        }

        void ExecuteSql(List<RpcParameter> parameters, TdsWriter w)
        {
            string sql = (string)parameters[0].Value;
            if (Environment.GetEnvironmentVariable("SQLSERVER_TRACE") != null)
                Console.WriteLine(sql + " | " + string.Join(", ", parameters.Skip(2).Select(p => p.Name + "=" + p.Value)));
            var values = new List<MySqlParameter>();
            int timeout = 0;
            for (int i = 2; i < parameters.Count; i++)
            {
                values.Add(new MySqlParameter(parameters[i].Name, parameters[i].Value ?? DBNull.Value));
                if (parameters[i].Value is int)
                    timeout = (int)parameters[i].Value;
            }
            // Broker set-up and tear-down sent as sp_executesql are not run at all; the reply
            // carries only the return status and the output values.
            bool broker = IsBrokerSetUp(sql);
            if (Regex.IsMatch(sql, @"WAITFOR\s*\(\s*RECEIVE", RegexOptions.IgnoreCase))
                WaitForNotification(timeout);
            else if (!broker)
                Execute(sql, values, w, true);
            w.ReturnStatus();
            // The broker set-up's only output is the new conversation's handle.
            for (int i = 2; i < parameters.Count; i++)
                if (parameters[i].IsOutput)
                    w.ReturnValue(i, parameters[i], broker && parameters[i].Type == 0x24 ? (object)Guid.NewGuid() : parameters[i].Value);
            w.Done(0xFE, 0, 0, 0);
        }

        /// <summary>
        /// MariaDB has no broker, so no notification comes. SqlClient waits for the first wait's answer before
        /// SqlDependency.Start returns: that one is answered at once; later ones end at their timeout or when the
        /// client speaks.
        /// </summary>
        void WaitForNotification(int timeout)
        {
            if (notificationWaits++ == 0)
                return;
            DateTime end = DateTime.UtcNow.AddMilliseconds(Math.Min(timeout <= 0 ? 60000 : timeout, 60000));
            while (DateTime.UtcNow < end && !client.Client.Poll(100000, SelectMode.SelectRead)) { }
        }

        void CallProcedure(string proc, List<RpcParameter> parameters, TdsWriter w)
        {
            proc = Regex.Replace(proc, @"^(\[?dbo\]?\.)", "", RegexOptions.IgnoreCase).Trim('[', ']');
            try
            {
                var declared = new List<string>();
                var lookup = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() " +
                    "AND SPECIFIC_NAME = @proc AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db);
                lookup.Parameters.AddWithValue("@proc", proc);
                using (var reader = lookup.ExecuteReader())
                    while (reader.Read())
                        declared.Add(reader.GetString(0));

                var arguments = new string[declared.Count];
                var values = new List<MySqlParameter>();
                var outputs = new List<KeyValuePair<RpcParameter, string>>();
                for (int i = 0; i < parameters.Count; i++)
                {
                    RpcParameter p = parameters[i];
                    string name = p.Name.TrimStart('@');
                    int index = name.Length == 0 ? i : declared.FindIndex(d => string.Equals(d, name, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 || index >= declared.Count)
                        throw new ProcedureException(8145, string.Format("{0} is not a parameter for procedure {1}.", p.Name, proc));
                    values.Add(new MySqlParameter("@v" + i, p.Value ?? DBNull.Value));
                    if (p.IsOutput)
                    {
                        arguments[index] = "@__out" + i;
                        outputs.Add(new KeyValuePair<RpcParameter, string>(p, arguments[index]));
                        var set = new MySqlCommand("SET " + arguments[index] + " = @v" + i, db);
                        set.Parameters.Add(values[values.Count - 1].Clone());
                        set.ExecuteNonQuery();
                    }
                    else
                    {
                        arguments[index] = "@v" + i;
                    }
                }
                string call = "CALL `" + proc + "`(" + string.Join(", ", arguments.Select(a => a ?? "NULL")) + ")";
                Execute(call, values, w, true, false);

                if (outputs.Count > 0)
                {
                    var select = new MySqlCommand("SELECT " + string.Join(", ", outputs.Select(o => o.Value)), db);
                    using (var reader = select.ExecuteReader())
                    {
                        reader.Read();
                        w.ReturnStatus();
                        for (int i = 0; i < outputs.Count; i++)
                            w.ReturnValue(i + 1, outputs[i].Key, reader.IsDBNull(i) ? null : reader.GetValue(i));
                    }
                }
                else
                {
                    w.ReturnStatus();
                }
                w.Done(0xFE, 0, 0, 0);
            }
            catch (ProcedureException e)
            {
                w.Error(e.Number, 16, e.Message);
                w.Done(0xFE, DoneError, 0, 0);
            }
            catch (MySqlException e)
            {
                // Other MariaDB errors all come back as number 50000 with MariaDB's message,
                // whereas SQL Server gives each error its own number.
                w.Error(e.ErrorCode == MySqlErrorCode.StoredProcedureDoesNotExist ? 2812 : 50000, 16, e.Message);
                w.Done(0xFE, DoneError, 0, 0);
            }
        }

        class ProcedureException : Exception
        {
            public readonly int Number;
            public ProcedureException(int number, string message) : base(message) { Number = number; }
        }

        #endregion

        #region Execution

        /// <summary>Runs SQL Server text in MariaDB and writes its result sets; errors become an ERROR token.</summary>
        void Execute(string sql, List<MySqlParameter> parameters, TdsWriter w, bool inProc, bool rewrite = true)
        {
            ushort doneToken = (ushort)(inProc ? 0xFF : 0xFD);
            if (rewrite)
            {
                // Any text that names is_broker_enabled gets a fixed one-row answer of true,
                // whatever it asks, unlike SQL Server, which reports the database's setting.
                if (Regex.IsMatch(sql, @"\bis_broker_enabled\b", RegexOptions.IgnoreCase))
                {
                    w.ColumnMetadata(new[] { new TdsColumn("is_broker_enabled", typeof(bool), 0) });
                    w.Row(new[] { new TdsColumn("is_broker_enabled", typeof(bool), 0) }, new object[] { true });
                    w.Done(doneToken, (ushort)(DoneMore | DoneCount), 0, 1);
                    return;
                }
                // Broker statements in a batch do nothing and end with an empty DONE.
                if (IsBrokerSetUp(sql))
                {
                    w.Done(doneToken, DoneMore, 0, 0);
                    return;
                }
                // Only the changes made by Rewrite and RewriteIdentity are applied; any other
                // T-SQL reaches MariaDB's MSSQL mode unchanged.
                sql = RewriteIdentity(Rewrite(sql));
            }
            try
            {
                var command = new MySqlCommand(sql, db);
                foreach (MySqlParameter p in parameters)
                    command.Parameters.Add(p);
                using (var reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                            continue;
                        var columns = reader.GetColumnSchema().Select((c, i) =>
                            new TdsColumn(c.ColumnName, reader.GetFieldType(i), c.NumericScale ?? 0)).ToArray();
                        w.ColumnMetadata(columns);
                        long rows = 0;
                        var values = new object[columns.Length];
                        while (reader.Read())
                        {
                            for (int i = 0; i < columns.Length; i++)
                                values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            w.Row(columns, values);
                            rows++;
                        }
                        w.Done(doneToken, (ushort)(DoneMore | DoneCount), 0xC1, rows);
                    } while (reader.NextResult());
                    if (reader.RecordsAffected >= 0)
                        w.Done(doneToken, (ushort)(DoneMore | DoneCount), 0, reader.RecordsAffected);
                }
            }
            catch (MySqlException e)
            {
                if (inProc && !rewrite)
                    throw;
                w.Error(50000, 16, e.Message);
                w.Done(doneToken, (ushort)(DoneMore | DoneError), 0, 0);
            }
        }

        /// <summary>Query notifications' set-up and tear-down (queues, services, conversations): MariaDB has no broker.</summary>
        static bool IsBrokerSetUp(string sql)
        {
            return Regex.IsMatch(sql, @"SqlQueryNotification|\bCONVERSATION\b|sys\.(services|service_queues|conversation_endpoints)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// LINQ to SQL reads a new row's identity with "SELECT CONVERT(Int,SCOPE_IDENTITY()) AS [value]" after its INSERT:
        /// it becomes a separate statement selecting the table's auto-increment column, so the value stays an INT.
        /// </summary>
        string RewriteIdentity(string sql)
        {
            Match insert = Regex.Match(sql, @"^\s*INSERT\s+INTO\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
            Match identity = Regex.Match(sql, @"\s*SELECT\s+CONVERT\s*\(\s*Int\s*,\s*LAST_INSERT_ID\(\)\s*\)\s+AS\s+(\[\w+\])\s*$", RegexOptions.IgnoreCase);
            if (!insert.Success || !identity.Success)
                return sql;
            var lookup = new MySqlCommand("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() " +
                "AND TABLE_NAME = @table AND EXTRA LIKE '%auto_increment%'", db);
            lookup.Parameters.AddWithValue("@table", insert.Groups[1].Value);
            string column = (string)lookup.ExecuteScalar();
            if (column == null)
                return sql;
            return sql.Substring(0, identity.Index) + ";\nSELECT `" + column + "` AS " + identity.Groups[1].Value + " FROM `" +
                insert.Groups[1].Value + "` WHERE `" + column + "` = LAST_INSERT_ID()";
        }

        /// <summary>The few rewrites from SQL Server's dialect that the callers need.</summary>
        public static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "LAST_INSERT_ID()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSCHEMA_NAME\s*\(\s*\)", "DATABASE()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bCONVERT\s*\(\s*NVarChar\s*\(\s*MAX\s*\)\s*,\s*(\[\w+\]\.\[\w+\])\s*\)", "$1", RegexOptions.IgnoreCase);
            Match top = Regex.Match(sql, @"^(\s*SELECT\s+)TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = top.Groups[1].Value + sql.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            return sql;
        }

        #endregion
    }
}
