/*
 * Shows the current user's name, linked organisation, accounts and per-document status counts,
 * with data fetched by background workers. On load a worker gets the service, requests the user
 * info and unpacks it into a DataSet. The completion handler then fills the labels and binds table
 * 0 to the accounts grid and table 1 to the document grid. Double-clicking a document row starts a
 * second worker with that row's mode and param, unpacks the reply into text and opens it in
 * FormPrint. The status manager shows progress during each request, and the load worker is kept so
 * closing the form can ask it to cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class FormInfo : Classes.BoundsStorableForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created in the constructor after InitializeComponent, since it wraps the status bar that
        /// InitializeComponent builds.
        /// </summary>
        private readonly StatusBarManager m_statusManager;
        /// <summary>
        /// Holds only the load worker; the double-click request's worker is not stored here.
        /// </summary>
        private BackgroundWorker m_currentWorker;

        #region Designer code

        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private Label label1;
        private Label userNameLabel;
        private UltraGrid accountsGrid;
        private Label nameLabel;
        private Label label3;
        private Label innLabel;
        private Label label5;
        private UltraGrid additionalGrid;
        private Label label2;
        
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
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormInfo));
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.label1 = new System.Windows.Forms.Label();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.accountsGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.nameLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.innLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.additionalGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.accountsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.additionalGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 268);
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
            this.statusBar.Size = new System.Drawing.Size(590, 23);
            this.statusBar.TabIndex = 1;
            this.statusBar.Text = "statusBar";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Пользователь :  ";
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new System.Drawing.Point(104, 18);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(0, 13);
            this.userNameLabel.TabIndex = 3;
            // 
            // accountsGrid
            // 
            this.accountsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.accountsGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.accountsGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.accountsGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.accountsGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.accountsGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.accountsGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.accountsGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.accountsGrid.DisplayLayout.Override.AllowGroupMoving = Infragistics.Win.UltraWinGrid.AllowGroupMoving.NotAllowed;
            this.accountsGrid.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.accountsGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.accountsGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.accountsGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.accountsGrid.Location = new System.Drawing.Point(15, 82);
            this.accountsGrid.Name = "accountsGrid";
            this.accountsGrid.Size = new System.Drawing.Size(566, 80);
            this.accountsGrid.TabIndex = 4;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(104, 42);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(0, 13);
            this.nameLabel.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Наименование :  ";
            // 
            // innLabel
            // 
            this.innLabel.AutoSize = true;
            this.innLabel.Location = new System.Drawing.Point(104, 66);
            this.innLabel.Name = "innLabel";
            this.innLabel.Size = new System.Drawing.Size(0, 13);
            this.innLabel.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(43, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "ИНН :  ";
            // 
            // additionalGrid
            // 
            this.additionalGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.additionalGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.additionalGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.additionalGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.additionalGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.additionalGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.additionalGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.additionalGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.additionalGrid.DisplayLayout.Override.AllowGroupMoving = Infragistics.Win.UltraWinGrid.AllowGroupMoving.NotAllowed;
            this.additionalGrid.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.additionalGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.additionalGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.additionalGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.additionalGrid.Location = new System.Drawing.Point(12, 181);
            this.additionalGrid.Name = "additionalGrid";
            this.additionalGrid.Size = new System.Drawing.Size(566, 81);
            this.additionalGrid.TabIndex = 9;
            this.additionalGrid.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.additionalGrid_DoubleClickRow);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 165);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Информация по документам:";
            // 
            // FormInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(590, 291);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.additionalGrid);
            this.Controls.Add(this.innLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.accountsGrid);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "FormInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Информация о пользователе";
            this.Load += new System.EventHandler(this.FormInfo_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormInfo_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.accountsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.additionalGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        } 

        #endregion

        public FormInfo()
        {
            InitializeComponent();
            
            m_statusManager = new StatusBarManager(this.statusBar, null);
            // Restores the saved window bounds; FormClosing saves them again with SaveBounds.
            LoadBounds();
        }
        
        private void FormInfo_Load(object sender, EventArgs e)
        {
            userNameLabel.Text = SmartClientSettings.UserName;
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Получение данных", false, false);
            // The returned worker is kept so FormClosing can request cancellation while it is
            // still busy.
            m_currentWorker = Utils.StartToWork(GetInfoDoWork, GetInfoRunWorkerCompleted, null);
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. Its result is one of three things:
        /// the failed service lookup, the server's query result, or an error result built from the
        /// caught exception.
        /// </summary>
        private static void GetInfoDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ServerGetResult sr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sr.S)
                {
                    // Passing the failed lookup through lets the completion handler show its
                    // message and close the form.
                    e.Result = sr;
                    return;
                }

                ServerQueryResult r = sr.Service.GetUserInfo(SmartClientSettings.ConnectionString);
                // Set before the success check so a failed query still reaches the completion
                // handler for display.
                e.Result = r;

                if (!r.S)
                {
                    ClientLogger.Error("Ошибка на сервисе при получении данных о счетах пользователя на СЕРВЕРЕ " + r.L);
                    return;
                }

                // Replaces the packed bytes with the DataSet, so the completion handler can read D
                // directly as a DataSet.
                r.D = Misc.UnPackData<DataSet>(r.D as byte[]);
            }
            catch (Exception exe)
            {
                ClientLogger.Error("Ошибка получения данных о счетах пользователя", exe);
                e.Result = ServiceWrapper.GetResultObject(null, false, "", exe.Message);
            }
        }

        private void GetInfoRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                m_statusManager.ShowProgress = false;
                // Cleared before the cancel check so FormClosing never cancels a worker that has
                // already finished.
                m_currentWorker = null;
                // For a cancelled BackgroundWorker, reading e.Result throws, so this must return
                // before Result is touched.
                if (e.Cancelled) return;

                ServerResult r = e.Result as ServerResult;
                // A true return is treated as an error: the message is shown and the form closes.
                if (CommonUtils.ShowErrMsg(r, "Ошибка получения информации по счетам. "))
                {
                    Close();
                    return;
                }

                DataSet ds = ((ServerQueryResult)r).D as DataSet;
                // With no rows, both labels show the placeholder, the grids stay unbound and
                // InitGrids is skipped. Otherwise the labels come from the first row only; with
                // three accounts, the grid lists all three.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    nameLabel.Text = "<нет привязки>";
                    innLabel.Text = "<нет привязки>";
                    return;
                }
                nameLabel.Text = ds.Tables[0].Rows[0]["corr_n"].ToString();
                innLabel.Text = ds.Tables[0].Rows[0]["ccorr"].ToString();
                accountsGrid.DataSource = ds.Tables[0];
                additionalGrid.DataSource = ds.Tables[1];
                InitGrids();
            }
            catch (Exception exe)
            {
                ClientLogger.Error("Ошибка отображения информации по счетам. ", exe);
                MessageBox.Show("Ошибка отображения информации по счетам.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Needs both grids already bound so that Bands[0] has columns. In each grid only two
        /// columns stay visible and get captions; keys are matched ignoring case, so "CACCOUNT"
        /// also matches.
        /// </summary>
        private void InitGrids()
        {
            foreach (UltraGridColumn col in accountsGrid.DisplayLayout.Bands[0].Columns)
            {
                if (col.Key.Equals("caccount", StringComparison.InvariantCultureIgnoreCase))
                {
                    col.Header.Caption = "Счета пользователя";
                    continue;
                }
                if (col.Key.Equals("corr_n", StringComparison.InvariantCultureIgnoreCase))
                {
                    col.Header.Caption = "Краткое наименование";
                    continue;
                }
                col.Hidden = true;
            }

            foreach (UltraGridColumn col in additionalGrid.DisplayLayout.Bands[0].Columns)
            {
                if (col.Key.Equals("msg", StringComparison.InvariantCultureIgnoreCase))
                {
                    col.Header.Caption = "Статус";
                    continue;
                }
                if (col.Key.Equals("count", StringComparison.InvariantCultureIgnoreCase))
                {
                    col.Header.Caption = "Количество";
                    continue;
                }
                col.Hidden = true;
            }
        }

        private void FormInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                // This only requests cancellation. The completion handler still runs, and it sees
                // Cancelled and returns early.
                m_currentWorker.CancelAsync();
            }
            SaveBounds();
        }

        private void additionalGrid_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            try
            {
                if (additionalGrid.ActiveRow == null) return;

                // The row's mode and param are passed to the worker as display text.
                string[] oArgs = new string[] { additionalGrid.ActiveRow.Cells["mode"].Text, additionalGrid.ActiveRow.Cells["param"].Text };
                object oValue = additionalGrid.ActiveRow.Cells["param"].Value;
                if (!Misc.IsStringEmpty(oValue) && oValue is DateTime)
                {
                    // A DateTime param is instead sent as a dotted year.month.day string rather
                    // than the cell's display text.
                    oArgs[1] = ((DateTime)oValue).ToString("yyyy.MM.dd");
                }
                m_statusManager.StartProgress("Получение данных", false, false);
                Utils.StartToWork(AdditionalInfoWorkHandler, AdditionalInfoCompleteHandler, oArgs);
            }
            catch (Exception exe)
            {
                ClientLogger.Error("Ошибка открытия протокола.", exe);
                MessageBox.Show("Ошибка открытия протокола.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Mode and param are declared outside the try so the catch can include them in the log.
        /// </summary>
        private static void AdditionalInfoWorkHandler(object sender, DoWorkEventArgs e)
        {
            string strMode = "";
            string strParam = "";

            try
            {
                string[] args = e.Argument as string[];
                strMode = args[0];
                strParam = args[1];
                
                ServerGetResult sr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sr.S)
                {
                    ClientLogger.Error("Ошибка получения сервиса. " + sr.L);
                    e.Result = sr;
                    return;
                }

                ServerQueryResult r = sr.Service.GetAdditionalInfoData(SmartClientSettings.ConnectionString, strMode, strParam);
                e.Result = r;

                if (!r.S)
                {
                    ClientLogger.Error("Ошибка получения дополнительных данных с сервиса. " + r.L);
                    return;
                }

                // The completion handler reads D as this unpacked string.
                r.D = Misc.UnPackData<string>(r.D as byte[]);
            }
            catch (Exception exe)
            {
                ClientLogger.Error(string.Format("Ошибка получения дополнительной информации по режиму [{0},{1}]. ", strMode, strParam), exe);
            }
        }

        private void AdditionalInfoCompleteHandler(object sender, RunWorkerCompletedEventArgs args)
        {
            m_statusManager.ShowProgress = false;
            ServerQueryResult r = args.Result as ServerQueryResult;
            if (CommonUtils.ShowErrMsg(r, "Ошибка получения данных. "))
            {
                return;
            }

            try
            {
                FormPrint form = new FormPrint(r.D as string);
                // The title is read from whichever row is active when the request completes.
                form.Text = additionalGrid.ActiveRow.Cells["msg"].Text;
                form.ShowDialog();
            }
            catch (Exception exe)
            {
                ClientLogger.Error("Ошибка просмотра дополнительной информации. ", exe);
            }
        }
    }
}
