/*
 * A Windows Forms window that shows an account's state in one of two modes, keyed by a link
 * string. On Load it picks a schema for the mode and downloads it in the background through
 * ObjectManager. When the schema arrives, an LsDocument is built, drawn into docPanel and filled,
 * and the grid is placed below the document's anchor point. The document's button events then
 * drive a chain: progress shows, the state is evaluated, and afterwards the grid is bound, saved
 * settings are applied and SUM_ columns are formatted. Toolbar buttons export to Excel, open the
 * movements dialog, save the grid settings or close the form. Closing cancels a load that is still
 * running and saves the window bounds.
 */
namespace VALSANO.Web.SmartBudget.Forms
{
    using Classes;
    using DocumentClasses;
    using Infragistics.Win;
    using Infragistics.Win.UltraWinGrid;
    using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
    using ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds;
    using Infragistics.Win.UltraWinMaskedEdit;
    using Infragistics.Win.UltraWinStatusBar;
    using Infragistics.Win.UltraWinToolbars;
    using Infragistics.Win.UltraWinTree;
    using Interfaces;
    using KSBase;
    using KSCommon;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Service;
    using Appearance = Infragistics.Win.Appearance;

    public class FormState : BoundsStorableForm
    {
        private IContainer components = null;
        internal UltraStatusBar statusBar;
        private UltraToolbarsManager ultraToolbarsManager;
        private UltraToolbarsDockArea _FormLsState_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FormLsState_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FormLsState_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FormLsState_Toolbars_Dock_Area_Bottom;
        private Panel docPanel;
        private UltraGrid ultraGrid;
        private Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter ultraGridExcelExporter;

