/*
 * Evaluates one Excel-style formula string with a recursive-descent parser that computes values as
 * it reads, without building a syntax tree. CalculateString creates a throwaway instance holding
 * the text, a shared read position and the optional name table, then calls Comparison. Comparison
 * descends through Concat, Additive, Term, Unary and Primary in order of rising precedence, and
 * every level advances the same pos field. Values are double, bool or string, and the As* helpers
 * convert between them on demand. A syntax or conversion problem surfaces as a FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Allabex.Repmaker.Compiler
{
    /// <summary>
    /// Вычисление формулы в записи Excel с русскими именами функций, например
    /// ЕСЛИ(1=1,"шаблон1","шаблон2"). Аргументы разделяются запятой, строки берутся в кавычки,
    /// ИСТИНА и ЛОЖЬ - логические значения. Имя без кавычек, которого нет в names, дает свой текст.
    /// </summary>
    public class CalcFormula
    {
        #region Members & Main Declaration
        /// <summary>
        /// Used for ТЕКСТ output and date parsing, and as the fallback culture when text is not an
        /// invariant-culture number.
        /// </summary>
        private static readonly CultureInfo ru = CultureInfo.GetCultureInfo("ru-RU");
        private const string TRUE = "ИСТИНА";
        private const string FALSE = "ЛОЖЬ";

        private readonly string text;
        private readonly IDictionary<string, string> names;
        /// <summary>
        /// Current read index into text, shared by all parsing methods; each one consumes
        /// characters by moving it forward.
        /// </summary>
        private int pos;

        private CalcFormula(string formula, IDictionary<string, string> names) {
            // A null formula is read as empty text, so it fails with "формула не закончена"
            // instead of a null reference.
            this.text = formula ?? "";
            this.names = names;
        }
        #endregion

        #region Public

        /// <summary>
        /// Вычислить формулу и вернуть результат строкой
        /// </summary>
        /// <param name="names">значения имен, встречающихся в формуле (может быть null)</param>
        /// <param name="formula">формула</param>
        public static string CalculateString(IDictionary<string, string> names, string formula) {
            CalcFormula calc = new CalcFormula(formula, names);
            object value = calc.Comparison();
            calc.SkipSpaces();
            // Only whitespace may follow the top-level expression: in "1+2)" parsing stops at ')'
            // and the formula is rejected here.
            if (calc.pos < calc.text.Length)
                throw calc.Error("лишний текст");
            return AsString(value);
        }
        #endregion

        #region Разбор

        /// <summary>
        /// Lowest precedence, chained left to right: 1&lt;2=ИСТИНА compares true with ИСТИНА and
        /// yields true. Two-character operators are tried first so that &lt;= is not read as &lt;
        /// followed by =.
        /// </summary>
        private object Comparison() {
            object left = Concat();
            while (true) {
                SkipSpaces();
                string op = null;
                foreach (string o in new string[] { "<>", "<=", ">=", "=", "<", ">" })
                    if (string.CompareOrdinal(text, pos, o, 0, o.Length) == 0) {
                        op = o;
                        break;
                    }
                if (op == null)
                    return left;
                pos += op.Length;
                int c = Compare(left, Concat());
                switch (op) {
                    case "=": left = c == 0; break;
                    case "<>": left = c != 0; break;
                    case "<": left = c < 0; break;
                    case ">": left = c > 0; break;
                    case "<=": left = c <= 0; break;
                    default: left = c >= 0; break;
                }
            }
        }

        /// <summary>
        /// &amp; binds more weakly than arithmetic, so 1+2&amp;"x" gives "3x".
        /// </summary>
        private object Concat() {
            object left = Additive();
            while (Accept('&'))
                left = AsString(left) + AsString(Additive());
            return left;
        }

        /// <summary>
        /// Both operands are forced to numbers, so "2"+3 gives 5, while non-numeric text throws.
        /// </summary>
        private object Additive() {
            object left = Term();
            while (true) {
                if (Accept('+'))
                    left = AsNumber(left) + AsNumber(Term());
                else if (Accept('-'))
                    left = AsNumber(left) - AsNumber(Term());
                else
                    return left;
            }
        }

        private object Term() {
            object left = Unary();
            while (true) {
                if (Accept('*'))
                    left = AsNumber(left) * AsNumber(Unary());
                else if (Accept('/'))
                    left = AsNumber(left) / AsNumber(Unary());
                else
                    return left;
            }
        }

        /// <summary>
        /// Signs may repeat, so --5 reads as -(-5) = 5, and a leading sign binds more tightly than
        /// * and /.
        /// </summary>
        private object Unary() {
            if (Accept('-'))
                return -AsNumber(Unary());
            if (Accept('+'))
                return AsNumber(Unary());
            return Primary();
        }

        private object Primary() {
            SkipSpaces();
            if (pos >= text.Length)
                throw Error("формула не закончена");

            // A parenthesised part restarts at the lowest level, so a comparison can sit inside
            // arithmetic.
            if (Accept('(')) {
                object inner = Comparison();
                Expect(')');
                return inner;
            }

            // Inside a quoted string a doubled quote stands for one quote: "a""b" yields a"b.
            if (text[pos] == '"') {
                StringBuilder sb = new StringBuilder();
                pos++;
                while (true) {
                    if (pos >= text.Length)
                        throw Error("не закрыта кавычка");
                    if (text[pos] == '"') {
                        if (pos + 1 < text.Length && text[pos + 1] == '"') {
                            sb.Append('"');
                            pos += 2;
                            continue;
                        }
                        pos++;
                        return sb.ToString();
                    }
                    sb.Append(text[pos++]);
                }
            }

            int start = pos;
            // A bare word is made of letters, digits, underscores and dots, so 1.5 is read as a
            // single word and then tested as a number.
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
                pos++;
            if (pos == start)
                throw Error("неожиданный символ '" + text[pos] + "'");
            string word = text.Substring(start, pos - start);

            // A word followed by ( is a function call, and the function name is matched
            // case-insensitively.
            if (Accept('('))
                return Function(word.ToUpperInvariant(), Arguments());

            double number;
            // Only digits with an optional dot count as a numeric literal; signs are handled by
            // Unary, and a form like 1e5 falls through and is kept as text.
            if (double.TryParse(word, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                return number;
            switch (word.ToUpperInvariant()) {
                case TRUE: return true;
                case FALSE: return false;
            }
            string value;
            // Lookup uses the dictionary's own key comparer. An unknown word is returned as its
            // own text, so an unmatched name raises no error.
            if (names != null && names.TryGetValue(word, out value))
                return value;
            return word;
        }

        /// <summary>
        /// An empty list is allowed here; Count in Function rejects it for functions that need
        /// arguments.
        /// </summary>
        private List<object> Arguments() {
            List<object> args = new List<object>();
            if (Accept(')'))
                return args;
            do {
                args.Add(Comparison());
            } while (Accept(','));
            Expect(')');
            return args;
        }

        /// <summary>
        /// All arguments are evaluated before the function runs, so in ЕСЛИ an expression that
        /// fails in the branch not chosen still throws.
        /// </summary>
        private object Function(string name, List<object> args) {
            switch (name) {
                case "ЕСЛИ":
                case "IIF":
                    Count(name, args, 2, 3);
                    // With two arguments and a false condition the result is false.
                    return AsBool(args[0]) ? args[1] : (args.Count > 2 ? args[2] : (object)false);
                case "И":
                    Count(name, args, 1, int.MaxValue);
                    foreach (object a in args)
                        if (!AsBool(a)) return false;
                    return true;
                case "ИЛИ":
                    Count(name, args, 1, int.MaxValue);
                    foreach (object a in args)
                        if (AsBool(a)) return true;
                    return false;
                case "НЕ":
                    Count(name, args, 1, 1);
                    return !AsBool(args[0]);
                case "СЖПРОБЕЛЫ":
                    Count(name, args, 1, 1);
                    // Collapses runs of spaces and trims both ends, so "  a   b " becomes "a b";
                    // only the space character is treated this way.
                    return string.Join(" ", AsString(args[0]).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                case "ТЕКСТ":
                    Count(name, args, 2, 2);
                    // A number is formatted with a .NET format string in the Russian culture, so
                    // decimals get a comma. Any other value is parsed as a date, and every
                    // lowercase m in the pattern is turned into M.
                    if (args[0] is double)
                        return ((double)args[0]).ToString(AsString(args[1]), ru);
                    return AsDate(args[0]).ToString(AsString(args[1]).Replace('m', 'M'), ru);
                case "ГОД":
                    Count(name, args, 1, 1);
                    // Date parts are returned as double so they can take part in arithmetic.
                    return (double)AsDate(args[0]).Year;
                case "МЕСЯЦ":
                    Count(name, args, 1, 1);
                    return (double)AsDate(args[0]).Month;
                case "ДЕНЬ":
                    Count(name, args, 1, 1);
                    return (double)AsDate(args[0]).Day;
                case "МАКС":
                    Count(name, args, 1, int.MaxValue);
                    // Seeding with the first argument keeps the result correct when every argument
                    // is negative.
                    double max = AsNumber(args[0]);
                    foreach (object a in args)
                        max = Math.Max(max, AsNumber(a));
                    return max;
                case "ЦЕЛОЕ":
                    Count(name, args, 1, 1);
                    // Rounds toward negative infinity, so ЦЕЛОЕ(-2.5) gives -3.
                    return Math.Floor(AsNumber(args[0]));
            }
            throw Error("неизвестная функция " + name);
        }
        #endregion

        #region Значения

        /// <summary>
        /// Numbers are written with a dot and booleans as the Russian words, so a value turned into
        /// text can be read back by AsNumber and AsBool.
        /// </summary>
        private static string AsString(object value) {
            if (value is bool)
                return (bool)value ? TRUE : FALSE;
            if (value is double)
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value);
        }

        /// <summary>
        /// Empty or blank text counts as 0. Other text is tried in invariant form first and in
        /// Russian form second, so both 1.5 and 1,5 give 1.5.
        /// </summary>
        private static double AsNumber(object value) {
            if (value is double)
                return (double)value;
            if (value is bool)
                return (bool)value ? 1 : 0;
            double number;
            string s = AsString(value).Trim();
            if (s.Length == 0)
                return 0;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || double.TryParse(s, NumberStyles.Float, ru, out number))
                return number;
            throw new FormatException("Ожидалось число: " + s);
        }

        /// <summary>
        /// ИСТИНА and ЛОЖЬ are recognised in any letter case. Any other value is true when its
        /// number is non-zero, and non-numeric text throws.
        /// </summary>
        private static bool AsBool(object value) {
            if (value is bool)
                return (bool)value;
            string s = AsString(value).Trim().ToUpperInvariant();
            if (s == TRUE) return true;
            if (s == FALSE) return false;
            return AsNumber(value) != 0;
        }

        private static DateTime AsDate(object value) {
            // Parsed in the Russian culture, so day.month.year text is expected.
            return DateTime.Parse(AsString(value), ru);
        }

        /// <summary>
        /// Numeric comparison is used unless both sides are strings. Two strings compare as text
        /// even when they look numeric, so "10"&lt;"9" is true while 10&lt;9 is false. Text
        /// comparison ignores letter case and surrounding spaces.
        /// </summary>
        private static int Compare(object left, object right) {
            double l, r;
            if (!(left is string && right is string)
                && double.TryParse(AsString(left), NumberStyles.Float, CultureInfo.InvariantCulture, out l)
                && double.TryParse(AsString(right), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
                return l.CompareTo(r);
            return string.Compare(AsString(left).Trim(), AsString(right).Trim(), StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Служебные

        private void SkipSpaces() {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        /// <summary>
        /// Skips whitespace before looking, which is what allows spaces between any two tokens.
        /// </summary>
        private bool Accept(char c) {
            SkipSpaces();
            if (pos < text.Length && text[pos] == c) {
                pos++;
                return true;
            }
            return false;
        }

        private void Expect(char c) {
            if (!Accept(c))
                throw Error("ожидалось '" + c + "'");
        }

        private static void Count(string name, List<object> args, int min, int max) {
            if (args.Count < min || args.Count > max)
                throw new FormatException("Неверное число аргументов функции " + name);
        }

        private FormatException Error(string message) {
            // pos + 1 gives a one-based position pointing at the character where parsing stopped.
            return new FormatException(string.Format("Ошибка в формуле \"{0}\" (позиция {1}): {2}", text, pos + 1, message));
        }
        #endregion
    }
}
