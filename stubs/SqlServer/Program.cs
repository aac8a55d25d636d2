// Stand-in for SQL Server: a small TDS server on 127.0.0.1 that keeps the data in MariaDB.
// Usage: SqlServer [port]   (default 1433, or SQLSERVER_PORT); MariaDB is reached with the connection string in
// MARIADB (default "Server=127.0.0.1;Port=3306"), plus the user, password and database of each TDS login.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433");
            string mariaDb = Environment.GetEnvironmentVariable("MARIADB") ?? "Server=127.0.0.1;Port=3306";
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, mariaDb).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
