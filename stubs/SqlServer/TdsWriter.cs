// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// writes the TDS tokens of an answer (LOGINACK, ENVCHANGE, COLMETADATA, ROW, DONE ...) and sends them in packets.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// How a result column goes over TDS
    /// </summary>
    public class TdsColumn
    {
        public string Name;
        public byte Type;
        /// <summary>INTN/FLTN/... length, or the max length in bytes of NVARCHAR/VARBINARY (0xFFFF = max, PLP)</summary>
        public int Length;
        public byte Precision;
        public byte Scale;

        public bool IsPlp
        {
            get { return Type == TdsWriter.XML || ((Type == TdsWriter.NVARCHAR || Type == TdsWriter.BIGVARBINARY) && Length == 0xFFFF); }
        }
    }

    /// <summary>
    /// Builds one TDS answer message and sends it as packets of the negotiated size
    /// </summary>
    public class TdsWriter : IResultSink
    {
        #region TDS constants

        public const byte INTN = 0x26, BITN = 0x68, DECIMALN = 0x6A, FLTN = 0x6D, DATETIMN = 0x6F, GUIDTYPE = 0x24,
            NVARCHAR = 0xE7, BIGVARBINARY = 0xA5, XML = 0xF1;

        private const byte TokColMetadata = 0x81, TokRow = 0xD1, TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF,
            TokError = 0xAA, TokInfo = 0xAB, TokLoginAck = 0xAD, TokEnvChange = 0xE3, TokReturnStatus = 0x79, TokReturnValue = 0xAC;

        public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        /// <summary>The server's collation: Cyrillic_General_CI_AS (LCID 0x0419, code page 1251)</summary>
        public static readonly byte[] Collation = { 0x19, 0x04, 0xD0, 0x00, 0x00 };

        #endregion

        private readonly MemoryStream buf = new MemoryStream();
        private readonly BinaryWriter w;

        /// <summary>Statements run inside a procedure or RPC: DONEINPROC instead of DONE</summary>
        public bool InProc;

        public string ServerName = "SQLSTANDIN";

        public TdsWriter()
        {
            w = new BinaryWriter(buf, Encoding.Unicode);
        }

        public bool IsEmpty
        {
            get { return buf.Length == 0; }
        }

        /// <summary>Sends the message as packets of type 4 (tabular result) and starts a new one</summary>
        public void Send(Stream net, int packetSize, byte type = 4)
        {
            byte[] data = buf.ToArray();
            int max = packetSize - 8;
            int offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                // Bytes 4 and 5 (SPID) and byte 7 (window) stay zero in every packet of this stub,
                // while SQL Server puts the session's SPID in bytes 4 and 5.
                var header = new byte[8];
                header[0] = type;
                header[1] = (byte)(last ? 1 : 0);
                header[2] = (byte)((n + 8) >> 8);
                header[3] = (byte)(n + 8);
                header[6] = id++;
                net.Write(header, 0, 8);
                net.Write(data, offset, n);
                offset += n;
            } while (offset < data.Length);
            net.Flush();
            buf.SetLength(0);
        }

        #region Primitive writes

        public void Raw(byte[] b)
        {
            w.Write(b);
        }

        private void BVarchar(string s)
        {
            s = s ?? "";
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private void UsVarchar(string s)
        {
            s = s ?? "";
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        #endregion

        #region Login

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] nv = Encoding.Unicode.GetBytes(newValue), ov = Encoding.Unicode.GetBytes(oldValue);
            w.Write(TokEnvChange);
            w.Write((ushort)(1 + 1 + nv.Length + 1 + ov.Length));
            w.Write(type);
            w.Write((byte)newValue.Length);
            w.Write(nv);
            w.Write((byte)oldValue.Length);
            w.Write(ov);
        }

        /// <summary>ENVCHANGE with binary values (7 = SQL collation, 18 = reset connection acknowledged)</summary>
        public void EnvChangeBinary(byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write(TokEnvChange);
            w.Write((ushort)(1 + 1 + newValue.Length + 1 + oldValue.Length));
            w.Write(type);
            w.Write((byte)newValue.Length);
            w.Write(newValue);
            w.Write((byte)oldValue.Length);
            w.Write(oldValue);
        }

        public void LoginAck(uint tdsVersion)
        {
            const string prog = "Microsoft SQL Server";
            w.Write(TokLoginAck);
            // The program name and the version 15.0.2000 are fixed here, whatever server or TDS
            // version the client asked for, while SQL Server reports its own build.
            w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Write((byte)1); // SQL_TSQL
            w.Write((byte)(tdsVersion >> 24));
            w.Write((byte)(tdsVersion >> 16));
            w.Write((byte)(tdsVersion >> 8));
            w.Write((byte)tdsVersion);
            BVarchar(prog);
            w.Write((byte)15); // 15.0.2000
            w.Write((byte)0);
            w.Write((byte)(2000 >> 8));
            w.Write((byte)(2000 & 0xFF));
        }

        #endregion

        #region Messages and DONE

        public void Message(bool error, int number, byte state, byte cls, string message, string proc = "", int line = 1)
        {
            int len = 4 + 1 + 1 + 2 + message.Length * 2 + 1 + ServerName.Length * 2 + 1 + proc.Length * 2 + 4;
            w.Write(error ? TokError : TokInfo);
            w.Write((ushort)len);
            w.Write(number);
            w.Write(state);
            w.Write(cls);
            UsVarchar(message);
            BVarchar(ServerName);
            BVarchar(proc);
            w.Write(line);
        }

        public void Done(byte token, ushort status, ushort cmd, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(cmd);
            w.Write(count);
        }

        /// <summary>The last DONE of a batch (DONE) or of an RPC (DONEPROC)</summary>
        public void Final(bool rpc, bool error)
        {
            Done(rpc ? TokDoneProc : TokDone, error ? DoneError : DoneFinal, 0, 0);
        }

        public void Attention()
        {
            Done(TokDone, DoneAttn, 0, 0);
        }

        public void ReturnStatus(int value)
        {
            w.Write(TokReturnStatus);
            w.Write(value);
        }

        #endregion

        #region IResultSink

        public void ResultSet(PgResult r)
        {
            var cols = Columns(r);
            ColMetadata(cols);
            foreach (object[] row in r.Rows)
            {
                w.Write(TokRow);
                for (int i = 0; i < cols.Length; i++) Value(cols[i], row[i]);
            }
        }

        public void Done(ushort cmd, long count)
        {
            Done(InProc ? TokDoneInProc : TokDone, (ushort)(DoneMore | DoneCount), cmd, count);
        }

        public void Info(string message)
        {
            Message(false, 0, 1, 0, message);
        }

        #endregion

        #region Result sets

        /// <summary>The TDS type of each column, from its PostgreSQL type and values</summary>
        public static TdsColumn[] Columns(PgResult r)
        {
            var cols = new TdsColumn[r.Names.Length];
            for (int i = 0; i < cols.Length; i++)
            {
                int k = i;
                cols[i] = Column(r.Names[i], r.PgTypes[i], r.Types[i], r.Rows.Select(x => x[k]));
            }
            return cols;
        }

        public static TdsColumn Column(string name, string pgType, Type type, IEnumerable<object> values)
        {
            var c = new TdsColumn { Name = name };
            string pg = (pgType ?? "").ToLowerInvariant();
            if (type == typeof(short)) { c.Type = INTN; c.Length = 2; }
            else if (type == typeof(int)) { c.Type = INTN; c.Length = 4; }
            else if (type == typeof(long) || type == typeof(uint)) { c.Type = INTN; c.Length = 8; }
            else if (type == typeof(bool)) { c.Type = BITN; c.Length = 1; }
            else if (type == typeof(double)) { c.Type = FLTN; c.Length = 8; }
            else if (type == typeof(float)) { c.Type = FLTN; c.Length = 4; }
            else if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) { c.Type = DATETIMN; c.Length = 8; }
            else if (type == typeof(Guid)) { c.Type = GUIDTYPE; c.Length = 16; }
            else if (type == typeof(byte[])) { c.Type = BIGVARBINARY; c.Length = 0xFFFF; }
            else if (type == typeof(decimal))
            {
                c.Type = DECIMALN;
                c.Length = 17;
                int p, s;
                if (TypeArgs(pg, out p, out s) && p <= 38)
                {
                    c.Precision = (byte)p;
                    c.Scale = (byte)s;
                }
                else
                {
                    // numeric without precision: the largest scale of the values
                    int scale = 0;
                    foreach (object v in values)
                        if (v is decimal) scale = Math.Max(scale, (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF);
                    c.Precision = 38;
                    c.Scale = (byte)Math.Min(scale, 18);
                }
            }
            else if (pg == "xml") { c.Type = XML; c.Length = 0xFFFF; }
            else
            {
                c.Type = NVARCHAR;
                int n, s;
                if ((pg.StartsWith("character varying") || pg.StartsWith("character")) && TypeArgs(pg, out n, out s) && n <= 4000)
                    c.Length = Math.Max(n, 1) * 2;
                else if (pg == "\"char\"" || type == typeof(char))
                    c.Length = 2;
                else
                    c.Length = 0xFFFF;
            }
            return c;
        }

        private static bool TypeArgs(string pg, out int a, out int b)
        {
            a = b = 0;
            int open = pg.IndexOf('(');
            if (open < 0) return false;
            string[] parts = pg.Substring(open + 1).TrimEnd(')', ' ', '[', ']').Split(',');
            if (!int.TryParse(parts[0].Trim(), out a)) return false;
            if (parts.Length > 1) int.TryParse(parts[1].Trim(), out b);
            return true;
        }

        private void ColMetadata(TdsColumn[] cols)
        {
            w.Write(TokColMetadata);
            w.Write((ushort)cols.Length);
            foreach (TdsColumn c in cols)
            {
                w.Write(0);          // user type
                // Every column is sent with user type 0 and only the nullable flag, whatever its
                // source. SQL Server sets these flags per column, for example for identity,
                // updatable or NOT NULL columns.
                w.Write((ushort)1);  // flags: nullable
                TypeInfo(c);
                BVarchar(c.Name);
            }
        }

        private void TypeInfo(TdsColumn c)
        {
            w.Write(c.Type);
            switch (c.Type)
            {
                case INTN:
                case BITN:
                case FLTN:
                case DATETIMN:
                case GUIDTYPE:
                    w.Write((byte)c.Length);
                    break;
                case DECIMALN:
                    w.Write((byte)17);
                    w.Write(c.Precision);
                    w.Write(c.Scale);
                    break;
                case NVARCHAR:
                    w.Write((ushort)c.Length);
                    // Every NVARCHAR column and OUTPUT parameter gets the same fixed Collation,
                    // while SQL Server sends the collation of each character column or parameter.
                    w.Write(Collation);
                    break;
                case BIGVARBINARY:
                    w.Write((ushort)c.Length);
                    break;
                case XML:
                    w.Write((byte)0); // no schema
                    break;
            }
        }

        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        private void Value(TdsColumn c, object v)
        {
            if (v is DBNull) v = null;
            switch (c.Type)
            {
                case INTN:
                    if (v == null) { w.Write((byte)0); break; }
                    w.Write((byte)c.Length);
                    if (c.Length == 2) w.Write(Convert.ToInt16(v));
                    else if (c.Length == 4) w.Write(Convert.ToInt32(v));
                    else w.Write(Convert.ToInt64(v));
                    break;
                case BITN:
                    if (v == null) { w.Write((byte)0); break; }
                    w.Write((byte)1);
                    w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0));
                    break;
                case FLTN:
                    if (v == null) { w.Write((byte)0); break; }
                    w.Write((byte)c.Length);
                    if (c.Length == 4) w.Write(Convert.ToSingle(v));
                    else w.Write(Convert.ToDouble(v));
                    break;
                case DATETIMN:
                    {
                        if (v == null) { w.Write((byte)0); break; }
                        DateTime d = v is DateTimeOffset ? ((DateTimeOffset)v).LocalDateTime : (DateTime)v;
                        int days = (int)(d.Date - Epoch1900).TotalDays;
                        uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 3 / 10);
                        if (ticks >= 25920000) { ticks = 0; days++; }
                        w.Write((byte)8);
                        w.Write(days);
                        w.Write(ticks);
                        break;
                    }
                case GUIDTYPE:
                    if (v == null) { w.Write((byte)0); break; }
                    w.Write((byte)16);
                    w.Write(((Guid)v).ToByteArray());
                    break;
                case DECIMALN:
                    {
                        if (v == null) { w.Write((byte)0); break; }
                        var sd = new SqlDecimal(Convert.ToDecimal(v));
                        sd = SqlDecimal.AdjustScale(sd, c.Scale - sd.Scale, true);
                        w.Write((byte)17);
                        w.Write((byte)(sd.IsPositive ? 1 : 0));
                        foreach (int part in sd.Data) w.Write(part);
                        break;
                    }
                case NVARCHAR:
                case XML:
                    {
                        byte[] b = v == null ? null : Encoding.Unicode.GetBytes(Text(v));
                        if (c.IsPlp) Plp(b);
                        else if (b == null) w.Write((ushort)0xFFFF);
                        else
                        {
                            if (b.Length > c.Length) Array.Resize(ref b, c.Length);
                            w.Write((ushort)b.Length);
                            w.Write(b);
                        }
                        break;
                    }
                case BIGVARBINARY:
                    Plp((byte[])v);
                    break;
            }
        }

        private static string Text(object v)
        {
            if (v is string) return (string)v;
            if (v is TimeSpan) return ((TimeSpan)v).ToString();
            if (v is Array) return string.Join(",", ((Array)v).Cast<object>());
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void Plp(byte[] b)
        {
            if (b == null)
            {
                w.Write(ulong.MaxValue);
                return;
            }
            w.Write((ulong)b.Length);
            if (b.Length > 0)
            {
                w.Write(b.Length);
                w.Write(b);
            }
            w.Write(0);
        }

        /// <summary>RETURNVALUE: an OUTPUT parameter's value</summary>
        public void ReturnValue(int ordinal, string name, RpcParam p)
        {
            object v = p.Value;
            var col = Column(name, p.Type.PgType, ClrType(p.Type), new[] { v });
            if (col.Type == NVARCHAR && p.Type.Length < 0) col.Length = 0xFFFF;
            if (col.Type == NVARCHAR && p.Type.Length >= 0) col.Length = Math.Min(Math.Max(p.Type.Length, 1) * 2, 8000);
            w.Write(TokReturnValue);
            w.Write((ushort)ordinal);
            BVarchar(name);
            w.Write((byte)1); // output parameter
            w.Write(0);       // user type
            w.Write((ushort)1);
            TypeInfo(col);
            Value(col, v);
        }

        private static Type ClrType(SqlType t)
        {
            switch (t.DbType)
            {
                case NpgsqlTypes.NpgsqlDbType.Integer: return typeof(int);
                case NpgsqlTypes.NpgsqlDbType.Bigint: return typeof(long);
                case NpgsqlTypes.NpgsqlDbType.Smallint: return typeof(short);
                case NpgsqlTypes.NpgsqlDbType.Numeric: return typeof(decimal);
                case NpgsqlTypes.NpgsqlDbType.Double: return typeof(double);
                case NpgsqlTypes.NpgsqlDbType.Real: return typeof(float);
                case NpgsqlTypes.NpgsqlDbType.Timestamp:
                case NpgsqlTypes.NpgsqlDbType.Date: return typeof(DateTime);
                case NpgsqlTypes.NpgsqlDbType.Uuid: return typeof(Guid);
                case NpgsqlTypes.NpgsqlDbType.Bytea: return typeof(byte[]);
                case NpgsqlTypes.NpgsqlDbType.Boolean: return typeof(bool);
                default: return typeof(string);
            }
        }

        #endregion
    }
}
