/*
 * Shows HTML in a window and prints it, either through the WebBrowser control or, when
 * HtmlText.AttachTextView returns a text box, as plain text. Three constructors feed it: literal
 * HTML, a file read as Windows-1251, or document links whose registry HTML is fetched from the
 * service in the Load handler. TableToHtml is a static helper that builds a simple HTML table from
 * a DataTable for this viewer.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Просмотр и печать HTML: протоколов сервиса и реестра документов
    /// </summary>
    public class FormPrint : BoundsStorableForm
    {
        /// <summary>
        /// HTML to display; it is never null after construction and is empty when the file read
        /// fails.
        /// </summary>
        private string m_html;
        /// <summary>
        /// Set only by the links constructor; a non-null value means the content is fetched on
        /// Load.
        /// </summary>
        private readonly string[] m_links;

        private WebBrowser webBrowser;
        private TextBox m_textView;
        private ToolStrip toolStrip;
        private ToolStripButton printButton;
        private ToolStripButton closeButton;

        /// <summary>
        /// Просмотр HTML html
        /// </summary>
        public FormPrint(string html)
            : this(html, false)
        {
        }

        /// <summary>
        /// Просмотр HTML: текста html или (isFile) файла html
        /// </summary>
        public FormPrint(string html, bool isFile)
        {
            InitializeComponent();
            // Без встроенного браузера (Mono) HTML показывается текстом
            m_textView = HtmlText.AttachTextView(webBrowser);
            LoadBounds();
            m_html = html ?? "";
            if (isFile)
            {
                try
                {
                    // The file is decoded as code page 1251; any read error is logged and leaves
                    // an empty page instead of closing the form.
                    m_html = File.ReadAllText(html, Encoding.GetEncoding(1251));
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(string.Format("Ошибка чтения файла протокола [{0}]", html), ex);
                    m_html = "";
                }
            }
        }

        /// <summary>
        /// Реестр документов links (формируется сервисом)
        /// </summary>
        public FormPrint(string[] links)
            : this("", false)
        {
            m_links = links;
            Text = "Реестр документов";
        }

        private void FormPrint_Load(object sender, EventArgs e)
        {
            // For a registry the HTML is requested when the form loads; a null result means the
            // error was already shown, so the form closes without displaying anything.
            if (m_links != null)
            {
                m_html = GetReestr(m_links);
                if (m_html == null)
                {
                    Close();
                    return;
                }
            }
            // A non-null m_textView means the text fallback is in use, so the HTML is converted to
            // text; otherwise the browser renders it.
            if (m_textView != null)
                m_textView.Text = HtmlText.ToText(m_html);
            else
                webBrowser.DocumentText = m_html;
        }

        /// <summary>
        /// HTML реестра документов с сервиса; null - ошибка (показана)
        /// </summary>
        private static string GetReestr(string[] links)
        {
            ClientLogger.Debug(string.Format("Получаем реестр документов [{0}]", string.Join(",", links)));
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // ShowErrMsg returning true means it reported a failure; the connection result and
                // the query result are both checked this way.
                if (CommonUtils.ShowErrMsg(gsr, "Ошибка получения реестра документов. "))
                    return null;
                ServerQueryResult res = gsr.Service.CreateReestrReport(SmartClientSettings.ConnectionString, links);
                if (CommonUtils.ShowErrMsg(res, "Ошибка получения реестра документов. "))
                    return null;
                return Misc.UnPackData<string>(res.D as byte[]);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения реестра документов.", ex);
                MessageBox.Show("Ошибка получения реестра документов.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// HTML таблицы table (заголовки колонок - Caption) с заголовком title
        /// </summary>
        internal static string TableToHtml(string title, DataTable table)
        {
            StringBuilder html = new StringBuilder();
            // The charset meta tag declares Windows-1251, the same code page used for reading
            // protocol files in the constructor.
            html.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"></head><body>");
            html.AppendFormat("<h3>{0}</h3><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr>", HtmlEncode(title));
            foreach (DataColumn column in table.Columns)
                html.AppendFormat("<th>{0}</th>", HtmlEncode(column.Caption));
            html.Append("</tr>");
            foreach (DataRow row in table.Rows)
            {
                html.Append("<tr>");
                foreach (DataColumn column in table.Columns)
                    html.AppendFormat("<td>{0}</td>", HtmlEncode(row[column] is DateTime ? ((DateTime)row[column]).ToString("dd.MM.yyyy") : row[column].ToString()));
                html.Append("</tr>");
            }
            html.AppendFormat("</table><p>Строк: {0}</p></body></html>", table.Rows.Count);
            return html.ToString();
        }

        private static string HtmlEncode(string text)
        {
            // Escapes only &, < and >, with & first so the entities added after it are not escaped
            // again; quotes are left as they are, and null becomes an empty string.
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        private void printButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Printing follows the same fallback as display; any failure is logged and shown
                // to the user instead of being thrown.
                if (m_textView != null)
                    HtmlText.Print(m_textView.Text, Text);
                else
                    webBrowser.ShowPrintDialog();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка печати", ex);
                MessageBox.Show("Ошибка печати.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormPrint_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void InitializeComponent()
        {
            webBrowser = new WebBrowser();
            toolStrip = new ToolStrip();
            printButton = new ToolStripButton();
            closeButton = new ToolStripButton();
            toolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // toolStrip
            // 
            toolStrip.Items.AddRange(new ToolStripItem[] { printButton, closeButton });
            toolStrip.Name = "toolStrip";
            // 
            // printButton
            // 
            printButton.Image = VALSANO.Web.SmartBudget.Forms.Properties.Resources.Print;
            printButton.Name = "printButton";
            printButton.Text = "Печать";
            printButton.Click += printButton_Click;
            // 
            // closeButton
            // 
            closeButton.Image = VALSANO.Web.SmartBudget.Forms.Properties.Resources.exit;
            closeButton.Name = "closeButton";
            closeButton.Text = "Закрыть";
            closeButton.Click += closeButton_Click;
            // 
            // webBrowser
            // 
            webBrowser.Dock = DockStyle.Fill;
            webBrowser.Name = "webBrowser";
            // 
            // FormPrint
            // 
            ClientSize = new Size(700, 500);
            Controls.Add(webBrowser);
            Controls.Add(toolStrip);
            Name = "FormPrint";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Печать";
            Load += FormPrint_Load;
            FormClosing += FormPrint_FormClosing;
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
