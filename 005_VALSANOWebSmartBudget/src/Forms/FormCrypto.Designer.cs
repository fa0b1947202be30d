using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormCrypto
    {
        #region Private constants

        private const string LINK_COLUMN = "link";   

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// INTERNAL: Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        #region Fields

        private System.ComponentModel.IContainer components = null;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid;
        private Infragistics.Win.Misc.UltraButton ubSign;
        private Infragistics.Win.Misc.UltraButton ubExit;

#pragma warning disable 649
        internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
#pragma warning restore 649

        private System.ComponentModel.BackgroundWorker m_currentWorker;

        private readonly string[] m_links;
        private readonly string[][] m_primaryPaths;
        private readonly string m_documentCode;
        
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel5 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusProgress1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel6 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCrypto));
            this.ultraGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ubSign = new Infragistics.Win.Misc.UltraButton();
            this.ubExit = new Infragistics.Win.Misc.UltraButton();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.ubDelete = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGrid
            // 
            this.ultraGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            appearance1.BackColor = System.Drawing.SystemColors.Control;
            appearance1.BackColor2 = System.Drawing.SystemColors.Control;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            appearance1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGrid.DisplayLayout.Appearance = appearance1;
            this.ultraGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.ultraGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGrid.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ultraGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGrid.DisplayLayout.GroupByBox.Hidden = true;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ultraGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGrid.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGrid.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.ultraGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGrid.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGrid.DisplayLayout.Override.CellAppearance = appearance8;
            this.ultraGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            this.ultraGrid.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGrid.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.ultraGrid.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.ultraGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ultraGrid.DisplayLayout.Override.RowAppearance = appearance11;
            this.ultraGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.ultraGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGrid.Location = new System.Drawing.Point(12, 12);
            this.ultraGrid.Name = "ultraGrid";
            this.ultraGrid.Size = new System.Drawing.Size(668, 303);
            this.ultraGrid.TabIndex = 0;
            // 
            // ubSign
            // 
            this.ubSign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubSign.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPButton;
            this.ubSign.Location = new System.Drawing.Point(474, 321);
            this.ubSign.Name = "ubSign";
            this.ubSign.Size = new System.Drawing.Size(100, 23);
            this.ubSign.TabIndex = 10;
            this.ubSign.Tag = "";
            this.ubSign.Text = "Подписать";
            this.ubSign.Click += new System.EventHandler(this.ubSign_Click);
            // 
            // ubExit
            // 
            this.ubExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubExit.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPButton;
            this.ubExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ubExit.Location = new System.Drawing.Point(580, 321);
            this.ubExit.Name = "ubExit";
            this.ubExit.Size = new System.Drawing.Size(100, 23);
            this.ubExit.TabIndex = 11;
            this.ubExit.Tag = "";
            this.ubExit.Text = "Выход";
            this.ubExit.Click += new System.EventHandler(this.ubExit_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 350);
            this.statusBar.Name = "statusBar";
            statusPanel5.Key = "status";
            statusPanel5.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusProgress1.Key = "progress";
            statusProgress1.ProgressBarInfo.Maximum = 500;
            statusProgress1.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            statusProgress1.Width = 300;
            statusPanel6.Key = "period";
            statusPanel6.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusPanel6.ToolTipText = "Расчетный период";
            statusPanel6.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel5,
            statusProgress1,
            statusPanel6});
            this.statusBar.Size = new System.Drawing.Size(692, 23);
            this.statusBar.TabIndex = 12;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // ubDelete
            // 
            this.ubDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ubDelete.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPButton;
            this.ubDelete.Location = new System.Drawing.Point(12, 321);
            this.ubDelete.Name = "ubDelete";
            this.ubDelete.Size = new System.Drawing.Size(100, 23);
            this.ubDelete.TabIndex = 13;
            this.ubDelete.Tag = "";
            this.ubDelete.Text = "Удалить ЭЦП";
            this.ubDelete.Click += new System.EventHandler(this.ubDelete_Click);
            // 
            // FormCrypto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ubExit;
            this.ClientSize = new System.Drawing.Size(692, 373);
            this.Controls.Add(this.ubDelete);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.ubExit);
            this.Controls.Add(this.ubSign);
            this.Controls.Add(this.ultraGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 300);
            this.Name = "FormCrypto";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Просмотр/установка ЭЦП";
            this.Load += new System.EventHandler(this.FormCrypto_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCrypto_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Public constructor

        public bool HasSigned
        {
            get { return m_hasSigned; }
        }

        private DataSet m_signInfoDataSet;
        private readonly StatusBarManager m_statusmanager;

        private CryptoApi m_signer;

        private bool m_isPrimary;

        private bool m_hasSigned;

        private bool m_isUseSigning = true;
        private bool m_isAllowModify = true;
        private string m_message = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="links">Айдишники строк связи документ - первичная терминология</param>
        /// <param name="documentCode">Код документа</param>
        public FormCrypto(string[] links, string documentCode)
        {
            InitializeComponent();

            m_links = links;
            m_documentCode = documentCode;

            m_statusmanager = new StatusBarManager(statusBar);
            LoadBounds();
        }
        public FormCrypto(string documentCode, string[] links, string[][] primaryPaths)
        {
            InitializeComponent();
            m_links = links;
            m_primaryPaths = primaryPaths;
            m_documentCode = documentCode;
            m_statusmanager = new StatusBarManager(statusBar);
            LoadBounds();
        }
        #endregion

        #region Private methods

        #region Form events handling

        /// <summary>
        /// При загрузке формы получаем список подписей к данному документу.
        /// </summary>
        private void FormCrypto_Load(object sender, EventArgs e)
        {
            m_isPrimary = PrimaryDocumentSchema.PRIMARY_OBJECT_CODE.Equals(m_documentCode, StringComparison.InvariantCultureIgnoreCase);

            LoadSignInfo();
        }

        /// <summary>
        /// При загрузке формы получаем список подписей к данному документу.
        /// </summary>
        private void LoadSignInfo()
        {
            m_currentWorker = Utils.StartToWork(bwGetSignInfo_DoWork, bwGetSignInfo_RunWorkerCompleted, null);
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Получение информации об ЭЦП");
        }

        private void bwGetSignInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            m_signInfoDataSet = null;

            try
            {
                ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

                if (!result.S)
                {
                    e.Result = result;
                    return;
                }

                // WEB-1865
                ServerQueryResult useSigningResult = result.Service.IsUseSigning(SmartClientSettings.ConnectionString);
                if (useSigningResult.S)
                {
                    m_isUseSigning = (bool)useSigningResult.D;
                }

                ServerQueryResult queryResult = result.Service.GetSignatures(SmartClientSettings.ConnectionString, m_documentCode, m_links);

                e.Result = queryResult;

                if (!queryResult.S)
                {
                    ClientLogger.Error("Ошибка на сервисе при получении информации об ЭЦП. " + queryResult.L);

                    return;
                }

                m_signInfoDataSet = Misc.UnPackData<DataSet>(queryResult.D as byte[]);

                // WEB-3564 запрет подписания первичного документа в случае, если начисление закрыто
                string message;
                foreach (string link in m_links)
                {
                    if (!CommonUtils.IsAllowServerModify(m_documentCode, link, out message))
                    {
                        ClientLogger.Error(string.Format("Попытка подписания документа запрещенного к подписыванию. {0}. [{1},{2}]", message, m_documentCode, link));
                        m_isAllowModify = false;
                        m_message = message;
                        break;
                    }
                }
            }
            catch (Exception except)
            {
                ClientLogger.Error("Не удалось получить информацию об имеющихся ЭЦП.", except);
                e.Result = ServiceWrapper.GetResultObject(null, except);
                return;
            }
        }

        private void bwGetSignInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;

            if (e.Cancelled)
            {
                return;
            }

            ServerResult serverResult = e.Result as ServerResult;

            if (CommonUtils.ShowErrMsg(serverResult, "Произошла ошибка при получении данных об имеющихся ЭЦП. "))
            {
                Close();
                return;
            }

            ultraGrid.DataSource = m_signInfoDataSet.Tables[0];
            InitGrid(m_signInfoDataSet.Tables[0]);

            // WEB-1865
            ubSign.Enabled = m_isUseSigning && m_isAllowModify;

            if (!m_isAllowModify)
            {
                MessageBox.Show(string.Format("Попытка подписания документа(ов) запрещенного(ых) к подписыванию. {0}", m_message),
                                "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void InitGrid(DataTable table)
        {
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_COLUMN) != -1)
            {
                ultraGrid.DisplayLayout.Bands[0].Columns[LINK_COLUMN].Hidden = true;
            }
            string dateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

            foreach (DataColumn column in table.Columns)
            {
                if (column.DataType.ToString().Equals("System.DateTime", StringComparison.InvariantCultureIgnoreCase))
                    ultraGrid.DisplayLayout.Bands[0].Columns[column.ColumnName].Format = dateTimeFormat;
            }
        }

        /// <summary>
        /// Подпись документа.
        /// </summary>
        private void bwSign_DoWork(object sender, DoWorkEventArgs e)
        {
            SignDocumentResult serverResult;
            try
            {
                serverResult = new SignDocumentResult { S = false };
                CryptoSettings settings = e.Argument as CryptoSettings;
                e.Result = serverResult;

                if (settings == null || Misc.IsStringEmpty(settings.CertID))
                {
                    ClientLogger.Error("Не задан идентификатор ключа.");
                    serverResult.E = "Не задан идентификатор ключа.";
                    return;
                }

                int count = m_signInfoDataSet.Tables[1].Rows.Count;

                ClientLogger.Debug(String.Format("Число подписываемых документов {0} = {1}",
                                                                       m_signInfoDataSet.Tables[0].Rows.Count, count));
                
                string[] links = new string[count];
                string[] signs = new string[count];
                if (m_isPrimary)
                {
                    for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                    {
                        links[i] = m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN].ToString();
                        var data = PrimaryManager.LoadPrimaryDocument(m_primaryPaths[i]);
                        if (!data.S)
                        {
                            ClientLogger.Error("Ошибка загрузки первичного документа " + string.Join(", ", m_primaryPaths[i] ?? new string[0]) + " с сервиса. ");
                            serverResult.E = data.U;
                            return;
                        }

                        string path = ((ServerQueryResult)data).D as string;
                        m_currentWorker.ReportProgress(i);
                        ClientLogger.Debug("Подписываем файл " + path);
                        string sign = m_signer.CalculateURL("file:///" + path, settings.CertID);

                        if (Misc.IsStringEmpty(sign))
                        {
                            ClientLogger.Debug("Ошибка подписания первичного документа.[" + settings.CertID + "][" + path + "]");
                            serverResult.E = "Ошибка подписания первичного документа";
                            return;
                        }
                        signs[i] = sign;
                    }
                }
                else
                {
                    for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                    {
                        ClientLogger.Debug(String.Format("Данные ЭЦП [{0}, № {1}]", m_documentCode, i));

                        object link = m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN];
                        if (Misc.IsStringEmpty(link))
                        {
                            ClientLogger.Error("Ошибка получения линка документа #" + i);
                        }
                        else
                        {
                            links[i] = link.ToString();

                            object obj = m_signInfoDataSet.Tables[1].Rows[i]["text"];
                            if (Misc.IsStringEmpty(obj))
                            {
                                ClientLogger.Error("Ошибка получения сигнатуры документа #" + i + " link=" + links[i]);
                            }
                            else
                            {
                                string document = obj.ToString();

                                if (m_currentWorker != null)
                                {
                                    m_currentWorker.ReportProgress(i);
                                }

                                ClientLogger.Debug("Вызываем GetSignature.");

                                signs[i] = m_signer.GetSignature(document, settings.CertID, settings.Provider);

                                if (string.IsNullOrEmpty(signs[i]))
                                {
                                    ClientLogger.Error("Процедура формирования ЭЦП вернула пустую строку.[" + settings.CertID + "][" + settings.Provider + "][" + document + "]");
                                    serverResult.E = "Процедура формирования ЭЦП вернула пустую строку.";
                                    return;
                                }
                            }
                        }
                    }
                }

                ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

                if (!result.S)
                {
                    ClientLogger.Error("Ошибка подключения к сервису. " + result.L);
                    serverResult.E = result.U;
                    return;
                }

                ClientLogger.Debug("Сохраняем сигнатуры на сервис.");
                serverResult = result.Service.SetSignatures(SmartClientSettings.ConnectionString, m_documentCode, links, signs);

                if (serverResult == null)
                {
                    ClientLogger.Error("Сервис вернул пустой результат подписывания.");
                    return;
                }

                e.Result = serverResult;

                if (!serverResult.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при подписании документа. {0}", serverResult.E));
                }
            }
            catch (Exception except)
            {
                ClientLogger.Error("Ошибка подписания документа. ", except);
                e.Result = new SignDocumentResult { S = false, E = except.Message };
                return;
            }
        }

        private void bwSign_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;
            SetButtonsState(true);

            if (e.Cancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            var result = e.Result as SignDocumentResult;
            if (result == null)
            {
                ClientLogger.Error("Возвращен пустой результат подписывания.");
                MessageBox.Show("Ошибки подписи документа(ов).");
                return;
            }

            string messageList = result.H == null ? "" : Misc.UnPackData<string>(result.H);

            String errormessage;
            if (!result.S)
            {
                errormessage = string.Format("Ошибка установки ЭЦП на сервере: {0}", result.E);
                ClientLogger.Error(errormessage);

                if (Misc.IsStringEmpty(messageList))
                {
                    MessageBox.Show(errormessage,
                            "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return;
                }

                FormPrint pf = new FormPrint(messageList) { Text = @"Ошибка установки ЭЦП" };
                pf.ShowDialog();
                return;

            }
            FormPrint pf1 = new FormPrint(messageList) { Text = @"Установка ЭЦП" };
            pf1.ShowDialog();

            ClientLogger.Debug("Документ успешно подписан");

            m_hasSigned = true;
            
            LoadSignInfo();
        }

        private static void bwGetSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            ServerResult serverResult = CryptoSettings.GetCryptoSettings();

            if (!serverResult.S)
            {
                ClientLogger.Error("Не удалось получить крипто-настройки: алгоритм подписывания, идентификатор ключа. " + serverResult.L);
            }
            e.Result = serverResult;
        }

        private void bwGetSettings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;

            if (e.Cancelled)
            {
                return;
            }

            ServerResult serverResult = e.Result as ServerResult;

            if (CommonUtils.ShowErrMsg(serverResult, "Не удалось получить крипто-настройки. "))
            {
                return;
            }

            CryptoSettings settings = (CryptoSettings)((ServerQueryResult)serverResult).D;

            if (Misc.IsStringEmpty(settings.CertID))
            {
                settings.CertID = m_signer.SelCertificate("");
            }

            ClientLogger.Debug("Крипто настройки успешно получены.");

            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Установка ЭЦП");

            m_currentWorker = Utils.StartToWork(bwSign_DoWork, bwSign_ProgressChanged, bwSign_RunWorkerCompleted, settings);
        }

        private void bwSign_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int percent = 0;

            if (e != null)
            {
                percent = e.ProgressPercentage;
            }
            string message;
           if (percent < m_signInfoDataSet.Tables[1].Rows.Count)
           {
               message = string.Format("Вычисление подписи: {0} из {1}",
                                          percent, m_signInfoDataSet.Tables[1].Rows.Count);
           }
           else
           {
               message = "Сохранение на сервер";
           }
           
           m_statusmanager.StartProgress(message);
        }
       
        /// <summary>
        /// Процесс подписывания документа формы
        /// </summary>
        private void ubSign_Click(object sender, EventArgs e)
        {
            m_signer = new CryptoApi();

            ClientLogger.Debug(string.Format("Версия dll подписывания [{0}]", m_signer.GetVersion()));

            m_statusmanager.ShowProgress = true;
            m_currentWorker = Utils.StartToWork(bwGetSettings_DoWork, bwGetSettings_RunWorkerCompleted, null);
            
            ubSign.Enabled = false;
            m_statusmanager.StartProgress("Получение крипто-настроек для подписи документа");
        }

        private void ubExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormCrypto_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void ubDelete_Click(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = true;

            m_currentWorker = Utils.StartToWork(bwDeleteSigns_DoWork, bwDeleteSigns_Complete, null);
            SetButtonsState(false);
            m_statusmanager.StartProgress("Получение крипто-настроек для подписи документа");
        }

        private void bwDeleteSigns_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = "";
            try
            {
                ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

                if (!result.S)
                {
                    ClientLogger.Error("Не удалось подключить к web-сервису для удаления подписи. " + result.L);
                    return;
               }

                List<string> links = new List<string>();

                for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                {
                    links.Add(m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN].ToString());
                }

                ServerQueryResult serverResult = result.Service.DeleteSignatures(SmartClientSettings.ConnectionString, links.ToArray(), m_documentCode);
                if (!serverResult.S)
                {
                    return;
                }

                e.Result = Misc.UnPackData<string>(serverResult.D as byte[]);
            }
            catch (Exception except)
            {
                ClientLogger.Error("Ошибка удаления подписей документов. ", except);
            }
        }

        private void bwDeleteSigns_Complete(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;

            if (e.Cancelled)
            {
                return;
            }
            var result = e.Result as string;

            SetButtonsState(true);

            if (Misc.IsStringEmpty(result))
            {
                MessageBox.Show("Ошибка удаления ЭЦП документа(ов).",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            FormPrint pf = new FormPrint(result) { Text = @"Удаление ЭЦП" };
            pf.ShowDialog();

            ClientLogger.Debug("Подписи документов успешно удалены.");

            m_hasSigned = false;
            
            LoadSignInfo();
        }
        
        private void SetButtonsState(bool state)
        {
            // WEB-1865
            ubSign.Enabled = state && m_isUseSigning && m_isAllowModify;
            ubDelete.Enabled = state;
        }

        #endregion

        #endregion

        private Infragistics.Win.Misc.UltraButton ubDelete;
    }
}
