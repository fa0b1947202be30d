/*
 * Shows a document's extra fields in a two-column grid where they can be edited, writes the edits
 * back into the document, and caches the grid in an XML file so that later forms can autofill from
 * it. The constructor checks the document and builds the cache path. Load fetches the schema in
 * the background through ObjectManager. The completion handler then builds an UltraDataSource with
 * one row per schema control whose field exists in the document, and tags each row with its
 * DataCoordinates. Save and Fill both rely on that row layout. m_currentWorker is shared between
 * loading, the error close path and FormClosing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using VALSANO.Web.SmartBudget.Classes;

using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using System.IO;

using Infragistics.Win.UltraWinDataSource;
using KSPrimary = VALSANO.Web.SmartBudget.KSPrimary;

using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormAdditionalEntries : BoundsStorableForm
    {
        /// <summary>
        /// Hidden grid column that marks each row. It holds "DATE" when the document column is
        /// DateTime and an empty string otherwise, because the value column's editor style must be
        /// chosen per cell rather than per column.
        /// </summary>
        private const string CELL_DATA_TYPE = "CELL_DATA_TYPE";

        /// <summary>
        /// Holds the pending schema load or the close job so FormClosing can cancel it; each
        /// completion handler resets it to null.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        private readonly Document m_document;
        private readonly StatusBarManager m_statusmanager;
        private readonly string m_cachedDataPath;

        public FormAdditionalEntries(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document", "Не инициализирован документ.");
            }

            InitializeComponent();
            m_document = document;
            // With AdditionalEntriesPath "dir" and ObjectCode "42" on Windows, this gives
            // "dir\42_additional_data.xml". Every document with the same object code shares one
            // autofill file.
            m_cachedDataPath = string.Format("{0}{1}{2}_additional_data.xml",
                                             Mapper.AdditionalEntriesPath, Path.DirectorySeparatorChar, m_document.Schema.ObjectCode);

            m_statusmanager = new StatusBarManager(statusBar, null);
            LoadBounds();
        }

        private void FormAdditionalEntries_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Показываем форму доп. реквизитов.");

            ObjectManager manager =
                ObjectManager.PrepareManager(new AddtitionalEntriesShema());

            // A null manager is passed straight to the completion handler with null arguments,
            // which takes its error branch and closes the form.
            if (manager == null)
            {
                additionalEntriesSchema_Completed(null, null);
                return;
            }

            m_statusmanager.ShowProgress = true;
            manager.Loaded += additionalEntriesSchema_Completed;
            // The Loaded handler is attached before LoadAsync starts, so the completion is
            // delivered to additionalEntriesSchema_Completed.
            m_currentWorker = manager.LoadAsync();

            m_statusmanager.StartProgress("Получение схемы", false);
        }

        void additionalEntriesSchema_Completed(ILoadResult managable, object result)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;

            AddtitionalEntriesShema schema = managable as AddtitionalEntriesShema;

            // Any missing piece (result, loader, or a loader of the wrong type) is treated as
            // failure.
            if (result == null || managable == null || schema == null)
            {
                ClientLogger.Error("Не инициализирована схема доп реквизитов. Закрываем форму. ");
                MessageBox.Show("Не удалось получить схему дополнительных реквизитов.", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The form is closed through an empty background job whose completion calls Close,
                // instead of calling Close inside this handler, which can run from within Load.
                m_currentWorker = Utils.StartToWork(form_workHandler, form_completeHandler, null);
                return;
            }

            ClientLogger.Debug("Схема доп. реквизитов загружена.");

            UltraDataSource dataSource = new UltraDataSource();
            UltraDataColumn uc;
            // Columns follow the schema order. Later code reads index 0 as the label and index 1
            // as the value, so the schema must list the label column first and the value column
            // second. Columns whose FieldData is "prop" are read-only.
            foreach (ColumnDescription column in schema.DocListColumns)
            {
                uc = dataSource.Band.Columns.Add(column.Title);
                if (KSPrimary.Misc.IsStringsEqual(column.FieldData, "prop"))
                {
                    uc.ReadOnly = Infragistics.Win.DefaultableBoolean.True;
                }
            }
            dataSource.Band.Columns.Add(CELL_DATA_TYPE);


            foreach (ColumnDescription column in schema.ControlsList)
            {
                // Controls whose field is missing from the document table get no row;
                // GetDataCoordinates logs them and returns null.
                DataCoordinates dc = GetDataCoordinates(column.FieldData);
                if (dc != null)
                {
                    UltraDataRow uRow = dataSource.Rows.Add();
                    uRow[0] = column.Title;
                    object data = m_document.GetValue(dc);
                    uRow[CELL_DATA_TYPE] = "";
                    // For a DateTime column, a value that parses is shown as a short date string
                    // and one that does not parse is kept raw. The row is marked "DATE" either
                    // way.
                    if (m_document.GetColumnType(dc).Name.Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DateTime dt;
                        if (!KSPrimary.Misc.IsStringEmpty(data) && CommonUtils.TryParseDate(data.ToString(), out dt))
                        {
                            data = dt.ToShortDateString();
                        }
                        uRow[CELL_DATA_TYPE] = "DATE";
                    }
                    uRow[1] = data;
                    // SaveAdditionalEntries reads this tag to know where each edited value goes.
                    uRow.Tag = dc;
                }
            }
            ultraGrid.DataSource = dataSource;

            ultraGrid.DisplayLayout.Bands[0].Columns[CELL_DATA_TYPE].Hidden = true;

            foreach (UltraGridRow row in ultraGrid.Rows)
            {

                if ((row.Cells[CELL_DATA_TYPE].Value).ToString().Equals("DATE", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Setting the style on the cell, not the column, lets date and text rows share
                    // the value column.
                    row.Cells[1].Style = ColumnStyle.Date;
                }
            }
        }

        private static void form_workHandler(object sender, DoWorkEventArgs e)
        {

        }

        private void form_completeHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            Close();
        }
        /// <summary>
        /// Returns coordinates only when the name is a column of the table returned by
        /// GetDataTableCopy(1), using that table's name. A fresh copy is requested on every call.
        /// </summary>
        private DataCoordinates GetDataCoordinates(string columnName)
        {

            DataTable table = m_document.GetDataTableCopy(1);
            if (table != null && table.Columns.IndexOf(columnName) >= 0)
            {

                return new DataCoordinates(table.TableName, columnName);
            }
            ClientLogger.Error(string.Format("Колонка {0} не найдена", columnName));
            return null;
        }

        private void FormAdditionalEntries_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                // Cancels any pending load or close job before the window goes, then stores the
                // window bounds.
                m_currentWorker.CancelAsync();
            }

            SaveBounds();
        }

        private void SaveAdditionalEntries()
        {
            // Commits the cell being edited into the data source so the loop below sees it.
            ultraGrid.UpdateData();
            foreach (Infragistics.Win.UltraWinDataSource.UltraDataRow row in ((UltraDataSource)ultraGrid.DataSource).Rows)
            {
                DataCoordinates dc = row.Tag as DataCoordinates;
                object value = row[1];
                // An empty date is skipped, so the document keeps its earlier value. An unparsable
                // date stops the whole save with a warning: rows already processed stay written to
                // the document, no XML is written and the form stays open.
                if (m_document.GetColumnType(dc).Name.Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (KSPrimary.Misc.IsStringEmpty(value.ToString()))
                    {
                        continue;
                    }
                    DateTime dt;
                    if (CommonUtils.TryParseDate(value.ToString(), out dt))
                    {
                        value = dt;
                    }
                    else
                    {
                        MessageBox.Show("Некорректное значение введенной даты. Дата должна быть в формате: дд.мм.гггг",
                                        "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }                    
                }

                m_document.SetValue(dc, value);

            }

            // A failure writing the cache is only logged, and the form still closes.
            try
            {
                Directory.CreateDirectory(Mapper.AdditionalEntriesPath);
                ((UltraDataSource) ultraGrid.DataSource).SaveAsXml(m_cachedDataPath);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения дополнительных реквизитов", ex);
            }
            Close();
        }

        private void ubClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void toolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // These keys match the ButtonTool keys set in InitializeComponent.
            switch (e.Tool.Key)
            {
                case "ButtonToolSave":
                    SaveAdditionalEntries();
                    break;
                case "ButtonToolExit":
                    Close();
                    break;
                case "fillButton":
                    FillEntries();
                    break;
            }
        }
        private void FillEntries()
        {
            // Autofill only changes grid cells; nothing reaches the document until Save is used.
            if (!File.Exists(m_cachedDataPath))
            {
                MessageBox.Show("Нет данных для автозаполнения", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                UltraDataSource source = new UltraDataSource();
                source.LoadFromXml(m_cachedDataPath);

                foreach (UltraDataRow row in source.Rows)
                {
                    string rowDescription = row[0].ToString();
                    foreach (UltraGridRow gridRow in ultraGrid.Rows)
                    {
                        // Rows are matched by label, ignoring case under the current culture.
                        // Cached labels with no matching grid row are ignored, and every grid row
                        // with a matching label receives the value as a string.
                        if (string.Equals(gridRow.Cells[0].Text, rowDescription, StringComparison.CurrentCultureIgnoreCase))
                        {
                            gridRow.Cells[1].Value = row[1].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки данных", ex);
                MessageBox.Show("Ошибка загрузки данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void ubSave_Click(object sender, EventArgs e)
        {
            SaveAdditionalEntries();
        }
    }
}
