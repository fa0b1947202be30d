// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// splits a T-SQL batch into statements (T-SQL needs no semicolons between them).
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    #region Statements

    public abstract class Stmt
    {
    }

    /// <summary>select / insert / update / delete / create / drop / truncate: translated and run as it is</summary>
    public class SqlStmt : Stmt
    {
        public List<Token> Tokens;
    }

    /// <summary>declare @a type [= value], ...</summary>
    public class DeclareStmt : Stmt
    {
        public List<DeclareItem> Items = new List<DeclareItem>();
    }

    public class DeclareItem
    {
        public string Name;
        public List<Token> Type;
        public List<Token> Init;
    }

    /// <summary>set @v = expr</summary>
    public class SetVarStmt : Stmt
    {
        public string Name;
        public List<Token> Expr;
    }

    /// <summary>set nocount on and the other session options: ignored</summary>
    public class SetOptionStmt : Stmt
    {
        public List<Token> Tokens;
    }

    /// <summary>exec [@ret =] proc args</summary>
    public class ExecStmt : Stmt
    {
        public string ReturnVar;
        public List<Token> Name;
        public List<ExecArg> Args = new List<ExecArg>();
    }

    public class ExecArg
    {
        /// <summary>parameter name without @, or null for a positional argument</summary>
        public string Name;
        public List<Token> Value;
        public bool Output;
    }

    /// <summary>exec('...') / exec(@sql)</summary>
    public class ExecDynamicStmt : Stmt
    {
        public List<Token> Expr;
    }

    /// <summary>insert [into] t [(cols)] exec proc ... | exec('...')</summary>
    public class InsertExecStmt : Stmt
    {
        public List<Token> Target;
        public Stmt Exec;
    }

    public class IfStmt : Stmt
    {
        public List<Token> Condition;
        public Stmt Then;
        public Stmt Else;
    }

    public class WhileStmt : Stmt
    {
        public List<Token> Condition;
        public Stmt Body;
    }

    public class BlockStmt : Stmt
    {
        public List<Stmt> Body = new List<Stmt>();
    }

    public class PrintStmt : Stmt
    {
        public List<Token> Expr;
    }

    public class ReturnStmt : Stmt
    {
    }

    /// <summary>begin tran / commit / rollback</summary>
    public class TranStmt : Stmt
    {
        public string Command;
    }

    /// <summary>raiserror('msg', severity, state)</summary>
    public class RaiserrorStmt : Stmt
    {
        public List<Token> Args;
    }

    #endregion

    /// <summary>
    /// Parses a T-SQL batch into statements
    /// </summary>
    public class TSqlParser
    {
        /// <summary>Words that begin a new statement when they stand outside parentheses</summary>
        private static readonly HashSet<string> StatementWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "insert", "update", "delete", "declare", "set", "exec", "execute", "if", "else",
            "begin", "end", "create", "drop", "alter", "truncate", "print", "return", "while", "commit",
            "rollback", "raiserror", "use", "go", "break", "continue"
        };

        private readonly List<Token> t;
        private int pos;

        private TSqlParser(List<Token> tokens)
        {
            t = tokens;
        }

        /// <summary>Parses a batch; a procedure named first in it without exec is a call</summary>
        public static List<Stmt> Parse(string sql)
        {
            var p = new TSqlParser(TSqlLexer.Tokenize(sql));
            var list = new List<Stmt>();
            p.SkipSemicolons();
            // Any Word or Quoted token outside StatementWords that opens the batch is read as a
            // procedure call. So a batch that begins with a statement this stub does not know,
            // such as WITH or MERGE, is taken as exec of a procedure with that name, where SQL
            // Server would run the statement.
            if (p.pos < p.t.Count && (p.t[p.pos].Kind == TokenKind.Word || p.t[p.pos].Kind == TokenKind.Quoted)
                && !StatementWords.Contains(p.t[p.pos].Value))
                list.Add(p.ParseExecBody());
            while (true)
            {
                p.SkipSemicolons();
                if (p.pos >= p.t.Count) break;
                list.Add(p.ParseStatement());
            }
            return list;
        }

        /// <summary>Parses "@a int, @b varchar(10) output" (the declarations of sp_executesql)</summary>
        public static List<DeclareItem> ParseParamDeclarations(string text, List<string> outputs)
        {
            var p = new TSqlParser(TSqlLexer.Tokenize(text));
            var items = new List<DeclareItem>();
            while (p.pos < p.t.Count)
            {
                var item = new DeclareItem { Name = p.Next().Value.ToLowerInvariant() };
                if (p.Peek().Is("as")) p.pos++;
                int start = p.pos;
                int depth = 0;
                while (p.pos < p.t.Count && !(depth == 0 && p.t[p.pos].Kind == TokenKind.Comma))
                {
                    if (depth == 0 && (p.t[p.pos].Is("output") || p.t[p.pos].Is("out")))
                    {
                        outputs.Add(item.Name);
                        p.pos++;
                        continue;
                    }
                    if (p.t[p.pos].Kind == TokenKind.LParen) depth++;
                    if (p.t[p.pos].Kind == TokenKind.RParen) depth--;
                    p.pos++;
                }
                item.Type = p.t.GetRange(start, p.pos - start).FindAll(x => !x.Is("output") && !x.Is("out"));
                items.Add(item);
                if (p.pos < p.t.Count) p.pos++;
            }
            return items;
        }

        #region Helpers

        private Token Peek(int ahead = 0)
        {
            int i = pos + ahead;
            return i < t.Count ? t[i] : new Token(TokenKind.Semicolon, "", "", false);
        }

        private Token Next()
        {
            if (pos >= t.Count) throw new TSqlException(102, "Incorrect syntax near the end of the batch.");
            return t[pos++];
        }

        private void SkipSemicolons()
        {
            while (pos < t.Count && t[pos].Kind == TokenKind.Semicolon) pos++;
        }

        private bool AtStatementEnd()
        {
            if (pos >= t.Count) return true;
            Token x = t[pos];
            return x.Kind == TokenKind.Semicolon || (x.Kind == TokenKind.Word && StatementWords.Contains(x.Value));
        }

        /// <summary>
        /// Takes tokens up to the next statement word outside parentheses and CASE ... END.
        /// allowOnce: statement words allowed once (e.g. "set" after "update").
        /// </summary>
        private List<Token> TakeUntilStatementEnd(params string[] allowOnce)
        {
            var allowed = new List<string>(allowOnce);
            int start = pos;
            int depth = 0, caseDepth = 0;
            while (pos < t.Count)
            {
                Token x = t[pos];
                if (x.Kind == TokenKind.LParen) depth++;
                else if (x.Kind == TokenKind.RParen)
                {
                    if (depth == 0) break;
                    depth--;
                }
                else if (depth == 0)
                {
                    if (x.Kind == TokenKind.Semicolon) break;
                    if (x.Is("case")) caseDepth++;
                    else if (x.Is("end") && caseDepth > 0) caseDepth--;
                    else if (x.Kind == TokenKind.Word && StatementWords.Contains(x.Value))
                    {
                        bool keep = false;
                        if (caseDepth > 0 && x.Is("else")) keep = true;
                        else if (x.Is("select") && pos > start
                            && (t[pos - 1].Is("union") || t[pos - 1].Is("all") || t[pos - 1].Is("except") || t[pos - 1].Is("intersect")))
                            keep = true;
                        else
                        {
                            int k = allowed.FindIndex(a => x.Is(a));
                            if (k >= 0)
                            {
                                allowed.RemoveAt(k);
                                keep = true;
                            }
                        }
                        if (!keep) break;
                    }
                }
                pos++;
            }
            return t.GetRange(start, pos - start);
        }

        /// <summary>Takes a (possibly dotted) object name: a.b.c, [a].[b], #t</summary>
        private List<Token> TakeName()
        {
            int start = pos;
            Next();
            while (pos < t.Count && t[pos].Kind == TokenKind.Dot)
            {
                pos++;
                if (pos < t.Count && t[pos].Kind == TokenKind.Dot) continue;
                Next();
            }
            return t.GetRange(start, pos - start);
        }

        /// <summary>Takes a balanced parenthesised group starting at the current "("</summary>
        private List<Token> TakeGroup()
        {
            int start = pos;
            int depth = 0;
            do
            {
                Token x = Next();
                if (x.Kind == TokenKind.LParen) depth++;
                else if (x.Kind == TokenKind.RParen) depth--;
            } while (depth > 0);
            return t.GetRange(start, pos - start);
        }

        #endregion

        private Stmt ParseStatement()
        {
            Token first = Peek();
            if (first.Kind != TokenKind.Word)
                throw new TSqlException(102, "Incorrect syntax near '" + first.Text + "'.");
            string w = first.Value.ToLowerInvariant();
            switch (w)
            {
                case "declare": return ParseDeclare();
                case "set": return ParseSet();
                case "exec":
                case "execute":
                    pos++;
                    if (Peek().Kind == TokenKind.LParen)
                    {
                        var g = TakeGroup();
                        return new ExecDynamicStmt { Expr = g.GetRange(1, g.Count - 2) };
                    }
                    return ParseExecBody();
                case "if":
                    {
                        pos++;
                        var s = new IfStmt { Condition = TakeUntilStatementEnd() };
                        SkipSemicolons();
                        s.Then = ParseStatement();
                        SkipSemicolons();
                        if (Peek().Is("else"))
                        {
                            pos++;
                            SkipSemicolons();
                            s.Else = ParseStatement();
                        }
                        return s;
                    }
                case "while":
                    {
                        pos++;
                        var s = new WhileStmt { Condition = TakeUntilStatementEnd() };
                        SkipSemicolons();
                        s.Body = ParseStatement();
                        return s;
                    }
                case "begin":
                    {
                        pos++;
                        if (Peek().Is("tran") || Peek().Is("transaction"))
                        {
                            pos++;
                            if (!AtStatementEnd() && Peek().Kind == TokenKind.Word) pos++;
                            return new TranStmt { Command = "begin" };
                        }
                        var b = new BlockStmt();
                        while (true)
                        {
                            SkipSemicolons();
                            if (pos >= t.Count) throw new TSqlException(102, "Incorrect syntax near the end of the batch: END expected.");
                            if (Peek().Is("end")) { pos++; break; }
                            b.Body.Add(ParseStatement());
                        }
                        return b;
                    }
                case "commit":
                case "rollback":
                    pos++;
                    if (Peek().Is("tran") || Peek().Is("transaction") || Peek().Is("work")) pos++;
                    return new TranStmt { Command = w };
                case "print":
                    pos++;
                    return new PrintStmt { Expr = TakeUntilStatementEnd() };
                case "return":
                    pos++;
                    TakeUntilStatementEnd();
                    return new ReturnStmt();
                case "raiserror":
                    pos++;
                    {
                        var g = Peek().Kind == TokenKind.LParen ? TakeGroup() : TakeUntilStatementEnd();
                        TakeUntilStatementEnd();
                        return new RaiserrorStmt { Args = g };
                    }
                case "insert":
                    return ParseInsert();
                case "update":
                    return new SqlStmt { Tokens = TakeFirstAndRest("set") };
                case "select":
                case "delete":
                // create and alter also stop at the first statement word outside parentheses. The
                // as select of a view, or the begin ... end of a procedure, therefore becomes
                // further statements here, whereas SQL Server keeps the rest of the batch as the
                // body of the object.
                case "create":
                case "drop":
                case "alter":
                case "truncate":
                    return new SqlStmt { Tokens = TakeFirstAndRest() };
                // SQL Server rejects go as a syntax error, since it is a client batch separator.
                // Here go, use and the loop words break and continue are all skipped to the
                // statement end and give a SetOptionStmt with no tokens, the same node as session
                // options.
                case "use":
                case "go":
                case "break":
                case "continue":
                    pos++;
                    TakeUntilStatementEnd();
                    return new SetOptionStmt();
                // Statements SQL Server accepts but this switch lacks end here with error 102.
                // Examples are throw, goto, merge, with, and the try of begin try, which reaches
                // this point as the first statement inside a BlockStmt.
                default:
                    throw new TSqlException(102, "Incorrect syntax near '" + first.Text + "'.");
            }
        }

        private List<Token> TakeFirstAndRest(params string[] allowOnce)
        {
            Token first = Next();
            var rest = TakeUntilStatementEnd(allowOnce);
            rest.Insert(0, first);
            return rest;
        }

        private Stmt ParseDeclare()
        {
            pos++;
            var s = new DeclareStmt();
            while (true)
            {
                Token v = Next();
                if (v.Kind != TokenKind.Variable) throw new TSqlException(102, "Incorrect syntax near '" + v.Text + "'.");
                var item = new DeclareItem { Name = v.Value.ToLowerInvariant(), Type = new List<Token>() };
                if (Peek().Is("as")) pos++;
                item.Type.Add(Next());
                if (Peek().Kind == TokenKind.LParen) item.Type.AddRange(TakeGroup());
                if (Peek().Kind == TokenKind.Op && Peek().Text == "=")
                {
                    pos++;
                    int start = pos;
                    int depth = 0;
                    while (pos < t.Count)
                    {
                        Token x = t[pos];
                        if (x.Kind == TokenKind.LParen) depth++;
                        else if (x.Kind == TokenKind.RParen) depth--;
                        else if (depth == 0 && (x.Kind == TokenKind.Comma || x.Kind == TokenKind.Semicolon
                            || (x.Kind == TokenKind.Word && StatementWords.Contains(x.Value)))) break;
                        pos++;
                    }
                    item.Init = t.GetRange(start, pos - start);
                }
                s.Items.Add(item);
                if (Peek().Kind == TokenKind.Comma) { pos++; continue; }
                break;
            }
            return s;
        }

        private Stmt ParseSet()
        {
            pos++;
            if (Peek().Kind == TokenKind.Variable)
            {
                string name = Next().Value.ToLowerInvariant();
                Token op = Next();
                if (op.Kind != TokenKind.Op || op.Text != "=")
                {
                    // set @v += x and the like
                    if (op.Kind == TokenKind.Op && op.Text.Length == 2 && op.Text[1] == '=')
                    {
                        var e = TakeUntilStatementEnd();
                        e.Insert(0, new Token(TokenKind.Op, op.Text.Substring(0, 1), op.Text.Substring(0, 1), true));
                        e.Insert(0, new Token(TokenKind.Variable, "@" + name, name, true));
                        return new SetVarStmt { Name = name, Expr = e };
                    }
                    throw new TSqlException(102, "Incorrect syntax near '" + op.Text + "'.");
                }
                return new SetVarStmt { Name = name, Expr = TakeUntilStatementEnd() };
            }
            // set option on|off, set transaction isolation level ..., set dateformat dmy
            int start = pos;
            while (pos < t.Count)
            {
                Token x = t[pos];
                pos++;
                if (x.Is("on") || x.Is("off")) break;
                if (x.Kind == TokenKind.Semicolon) { pos--; break; }
                if (pos < t.Count && t[pos].Kind == TokenKind.Word && StatementWords.Contains(t[pos].Value)
                    && !(x.Is("transaction") || x.Is("isolation"))) break;
            }
            return new SetOptionStmt { Tokens = t.GetRange(start, pos - start) };
        }

        private Stmt ParseInsert()
        {
            int start = pos;
            pos++;
            if (Peek().Is("into")) pos++;
            TakeName();
            if (Peek().Kind == TokenKind.LParen) TakeGroup();
            if (Peek().Is("exec") || Peek().Is("execute"))
            {
                var target = t.GetRange(start, pos - start);
                pos++;
                if (Peek().Kind == TokenKind.LParen)
                {
                    var g = TakeGroup();
                    return new InsertExecStmt { Target = target, Exec = new ExecDynamicStmt { Expr = g.GetRange(1, g.Count - 2) } };
                }
                return new InsertExecStmt { Target = target, Exec = ParseExecBody() };
            }
            if (Peek().Is("select"))
            {
                pos++;
                TakeUntilStatementEnd();
            }
            else
            {
                // values (...), (...) | default values
                TakeUntilStatementEnd();
            }
            return new SqlStmt { Tokens = t.GetRange(start, pos - start) };
        }

        /// <summary>The part after exec: [@ret =] name arg, arg, ...</summary>
        private Stmt ParseExecBody()
        {
            var s = new ExecStmt();
            if (Peek().Kind == TokenKind.Variable && Peek(1).Text == "=")
            {
                s.ReturnVar = Next().Value.ToLowerInvariant();
                pos++;
            }
            s.Name = TakeName();
            while (!AtStatementEnd() && !(Peek().Kind == TokenKind.RParen))
            {
                var a = new ExecArg();
                if (Peek().Kind == TokenKind.Variable && Peek(1).Kind == TokenKind.Op && Peek(1).Text == "=")
                {
                    a.Name = Next().Value.ToLowerInvariant();
                    pos++;
                }
                int start = pos;
                int depth = 0;
                while (pos < t.Count)
                {
                    Token x = t[pos];
                    if (x.Kind == TokenKind.LParen) depth++;
                    else if (x.Kind == TokenKind.RParen)
                    {
                        if (depth == 0) break;
                        depth--;
                    }
                    else if (depth == 0)
                    {
                        if (x.Kind == TokenKind.Comma || x.Kind == TokenKind.Semicolon) break;
                        if (x.Is("output") || x.Is("out")) break;
                        if (x.Kind == TokenKind.Word && StatementWords.Contains(x.Value)) break;
                    }
                    pos++;
                }
                a.Value = t.GetRange(start, pos - start);
                if (Peek().Is("output") || Peek().Is("out"))
                {
                    a.Output = true;
                    pos++;
                }
                s.Args.Add(a);
                if (Peek().Kind == TokenKind.Comma) { pos++; continue; }
                break;
            }
            return s;
        }
    }
}
