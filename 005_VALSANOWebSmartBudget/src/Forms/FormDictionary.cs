/*
 * Lets the user pick records from a Dictionary whose records are already loaded. On Load it
 * synchronously loads the dictionary schema if needed and binds the filtered table to the grid.
 * When marking is enabled, it adds and presets a checkbox column. It then titles or hides columns
 * using the schema's list columns and activates the preselected or first row. Choose turns either
 * the checked rows or the active row into the selection given to SetSelection and into the
 * ReturnLinks string, then closes with OK; Cancel leaves ReturnLinks empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Окно выбора из справочника: записи справочника (прошедшие отбор), выбор текущей записи или
    /// отметка нескольких записей (MarkerEnabled)
    /// </summary>
    public class FormDictionary : BoundsStorableForm
    {
        /// <summary>
        /// Supplied by the caller and never replaced; its MarkerEnabled and HandleDoubleClick flags
        /// decide how the choice is made.
        /// </summary>
        private readonly Dictionary m_dictionary;
        private DataTable m_table;
        /// <summary>
        /// Stays "" unless Choose completes.
        /// </summary>
        private string m_returnLinks = "";

        private UltraGrid ultraGrid;
        private Panel buttonsPanel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Окно выбора из справочника dictionary (записи должны быть загружены)
        /// </summary>
        public FormDictionary(Dictionary dictionary)
        {
            m_dictionary = dictionary;
            InitializeComponent();
            LoadBounds();
        }

        /// <summary>
        /// Выбранные записи: "линк=наименование" через запятую; "" - выбор отменен
        /// </summary>
        public string ReturnLinks
        {
            get { return m_returnLinks; }
        }

        private void FormDictionary_Load(object sender, EventArgs e)
        {
            // Схема справочника: заголовки колонок и наименование
            DocumentSchema schema = m_dictionary.Schema;
            // Loads synchronously only when there is no load result yet, the schema is cacheable
            // and has a code. Otherwise DocListColumns may be empty and the title loop below falls
            // back to raw keys.
            if (schema.LoadResult == null && schema.IsCacheable && !Misc.IsStringEmpty(schema.ObjectCode))
            {
                ObjectManager manager = ObjectManager.PrepareManager(schema);
                if (manager != null)
                    manager.Load();
            }
            Text = m_dictionary.Title;
            // A null filtered table becomes an empty one, so binding and the loops below still
            // run.
            m_table = m_dictionary.GetFilteredTable() ?? new DataTable();
            string linkColumn = Dictionary.GetLinkColumn(m_table);
            if (m_dictionary.MarkerEnabled)
            {
                // The checkbox column is inserted at ordinal 0 if missing. Each row's state comes
                // from IsPreselected with the trimmed link value, so with no link column every box
                // starts unchecked.
                if (!m_table.Columns.Contains(Dictionary.CHECKED_COLUMN))
                    m_table.Columns.Add(Dictionary.CHECKED_COLUMN, typeof(bool)).SetOrdinal(0);
                foreach (DataRow row in m_table.Rows)
                    row[Dictionary.CHECKED_COLUMN] = linkColumn.Length > 0 && m_dictionary.IsPreselected(row[linkColumn].ToString().Trim());
                // Accepting the preset values leaves the table with no pending changes before the
                // user edits it.
                m_table.AcceptChanges();
            }
            ultraGrid.DataSource = m_table;

            // Maps field name to title case-insensitively; when a field is described twice, the
            // first title wins.
            Dictionary<string, string> titles = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ColumnDescription column in m_dictionary.Schema.DocListColumns)
            {
                if (!Misc.IsStringEmpty(column.FieldData) && !titles.ContainsKey(column.FieldData))
                    titles.Add(column.FieldData, column.Title);
            }
            foreach (UltraGridColumn column in ultraGrid.DisplayLayout.Bands[0].Columns)
            {
                if (column.Key.Equals(Dictionary.CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                {
                    column.Header.Caption = "";
                    column.Style = ColumnStyle.CheckBox;
                    column.CellActivation = Activation.AllowEdit;
                    continue;
                }
                column.CellActivation = Activation.ActivateOnly;
                string title;
                // With titles, a column shows only if its key has a non-empty title: a key "name"
                // titled "Name" shows with that caption, and a key with no entry is hidden. With
                // no titles at all, every column shows except the link column.
                if (titles.Count > 0)
                {
                    column.Hidden = !titles.TryGetValue(column.Key, out title) || Misc.IsStringEmpty(title);
                    column.Header.Caption = title ?? column.Key;
                }
                else
                {
                    column.Hidden = column.Key.Equals(linkColumn, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            // Activates the preselected row by list index, or else the first row, so the OK button
            // has a row to choose.
            int preselected = m_dictionary.GetPreselectedRow(m_table);
            if (preselected >= 0)
                ultraGrid.ActiveRow = ultraGrid.Rows.GetRowWithListIndex(preselected);
            else if (ultraGrid.Rows.Count > 0)
                ultraGrid.ActiveRow = ultraGrid.Rows[0];
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Choose();
        }

        private void ultraGrid_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            // Double-click chooses only when the dictionary allows it and marking is off.
            if (!m_dictionary.HandleDoubleClick || m_dictionary.MarkerEnabled)
                return;
            Choose();
        }

        /// <summary>
        /// Выбор: отмеченные записи (при отметке) или текущая запись
        /// </summary>
        private void Choose()
        {
            // Commits a pending checkbox edit into m_table before the rows are read.
            ultraGrid.UpdateData();
            List<DataRow> rows = new List<DataRow>();
            if (m_dictionary.MarkerEnabled)
            {
                foreach (DataRow row in m_table.Rows)
                {
                    // Only cells holding true count; DBNull or any non-bool value counts as
                    // unchecked.
                    if (row[Dictionary.CHECKED_COLUMN] is bool && (bool)row[Dictionary.CHECKED_COLUMN])
                        rows.Add(row);
                }
            }
            else if (ultraGrid.ActiveRow != null && ultraGrid.ActiveRow.ListIndex >= 0)
            {
                rows.Add(m_table.Rows[ultraGrid.ActiveRow.ListIndex]);
            }
            // In marking mode an empty selection is accepted and still closes with OK; single mode
            // requires an active row.
            if (!m_dictionary.MarkerEnabled && rows.Count == 0)
            {
                MessageBox.Show("Выберите запись справочника.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            m_dictionary.SetSelection(rows.ToArray());

            List<string> links = new List<string>();
            // The link and name column lookups run only when the table has columns.
            if (m_table.Columns.Count > 0)
            {
                string linkColumn = Dictionary.GetLinkColumn(m_table);
                string nameColumn = Dictionary.GetNameColumn(m_table);
                // Each entry is "link=name" with both values trimmed, e.g. link " 17" and name
                // "Tax " give "17=Tax"; entries are joined with commas.
                foreach (DataRow row in rows)
                    links.Add(string.Format("{0}={1}", row[linkColumn].ToString().Trim(), row[nameColumn].ToString().Trim()));
            }
            m_returnLinks = string.Join(",", links.ToArray());
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FormDictionary_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void InitializeComponent()
        {
            ultraGrid = new UltraGrid();
            buttonsPanel = new Panel();
            okButton = new Button();
            cancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)ultraGrid).BeginInit();
            buttonsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // ultraGrid
            // 
            ultraGrid.Dock = DockStyle.Fill;
            ultraGrid.Name = "ultraGrid";
            ultraGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            ultraGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            ultraGrid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ultraGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ultraGrid.DoubleClickRow += ultraGrid_DoubleClickRow;
            // 
            // buttonsPanel
            // 
            buttonsPanel.Controls.Add(okButton);
            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.Size = new Size(500, 40);
            buttonsPanel.Name = "buttonsPanel";
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            okButton.Location = new Point(304, 8);
            okButton.Name = "okButton";
            okButton.Size = new Size(90, 24);
            okButton.Text = "Выбрать";
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(400, 8);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(90, 24);
            cancelButton.Text = "Отмена";
            // 
            // FormDictionary
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(500, 400);
            Controls.Add(ultraGrid);
            Controls.Add(buttonsPanel);
            MinimizeBox = false;
            Name = "FormDictionary";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += FormDictionary_Load;
            FormClosing += FormDictionary_FormClosing;
            ((System.ComponentModel.ISupportInitialize)ultraGrid).EndInit();
            buttonsPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
