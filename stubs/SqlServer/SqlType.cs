// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// T-SQL data types and their PostgreSQL counterparts.
using System;
using System.Collections.Generic;
using System.Globalization;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    /// A T-SQL type as written (name and its arguments) and what it is in PostgreSQL
    /// </summary>
    public class SqlType
    {
        /// <summary>T-SQL name, lower case (int, varchar, datetime ...)</summary>
        public string Name;
        /// <summary>Length of a character or binary type; -1 = max or unlimited</summary>
        public int Length = -1;
        public int Precision = 18;
        public int Scale;
        /// <summary>The PostgreSQL type</summary>
        public string PgType;
        public NpgsqlDbType DbType;

        public bool IsString
        {
            get { return DbType == NpgsqlDbType.Text || DbType == NpgsqlDbType.Varchar; }
        }

        public override string ToString()
        {
            return PgType;
        }

        /// <summary>
        /// Reads a type from tokens: name [ ( n | max | p, s ) ].
        /// inCast: varchar without a length is varchar(30) in CAST/CONVERT and varchar(1) elsewhere.
        /// </summary>
        public static SqlType Parse(List<Token> tokens, int start, out int next, bool inCast)
        {
            if (start >= tokens.Count) throw new TSqlException(102, "Incorrect syntax: a data type expected.");
            string name = tokens[start].Value.ToLowerInvariant();
            int i = start + 1;
            // two-word names
            if (name == "double" && i < tokens.Count && tokens[i].Is("precision")) { name = "float"; i++; }
            if ((name == "char" || name == "character") && i < tokens.Count && tokens[i].Is("varying")) { name = "varchar"; i++; }
            var args = new List<string>();
            if (i < tokens.Count && tokens[i].Kind == TokenKind.LParen)
            {
                i++;
                while (i < tokens.Count && tokens[i].Kind != TokenKind.RParen)
                {
                    if (tokens[i].Kind != TokenKind.Comma) args.Add(tokens[i].Value.ToLowerInvariant());
                    i++;
                }
                i++;
            }
            next = i;
            return FromName(name, args, inCast);
        }

        public static SqlType Parse(List<Token> tokens, bool inCast)
        {
            int next;
            return Parse(tokens, 0, out next, inCast);
        }

        public static SqlType FromName(string name, List<string> args, bool inCast)
        {
            var t = new SqlType { Name = name };
            Func<int, int> arg = k => args.Count > k && args[k] != "max" ? int.Parse(args[k], CultureInfo.InvariantCulture) : -1;
            switch (name)
            {
                case "int":
                case "integer":
                    t.PgType = "integer"; t.DbType = NpgsqlDbType.Integer; break;
                case "bigint":
                    t.PgType = "bigint"; t.DbType = NpgsqlDbType.Bigint; break;
                case "smallint":
                case "tinyint":
                case "bit":
                    t.PgType = "smallint"; t.DbType = NpgsqlDbType.Smallint; break;
                case "varchar":
                case "nvarchar":
                case "char":
                case "nchar":
                case "sysname":
                    if (name == "sysname") t.Length = 128;
                    else if (args.Count == 0) t.Length = inCast ? 30 : 1;
                    else t.Length = arg(0);
                    t.PgType = t.Length < 0 ? "text" : "varchar(" + t.Length + ")";
                    t.DbType = NpgsqlDbType.Varchar;
                    break;
                case "text":
                case "ntext":
                    t.PgType = "text"; t.DbType = NpgsqlDbType.Text; break;
                case "datetime":
                case "smalldatetime":
                case "datetime2":
                    t.PgType = "timestamp"; t.DbType = NpgsqlDbType.Timestamp; break;
                case "date":
                    t.PgType = "date"; t.DbType = NpgsqlDbType.Date; break;
                case "time":
                    t.PgType = "time"; t.DbType = NpgsqlDbType.Time; break;
                case "decimal":
                case "numeric":
                    t.Precision = args.Count > 0 ? arg(0) : 18;
                    t.Scale = args.Count > 1 ? arg(1) : 0;
                    t.PgType = "numeric(" + t.Precision + "," + t.Scale + ")";
                    t.DbType = NpgsqlDbType.Numeric;
                    break;
                case "money":
                case "smallmoney":
                    t.Precision = 19; t.Scale = 4;
                    t.PgType = "numeric(19,4)"; t.DbType = NpgsqlDbType.Numeric; break;
                case "float":
                    t.PgType = "double precision"; t.DbType = NpgsqlDbType.Double; break;
                case "real":
                    t.PgType = "real"; t.DbType = NpgsqlDbType.Real; break;
                case "uniqueidentifier":
                    t.PgType = "uuid"; t.DbType = NpgsqlDbType.Uuid; break;
                case "varbinary":
                case "binary":
                case "image":
                case "timestamp":
                case "rowversion":
                    t.PgType = "bytea"; t.DbType = NpgsqlDbType.Bytea; break;
                case "xml":
                    t.PgType = "xml"; t.DbType = NpgsqlDbType.Xml; break;
                case "boolean":
                    t.PgType = "boolean"; t.DbType = NpgsqlDbType.Boolean; break;
                default:
                    throw new TSqlException(2715, "Column, parameter, or variable: Cannot find data type " + name + ".");
            }
            return t;
        }

        #region Values

        private static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss",
            "dd.MM.yyyy H:mm:ss", "dd.MM.yy"
        };

        /// <summary>Converts a value to this type as T-SQL assigns a variable (strings are cut to the length)</summary>
        public object Coerce(object v)
        {
            if (v == null || v is DBNull) return null;
            var inv = CultureInfo.InvariantCulture;
            switch (DbType)
            {
                case NpgsqlDbType.Varchar:
                case NpgsqlDbType.Text:
                    {
                        string s;
                        if (v is DateTime) s = ((DateTime)v).ToString("MMM d yyyy h:mmtt", inv);
                        else if (v is bool) s = (bool)v ? "1" : "0";
                        else s = Convert.ToString(v, inv);
                        if (Length >= 0 && s.Length > Length) s = s.Substring(0, Length);
                        return s;
                    }
                case NpgsqlDbType.Integer:
                    // A string with a fraction, such as '2.5', is parsed as a decimal and then
                    // rounded by Convert.ToInt32 (giving 2) instead of failing with a conversion
                    // error as SQL Server does; decimal and float values are truncated first by
                    // Truncate.
                    return Convert.ToInt32(v is string ? decimal.Parse(((string)v).Trim(), inv) : Truncate(v), inv);
                case NpgsqlDbType.Bigint:
                    return Convert.ToInt64(v is string ? decimal.Parse(((string)v).Trim(), inv) : Truncate(v), inv);
                case NpgsqlDbType.Smallint:
                    // A string gives 1 whenever its trimmed text is not "0", so 'false' and 'abc'
                    // both become 1, unlike SQL Server, which turns 'false' into 0 and fails on
                    // text it cannot convert to bit.
                    if (Name == "bit") return Convert.ToInt16(v is string ? ((string)v).Trim() != "0" : Convert.ToDecimal(v is bool ? ((bool)v ? 1 : 0) : v, inv) != 0);
                    // tinyint shares this path, so values from 256 to 32767 and negative values
                    // pass here, while SQL Server raises an arithmetic overflow for tinyint
                    // outside 0 to 255.
                    return Convert.ToInt16(v is string ? decimal.Parse(((string)v).Trim(), inv) : Truncate(v), inv);
                case NpgsqlDbType.Numeric:
                    {
                        decimal d = v is string ? decimal.Parse(((string)v).Trim(), NumberStyles.Float, inv) : Convert.ToDecimal(v, inv);
                        // Only the scale is applied; a value with more integer digits than
                        // Precision minus Scale is returned as is, while SQL Server raises an
                        // arithmetic overflow error.
                        return Math.Round(d, Math.Min(Scale, 28), MidpointRounding.AwayFromZero);
                    }
                case NpgsqlDbType.Double:
                    return v is string ? double.Parse((string)v, inv) : Convert.ToDouble(v, inv);
                case NpgsqlDbType.Real:
                    return v is string ? float.Parse((string)v, inv) : Convert.ToSingle(v, inv);
                case NpgsqlDbType.Timestamp:
                case NpgsqlDbType.Date:
                    {
                        DateTime d;
                        if (v is DateTime) d = (DateTime)v;
                        else if (v is DateTimeOffset) d = ((DateTimeOffset)v).LocalDateTime;
                        else d = DateTime.ParseExact(((string)v).Trim(), DateFormats, inv, DateTimeStyles.AllowWhiteSpaces);
                        return DbType == NpgsqlDbType.Date ? d.Date : d;
                    }
                case NpgsqlDbType.Uuid:
                    return v is Guid ? v : new Guid(Convert.ToString(v, inv));
                case NpgsqlDbType.Boolean:
                    return v is bool ? v : Convert.ToDecimal(v, inv) != 0;
                default:
                    return v;
            }
        }

        private static object Truncate(object v)
        {
            if (v is decimal) return decimal.Truncate((decimal)v);
            if (v is double) return Math.Truncate((double)v);
            if (v is float) return Math.Truncate((float)v);
            if (v is bool) return (bool)v ? 1 : 0;
            return v;
        }

        #endregion
    }
}
