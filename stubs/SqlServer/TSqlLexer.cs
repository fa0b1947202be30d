// Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
// the tokenizer of the T-SQL text that the program sends.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Kind of a T-SQL token
    /// </summary>
    public enum TokenKind
    {
        Word,       // identifier or keyword
        Quoted,     // [name] or "name"
        String,     // 'text'
        NString,    // N'text'
        Number,
        Variable,   // @name
        Global,     // @@name
        TempName,   // #name, ##name
        Op,         // operators and other punctuation
        LParen,
        RParen,
        Comma,
        Dot,
        Semicolon,
        Raw         // already translated PostgreSQL text
    }

    /// <summary>
    /// One T-SQL token
    /// </summary>
    public class Token
    {
        public TokenKind Kind;
        /// <summary>Text as written (for Raw: the PostgreSQL text)</summary>
        public string Text;
        /// <summary>Unquoted value: the name without brackets, the string without quotes</summary>
        public string Value;
        /// <summary>There was white space or a comment before the token</summary>
        public bool Space;

        public Token(TokenKind kind, string text, string value, bool space)
        {
            Kind = kind;
            Text = text;
            Value = value;
            Space = space;
        }

        public static Token Raw(string text)
        {
            return new Token(TokenKind.Raw, text, text, true);
        }

        /// <summary>The token is the given keyword (a plain word, any case)</summary>
        public bool Is(string word)
        {
            return Kind == TokenKind.Word && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The name of a Word, Quoted or TempName token, lower case</summary>
        public string Name
        {
            get { return Value.ToLowerInvariant(); }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Splits T-SQL text into tokens; comments and white space are dropped
    /// </summary>
    public static class TSqlLexer
    {
        public static List<Token> Tokenize(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length;
            bool space = false;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; space = true; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    space = true;
                    continue;
                }
                // An unclosed block comment is consumed to the end of the text here without any
                // error, whereas SQL Server reports a missing end comment mark.
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (i + 1 < n && sql[i] == '/' && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (i + 1 < n && sql[i] == '*' && sql[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    } while (i < n && depth > 0);
                    space = true;
                    continue;
                }
                int start = i;
                Token t;
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    i++;
                    string s = ReadQuoted(sql, ref i, '\'', '\'');
                    t = new Token(TokenKind.NString, sql.Substring(start, i - start), s, space);
                }
                else if (c == '\'')
                {
                    string s = ReadQuoted(sql, ref i, '\'', '\'');
                    t = new Token(TokenKind.String, sql.Substring(start, i - start), s, space);
                }
                else if (c == '[')
                {
                    string s = ReadQuoted(sql, ref i, '[', ']');
                    t = new Token(TokenKind.Quoted, sql.Substring(start, i - start), s, space);
                }
                else if (c == '"')
                {
                    // A double-quoted run always becomes a Quoted name in this stub, whereas SQL
                    // Server reads it as a string literal when QUOTED_IDENTIFIER is off.
                    string s = ReadQuoted(sql, ref i, '"', '"');
                    t = new Token(TokenKind.Quoted, sql.Substring(start, i - start), s, space);
                }
                else if (c == '@' && i + 1 < n && sql[i + 1] == '@')
                {
                    i += 2;
                    while (i < n && IsWordChar(sql[i])) i++;
                    t = new Token(TokenKind.Global, sql.Substring(start, i - start), sql.Substring(start + 2, i - start - 2), space);
                }
                else if (c == '@')
                {
                    i++;
                    while (i < n && IsWordChar(sql[i])) i++;
                    t = new Token(TokenKind.Variable, sql.Substring(start, i - start), sql.Substring(start + 1, i - start - 1), space);
                }
                else if (c == '#')
                {
                    i++;
                    while (i < n && (IsWordChar(sql[i]) || sql[i] == '#')) i++;
                    string s = sql.Substring(start, i - start);
                    t = new Token(TokenKind.TempName, s, s, space);
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    }
                    else
                    {
                        while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                        if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n
                            && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                        {
                            i += 2;
                            while (i < n && char.IsDigit(sql[i])) i++;
                        }
                    }
                    string s = sql.Substring(start, i - start);
                    t = new Token(TokenKind.Number, s, s, space);
                }
                else if (IsWordStart(c))
                {
                    while (i < n && IsWordChar(sql[i])) i++;
                    string s = sql.Substring(start, i - start);
                    t = new Token(TokenKind.Word, s, s, space);
                }
                else
                {
                    TokenKind kind = TokenKind.Op;
                    i++;
                    switch (c)
                    {
                        case '(': kind = TokenKind.LParen; break;
                        case ')': kind = TokenKind.RParen; break;
                        case ',': kind = TokenKind.Comma; break;
                        case '.': kind = TokenKind.Dot; break;
                        case ';': kind = TokenKind.Semicolon; break;
                        case '<':
                            if (i < n && (sql[i] == '>' || sql[i] == '=')) i++;
                            break;
                        case '>':
                        case '!':
                            if (i < n && (sql[i] == '=' || sql[i] == '<' || sql[i] == '>')) i++;
                            break;
                        case '+':
                        case '-':
                        case '*':
                        case '/':
                        case '%':
                        case '&':
                        case '|':
                        case '^':
                            if (i < n && sql[i] == '=') i++;
                            break;
                    }
                    string s = sql.Substring(start, i - start);
                    t = new Token(kind, s, s, space);
                }
                list.Add(t);
                space = false;
            }
            return list;
        }

        private static string ReadQuoted(string sql, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++; // the opening quote
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close)
                    {
                        sb.Append(close);
                        i += 2;
                        continue;
                    }
                    i++;
                    return sb.ToString();
                }
                sb.Append(c);
                i++;
            }
            throw new TSqlException(105, "Unclosed quotation mark after the character string '" + sb + "'.");
        }

        private static bool IsWordStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        /// <summary>
        /// SQL Server also allows @ and # after the first character of an ordinary identifier. This
        /// stub ends the word at either one, so a#b gives the Word a followed by the TempName #b.
        /// </summary>
        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }

        /// <summary>Joins tokens back into text, keeping a space where the source had one</summary>
        public static string Join(IList<Token> tokens, int from, int to)
        {
            var sb = new StringBuilder();
            for (int i = from; i < to; i++)
            {
                Token t = tokens[i];
                if (t.Kind == TokenKind.Raw && t.Text.Length == 0) continue;
                if (sb.Length > 0 && (t.Space || NeedsSpace(sb[sb.Length - 1], t.Text)))
                    sb.Append(' ');
                sb.Append(t.Text);
            }
            return sb.ToString();
        }

        public static string Join(IList<Token> tokens)
        {
            return Join(tokens, 0, tokens.Count);
        }

        private static bool NeedsSpace(char last, string next)
        {
            if (next.Length == 0) return false;
            char first = next[0];
            bool lastIsWordLike = char.IsLetterOrDigit(last) || last == '_' || last == '"' || last == '\'';
            bool firstIsWordLike = char.IsLetterOrDigit(first) || first == '_' || first == '"' || first == '\'' || first == '@';
            return lastIsWordLike && firstIsWordLike;
        }
    }

    /// <summary>
    /// An error to send back as SQL Server's error (number and message)
    /// </summary>
    public class TSqlException : Exception
    {
        public int Number;
        public byte Class;

        public TSqlException(int number, string message) : this(number, message, 16)
        {
        }

        public TSqlException(int number, string message, byte cls) : base(message)
        {
            Number = number;
            Class = cls;
        }
    }
}
