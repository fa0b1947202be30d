/*
 * Shows the budget-obligation state form and calculates it on request. On Load it fetches the
 * document schema in the background. When that load finishes, schema_Loaded builds the BoDocument,
 * draws its fields into docPanel and starts a second background load for the toolbar. Any
 * ControlButton in the panel calls Evaluate, whose BeforeEvaluate and AfterEvaluate events switch
 * status progress on and off and rebind the result grid with per-column sums. Toolbar clicks run
 * plugins whose named arguments resolve to the grid, the schema code, the document or the export
 * header. m_document exists only after the schema load, so handlers that need it check first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Исполнение бюджетных обязательств: поля документа состояния БО (BoDocumentSchema: счет,
    /// дата, кнопка расчета), грид рассчитанного состояния (BoDocument.Evaluate) и панель
    /// инструментов схемы с сервера. Аргументы плагинов панели: GRID, CODE, EXPORT_DATA (дата,
    /// счет, организация для выгрузки в Excel), DOCUMENT, ARGS, FORM.
    /// </summary>
    public class FormBo : BoundsStorableForm
    {
        #region Константы

        /// <summary>
        /// Control codes that GetExportData matches case-insensitively against ObjCode to find the
        /// account and corr fields; DATE_TYPE is matched against a control's AspType instead.
        /// </summary>
        private const string ACCOUNT_COLUMN = "column_doc_bo_exec_account";
        private const string CORR_COLUMN = "column_doc_bo_exec_corr";
        private const string DATE_TYPE = "webdatechooser";

        #endregion

        /// <summary>
        /// Created with the form; after loading, its name, code and ControlsList feed the document,
        /// the caption and the plugin arguments.
        /// </summary>
        private readonly BoDocumentSchema m_schema = new BoDocumentSchema();
        /// <summary>
        /// Null until schema_Loaded runs; utm_ToolClick and GetExportData rely on that to ignore
        /// early requests.
        /// </summary>
        private BoDocument m_document;
        private StatusBarManager m_statusmanager;
        /// <summary>
        /// Holds the running schema load so FormBo_FormClosing can cancel it; schema_Loaded clears
        /// it once the load reports back.
        /// </summary>
        private BackgroundWorker m_worker;

        private IContainer components;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private UltraToolbarsManager utm;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Top;
        private Panel docPanel;
        private UltraGrid ultraGrid;

        public FormBo()
        {
            InitializeComponent();
            // Paired with SaveBounds in FormBo_FormClosing.
            LoadBounds();
            GridUtilities.LocalizeUltraGridStrings();
        }

        #region Загрузка

        private void FormBo_Load(object sender, EventArgs e)
        {
            // Created at Load rather than in the constructor; every later handler, including
            // schema_Loaded, uses it.
            m_statusmanager = new StatusBarManager(statusBar);
            ObjectManager manager = ObjectManager.PrepareManager(m_schema);
            // A null manager is reported as no server connection and no saved schema copy, and the
            // form closes at once.
            if (manager == null)
            {
                MessageBox.Show("Нет соединения с сервером, сохраненной копии схемы документа нет.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }
            // The handler is attached before LoadAsync starts, so the completion cannot be missed.
            manager.Loaded += schema_Loaded;
            m_worker = manager.LoadAsync();
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Загрузка формы", false);
        }

        private void schema_Loaded(ILoadResult obj, object sender)
        {
            // The load has finished, so the reference is dropped and FormClosing will not try to
            // cancel a completed worker.
            m_worker = null;
            // The load can end after the user has closed the form; nothing below may touch
            // disposed controls.
            if (IsDisposed)
                return;
            m_statusmanager.ShowProgress = false;
            // ShowErrMsg returns true when it has reported a schema error; the form then closes
            // without drawing anything.
            if (CommonUtils.ShowErrMsg(m_schema, "Ошибка загрузки схемы документа. "))
            {
                Close();
                return;
            }
            Text = m_schema.ObjectName;
            // Init, Draw and FillDocument run in this order, and the Evaluate events are hooked
            // only after the fields hold their values.
            m_document = new BoDocument(m_schema);
            m_document.Init();
            m_document.Draw(docPanel, true);
            m_document.FillDocument();
            m_document.BeforeEvaluate += document_BeforeEvaluate;
            m_document.AfterEvaluate += document_AfterEvaluate;
            // Every ControlButton drawn into docPanel triggers Evaluate, not only a single
            // calculate button.
            foreach (ControlButton button in CommonUtils.GetControls<ControlButton>(docPanel.Controls))
                button.ButtonAction += button_ButtonAction;

            // The toolbar is requested only now because its code comes from the loaded schema; if
            // no loader can be prepared, the form stays without a toolbar and shows no message.
            ToolBarManager toolManager = ToolBarManager.PrepareToolBarManager(m_schema.ObjectCode, false, "");
            ObjectManager toolbarLoader = ObjectManager.PrepareManager(toolManager);
            if (toolbarLoader != null)
            {
                toolbarLoader.Loaded += toolBar_Loaded;
                toolbarLoader.LoadAsync();
            }
        }

        private void toolBar_Loaded(ILoadResult obj, object sender)
        {
            ToolBarManager toolManager = obj as ToolBarManager;
            // A load error is reported but leaves the form open; a null or wrongly typed result is
            // skipped silently.
            if (IsDisposed || toolManager == null || CommonUtils.ShowErrMsg(toolManager, "Ошибка загрузки панели инструментов. "))
                return;
            toolManager.BuildToolBar(utm, 0);
        }

        private void FormBo_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only requests a stop, so a load that completes anyway still reaches
            // schema_Loaded, which then returns on IsDisposed.
            if (m_worker != null && m_worker.IsBusy)
                m_worker.CancelAsync();
            SaveBounds();
        }

        #endregion

        #region Расчет

        private void button_ButtonAction(object sender, EventArgs e)
        {
            // Starts the calculation; progress and the grid update arrive through the
            // BeforeEvaluate and AfterEvaluate handlers.
            m_document.Evaluate();
        }

        private void document_BeforeEvaluate(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Вычисление");
        }

        private void document_AfterEvaluate(object sender, EventArgs e)
        {
            // Evaluation may end after the form was closed.
            if (IsDisposed)
                return;
            m_statusmanager.ShowProgress = false;
            // Formatting follows the bind because it is applied to the columns the new binding
            // produced.
            m_document.BindGrid(ultraGrid);
            UltraGridBand band = ultraGrid.DisplayLayout.Bands[0];
            foreach (UltraGridColumn column in band.Columns)
            {
                // Only visible decimal columns get right alignment and a sum row. For example, a
                // total of 1234567.5 is shown as 1,234,567.50 in a culture with comma grouping.
                if (column.Hidden || column.DataType != typeof(decimal))
                    continue;
                column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                SummarySettings total = band.Summaries.Add(SummaryType.Sum, column, SummaryPosition.UseSummaryPositionColumn);
                total.DisplayFormat = "{0:##,##0.00#}";
            }
        }

        #endregion

        #region Аргументы плагинов

        /// <summary>
        /// Аргумент плагина по имени
        /// </summary>
        private object ArgumentResolver(string arg, string pressedToolKey, string[] args)
        {
            // Names are trimmed and upper-cased, so " grid" and "Grid" both give the grid;
            // EXPORT_DATA is rebuilt on every request.
            switch (arg.Trim().ToUpperInvariant())
            {
                case "GRID":
                    return ultraGrid;
                case "CODE":
                    return m_schema.ObjectCode;
                case "EXPORT_DATA":
                    return GetExportData();
                case "DOCUMENT":
                    return m_document;
                case "ARGS":
                    return args;
                case "FORM":
                    return this;
            }
            // An unknown name is logged and the plugin receives null rather than an exception.
            ClientLogger.Error(string.Format("Неизвестный аргумент плагина исполнения БО [{0}]", arg));
            return null;
        }

        /// <summary>
        /// Заголовок выгрузки: дата, счет и организация документа
        /// </summary>
        private string[] GetExportData()
        {
            // Slots are [0] date, [1] account and [2] corr. A slot whose control is not in the
            // schema stays "", and all three stay "" before the document exists.
            string[] data = { "", "", "" };
            if (m_document == null)
                return data;
            foreach (ColumnDescription column in m_schema.ControlsList)
            {
                DataCoordinates coord = new DataCoordinates(column.Alias, column.FieldData);
                // The date is found by control type, the account and corr by control code; if
                // several date controls exist, the last one in ControlsList wins.
                if (column.AspType.Equals(DATE_TYPE, StringComparison.InvariantCultureIgnoreCase))
                    data[0] = m_document.GetText(coord);
                else if (column.ObjCode.Equals(ACCOUNT_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                    data[1] = m_document.GetText(coord);
                else if (column.ObjCode.Equals(CORR_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                    data[2] = m_document.GetText(coord);
            }
            return data;
        }

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Clicks before the schema load has created the document are ignored.
            if (m_document == null)
                return;
            Utils.ExecutePlugin(utm, e.Tool.Key, ArgumentResolver);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            utm = new UltraToolbarsManager(components);
            Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            docPanel = new Panel();
            ultraGrid = new UltraGrid();
            ((ISupportInitialize)utm).BeginInit();
            ((ISupportInitialize)ultraGrid).BeginInit();
            SuspendLayout();
            // 
            // statusBar
            // 
            statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            statusPanel.Width = 200;
            progressPanel.Key = "progress";
            progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            progressPanel.Width = 200;
            statusBar.Panels.AddRange(new[] { statusPanel, progressPanel });
            statusBar.Size = new Size(760, 23);
            statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // utm
            // 
            utm.DockWithinContainer = this;
            utm.LockToolbars = true;
            utm.ShowQuickCustomizeButton = false;
            utm.Style = ToolbarStyle.Office2003;
            utm.ToolClick += utm_ToolClick;
            // 
            // Toolbars_Dock_Area_Top
            // 
            Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            Toolbars_Dock_Area_Top.Name = "Toolbars_Dock_Area_Top";
            Toolbars_Dock_Area_Top.ToolbarsManager = utm;
            // 
            // docPanel
            // 
            docPanel.Dock = DockStyle.Top;
            docPanel.Name = "docPanel";
            docPanel.Size = new Size(760, 100);
            // 
            // ultraGrid
            // 
            ultraGrid.Dock = DockStyle.Fill;
            ultraGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ultraGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            ultraGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ultraGrid.Name = "ultraGrid";
            // 
            // FormBo
            // 
            ClientSize = new Size(760, 460);
            Controls.Add(ultraGrid);
            Controls.Add(docPanel);
            Controls.Add(Toolbars_Dock_Area_Top);
            Controls.Add(statusBar);
            Name = "FormBo";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Исполнение бюджетных обязательств";
            Load += FormBo_Load;
            FormClosing += FormBo_FormClosing;
            ((ISupportInitialize)utm).EndInit();
            ((ISupportInitialize)ultraGrid).EndInit();
            ResumeLayout(false);
        }
    }
}
