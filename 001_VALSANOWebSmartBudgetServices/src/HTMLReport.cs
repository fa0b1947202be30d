using System;
using System.Data;
using System.Text;
using System.Web;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Протокол в виде HTML
    /// </summary>
    public class HTMLReportData
    {
        /// <summary>
        /// HTML-код протокола (пустая строка, если в выборке нет строк)
        /// </summary>
        public string HTMLCode { get; set; }
    }

    /// <summary>
    /// Построение HTML-протокола по выборке, которую вернула процедура
    /// </summary>
    public static class HTMLReport
    {
        /// <summary>
        /// Получить HTML-код протокола: каждая таблица выборки, в которой есть строки, выводится таблицей HTML
        /// </summary>
        /// <param name="ds">выборка</param>
        /// <param name="connectionString">строка подключения (для журнала)</param>
        public static HTMLReportData GetHtmlCode(DataSet ds, string connectionString)
        {
            var res = new HTMLReportData { HTMLCode = "" };
            if (ds == null)
            {
                Logger.Debug("Протокол не построен: выборка не получена. " + Utils.GetConnParams(connectionString));
                return res;
            }

            var body = new StringBuilder();
            foreach (DataTable table in ds.Tables)
            {
                if (table.Rows.Count == 0) continue;

                body.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">\r\n<tr>");
                foreach (DataColumn column in table.Columns)
                    body.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.Caption));
                body.Append("</tr>\r\n");

                foreach (DataRow row in table.Rows)
                {
                    body.Append("<tr>");
                    foreach (DataColumn column in table.Columns)
                        body.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(Convert.ToString(row[column])));
                    body.Append("</tr>\r\n");
                }
                body.Append("</table>\r\n<br/>\r\n");
            }

            if (body.Length == 0)
            {
                Logger.Debug("Протокол не построен: в выборке нет строк. " + Utils.GetConnParams(connectionString));
                return res;
            }

            res.HTMLCode = "<html>\r\n<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"/></head>\r\n<body>\r\n"
                + body + "</body>\r\n</html>";
            return res;
        }
    }
}
