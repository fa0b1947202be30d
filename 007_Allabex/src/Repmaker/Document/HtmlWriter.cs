/*
 * Writes one report sheet as a standalone UTF-8 HTML page holding a single bordered table, with
 * one tr per sheet row. Cell text comes from ReportSheet.FormatValue, and cells that
 * ReportSheet.IsNumber accepts get the right-aligned class n. The page is built in memory and
 * written in one call, replacing any existing file.
 */
using System.IO;
using System.Text;

namespace Allabex.Repmaker.Document
{
    /// <summary>
    /// Лист отчета в HTML: таблица, числа - по правому краю
    /// </summary>
    public static class HtmlWriter
    {
        public static void Write(ReportSheet sheet, string title, string fileName)
        {
            int columns = sheet.ColumnCount;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            sb.AppendFormat("<title>{0}</title>", Encode(title)).AppendLine();
            sb.AppendLine("<style>table { border-collapse: collapse; } td { border: 1px solid #a0a0a0; padding: 2px 6px; font-family: Arial, sans-serif; font-size: 10pt; } td.n { text-align: right; }</style>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<table>");
            foreach (object[] row in sheet.Rows)
            {
                // Последняя заполненная ячейка строки занимает и пустые ячейки за ней (заголовки)
                int last = row.Length - 1;
                while (last >= 0 && ReportSheet.FormatValue(row[last]).Length == 0)
                    last--;
                sb.Append("<tr>");
                // A row with no text at all becomes one cell spanning every column, so it still
                // shows as a blank line.
                if (last < 0)
                    sb.AppendFormat("<td colspan=\"{0}\">&nbsp;</td>", columns);
                for (int i = 0; i <= last; i++)
                {
                    string text = ReportSheet.FormatValue(row[i]);
                    sb.Append("<td");
                    if (ReportSheet.IsNumber(row[i]))
                        sb.Append(" class=\"n\"");
                    // With 5 columns and last = 1, the cell at index 1 gets colspan 4 and the row
                    // still covers 5 columns. A last cell already in the final column gets no
                    // colspan.
                    if (i == last && columns - last > 1)
                        sb.AppendFormat(" colspan=\"{0}\"", columns - last);
                    sb.Append(">");
                    sb.Append(text.Length == 0 ? "&nbsp;" : Encode(text));
                    sb.Append("</td>");
                }
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        private static string Encode(string text)
        {
            // & is replaced first, so the entities added by the later replacements are not escaped
            // a second time.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
