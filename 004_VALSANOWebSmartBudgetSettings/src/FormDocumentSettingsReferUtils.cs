/*
 * Runs a fixed-size dialog in one of three modes over a list of column descriptors and, for
 * totals, a list of body rows. In sort mode the user cycles each column's sort state and reorders
 * the columns. In total mode the body rows are grouped by the chosen columns and shown with
 * per-group counts, subtotal rows and a grand total. In search mode the user edits conditions for
 * each field and sets the search options. InitMode fixes the mode during construction, and the
 * Load handler then fills the grid for that mode. Every choice is written back into the descriptor
 * arrays exposed through OperParams, and the settings tool lets total mode pass temporarily
 * through the sort view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Derives from BoundsStorableForm; the constructor calls LoadBounds and the closing handler
    /// calls SaveBounds.
    /// </summary>
    public class FormDocumentSettingsReferUtils : BoundsStorableForm
    {
       #region КомпонентыФормы

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer container, which owns the toolbar manager and both image lists,
        /// and then lets the base form release itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

         /// <summary>
         /// Builds the designer layout. The toolbar tool keys (upButton, downButton, undoButton,
         /// printTool, refreshTool, settingsTool) are the keys ultraToolbarsManager_ToolClick
         /// switches on. The two panels are shown or hidden by InitMode, and one DataSet holds
         /// sortTable, totalTable and searchTable for both grids. All four radio buttons and the
         /// full compare check share straightRadio_Click. The search, select and exit buttons share
         /// searchButton_Click. gridImageList keys are a state name plus ".ico".
         /// </summary>
         private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("sortToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("upButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("downButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("undoButton");
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("totalToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("settingsTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Сброс настроек");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("upButton");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("downButton");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("undoButton");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("settingsTool");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Сброс настроек");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsReferUtils));
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("searchTable", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("fieldName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("operName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("fieldValue");
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand2 = new Infragistics.Win.UltraWinGrid.UltraGridBand("sortTable", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sort");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("columnName", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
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
            this.ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.searchPanel = new System.Windows.Forms.Panel();
            this.searchGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.allDataSet = new System.Data.DataSet();
            this.dataTable1 = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataTable2 = new System.Data.DataTable();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataTable3 = new System.Data.DataTable();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.fullCompareCheck = new System.Windows.Forms.CheckBox();
            this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
            this.fromCurrentRadio = new System.Windows.Forms.RadioButton();
            this.fromBeginRadio = new System.Windows.Forms.RadioButton();
            this.directionGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.backRadio = new System.Windows.Forms.RadioButton();
            this.straightRadio = new System.Windows.Forms.RadioButton();
            this.searchButton = new Infragistics.Win.Misc.UltraButton();
            this.selectButton = new Infragistics.Win.Misc.UltraButton();
            this.resetButton = new Infragistics.Win.Misc.UltraButton();
            this.exitButton = new Infragistics.Win.Misc.UltraButton();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager)).BeginInit();
            this.searchPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.allDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
            this.ultraGroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.directionGroupBox)).BeginInit();
            this.directionGroupBox.SuspendLayout();
            this.sortTotalPanel = new System.Windows.Forms.Panel();
            this.sortTotalGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.quitButton = new Infragistics.Win.Misc.UltraButton();
            this.execButton = new Infragistics.Win.Misc.UltraButton();
            this.gridImageList = new System.Windows.Forms.ImageList(this.components);
            this.sortTotalPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sortTotalGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraToolbarsManager
            // 
            this.ultraToolbarsManager.DesignerFlags = 1;
            this.ultraToolbarsManager.DockWithinContainer = this;
            this.ultraToolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.ultraToolbarsManager.ImageListSmall = this.imageList;
            this.ultraToolbarsManager.LockToolbars = true;
            this.ultraToolbarsManager.MenuAnimationStyle = Infragistics.Win.UltraWinToolbars.MenuAnimationStyle.Fade;
            this.ultraToolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.ultraToolbarsManager.ShowFullMenusDelay = 500;
            this.ultraToolbarsManager.ShowQuickCustomizeButton = false;
            this.ultraToolbarsManager.ShowShortcutsInToolTips = true;
            this.ultraToolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            buttonTool3.InstanceProps.IsFirstInGroup = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3});
            ultraToolbar1.Text = "sortToolbar";
            ultraToolbar2.DockedColumn = 1;
            ultraToolbar2.DockedRow = 0;
            buttonTool5.InstanceProps.IsFirstInGroup = true;
            ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7});
            ultraToolbar2.Text = "totalToolbar";
            this.ultraToolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1,
            ultraToolbar2});
            this.ultraToolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.ultraToolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.ultraToolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.Image = "Up.ico";
            buttonTool10.SharedProps.AppearancesSmall.Appearance = appearance1;
            buttonTool10.SharedProps.Caption = "Переместить вверх";
            buttonTool10.SharedProps.ToolTipText = "Переместить вверх";
            appearance2.Image = "Down.ico";
            buttonTool11.SharedProps.AppearancesSmall.Appearance = appearance2;
            buttonTool11.SharedProps.Caption = "Переместить вниз";
            buttonTool11.SharedProps.ToolTipText = "Переместить вниз";
            appearance3.Image = "Undo.ico";
            buttonTool12.SharedProps.AppearancesSmall.Appearance = appearance3;
            buttonTool12.SharedProps.Caption = "Сброс настроек";
            buttonTool12.SharedProps.ToolTipText = "Сброс настроек";
            appearance4.Image = "Print.ico";
            buttonTool13.SharedProps.AppearancesSmall.Appearance = appearance4;
            buttonTool13.SharedProps.Caption = "Печать";
            buttonTool13.SharedProps.ToolTipText = "Печать";
            appearance5.Image = "refresh.ico";
            buttonTool14.SharedProps.AppearancesSmall.Appearance = appearance5;
            buttonTool14.SharedProps.Caption = "Обновить";
            buttonTool14.SharedProps.ToolTipText = "Обновить";
            appearance6.Image = "settings.gif";
            buttonTool15.SharedProps.AppearancesSmall.Appearance = appearance6;
            buttonTool15.SharedProps.Caption = "Настройка итогов";
            buttonTool15.SharedProps.ToolTipText = "Настройка итогов";
            appearance7.Image = "Undo.ico";
            buttonTool16.SharedProps.AppearancesSmall.Appearance = appearance7;
            buttonTool16.SharedProps.ToolTipText = "Сброс настроек";
            this.ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool10,
            buttonTool11,
            buttonTool12,
            buttonTool13,
            buttonTool14,
            buttonTool15,
            buttonTool16});
            this.ultraToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager_ToolClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Up.ico");
            this.imageList.Images.SetKeyName(1, "Down.ico");
            this.imageList.Images.SetKeyName(2, "Undo.ico");
            this.imageList.Images.SetKeyName(3, "Empty.ico");
            this.imageList.Images.SetKeyName(4, "Print.ico");
            this.imageList.Images.SetKeyName(5, "refresh.ico");
            this.imageList.Images.SetKeyName(6, "settings.gif");
            // 
            // _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left
            // 
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.Name = "_FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left";
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 432);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager;
            // 
            // _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right
            // 
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(485, 28);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.Name = "_FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right";
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 432);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager;
            // 
            // _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top
            // 
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.Name = "_FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top";
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(485, 28);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager;
            // 
            // _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom
            // 
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 460);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.Name = "_FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom";
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(485, 0);
            this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager;
            // 
            // searchPanel
            // 
            this.searchPanel.Controls.Add(this.searchGrid);
            this.searchPanel.Controls.Add(this.fullCompareCheck);
            this.searchPanel.Controls.Add(this.ultraGroupBox2);
            this.searchPanel.Controls.Add(this.directionGroupBox);
            this.searchPanel.Controls.Add(this.searchButton);
            this.searchPanel.Controls.Add(this.selectButton);
            this.searchPanel.Controls.Add(this.resetButton);
            this.searchPanel.Controls.Add(this.exitButton);
            this.searchPanel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.searchPanel.Location = new System.Drawing.Point(0, 218);
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.Size = new System.Drawing.Size(481, 243);
            this.searchPanel.TabIndex = 7;
            // 
            // searchGrid
            // 
            this.searchGrid.DataMember = "searchTable";
            this.searchGrid.DataSource = this.allDataSet;
            appearance9.BackColor = System.Drawing.SystemColors.Window;
            appearance9.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.searchGrid.DisplayLayout.Appearance = appearance9;
            ultraGridColumn1.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn1.AutoSizeEdit = Infragistics.Win.DefaultableBoolean.False;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.URL;
            ultraGridColumn2.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn3.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3});
            this.searchGrid.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.searchGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.searchGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance10.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance10.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance10.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance10.BorderColor = System.Drawing.SystemColors.Window;
            this.searchGrid.DisplayLayout.GroupByBox.Appearance = appearance10;
            appearance11.ForeColor = System.Drawing.SystemColors.GrayText;
            this.searchGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance11;
            this.searchGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance12.BackColor2 = System.Drawing.SystemColors.Control;
            appearance12.BackGradientStyle = Infragistics.Win.GradientStyle.VerticalBump;
            appearance12.ForeColor = System.Drawing.SystemColors.GrayText;
            this.searchGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance12;
            this.searchGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.searchGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance13.BackColor = System.Drawing.SystemColors.Window;
            appearance13.ForeColor = System.Drawing.SystemColors.ControlText;
            this.searchGrid.DisplayLayout.Override.ActiveCellAppearance = appearance13;
            appearance14.BackColor = System.Drawing.SystemColors.Highlight;
            appearance14.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.searchGrid.DisplayLayout.Override.ActiveRowAppearance = appearance14;
            this.searchGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.searchGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinBand;
            this.searchGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.WithinBand;
            this.searchGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.searchGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.searchGrid.DisplayLayout.Override.AllowGroupMoving = Infragistics.Win.UltraWinGrid.AllowGroupMoving.WithinGroup;
            this.searchGrid.DisplayLayout.Override.AllowGroupSwapping = Infragistics.Win.UltraWinGrid.AllowGroupSwapping.WithinGroup;
            this.searchGrid.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.searchGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            this.searchGrid.DisplayLayout.Override.AllowRowSummaries = Infragistics.Win.UltraWinGrid.AllowRowSummaries.False;
            this.searchGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            this.searchGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.searchGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance15.BackColor = System.Drawing.SystemColors.Window;
            this.searchGrid.DisplayLayout.Override.CardAreaAppearance = appearance15;
            appearance16.BorderColor = System.Drawing.Color.Silver;
            appearance16.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.searchGrid.DisplayLayout.Override.CellAppearance = appearance16;
            this.searchGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            this.searchGrid.DisplayLayout.Override.CellPadding = 0;
            appearance17.BackColor = System.Drawing.SystemColors.Control;
            appearance17.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance17.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance17.BackGradientStyle = Infragistics.Win.GradientStyle.VerticalBump;
            appearance17.BorderColor = System.Drawing.SystemColors.Window;
            this.searchGrid.DisplayLayout.Override.GroupByRowAppearance = appearance17;
            appearance18.TextHAlignAsString = "Left";
            this.searchGrid.DisplayLayout.Override.HeaderAppearance = appearance18;
            this.searchGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.searchGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance19.BackColor = System.Drawing.SystemColors.Window;
            appearance19.BorderColor = System.Drawing.Color.Silver;
            this.searchGrid.DisplayLayout.Override.RowAppearance = appearance19;
            this.searchGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            appearance20.BackColor = System.Drawing.SystemColors.ControlLight;
            this.searchGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance20;
            this.searchGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.searchGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.searchGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.searchGrid.Location = new System.Drawing.Point(0, 0);
            this.searchGrid.Name = "searchGrid";
            this.searchGrid.Size = new System.Drawing.Size(331, 204);
            this.searchGrid.TabIndex = 10;
            this.searchGrid.AfterExitEditMode += new System.EventHandler(this.searchGrid_AfterExitEditMode);
            // 
            // allDataSet
            // 
            this.allDataSet.DataSetName = "NewDataSet";
            this.allDataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTable1,
            this.dataTable2,
            this.dataTable3});
            // 
            // dataTable1
            // 
            this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2});
            this.dataTable1.TableName = "sortTable";
            // 
            // dataColumn1
            // 
            this.dataColumn1.Caption = "";
            this.dataColumn1.ColumnName = "sort";
            this.dataColumn1.DataType = typeof(object);
            // 
            // dataColumn2
            // 
            this.dataColumn2.Caption = "Название столбца";
            this.dataColumn2.ColumnName = "columnName";
            // 
            // dataTable2
            // 
            this.dataTable2.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn6});
            this.dataTable2.TableName = "totalTable";
            // 
            // dataColumn6
            // 
            this.dataColumn6.ColumnName = "Column1";
            this.dataColumn6.DataType = typeof(object);
            // 
            // dataTable3
            // 
            this.dataTable3.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn3,
            this.dataColumn7,
            this.dataColumn8});
            this.dataTable3.TableName = "searchTable";
            // 
            // dataColumn3
            // 
            this.dataColumn3.Caption = "Поле";
            this.dataColumn3.ColumnName = "fieldName";
            // 
            // dataColumn7
            // 
            this.dataColumn7.Caption = "Операция";
            this.dataColumn7.ColumnName = "operName";
            // 
            // dataColumn8
            // 
            this.dataColumn8.Caption = "Значение";
            this.dataColumn8.ColumnName = "fieldValue";
            // 
            // fullCompareCheck
            // 
            this.fullCompareCheck.AutoSize = true;
            this.fullCompareCheck.Location = new System.Drawing.Point(338, 134);
            this.fullCompareCheck.Name = "fullCompareCheck";
            this.fullCompareCheck.Size = new System.Drawing.Size(136, 17);
            this.fullCompareCheck.TabIndex = 8;
            this.fullCompareCheck.Text = "Полное соответствие";
            this.fullCompareCheck.UseVisualStyleBackColor = true;
            this.fullCompareCheck.Click += new System.EventHandler(this.straightRadio_Click);
            // 
            // ultraGroupBox2
            // 
            this.ultraGroupBox2.Controls.Add(this.fromCurrentRadio);
            this.ultraGroupBox2.Controls.Add(this.fromBeginRadio);
            this.ultraGroupBox2.Location = new System.Drawing.Point(337, 65);
            this.ultraGroupBox2.Name = "ultraGroupBox2";
            this.ultraGroupBox2.Size = new System.Drawing.Size(131, 62);
            this.ultraGroupBox2.TabIndex = 7;
            this.ultraGroupBox2.Text = "Поиск";
            // 
            // fromCurrentRadio
            // 
            this.fromCurrentRadio.AutoSize = true;
            this.fromCurrentRadio.Location = new System.Drawing.Point(6, 39);
            this.fromCurrentRadio.Name = "fromCurrentRadio";
            this.fromCurrentRadio.Size = new System.Drawing.Size(123, 17);
            this.fromCurrentRadio.TabIndex = 1;
            this.fromCurrentRadio.TabStop = true;
            this.fromCurrentRadio.Text = "С текущей позиции";
            this.fromCurrentRadio.UseVisualStyleBackColor = true;
            this.fromCurrentRadio.Click += new System.EventHandler(this.straightRadio_Click);
            // 
            // fromBeginRadio
            // 
            this.fromBeginRadio.AutoSize = true;
            this.fromBeginRadio.Location = new System.Drawing.Point(6, 19);
            this.fromBeginRadio.Name = "fromBeginRadio";
            this.fromBeginRadio.Size = new System.Drawing.Size(70, 17);
            this.fromBeginRadio.TabIndex = 0;
            this.fromBeginRadio.TabStop = true;
            this.fromBeginRadio.Text = "С начала";
            this.fromBeginRadio.UseVisualStyleBackColor = true;
            this.fromBeginRadio.Click += new System.EventHandler(this.straightRadio_Click);
            // 
            // directionGroupBox
            // 
            this.directionGroupBox.Controls.Add(this.backRadio);
            this.directionGroupBox.Controls.Add(this.straightRadio);
            this.directionGroupBox.Location = new System.Drawing.Point(337, 3);
            this.directionGroupBox.Name = "directionGroupBox";
            this.directionGroupBox.Size = new System.Drawing.Size(131, 58);
            this.directionGroupBox.TabIndex = 6;
            this.directionGroupBox.Text = "Направление";
            // 
            // backRadio
            // 
            this.backRadio.AutoSize = true;
            this.backRadio.Location = new System.Drawing.Point(6, 38);
            this.backRadio.Name = "backRadio";
            this.backRadio.Size = new System.Drawing.Size(57, 17);
            this.backRadio.TabIndex = 1;
            this.backRadio.TabStop = true;
            this.backRadio.Text = "Назад";
            this.backRadio.UseVisualStyleBackColor = true;
            this.backRadio.Click += new System.EventHandler(this.straightRadio_Click);
            // 
            // straightRadio
            // 
            this.straightRadio.AutoSize = true;
            this.straightRadio.Location = new System.Drawing.Point(6, 18);
            this.straightRadio.Name = "straightRadio";
            this.straightRadio.Size = new System.Drawing.Size(62, 17);
            this.straightRadio.TabIndex = 0;
            this.straightRadio.TabStop = true;
            this.straightRadio.Text = "Вперед";
            this.straightRadio.UseVisualStyleBackColor = true;
            this.straightRadio.Click += new System.EventHandler(this.straightRadio_Click);
            // 
            // searchButton
            // 
            this.searchButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.searchButton.Location = new System.Drawing.Point(384, 157);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.TabIndex = 5;
            this.searchButton.Text = "&Поиск";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // selectButton
            // 
            this.selectButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.selectButton.Location = new System.Drawing.Point(384, 183);
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new System.Drawing.Size(75, 23);
            this.selectButton.TabIndex = 4;
            this.selectButton.Text = "&Выделить";
            this.selectButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.resetButton.Location = new System.Drawing.Point(12, 210);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 23);
            this.resetButton.TabIndex = 3;
            this.resetButton.Text = "&Сброс";
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // exitButton
            // 
            this.exitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.exitButton.Location = new System.Drawing.Point(384, 210);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 2;
            this.exitButton.Text = "В&ыход";
            this.exitButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // dataColumn4
            // 
            this.dataColumn4.Caption = "Операция";
            this.dataColumn4.ColumnName = "operName";
            // 
            // dataColumn5
            // 
            this.dataColumn5.Caption = "Значение";
            this.dataColumn5.ColumnName = "searchValue";
            // 
            // sortTotalPanel
            // 
            this.sortTotalPanel.Controls.Add(this.sortTotalGrid);
            this.sortTotalPanel.Controls.Add(this.quitButton);
            this.sortTotalPanel.Controls.Add(this.execButton);
            this.sortTotalPanel.Location = new System.Drawing.Point(0, 23);
            this.sortTotalPanel.Name = "sortTotalPanel";
            this.sortTotalPanel.Size = new System.Drawing.Size(485, 194);
            this.sortTotalPanel.TabIndex = 8;
            // 
            // sortTotalGrid
            // 
            this.sortTotalGrid.DataSource = this.allDataSet;
            appearance21.BackColor = System.Drawing.SystemColors.Window;
            appearance21.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.sortTotalGrid.DisplayLayout.Appearance = appearance21;
            ultraGridColumn4.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn4.Header.VisiblePosition = 0;
            ultraGridColumn5.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn5.Header.VisiblePosition = 1;
            ultraGridColumn5.Width = 429;
            ultraGridBand2.Columns.AddRange(new object[] {
            ultraGridColumn4,
            ultraGridColumn5});
            this.sortTotalGrid.DisplayLayout.BandsSerializer.Add(ultraGridBand2);
            this.sortTotalGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.sortTotalGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance22.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance22.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance22.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance22.BorderColor = System.Drawing.SystemColors.Window;
            this.sortTotalGrid.DisplayLayout.GroupByBox.Appearance = appearance22;
            appearance23.ForeColor = System.Drawing.SystemColors.GrayText;
            this.sortTotalGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance23;
            this.sortTotalGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance24.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance24.BackColor2 = System.Drawing.SystemColors.Control;
            appearance24.BackGradientStyle = Infragistics.Win.GradientStyle.VerticalBump;
            appearance24.ForeColor = System.Drawing.SystemColors.GrayText;
            this.sortTotalGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance24;
            this.sortTotalGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.sortTotalGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance25.BackColor = System.Drawing.SystemColors.Window;
            appearance25.ForeColor = System.Drawing.SystemColors.ControlText;
            this.sortTotalGrid.DisplayLayout.Override.ActiveCellAppearance = appearance25;
            appearance26.BackColor = System.Drawing.SystemColors.Highlight;
            appearance26.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.sortTotalGrid.DisplayLayout.Override.ActiveRowAppearance = appearance26;
            this.sortTotalGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.sortTotalGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.WithinBand;
            this.sortTotalGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.sortTotalGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.sortTotalGrid.DisplayLayout.Override.AllowGroupMoving = Infragistics.Win.UltraWinGrid.AllowGroupMoving.WithinGroup;
            this.sortTotalGrid.DisplayLayout.Override.AllowGroupSwapping = Infragistics.Win.UltraWinGrid.AllowGroupSwapping.WithinGroup;
            this.sortTotalGrid.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.sortTotalGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            this.sortTotalGrid.DisplayLayout.Override.AllowRowSummaries = Infragistics.Win.UltraWinGrid.AllowRowSummaries.False;
            this.sortTotalGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.sortTotalGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.sortTotalGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance27.BackColor = System.Drawing.SystemColors.Window;
            this.sortTotalGrid.DisplayLayout.Override.CardAreaAppearance = appearance27;
            appearance28.BorderColor = System.Drawing.Color.Silver;
            appearance28.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.sortTotalGrid.DisplayLayout.Override.CellAppearance = appearance28;
            this.sortTotalGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            this.sortTotalGrid.DisplayLayout.Override.CellPadding = 0;
            appearance29.BackColor = System.Drawing.SystemColors.Control;
            appearance29.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance29.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance29.BackGradientStyle = Infragistics.Win.GradientStyle.VerticalBump;
            appearance29.BorderColor = System.Drawing.SystemColors.Window;
            this.sortTotalGrid.DisplayLayout.Override.GroupByRowAppearance = appearance29;
            appearance30.TextHAlignAsString = "Left";
            this.sortTotalGrid.DisplayLayout.Override.HeaderAppearance = appearance30;
            this.sortTotalGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.sortTotalGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance31.BackColor = System.Drawing.SystemColors.Window;
            appearance31.BorderColor = System.Drawing.Color.Silver;
            this.sortTotalGrid.DisplayLayout.Override.RowAppearance = appearance31;
            this.sortTotalGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance32.BackColor = System.Drawing.SystemColors.ControlLight;
            this.sortTotalGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance32;
            this.sortTotalGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.sortTotalGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.sortTotalGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.sortTotalGrid.Location = new System.Drawing.Point(0, 2);
            this.sortTotalGrid.Name = "sortTotalGrid";
            this.sortTotalGrid.Size = new System.Drawing.Size(482, 152);
            this.sortTotalGrid.TabIndex = 7;
            this.sortTotalGrid.Text = "sortTotalGrid";
            this.sortTotalGrid.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.sortTotalGrid_DoubleClickCell);
            // 
            // quitButton
            // 
            this.quitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.quitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.quitButton.Location = new System.Drawing.Point(392, 164);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new System.Drawing.Size(76, 23);
            this.quitButton.TabIndex = 9;
            this.quitButton.Text = "В&ыход";
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // execButton
            // 
            this.execButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.execButton.Location = new System.Drawing.Point(311, 164);
            this.execButton.Name = "execButton";
            this.execButton.Size = new System.Drawing.Size(76, 23);
            this.execButton.TabIndex = 8;
            this.execButton.Text = "&Выполнить";
            this.execButton.Click += new System.EventHandler(this.execButton_Click);
            // 
            // gridImageList
            // 
            this.gridImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("gridImageList.ImageStream")));
            this.gridImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.gridImageList.Images.SetKeyName(0, "Empty.ico");
            this.gridImageList.Images.SetKeyName(1, "Up.ico");
            this.gridImageList.Images.SetKeyName(2, "Down.ico");
            this.gridImageList.Images.SetKeyName(3, "galka.ico");
            this.gridImageList.Images.SetKeyName(4, "subtotal.ico");
            this.gridImageList.Images.SetKeyName(5, "total.ico");
            // 
            // FormDocumentSettingsReferUtils
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.quitButton;
            this.ClientSize = new System.Drawing.Size(485, 460);
            this.Controls.Add(this.sortTotalPanel);
            this.Controls.Add(this.searchPanel);
            this.Controls.Add(this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDocumentSettingsReferUtils";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormDocumentSettingsReferUtils";
            this.Load += new System.EventHandler(this.FormDocumentSettingsReferUtils_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsReferUtils_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager)).EndInit();
            this.searchPanel.ResumeLayout(false);
            this.searchPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.allDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
            this.ultraGroupBox2.ResumeLayout(false);
            this.ultraGroupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.directionGroupBox)).EndInit();
            this.directionGroupBox.ResumeLayout(false);
            this.directionGroupBox.PerformLayout();
            this.sortTotalPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sortTotalGrid)).EndInit();
            this.ResumeLayout(false);
        }
       #region КомпонентыФормы

        /// <summary>
        /// Docked into this form; the four dock areas below frame the client area around the
        /// toolbars.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsReferUtils_Toolbars_Dock_Area_Bottom;


        #endregion КомпонентыФормы
		#endregion КомпонентыФормы
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel searchPanel;
        private Infragistics.Win.Misc.UltraGroupBox directionGroupBox;
        private Infragistics.Win.Misc.UltraButton searchButton;
        private Infragistics.Win.Misc.UltraButton selectButton;
        private Infragistics.Win.Misc.UltraButton resetButton;
        private Infragistics.Win.Misc.UltraButton exitButton;
        private System.Windows.Forms.CheckBox fullCompareCheck;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
        private System.Windows.Forms.RadioButton fromCurrentRadio;
        private System.Windows.Forms.RadioButton fromBeginRadio;
        private System.Windows.Forms.RadioButton backRadio;
        private System.Windows.Forms.RadioButton straightRadio;
        /// <summary>
        /// Holds the three tables; both grids bind to it, and m_currentTable points at whichever
        /// table the current mode uses.
        /// </summary>
        private System.Data.DataSet allDataSet;
        private System.Windows.Forms.Panel sortTotalPanel;
        private Infragistics.Win.UltraWinGrid.UltraGrid sortTotalGrid;
        private Infragistics.Win.Misc.UltraButton quitButton;
        private Infragistics.Win.Misc.UltraButton execButton;
        private System.Data.DataTable dataTable1;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataTable dataTable2;
        private System.Data.DataTable dataTable3;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        /// <summary>
        /// Column 0 of the sort/total grid shows these images, looked up by state name plus ".ico".
        /// </summary>
        private System.Windows.Forms.ImageList gridImageList;
        private System.Data.DataColumn dataColumn6;
        private UltraGrid searchGrid;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn8;

        #region Fields
        /// <summary>
        /// Table bound to the visible grid in the current mode; it is set only by InitMode, and
        /// every fill method writes through it.
        /// </summary>
        private DataTable m_currentTable;
        /// <summary>
        /// Descriptors passed in by the caller and changed in place. For sort and totals an entry
        /// holds the state at [0], the caption at [1], the body column number as text at [2] and an
        /// optional column name at [3]. For search, entry 0 holds options, and the other entries
        /// hold the field name, operation and value at [0], [2] and [3].
        /// </summary>
        private readonly List<String[]> m_parametres;
        /// <summary>
        /// Returns the same list, so the edited states, order, search options and pressed button
        /// can be read here after closing.
        /// </summary>
        public List<String[]> OperParams { get { return m_parametres; } }

        /// <summary>
        /// Body rows for totals, indexed by the column numbers in the descriptors; GroupData
        /// reorders this list in place.
        /// </summary>
        private readonly List<String[]> m_tableBody;

        /// <summary>
        /// Cycle maps for a double-click on the state cell. Sort goes empty to up to down to empty,
        /// and totals go empty to galka to subtotal to empty.
        /// </summary>
        private Dictionary<string, string> m_sortOrder;
        private Dictionary<string, string> m_totalOrder;

        /// <summary>
        /// True while total settings are edited through the sort view. It switches double-clicks to
        /// the total cycle, keeps the window title, and makes Execute return to totals instead of
        /// closing.
        /// </summary>
        private Boolean m_totalTuning;
        /// <summary>
        /// Group tree from the last CountTotal; it is null when no column is chosen.
        /// </summary>
        private List<ArrayList> m_totalGroups;
        /// <summary>
        /// Set only by the two-argument constructor; it forces a summa level into the grouping and
        /// sums that column in the grand total row.
        /// </summary>
        private readonly Boolean m_fullTotalMode;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Opens in total mode with full totals. The chained constructor runs InitMode before this
        /// flag is set, which is early enough because totals are only computed in the Load handler.
        /// </summary>
        public FormDocumentSettingsReferUtils(List<String[]> columnData, List<String[]> gridData)
            : this(ReferFormMode.Total, columnData, gridData)
        {
            m_fullTotalMode = true;
        }
        /// <summary>
        /// Holds Default until InitMode runs; the Load and closing handlers branch on it.
        /// </summary>
        private ReferFormMode m_currentMode = ReferFormMode.Default;
        /// <summary>
        /// Controls must exist before LoadBounds and InitMode touch them. The dialog result starts
        /// as Cancel, so only Execute in sort view, or any close in total mode, reports OK.
        /// </summary>
        public FormDocumentSettingsReferUtils(ReferFormMode mode, List<String[]> columnData, List<String[]> gridData)
        {
            InitializeComponent();
            LoadBounds();
            m_parametres = columnData;
            m_tableBody = gridData;
            InitMode(mode);
            DialogResult = DialogResult.Cancel;
        }
        #endregion Constructors
        #region Методы
        /// <summary>
        /// Sets toolbars, panel visibility, window size, title, state cycle and bound table for a
        /// mode, and clears that table's rows without filling them. In sort mode, for example, with
        /// the panel at top 23 and height 194, the form height becomes 23 + 194 + 25 = 242.
        /// </summary>
        private void InitMode(ReferFormMode mode)
        {
            m_currentMode = mode;
            switch (mode)
            {
                case ReferFormMode.Sort:
                    ultraToolbarsManager.Toolbars["totalToolbar"].Visible = false;
                    ultraToolbarsManager.Toolbars["sortToolbar"].Visible = true;
                    execButton.Visible = true;
                    quitButton.Visible = true;
                    searchPanel.Visible = false;
                    sortTotalGrid.Height = execButton.Top - 5;
                    Width = sortTotalPanel.Left + sortTotalPanel.Width;
                    Height = sortTotalPanel.Top + sortTotalPanel.Height + 25;
                    // During total tuning, the title set by total mode is kept.
                    if (!m_totalTuning)
                        Text = "Сортировка";
                    m_sortOrder = new Dictionary<string, string>();
                    m_sortOrder.Add("empty", "up");
                    m_sortOrder.Add("up", "down");
                    m_sortOrder.Add("down", "empty");
                    sortTotalGrid.DataMember = "sortTable";
                    m_currentTable = allDataSet.Tables["sortTable"];
                    m_currentTable.Rows.Clear();
                    sortTotalGrid.DisplayLayout.Bands[0].Columns[0].Width = 30;
                    sortTotalGrid.DisplayLayout.Bands[0].Columns[1].Width = 300;
                    break;
                case ReferFormMode.Total:
                    ultraToolbarsManager.Toolbars["sortToolbar"].Visible = false;
                    ultraToolbarsManager.Toolbars["totalToolbar"].Visible = true;
                    execButton.Visible = false;
                    quitButton.Visible = false;
                    searchPanel.Visible = false;
                    // With the execute and quit buttons hidden, the grid takes the whole panel
                    // height.
                    sortTotalGrid.Height = sortTotalPanel.Height;
                    Width = sortTotalPanel.Left + sortTotalPanel.Width + 5;
                    Height = sortTotalPanel.Top + sortTotalPanel.Height + 25;
                    Text = "Итоги";
                    m_totalOrder = new Dictionary<string, string>();
                    m_totalOrder.Add("empty", "galka");
                    m_totalOrder.Add("galka", "subtotal");
                    m_totalOrder.Add("subtotal", "empty");
                    sortTotalGrid.DataMember = "totalTable";
                    m_currentTable = allDataSet.Tables["totalTable"];
                    m_currentTable.Rows.Clear();
                    break;
                case ReferFormMode.Search:
                    ultraToolbarsManager.Toolbars["sortToolbar"].Visible = false;
                    ultraToolbarsManager.Toolbars["totalToolbar"].Visible = false;
                    sortTotalPanel.Visible = false;
                    searchPanel.Left = 1;
                    searchPanel.Top = 1;
                    Width = searchPanel.Left + searchPanel.Width;
                    Height = searchPanel.Top + searchPanel.Height + 20;
                    Text = "Итоги";
                    searchGrid.DataMember = "searchTable";
                    m_currentTable = allDataSet.Tables["searchTable"];
                    m_currentTable.Rows.Clear();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the grid for the mode chosen in the constructor; Default mode leaves it empty.
        /// </summary>
        private void FormDocumentSettingsReferUtils_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug(String.Format("Открытие формы ReferEditUtils в режиме {0}", m_currentMode));
            switch (m_currentMode)
            {
                case ReferFormMode.Sort:
                    FillGrid();
                    break;
                case ReferFormMode.Total:
                    CountTotal();
                    break;
                case ReferFormMode.Search:
                    InitSearch();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds one row per descriptor in list order and relies on the bound grid having a row at
        /// the same index right after each add. A state of up selects the up image; a state with no
        /// matching key gives no image.
        /// </summary>
        private void FillGrid()
        {
            m_currentTable.Rows.Clear();
            for (int i = 0, cnt = m_parametres.Count; i < cnt; i++)
            {
                String[] obj = m_parametres[i];
                m_currentTable.Rows.Add();
                sortTotalGrid.Rows[i].Cells[0].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
                sortTotalGrid.Rows[i].Cells[0].Value = gridImageList.Images[String.Format("{0}.ico", obj[0])];
                sortTotalGrid.Rows[i].Cells[1].Value = obj[1];
            }
        }

        /// <summary>
        /// Acts only in the sort view and only on the state column. The grid row index equals the
        /// descriptor index because FillGrid and the move tools keep both in the same order. A
        /// state that is not a key of the active map throws KeyNotFoundException.
        /// </summary>
        private void sortTotalGrid_DoubleClickCell(object sender, Infragistics.Win.UltraWinGrid.DoubleClickCellEventArgs e)
        {
            if (m_currentMode != ReferFormMode.Sort ||
                sortTotalGrid.ActiveCell == null || sortTotalGrid.ActiveCell.Column.Index != 0)
                return;
            Int32 rowIndex = sortTotalGrid.ActiveRow.Index;
            String value = m_parametres[rowIndex][0];
            if (m_currentMode == ReferFormMode.Sort && !m_totalTuning)
                value = m_sortOrder[value];
            else
                value = m_totalOrder[value];
            m_parametres[rowIndex][0] = value;
            sortTotalGrid.Rows[rowIndex].Cells[0].Value = gridImageList.Images[String.Format("{0}.ico", value)];
        }

        private void ultraToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            switch (e.Tool.Key)
            {
                case "upButton":
                    if (sortTotalGrid.ActiveRow != null && sortTotalGrid.ActiveRow.Index > 0)
                    {
                        // The entry is inserted one place higher and the old reference, now one
                        // further down, is removed. For example, [A,B,C] with C active becomes
                        // [A,C,B,C] and then [A,C,B].
                        int index = sortTotalGrid.ActiveRow.Index;
                        sortTotalGrid.Rows.Move(sortTotalGrid.ActiveRow, index - 1, true);
                        m_parametres.Insert(index - 1, m_parametres[index]);
                        m_parametres.RemoveAt(index + 1);
                    }
                    break;
                case "downButton":
                    if (sortTotalGrid.ActiveRow != null && sortTotalGrid.ActiveRow.Index < sortTotalGrid.Rows.Count - 1)
                    {
                        // For [A,B,C] with A active, B is inserted at 0, giving [B,A,B,C], and the
                        // old B at index 2 is removed, leaving [B,A,C].
                        int index = sortTotalGrid.ActiveRow.Index;
                        sortTotalGrid.Rows.Move(sortTotalGrid.ActiveRow, index + 1, true);
                        m_parametres.Insert(index, m_parametres[index + 1]);
                        m_parametres.RemoveAt(index + 2);
                    }
                    break;
                case "undoButton":
                    // Resets every state to empty in both the descriptors and the icons; the row
                    // order is kept.
                    for (int i = 0, cnt = m_parametres.Count; i < cnt; i++)
                    {
                        string[] obj = m_parametres[i];
                        obj[0] = "empty";
                        m_parametres[i] = obj;
                        sortTotalGrid.Rows[i].Cells[0].Value = gridImageList.Images["empty.ico"];
                    }
                    break;
                case "settingsTool":
                    // Edits total settings through the sort view. The flag makes double-clicks use
                    // the total cycle and makes Execute come back to totals.
                    m_totalTuning = true;
                    InitMode(ReferFormMode.Sort);
                    FillGrid();
                    break;
                case "refreshTool":
                    // Regroups the body using the current descriptor states.
                    CountTotal();
                    break;
                case "printTool":
                    ClientLogger.Debug("Печать итогов");
                    try
                    {
                        // A print failure is logged and reported, and the form stays open.
                        sortTotalGrid.PrintPreview();
                        ClientLogger.Debug("Печать итогов успешно завершена");
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка при печати итогов", ex);
                        MessageBox.Show("Ошибка во время печати", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In the plain sort view this accepts and closes. During total tuning it keeps the edited
        /// descriptors, switches back to total mode and recomputes, and the form stays open.
        /// </summary>
        private void execButton_Click(object sender, EventArgs e)
        {
            if (!m_totalTuning)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                m_totalTuning = false;
                InitMode(ReferFormMode.Total);
                CountTotal();
            }
        }


        /// <summary>
        /// Also reached by Escape, because this button is the form's CancelButton.
        /// </summary>
        private void quitButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Total mode has no execute button, so any close there counts as accepted. Window bounds
        /// are saved on every close.
        /// </summary>
        private void FormDocumentSettingsReferUtils_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_currentMode == ReferFormMode.Total)
                DialogResult = DialogResult.OK;
            SaveBounds();
        }

        /// <summary>
        /// Recursively groups body rows firstPos..lastPos (inclusive) by the column of descriptor
        /// vectIndex. Each item is an ArrayList of value, state, sub-groups from the next
        /// descriptor (null at the last level) and row count. Returns null when vectIndex is past
        /// the last descriptor, and an empty list for an empty range such as lastPos -1.
        /// </summary>
        private List<ArrayList> GroupData(IList<String[]> vector, int vectIndex, int firstPos, int lastPos)
        {
            if (vectIndex >= vector.Count)
                return null;
            List<ArrayList> retval = new List<ArrayList>();
            String[] colInfo = vector[vectIndex];
            // Element [2] holds the body column number as text; a non-numeric value throws
            // FormatException.
            int column = int.Parse(colInfo[2]);

            // Exchange-sorts the range in place by culture-aware string comparison so that equal
            // values become adjacent. Deeper levels sort only inside each outer group, so the
            // outer grouping is kept.
            for (int i = firstPos; i < lastPos; i++)
            {
                String[] row = m_tableBody[i];
                for (int j = i + 1; j <= lastPos; j++)
                {
                    String[] row2 = m_tableBody[j];
                    if (String.Compare(row[column], row2[column]) > 0)
                    {
                        String[] tmp = m_tableBody[j];
                        m_tableBody[j] = m_tableBody[i];
                        m_tableBody[i] = tmp;
                        // Reloads the row after a swap so that later comparisons use the new
                        // smallest value at i.
                        row = m_tableBody[i];
                    }
                }
            }

            // Splits the sorted range into runs of equal values. For values a, b, b in 0..2, the
            // run a (rows 0..0, count 1) closes at i=1, and the run b (rows 1..2, count 2) closes
            // at the last position.
            int subStart = firstPos;
            string curValue = null;
            for (int i = firstPos; i <= lastPos; i++)
            {
                String[] row = m_tableBody[i];
                if (i == firstPos)
                    curValue = row[column];
                // Both operands are strings, so this compares values, not references.
                if (curValue != row[column])
                {
                    ArrayList arr = new ArrayList();
                    arr.Add(curValue);//Значение
                    arr.Add(colInfo[0]);//Режим
                    arr.Add(GroupData(vector, vectIndex + 1, subStart, i - 1));
                    arr.Add(i - subStart);//Число строк
                    retval.Add(arr);
                    subStart = i;
                    curValue = row[column];
                }
                // The last run is closed here, even when the branch above has just opened it at
                // the last row.
                if (i == lastPos)
                {
                    ArrayList arr = new ArrayList();
                    arr.Add(curValue);
                    arr.Add(colInfo[0]);
                    arr.Add(GroupData(vector, vectIndex + 1, subStart, i));
                    arr.Add(i - subStart + 1);
                    retval.Add(arr);
                }
            }
            return retval;
        }

        /// <summary>
        /// Метод загоняет в грид значения v_dispArr перед этим размещая их по определенному алгоритму
        /// </summary>
        /// <param name="dispArr">То, что надо отобразить в системном гриде.</param>
        /// <param name="gridCol">Не забываем, что первая колонка это колонка для картинок</param>
        /// <param name="weight">Вес</param>
        /// <returns>Метод должен вернуть, сколько строк занял dispArr</returns>
        private int DisplayGroupedData(IList<ArrayList> dispArr, int gridCol, int gridRow, out int weight)
        {
            //Метод загоняет в грид значения v_dispArr перед этим размещая их по определенному алгоритму
            //  Параметры метода:
            //      v_dispArr - То, что надо отобразить в системном гриде
            //      gridCol - Координата колонку в гриде (от 0..n). Не забываем, что первая колонка это колонка для картинок
            //      gridRow - Координата строки в гриде (от 0..n)
            //  Результат: метод должен вернуть, сколько строк занял dispArr
            int retval = 0;
            // Ends as the number of body rows under dispArr: a leaf adds its count, and a parent
            // adds the summed weight of its children.
            weight = 0;
            for (int i = 0, cnt = dispArr.Count; i < cnt; i++)
            {
                ArrayList arr = dispArr[i];
                string val = arr[0] as String;
                string type = arr[1] as String;
                int rows;
                // Starts from the row count; for a parent, the recursive call overwrites it with
                // the children's weight, which is the same number.
                int localWeight = (int)arr[3];
                // A parent spans as many grid rows as its children took, including their subtotal
                // rows; a leaf spans one row.
                if (arr[2] != null)
                    rows = DisplayGroupedData(arr[2] as List<ArrayList>, gridCol + 1, gridRow + retval, out localWeight);
                else
                    rows = 1;
                weight += localWeight;
                // Writes the value down its whole span in this level's column, appending empty
                // rows when the table is not yet long enough.
                for (int j = gridRow + retval; j < gridRow + retval + rows; j++)
                {
                    if (m_currentTable.Rows.Count <= j)
                    {
                        m_currentTable.Rows.Add(new Object[m_currentTable.Columns.Count]);
                    }
                    m_currentTable.Rows[j][gridCol] = val;
                }
                if (arr[2] == null)
                {
                    // Only the first row of a leaf's span gets the count, placed in the last
                    // column.
                    m_currentTable.Rows[gridRow + retval][m_currentTable.Columns.Count - 1] = localWeight.ToString();
                }
                // Take levels region (subtotal) and city (galka) with body rows N/A, N/B and S/A.
                // N spans rows 0-1 through its cities, and row 2 is its subtotal with weight 2. S
                // takes row 3 plus subtotal row 4 with weight 1, so 5 rows are returned.
                if ("subtotal".Equals(type, StringComparison.InvariantCultureIgnoreCase))
                {
                    //Правило - если подчиненное - это subtot, надо добавить один ряд под Rows
                    int subtotRow = gridRow + retval + rows;
                    m_currentTable.Rows.Add(new Object[m_currentTable.Columns.Count]);
                    sortTotalGrid.Rows[subtotRow].Cells[0].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
                    sortTotalGrid.Rows[subtotRow].Cells[0].Value = gridImageList.Images["subtotal.ico"];
                    m_currentTable.Rows[subtotRow][gridCol] = val; //Дублируем в нем родительское значение
                    m_currentTable.Rows[subtotRow][m_currentTable.Columns.Count - 1] = localWeight.ToString(); //Веc подчиненного значения
                    // The subtotal row counts toward this item's span, so the next sibling starts
                    // below it.
                    rows++;
                }
                retval += rows;
            }
            return retval;
        }

        /// <summary>
        /// Rebuilds totalTable for the levels in vector, fills it from m_totalGroups, and appends a
        /// grand total row.
        /// </summary>
        private void ShowGroupedData(IList<String[]> vector)
        {
            //Метод готовит старый, добрый Грид к отображению сгруппированных данных
            // Предварительно в vector лежит массив с заголовками колонок и способом их вывода
            m_currentTable.Rows.Clear();
            // Keeps only column 0, the icon column, then adds one column per level plus a count
            // column. With 2 levels, columns 1 and 2 hold values and column 3 holds counts.
            while (m_currentTable.Columns.Count != 1)
            {
                m_currentTable.Columns.Remove(m_currentTable.Columns[1]);
            }
            for (int i = 1, cnt = vector.Count + 2; i < cnt; i++)
            {
                DataColumn col = m_currentTable.Columns.Add();
                if (i <= vector.Count)
                {
                    col.Caption = vector[i - 1][1];
                    // A descriptor name becomes the column name, which lets the summa column be
                    // found below; otherwise the default name is kept.
                    if (vector[i - 1].Length > 3)
                        col.ColumnName = vector[i - 1][3];
                }
            }
            m_currentTable.Columns[0].Caption = "";
            m_currentTable.Columns[vector.Count + 1].Caption = "Количество";
            sortTotalGrid.DisplayLayout.Bands[0].Columns[vector.Count + 1].CellAppearance.TextHAlign =
                Infragistics.Win.HAlign.Right;

            // Without levels, the grand total is the body row count; otherwise it is the weight
            // from DisplayGroupedData, which also counts body rows.
            int totalRows = m_tableBody.Count;
            if (m_totalGroups != null)
                DisplayGroupedData(m_totalGroups, 1, 0, out totalRows);
            // The grand total row is always appended last and gets the total icon.
            DataRow row = m_currentTable.Rows.Add(new Object[m_currentTable.Columns.Count]);
            sortTotalGrid.Rows[sortTotalGrid.Rows.Count - 1].Cells[0].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
            sortTotalGrid.Rows[sortTotalGrid.Rows.Count - 1].Cells[0].Value = gridImageList.Images["total.ico"];
            row[m_currentTable.Columns.Count - 1] = totalRows.ToString();

            // Adds every body value in the summa column that parses as a double, skipping any
            // that do not.
            if (m_fullTotalMode && m_currentTable.Columns.IndexOf("summa") >= 0)
            {
                double total = 0;
                foreach (String[] colInfo in vector)
                {
                    // Only the first descriptor named summa is used, and its [2] gives the body
                    // column; parsing follows the current culture.
                    if (colInfo.Length > 3 && String.Equals(colInfo[3], "summa", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int sumCol = int.Parse(colInfo[2]);
                        foreach (String[] bodyRow in m_tableBody)
                        {
                            double val;
                            if (double.TryParse(bodyRow[sumCol], out val))
                                total += val;
                        }
                        break;
                    }
                }
                sortTotalGrid.Rows[sortTotalGrid.Rows.Count - 1].Cells["summa"].Value = total;
            }

            // Columns are stretched when their total width is narrower than the grid, and
            // otherwise left as they are. For example, visible widths 20 + 200 + 100 = 320 against
            // the 482-wide grid are stretched.
            sortTotalGrid.DisplayLayout.Bands[0].Columns[0].Width = 20;
            Int32 computedWidth = 0;
            foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn column in sortTotalGrid.DisplayLayout.Bands[0].Columns)
            {
                if (!column.Hidden)
                    computedWidth += column.Width;
            }
            if (computedWidth < sortTotalGrid.Width)
                sortTotalGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            else
                sortTotalGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.None;
        }

        /// <summary>
        /// Builds levels from descriptors not marked empty, in list order, so the order set by the
        /// move tools is the nesting order. Levels are clones, so the changes below never reach
        /// m_parametres.
        /// </summary>
        private void CountTotal()
        {
            List<String[]> groupCols = new List<String[]>();
            foreach (String[] column in m_parametres)
            {
                if (column[0] != "empty")
                    groupCols.Add(column.Clone() as String[]);
            }
            // Full totals always group by summa. If no chosen level is named summa, a clone of the
            // first summa descriptor is appended as the innermost level with state galka. Every
            // descriptor must then have an element [3].
            if (m_fullTotalMode)
            {
                Boolean hasSum = false;
                foreach (String[] column in groupCols)
                {
                    if (column[3].ToLower() == "summa")
                    {
                        hasSum = true;
                        break;
                    }
                }
                if (!hasSum)
                {
                    foreach (String[] column in m_parametres)
                    {
                        if (column[3].ToLower() == "summa")
                        {
                            String[] addes = (String[])column.Clone();
                            groupCols.Add(addes);
                            addes[0] = "galka";
                            break;
                        }
                    }
                }
            }
            // An empty body passes lastPos -1, and having no levels gives a null tree.
            m_totalGroups = GroupData(groupCols, 0, 0, m_tableBody.Count - 1);
            ShowGroupedData(groupCols);
        }

        /// <summary>
        /// Shows one editable row per field descriptor from entry 1 on, with name, operation and
        /// value taken from [0], [2] and [3]. Each row's Tag is the descriptor array itself, so
        /// edits go straight back into the list.
        /// </summary>
        private void InitSearch()
        {
            m_currentTable.Rows.Clear();
            for (int i = 1, cnt = m_parametres.Count; i < cnt; i++)
            {
                String[] colInfo = m_parametres[i];
                String[] searchRow = new String[] { colInfo[0], colInfo[2], colInfo[3] };
                m_currentTable.Rows.Add(searchRow);
                searchGrid.Rows[i - 1].Tag = colInfo;
            }
            // The operator list is created once per grid and reused when a reset calls InitSearch
            // again.
            if (!searchGrid.DisplayLayout.ValueLists.Exists("OpList"))
            {
                var valList = searchGrid.DisplayLayout.ValueLists.Add("OpList");
                valList.ValueListItems.Add("=", "=");
                valList.ValueListItems.Add("<>", "<>");
            }
            foreach (UltraGridRow row in searchGrid.Rows)
                row.Cells[1].ValueList = searchGrid.DisplayLayout.ValueLists["OpList"];

            // Entry 0 stores options where empty means the default: [1] empty means forward, [2]
            // empty means from the start, [3] non-empty turns on full compare, and [4] empty shows
            // the select button.
            String[] optionsRow = m_parametres[0];
            straightRadio.Checked = String.IsNullOrEmpty(optionsRow[1]);
            backRadio.Checked = !straightRadio.Checked;

            fromBeginRadio.Checked = String.IsNullOrEmpty(optionsRow[2]);
            fromCurrentRadio.Checked = !fromBeginRadio.Checked;

            fullCompareCheck.Checked = !String.IsNullOrEmpty(optionsRow[3]);
            selectButton.Visible = String.IsNullOrEmpty(optionsRow[4]);
            // Writes the options back through the same path as a click and sets whether the
            // direction box is enabled.
            straightRadio_Click(null, null);
        }
        /// <summary>
        /// Метод задает внутренний массив параметров операции в соответствии с установленными значениями счетчиков
        /// </summary>
        private void SetControlsState()
        {
            // Stores "1" or an empty string, matching how InitSearch reads these flags.
            m_parametres[0][1] = straightRadio.Checked ? "" : "1"; //Назад
            m_parametres[0][2] = fromBeginRadio.Checked ? "" : "1"; //С текущей позиции
            m_parametres[0][3] = fullCompareCheck.Checked ? "1" : "";
        }

        /// <summary>
        /// Shared by the radios and the check. Direction applies only when searching from the
        /// current position, so the box is disabled otherwise, but the stored direction still
        /// follows the radio state.
        /// </summary>
        private void straightRadio_Click(object sender, EventArgs e)
        {
            SetControlsState();
            directionGroupBox.Enabled = fromCurrentRadio.Checked;
        }

        /// <summary>
        /// Copies the active row's operation and value into its descriptor, where a DBNull cell
        /// becomes an empty string. Any operation other than empty, = or &lt;&gt; is replaced by
        /// the list's first item, so typing "like" stores and shows "=".
        /// </summary>
        private void searchGrid_AfterExitEditMode(object sender, EventArgs e)
        {
            String[] paramItem = (String[])searchGrid.ActiveRow.Tag;
            paramItem[2] = searchGrid.ActiveRow.Cells[1].Value.ToString().Trim();
            paramItem[3] = searchGrid.ActiveRow.Cells[2].Value.ToString();
            if (String.IsNullOrEmpty(paramItem[2]) ||
                "=".Equals(paramItem[2], StringComparison.InvariantCultureIgnoreCase) ||
                "<>".Equals(paramItem[2], StringComparison.InvariantCultureIgnoreCase))
                return;
            paramItem[2] = searchGrid.ActiveCell.Row.Cells[1].ValueList.GetValue(0).ToString();
            searchGrid.ActiveCell.Row.Cells[1].Value = paramItem[2];
        }

        /// <summary>
        /// Stores the pressed button's Name in entry 0 at [0], where OperParams exposes it after
        /// closing; the dialog result stays Cancel as set in the constructor.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            Infragistics.Win.Misc.UltraButton btn = sender as Infragistics.Win.Misc.UltraButton;
            if (btn == null)
                return;
            m_parametres[0][0] = btn.Name;
            Close();
        }

        /// <summary>
        /// Elements [1] and [4] are kept, so the direction and the select button's visibility
        /// survive a reset.
        /// </summary>
        private void resetButton_Click(object sender, EventArgs e)
        {
            // Entry 0 is cleared too, so InitSearch restarts from the beginning and clears full
            // compare.
            foreach (String[] param in m_parametres)
            {
                param[2] = "";
                param[3] = "";
            }
            InitSearch();
        }
        #endregion

    }
}
