/*
 * Shows the operation journal for one dictionary entry in a grid, loading the data on a background
 * worker. On Load the form checks that a dictionary was given, then starts the worker and a
 * progress indicator. The worker builds a SQL batch and fetches a DataSet through CommonUtils. The
 * completion handler closes the form on an error or an empty result, and otherwise binds the first
 * table to the grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms.Properties;
using Resources = VALSANO.Web.SmartBudget.Forms.Properties.Resources;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class FormOperationJournal : BoundsStorableForm
    {
        private readonly StatusBarManager m_statusmanager;
        private readonly string operationDict = "";
        private readonly string operationNum = "";
        private IContainer components;
        private UltraStatusBar statusBar;
        private BackgroundWorker bwGetJournal;
        private Infragistics.Win.UltraWinGrid.UltraGrid journalGrid;
        private UltraToolbarsManager utm;
        private UltraToolbarsDockArea _FormOperationJournal_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FormOperationJournal_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FormOperationJournal_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FormOperationJournal_Toolbars_Dock_Area_Bottom;

        public FormOperationJournal(string opNum, string operDict)
        {
            ClientLogger.Debug("Создание экземпляра формы opNum=" + opNum + ", operDict=" + operDict);
            InitializeComponent();
            operationDict = operDict;
            operationNum = opNum;
            // This runs after InitializeComponent because statusBar is created there; IsBusy is
            // handed over as a callback rather than a value.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
        }

        private void FormOperationJournal_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие формы просмотра журнала");
            // With no dictionary the form closes before the worker is ever started.
            if (Misc.IsStringEmpty(operationDict))
            {
                ClientLogger.Error("Не указан словарь операции. opNum=" + operationNum);
                MessageBox.Show("Не указан словарь операции", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }


            bwGetJournal.RunWorkerAsync();
            m_statusmanager.StartProgress(Resources.ProgressOperationJournal, false);
        }

        /// <summary>
        /// Returns false once the status bar is disposed, so the callback stops reading the worker
        /// after the form is torn down.
        /// </summary>
        private bool IsBusy()
        {
            if (statusBar == null || statusBar.IsDisposed)
                return false;

            return bwGetJournal.IsBusy;
        }

        private ServerResult GetJournalData()
        {
            try
            {
                ClientLogger.Debug("Получаем журнал операций через Web-сервис");
                long num;
                // A non-numeric number becomes the literal Null in the SQL: "123" stays 123, while
                // "" or "abc" becomes Null.
                string numSql = long.TryParse(operationNum, out num) ? num.ToString() : "Null";
                // The batch resolves the dictionary name to an id in @NNN and passes it to the
                // procedure. Quotes are doubled so the name stays inside its string literal, for
                // example a'b becomes 'a''b'.
                string sql = String.Format("declare @NNN int select @NNN = dbo.obj_id('{0}')" +
                                           "exec g_adm_sys_events 9, {1}, Null, @NNN", operationDict.Replace("'", "''"), numSql);

                return CommonUtils.GetDataSet(sql);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения дерева операций для словаря=" + operationDict, ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void bwGetjournal_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = GetJournalData();
        }

        private void bwGetjournal_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            var sr = e.Result as ServerResult;
            // When ShowErrMsg returns true, the message has been shown and the form just closes.
            if (CommonUtils.ShowErrMsg(sr, "Ошибка получения данных журнала. "))
            {
                Close();
                return;
            }

            // A result that passed the error check is treated as a ServerQueryResult whose D is a
            // DataSet; only Tables[0] is used.
            var ds = (System.Data.DataSet) ((ServerQueryResult) sr).D;

            if (ds.Tables[0].Rows.Count == 0)
            {
                MessageBox.Show("Нет данных в системном журнале", "Внимание", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                Close();
                return;
            }

            journalGrid.DataSource = ds.Tables[0];
        }

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            switch (e.Tool.Key)
            {
                // Only the exit key is handled; clicks on any other tool key are ignored.
                case "exitTool":
                    Close();
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code


        /// <summary>
        /// Both ButtonTool objects use the key exitTool: appExitTool carries the caption and image
        /// in utm.Tools, and exitTool places it on mainToolbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool appExitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOperationJournal));
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.bwGetJournal = new System.ComponentModel.BackgroundWorker();
            this.journalGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormOperationJournal_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationJournal_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationJournal_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.journalGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 302);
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
            this.statusBar.Size = new System.Drawing.Size(485, 23);
            this.statusBar.TabIndex = 10;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // bwGetjournal
            // 
            this.bwGetJournal.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetjournal_DoWork);
            this.bwGetJournal.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetjournal_RunWorkerCompleted);
            // 
            // journalGrid
            // 
            this.journalGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.journalGrid.Location = new System.Drawing.Point(12, 28);
            this.journalGrid.Name = "journalGrid";
            this.journalGrid.Size = new System.Drawing.Size(461, 268);
            this.journalGrid.TabIndex = 11;
            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.utm.LockToolbars = true;
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
            mainToolbar.DockedColumn = 0;
            mainToolbar.DockedRow = 0;
            mainToolbar.FloatingLocation = new System.Drawing.Point(207, 285);
            mainToolbar.FloatingSize = new System.Drawing.Size(100, 44);
            mainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            exitTool});
            mainToolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.True;
            mainToolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            mainToolbar.Text = "mainToolbar";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            mainToolbar});
            appearance2.Image = global::VALSANO.Web.SmartBudget.Forms.Properties.Resources.exit;
            appExitTool.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            appExitTool.SharedPropsInternal.Caption = "Выход";
            this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            appExitTool});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
            // 
            // _FormOperationJournal_Toolbars_Dock_Area_Left
            // 
            this._FormOperationJournal_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationJournal_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationJournal_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormOperationJournal_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationJournal_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormOperationJournal_Toolbars_Dock_Area_Left.Name = "_FormOperationJournal_Toolbars_Dock_Area_Left";
            this._FormOperationJournal_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 274);
            this._FormOperationJournal_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // _FormOperationJournal_Toolbars_Dock_Area_Right
            // 
            this._FormOperationJournal_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationJournal_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationJournal_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormOperationJournal_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationJournal_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(485, 28);
            this._FormOperationJournal_Toolbars_Dock_Area_Right.Name = "_FormOperationJournal_Toolbars_Dock_Area_Right";
            this._FormOperationJournal_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 274);
            this._FormOperationJournal_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // _FormOperationJournal_Toolbars_Dock_Area_Top
            // 
            this._FormOperationJournal_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationJournal_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationJournal_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormOperationJournal_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationJournal_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormOperationJournal_Toolbars_Dock_Area_Top.Name = "_FormOperationJournal_Toolbars_Dock_Area_Top";
            this._FormOperationJournal_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(485, 28);
            this._FormOperationJournal_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // _FormOperationJournal_Toolbars_Dock_Area_Bottom
            // 
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 302);
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.Name = "_FormOperationJournal_Toolbars_Dock_Area_Bottom";
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(485, 0);
            this._FormOperationJournal_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // FormOperationJournal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 325);
            this.Controls.Add(this.journalGrid);
            this.Controls.Add(this._FormOperationJournal_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormOperationJournal_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormOperationJournal_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormOperationJournal_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormOperationJournal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Журнал операций";
            this.Load += new System.EventHandler(this.FormOperationJournal_Load);
            ((System.ComponentModel.ISupportInitialize)(this.journalGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
