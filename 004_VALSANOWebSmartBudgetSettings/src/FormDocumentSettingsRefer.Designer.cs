namespace VALSANO.Web.SmartBudget.Settings
{
    partial class FormDocumentSettingsRefer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsRefer_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsRefer_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsRefer_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.ImageList buttonsImageList;
        private System.Data.DataSet mainDataSet;
        private System.ComponentModel.BackgroundWorker bwGetData;
        private System.Windows.Forms.Panel FormDocumentSettingsRefer_Fill_Panel;
        private Infragistics.Win.Misc.UltraButton applyButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        private Infragistics.Win.Misc.UltraButton okButton;
        private Infragistics.Win.UltraWinGrid.UltraGrid dataGrid;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolBar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolBar");
            Infragistics.Win.UltraWinToolbars.ButtonTool saveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool galkaTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("galkaTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool unMarkTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("unMarkTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool sortTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("sortTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool totalTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("totalTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool searchTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("searchTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool quitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("quitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("unMarkTool");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("sortTool");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("totalTool");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("searchTool");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("quitTool");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("galkaTool");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("inverse");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("fromBegin");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("toEnd");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool21 = new Infragistics.Win.UltraWinToolbars.ButtonTool("beetweenChecked");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("inverse");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool23 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool24 = new Infragistics.Win.UltraWinToolbars.ButtonTool("fromBegin");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool25 = new Infragistics.Win.UltraWinToolbars.ButtonTool("toEnd");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool26 = new Infragistics.Win.UltraWinToolbars.ButtonTool("beetweenChecked");
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel uigroupStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel uigroupPeriod = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsRefer));
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.buttonsImageList = new System.Windows.Forms.ImageList(this.components);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.mainDataSet = new System.Data.DataSet();
            this.bwGetData = new System.ComponentModel.BackgroundWorker();
            this.dataGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.okButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.applyButton = new Infragistics.Win.Misc.UltraButton();
            this.FormDocumentSettingsRefer_Fill_Panel = new System.Windows.Forms.Panel();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.FormDocumentSettingsRefer_Fill_Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.toolbarsManager.ImageListSmall = this.buttonsImageList;
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.MenuAnimationStyle = Infragistics.Win.UltraWinToolbars.MenuAnimationStyle.Slide;
            this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.ShowQuickCustomizeButton = false;
            this.toolbarsManager.ShowShortcutsInToolTips = true;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.WindowsXP;
            mainToolBar.DockedColumn = 0;
            mainToolBar.DockedRow = 0;
            mainToolBar.FloatingLocation = new System.Drawing.Point(64, 160);
            mainToolBar.FloatingSize = new System.Drawing.Size(153, 46);
            galkaTool.InstanceProps.IsFirstInGroup = true;
            sortTool.InstanceProps.IsFirstInGroup = true;
            searchTool.InstanceProps.IsFirstInGroup = true;
            quitTool.InstanceProps.IsFirstInGroup = true;
            mainToolBar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            saveTool,
            galkaTool,
            unMarkTool,
            sortTool,
            totalTool,
            searchTool,
            quitTool});
            mainToolBar.Text = "mainToolBar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            mainToolBar});
            this.toolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.Image = "Save.ico";
            buttonTool11.SharedProps.AppearancesSmall.Appearance = appearance1;
            buttonTool11.SharedProps.Caption = "Сохранить";
            buttonTool11.SharedProps.ToolTipText = "Сохранить";
            appearance2.Image = "unmark.ico";
            buttonTool12.SharedProps.AppearancesSmall.Appearance = appearance2;
            buttonTool12.SharedProps.Caption = "Разметить все";
            buttonTool12.SharedProps.ToolTipText = "Разметить все";
            appearance3.Image = "sort.ico";
            buttonTool13.SharedProps.AppearancesSmall.Appearance = appearance3;
            buttonTool13.SharedProps.Caption = "Сортировка";
            buttonTool13.SharedProps.ToolTipText = "Сортировка";
            appearance4.Image = "total.ico";
            buttonTool14.SharedProps.AppearancesSmall.Appearance = appearance4;
            buttonTool14.SharedProps.Caption = "Итоги";
            buttonTool14.SharedProps.ToolTipText = "Итоги";
            appearance5.Image = "search.ico";
            buttonTool15.SharedProps.AppearancesSmall.Appearance = appearance5;
            buttonTool15.SharedProps.Caption = "Поиск";
            buttonTool15.SharedProps.ToolTipText = "Поиск";
            appearance6.Image = "exit.ico";
            buttonTool16.SharedProps.AppearancesSmall.Appearance = appearance6;
            buttonTool16.SharedProps.Caption = "Выход";
            buttonTool16.SharedProps.ToolTipText = "Выход";
            popupMenuTool2.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.None;
            appearance7.Image = "galka.ico";
            popupMenuTool2.SharedProps.AppearancesSmall.Appearance = appearance7;
            popupMenuTool2.SharedProps.Caption = "Инверсия";
            popupMenuTool2.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            popupMenuTool2.SharedProps.ToolTipText = "Инверсия";
            buttonTool18.InstanceProps.IsFirstInGroup = true;
            popupMenuTool2.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool17,
            buttonTool18,
            buttonTool19,
            buttonTool20,
            buttonTool21});
            buttonTool22.SharedProps.Caption = "Инверсия";
            buttonTool23.SharedProps.Caption = "Пометить все";
            buttonTool24.SharedProps.Caption = "С начала до текущей";
            buttonTool25.SharedProps.Caption = "С текущей до конца";
            buttonTool26.SharedProps.Caption = "Между отмеченными";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool11,
            buttonTool12,
            buttonTool13,
            buttonTool14,
            buttonTool15,
            buttonTool16,
            popupMenuTool2,
            buttonTool22,
            buttonTool23,
            buttonTool24,
            buttonTool25,
            buttonTool26});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // buttonsImageList
            // 
            this.buttonsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonsImageList.ImageStream")));
            this.buttonsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonsImageList.Images.SetKeyName(0, "Save.ico");
            this.buttonsImageList.Images.SetKeyName(1, "galka.ico");
            this.buttonsImageList.Images.SetKeyName(2, "unmark.ico");
            this.buttonsImageList.Images.SetKeyName(3, "sort.ico");
            this.buttonsImageList.Images.SetKeyName(4, "total.ico");
            this.buttonsImageList.Images.SetKeyName(5, "search.ico");
            this.buttonsImageList.Images.SetKeyName(6, "exit.ico");
            // 
            // _FormDocumentSettingsRefer_Toolbars_Dock_Area_Left
            // 
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.Name = "_FormDocumentSettingsRefer_Toolbars_Dock_Area_Left";
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 342);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsRefer_Toolbars_Dock_Area_Right
            // 
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(564, 28);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.Name = "_FormDocumentSettingsRefer_Toolbars_Dock_Area_Right";
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 342);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsRefer_Toolbars_Dock_Area_Top
            // 
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.Name = "_FormDocumentSettingsRefer_Toolbars_Dock_Area_Top";
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(564, 28);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom
            // 
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 370);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.Name = "_FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom";
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(564, 0);
            this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // mainDataSet
            // 
            this.mainDataSet.DataSetName = "NewDataSet";
            // 
            // bwGetData
            // 
            this.bwGetData.WorkerReportsProgress = true;
            this.bwGetData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetData_DoWork);
            this.bwGetData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetData_RunWorkerCompleted);
            // 
            // dataGrid
            // 
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance21.BackColor = System.Drawing.SystemColors.Window;
            appearance21.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.dataGrid.DisplayLayout.Appearance = appearance21;
            this.dataGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.dataGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.dataGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance22.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance22.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance22.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance22.BorderColor = System.Drawing.SystemColors.Window;
            this.dataGrid.DisplayLayout.GroupByBox.Appearance = appearance22;
            appearance23.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance23;
            this.dataGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance24.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance24.BackColor2 = System.Drawing.SystemColors.Control;
            appearance24.BackGradientStyle = Infragistics.Win.GradientStyle.ForwardDiagonal;
            appearance24.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance24;
            this.dataGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.dataGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance25.BackColor = System.Drawing.SystemColors.Window;
            appearance25.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid.DisplayLayout.Override.ActiveCellAppearance = appearance25;
            appearance26.BackColor = System.Drawing.SystemColors.Highlight;
            appearance26.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGrid.DisplayLayout.Override.ActiveRowAppearance = appearance26;
            this.dataGrid.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.dataGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.dataGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance27.BackColor = System.Drawing.SystemColors.Window;
            this.dataGrid.DisplayLayout.Override.CardAreaAppearance = appearance27;
            appearance28.BorderColor = System.Drawing.Color.Silver;
            appearance28.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.dataGrid.DisplayLayout.Override.CellAppearance = appearance28;
            this.dataGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.dataGrid.DisplayLayout.Override.CellPadding = 0;
            this.dataGrid.DisplayLayout.Override.ColumnAutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.SiblingRowsOnly;
            this.dataGrid.DisplayLayout.Override.ColumnSizingArea = Infragistics.Win.UltraWinGrid.ColumnSizingArea.EntireColumn;
            appearance29.BackColor = System.Drawing.SystemColors.Control;
            appearance29.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance29.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance29.BackGradientStyle = Infragistics.Win.GradientStyle.ForwardDiagonal;
            appearance29.BorderColor = System.Drawing.SystemColors.Window;
            this.dataGrid.DisplayLayout.Override.GroupByRowAppearance = appearance29;
            appearance30.TextHAlignAsString = "Left";
            this.dataGrid.DisplayLayout.Override.HeaderAppearance = appearance30;
            this.dataGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.dataGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance31.BackColor = System.Drawing.SystemColors.Window;
            appearance31.BorderColor = System.Drawing.Color.Silver;
            this.dataGrid.DisplayLayout.Override.RowAppearance = appearance31;
            this.dataGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance32.BackColor = System.Drawing.SystemColors.ControlLight;
            this.dataGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance32;
            this.dataGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.dataGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.dataGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.dataGrid.Location = new System.Drawing.Point(0, 3);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(561, 283);
            this.dataGrid.TabIndex = 0;
            this.dataGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.dataGrid_CellChange);
            this.dataGrid.Resize += new System.EventHandler(this.dataGrid_Resize);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.okButton.Location = new System.Drawing.Point(325, 292);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&ОК";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(406, 292);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "О&тмена";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.applyButton.Location = new System.Drawing.Point(487, 292);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 10;
            this.applyButton.Text = "&Применить";
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // FormDocumentSettingsRefer_Fill_Panel
            // 
            this.FormDocumentSettingsRefer_Fill_Panel.Controls.Add(this.statusBar);
            this.FormDocumentSettingsRefer_Fill_Panel.Controls.Add(this.applyButton);
            this.FormDocumentSettingsRefer_Fill_Panel.Controls.Add(this.cancelButton);
            this.FormDocumentSettingsRefer_Fill_Panel.Controls.Add(this.okButton);
            this.FormDocumentSettingsRefer_Fill_Panel.Controls.Add(this.dataGrid);
            this.FormDocumentSettingsRefer_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormDocumentSettingsRefer_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormDocumentSettingsRefer_Fill_Panel.Location = new System.Drawing.Point(0, 28);
            this.FormDocumentSettingsRefer_Fill_Panel.Name = "FormDocumentSettingsRefer_Fill_Panel";
            this.FormDocumentSettingsRefer_Fill_Panel.Size = new System.Drawing.Size(564, 342);
            this.FormDocumentSettingsRefer_Fill_Panel.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 319);
            this.statusBar.Name = "statusBar";
            uigroupStatus.Key = "status";
            uigroupStatus.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            uigroupStatus.WrapText = Infragistics.Win.DefaultableBoolean.False;
            ultraStatusPanel1.Key = "progress";
            ultraStatusPanel1.ProgressBarInfo.Label = "Кэширование";
            ultraStatusPanel1.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel1.ProgressBarInfo.Value = 50;
            ultraStatusPanel1.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            ultraStatusPanel1.Width = 300;
            uigroupPeriod.Key = "period";
            uigroupPeriod.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            uigroupPeriod.ToolTipText = "Расчетный период";
            uigroupPeriod.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            uigroupStatus,
            ultraStatusPanel1,
            uigroupPeriod});
            this.statusBar.Size = new System.Drawing.Size(564, 23);
            this.statusBar.TabIndex = 30;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.WindowsXP;
            // 
            // FormDocumentSettingsRefer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(564, 370);
            this.Controls.Add(this.FormDocumentSettingsRefer_Fill_Panel);
            this.Controls.Add(this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDocumentSettingsRefer_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(570, 402);
            this.Name = "FormDocumentSettingsRefer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка отбора";
            this.Load += new System.EventHandler(this.FormDocumentSettingsRefer_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsRefer_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.FormDocumentSettingsRefer_Fill_Panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
