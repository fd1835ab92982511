// Stand-in for SQL Server. SQL Server cannot be had here; the project's code keeps talking to it through
// System.Data.SqlClient (Mono's managed client, TDS 7.4). This program listens for TDS on 127.0.0.1 and
// keeps the data in a SQLite file: the TDS front end is in Tds*.cs, the T-SQL engine in TSql*.cs.
// Usage: SqlServer [--port N] [--db FILE] [--schema FILE] [--data FILE]
//   --port   TCP port (default 1433, or the environment variable SQLSERVER_PORT)
//   --db     SQLite file (default Project_Monitor.db in the current folder)
//   --schema, --data  T-SQL scripts (GO-separated) run in that order when the SQLite file is new.
// Prints "listening on 127.0.0.1:PORT" once ready and runs until killed. SQLSERVER_TRACE=1 logs each request to stderr.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            int port = int.TryParse(Environment.GetEnvironmentVariable("SQLSERVER_PORT"), out var envPort) ? envPort : 1433;
            string db = "Project_Monitor.db";
            string? schema = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--port": port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                    case "--db": db = Next(); break;
                    case "--schema": schema = Next(); break;
                    case "--data": data = Next(); break;
                    default:
                        Console.Error.WriteLine("usage: SqlServer [--port N] [--db FILE] [--schema FILE] [--data FILE]");
                        return 2;
                }
            }

            var engine = new Engine(Path.GetFullPath(db));
            if (engine.IsNew)
            {
                foreach (var script in new[] { schema, data })
                    if (script != null) engine.RunScript(File.ReadAllText(script));
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.Out.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            int spid = 51;
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var conn = new TdsConnection(client, engine, (ushort)Interlocked.Increment(ref spid));
                new Thread(conn.Run) { IsBackground = true, Name = "tds-" + spid }.Start();
            }
        }
    }
}
