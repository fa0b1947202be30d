using System;
namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormGroup 
    {
        /// <summary>
        /// Требуемая переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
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
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("ToolBarGroup");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonSave");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGroup));
            uwg1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(components);
            FormGroup_Fill_Panel = new System.Windows.Forms.Panel();
            _FormGroup_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            _FormGroup_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            _FormGroup_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            _FormGroup_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.uwg1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            this.FormGroup_Fill_Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uwg1
            // 
            appearance3.BackColor = System.Drawing.Color.White;
            this.uwg1.DisplayLayout.Appearance = appearance3;
            this.uwg1.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.uwg1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.uwg1.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.uwg1.DisplayLayout.Override.AllowRowSummaries = Infragistics.Win.UltraWinGrid.AllowRowSummaries.True;
            this.uwg1.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            appearance4.BackColor = System.Drawing.Color.Transparent;
            this.uwg1.DisplayLayout.Override.CardAreaAppearance = appearance4;
            appearance5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance5.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
            appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance5.FontData.BoldAsString = "True";
            appearance5.FontData.Name = "Arial";
            appearance5.FontData.SizeInPoints = 10F;
            appearance5.ForeColor = System.Drawing.Color.White;
            appearance5.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            this.uwg1.DisplayLayout.Override.HeaderAppearance = appearance5;
            this.uwg1.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance6.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.uwg1.DisplayLayout.Override.RowSelectorAppearance = appearance6;
            this.uwg1.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
            this.uwg1.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(230)))), ((int)(((byte)(148)))));
            appearance7.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(149)))), ((int)(((byte)(21)))));
            appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.uwg1.DisplayLayout.Override.SelectedRowAppearance = appearance7;
            this.uwg1.DisplayLayout.UseFixedHeaders = true;
            this.uwg1.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.uwg1.Dock = System.Windows.Forms.DockStyle.Top;
            this.uwg1.Location = new System.Drawing.Point(0, 0);
            this.uwg1.Name = "uwg1";
            this.uwg1.Size = new System.Drawing.Size(352, 413);
            this.uwg1.TabIndex = 1;
            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.DockWithinContainerBaseType = typeof( VALSANO.Web.SmartBudget.Classes.BoundsStorableForm );
            this.utm.LockToolbars = true;
            this.utm.ShowQuickCustomizeButton = false;
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.WindowsXP;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            buttonTool1.InstanceProps.Caption = "Вверх";
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3});
            ultraToolbar1.Text = "ToolBarGroup";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            buttonTool4.SharedProps.Caption = "ButtonUp";
            buttonTool5.SharedProps.Caption = "ButtonDown";
            buttonTool6.SharedProps.Caption = "ButtonSave";
            this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool4,
            buttonTool5,
            buttonTool6});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
            // 
            // FormGroup_Fill_Panel
            // 
            this.FormGroup_Fill_Panel.Controls.Add(this.uwg1);
            this.FormGroup_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormGroup_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormGroup_Fill_Panel.Location = new System.Drawing.Point(0, 28);
            this.FormGroup_Fill_Panel.Name = "FormGroup_Fill_Panel";
            this.FormGroup_Fill_Panel.Size = new System.Drawing.Size(352, 404);
            this.FormGroup_Fill_Panel.TabIndex = 0;
            // 
            // _FormGroup_Toolbars_Dock_Area_Left
            // 
            this._FormGroup_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormGroup_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormGroup_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormGroup_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormGroup_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormGroup_Toolbars_Dock_Area_Left.Name = "_FormGroup_Toolbars_Dock_Area_Left";
            this._FormGroup_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 404);
            this._FormGroup_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // _FormGroup_Toolbars_Dock_Area_Right
            // 
            this._FormGroup_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormGroup_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormGroup_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormGroup_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormGroup_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(352, 28);
            this._FormGroup_Toolbars_Dock_Area_Right.Name = "_FormGroup_Toolbars_Dock_Area_Right";
            this._FormGroup_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 404);
            this._FormGroup_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // _FormGroup_Toolbars_Dock_Area_Top
            // 
            this._FormGroup_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormGroup_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormGroup_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormGroup_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormGroup_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormGroup_Toolbars_Dock_Area_Top.Name = "_FormGroup_Toolbars_Dock_Area_Top";
            this._FormGroup_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(352, 28);
            this._FormGroup_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // _FormGroup_Toolbars_Dock_Area_Bottom
            // 
            this._FormGroup_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormGroup_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormGroup_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormGroup_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormGroup_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 432);
            this._FormGroup_Toolbars_Dock_Area_Bottom.Name = "_FormGroup_Toolbars_Dock_Area_Bottom";
            this._FormGroup_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(352, 0);
            this._FormGroup_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // FormGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 432);
            this.Controls.Add(this.FormGroup_Fill_Panel);
            this.Controls.Add(this._FormGroup_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormGroup_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormGroup_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormGroup_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(360, 466);
            this.MinimumSize = new System.Drawing.Size(360, 466);
            this.Name = "FormGroup";
            this.Text = "Выбор группировки";
            this.Load += new System.EventHandler(this.FormGroup_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGroup_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.uwg1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            this.FormGroup_Fill_Panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

           #endregion

        private Infragistics.Win.UltraWinGrid.UltraGrid uwg1;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
        private System.Windows.Forms.Panel FormGroup_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormGroup_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormGroup_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormGroup_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormGroup_Toolbars_Dock_Area_Bottom;
    }
}
