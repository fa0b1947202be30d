/*
 * Dialog that shows the analytic signs for a set of documents of one type and lets the user set or
 * clear a sign for all of them at once. On load it fetches a DataSet through
 * AnaliticSigns.LoadSigns and adds a boolean column derived from the three-state checked code. It
 * then binds the signs and the per-document signs to two grids. The save button turns the rows the
 * user changed into [code, "1"/"0"] pairs and sends them with AnaliticSigns.SaveSigns. The form
 * bounds are restored on construction and stored on close.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Аналитические признаки документов: признаки типа документов с отметкой, есть ли признак у
    /// документов (у всех, ни у одного, у части), и признаки каждого документа. Отметки
    /// записываются на сервер (SetDocsSigns); DialogResult.Yes - признаки изменены.
    /// </summary>
    public class FormAnalitics : BoundsStorableForm
    {
        #region Константы

        private const string SIGNS_TABLE = "signs";
        private const string DOC_SIGNS_TABLE = "doc_signs";
        private const string CHECKED_COLUMN = "checked";
        private const string VALUE_COLUMN = "value";

        /// <summary>
        /// Значения отметки признака: у всех документов, ни у одного, у части
        /// </summary>
        private const string ALL = "1";
        private const string NONE = "0";
        private const string SOME = "2";

        #endregion

        private readonly string m_code;
        private readonly string[] m_links;
        /// <summary>
        /// The table of signs bound to the upper grid; GetChecks reads the user's edits from it.
        /// </summary>
        private DataTable m_signs;

        private UltraGrid signsGrid;
        private Label docSignsLabel;
        private UltraGrid docSignsGrid;
        private Button saveButton;
        private Button cancelButton;

        /// <summary>
        /// Признаки документов links типа code
        /// </summary>
        public FormAnalitics(string code, string[] links)
        {
            m_code = code;
            m_links = links;
            InitializeComponent();
            LoadBounds();
            GridUtilities.LocalizeUltraGridStrings();
        }

        private void FormAnalitics_Load(object sender, EventArgs e)
        {
            // The caption shows how many documents are being edited.
            Text = string.Format("Аналитические признаки (документов: {0})", m_links.Length);
            ServerResult result = AnaliticSigns.LoadSigns(m_code, m_links);
            // On a load error the message is shown and the dialog closes without binding the
            // grids.
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения аналитических признаков. "))
            {
                Close();
                return;
            }
            DataSet data = (DataSet)((ServerQueryResult)result).D;
            m_signs = data.Tables[SIGNS_TABLE];
            // Отметка: признак есть у всех документов - да, ни у одного - нет, у части - не задана
            m_signs.Columns.Add(VALUE_COLUMN, typeof(bool));
            foreach (DataRow row in m_signs.Rows)
            {
                string state = row[CHECKED_COLUMN].ToString().Trim();
                // Code "2" becomes DBNull, shown as an undetermined check box; "1" becomes true,
                // and any other code becomes false.
                row[VALUE_COLUMN] = state == SOME ? (object)DBNull.Value : state == ALL;
            }
            // Accepting the changes makes every row Unchanged, so the values set above are not
            // mistaken for user edits in GetChecks.
            m_signs.AcceptChanges();
            signsGrid.DataSource = m_signs;
            UltraGridBand band = signsGrid.DisplayLayout.Bands[0];
            foreach (UltraGridColumn column in band.Columns)
            {
                column.Hidden = true;
                // All columns are first hidden and read-only; only the columns named below are
                // shown, and only the check column can be edited.
                column.CellActivation = Activation.ActivateOnly;
            }
            ShowColumn(band, VALUE_COLUMN, "", 0);
            band.Columns[VALUE_COLUMN].Style = ColumnStyle.CheckBox;
            band.Columns[VALUE_COLUMN].CellActivation = Activation.AllowEdit;
            ShowColumn(band, "name", "Признак", 1);
            ShowColumn(band, "cnt", "Документов с признаком", 2);

            docSignsGrid.DataSource = data.Tables[DOC_SIGNS_TABLE];
            band = docSignsGrid.DisplayLayout.Bands[0];
            foreach (UltraGridColumn column in band.Columns)
                column.Hidden = true;
            ShowColumn(band, "link", "Документ", 0);
            ShowColumn(band, "name", "Признак", 1);
            ShowColumn(band, "date", "Дата", 2);
            ShowColumn(band, "users", "Пользователь", 3);
        }

        private static void ShowColumn(UltraGridBand band, string key, string caption, int position)
        {
            // Columns that the data does not contain are skipped without error.
            if (band.Columns.IndexOf(key) < 0)
                return;
            UltraGridColumn column = band.Columns[key];
            column.Hidden = false;
            column.Header.Caption = caption;
            column.Header.VisiblePosition = position;
        }

        /// <summary>
        /// Отметки признаков для сервиса: [код, "1" - установить, "0" - снять]; признаки, отметка
        /// которых не изменена, не передаются
        /// </summary>
        private string[][] GetChecks()
        {
            List<string[]> checks = new List<string[]>();
            foreach (DataRow row in m_signs.Rows)
            {
                // Rows the user did not touch, or left undetermined, are skipped.
                if (row.RowState != DataRowState.Modified || row[VALUE_COLUMN] == DBNull.Value)
                    continue;
                string state = (bool)row[VALUE_COLUMN] ? ALL : NONE;
                // A row toggled back to its original state is Modified but equal to the stored
                // code, so nothing is sent for it. For example, a sign held by only some documents
                // ("2") that the user ticks is sent as [code, "1"].
                if (state != row[CHECKED_COLUMN].ToString().Trim())
                    checks.Add(new[] { row["code"].ToString().Trim(), state });
            }
            return checks.ToArray();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited to the table; without this, the last click
            // could be missing from GetChecks.
            signsGrid.UpdateData();
            string[][] checks = GetChecks();
            if (checks.Length == 0)
            {
                // With no changes, the dialog closes with Cancel, so the caller never sees Yes.
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            ServerResult result = AnaliticSigns.SaveSigns(m_code, m_links, checks);
            // On a save error the dialog stays open, with the user's marks intact.
            if (CommonUtils.ShowErrMsg(result, "Ошибка сохранения аналитических признаков. "))
                return;
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void FormAnalitics_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void InitializeComponent()
        {
            signsGrid = new UltraGrid();
            docSignsLabel = new Label();
            docSignsGrid = new UltraGrid();
            saveButton = new Button();
            cancelButton = new Button();
            ((ISupportInitialize)signsGrid).BeginInit();
            ((ISupportInitialize)docSignsGrid).BeginInit();
            SuspendLayout();
            // 
            // signsGrid
            // 
            signsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            signsGrid.Bounds = new Rectangle(10, 10, 460, 140);
            signsGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            signsGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            signsGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            signsGrid.Name = "signsGrid";
            // 
            // docSignsLabel
            // 
            docSignsLabel.AutoSize = true;
            docSignsLabel.Location = new Point(10, 158);
            docSignsLabel.Name = "docSignsLabel";
            docSignsLabel.Text = "Признаки документов";
            // 
            // docSignsGrid
            // 
            docSignsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            docSignsGrid.Bounds = new Rectangle(10, 176, 460, 120);
            docSignsGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            docSignsGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            docSignsGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            docSignsGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            docSignsGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            docSignsGrid.Name = "docSignsGrid";
            // 
            // saveButton
            // 
            saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            saveButton.Bounds = new Rectangle(284, 306, 90, 24);
            saveButton.Name = "saveButton";
            saveButton.Text = "Сохранить";
            saveButton.Click += saveButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Bounds = new Rectangle(380, 306, 90, 24);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Закрыть";
            // 
            // FormAnalitics
            // 
            CancelButton = cancelButton;
            ClientSize = new Size(480, 340);
            Controls.AddRange(new Control[] { signsGrid, docSignsLabel, docSignsGrid, saveButton, cancelButton });
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAnalitics";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Аналитические признаки";
            Load += FormAnalitics_Load;
            FormClosing += FormAnalitics_FormClosing;
            ((ISupportInitialize)signsGrid).EndInit();
            ((ISupportInitialize)docSignsGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
