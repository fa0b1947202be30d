/*
 * Shows the documents that changed the amounts of the state document's accounts for the
 * classification of its current row. On load the form reads the classification, account data and
 * date from the document on the UI thread and passes them to a background worker. The worker calls
 * GetSumMoving on the service and unpacks the returned DataSet. The completion handler binds the
 * first table, shows only the known columns and totals the sum. The Excel button exports that grid
 * with the date and classification as header lines, and closing cancels a running worker and saves
 * the window bounds.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Движения по счету: документы, которые изменили суммы счетов документа состояния по
    /// бюджетной классификации текущей строки состояния (GetSumMoving), до даты состояния
    /// </summary>
    public class FormSumMoving : BoundsStorableForm
    {
        #region Константы

        /// <summary>
        /// Код выгрузки в Excel
        /// </summary>
        private const string EXPORT_CODE = "SUM_MOVING";

        /// <summary>
        /// Колонки движений: поле и заголовок; остальные колонки скрыты
        /// </summary>
        private static readonly string[][] COLUMNS =
            {
                new[] { "doc_type", "Вид документа" },
                new[] { "num", "Номер" },
                new[] { "date", "Дата" },
                new[] { "summa", "Сумма" }
            };

        #endregion

        private readonly LsDocument m_document;
        private readonly string m_link;
        private BackgroundWorker m_worker;
        private string[] m_bk;
        private string m_bkText;

        private UltraGrid ultraGrid;
        private Label bkLabel;
        private Button excelButton;
        private Button closeButton;

        /// <summary>
        /// Движения по счетам документа состояния document; link - линк состояния
        /// </summary>
        public FormSumMoving(LsDocument document, string link)
        {
            // A null document is rejected here, so every later handler can use m_document without
            // checks.
            if (document == null)
                throw new ArgumentNullException("document", "Не инициализирован документ состояния.");
            m_document = document;
            m_link = link;
            InitializeComponent();
            LoadBounds();
            GridUtilities.LocalizeUltraGridStrings();
        }

        private void FormSumMoving_Load(object sender, EventArgs e)
        {
            m_bk = m_document.GetActiveBk();
            // A classification whose parts all equal "NULL" means no account row is selected; an
            // empty array also passes TrueForAll, so it closes the form as well.
            if (Array.TrueForAll(m_bk, v => v == "NULL"))
            {
                MessageBox.Show("Выберите строку состояния счета.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
                return;
            }
            // Only the set parts are joined with spaces; this text is reused in the Excel header.
            m_bkText = string.Join(" ", Array.FindAll(m_bk, v => v != "NULL"));
            bkLabel.Text = string.Format("Классификация: {0}", m_bkText);
            Cursor = Cursors.WaitCursor;
            // The worker gets its inputs in an array built here, so it reads nothing from the
            // document on its own thread; the wait cursor is reset in moving_Completed.
            m_worker = Utils.StartToWork(moving_DoWork, moving_Completed, new object[] { m_bk, m_document.GetAccountsData(), m_document.GetDateStr() });
        }

        private void moving_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] args = (object[])e.Argument;
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // Every exit stores a result object in e.Result: the failed service lookup, the
                // failed query, or one built from the unpacked data or from the exception; nothing
                // is thrown to the worker.
                if (!gsr.S)
                {
                    e.Result = gsr;
                    return;
                }
                ServerQueryResult res = gsr.Service.GetSumMoving(SmartClientSettings.ConnectionString, m_link, (string[])((string[])args[0]).Clone(),
                                                                 (string[][])args[1], (string)args[2]);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении движений по счету. {0}", res.L));
                    e.Result = res;
                    return;
                }
                e.Result = ServiceWrapper.GetResultObject(Misc.UnPackData<DataSet>(res.D as byte[]), true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения движений по счету.", ex);
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void moving_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so FormClosing no longer sees a busy worker. The completion can still
            // arrive after the form was closed, because DoWork never checks for cancellation, and
            // the IsDisposed check keeps it away from disposed controls.
            m_worker = null;
            if (IsDisposed)
                return;
            Cursor = Cursors.Default;
            ServerResult result = e.Result as ServerResult;
            // When ShowErrMsg returns true, the handler stops here and the grid stays unbound.
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения движений по счету. "))
                return;
            DataSet data = (DataSet)((ServerQueryResult)result).D;
            ultraGrid.DataSource = data.Tables[0];
            UltraGridBand band = ultraGrid.DisplayLayout.Bands[0];
            // All columns are hidden first. Each COLUMNS entry that exists in the table is then
            // shown with its caption at the position of its index, and a missing field is simply
            // skipped.
            foreach (UltraGridColumn column in band.Columns)
                column.Hidden = true;
            for (int i = 0; i < COLUMNS.Length; i++)
            {
                if (band.Columns.IndexOf(COLUMNS[i][0]) < 0)
                    continue;
                UltraGridColumn column = band.Columns[COLUMNS[i][0]];
                column.Hidden = false;
                column.Header.Caption = COLUMNS[i][1];
                column.Header.VisiblePosition = i;
            }
            if (band.Columns.IndexOf("date") >= 0)
                band.Columns["date"].Format = "dd.MM.yyyy";
            if (band.Columns.IndexOf("summa") >= 0)
            {
                UltraGridColumn summa = band.Columns["summa"];
                summa.Format = "n";
                summa.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                // The summary totals the summa column and places the total under that column.
                SummarySettings total = band.Summaries.Add(SummaryType.Sum, summa, SummaryPosition.UseSummaryPositionColumn);
                total.DisplayFormat = "{0:##,##0.00#}";
            }
            Text = string.Format("Движения по счету ({0})", data.Tables[0].Rows.Count);
        }

        private void excelButton_Click(object sender, EventArgs e)
        {
            if (ultraGrid.Rows.Count == 0)
            {
                MessageBox.Show("Нет данных для экспорта", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // The first header line is the text of the DATE field of schema alias "1" in the
            // document.
            string date = m_document.GetText(new DataCoordinates(m_document.Schema.ResolveAlias("1"), "DATE"));
            LsDocument.ExportExcel(ultraGrid, EXPORT_CODE, "Движения по счету", new[] { date, "Классификация", m_bkText });
        }

        private void FormSumMoving_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancellation is only requested; the completion handler still runs and relies on its
            // IsDisposed check.
            if (m_worker != null && m_worker.IsBusy)
                m_worker.CancelAsync();
            SaveBounds();
        }

        private void InitializeComponent()
        {
            ultraGrid = new UltraGrid();
            bkLabel = new Label();
            excelButton = new Button();
            closeButton = new Button();
            ((ISupportInitialize)ultraGrid).BeginInit();
            SuspendLayout();
            // 
            // bkLabel
            // 
            bkLabel.AutoSize = true;
            bkLabel.Location = new Point(10, 10);
            bkLabel.Name = "bkLabel";
            // 
            // ultraGrid
            // 
            ultraGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ultraGrid.Bounds = new Rectangle(10, 32, 580, 300);
            ultraGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ultraGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            ultraGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ultraGrid.Name = "ultraGrid";
            // 
            // excelButton
            // 
            excelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            excelButton.Bounds = new Rectangle(374, 342, 120, 24);
            excelButton.Name = "excelButton";
            excelButton.Text = "Вывести в Excel";
            excelButton.Click += excelButton_Click;
            // 
            // closeButton
            // 
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.Bounds = new Rectangle(500, 342, 90, 24);
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.Text = "Закрыть";
            // 
            // FormSumMoving
            // 
            CancelButton = closeButton;
            ClientSize = new Size(600, 376);
            Controls.AddRange(new Control[] { bkLabel, ultraGrid, excelButton, closeButton });
            MinimizeBox = false;
            Name = "FormSumMoving";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Движения по счету";
            Load += FormSumMoving_Load;
            FormClosing += FormSumMoving_FormClosing;
            ((ISupportInitialize)ultraGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
