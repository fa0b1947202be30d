// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// the listener. Settings come from SqlServer.exe.config (appSettings) and can be overridden on the
// command line: --port N, --pg-host H, --pg-port N, --log-sql true|false, --log-file PATH.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// The stand-in's settings
    /// </summary>
    public class Settings
    {
        public int Port = 14330;
        public string PgHost = "127.0.0.1";
        public int PgPort = 5432;
        public bool LogSql;
        public string LogFile;

        private readonly object sync = new object();

        /// <summary>Writes a line to stderr, or to the log file when one is set</summary>
        public void Log(string text)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + text;
            lock (sync)
            {
                if (string.IsNullOrEmpty(LogFile)) Console.Error.WriteLine(line);
                else File.AppendAllText(LogFile, line + Environment.NewLine);
            }
        }

        public void Set(string key, string value)
        {
            switch (key.ToLowerInvariant())
            {
                case "port": Port = int.Parse(value); break;
                case "pghost": case "pg-host": PgHost = value; break;
                case "pgport": case "pg-port": PgPort = int.Parse(value); break;
                case "logsql": case "log-sql": LogSql = bool.Parse(value); break;
                case "logfile": case "log-file": LogFile = value; break;
                default: throw new ArgumentException("unknown setting " + key);
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = new Settings();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                settings.Set(key, ConfigurationManager.AppSettings[key]);
            for (int i = 0; i + 1 < args.Length; i += 2)
                settings.Set(args[i].TrimStart('-'), args[i + 1]);

            var listener = new TcpListener(IPAddress.Loopback, settings.Port);
            listener.Start();
            settings.Log("SQL Server stand-in listening on 127.0.0.1:" + settings.Port + ", PostgreSQL at "
                + settings.PgHost + ":" + settings.PgPort);
            int next = 0;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var connection = new TdsConnection(client, settings, Interlocked.Increment(ref next));
                new Thread(connection.Run) { IsBackground = true }.Start();
            }
        }
    }
}
