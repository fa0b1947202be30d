/*
 * Shows the analytic signs recorded on selected documents (document, code, sign, date, user) as a
 * printable HTML table. Show checks the comma-separated links, drops those that belong to unsaved
 * documents and asks the service for the signs of the rest. It then renders the doc_signs table in
 * FormPrint. Service and unpacking errors come back as a failed ServerResult and are reported
 * through CommonUtils.ShowErrMsg before anything is shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Причины брака документов: аналитические признаки документов (с датой и пользователем)
    /// </summary>
    public static class BreakReasons
    {
        /// <summary>
        /// Показывает признаки документов links (через запятую) типа objectCode
        /// </summary>
        public static void Show(string objectCode, string links)
        {
            if (Misc.IsStringEmpty(links))
            {
                MessageBox.Show("Выберите документы.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Links removed by FilterNegativeLinks count as documents not yet on the server; when
            // none remain, the user is asked to save first and no request is made.
            string[] linksArr = Utils.FilterNegativeLinks(links.Split(','));
            if (linksArr.Length == 0)
            {
                MessageBox.Show("Предварительно сохраните документы на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            ServerResult result = AnaliticSignsData(objectCode, linksArr);
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения причин брака. "))
                return;
            DataSet ds = (DataSet)((ServerQueryResult)result).D;
            // Captions are set on a copy, so the DataSet returned by the service stays unchanged.
            DataTable signs = ds.Tables["doc_signs"].Copy();
            signs.Columns["link"].Caption = "Документ";
            signs.Columns["code"].Caption = "Код";
            signs.Columns["name"].Caption = "Признак";
            signs.Columns["date"].Caption = "Дата";
            signs.Columns["users"].Caption = "Пользователь";
            using (FormPrint form = new FormPrint(FormPrint.TableToHtml("Причины брака документов", signs)))
            {
                form.Text = "Причины брака";
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Признаки документов с сервиса (GetDocsSigns): в D - DataSet (signs, doc_signs)
        /// </summary>
        private static ServerResult AnaliticSignsData(string objectCode, string[] links)
        {
            try
            {
                // Two failure points: if the service cannot be obtained, its failed result is
                // returned, and if the query fails, its result is returned as it is without
                // unpacking.
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                    return gsr;
                ServerQueryResult res = gsr.Service.GetDocsSigns(SmartClientSettings.ConnectionString, objectCode, links);
                // D arrives as packed bytes and is replaced by the unpacked DataSet only on
                // success, so Show may cast D to DataSet once the result is not an error.
                if (res.S)
                    res.D = Misc.UnPackData<DataSet>(res.D as byte[]);
                return res;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения причин брака документов.", ex);
                // Exceptions, including those raised while unpacking, become a failed result
                // object instead of propagating to the UI.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
