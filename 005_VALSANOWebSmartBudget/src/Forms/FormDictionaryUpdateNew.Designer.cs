namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormDictionaryUpdateNew : VALSANO.Web.SmartBudget.Classes.BoundsStorableForm
    {
        #region Windows Form Designer generated code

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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDictionaryUpdateNew));
            Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool selectAllTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("selectAllTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool unselectAllTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("unselectAllTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool refreshTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool selectAllToolRoot = new Infragistics.Win.UltraWinToolbars.ButtonTool("selectAllTool");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool unselectAllToolRoot = new Infragistics.Win.UltraWinToolbars.ButtonTool("unselectAllTool");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool refreshToolRoot = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool exitToolRoot = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            this.ilNodes = new System.Windows.Forms.ImageList(this.components);
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.cacheGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.FormDictionaryUpdateNew_Fill_Panel = new System.Windows.Forms.Panel();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cacheGrid)).BeginInit();
            this.FormDictionaryUpdateNew_Fill_Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilNodes
            // 
            this.ilNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilNodes.ImageStream")));
            this.ilNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.ilNodes.Images.SetKeyName(0, "dictionary.gif");
            this.ilNodes.Images.SetKeyName(1, "dictionarymodified.gif");
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.toolbarsManager.LockToolbars = true;
            mainToolbar.DockedColumn = 0;
            mainToolbar.DockedRow = 0;
            refreshTool.InstanceProps.IsFirstInGroup = true;
            exitTool.InstanceProps.IsFirstInGroup = true;
            mainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            selectAllTool,
            unselectAllTool,
            refreshTool,
            exitTool});
            mainToolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Text = "mainToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            mainToolbar});
            appearance16.Image = global::VALSANO.Web.SmartBudget.Forms.Properties.Resources.galka;
            selectAllToolRoot.SharedPropsInternal.AppearancesSmall.Appearance = appearance16;
            selectAllToolRoot.SharedPropsInternal.Caption = "Выделить все";
            appearance1.Image = global::VALSANO.Web.SmartBudget.Forms.Properties.Resources.unmark;
            unselectAllToolRoot.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            unselectAllToolRoot.SharedPropsInternal.Caption = "Снять выделение";
            appearance7.Image = ((object)(resources.GetObject("appearance15.Image")));
            refreshToolRoot.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
            refreshToolRoot.SharedPropsInternal.Caption = "Обновить";
            appearance8.Image = global::VALSANO.Web.SmartBudget.Forms.Properties.Resources.exit;
            exitToolRoot.SharedPropsInternal.AppearancesSmall.Appearance = appearance8;
            exitToolRoot.SharedPropsInternal.Caption = "Выход";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            selectAllToolRoot,
            unselectAllToolRoot,
            refreshToolRoot,
            exitToolRoot});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // _FormDictionaryUpdateNew_Toolbars_Dock_Area_Left
            // 
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 27);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.Name = "_FormDictionaryUpdateNew_Toolbars_Dock_Area_Left";
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 408);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDictionaryUpdateNew_Toolbars_Dock_Area_Right
            // 
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(712, 27);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.Name = "_FormDictionaryUpdateNew_Toolbars_Dock_Area_Right";
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 408);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDictionaryUpdateNew_Toolbars_Dock_Area_Top
            // 
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.Name = "_FormDictionaryUpdateNew_Toolbars_Dock_Area_Top";
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(712, 27);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom
            // 
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 435);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.Name = "_FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom";
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(712, 0);
            this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // cacheGrid
            // 
            appearance26.BackColor = System.Drawing.SystemColors.Window;
            appearance26.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.cacheGrid.DisplayLayout.Appearance = appearance26;
            this.cacheGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.cacheGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.cacheGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance24.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance24.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance24.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance24.BorderColor = System.Drawing.SystemColors.Window;
            this.cacheGrid.DisplayLayout.GroupByBox.Appearance = appearance24;
            appearance25.ForeColor = System.Drawing.SystemColors.GrayText;
            this.cacheGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance25;
            this.cacheGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance17.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance17.BackColor2 = System.Drawing.SystemColors.Control;
            appearance17.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance17.ForeColor = System.Drawing.SystemColors.GrayText;
            this.cacheGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance17;
            this.cacheGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.cacheGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance15.BackColor = System.Drawing.SystemColors.Window;
            appearance15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cacheGrid.DisplayLayout.Override.ActiveCellAppearance = appearance15;
            appearance27.BackColor = System.Drawing.SystemColors.Highlight;
            appearance27.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.cacheGrid.DisplayLayout.Override.ActiveRowAppearance = appearance27;
            this.cacheGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.cacheGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance9.BackColor = System.Drawing.SystemColors.Window;
            this.cacheGrid.DisplayLayout.Override.CardAreaAppearance = appearance9;
            appearance18.BorderColor = System.Drawing.Color.Silver;
            appearance18.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.cacheGrid.DisplayLayout.Override.CellAppearance = appearance18;
            this.cacheGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.cacheGrid.DisplayLayout.Override.CellPadding = 0;
            appearance31.BackColor = System.Drawing.SystemColors.Control;
            appearance31.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance31.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance31.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance31.BorderColor = System.Drawing.SystemColors.Window;
            this.cacheGrid.DisplayLayout.Override.GroupByRowAppearance = appearance31;
            appearance33.TextHAlignAsString = "Left";
            this.cacheGrid.DisplayLayout.Override.HeaderAppearance = appearance33;
            this.cacheGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.cacheGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance32.BackColor = System.Drawing.SystemColors.Window;
            appearance32.BorderColor = System.Drawing.Color.Silver;
            this.cacheGrid.DisplayLayout.Override.RowAppearance = appearance32;
            this.cacheGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance35.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cacheGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance35;
            this.cacheGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.cacheGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cacheGrid.Location = new System.Drawing.Point(0, 0);
            this.cacheGrid.Name = "cacheGrid";
            this.cacheGrid.Size = new System.Drawing.Size(712, 408);
            this.cacheGrid.TabIndex = 1;
            this.cacheGrid.Text = "ultraGrid1";
            this.cacheGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.cacheGrid_CellChange);
            // 
            // FormDictionaryUpdateNew_Fill_Panel
            // 
            this.FormDictionaryUpdateNew_Fill_Panel.Controls.Add(this.cacheGrid);
            this.FormDictionaryUpdateNew_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormDictionaryUpdateNew_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormDictionaryUpdateNew_Fill_Panel.Location = new System.Drawing.Point(0, 27);
            this.FormDictionaryUpdateNew_Fill_Panel.Name = "FormDictionaryUpdateNew_Fill_Panel";
            this.FormDictionaryUpdateNew_Fill_Panel.Size = new System.Drawing.Size(712, 408);
            this.FormDictionaryUpdateNew_Fill_Panel.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 435);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = status_column;
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel1.Width = 200;
            ultraStatusPanel1.WrapText = Infragistics.Win.DefaultableBoolean.False;
            ultraStatusPanel2.Key = "progress";
            ultraStatusPanel2.ProgressBarInfo.Label = "Загрузка дерева";
            ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel2.ProgressBarInfo.Value = 20;
            ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ExtendedProgressBar;
            ultraStatusPanel2.Text = "Кэширование";
            ultraStatusPanel2.ToolTipText = "Кэширование данных...";
            ultraStatusPanel2.Width = 200;
            ultraStatusPanel3.Key = "period";
            ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel3.ToolTipText = "Расчетный период";
            ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.statusBar.Size = new System.Drawing.Size(712, 23);
            this.statusBar.TabIndex = 5;
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // FormDictionaryUpdateNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(712, 458);
            this.Controls.Add(this.FormDictionaryUpdateNew_Fill_Panel);
            this.Controls.Add(this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormDictionaryUpdateNew";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Обновление справочников в кэше";
            this.Load += new System.EventHandler(this.FormDictionaryUpdate_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDictionaryUpdateNew_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cacheGrid)).EndInit();
            this.FormDictionaryUpdateNew_Fill_Panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList ilNodes;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDictionaryUpdateNew_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDictionaryUpdateNew_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDictionaryUpdateNew_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDictionaryUpdateNew_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.Panel FormDictionaryUpdateNew_Fill_Panel;
        private Infragistics.Win.UltraWinGrid.UltraGrid cacheGrid;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
    }
}
