/*
 * Turns HTML protocols into plain monospaced text where WebBrowser cannot render them, and prints
 * such text. ToText removes head, script and style, then replaces tables innermost-first with
 * numbered placeholders rendered by TableToText. It turns block ends into newlines and flattens
 * everything else with Inline. AttachTextView lays a read-only text box over a hidden browser, so
 * callers can fill it from FileToText or ToText. Print pages the lines itself in a PrintPage
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Протоколы и реестры (HTML) там, где у WebBrowser нет движка (Mono): текст с таблицами
    /// в колонках в поле только для чтения, его печать
    /// </summary>
    public static class HtmlText
    {
        /// <summary>
        /// Maximum shown length of any table cell except the last; it also caps the last column's
        /// width, which only affects the header rule.
        /// </summary>
        private const int MAX_CELL = 60;

        /// <summary>
        /// WebBrowser не показывает HTML (Mono без встроенного браузера)
        /// </summary>
        public static bool IsBrowserMissing
        {
            // The Mono.Runtime type exists only under Mono, so on .NET Framework this is false and
            // the browser shows HTML itself.
            get { return Type.GetType("Mono.Runtime") != null; }
        }

        /// <summary>
        /// Поле текста на месте браузера browser (браузер скрыт); null - браузер показывает HTML сам
        /// </summary>
        public static TextBox AttachTextView(WebBrowser browser)
        {
            // Also returns null when there is nowhere to put the view: no browser, or a browser
            // not yet placed on a parent.
            if (!IsBrowserMissing || browser == null || browser.Parent == null)
                return null;
            TextBox view = CreateTextView();
            view.Name = browser.Name + "Text";
            view.Dock = browser.Dock;
            view.Anchor = browser.Anchor;
            // Copies Dock, Anchor and Bounds so the text view takes exactly the browser's place
            // and resizes with it.
            view.Bounds = browser.Bounds;
            browser.Parent.Controls.Add(view);
            view.BringToFront();
            browser.Visible = false;
            return view;
        }

        /// <summary>
        /// Поле текста протокола
        /// </summary>
        public static TextBox CreateTextView()
        {
            TextBox view = new TextBox();
            view.Multiline = true;
            view.ReadOnly = true;
            view.WordWrap = false;
            view.ScrollBars = ScrollBars.Both;
            view.BackColor = SystemColors.Window;
            view.Font = new Font(FontFamily.GenericMonospace, 9f);
            // Текст при входе в поле не выделяется целиком
            view.Enter += delegate { view.BeginInvoke((MethodInvoker)delegate { view.Select(0, 0); }); };
            return view;
        }

        /// <summary>
        /// Текст HTML-файла path (протоколы пишутся в windows-1251); "" - файла нет
        /// </summary>
        public static string FileToText(string path)
        {
            try
            {
                // A missing file gives empty text; read or decode errors are logged and also give
                // empty text.
                return File.Exists(path) ? ToText(File.ReadAllText(path, Encoding.GetEncoding(1251))) : "";
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка чтения протокола [{0}]", path), ex);
                return "";
            }
        }

        /// <summary>
        /// Текст HTML: строки абзацев, таблицы - колонками
        /// </summary>
        public static string ToText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";
            // Drops head, script and style elements together with their content; the backreference
            // makes the closing tag match the opening one.
            string text = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            List<string> tables = new List<string>();
            // Matches only a table with no nested table inside, so repeated passes peel nested
            // tables from the inside out: an inner table becomes a placeholder in the first pass,
            // and its outer table matches in the next.
            Regex innerTable = new Regex(@"<table\b[^>]*>((?:(?!<table\b).)*?)</table\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            string before;
            do
            {
                before = text;
                text = innerTable.Replace(text, m =>
                {
                    tables.Add(TableToText(m.Groups[1].Value));
                    // The placeholder sits on its own line, and the extra newline after it leaves
                    // a blank line between the table and the text that follows.
                    return "\n\u0001" + (tables.Count - 1) + "\u0001\n\n";
                });
            } while (text != before);
            // Line breaks come from br and from the ends of paragraph, div, heading, list item and
            // row elements; all other tags are removed later by Inline.
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|h\d|li|tr)\s*>", "\n", RegexOptions.IgnoreCase);
            StringBuilder result = new StringBuilder();
            // Starting as true drops leading empty lines, and runs of empty lines collapse to one
            // blank line.
            bool blank = true;
            foreach (string rawLine in text.Split('\n'))
            {
                Match table = Regex.Match(rawLine.Trim(), "^\u0001(\\d+)\u0001$");
                // A line holding only a placeholder is replaced by the rendered table text, which
                // may span several CRLF-separated lines.
                string line = table.Success ? tables[int.Parse(table.Groups[1].Value)] : Inline(rawLine);
                if (line.Length == 0)
                {
                    if (!blank)
                        result.Append("\r\n");
                    blank = true;
                    continue;
                }
                result.Append(line).Append("\r\n");
                blank = false;
            }
            return result.ToString().TrimEnd();
        }

        /// <summary>
        /// Rows are split at each &lt;tr and cells at each &lt;td or &lt;th using lookahead, so
        /// missing closing tags do not matter. A header is assumed when the first stored row
        /// contains a th cell. Rows without cells are skipped.
        /// </summary>
        private static string TableToText(string tableHtml)
        {
            List<string[]> rows = new List<string[]>();
            bool header = false;
            foreach (Match row in Regex.Matches(tableHtml, @"<tr\b[^>]*>(.*?)(?=<tr\b|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                List<string> cells = new List<string>();
                foreach (Match cell in Regex.Matches(row.Groups[1].Value, @"<t([dh])\b[^>]*>(.*?)(?=<t[dh]\b|</tr|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                {
                    if (rows.Count == 0 && cell.Groups[1].Value.Equals("h", StringComparison.OrdinalIgnoreCase))
                        header = true;
                    cells.Add(Inline(cell.Groups[2].Value));
                }
                // Длинные значения укорачиваются, кроме последней колонки (обычно - сообщение)
                for (int i = 0; i < cells.Count - 1; i++)
                    if (cells[i].Length > MAX_CELL)
                        cells[i] = cells[i].Substring(0, MAX_CELL - 1) + "…";
                if (cells.Count > 0)
                    rows.Add(cells.ToArray());
            }
            // A table with no cells is flattened to a single line of its text.
            if (rows.Count == 0)
                return Inline(tableHtml);
            List<int> widths = new List<int>();
            foreach (string[] row in rows)
                for (int i = 0; i < row.Length; i++)
                {
                    if (widths.Count <= i)
                        widths.Add(0);
                    // Widths are the column maxima, and only columns other than the last get
                    // padded. For example, rows [Code, Msg] and [A1, Failed] give widths 4 and 6,
                    // so the rows become "Code | Msg" and "A1   | Failed".
                    widths[i] = Math.Max(widths[i], i < row.Length - 1 ? row[i].Length : Math.Min(row[i].Length, MAX_CELL));
                }
            StringBuilder text = new StringBuilder();
            for (int r = 0; r < rows.Count; r++)
            {
                string[] row = rows[r];
                StringBuilder line = new StringBuilder();
                for (int i = 0; i < row.Length; i++)
                {
                    if (i > 0)
                        line.Append(" | ");
                    line.Append(i < row.Length - 1 ? row[i].PadRight(widths[i]) : row[i]);
                }
                text.Append(line.ToString().TrimEnd());
                if (r < rows.Count - 1)
                    text.Append("\r\n");
                // Under the first row, when it had th cells and more rows follow, a dash rule is
                // drawn as wide as all columns plus three for each " | " separator. Widths 4 and 6
                // give 4 + 6 + 3 = 13 dashes.
                if (r == 0 && header && rows.Count > 1)
                {
                    int width = 0;
                    for (int i = 0; i < row.Length; i++)
                        width += widths[i] + (i > 0 ? 3 : 0);
                    text.Append(new string('-', width)).Append("\r\n");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Tags become spaces so the words of neighbouring elements do not merge. Entities are
        /// decoded, non-breaking spaces become normal spaces, and whitespace runs collapse to one
        /// space.
        /// </summary>
        private static string Inline(string html)
        {
            string text = Regex.Replace(html, "<[^>]*>", " ");
            text = WebUtility.HtmlDecode(text).Replace('\u00a0', ' ');
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Печать текста text (диалог принтера); false - не напечатано
        /// </summary>
        public static bool Print(string text, string title)
        {
            // The text is split once. next is shared by the PrintPage handler across pages, so
            // each page resumes where the previous one stopped.
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            int next = 0;
            using (Font font = new Font(FontFamily.GenericMonospace, 9f))
            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            {
                document.DocumentName = title ?? "";
                document.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    float y = e.MarginBounds.Top;
                    float height = font.GetHeight(e.Graphics);
                    // Lines are drawn from the top margin while a full line height still fits
                    // above the bottom margin; another page is requested while lines remain.
                    while (next < lines.Length && y + height <= e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
                        y += height;
                    }
                    e.HasMorePages = next < lines.Length;
                };
                dialog.Document = document;
                dialog.UseEXDialog = true;
                // Cancelling the printer dialog prints nothing and returns false.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                document.Print();
                return true;
            }
        }
    }
}
