// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// one client connection: pre-login, login, SQL batches, RPC calls, attention.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>A parameter of an RPC request</summary>
    public class RpcParam
    {
        public string Name;
        public bool Output;
        public SqlType Type;
        public object Value;
    }

    /// <summary>
    /// Serves one TDS client connection; its work runs on its own PostgreSQL session
    /// </summary>
    public class TdsConnection
    {
        private const byte PktSqlBatch = 0x01, PktRpc = 0x03, PktAttention = 0x06, PktTransaction = 0x0E,
            PktLogin7 = 0x10, PktPrelogin = 0x12;
        private const byte StatusEom = 0x01, StatusResetConnection = 0x08, StatusResetConnectionSkipTran = 0x10;

        private readonly TcpClient client;
        private readonly NetworkStream net;
        private readonly Settings settings;
        private readonly int id;
        private int packetSize = 4096;
        private Session session;
        private string user;

        public TdsConnection(TcpClient client, Settings settings, int id)
        {
            this.client = client;
            this.settings = settings;
            this.id = id;
            net = client.GetStream();
        }

        private void Log(string text)
        {
            settings.Log("[" + id + "] " + text);
        }

        /// <summary>A request as read from the client</summary>
        private class Message
        {
            public byte Type;
            public byte Status;
            public byte[] Data;
        }

        private readonly object sync = new object();
        private bool busy;
        private bool attention;

        /// <summary>
        /// Serves requests until the client closes the connection. A reader thread takes the packets, so that
        /// an attention that comes while a request runs cancels it at once.
        /// </summary>
        public void Run()
        {
            var queue = new System.Collections.Concurrent.BlockingCollection<Message>();
            var reader = new System.Threading.Thread(() => ReadLoop(queue)) { IsBackground = true };
            reader.Start();
            try
            {
                foreach (Message m in queue.GetConsumingEnumerable())
                {
                    switch (m.Type)
                    {
                        case PktPrelogin: PreLogin(m.Data); break;
                        case PktLogin7:
                            if (!Login(m.Data)) return;
                            break;
                        case PktSqlBatch:
                        case PktRpc:
                        case PktTransaction:
                            {
                                lock (sync)
                                {
                                    busy = true;
                                    attention = false;
                                }
                                TdsWriter w = m.Type == PktSqlBatch ? Batch(m.Data, m.Status) : m.Type == PktRpc ? Rpc(m.Data, m.Status) : Transaction(m.Data);
                                bool cancelled;
                                lock (sync)
                                {
                                    busy = false;
                                    cancelled = attention;
                                }
                                if (cancelled)
                                {
                                    Log("cancelled by attention");
                                    w = new TdsWriter();
                                    w.Attention();
                                }
                                w.Send(net, packetSize);
                                break;
                            }
                        case PktAttention:
                            {
                                var w = new TdsWriter();
                                w.Attention();
                                w.Send(net, packetSize);
                                break;
                            }
                        default:
                            Log("unknown packet type " + m.Type);
                            return;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                Log("connection error: " + ex);
            }
            finally
            {
                client.Close();
                if (session != null) session.Dispose();
                Log("closed");
            }
        }

        private void ReadLoop(System.Collections.Concurrent.BlockingCollection<Message> queue)
        {
            try
            {
                byte type, status;
                byte[] data;
                while ((data = ReadMessage(out type, out status)) != null)
                {
                    if (type == PktAttention && settings.LogSql) Log("attention");
                    if (type == PktAttention)
                    {
                        lock (sync)
                        {
                            if (busy)
                            {
                                attention = true;
                                session.Cancel();
                                continue;
                            }
                        }
                    }
                    queue.Add(new Message { Type = type, Status = status, Data = data });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                queue.CompleteAdding();
            }
        }

        #region Packets

        private bool ReadFully(byte[] b, int count)
        {
            int n = 0;
            while (n < count)
            {
                int k = net.Read(b, n, count - n);
                if (k <= 0) return false;
                n += k;
            }
            return true;
        }

        /// <summary>Reads packets up to the one marked end-of-message; null when the client has gone</summary>
        private byte[] ReadMessage(out byte type, out byte status)
        {
            var data = new MemoryStream();
            var header = new byte[8];
            type = 0;
            status = 0;
            bool first = true;
            while (true)
            {
                if (!ReadFully(header, 8)) return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                    first = false;
                }
                int len = (header[2] << 8) | header[3];
                var body = new byte[len - 8];
                if (!ReadFully(body, body.Length)) return null;
                data.Write(body, 0, body.Length);
                if ((header[1] & StatusEom) != 0) break;
            }
            return data.ToArray();
        }

        #endregion

        #region Pre-login and login

        /// <summary>PRELOGIN: version, no encryption, no MARS</summary>
        private void PreLogin(byte[] msg)
        {
            // The answer is fixed and the client's own pre-login options are never read: it always
            // says encryption is not supported and MARS is off. SQL Server instead answers from
            // what the client asks and can encrypt the connection.
            var options = new List<KeyValuePair<byte, byte[]>>
            {
                new KeyValuePair<byte, byte[]>(0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), // VERSION 15.0.2000
                new KeyValuePair<byte, byte[]>(1, new byte[] { 2 }),                       // ENCRYPT_NOT_SUP
                new KeyValuePair<byte, byte[]>(2, new byte[] { 0 }),                       // INSTOPT
                new KeyValuePair<byte, byte[]>(3, new byte[0]),                            // THREADID
                new KeyValuePair<byte, byte[]>(4, new byte[] { 0 })                        // MARS off
            };
            var w = new TdsWriter();
            int offset = options.Count * 5 + 1;
            foreach (var o in options)
            {
                w.Raw(new[] { o.Key, (byte)(offset >> 8), (byte)offset, (byte)(o.Value.Length >> 8), (byte)o.Value.Length });
                offset += o.Value.Length;
            }
            w.Raw(new byte[] { 0xFF });
            foreach (var o in options) w.Raw(o.Value);
            w.Send(net, packetSize);
        }

        private static string LoginString(byte[] msg, int at)
        {
            int offset = BitConverter.ToUInt16(msg, at), length = BitConverter.ToUInt16(msg, at + 2);
            return Encoding.Unicode.GetString(msg, offset, length * 2);
        }

        /// <summary>LOGIN7: the login and database are handed on to PostgreSQL</summary>
        private bool Login(byte[] msg)
        {
            uint tdsVersion = BitConverter.ToUInt32(msg, 4);
            int requested = BitConverter.ToInt32(msg, 8);
            user = LoginString(msg, 40);
            int pwOffset = BitConverter.ToUInt16(msg, 44), pwLength = BitConverter.ToUInt16(msg, 46);
            var pw = new byte[pwLength * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                byte b = (byte)(msg[pwOffset + i] ^ 0xA5);
                pw[i] = (byte)((b << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string app = LoginString(msg, 48);
            string database = LoginString(msg, 68);
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            Log("login " + user + " database " + database + " app " + app + " tds 0x" + tdsVersion.ToString("X8"));

            var w = new TdsWriter();
            var csb = new NpgsqlConnectionStringBuilder
            {
                Host = settings.PgHost,
                Port = settings.PgPort,
                Username = user,
                Password = password,
                Database = database.Length > 0 ? database : null,
                Pooling = false,
                Enlist = false,
                ApplicationName = "tds " + app,
                Timeout = 15,
                CommandTimeout = 0
            };
            NpgsqlConnection conn = null;
            try
            {
                // SQL Server's login and database names take any case; PostgreSQL's are lower case here
                while (true)
                {
                    conn = new NpgsqlConnection(csb.ConnectionString);
                    try
                    {
                        conn.Open();
                        break;
                    }
                    catch (PostgresException pe)
                    {
                        conn.Dispose();
                        conn = null;
                        if (pe.SqlState == "3D000" && csb.Database != null && csb.Database != csb.Database.ToLowerInvariant())
                            csb.Database = csb.Database.ToLowerInvariant();
                        else if (pe.SqlState.StartsWith("28") && csb.Username != csb.Username.ToLowerInvariant())
                            csb.Username = csb.Username.ToLowerInvariant();
                        else
                            throw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (conn != null) conn.Dispose();
                Log("login refused: " + ex.Message);
                var pg = ex as PostgresException;
                if (pg != null && pg.SqlState == "3D000")
                    w.Message(true, 4060, 1, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                else
                    w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.");
                w.Final(false, true);
                w.Send(net, packetSize);
                return false;
            }
            session = new Session(conn, settings.LogSql ? (Action<string>)Log : s => { });

            // the client's TDS version (read little-endian, e.g. 0x74000004 = 7.4), capped at 7.4
            uint version = tdsVersion >= 0x74000004 || tdsVersion < 0x72000000 ? 0x74000004 : tdsVersion;

            w.EnvChange(1, session.Database, "master");
            w.Message(false, 5701, 2, 0, "Changed database context to '" + session.Database + "'.");
            w.EnvChangeBinary(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck(version);
            w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            w.Final(false, false);
            w.Send(net, packetSize);
            return true;
        }

        #endregion

        #region Requests

        /// <summary>Skips ALL_HEADERS (TDS 7.2+); returns where the request's own data starts</summary>
        private static int SkipHeaders(byte[] msg)
        {
            if (msg.Length < 4) return 0;
            int total = BitConverter.ToInt32(msg, 0);
            return total >= 4 && total <= msg.Length ? total : 0;
        }

        private void ResetIfAsked(byte status, TdsWriter w)
        {
            if ((status & (StatusResetConnection | StatusResetConnectionSkipTran)) == 0) return;
            Log("reset connection");
            session.Reset();
            w.EnvChangeBinary(18, new byte[0], new byte[0]);
        }

        /// <summary>SQLBatch: T-SQL text</summary>
        private TdsWriter Batch(byte[] msg, byte status)
        {
            var w = new TdsWriter();
            int start = SkipHeaders(msg);
            string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
            try
            {
                ResetIfAsked(status, w);
                session.RunBatch(sql, new Dictionary<string, Variable>(), w);
                w.Final(false, false);
            }
            catch (Exception ex)
            {
                Error(w, ex);
                w.Final(false, true);
            }
            return w;
        }

        /// <summary>RPC: sp_executesql (parameterised text) or a stored procedure by name</summary>
        private TdsWriter Rpc(byte[] msg, byte status)
        {
            var w = new TdsWriter { InProc = true };
            try
            {
                ResetIfAsked(status, w);
                int pos = SkipHeaders(msg);
                while (pos < msg.Length)
                {
                    string name;
                    int nameLen = BitConverter.ToUInt16(msg, pos);
                    pos += 2;
                    if (nameLen == 0xFFFF)
                    {
                        int procId = BitConverter.ToUInt16(msg, pos);
                        pos += 2;
                        // Only procedure id 10 (sp_executesql) is recognised. Any other id becomes
                        // a name starting with '#' that is handed to CallRpc. SQL Server also runs
                        // its other special procedures by id, such as the sp_prepare, sp_execute
                        // and sp_cursor families.
                        name = procId == 10 ? "sp_executesql" : "#" + procId;
                    }
                    else
                    {
                        name = Encoding.Unicode.GetString(msg, pos, nameLen * 2);
                        pos += nameLen * 2;
                    }
                    pos += 2; // option flags
                    var ps = new List<RpcParam>();
                    while (pos < msg.Length && msg[pos] != 0x80 && msg[pos] != 0xFF && msg[pos] != 0xFE)
                        ps.Add(ReadParam(msg, ref pos));
                    if (pos < msg.Length) pos++; // batch separator
                    RunRpc(name, ps, w);
                }
            }
            catch (Exception ex)
            {
                Error(w, ex);
                w.Final(true, true);
            }
            return w;
        }

        private void RunRpc(string name, List<RpcParam> ps, TdsWriter w)
        {
            string n = name.ToLowerInvariant();
            if (n == "sp_executesql" || n.EndsWith(".sp_executesql"))
            {
                string sql = Convert.ToString(ps[0].Value);
                var vars = new Dictionary<string, Variable>();
                var outputs = new List<string>();
                if (ps.Count > 1)
                {
                    var decls = TSqlParser.ParseParamDeclarations(Convert.ToString(ps[1].Value) ?? "", outputs);
                    foreach (DeclareItem d in decls) vars[d.Name] = new Variable { Type = SqlType.Parse(d.Type, false) };
                    foreach (RpcParam p in ps.Skip(2))
                    {
                        string key = p.Name.TrimStart('@').ToLowerInvariant();
                        Variable v;
                        if (!vars.TryGetValue(key, out v)) vars[key] = v = new Variable { Type = p.Type };
                        v.Value = v.Type.Coerce(p.Value);
                    }
                }
                session.RunBatch(sql, vars, w);
                w.ReturnStatus(0);
                for (int i = 2; i < ps.Count; i++)
                {
                    if (!ps[i].Output) continue;
                    string key = ps[i].Name.TrimStart('@').ToLowerInvariant();
                    ps[i].Value = vars[key].Value;
                    w.ReturnValue(i, ps[i].Name, ps[i]);
                }
            }
            else
            {
                session.CallRpc(name, ps, w);
                // The return status sent here is always 0. SQL Server sends the value that the
                // procedure's RETURN statement gives.
                w.ReturnStatus(0);
                for (int i = 0; i < ps.Count; i++)
                    if (ps[i].Output) w.ReturnValue(i, ps[i].Name, ps[i]);
            }
            w.Final(true, false);
        }

        /// <summary>TM requests (SqlTransaction): not used by the program; answered without a transaction</summary>
        private TdsWriter Transaction(byte[] msg)
        {
            var w = new TdsWriter();
            w.Message(true, 3902, 1, 16, "Transactions through the transaction manager request are not supported here.");
            w.Final(false, true);
            return w;
        }

        private void Error(TdsWriter w, Exception ex)
        {
            int number = 50000;
            byte cls = 16;
            string message = ex.Message;
            var t = ex as TSqlException;
            var pg = ex as PostgresException;
            if (t != null)
            {
                number = t.Number;
                cls = t.Class;
            }
            else if (pg != null)
            {
                // The client gets PostgreSQL's message text, and a SQL Server error number only
                // for the states listed below; all others get 50000. SQL Server sends its own
                // number and wording for each error.
                message = pg.MessageText;
                switch (pg.SqlState)
                {
                    case "42P01": number = 208; break;   // undefined table: Invalid object name
                    case "42703": number = 207; break;   // undefined column: Invalid column name
                    case "42883": number = 4121; break;  // undefined function
                    case "23505": number = 2627; break;  // unique violation
                    case "23503": number = 547; break;   // foreign key violation
                    case "23502": number = 515; break;   // not null violation
                    case "22012": number = 8134; break;  // division by zero
                    case "42601": number = 102; break;   // syntax error
                    case "P0001": number = 50000; break; // raise exception in a function
                }
            }
            else if (ex is NpgsqlException)
            {
                message = ex.Message;
            }
            else
            {
                Log("error: " + ex);
            }
            Log("error " + number + ": " + message);
            w.Message(true, number, 1, cls, message);
        }

        #endregion

        #region RPC parameters

        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private static readonly DateTime Epoch0001 = new DateTime(1, 1, 1);

        /// <summary>Reads one RPC parameter: name, status, TYPE_INFO, value</summary>
        private static RpcParam ReadParam(byte[] m, ref int pos)
        {
            var p = new RpcParam();
            int nameLen = m[pos++];
            p.Name = Encoding.Unicode.GetString(m, pos, nameLen * 2);
            pos += nameLen * 2;
            p.Output = (m[pos++] & 0x01) != 0;
            byte type = m[pos++];
            switch (type)
            {
                // fixed length types
                case 0x30: p.Type = T("tinyint"); p.Value = (short)m[pos]; pos += 1; break;
                case 0x32: p.Type = T("bit"); p.Value = (short)m[pos]; pos += 1; break;
                case 0x34: p.Type = T("smallint"); p.Value = BitConverter.ToInt16(m, pos); pos += 2; break;
                case 0x38: p.Type = T("int"); p.Value = BitConverter.ToInt32(m, pos); pos += 4; break;
                case 0x7F: p.Type = T("bigint"); p.Value = BitConverter.ToInt64(m, pos); pos += 8; break;
                case 0x3E: p.Type = T("float"); p.Value = BitConverter.ToDouble(m, pos); pos += 8; break;
                case 0x3B: p.Type = T("real"); p.Value = (double)BitConverter.ToSingle(m, pos); pos += 4; break;
                case 0x3D: p.Type = T("datetime"); p.Value = DateTimeValue(m, pos, 8); pos += 8; break;
                case 0x3A: p.Type = T("smalldatetime"); p.Value = DateTimeValue(m, pos, 4); pos += 4; break;
                case 0x3C: p.Type = T("money"); p.Value = MoneyValue(m, pos, 8); pos += 8; break;
                case 0x7A: p.Type = T("money"); p.Value = MoneyValue(m, pos, 4); pos += 4; break;
                // nullable fixed types: max length, then length + value
                case 0x26: // INTN
                    {
                        int max = m[pos++], len = m[pos++];
                        p.Type = T(max == 1 ? "tinyint" : max == 2 ? "smallint" : max == 4 ? "int" : "bigint");
                        if (len == 1) p.Value = (short)m[pos];
                        else if (len == 2) p.Value = BitConverter.ToInt16(m, pos);
                        else if (len == 4) p.Value = BitConverter.ToInt32(m, pos);
                        else if (len == 8) p.Value = BitConverter.ToInt64(m, pos);
                        pos += len;
                        break;
                    }
                case 0x68: // BITN
                    {
                        pos++;
                        int len = m[pos++];
                        p.Type = T("bit");
                        if (len > 0) p.Value = (short)m[pos];
                        pos += len;
                        break;
                    }
                case 0x6D: // FLTN
                    {
                        pos++;
                        int len = m[pos++];
                        p.Type = T("float");
                        if (len == 4) p.Value = (double)BitConverter.ToSingle(m, pos);
                        else if (len == 8) p.Value = BitConverter.ToDouble(m, pos);
                        pos += len;
                        break;
                    }
                case 0x6E: // MONEYN
                    {
                        pos++;
                        int len = m[pos++];
                        p.Type = T("money");
                        if (len > 0) p.Value = MoneyValue(m, pos, len);
                        pos += len;
                        break;
                    }
                case 0x6F: // DATETIMN
                    {
                        pos++;
                        int len = m[pos++];
                        p.Type = T("datetime");
                        if (len > 0) p.Value = DateTimeValue(m, pos, len);
                        pos += len;
                        break;
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        pos++;
                        byte prec = m[pos++], scale = m[pos++];
                        int len = m[pos++];
                        p.Type = SqlType.FromName("decimal", new List<string> { prec.ToString(), scale.ToString() }, false);
                        if (len > 0)
                        {
                            bool positive = m[pos] == 1;
                            var data = new int[4];
                            for (int i = 0; i < (len - 1) / 4; i++) data[i] = BitConverter.ToInt32(m, pos + 1 + i * 4);
                            p.Value = new SqlDecimal(prec, scale, positive, data).Value;
                        }
                        pos += len;
                        break;
                    }
                case 0x24: // GUID
                    {
                        pos++;
                        int len = m[pos++];
                        p.Type = T("uniqueidentifier");
                        if (len == 16) p.Value = new Guid(m.Skip(pos).Take(16).ToArray());
                        pos += len;
                        break;
                    }
                case 0x28: // DATEN
                    {
                        int len = m[pos++];
                        p.Type = T("date");
                        if (len == 3) p.Value = Epoch0001.AddDays(m[pos] | (m[pos + 1] << 8) | (m[pos + 2] << 16));
                        pos += len;
                        break;
                    }
                case 0x29: // TIMEN
                case 0x2A: // DATETIME2N
                case 0x2B: // DATETIMEOFFSETN
                    {
                        int scale = m[pos++];
                        int len = m[pos++];
                        p.Type = T(type == 0x29 ? "time" : "datetime2");
                        if (len > 0)
                        {
                            int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                            ulong t = 0;
                            for (int i = timeLen - 1; i >= 0; i--) t = (t << 8) | m[pos + i];
                            long ticks = (long)t * (long)Math.Pow(10, 7 - scale);
                            if (type == 0x29) p.Value = new TimeSpan(ticks);
                            else
                            {
                                int days = m[pos + timeLen] | (m[pos + timeLen + 1] << 8) | (m[pos + timeLen + 2] << 16);
                                DateTime d = Epoch0001.AddDays(days).AddTicks(ticks);
                                if (type == 0x2B) d = d.AddMinutes(BitConverter.ToInt16(m, pos + timeLen + 3)).ToLocalTime();
                                p.Value = d;
                            }
                        }
                        pos += len;
                        break;
                    }
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    {
                        int max = BitConverter.ToUInt16(m, pos);
                        pos += 2;
                        Encoding enc = CollationEncoding(m, pos);
                        pos += 5;
                        bool unicode = type == 0xE7 || type == 0xEF;
                        byte[] b = max == 0xFFFF ? ReadPlp(m, ref pos) : ReadShortLen(m, ref pos);
                        int length = max == 0xFFFF ? -1 : unicode ? max / 2 : max;
                        // All four string types are given the same varchar type here, whereas SQL
                        // Server keeps char, nchar, varchar and nvarchar parameters as distinct
                        // types.
                        p.Type = SqlType.FromName("varchar", new List<string> { length < 0 ? "max" : length.ToString() }, false);
                        if (b != null) p.Value = unicode ? Encoding.Unicode.GetString(b) : enc.GetString(b);
                        break;
                    }
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                    {
                        int max = BitConverter.ToUInt16(m, pos);
                        pos += 2;
                        p.Type = T("varbinary");
                        p.Value = max == 0xFFFF ? ReadPlp(m, ref pos) : ReadShortLen(m, ref pos);
                        break;
                    }
                case 0x23: // TEXT
                case 0x63: // NTEXT
                    {
                        pos += 4; // max length
                        Encoding enc = CollationEncoding(m, pos);
                        pos += 5;
                        int len = BitConverter.ToInt32(m, pos);
                        pos += 4;
                        p.Type = T("text");
                        if (len >= 0)
                        {
                            p.Value = type == 0x63 ? Encoding.Unicode.GetString(m, pos, len) : enc.GetString(m, pos, len);
                            pos += len;
                        }
                        break;
                    }
                case 0x22: // IMAGE
                    {
                        pos += 4;
                        int len = BitConverter.ToInt32(m, pos);
                        pos += 4;
                        p.Type = T("image");
                        if (len >= 0)
                        {
                            p.Value = m.Skip(pos).Take(len).ToArray();
                            pos += len;
                        }
                        break;
                    }
                case 0xF1: // XML
                    {
                        byte schema = m[pos++];
                        if (schema != 0)
                        {
                            pos += 1 + m[pos] * 2;
                            pos += 1 + m[pos] * 2;
                            pos += 2 + BitConverter.ToUInt16(m, pos) * 2;
                        }
                        p.Type = T("xml");
                        byte[] b = ReadPlp(m, ref pos);
                        if (b != null) p.Value = Encoding.Unicode.GetString(b);
                        break;
                    }
                default:
                    // Parameter types not listed above, such as table-valued parameters and
                    // sql_variant, are refused with 8009 and end the whole RPC request. SQL Server
                    // accepts them.
                    throw new TSqlException(8009, "The incoming RPC parameter type 0x" + type.ToString("X2") + " is not supported here.");
            }
            return p;
        }

        private static SqlType T(string name)
        {
            return SqlType.FromName(name, new List<string>(), false);
        }

        private static byte[] ReadShortLen(byte[] m, ref int pos)
        {
            int len = BitConverter.ToUInt16(m, pos);
            pos += 2;
            if (len == 0xFFFF) return null;
            var b = new byte[len];
            Array.Copy(m, pos, b, 0, len);
            pos += len;
            return b;
        }

        private static byte[] ReadPlp(byte[] m, ref int pos)
        {
            ulong total = BitConverter.ToUInt64(m, pos);
            pos += 8;
            if (total == ulong.MaxValue) return null;
            var data = new MemoryStream();
            while (true)
            {
                int chunk = BitConverter.ToInt32(m, pos);
                pos += 4;
                if (chunk == 0) break;
                data.Write(m, pos, chunk);
                pos += chunk;
            }
            return data.ToArray();
        }

        /// <summary>The code page of a 5-byte collation (LCID in the low 20 bits)</summary>
        private static Encoding CollationEncoding(byte[] m, int pos)
        {
            int lcid = (m[pos] | (m[pos + 1] << 8) | (m[pos + 2] << 16)) & 0xFFFFF;
            try
            {
                return Encoding.GetEncoding(lcid == 0 ? 1251 : new CultureInfo(lcid).TextInfo.ANSICodePage);
            }
            catch (Exception)
            {
                return Encoding.GetEncoding(1251);
            }
        }

        private static DateTime DateTimeValue(byte[] m, int pos, int len)
        {
            if (len == 4)
                return Epoch1900.AddDays(BitConverter.ToUInt16(m, pos)).AddMinutes(BitConverter.ToUInt16(m, pos + 2));
            int days = BitConverter.ToInt32(m, pos);
            uint ticks = BitConverter.ToUInt32(m, pos + 4);
            return Epoch1900.AddDays(days).AddMilliseconds(Math.Round(ticks * 10.0 / 3));
        }

        private static decimal MoneyValue(byte[] m, int pos, int len)
        {
            long v = len == 4 ? BitConverter.ToInt32(m, pos)
                : ((long)BitConverter.ToInt32(m, pos) << 32) | BitConverter.ToUInt32(m, pos + 4);
            return v / 10000m;
        }

        #endregion
    }
}
