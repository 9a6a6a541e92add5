// Stand-in for SQL Server, for running the upgrade where no SQL Server can be had. It listens on
// 127.0.0.1, speaks the part of TDS 7.4 that SqlClient uses, and hands every statement to SQLite:
// each catalog is the file <Catalog>.db in the data folder, made from <Catalog>.sql beside this
// program when it is missing.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public const string UserName = "upgrade";
        public const string Password = "upgrade";

        /// <summary>
        /// SqlServerStandIn.exe PORT DATAFOLDER
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe PORT DATAFOLDER");
                return 2;
            }
            string dataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(dataFolder);
            string scriptFolder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string script in Directory.GetFiles(scriptFolder, "*.sql"))
            {
                Catalog.Create(Path.Combine(dataFolder, Path.GetFileNameWithoutExtension(script) + ".db"), File.ReadAllText(script));
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + ", catalogs in " + dataFolder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                TdsSession session = new TdsSession(client, dataFolder);
                Thread thread = new Thread(session.Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }
}
