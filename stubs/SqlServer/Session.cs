// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// one connection's PostgreSQL session; runs T-SQL batches and procedure calls on it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>A T-SQL variable of a batch</summary>
    public class Variable
    {
        public SqlType Type;
        public object Value;
    }

    /// <summary>A result set read from PostgreSQL</summary>
    public class PgResult
    {
        public string[] Names;
        public string[] PgTypes;
        public Type[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>Where a batch's answers go (the TDS writer, or a capture for INSERT ... EXEC)</summary>
    public interface IResultSink
    {
        void ResultSet(PgResult result);
        /// <summary>End of a statement; cmd is the TDS command code (0xC1 select, 0xC3 insert ...)</summary>
        void Done(ushort cmd, long count);
        void Info(string message);
    }

    /// <summary>
    /// A PostgreSQL function that stands for a stored procedure
    /// </summary>
    public class ProcInfo
    {
        public string Schema;
        public string Name;
        public bool ReturnsSet;
        public string ReturnType;
        public string[] ArgNames;
        public string[] ArgModes;
        public string[] ArgTypes;

        public bool ReturnsCursors
        {
            get { return ReturnsSet && ReturnType == "refcursor"; }
        }

        public bool HasOutput
        {
            get { return ArgModes.Any(m => m == "b" || m == "o"); }
        }

        public string Mode(int i)
        {
            return ArgModes.Length == 0 ? "i" : ArgModes[i];
        }

        public bool IsInput(int i)
        {
            string m = Mode(i);
            return m == "i" || m == "b" || m == "v";
        }
    }

    /// <summary>
    /// One TDS connection's PostgreSQL session: temp tables live as long as it does
    /// </summary>
    public class Session : IDisposable
    {
        private readonly NpgsqlConnection conn;
        private readonly Action<string> log;
        private readonly Dictionary<string, ProcInfo> procs = new Dictionary<string, ProcInfo>();
        private IResultSink sink;
        private bool inTran;
        private long rowCount;
        private volatile NpgsqlCommand current;

        /// <summary>Thrown by RETURN to leave a batch</summary>
        private class ReturnSignal : Exception
        {
        }

        public Session(NpgsqlConnection conn, Action<string> log)
        {
            this.conn = conn;
            this.log = log;
            // RAISE NOTICE in a function is a PRINT
            conn.Notice += (s, e) =>
            {
                if (sink != null) sink.Info(e.Notice.MessageText);
            };
        }

        public string Database
        {
            get { return conn.Database; }
        }

        public void Dispose()
        {
            conn.Dispose();
        }

        /// <summary>Attention: cancels the statement that runs now</summary>
        public void Cancel()
        {
            NpgsqlCommand c = current;
            if (c == null) return;
            try
            {
                c.Cancel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>sp_reset_connection: the pooled connection is handed to a new user</summary>
        public void Reset()
        {
            try
            {
                if (inTran) Execute("rollback");
                Execute("discard temp");
            }
            catch (Exception) when (conn.FullState != System.Data.ConnectionState.Open)
            {
                // PostgreSQL ended the session (e.g. the database was made anew): a new session.
                conn.Close();
                conn.Open();
                procs.Clear();
            }
            inTran = false;
        }

        #region Batches

        /// <summary>Runs a T-SQL batch; vars are its variables (sp_executesql parameters or empty)</summary>
        public void RunBatch(string sql, Dictionary<string, Variable> vars, IResultSink sink)
        {
            log("T-SQL: " + sql);
            var statements = TSqlParser.Parse(sql);
            var saved = this.sink;
            this.sink = sink;
            try
            {
                foreach (Stmt s in statements) Run(s, vars);
            }
            catch (ReturnSignal)
            {
            }
            catch (Exception)
            {
                // Any error here ends the batch and rolls back an open transaction. In SQL Server
                // without XACT_ABORT, most run-time errors end only the failing statement, and the
                // batch goes on with the transaction still open.
                if (inTran)
                {
                    try { Execute("rollback"); } catch (Exception) { }
                    inTran = false;
                }
                throw;
            }
            finally
            {
                this.sink = saved;
            }
        }

        /// <summary>
        /// SET statements are accepted and do nothing in this stub, so options such as NOCOUNT or
        /// XACT_ABORT have no effect. SQL Server applies them to the session; NOCOUNT, for one,
        /// stops the row counts it sends after each statement.
        /// </summary>
        private void Run(Stmt s, Dictionary<string, Variable> vars)
        {
            if (s is SqlStmt) RunSql((SqlStmt)s, vars);
            else if (s is DeclareStmt)
            {
                foreach (DeclareItem d in ((DeclareStmt)s).Items)
                {
                    var v = new Variable { Type = SqlType.Parse(d.Type, false) };
                    vars[d.Name] = v;
                    if (d.Init != null) v.Value = v.Type.Coerce(Eval(d.Init, vars));
                }
            }
            else if (s is SetVarStmt)
            {
                var set = (SetVarStmt)s;
                Variable v = Var(vars, set.Name);
                v.Value = v.Type.Coerce(Eval(set.Expr, vars));
            }
            else if (s is SetOptionStmt) { }
            else if (s is ExecStmt) CallProcedure((ExecStmt)s, vars);
            else if (s is ExecDynamicStmt)
            {
                object text = Eval(((ExecDynamicStmt)s).Expr, vars);
                if (text != null) RunBatch(Convert.ToString(text), new Dictionary<string, Variable>(), sink);
            }
            else if (s is InsertExecStmt) InsertExec((InsertExecStmt)s, vars);
            else if (s is IfStmt)
            {
                var i = (IfStmt)s;
                if (Condition(i.Condition, vars)) Run(i.Then, vars);
                else if (i.Else != null) Run(i.Else, vars);
            }
            else if (s is WhileStmt)
            {
                var w = (WhileStmt)s;
                while (Condition(w.Condition, vars)) Run(w.Body, vars);
            }
            else if (s is BlockStmt)
            {
                foreach (Stmt b in ((BlockStmt)s).Body) Run(b, vars);
            }
            else if (s is PrintStmt)
            {
                sink.Info(Convert.ToString(Eval(((PrintStmt)s).Expr, vars)));
            }
            else if (s is ReturnStmt) throw new ReturnSignal();
            else if (s is TranStmt)
            {
                // Transactions do not nest in this stub: a second BEGIN TRAN is ignored, and the
                // first COMMIT or ROLLBACK ends the whole transaction. In SQL Server, each BEGIN
                // TRAN raises @@TRANCOUNT, and the work is committed only by the COMMIT that
                // brings the count back to zero.
                string c = ((TranStmt)s).Command;
                if (c == "begin" && !inTran) { Execute("begin"); inTran = true; }
                else if (c != "begin" && inTran) { Execute(c); inTran = false; }
            }
            else if (s is RaiserrorStmt)
            {
                // Only the message and the severity are evaluated. The state and any substitution
                // arguments are dropped, and the message goes out as written, whereas SQL Server
                // fills its %d and %s placeholders from those arguments. A missing severity is
                // taken as 16, where SQL Server requires one, and severities above 18 are lowered
                // to 18.
                var args = TSqlTranslator.SplitTop(((RaiserrorStmt)s).Args, 1, ((RaiserrorStmt)s).Args.Count - 1);
                string msg = Convert.ToString(Eval(args[0], vars));
                int severity = args.Count > 1 ? Convert.ToInt32(Eval(args[1], vars)) : 16;
                if (severity > 10) throw new TSqlException(50000, msg, (byte)Math.Min(severity, 18));
                sink.Info(msg);
            }
        }

        private static Variable Var(Dictionary<string, Variable> vars, string name)
        {
            Variable v;
            if (!vars.TryGetValue(name, out v))
                throw new TSqlException(137, "Must declare the scalar variable \"@" + name + "\".", 15);
            return v;
        }

        private TSqlTranslator Translator(Dictionary<string, Variable> vars)
        {
            return new TSqlTranslator(n =>
            {
                Variable v;
                return vars.TryGetValue(n, out v) ? v.Type : null;
            }) { RowCount = rowCount };
        }

        /// <summary>Value of a T-SQL expression</summary>
        private object Eval(List<Token> expr, Dictionary<string, Variable> vars)
        {
            var tr = Translator(vars);
            string sql = "select " + tr.Expression(expr);
            PgResult r = Query(sql, tr, vars);
            return r.Rows.Count > 0 ? r.Rows[0][0] : null;
        }

        private bool Condition(List<Token> cond, Dictionary<string, Variable> vars)
        {
            var tr = Translator(vars);
            string sql = "select case when " + tr.Expression(cond) + " then 1 else 0 end";
            PgResult r = Query(sql, tr, vars);
            return Convert.ToInt32(r.Rows[0][0]) == 1;
        }

        /// <summary>select / insert / update / delete / create / drop</summary>
        private void RunSql(SqlStmt s, Dictionary<string, Variable> vars)
        {
            var tokens = s.Tokens;
            if (tokens[0].Is("select") && IsAssignment(tokens))
            {
                SelectAssign(tokens, vars);
                return;
            }
            var tr = Translator(vars);
            string sql = tr.Statement(tokens);
            ushort cmd = tokens[0].Is("select") ? (ushort)0xC1 : tokens[0].Is("insert") ? (ushort)0xC3
                : tokens[0].Is("delete") ? (ushort)0xC4 : tokens[0].Is("update") ? (ushort)0xC5 : (ushort)0;
            using (var c = Command(sql, tr, vars))
            using (var r = c.ExecuteReader())
            {
                bool any = false;
                do
                {
                    if (r.FieldCount > 0)
                    {
                        PgResult res = Read(r);
                        rowCount = res.Rows.Count;
                        sink.ResultSet(res);
                        sink.Done(0xC1, res.Rows.Count);
                        any = true;
                    }
                } while (r.NextResult());
                if (!any)
                {
                    rowCount = Math.Max(r.RecordsAffected, 0);
                    if (cmd != 0 && cmd != 0xC1) sink.Done(cmd, rowCount);
                }
            }
        }

        /// <summary>select @v = expr, ... [from ...]</summary>
        private static bool IsAssignment(List<Token> tokens)
        {
            int k = 1;
            if (k < tokens.Count && (tokens[k].Is("distinct") || tokens[k].Is("all"))) k++;
            if (k < tokens.Count && tokens[k].Is("top"))
            {
                k++;
                k = tokens[k].Kind == TokenKind.LParen ? TSqlTranslator.MatchParen(tokens, k) + 1 : k + 1;
            }
            return k + 1 < tokens.Count && tokens[k].Kind == TokenKind.Variable && tokens[k + 1].Kind == TokenKind.Op && tokens[k + 1].Text == "=";
        }

        /// <summary>
        /// select @a = x, @b = y from ... : the last row's values; @s = @s + x folds over the rows in order
        /// </summary>
        private void SelectAssign(List<Token> tokens, Dictionary<string, Variable> vars)
        {
            int listStart = 1;
            while (!(tokens[listStart].Kind == TokenKind.Variable && tokens[listStart + 1].Text == "=")) listStart++;
            int depth = 0, listEnd = tokens.Count;
            for (int i = listStart; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && (tokens[i].Is("from") || tokens[i].Is("where") || tokens[i].Is("order")
                    || tokens[i].Is("group") || tokens[i].Is("having") || tokens[i].Is("union")))
                {
                    listEnd = i;
                    break;
                }
            }
            var items = TSqlTranslator.SplitTop(tokens, listStart, listEnd);
            var targets = new List<Variable>();
            var folds = new List<string>();
            var select = new List<Token>(tokens.GetRange(0, listStart));
            foreach (var item in items)
            {
                string name = item[0].Value.ToLowerInvariant();
                Variable v = Var(vars, name);
                var expr = item.GetRange(2, item.Count - 2);
                string fold = null;
                if (expr.Count > 2 && expr[0].Kind == TokenKind.Variable && expr[0].Value.ToLowerInvariant() == name
                    && expr[1].Kind == TokenKind.Op && (expr[1].Text == "+" || expr[1].Text == "-"))
                {
                    fold = expr[1].Text;
                    expr = expr.GetRange(2, expr.Count - 2);
                    if (v.Type.IsString && fold == "+")
                    {
                        // the rest is concatenated: make sure "+" inside it is read as a string "+"
                        expr.Insert(0, new Token(TokenKind.String, "''", "", true));
                        expr.Insert(1, new Token(TokenKind.Op, "+", "+", true));
                    }
                }
                if (select.Count > listStart) select.Add(new Token(TokenKind.Comma, ",", ",", false));
                select.Add(new Token(TokenKind.LParen, "(", "(", true));
                select.AddRange(expr);
                select.Add(new Token(TokenKind.RParen, ")", ")", false));
                targets.Add(v);
                folds.Add(fold);
            }
            select.AddRange(tokens.GetRange(listEnd, tokens.Count - listEnd));
            var tr = Translator(vars);
            string sql = tr.Statement(select);
            PgResult r = Query(sql, tr, vars);
            foreach (object[] row in r.Rows)
            {
                for (int k = 0; k < targets.Count; k++)
                {
                    Variable v = targets[k];
                    object x = row[k] is DBNull ? null : row[k];
                    if (folds[k] == null) v.Value = v.Type.Coerce(x);
                    else if (v.Value == null || x == null) v.Value = null;
                    else if (v.Type.IsString) v.Value = v.Type.Coerce((string)v.Value + Convert.ToString(x));
                    else
                    {
                        decimal a = Convert.ToDecimal(v.Value), b = Convert.ToDecimal(x);
                        v.Value = v.Type.Coerce(folds[k] == "+" ? a + b : a - b);
                    }
                }
            }
            rowCount = r.Rows.Count;
        }

        /// <summary>insert [into] t [(cols)] exec proc ...: the procedure's rows go into t</summary>
        private void InsertExec(InsertExecStmt s, Dictionary<string, Variable> vars)
        {
            var capture = new CaptureSink();
            var saved = sink;
            sink = capture;
            try
            {
                Run(s.Exec, vars);
            }
            finally
            {
                sink = saved;
            }
            var tr = Translator(vars);
            string target = tr.Statement(s.Target);
            long n = 0;
            foreach (PgResult res in capture.Results)
            {
                foreach (object[] row in res.Rows)
                {
                    using (var c = new NpgsqlCommand(target + " values (" + string.Join(", ", row.Select((x, k) => "@c" + k)) + ")", conn))
                    {
                        for (int k = 0; k < row.Length; k++)
                        {
                            var p = new NpgsqlParameter("c" + k, row[k] ?? DBNull.Value);
                            if (row[k] is string) p.NpgsqlDbType = NpgsqlDbType.Unknown;
                            c.Parameters.Add(p);
                        }
                        log("PG: " + c.CommandText);
                        n += c.ExecuteNonQuery();
                    }
                }
            }
            rowCount = n;
            sink.Done(0xC3, n);
        }

        private class CaptureSink : IResultSink
        {
            public readonly List<PgResult> Results = new List<PgResult>();

            public void ResultSet(PgResult result)
            {
                Results.Add(result);
            }

            public void Done(ushort cmd, long count)
            {
            }

            public void Info(string message)
            {
            }
        }

        #endregion

        #region Procedures

        /// <summary>
        /// exec proc args: a PostgreSQL function in dbo. SETOF refcursor gives one result set per cursor,
        /// a table or set one result set, void none, INOUT parameters are the OUTPUT parameters.
        /// </summary>
        public void CallProcedure(ExecStmt e, Dictionary<string, Variable> vars)
        {
            ProcInfo p = FindProcedure(e.Name);
            var tr = Translator(vars);
            var given = new Dictionary<int, string>();
            var outputs = new List<KeyValuePair<int, Variable>>();
            int positional = 0;
            foreach (ExecArg a in e.Args)
            {
                int index;
                if (a.Name == null)
                {
                    index = -1;
                    for (int i = 0, k = 0; i < p.ArgModes.Length || i < p.ArgTypes.Length; i++)
                    {
                        if (!p.IsInput(i)) continue;
                        if (k++ == positional) { index = i; break; }
                    }
                    positional++;
                    if (index < 0)
                        throw new TSqlException(8144, "Procedure or function " + p.Name + " has too many arguments specified.");
                }
                else
                {
                    index = Array.FindIndex(p.ArgNames, n => string.Equals(n, a.Name, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        throw new TSqlException(8145, "@" + a.Name + " is not a parameter for procedure " + p.Name + ".");
                }
                if (a.Output && a.Value.Count == 1 && a.Value[0].Kind == TokenKind.Variable)
                    outputs.Add(new KeyValuePair<int, Variable>(index, Var(vars, a.Value[0].Value.ToLowerInvariant())));
                if (p.Mode(index) == "o") continue;
                if (a.Value.Count == 1 && a.Value[0].Is("default")) continue;
                given[index] = "cast(" + ArgumentValue(a.Value, tr) + " as " + p.ArgTypes[index] + ")";
            }
            var args = new List<string>();
            bool named = false;
            foreach (var g in given.OrderBy(x => x.Key))
            {
                string name = p.ArgNames.Length > g.Key ? p.ArgNames[g.Key] : "";
                if (g.Key != args.Count || named) named = true;
                args.Add(named && name != "" ? "\"" + name + "\" => " + g.Value : g.Value);
            }
            string call = p.Schema + "." + Quote(p.Name) + "(" + string.Join(", ", args) + ")";
            // cursors live only inside a transaction
            bool cursors = p.ReturnsCursors || p.ArgTypes.Where((t, i) => !p.IsInput(i) && t == "refcursor").Any();
            bool own = cursors && !inTran;
            if (own) Execute("begin");
            try
            {
                if (p.ReturnsCursors)
                {
                    PgResult res = Query("select * from " + call, tr, vars);
                    foreach (object[] row in res.Rows) FetchCursor(row[0]);
                }
                else if (p.ReturnType == "void")
                {
                    Query("select " + call, tr, vars);
                }
                else if (p.HasOutput)
                {
                    // INOUT parameters are the OUTPUT parameters; an OUT refcursor is a result set
                    PgResult res = Query("select * from " + call, tr, vars);
                    if (res.Rows.Count > 0)
                    {
                        foreach (var o in outputs)
                        {
                            int col = Array.FindIndex(res.Names, n => string.Equals(n, p.ArgNames[o.Key], StringComparison.OrdinalIgnoreCase));
                            if (col < 0 && res.Names.Length == 1) col = 0;
                            if (col >= 0) o.Value.Value = o.Value.Type.Coerce(res.Rows[0][col]);
                        }
                        for (int col = 0; col < res.Names.Length; col++)
                            if (res.PgTypes[col] == "refcursor") FetchCursor(res.Rows[0][col]);
                    }
                }
                else
                {
                    PgResult res = Query("select * from " + call, tr, vars);
                    sink.ResultSet(res);
                    sink.Done(0xC1, res.Rows.Count);
                }
                if (own) Execute("commit");
            }
            catch (Exception)
            {
                if (own)
                {
                    try { Execute("rollback"); } catch (Exception) { }
                }
                throw;
            }
            // The return status is always 0 in this stub, whatever the procedure does. In SQL
            // Server, EXEC @r = proc gets the value passed to the procedure's RETURN.
            if (e.ReturnVar != null) Var(vars, e.ReturnVar).Value = 0;
        }

        /// <summary>Sends the rows of an open cursor as a result set</summary>
        private void FetchCursor(object name)
        {
            if (name == null || name is DBNull) return;
            PgResult res = Query("fetch all from " + Quote(Convert.ToString(name)), null, null);
            sink.ResultSet(res);
            sink.Done(0xC1, res.Rows.Count);
        }

        /// <summary>An argument: a literal, a variable, or a bare name / #temp name that T-SQL reads as a string</summary>
        private static string ArgumentValue(List<Token> value, TSqlTranslator tr)
        {
            if (value.Count == 1)
            {
                Token x = value[0];
                if ((x.Kind == TokenKind.Word && !x.Is("null")) || x.Kind == TokenKind.TempName || x.Kind == TokenKind.Quoted)
                    return "'" + (x.Kind == TokenKind.Quoted ? x.Value : x.Text).Replace("'", "''") + "'";
            }
            return tr.Expression(value);
        }

        private ProcInfo FindProcedure(List<Token> nameTokens)
        {
            var parts = nameTokens.Where(x => x.Kind != TokenKind.Dot).Select(x => x.Value.ToLowerInvariant()).ToList();
            string name = parts[parts.Count - 1];
            string schema = parts.Count > 1 ? parts[parts.Count - 2] : "";
            string key = schema + "." + name;
            ProcInfo p;
            if (procs.TryGetValue(key, out p)) return p;
            const string sql =
                "select n.nspname, p.proname, p.proretset, format_type(p.prorettype, null), " +
                "coalesce(p.proargnames, '{}'::text[]), coalesce(p.proargmodes::text[], '{}'::text[]), " +
                "array(select format_type(u.t, null) from unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality u(t, o) order by u.o) " +
                "from pg_proc p join pg_namespace n on n.oid = p.pronamespace " +
                "where p.proname = @name and ((@schema = '' and n.nspname = any(current_schemas(false))) or n.nspname = @schema) " +
                "order by array_position(current_schemas(false), n.nspname::name) limit 1";
            using (var c = new NpgsqlCommand(sql, conn))
            {
                c.Parameters.AddWithValue("name", name);
                c.Parameters.AddWithValue("schema", schema);
                using (var r = c.ExecuteReader())
                {
                    if (!r.Read())
                        throw new TSqlException(2812, "Could not find stored procedure '" + string.Join(".", parts) + "'.");
                    p = new ProcInfo
                    {
                        Schema = r.GetString(0),
                        Name = r.GetString(1),
                        ReturnsSet = r.GetBoolean(2),
                        ReturnType = r.GetString(3),
                        ArgNames = (string[])r.GetValue(4),
                        ArgModes = (string[])r.GetValue(5),
                        ArgTypes = (string[])r.GetValue(6)
                    };
                }
            }
            procs[key] = p;
            return p;
        }

        /// <summary>
        /// An RPC call by name (CommandType.StoredProcedure): parameters come typed from SqlClient;
        /// returns the OUTPUT values by parameter name.
        /// </summary>
        public void CallRpc(string procName, List<RpcParam> parameters, IResultSink sink)
        {
            var vars = new Dictionary<string, Variable>();
            var e = new ExecStmt { Name = TSqlLexer.Tokenize(procName) };
            int k = 0;
            foreach (RpcParam rp in parameters)
            {
                string v = "rpc" + k++;
                vars[v] = new Variable { Type = rp.Type, Value = rp.Value };
                e.Args.Add(new ExecArg
                {
                    Name = string.IsNullOrEmpty(rp.Name) ? null : rp.Name.TrimStart('@').ToLowerInvariant(),
                    Value = new List<Token> { new Token(TokenKind.Variable, "@" + v, v, true) },
                    Output = rp.Output
                });
            }
            log("RPC: " + procName + " " + string.Join(", ", parameters.Select(x => x.Name + "=" + (x.Value ?? "NULL"))));
            var saved = this.sink;
            this.sink = sink;
            try
            {
                CallProcedure(e, vars);
            }
            finally
            {
                this.sink = saved;
            }
            k = 0;
            foreach (RpcParam rp in parameters) rp.Value = vars["rpc" + k++].Value;
        }

        #endregion

        #region PostgreSQL

        private void Execute(string sql)
        {
            log("PG: " + sql);
            using (var c = new NpgsqlCommand(sql, conn)) c.ExecuteNonQuery();
        }

        private NpgsqlCommand Command(string sql, TSqlTranslator tr, Dictionary<string, Variable> vars)
        {
            var c = new NpgsqlCommand(sql, conn);
            c.CommandTimeout = 0;
            current = c;
            if (tr != null)
            {
                foreach (string name in tr.UsedVariables)
                {
                    Variable v = vars[name];
                    // strings go untyped, so that PostgreSQL converts them where they meet a number or a date, as T-SQL does
                    var p = new NpgsqlParameter(name, v.Type.IsString ? NpgsqlDbType.Unknown : v.Type.DbType);
                    p.Value = v.Value ?? DBNull.Value;
                    c.Parameters.Add(p);
                }
            }
            log("PG: " + sql + (c.Parameters.Count > 0
                ? "  -- " + string.Join(", ", c.Parameters.Cast<NpgsqlParameter>().Select(x => "@" + x.ParameterName + "=" + (x.Value is DBNull ? "NULL" : x.Value)))
                : ""));
            return c;
        }

        private PgResult Query(string sql, TSqlTranslator tr, Dictionary<string, Variable> vars)
        {
            using (var c = Command(sql, tr, vars))
            using (var r = c.ExecuteReader())
                return r.FieldCount > 0 ? Read(r) : new PgResult { Names = new string[0], PgTypes = new string[0], Types = new Type[0] };
        }

        private static PgResult Read(NpgsqlDataReader r)
        {
            int n = r.FieldCount;
            var res = new PgResult { Names = new string[n], PgTypes = new string[n], Types = new Type[n] };
            for (int i = 0; i < n; i++)
            {
                // an expression without an alias has no name in SQL Server
                res.Names[i] = r.GetName(i) == "?column?" ? "" : r.GetName(i);
                res.PgTypes[i] = r.GetDataTypeName(i);
                res.Types[i] = r.GetFieldType(i);
            }
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    object v;
                    try
                    {
                        v = r.IsDBNull(i) ? null : r.GetValue(i);
                    }
                    catch (InvalidCastException)
                    {
                        v = r.GetFieldValue<string>(i);
                    }
                    row[i] = v;
                }
                res.Rows.Add(row);
            }
            return res;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
