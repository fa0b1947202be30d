// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// rewrites a T-SQL statement or expression into PostgreSQL text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Rewrites T-SQL tokens into PostgreSQL: names, temp tables, TOP, string "+", the T-SQL functions
    /// the program uses, SELECT ... INTO, INSERT/DELETE without INTO/FROM, UPDATE ... FROM.
    /// Variables stay as @name and are bound as Npgsql parameters by the caller.
    /// </summary>
    public class TSqlTranslator
    {
        private readonly Func<string, SqlType> variableType;

        /// <summary>Variables (lower case, without @) that the translated text refers to</summary>
        public readonly HashSet<string> UsedVariables = new HashSet<string>();

        /// <summary>Value of @@rowcount</summary>
        public long RowCount;

        public TSqlTranslator(Func<string, SqlType> variableType)
        {
            this.variableType = variableType;
        }

        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ltrim", "rtrim", "left", "right", "substring", "upper", "lower", "replace", "str", "char", "nchar",
            "space", "replicate", "reverse", "stuff", "quotename", "suser_sname", "db_name", "get_val", "obj_name"
        };

        private static readonly Dictionary<string, string> DateStyles = new Dictionary<string, string>
        {
            { "1", "MM/DD/YY" }, { "101", "MM/DD/YYYY" }, { "2", "YY.MM.DD" }, { "102", "YYYY.MM.DD" },
            { "3", "DD/MM/YY" }, { "103", "DD/MM/YYYY" }, { "4", "DD.MM.YY" }, { "104", "DD.MM.YYYY" },
            { "5", "DD-MM-YY" }, { "105", "DD-MM-YYYY" }, { "8", "HH24:MI:SS" }, { "108", "HH24:MI:SS" },
            { "10", "MM-DD-YY" }, { "110", "MM-DD-YYYY" }, { "11", "YY/MM/DD" }, { "111", "YYYY/MM/DD" },
            { "12", "YYMMDD" }, { "112", "YYYYMMDD" }, { "20", "YYYY-MM-DD HH24:MI:SS" }, { "120", "YYYY-MM-DD HH24:MI:SS" },
            { "21", "YYYY-MM-DD HH24:MI:SS.MS" }, { "121", "YYYY-MM-DD HH24:MI:SS.MS" }, { "23", "YYYY-MM-DD" },
            { "126", "YYYY-MM-DD\"T\"HH24:MI:SS.MS" }
        };

        #region Entry points

        /// <summary>Translates a whole statement (select / insert / update / delete / create / drop ...)</summary>
        public string Statement(List<Token> src)
        {
            var tokens = new List<Token>(src);
            RewriteTop(tokens);
            MarkConcat(tokens, 0, tokens.Count);
            Token first = tokens[0];
            if (first.Is("select")) return SelectStatement(tokens);
            if (first.Is("insert")) return InsertStatement(tokens);
            if (first.Is("delete")) return DeleteStatement(tokens);
            if (first.Is("update")) return UpdateStatement(tokens);
            if (first.Is("create")) return CreateStatement(tokens);
            return Join(Rewrite(tokens, 0, tokens.Count));
        }

        /// <summary>Translates an expression</summary>
        public string Expression(List<Token> src)
        {
            var tokens = new List<Token>(src);
            RewriteTop(tokens);
            MarkConcat(tokens, 0, tokens.Count);
            return Join(Rewrite(tokens, 0, tokens.Count));
        }

        /// <summary>A name as PostgreSQL reads it: [dbo].[Object_Var] → dbo.object_var, #t → "#t"</summary>
        public static string Name(List<Token> tokens)
        {
            var sb = new StringBuilder();
            foreach (Token x in tokens)
            {
                if (x.Kind == TokenKind.Dot)
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != '.') sb.Append('.');
                    continue;
                }
                sb.Append(Identifier(x));
            }
            return sb.ToString();
        }

        #endregion

        #region Statements

        private string SelectStatement(List<Token> tokens)
        {
            NameExpressions(tokens);
            // select ... into #t from ... → create temp table "#t" as select ... from ...
            int depth = 0;
            for (int i = 1; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && tokens[i].Is("into"))
                {
                    int j = i + 1;
                    while (j < tokens.Count && (tokens[j].Kind == TokenKind.Dot || (j == i + 1 || tokens[j - 1].Kind == TokenKind.Dot)))
                        j++;
                    var name = tokens.GetRange(i + 1, j - i - 1);
                    bool temp = name.Any(x => x.Kind == TokenKind.TempName);
                    var rest = new List<Token>(tokens);
                    rest.RemoveRange(i, j - i);
                    return "create " + (temp ? "temp " : "") + "table " + Name(name) + " as " + Join(Rewrite(rest, 0, rest.Count));
                }
                else if (depth == 0 && (tokens[i].Is("from") || tokens[i].Is("where"))) break;
            }
            return Join(Rewrite(tokens, 0, tokens.Count));
        }

        /// <summary>
        /// An expression without an alias in the outer select list has no name in SQL Server:
        /// it gets the alias "?column?", which the reader sends as an empty name
        /// </summary>
        private static void NameExpressions(List<Token> tokens)
        {
            int start = 1;
            if (start < tokens.Count && (tokens[start].Is("distinct") || tokens[start].Is("all"))) start++;
            int depth = 0, end = tokens.Count;
            for (int i = start; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && (tokens[i].Is("from") || tokens[i].Is("into") || tokens[i].Is("where") || tokens[i].Is("union")
                    || tokens[i].Is("order") || tokens[i].Is("group") || (tokens[i].Kind == TokenKind.Raw && tokens[i].Text == "limit")))
                {
                    end = i;
                    break;
                }
            }
            var items = SplitTopRanges(tokens, start, end);
            for (int k = items.Count - 1; k >= 0; k--)
            {
                int a = items[k][0], b = items[k][1];
                if (b < a) continue;
                Token last = tokens[b];
                bool column = true;
                for (int i = a; i <= b; i++)
                {
                    TokenKind kind = tokens[i].Kind;
                    bool name = kind == TokenKind.Word || kind == TokenKind.Quoted || (kind == TokenKind.Op && tokens[i].Text == "*");
                    if ((i - a) % 2 == 0 ? !name : kind != TokenKind.Dot) column = false;
                }
                bool aliased = b > a && (tokens[b - 1].Is("as")
                    || ((last.Kind == TokenKind.Word || last.Kind == TokenKind.Quoted) && !IsOperatorWord(last) && IsOperandEnd(tokens[b - 1]) && tokens[b - 1].Kind != TokenKind.Dot));
                if (b > a + 1 && tokens[a + 1].Kind == TokenKind.Op && tokens[a + 1].Text == "="
                    && (tokens[a].Kind == TokenKind.Word || tokens[a].Kind == TokenKind.Quoted))
                {
                    // name = expression → expression as name
                    Token alias = tokens[a];
                    tokens.Insert(b + 1, Token.Raw("as " + Identifier(alias)));
                    tokens.RemoveRange(a, 2);
                    continue;
                }
                if (column || aliased) continue;
                tokens.Insert(b + 1, Token.Raw("as \"?column?\""));
            }
        }

        private string InsertStatement(List<Token> tokens)
        {
            int i = 1;
            if (!tokens[i].Is("into")) tokens.Insert(i, Token.Raw("into"));
            return Join(Rewrite(tokens, 0, tokens.Count));
        }

        private string DeleteStatement(List<Token> tokens)
        {
            if (tokens.Count > 1 && !tokens[1].Is("from")) tokens.Insert(1, Token.Raw("from"));
            return Join(Rewrite(tokens, 0, tokens.Count));
        }

        /// <summary>
        /// update t set ... from t alias, u where ... → update t alias set ... from u where ...
        /// (PostgreSQL names the target only once, and its SET columns take no qualifier)
        /// </summary>
        private string UpdateStatement(List<Token> tokens)
        {
            int setAt = -1, fromAt = -1, whereAt = -1, depth = 0;
            for (int i = 1; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0)
                {
                    if (setAt < 0 && tokens[i].Is("set")) setAt = i;
                    else if (setAt > 0 && fromAt < 0 && tokens[i].Is("from")) fromAt = i;
                    else if (setAt > 0 && whereAt < 0 && tokens[i].Is("where")) whereAt = i;
                }
            }
            if (setAt < 0) return Join(Rewrite(tokens, 0, tokens.Count));
            var target = tokens.GetRange(1, setAt - 1);
            string targetName = Name(target);
            string alias = null;
            var setPart = tokens.GetRange(setAt + 1, (fromAt > 0 ? fromAt : whereAt > 0 ? whereAt : tokens.Count) - setAt - 1);
            var fromItems = new List<List<Token>>();
            if (fromAt > 0)
            {
                int end = whereAt > 0 ? whereAt : tokens.Count;
                foreach (var item in SplitTop(tokens, fromAt + 1, end))
                {
                    // item: name [as] [alias]
                    int k = 0;
                    while (k < item.Count && (k == 0 || item[k].Kind == TokenKind.Dot || item[k - 1].Kind == TokenKind.Dot)) k++;
                    string itemName = Name(item.GetRange(0, k));
                    int a = k;
                    if (a < item.Count && item[a].Is("as")) a++;
                    string itemAlias = a < item.Count && item.Count == a + 1 ? Identifier(item[a]) : null;
                    if (alias == null && item.Count <= a + 1
                        && (itemName == targetName || (itemAlias != null && itemAlias == targetName)))
                    {
                        if (itemAlias == targetName) targetName = itemName;
                        alias = itemAlias;
                        continue;
                    }
                    fromItems.Add(item);
                }
            }
            var sb = new StringBuilder("update ");
            sb.Append(targetName);
            if (alias != null) sb.Append(' ').Append(alias);
            sb.Append(" set ");
            bool firstSet = true;
            foreach (var item in SplitTop(setPart, 0, setPart.Count))
            {
                // [alias.]col = expr
                int eq = item.FindIndex(x => x.Kind == TokenKind.Op && x.Text == "=");
                var col = item.GetRange(0, eq);
                if (!firstSet) sb.Append(", ");
                firstSet = false;
                sb.Append(Identifier(col[col.Count - 1])).Append(" = ");
                sb.Append(Join(Rewrite(item, eq + 1, item.Count)));
            }
            if (fromItems.Count > 0)
            {
                sb.Append(" from ");
                sb.Append(string.Join(", ", fromItems.Select(x => Join(Rewrite(x, 0, x.Count)))));
            }
            if (whereAt > 0) sb.Append(' ').Append(Join(Rewrite(tokens, whereAt, tokens.Count)));
            return sb.ToString();
        }

        /// <summary>create table #t (col type, ...) → create temp table "#t" (...), column types mapped</summary>
        private string CreateStatement(List<Token> tokens)
        {
            if (tokens.Count < 3 || !tokens[1].Is("table")) return Join(Rewrite(tokens, 0, tokens.Count));
            int open = tokens.FindIndex(x => x.Kind == TokenKind.LParen);
            if (open < 0) return Join(Rewrite(tokens, 0, tokens.Count));
            var name = tokens.GetRange(2, open - 2);
            bool temp = name.Any(x => x.Kind == TokenKind.TempName);
            int close = MatchParen(tokens, open);
            var cols = new List<string>();
            foreach (var def in SplitTop(tokens, open + 1, close))
            {
                if (def[0].Is("constraint") || def[0].Is("primary") || def[0].Is("unique") || def[0].Is("foreign") || def[0].Is("check"))
                {
                    cols.Add(Join(Rewrite(def, 0, def.Count)));
                    continue;
                }
                int next;
                SqlType type = SqlType.Parse(def, 1, out next, false);
                // the client writes its columns' SqlDbType names, NVarChar without a length (the stand-in
                // sends PostgreSQL's strings as NVARCHAR): such a column takes any text
                string pgType = (type.Name == "nvarchar" || type.Name == "nchar") && next == 2 ? "text" : type.PgType;
                var sb = new StringBuilder(Identifier(def[0])).Append(' ').Append(pgType);
                for (int k = next; k < def.Count; k++)
                {
                    if (def[k].Is("identity"))
                    {
                        sb.Append(" generated by default as identity");
                        if (k + 1 < def.Count && def[k + 1].Kind == TokenKind.LParen) k = MatchParen(def, k + 1);
                        continue;
                    }
                    if (def[k].Is("collate")) { k++; continue; }
                    int end = k + 1;
                    if (def[k].Kind == TokenKind.Word && k + 1 < def.Count && def[k + 1].Kind == TokenKind.LParen) end = MatchParen(def, k + 1) + 1;
                    sb.Append(' ').Append(Join(Rewrite(def, k, end)));
                    k = end - 1;
                }
                cols.Add(sb.ToString());
            }
            return "create " + (temp ? "temp " : "") + "table " + Name(name) + " (" + string.Join(", ", cols) + ")"
                + Join(Rewrite(tokens, close + 1, tokens.Count));
        }

        #endregion

        #region TOP → LIMIT

        /// <summary>select [distinct] top n ... → select [distinct] ... limit n (at the end of that select)</summary>
        private static void RewriteTop(List<Token> tokens)
        {
            for (int s = tokens.Count - 1; s >= 0; s--)
            {
                if (!tokens[s].Is("select")) continue;
                int k = s + 1;
                if (k < tokens.Count && (tokens[k].Is("distinct") || tokens[k].Is("all"))) k++;
                if (k >= tokens.Count || !tokens[k].Is("top")) continue;
                int countFrom = k + 1, countTo;
                if (countFrom < tokens.Count && tokens[countFrom].Kind == TokenKind.LParen)
                    countTo = MatchParen(tokens, countFrom) + 1;
                else
                    countTo = countFrom + 1;
                var count = tokens.GetRange(countFrom, countTo - countFrom);
                int removeTo = countTo;
                // TOP n PERCENT becomes LIMIT n here, a plain row count, unlike SQL Server, which
                // returns that percentage of the rows. WITH TIES is dropped as well, so rows that
                // tie with the last one are not returned.
                if (removeTo < tokens.Count && tokens[removeTo].Is("percent")) removeTo++;
                if (removeTo + 1 < tokens.Count && tokens[removeTo].Is("with") && tokens[removeTo + 1].Is("ties")) removeTo += 2;
                tokens.RemoveRange(k, removeTo - k);
                // the end of this select: a closing parenthesis, UNION/EXCEPT/INTERSECT or the end
                int depth = 0, e = k;
                for (; e < tokens.Count; e++)
                {
                    if (tokens[e].Kind == TokenKind.LParen) depth++;
                    else if (tokens[e].Kind == TokenKind.RParen)
                    {
                        if (depth == 0) break;
                        depth--;
                    }
                    else if (depth == 0 && (tokens[e].Is("union") || tokens[e].Is("except") || tokens[e].Is("intersect"))) break;
                }
                tokens.Insert(e, Token.Raw("limit"));
                tokens.InsertRange(e + 1, count);
            }
        }

        #endregion

        #region String "+" → "||"

        private static bool IsOperandEnd(Token x)
        {
            switch (x.Kind)
            {
                case TokenKind.Word:
                    return !IsOperatorWord(x);
                case TokenKind.Quoted:
                case TokenKind.String:
                case TokenKind.NString:
                case TokenKind.Number:
                case TokenKind.Variable:
                case TokenKind.Global:
                case TokenKind.TempName:
                case TokenKind.RParen:
                    return true;
            }
            return false;
        }

        private static bool IsOperatorWord(Token x)
        {
            switch (x.Value.ToLowerInvariant())
            {
                case "select": case "from": case "where": case "and": case "or": case "not": case "then":
                case "else": case "when": case "case": case "as": case "like": case "in": case "is": case "on":
                case "set": case "by": case "values": case "return": case "print": case "exists": case "between":
                    return true;
            }
            return false;
        }

        /// <summary>Marks the "+" of each chain a + b + c in which one operand is a string as "||"</summary>
        private void MarkConcat(List<Token> tokens, int from, int to)
        {
            var done = new HashSet<int>();
            for (int p = from; p < to; p++)
            {
                Token x = tokens[p];
                if (x.Kind != TokenKind.Op || x.Text != "+" || done.Contains(p)) continue;
                if (p == from || !IsOperandEnd(tokens[p - 1])) continue; // unary plus
                var pluses = new List<int> { p };
                var operands = new List<int[]>();
                // leftwards
                int end = p - 1;
                while (true)
                {
                    int start = OperandStart(tokens, end, from);
                    operands.Add(new[] { start, end });
                    int before = start - 1;
                    if (before > from && tokens[before].Kind == TokenKind.Op && tokens[before].Text == "+" && IsOperandEnd(tokens[before - 1]))
                    {
                        pluses.Add(before);
                        end = before - 1;
                        continue;
                    }
                    break;
                }
                // rightwards
                int st = p + 1;
                while (st < to)
                {
                    int e = OperandEnd(tokens, st, to);
                    operands.Add(new[] { st, e });
                    int after = e + 1;
                    if (after < to - 1 && tokens[after].Kind == TokenKind.Op && tokens[after].Text == "+")
                    {
                        pluses.Add(after);
                        st = after + 1;
                        continue;
                    }
                    break;
                }
                foreach (int q in pluses) done.Add(q);
                // Any string operand turns the whole chain into "||", so '1' + 2 gives '12' here,
                // unlike SQL Server, where the int operand takes precedence and the result is 3.
                if (operands.Any(o => IsString(tokens, o[0], o[1])))
                    foreach (int q in pluses) tokens[q] = new Token(TokenKind.Op, "||", "||", true);
            }
        }

        private static int OperandStart(List<Token> tokens, int end, int from)
        {
            int i = end;
            if (i < from) return from;
            if (tokens[i].Kind == TokenKind.RParen)
            {
                i = MatchParenBack(tokens, i);
                if (i - 1 >= from && (tokens[i - 1].Kind == TokenKind.Word || tokens[i - 1].Kind == TokenKind.Quoted) && !IsOperatorWord(tokens[i - 1])) i--;
            }
            while (i - 2 >= from && tokens[i - 1].Kind == TokenKind.Dot) i -= 2;
            return i;
        }

        private static int OperandEnd(List<Token> tokens, int start, int to)
        {
            int i = start;
            while (i < to && tokens[i].Kind == TokenKind.Op && (tokens[i].Text == "-" || tokens[i].Text == "+")) i++;
            if (i >= to) return to - 1;
            if (tokens[i].Kind == TokenKind.LParen) return MatchParen(tokens, i);
            while (i + 2 < to && tokens[i + 1].Kind == TokenKind.Dot) i += 2;
            if (i + 1 < to && tokens[i + 1].Kind == TokenKind.LParen && tokens[i].Kind == TokenKind.Word) return MatchParen(tokens, i + 1);
            return i;
        }

        /// <summary>The operand tokens[a..b] is known to be a character string</summary>
        private bool IsString(List<Token> tokens, int a, int b)
        {
            Token x = tokens[a];
            switch (x.Kind)
            {
                case TokenKind.String:
                case TokenKind.NString:
                    return true;
                case TokenKind.Variable:
                    {
                        SqlType t = variableType(x.Value.ToLowerInvariant());
                        return t != null && t.IsString;
                    }
                case TokenKind.LParen:
                    {
                        int close = MatchParen(tokens, a);
                        if (a + 1 < close && tokens[a + 1].Is("select")) return false;
                        return SplitTopPlus(tokens, a + 1, close).Any(o => IsString(tokens, o[0], o[1]));
                    }
            }
            // function call: [schema.]name(args)
            int f = a;
            while (f + 2 <= b && tokens[f + 1].Kind == TokenKind.Dot) f += 2;
            if (f + 1 > b || tokens[f + 1].Kind != TokenKind.LParen) return false;
            string name = tokens[f].Value.ToLowerInvariant();
            int open = f + 1, closeP = MatchParen(tokens, open);
            var args = SplitTopRanges(tokens, open + 1, closeP);
            if (name == "convert")
                return args.Count > 0 && IsCharTypeName(tokens[args[0][0]]);
            if (name == "cast")
            {
                int asAt = FindTop(tokens, open + 1, closeP, "as");
                return asAt > 0 && IsCharTypeName(tokens[asAt + 1]);
            }
            if (name == "isnull" || name == "coalesce" || name == "nullif")
                return args.Any(r => SplitTopPlus(tokens, r[0], r[1]).Any(o => IsString(tokens, o[0], o[1])));
            return StringFunctions.Contains(name);
        }

        private static bool IsCharTypeName(Token x)
        {
            string n = x.Value.ToLowerInvariant();
            return n == "varchar" || n == "nvarchar" || n == "char" || n == "nchar" || n == "text" || n == "ntext" || n == "sysname";
        }

        /// <summary>Operand ranges of "a + b + c" between from and to (exclusive)</summary>
        private static List<int[]> SplitTopPlus(List<Token> tokens, int from, int to)
        {
            var list = new List<int[]>();
            int depth = 0, start = from;
            for (int i = from; i < to; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && tokens[i].Kind == TokenKind.Op && (tokens[i].Text == "+" || tokens[i].Text == "||") && i > start)
                {
                    list.Add(new[] { start, i - 1 });
                    start = i + 1;
                }
            }
            if (start < to) list.Add(new[] { start, to - 1 });
            return list;
        }

        #endregion

        #region Token rewriting

        /// <summary>Rewrites tokens[from..to) one by one: names, variables, functions, hints</summary>
        private List<Token> Rewrite(List<Token> tokens, int from, int to)
        {
            var o = new List<Token>();
            for (int i = from; i < to; i++)
            {
                Token x = tokens[i];
                switch (x.Kind)
                {
                    case TokenKind.Quoted:
                    case TokenKind.TempName:
                        o.Add(new Token(TokenKind.Raw, Identifier(x), x.Value, x.Space));
                        continue;
                    case TokenKind.NString:
                        o.Add(new Token(TokenKind.Raw, x.Text.Substring(1), x.Value, x.Space));
                        continue;
                    case TokenKind.Variable:
                        {
                            string name = x.Value.ToLowerInvariant();
                            if (variableType(name) == null)
                                throw new TSqlException(137, "Must declare the scalar variable \"" + x.Text + "\".", 15);
                            UsedVariables.Add(name);
                            o.Add(new Token(TokenKind.Raw, "@" + name, x.Value, x.Space));
                            continue;
                        }
                    case TokenKind.Global:
                        o.Add(new Token(TokenKind.Raw, GlobalVariable(x.Value), x.Value, x.Space));
                        continue;
                    case TokenKind.Op:
                        if (x.Text == "!<") { o.Add(new Token(TokenKind.Raw, ">=", x.Value, true)); continue; }
                        if (x.Text == "!>") { o.Add(new Token(TokenKind.Raw, "<=", x.Value, true)); continue; }
                        break;
                    case TokenKind.LParen:
                        // table hints (noexpand), (nolock), with (nolock)
                        if (i + 2 < to && IsHint(tokens[i + 1]) && tokens[i + 2].Kind == TokenKind.RParen)
                        {
                            i += 2;
                            continue;
                        }
                        break;
                    case TokenKind.Word:
                        {
                            if (x.Is("with") && i + 3 < to && tokens[i + 1].Kind == TokenKind.LParen && IsHint(tokens[i + 2]))
                            {
                                i = MatchParen(tokens, i + 1);
                                continue;
                            }
                            if (x.Is("select") && i + 1 < to && tokens[i + 1].Kind == TokenKind.Dot)
                            {
                                // "select.dbo.obj_id(...)" as the program writes it
                                o.Add(x);
                                i++;
                                continue;
                            }
                            // LIKE always becomes case-insensitive ILIKE here, unlike SQL Server,
                            // where the collation of the compared values decides case sensitivity.
                            if (x.Is("like")) { o.Add(new Token(TokenKind.Raw, "ilike", x.Value, x.Space)); continue; }
                            bool qualified = i > from && tokens[i - 1].Kind == TokenKind.Dot;
                            if (!qualified && i + 1 < to && tokens[i + 1].Kind == TokenKind.LParen)
                            {
                                int close = MatchParen(tokens, i + 1);
                                bool window = close + 1 < to && tokens[close + 1].Is("over");
                                string f = window ? null : Function(x.Value.ToLowerInvariant(), tokens, i + 1, close);
                                if (f != null)
                                {
                                    o.Add(new Token(TokenKind.Raw, f, x.Value, x.Space));
                                    i = close;
                                    continue;
                                }
                            }
                            if (!qualified && (x.Is("getdate") || x.Is("current_timestamp")) && !(i + 1 < to && tokens[i + 1].Kind == TokenKind.LParen))
                            {
                                o.Add(new Token(TokenKind.Raw, "localtimestamp", x.Value, x.Space));
                                continue;
                            }
                            break;
                        }
                }
                o.Add(x);
            }
            return o;
        }

        private static bool IsHint(Token x)
        {
            return x.Is("noexpand") || x.Is("nolock") || x.Is("readuncommitted") || x.Is("rowlock") || x.Is("updlock") || x.Is("holdlock");
        }

        private string GlobalVariable(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "rowcount": return RowCount.ToString();
                // @@error is always 0 here, unlike SQL Server, which gives the error number of the
                // last statement.
                case "error": return "0";
                case "spid": return "pg_backend_pid()";
                case "version": return "version()";
                case "servername": return "'" + Environment.MachineName + "'";
                default: throw new TSqlException(137, "Must declare the scalar variable \"@@" + name + "\".", 15);
            }
        }

        private string Arg(List<Token> tokens, int[] range)
        {
            return Join(Rewrite(tokens, range[0], range[1] + 1));
        }

        /// <summary>T-SQL functions with another name or form in PostgreSQL; null = keep the call</summary>
        private string Function(string name, List<Token> tokens, int open, int close)
        {
            List<int[]> args;
            switch (name)
            {
                case "isnull":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "coalesce(" + string.Join(", ", args.Select(r => Arg(tokens, r))) + ")";
                case "len":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "length(rtrim((" + Arg(tokens, args[0]) + ")::text))";
                case "datalength":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "octet_length(" + Arg(tokens, args[0]) + ")";
                case "getdate":
                    return "localtimestamp";
                case "getutcdate":
                    return "(now() at time zone 'utc')";
                case "newid":
                    return "gen_random_uuid()";
                case "db_name":
                    // Any argument is ignored, so db_name(id) gives the current database here,
                    // unlike SQL Server, which gives the name of the database with that id.
                    return "current_database()";
                case "count":
                case "count_big":
                    return (name == "count" ? "cast(count" : "(count") + Join(Rewrite(tokens, open, close + 1)) + (name == "count" ? " as integer)" : ")");
                case "charindex":
                    args = SplitTopRanges(tokens, open + 1, close);
                    // A third argument, the start position, is ignored here, unlike SQL Server,
                    // which begins the search there.
                    return "strpos(" + Arg(tokens, args[1]) + ", " + Arg(tokens, args[0]) + ")";
                case "replicate":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "repeat(" + Arg(tokens, args[0]) + ", " + Arg(tokens, args[1]) + ")";
                case "space":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "repeat(' ', " + Arg(tokens, args[0]) + ")";
                case "object_id":
                    {
                        args = SplitTopRanges(tokens, open + 1, close);
                        Token a = tokens[args[0][0]];
                        if (args[0][0] == args[0][1] && (a.Kind == TokenKind.String || a.Kind == TokenKind.NString))
                        {
                            string obj = a.Value;
                            int hash = obj.IndexOf('#');
                            string reg = hash >= 0 ? "\"" + obj.Substring(hash).ToLowerInvariant() + "\"" : obj.Replace("[", "").Replace("]", "").ToLowerInvariant();
                            // The result is a regclass, or null when no such relation exists,
                            // rather than SQL Server's int object id. Tests against null behave
                            // alike, but arithmetic or comparison with ids does not.
                            return "to_regclass('" + reg.Replace("'", "''") + "')";
                        }
                        return "to_regclass(" + Arg(tokens, args[0]) + ")";
                    }
                case "convert":
                    {
                        args = SplitTopRanges(tokens, open + 1, close);
                        SqlType type = SqlType.Parse(tokens.GetRange(args[0][0], args[0][1] - args[0][0] + 1), true);
                        string value = Arg(tokens, args[1]);
                        string style = args.Count > 2 ? Join(tokens.GetRange(args[2][0], args[2][1] - args[2][0] + 1)) : null;
                        return Convert(type, value, style);
                    }
                case "cast":
                    {
                        int asAt = FindTop(tokens, open + 1, close, "as");
                        int next;
                        SqlType type = SqlType.Parse(tokens, asAt + 1, out next, true);
                        return "cast(" + Join(Rewrite(tokens, open + 1, asAt)) + " as " + type.PgType + ")";
                    }
                case "dateadd":
                    {
                        args = SplitTopRanges(tokens, open + 1, close);
                        string part = DatePart(tokens[args[0][0]].Value);
                        return "(cast(" + Arg(tokens, args[2]) + " as timestamp) + (" + Arg(tokens, args[1]) + ") * interval '1 " + part + "')";
                    }
                case "datediff":
                    {
                        args = SplitTopRanges(tokens, open + 1, close);
                        string part = DatePart(tokens[args[0][0]].Value);
                        string a = "cast(" + Arg(tokens, args[1]) + " as timestamp)", b = "cast(" + Arg(tokens, args[2]) + " as timestamp)";
                        switch (part)
                        {
                            case "year": return "(date_part('year', " + b + ") - date_part('year', " + a + "))::integer";
                            case "month": return "((date_part('year', " + b + ") - date_part('year', " + a + ")) * 12 + date_part('month', " + b + ") - date_part('month', " + a + "))::integer";
                            case "day": return "(" + b + "::date - " + a + "::date)";
                            case "hour": return "floor(extract(epoch from date_trunc('hour', " + b + ") - date_trunc('hour', " + a + ")) / 3600)::integer";
                            case "minute": return "floor(extract(epoch from date_trunc('minute', " + b + ") - date_trunc('minute', " + a + ")) / 60)::integer";
                            // The week part also lands here, so datediff(week, ...) counts seconds
                            // in this translation, unlike SQL Server, which counts week
                            // boundaries.
                            default: return "floor(extract(epoch from date_trunc('second', " + b + ") - date_trunc('second', " + a + ")))::integer";
                        }
                    }
                case "datepart":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "date_part('" + DatePart(tokens[args[0][0]].Value) + "', " + Arg(tokens, args[1]) + ")::integer";
                case "year":
                case "month":
                case "day":
                    args = SplitTopRanges(tokens, open + 1, close);
                    return "date_part('" + name + "', " + Arg(tokens, args[0]) + ")::integer";
            }
            return null;
        }

        private static string DatePart(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "mm": case "m": case "month": return "month";
                // The datepart names dy, y and dayofyear map to 'day', so datepart(dayofyear, d)
                // gives the day of the month here, unlike SQL Server, which gives the day of the
                // year. Dateadd adds days for them either way, so it is unaffected.
                case "dd": case "d": case "day": case "dy": case "y": case "dayofyear": return "day";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "wk": case "ww": case "week": return "week";
                default: throw new TSqlException(155, "'" + p + "' is not a recognized datepart option.", 15);
            }
        }

        /// <summary>convert(type, value[, style])</summary>
        private static string Convert(SqlType type, string value, string style)
        {
            string fmt;
            if (style != null && DateStyles.TryGetValue(style.Trim(), out fmt))
            {
                if (type.IsString)
                    return "cast(to_char(cast(" + value + " as timestamp), '" + fmt + "') as " + type.PgType + ")";
                if (type.PgType == "timestamp" || type.PgType == "date")
                {
                    if (style.Trim() == "120" || style.Trim() == "121" || style.Trim() == "20" || style.Trim() == "21"
                        || style.Trim() == "23" || style.Trim() == "126")
                        return "cast(" + value + " as " + type.PgType + ")";
                    return "cast(to_timestamp(" + value + ", '" + fmt + "') as " + type.PgType + ")";
                }
            }
            // A style missing from DateStyles, such as 0 or 9, is ignored and gives a plain cast.
            // SQL Server instead formats with that style, or raises an error for an invalid one.
            return "cast(" + value + " as " + type.PgType + ")";
        }

        #endregion

        #region Helpers

        /// <summary>An identifier as PostgreSQL reads it: lower case, quoted when it is not a plain name</summary>
        public static string Identifier(Token x)
        {
            if (x.Kind == TokenKind.Raw) return x.Text;
            if (x.Kind == TokenKind.Word) return x.Text;
            string v = x.Value.ToLowerInvariant();
            if (x.Kind == TokenKind.TempName) return "\"" + v + "\"";
            bool plain = v.Length > 0 && (char.IsLetter(v[0]) || v[0] == '_') && v.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '$');
            return plain && !ReservedWords.Contains(v) ? v : "\"" + v.Replace("\"", "\"\"") + "\"";
        }

        private static readonly HashSet<string> ReservedWords = new HashSet<string>
        {
            "all", "analyse", "analyze", "and", "any", "array", "as", "asc", "asymmetric", "both", "case", "cast", "check",
            "collate", "column", "constraint", "create", "current_date", "current_role", "current_time", "current_timestamp",
            "current_user", "default", "deferrable", "desc", "distinct", "do", "else", "end", "except", "false", "fetch", "for",
            "foreign", "from", "grant", "group", "having", "in", "initially", "intersect", "into", "lateral", "leading", "limit",
            "localtime", "localtimestamp", "not", "null", "offset", "on", "only", "or", "order", "placing", "primary",
            "references", "returning", "select", "session_user", "some", "symmetric", "table", "then", "to", "trailing", "true",
            "union", "unique", "user", "using", "variadic", "when", "where", "window", "with"
        };

        public static int MatchParen(List<Token> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen && --depth == 0) return i;
            }
            throw new TSqlException(102, "Incorrect syntax: ')' expected.");
        }

        private static int MatchParenBack(List<Token> tokens, int close)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (tokens[i].Kind == TokenKind.RParen) depth++;
                else if (tokens[i].Kind == TokenKind.LParen && --depth == 0) return i;
            }
            throw new TSqlException(102, "Incorrect syntax: '(' expected.");
        }

        private static int FindTop(List<Token> tokens, int from, int to, string word)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && tokens[i].Is(word)) return i;
            }
            throw new TSqlException(102, "Incorrect syntax: '" + word + "' expected.");
        }

        /// <summary>Comma-separated parts of tokens[from..to) outside parentheses, as [first, last] ranges</summary>
        private static List<int[]> SplitTopRanges(List<Token> tokens, int from, int to)
        {
            var list = new List<int[]>();
            int depth = 0, start = from;
            for (int i = from; i < to; i++)
            {
                if (tokens[i].Kind == TokenKind.LParen) depth++;
                else if (tokens[i].Kind == TokenKind.RParen) depth--;
                else if (depth == 0 && tokens[i].Kind == TokenKind.Comma)
                {
                    list.Add(new[] { start, i - 1 });
                    start = i + 1;
                }
            }
            if (to > from) list.Add(new[] { start, to - 1 });
            return list;
        }

        public static List<List<Token>> SplitTop(List<Token> tokens, int from, int to)
        {
            return SplitTopRanges(tokens, from, to).Select(r => tokens.GetRange(r[0], r[1] - r[0] + 1)).ToList();
        }

        private static string Join(List<Token> tokens)
        {
            return TSqlLexer.Join(tokens);
        }

        #endregion
    }
}
