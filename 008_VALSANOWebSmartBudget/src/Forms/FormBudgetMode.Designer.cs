namespace VALSANO.Web.SmartBudget.Forms
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;

  using Infragistics.Win.UltraWinTree;
  using Infragistics.Win.UltraWinGrid;
  using Infragistics.Win.UltraWinToolbars;

  using Classes;
  using KSBase;

  public partial class FormBudgetMode : BoundsStorableForm
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
      Infragistics.Win.UltraWinToolbars.ButtonTool saveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
      Infragistics.Win.UltraWinToolbars.ButtonTool quitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("quitTool");
      Infragistics.Win.UltraWinToolbars.ButtonTool saveTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinToolbars.ButtonTool quitTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("quitTool");
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBudgetMode));
      this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
      this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
      this._FormBudgetMode_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._FormBudgetMode_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._FormBudgetMode_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this.docPanel = new System.Windows.Forms.Panel();
      this.ultraToolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
      this.SuspendLayout();
      // 
      // statusBar
      // 
      this.statusBar.Location = new System.Drawing.Point(0, 243);
      this.statusBar.Name = "statusBar";
      ultraStatusPanel1.Key = "status";
      ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
      ultraStatusPanel1.WrapText = Infragistics.Win.DefaultableBoolean.False;
      ultraStatusPanel2.Key = "progress";
      ultraStatusPanel2.ProgressBarInfo.Label = "Кэширование";
      ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
      ultraStatusPanel2.ProgressBarInfo.Value = 50;
      ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
      ultraStatusPanel2.Width = 300;
      ultraStatusPanel3.Key = "period";
      ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
      ultraStatusPanel3.ToolTipText = "Расчетный период";
      ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
      this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
      this.statusBar.Size = new System.Drawing.Size(447, 23);
      this.statusBar.TabIndex = 31;
      this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
      // 
      // utm
      // 
      this.utm.DesignerFlags = 1;
      this.utm.DockWithinContainer = this;
      this.utm.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
      this.utm.LockToolbars = true;
      this.utm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
      this.utm.ShowFullMenusDelay = 500;
      this.utm.ShowQuickCustomizeButton = false;
      this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
      mainToolbar.DockedColumn = 0;
      mainToolbar.DockedRow = 0;
      quitTool.InstanceProps.IsFirstInGroup = true;
      mainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            saveTool,
            quitTool});
      mainToolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Settings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Settings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Settings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
      mainToolbar.Text = "mainToolbar";
      this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            mainToolbar});
      this.utm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
      this.utm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
      appearance1.Image = global::BrateVik.Properties.Resources.Save;
      saveTool1.SharedProps.AppearancesSmall.Appearance = appearance1;
      saveTool1.SharedProps.Caption = "Сохранить";
      appearance2.Image = global::BrateVik.Properties.Resources.exit;
      quitTool1.SharedProps.AppearancesSmall.Appearance = appearance2;
      quitTool1.SharedProps.Caption = "Выход";
      this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            saveTool1,
            quitTool1});
      this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
      // 
      // _FormBudgetMode_Toolbars_Dock_Area_Left
      // 
      this._FormBudgetMode_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._FormBudgetMode_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
      this._FormBudgetMode_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
      this._FormBudgetMode_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FormBudgetMode_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
      this._FormBudgetMode_Toolbars_Dock_Area_Left.Name = "_FormBudgetMode_Toolbars_Dock_Area_Left";
      this._FormBudgetMode_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 215);
      this._FormBudgetMode_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
      // 
      // _FormBudgetMode_Toolbars_Dock_Area_Right
      // 
      this._FormBudgetMode_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._FormBudgetMode_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
      this._FormBudgetMode_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
      this._FormBudgetMode_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FormBudgetMode_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(447, 28);
      this._FormBudgetMode_Toolbars_Dock_Area_Right.Name = "_FormBudgetMode_Toolbars_Dock_Area_Right";
      this._FormBudgetMode_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 215);
      this._FormBudgetMode_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
      // 
      // _FormBudgetMode_Toolbars_Dock_Area_Top
      // 
      this._FormBudgetMode_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._FormBudgetMode_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
      this._FormBudgetMode_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
      this._FormBudgetMode_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FormBudgetMode_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
      this._FormBudgetMode_Toolbars_Dock_Area_Top.Name = "_FormBudgetMode_Toolbars_Dock_Area_Top";
      this._FormBudgetMode_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(447, 28);
      this._FormBudgetMode_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
      // 
      // _FormBudgetMode_Toolbars_Dock_Area_Bottom
      // 
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 243);
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.Name = "_FormBudgetMode_Toolbars_Dock_Area_Bottom";
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(447, 0);
      this._FormBudgetMode_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
      // 
      // docPanel
      // 
      this.docPanel.Location = new System.Drawing.Point(0, 22);
      this.docPanel.Name = "docPanel";
      this.docPanel.Size = new System.Drawing.Size(447, 221);
      this.docPanel.TabIndex = 32;
      // 
      // ultraToolTipManager
      // 
      this.ultraToolTipManager.AutoPopDelay = 15000;
      this.ultraToolTipManager.ContainingControl = this;
      this.ultraToolTipManager.ToolTipImage = Infragistics.Win.ToolTipImage.Info;
      this.ultraToolTipManager.ToolTipTitle = "Информация";
      // 
      // FormBudgetMode
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(447, 266);
      this.Controls.Add(this.docPanel);
      this.Controls.Add(this._FormBudgetMode_Toolbars_Dock_Area_Left);
      this.Controls.Add(this._FormBudgetMode_Toolbars_Dock_Area_Right);
      this.Controls.Add(this._FormBudgetMode_Toolbars_Dock_Area_Top);
      this.Controls.Add(this._FormBudgetMode_Toolbars_Dock_Area_Bottom);
      this.Controls.Add(this.statusBar);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimumSize = new System.Drawing.Size(300, 100);
      this.Name = "FormBudgetMode";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Счет бюджета";
      this.Load += new System.EventHandler(this.FormBudgetMode_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBudgetMode_FormClosing);
      ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormBudgetMode_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormBudgetMode_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormBudgetMode_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormBudgetMode_Toolbars_Dock_Area_Bottom;
    private System.Windows.Forms.Panel docPanel;
    private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager;
  }
}