        /// <summary>
        /// Worker of the pending schema load; SchemaRecievedHandler clears it, so FormClosing only
        /// cancels a load that has not finished.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        private StatusBarManager m_statusmanager;
        /// <summary>
        /// Stays null until the schema arrives; GridSettingsSaveCode, SumMoving and ExportExcel all
        /// check for that.
        /// </summary>
        private LsDocument m_document;
        private readonly string m_link;
        private readonly StateMode m_mode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            UltraStatusPanel panel1 = new UltraStatusPanel();
            UltraStatusPanel panel2 = new UltraStatusPanel();
            UltraStatusPanel panel3 = new UltraStatusPanel();
            UltraToolbar mainToolbar = new UltraToolbar("mainToolbar");
            ButtonTool tool1 = new ButtonTool("btExcel");
            ButtonTool tool2 = new ButtonTool("sum_moving");
            ButtonTool tool3 = new ButtonTool("settingsTool");
            ButtonTool tool4 = new ButtonTool("CLOSE");
            ButtonTool tool5 = new ButtonTool("CLOSE");
            Appearance appearance1 = new Appearance();
            ButtonTool tool6 = new ButtonTool("btExcel");
            Appearance appearance2 = new Appearance();
            ButtonTool tool7 = new ButtonTool("sum_moving");
            Appearance appearance3 = new Appearance();
            ButtonTool tool8 = new ButtonTool("settingsTool");
            Appearance appearance4 = new Appearance();
            Appearance appearance5 = new Appearance();
            Appearance appearance6 = new Appearance();
            Appearance appearance7 = new Appearance();
            Appearance appearance8 = new Appearance();
            Appearance appearance9 = new Appearance();
            Appearance appearance10 = new Appearance();
            Appearance appearance11 = new Appearance();
            Appearance appearance12 = new Appearance();
            Appearance appearance13 = new Appearance();
            Appearance appearance14 = new Appearance();
            Appearance appearance15 = new Appearance();
            Appearance appearance16 = new Appearance();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormState));
            this.statusBar = new UltraStatusBar();
            this.ultraToolbarsManager = new UltraToolbarsManager(this.components);
            this._FormLsState_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
            this._FormLsState_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
            this._FormLsState_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            this._FormLsState_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
            this.docPanel = new Panel();
            this.ultraGrid = new UltraGrid();
            this.ultraGridExcelExporter = new Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter(this.components);
            ((ISupportInitialize)this.ultraToolbarsManager).BeginInit();
            this.docPanel.SuspendLayout();
            ((ISupportInitialize)this.ultraGrid).BeginInit();
            base.SuspendLayout();
            this.statusBar.Location = new Point(0, 481);
            this.statusBar.Name = "statusBar";
            panel1.Key = "status";
            panel1.SizingMode = PanelSizingMode.Spring;
            panel2.Key = "progress";
            panel2.ProgressBarInfo.Maximum = 500;
            panel2.Style = PanelStyle.ControlContainer;
            panel2.Width = 300;
            panel3.Key = "period";
            panel3.SizingMode = PanelSizingMode.Spring;
            panel3.ToolTipText = "Расчетный период";
            panel3.WrapText = DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new UltraStatusPanel[] { panel1, panel2, panel3 });
            this.statusBar.Size = new Size(790, 23);
            this.statusBar.TabIndex = 6;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2003;
            this.ultraToolbarsManager.DesignerFlags = 1;
            this.ultraToolbarsManager.DockWithinContainer = this;
            this.ultraToolbarsManager.DockWithinContainerBaseType = typeof(BoundsStorableForm);
            this.ultraToolbarsManager.LockToolbars = true;
            this.ultraToolbarsManager.RuntimeCustomizationOptions = RuntimeCustomizationOptions.None;
            this.ultraToolbarsManager.ShowQuickCustomizeButton = false;
            this.ultraToolbarsManager.ShowShortcutsInToolTips = true;
            this.ultraToolbarsManager.Style = ToolbarStyle.Office2003;
            mainToolbar.DockedColumn = 0;
            mainToolbar.DockedRow = 0;
            tool3.InstanceProps.IsFirstInGroup = true;
            tool4.InstanceProps.IsFirstInGroup = true;
            mainToolbar.NonInheritedTools.AddRange(new ToolBase[] { tool1, tool2, tool3, tool4 });
            mainToolbar.Settings.AllowCustomize = DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockBottom = DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockLeft = DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockRight = DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockTop = DefaultableBoolean.False;
            mainToolbar.Settings.AllowFloating = DefaultableBoolean.False;
            mainToolbar.Settings.AllowHiding = DefaultableBoolean.False;
            mainToolbar.Text = "mainToolbar";
            this.ultraToolbarsManager.Toolbars.AddRange(new UltraToolbar[] { mainToolbar });
            this.ultraToolbarsManager.ToolbarSettings.AllowCustomize = DefaultableBoolean.False;
            this.ultraToolbarsManager.ToolbarSettings.AllowHiding = DefaultableBoolean.False;
            appearance1.Image = Properties.Resources.exit;
            tool5.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            tool5.SharedPropsInternal.Caption = "Закрыть";
            appearance2.Image = resources.GetObject("appearance14.Image");
            tool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            tool6.SharedPropsInternal.Caption = "Вывести в Excel";
            appearance3.Image = resources.GetObject("appearance25.Image");
            tool7.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
            tool7.SharedPropsInternal.Caption = "Движения по счету";
            appearance4.Image = Properties.Resources.save_grid;
            tool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance4;
            tool8.SharedPropsInternal.Caption = "Сохранить настройки списка";
            this.ultraToolbarsManager.Tools.AddRange(new ToolBase[] { tool5, tool6, tool7, tool8 });
            this.ultraToolbarsManager.ToolClick += new ToolClickEventHandler(this.ultraToolbarsManager_ToolClick);
            this._FormLsState_Toolbars_Dock_Area_Left.AccessibleRole = AccessibleRole.Grouping;
            this._FormLsState_Toolbars_Dock_Area_Left.BackColor = Color.FromArgb(229, 229, 215);
            this._FormLsState_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
            this._FormLsState_Toolbars_Dock_Area_Left.ForeColor = SystemColors.ControlText;
            this._FormLsState_Toolbars_Dock_Area_Left.Location = new Point(0, 53);
            this._FormLsState_Toolbars_Dock_Area_Left.Name = "_FormLsState_Toolbars_Dock_Area_Left";
            this._FormLsState_Toolbars_Dock_Area_Left.Size = new Size(0, 428);
            this._FormLsState_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager;
            this._FormLsState_Toolbars_Dock_Area_Right.AccessibleRole = AccessibleRole.Grouping;
            this._FormLsState_Toolbars_Dock_Area_Right.BackColor = Color.FromArgb(229, 229, 215);
            this._FormLsState_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
            this._FormLsState_Toolbars_Dock_Area_Right.ForeColor = SystemColors.ControlText;
            this._FormLsState_Toolbars_Dock_Area_Right.Location = new Point(790, 53);
            this._FormLsState_Toolbars_Dock_Area_Right.Name = "_FormLsState_Toolbars_Dock_Area_Right";
            this._FormLsState_Toolbars_Dock_Area_Right.Size = new Size(0, 428);
            this._FormLsState_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager;
            this._FormLsState_Toolbars_Dock_Area_Top.AccessibleRole = AccessibleRole.Grouping;
            this._FormLsState_Toolbars_Dock_Area_Top.BackColor = Color.FromArgb(229, 229, 215);
            this._FormLsState_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            this._FormLsState_Toolbars_Dock_Area_Top.ForeColor = SystemColors.ControlText;
            this._FormLsState_Toolbars_Dock_Area_Top.Location = new Point(0, 0);
            this._FormLsState_Toolbars_Dock_Area_Top.Name = "_FormLsState_Toolbars_Dock_Area_Top";
            this._FormLsState_Toolbars_Dock_Area_Top.Size = new Size(790, 53);
            this._FormLsState_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager;
            this._FormLsState_Toolbars_Dock_Area_Bottom.AccessibleRole = AccessibleRole.Grouping;
            this._FormLsState_Toolbars_Dock_Area_Bottom.BackColor = Color.FromArgb(229, 229, 215);
            this._FormLsState_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
            this._FormLsState_Toolbars_Dock_Area_Bottom.ForeColor = SystemColors.ControlText;
            this._FormLsState_Toolbars_Dock_Area_Bottom.Location = new Point(0, 481);
            this._FormLsState_Toolbars_Dock_Area_Bottom.Name = "_FormLsState_Toolbars_Dock_Area_Bottom";
            this._FormLsState_Toolbars_Dock_Area_Bottom.Size = new Size(790, 0);
            this._FormLsState_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager;
            this.docPanel.Controls.Add(this.ultraGrid);
            this.docPanel.Dock = DockStyle.Fill;
            this.docPanel.Location = new Point(0, 53);
            this.docPanel.Name = "docPanel";
            this.docPanel.Size = new Size(790, 428);
            this.docPanel.TabIndex = 13;
            this.ultraGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            appearance5.BackColor = SystemColors.Window;
            appearance5.BorderColor = SystemColors.InactiveCaption;
            this.ultraGrid.DisplayLayout.Appearance = appearance5;
            this.ultraGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            this.ultraGrid.DisplayLayout.BorderStyle = UIElementBorderStyle.Solid;
            this.ultraGrid.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            appearance6.BackColor = SystemColors.ActiveBorder;
            appearance6.BackColor2 = SystemColors.ControlDark;
            appearance6.BackGradientStyle = GradientStyle.Vertical;
            appearance6.BorderColor = SystemColors.Window;
            this.ultraGrid.DisplayLayout.GroupByBox.Appearance = appearance6;
            appearance7.ForeColor = SystemColors.GrayText;
            this.ultraGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance7;
            this.ultraGrid.DisplayLayout.GroupByBox.BorderStyle = UIElementBorderStyle.Solid;
            appearance8.BackColor = SystemColors.ControlLightLight;
            appearance8.BackColor2 = SystemColors.Control;
            appearance8.BackGradientStyle = GradientStyle.Horizontal;
            appearance8.ForeColor = SystemColors.GrayText;
            this.ultraGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance8;
            this.ultraGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance9.BackColor = SystemColors.Window;
            appearance9.ForeColor = SystemColors.ControlText;
            this.ultraGrid.DisplayLayout.Override.ActiveCellAppearance = appearance9;
            appearance10.BackColor = SystemColors.Highlight;
            appearance10.ForeColor = SystemColors.HighlightText;
            this.ultraGrid.DisplayLayout.Override.ActiveRowAppearance = appearance10;
            this.ultraGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ultraGrid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.Override.AllowRowSummaries = AllowRowSummaries.BasedOnDataType;
            this.ultraGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            this.ultraGrid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            appearance11.BackColor = SystemColors.Window;
            this.ultraGrid.DisplayLayout.Override.CardAreaAppearance = appearance11;
            appearance12.BorderColor = Color.Silver;
            appearance12.TextTrimming = TextTrimming.EllipsisCharacter;
            this.ultraGrid.DisplayLayout.Override.CellAppearance = appearance12;
            this.ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.ultraGrid.DisplayLayout.Override.CellPadding = 0;
            appearance13.BackColor = SystemColors.Control;
            appearance13.BackColor2 = SystemColors.ControlDark;
            appearance13.BackGradientAlignment = GradientAlignment.Element;
            appearance13.BackGradientStyle = GradientStyle.Horizontal;
            appearance13.BorderColor = SystemColors.Window;
            this.ultraGrid.DisplayLayout.Override.GroupByRowAppearance = appearance13;
            appearance14.TextHAlignAsString = "Left";
            this.ultraGrid.DisplayLayout.Override.HeaderAppearance = appearance14;
            this.ultraGrid.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            this.ultraGrid.DisplayLayout.Override.HeaderStyle = HeaderStyle.XPThemed;
            appearance15.BackColor = SystemColors.Window;
            appearance15.BorderColor = Color.Silver;
            this.ultraGrid.DisplayLayout.Override.RowAppearance = appearance15;
            this.ultraGrid.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            appearance16.BackColor = SystemColors.ControlLight;
            this.ultraGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance16;
            this.ultraGrid.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToFill;
            this.ultraGrid.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.ultraGrid.DisplayLayout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
            this.ultraGrid.Location = new Point(12, 92);
            this.ultraGrid.Name = "ultraGrid";
            this.ultraGrid.Size = new Size(766, 338);
            this.ultraGrid.TabIndex = 9;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(790, 504);
            base.Controls.Add(this.docPanel);
            base.Controls.Add(this._FormLsState_Toolbars_Dock_Area_Left);
            base.Controls.Add(this._FormLsState_Toolbars_Dock_Area_Right);
            base.Controls.Add(this._FormLsState_Toolbars_Dock_Area_Top);
            base.Controls.Add(this._FormLsState_Toolbars_Dock_Area_Bottom);
            base.Controls.Add(this.statusBar);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "FormState";
            this.Text = "Состояние лицевого счета";
            base.Load += new EventHandler(this.FormState_Load);
            base.FormClosing += new FormClosingEventHandler(this.FormState_FormClosing);
            ((ISupportInitialize)this.ultraToolbarsManager).EndInit();
            this.docPanel.ResumeLayout(false);
            ((ISupportInitialize)this.ultraGrid).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Key for saved grid layouts, made of the schema's object code and the link joined by an
        /// underscore, e.g. code "LS" and link "42" give "LS_42"; before the document exists it is
        /// the empty string.
        /// </summary>
        private string GridSettingsSaveCode
        {
            get
            {
                return m_document == null ? "" : string.Format("{0}_{1}", m_document.Schema.ObjectCode, m_link);
            }
        }

        /// <summary>
        /// Mode and link are only stored here; they are first used when the Load event fires.
        /// </summary>
        public FormState(string link, StateMode mode)
        {
            InitializeComponent();
            LoadPosition();

            GridUtilities.LocalizeUltraGridStrings();

            m_mode = mode;
            m_link = link;
        }

        private void FormState_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug(string.Format("Открытие формы в режиме {0}.", m_mode));
            
            m_statusmanager = new StatusBarManager(statusBar);

            // схема формы
            ObjectManager manager = null;
            // Only LsState and BoState create a manager; any other mode returns early, leaving an
            // empty form with no progress shown.
            switch (m_mode)
            {
                case StateMode.LsState:
                    var lsStateSchema = new StateSchema();
                    manager = ObjectManager.PrepareManager(lsStateSchema);
                    break;

                case StateMode.BoState:
                    var boSchema = new BoSchema();
                    manager = ObjectManager.PrepareManager(boSchema);
                    break;
            }

            if (manager == null)
            {
                return;
            }

            manager.ForceDownload = true;
            // The grid stays hidden until SchemaRecievedHandler has moved it to its final place.
            ultraGrid.Visible = false;

            // The handler is attached before LoadAsync starts the worker, which is kept so closing
            // can cancel it.
            manager.Loaded += SchemaRecievedHandler;
            m_currentWorker = manager.LoadAsync();

            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Загрузка формы");
        }

        private void SchemaRecievedHandler(ILoadResult result, object e)
        {
            m_currentWorker = null;

            m_statusmanager.ShowProgress = false;
            // A true result from ShowErrMsg is treated as a failure: the form closes and nothing
            // is built.
            if (CommonUtils.ShowErrMsg(result, "Ошибка загрузки схемы документа. "))
            {
                Close();
                return;
            }
            
            var schema = (DocumentSchema) result;

            // Отображение названия лицевого счета в заголовке формы
            Text = schema.ObjectName;

            // Guarantees the first values table has a row to fill; AcceptChanges makes the added
            // blank row count as unchanged.
            if (schema.DocumentValues.Tables[0].Rows.Count == 0)
            {
                schema.DocumentValues.Tables[0].Rows.Add(schema.DocumentValues.Tables[0].NewRow());
                schema.DocumentValues.Tables[0].AcceptChanges();
            }

            m_document = new LsDocument(schema, m_link);

            // Init, Draw and FillDocument run in this order, and InitForm comes after Draw because
            // it needs the anchor point of the drawn layout.
            m_document.Init();
            m_document.Draw(docPanel);
            m_document.FillDocument();
            
            m_document.BeforeButtonAction += document_OnBeforeButtonAction;
            m_document.ButtonAction += document_OnButtonAction;
            m_document.AfterEvaluateState += document_OnAfterEvaluate;

            InitForm(m_document.GetAnchorPoint());

            ultraGrid.Visible = true;
            LoadBounds();
        }

        /// <summary>
        /// First step of the button chain: shows progress until document_OnAfterEvaluate hides it.
        /// </summary>
        private void document_OnBeforeButtonAction(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Вычисление");
        }

        private void document_OnButtonAction(object sender, EventArgs e)
        {
            m_document.EvaluateState();
        }

        private void document_OnAfterEvaluate(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = false;
            // The grid is bound first, then saved settings are applied to the bound columns, then
            // InitGrid formats them; a settings failure is only logged and formatting still runs.
            m_document.BindGrid(ultraGrid);
            
            try
            {
                GridSettings.LoadGridSettings(ultraGrid, GridSettingsSaveCode);
            }
            catch (Exception exception)
            {
                ClientLogger.Error("Ошибка загрузки настроек грида. ", exception);
            }

            InitGrid();
        }

        private void InitGrid()
        {
            try
            {
                foreach (UltraGridBand ultraGridBand in ultraGrid.DisplayLayout.Bands)
                {
                    foreach (UltraGridColumn col in ultraGridBand.Columns)
                    {
                        // The prefix is matched without regard to case, so "Sum_Debit" is treated
                        // as a money column.
                        if (col.Key.StartsWith("SUM_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            col.Style = ColumnStyle.Double;
                            col.FormatInfo = NumberFormatInfo.CurrentInfo;
                            col.Format = "n";
                            col.MaskInput = @"-nnn,nnn,nnn,nnn.nn";
                            col.MaskClipMode = MaskMode.Raw;
                            col.MaskDataMode = MaskMode.Raw;
                            col.MaskDisplayMode = MaskMode.Raw;
                            col.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

                            // A sum total is added for each matched column; the format
                            // "{0:##,##0.00#}" shows 1234.5 as 1,234.50.
                            SummarySettings totalSummary = ultraGridBand.Summaries.Add(SummaryType.Sum, col, SummaryPosition.UseSummaryPositionColumn);
                            totalSummary.DisplayFormat = "{0:##,##0.00#}";
                            totalSummary.Appearance.TextHAlign = Infragistics.Win.HAlign.Right;

                            // Negatives are detected from the displayed text: any top-level row
                            // whose trimmed cell text starts with "-" gets red text.
                            foreach (UltraGridRow row in ultraGrid.Rows)
                            {
                                // раскрашиваем отрицательные суммы в красный
                                if (row.Cells[col].Text.Trim().StartsWith("-"))
                                {
                                    row.Cells[col].Appearance.ForeColor = Color.Red;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while formatting is logged, and the grid stays as it was bound.
                ClientLogger.Error("Ошибка настройки грида. ", ex);
            }
        }

        private void InitForm(Point anchorPoint)
        {
            // перемещаем грид на его законное место (относительно проперти якорей в данном случае)
            ultraGrid.Left = 6;
            // Example: anchor Y 100, grid height 338, status bar 23 give grid Top 105 and panel
            // height 105 + 338 + 5 + 23 = 471.
            ultraGrid.Width = Width - 18;
            ultraGrid.Top = anchorPoint.Y + 5;
            docPanel.Height = ultraGrid.Top + ultraGrid.Height + 5 + statusBar.Height ;
            // растягиваем вниз
            ultraGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

            // делаем строки полосатыми
            ultraGrid.DisplayLayout.Override.RowAlternateAppearance.BackColor = Color.FromArgb(0xDC, 0xFF, 0xDC);
        }

        private void FormState_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel is requested only while the worker is still busy; the bounds are saved in
            // every case.
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                m_currentWorker.CancelAsync();
            }
            SaveBounds();
        }

        private void ultraToolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Keys are compared in lower case, so tools registered as "CLOSE" or "btExcel" match
            // these labels.
            switch (e.Tool.Key.ToLower())
            {
                case "sum_moving":
                    SumMoving();
                    break;
                case "btexcel":
                    ExportExcel();
                    break;
                case "close":
                    Close();
                    break;
                case "settingstool":
                    // сохраняем настройки грида
                    try
                    {
                        // The confirmation appears only when saving succeeds; a failure is only
                        // logged, with no message to the user.
                        GridSettings.SaveGridSettings(ultraGrid, GridSettingsSaveCode);
                        MessageBox.Show("Настройки списка сохранены.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка сохранения настроек грида. ", ex);
                    }
                    break;
            }
        }

        private void SumMoving()
        {
            if (m_document == null)
            {
                return;
            }
            // In BoState mode the dialog gets the document's own Link; in other modes it gets the
            // link the form was opened with.
            FormSumMoving form = m_mode == StateMode.BoState ? new FormSumMoving(m_document, m_document.Link) : new FormSumMoving(m_document, m_link);
            form.ShowDialog();
        }

        private void ExportExcel()
        {
            if (m_document == null)
            {
                return;
            }
            m_document.ExportExcel(ultraGrid);
        }
    }
}
