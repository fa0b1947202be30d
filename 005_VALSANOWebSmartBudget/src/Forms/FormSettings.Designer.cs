namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormSettings
    {
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl utcSettings;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Infragistics.Win.Misc.UltraGroupBox ugbCountPeriod;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor udteEnd;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor udteBegin;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceChangeDateEveryDay;
        private Infragistics.Win.Misc.UltraLabel ulShowFor;
        private Infragistics.Win.Misc.UltraLabel ulEndDate;
        private Infragistics.Win.Misc.UltraLabel ulBeginDate;
        private Infragistics.Win.Misc.UltraLabel ulCurrentDate;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor uceShowFor;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor udteCurrent;
        private Infragistics.Win.Misc.UltraButton ubSaveToServer;
        private Infragistics.Win.Misc.UltraGroupBox ugbServerSettings;
        private Infragistics.Win.Misc.UltraGroupBox ugbCaching;
        private Infragistics.Win.Misc.UltraButton ubOK;
        private Infragistics.Win.Misc.UltraButton ubCancel;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceForceNode;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceForceToolbar;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceForceDocumentSchema;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteSqlTimeout;
        private Infragistics.Win.Misc.UltraLabel ulSqlTimeOut;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteDataBase;
        private Infragistics.Win.Misc.UltraLabel ulDataBase;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteSqlServer;
        private Infragistics.Win.Misc.UltraLabel ulSqlServer;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteServiceTimeout;
        private Infragistics.Win.Misc.UltraLabel ulServiceTimeOut;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteAppServer;
        private Infragistics.Win.Misc.UltraLabel ulAppServer;
        private Infragistics.Win.Misc.UltraButton ubUpdateDictionary;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceForceDates;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceForceComplexSettings;
        private Infragistics.Win.Misc.UltraButton ubTemporaryFiles;
        private Infragistics.Win.Misc.UltraButton ubShowLog;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
        private Infragistics.Win.Misc.UltraGroupBox ugbLogging;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet uosLogging;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceRefreshDocList;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor personalAccountEdit;
        private Infragistics.Win.Misc.UltraButton registerButton;
        private Infragistics.Win.Misc.UltraButton updateServerData;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private Infragistics.Win.Misc.UltraButton ultraButton1;
        private Infragistics.Win.Misc.UltraButton ultraButton2;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTextEditor1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.Misc.UltraButton ultraButton3;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditor1;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraComboEditor1;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditor2;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditor3;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditor2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraButton logCopyButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openReaderDllDialog;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl5;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox3;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor showConnectDialogCheck;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor keepAliveCheck;
        private Infragistics.Win.Misc.UltraLabel connLabel;
        private System.Windows.Forms.ComboBox connCombo;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceLan;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceCompressPrimary;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox4;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox5;
        private System.Windows.Forms.CheckBox allowConfigDeleteCheckBox;
        private System.Windows.Forms.CheckBox showLocalCheckBox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceSignPrimarySave;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceSaveServerDocs;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor readerDllPath;
        private Infragistics.Win.Misc.UltraLabel ultraLabel11;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox6;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor primaryPath;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private Infragistics.Win.Misc.UltraButton clearCacheButton;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl6;
        private Infragistics.Win.Misc.UltraGroupBox webServiceGroupBox;
        private Infragistics.Win.Misc.UltraButton execWebService;
        private System.Windows.Forms.CheckBox clearTempBox;
        private System.Windows.Forms.CheckBox clearCacheBox;
        private System.Windows.Forms.CheckBox checkPrimary;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager;
        private Infragistics.Win.Misc.UltraButton backupButton;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox7;
        private System.Windows.Forms.ComboBox cmbRepGenFormat;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox8;
        private Infragistics.Win.Misc.UltraLabel ultraLabel9;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Восстановление локальных справочников на указанную дату", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo2 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Обязательно сохраните backup первичных документов сохраненных на сервисе.", Infragistics.Win.ToolTipImage.Default, "Внимание! Функция экспериментальная!!!", Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo3 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Очищает папку Temp на web-сервисе", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo4 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Устанавливает на web-сервисе признак принудительного обновления кэша пользователей", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo5 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Зарегистрировать библиотеку печати", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab5 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo6 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Открыть  окно управления  кэшем", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo7 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Очистить из кэша все, кроме локальных документов", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGroupBox8 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
            this.cmbRepGenFormat = new System.Windows.Forms.ComboBox();
            this.ugbCountPeriod = new Infragistics.Win.Misc.UltraGroupBox();
            this.updateServerData = new Infragistics.Win.Misc.UltraButton();
            this.personalAccountEdit = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ubSaveToServer = new Infragistics.Win.Misc.UltraButton();
            this.udteCurrent = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.uceShowFor = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.udteEnd = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.udteBegin = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.uceChangeDateEveryDay = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ulShowFor = new Infragistics.Win.Misc.UltraLabel();
            this.ulEndDate = new Infragistics.Win.Misc.UltraLabel();
            this.ulBeginDate = new Infragistics.Win.Misc.UltraLabel();
            this.ulCurrentDate = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ugbServerSettings = new Infragistics.Win.Misc.UltraGroupBox();
            this.uteSqlTimeout = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ulSqlTimeOut = new Infragistics.Win.Misc.UltraLabel();
            this.uteDataBase = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ulDataBase = new Infragistics.Win.Misc.UltraLabel();
            this.uteSqlServer = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ulSqlServer = new Infragistics.Win.Misc.UltraLabel();
            this.uteServiceTimeout = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ulServiceTimeOut = new Infragistics.Win.Misc.UltraLabel();
            this.uteAppServer = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ulAppServer = new Infragistics.Win.Misc.UltraLabel();
            this.ugbCaching = new Infragistics.Win.Misc.UltraGroupBox();
            this.uceSaveServerDocs = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceRefreshDocList = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceForceComplexSettings = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceForceDates = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ubUpdateDictionary = new Infragistics.Win.Misc.UltraButton();
            this.uceForceToolbar = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceForceDocumentSchema = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceForceNode = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ugbLogging = new Infragistics.Win.Misc.UltraGroupBox();
            this.logCopyButton = new Infragistics.Win.Misc.UltraButton();
            this.uosLogging = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ubShowLog = new Infragistics.Win.Misc.UltraButton();
            this.ultraTabPageControl5 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGroupBox6 = new Infragistics.Win.Misc.UltraGroupBox();
            this.primaryPath = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
            this.readerDllPath = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel11 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraGroupBox4 = new Infragistics.Win.Misc.UltraGroupBox();
            this.uceSignPrimarySave = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceCompressPrimary = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uceLan = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraGroupBox3 = new Infragistics.Win.Misc.UltraGroupBox();
            this.showConnectDialogCheck = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.keepAliveCheck = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.connLabel = new Infragistics.Win.Misc.UltraLabel();
            this.connCombo = new System.Windows.Forms.ComboBox();
            this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGroupBox5 = new Infragistics.Win.Misc.UltraGroupBox();
            this.allowConfigDeleteCheckBox = new System.Windows.Forms.CheckBox();
            this.showLocalCheckBox = new System.Windows.Forms.CheckBox();
            this.ultraTabPageControl6 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGroupBox7 = new Infragistics.Win.Misc.UltraGroupBox();
            this.backupButton = new Infragistics.Win.Misc.UltraButton();
            this.webServiceGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.checkPrimary = new System.Windows.Forms.CheckBox();
            this.execWebService = new Infragistics.Win.Misc.UltraButton();
            this.clearTempBox = new System.Windows.Forms.CheckBox();
            this.clearCacheBox = new System.Windows.Forms.CheckBox();
            this.registerButton = new Infragistics.Win.Misc.UltraButton();
            this.utcSettings = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.ubOK = new Infragistics.Win.Misc.UltraButton();
            this.ubCancel = new Infragistics.Win.Misc.UltraButton();
            this.ubTemporaryFiles = new Infragistics.Win.Misc.UltraButton();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
            this.ultraTextEditor1 = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraButton3 = new Infragistics.Win.Misc.UltraButton();
            this.ultraDateTimeEditor1 = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.ultraComboEditor1 = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraDateTimeEditor2 = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.ultraDateTimeEditor3 = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.ultraCheckEditor2 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openReaderDllDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.clearCacheButton = new Infragistics.Win.Misc.UltraButton();
            this.ultraToolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox8)).BeginInit();
            this.ultraGroupBox8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugbCountPeriod)).BeginInit();
            this.ugbCountPeriod.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.personalAccountEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceShowFor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteBegin)).BeginInit();
            this.ultraTabPageControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugbServerSettings)).BeginInit();
            this.ugbServerSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uteSqlTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteDataBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteSqlServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteServiceTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteAppServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugbCaching)).BeginInit();
            this.ugbCaching.SuspendLayout();
            this.ultraTabPageControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugbLogging)).BeginInit();
            this.ugbLogging.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uosLogging)).BeginInit();
            this.ultraTabPageControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox6)).BeginInit();
            this.ultraGroupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.primaryPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
            this.ultraGroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.readerDllPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox4)).BeginInit();
            this.ultraGroupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).BeginInit();
            this.ultraGroupBox3.SuspendLayout();
            this.ultraTabPageControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox5)).BeginInit();
            this.ultraGroupBox5.SuspendLayout();
            this.ultraTabPageControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox7)).BeginInit();
            this.ultraGroupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webServiceGroupBox)).BeginInit();
            this.webServiceGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utcSettings)).BeginInit();
            this.utcSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraComboEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor3)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.ultraGroupBox8);
            this.ultraTabPageControl1.Controls.Add(this.ugbCountPeriod);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(1, 20);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(593, 256);
            // 
            // ultraGroupBox8
            // 
            this.ultraGroupBox8.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox8.Controls.Add(this.ultraLabel9);
            this.ultraGroupBox8.Controls.Add(this.cmbRepGenFormat);
            this.ultraGroupBox8.Location = new System.Drawing.Point(11, 173);
            this.ultraGroupBox8.Name = "ultraGroupBox8";
            this.ultraGroupBox8.Size = new System.Drawing.Size(572, 56);
            this.ultraGroupBox8.TabIndex = 8;
            this.ultraGroupBox8.Text = "Отчеты";
            // 
            // ultraLabel9
            // 
            this.ultraLabel9.Location = new System.Drawing.Point(5, 26);
            this.ultraLabel9.Name = "ultraLabel9";
            this.ultraLabel9.Size = new System.Drawing.Size(172, 14);
            this.ultraLabel9.TabIndex = 5;
            this.ultraLabel9.Text = "Формат генерируемых отчетов";
            // 
            // cmbRepGenFormat
            // 
            this.cmbRepGenFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRepGenFormat.FormattingEnabled = true;
            this.cmbRepGenFormat.Location = new System.Drawing.Point(183, 23);
            this.cmbRepGenFormat.Name = "cmbRepGenFormat";
            this.cmbRepGenFormat.Size = new System.Drawing.Size(377, 21);
            this.cmbRepGenFormat.TabIndex = 3;
            // 
            // ugbCountPeriod
            // 
            this.ugbCountPeriod.BackColorInternal = System.Drawing.Color.Transparent;
            this.ugbCountPeriod.Controls.Add(this.updateServerData);
            this.ugbCountPeriod.Controls.Add(this.personalAccountEdit);
            this.ugbCountPeriod.Controls.Add(this.ultraLabel1);
            this.ugbCountPeriod.Controls.Add(this.ubSaveToServer);
            this.ugbCountPeriod.Controls.Add(this.udteCurrent);
            this.ugbCountPeriod.Controls.Add(this.uceShowFor);
            this.ugbCountPeriod.Controls.Add(this.udteEnd);
            this.ugbCountPeriod.Controls.Add(this.udteBegin);
            this.ugbCountPeriod.Controls.Add(this.uceChangeDateEveryDay);
            this.ugbCountPeriod.Controls.Add(this.ulShowFor);
            this.ugbCountPeriod.Controls.Add(this.ulEndDate);
            this.ugbCountPeriod.Controls.Add(this.ulBeginDate);
            this.ugbCountPeriod.Controls.Add(this.ulCurrentDate);
            this.ugbCountPeriod.Location = new System.Drawing.Point(10, 3);
            this.ugbCountPeriod.Name = "ugbCountPeriod";
            this.ugbCountPeriod.Size = new System.Drawing.Size(573, 164);
            this.ugbCountPeriod.TabIndex = 0;
            this.ugbCountPeriod.Text = "Расчетный период";
            // 
            // updateServerData
            // 
            this.updateServerData.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.updateServerData.Location = new System.Drawing.Point(309, 133);
            this.updateServerData.Name = "updateServerData";
            this.updateServerData.Size = new System.Drawing.Size(126, 23);
            this.updateServerData.TabIndex = 7;
            this.updateServerData.Text = "Обновить с сервера";
            this.updateServerData.Click += new System.EventHandler(this.updateServerData_Click);
            // 
            // personalAccountEdit
            // 
            appearance1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.personalAccountEdit.Appearance = appearance1;
            this.personalAccountEdit.BackColor = System.Drawing.Color.WhiteSmoke;
            this.personalAccountEdit.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.personalAccountEdit.Location = new System.Drawing.Point(399, 20);
            this.personalAccountEdit.Name = "personalAccountEdit";
            this.personalAccountEdit.ShowOverflowIndicator = true;
            this.personalAccountEdit.Size = new System.Drawing.Size(168, 21);
            this.personalAccountEdit.TabIndex = 5;
            this.personalAccountEdit.TextChanged += new System.EventHandler(this.personalAccountEdit_TextChanged);
            this.personalAccountEdit.Leave += new System.EventHandler(this.personalAccountEdit_Leave);
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Location = new System.Drawing.Point(235, 25);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(158, 19);
            this.ultraLabel1.TabIndex = 7;
            this.ultraLabel1.Text = "Лицевой счет по умолчанию";
            // 
            // ubSaveToServer
            // 
            this.ubSaveToServer.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubSaveToServer.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ubSaveToServer.Location = new System.Drawing.Point(441, 133);
            this.ubSaveToServer.Name = "ubSaveToServer";
            this.ubSaveToServer.Size = new System.Drawing.Size(126, 23);
            this.ubSaveToServer.TabIndex = 8;
            this.ubSaveToServer.Text = "Записать на сервер";
            this.ubSaveToServer.Click += new System.EventHandler(this.ubSaveToServer_Click);
            // 
            // udteCurrent
            // 
            appearance2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteCurrent.Appearance = appearance2;
            this.udteCurrent.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteCurrent.DateTime = new System.DateTime(0L);
            this.udteCurrent.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.udteCurrent.Location = new System.Drawing.Point(112, 20);
            this.udteCurrent.Name = "udteCurrent";
            this.udteCurrent.Size = new System.Drawing.Size(97, 21);
            this.udteCurrent.TabIndex = 0;
            this.udteCurrent.Value = new System.DateTime(0L);
            this.udteCurrent.ValueChanged += new System.EventHandler(this.udteCurrent_ValueChanged);
            this.udteCurrent.Leave += new System.EventHandler(this.udteCurrent_Leave);
            // 
            // uceShowFor
            // 
            appearance3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uceShowFor.Appearance = appearance3;
            this.uceShowFor.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uceShowFor.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.uceShowFor.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uceShowFor.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.uceShowFor.Location = new System.Drawing.Point(113, 106);
            this.uceShowFor.Name = "uceShowFor";
            this.uceShowFor.ShowOverflowIndicator = true;
            this.uceShowFor.Size = new System.Drawing.Size(96, 21);
            this.uceShowFor.TabIndex = 3;
            this.uceShowFor.ValueChanged += new System.EventHandler(this.uceShowFor_ValueChanged);
            // 
            // udteEnd
            // 
            appearance4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteEnd.Appearance = appearance4;
            this.udteEnd.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteEnd.DateTime = new System.DateTime(0L);
            this.udteEnd.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.udteEnd.Location = new System.Drawing.Point(112, 78);
            this.udteEnd.Name = "udteEnd";
            this.udteEnd.Size = new System.Drawing.Size(97, 21);
            this.udteEnd.TabIndex = 2;
            this.udteEnd.Value = new System.DateTime(0L);
            this.udteEnd.ValueChanged += new System.EventHandler(this.udteEnd_ValueChanged);
            // 
            // udteBegin
            // 
            appearance5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteBegin.Appearance = appearance5;
            this.udteBegin.BackColor = System.Drawing.Color.WhiteSmoke;
            this.udteBegin.DateTime = new System.DateTime(0L);
            this.udteBegin.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.udteBegin.Location = new System.Drawing.Point(112, 49);
            this.udteBegin.Name = "udteBegin";
            this.udteBegin.Size = new System.Drawing.Size(97, 21);
            this.udteBegin.TabIndex = 1;
            this.udteBegin.Value = new System.DateTime(0L);
            this.udteBegin.ValueChanged += new System.EventHandler(this.udteBegin_ValueChanged);
            // 
            // uceChangeDateEveryDay
            // 
            this.uceChangeDateEveryDay.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceChangeDateEveryDay.Location = new System.Drawing.Point(7, 136);
            this.uceChangeDateEveryDay.Name = "uceChangeDateEveryDay";
            this.uceChangeDateEveryDay.Size = new System.Drawing.Size(224, 20);
            this.uceChangeDateEveryDay.TabIndex = 4;
            this.uceChangeDateEveryDay.Text = "Менять расчетную дату каждый день";
            this.uceChangeDateEveryDay.CheckedChanged += new System.EventHandler(this.uceChangeDateEveryDay_CheckedChanged);
            this.uceChangeDateEveryDay.Click += new System.EventHandler(this.udteCurrent_Leave);
            // 
            // ulShowFor
            // 
            this.ulShowFor.Location = new System.Drawing.Point(6, 111);
            this.ulShowFor.Name = "ulShowFor";
            this.ulShowFor.Size = new System.Drawing.Size(100, 23);
            this.ulShowFor.TabIndex = 3;
            this.ulShowFor.Text = "Показывать за";
            // 
            // ulEndDate
            // 
            this.ulEndDate.Location = new System.Drawing.Point(6, 82);
            this.ulEndDate.Name = "ulEndDate";
            this.ulEndDate.Size = new System.Drawing.Size(100, 23);
            this.ulEndDate.TabIndex = 2;
            this.ulEndDate.Text = "Конец периода";
            // 
            // ulBeginDate
            // 
            this.ulBeginDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ulBeginDate.Location = new System.Drawing.Point(6, 53);
            this.ulBeginDate.Name = "ulBeginDate";
            this.ulBeginDate.Size = new System.Drawing.Size(100, 23);
            this.ulBeginDate.TabIndex = 1;
            this.ulBeginDate.Text = "Начало периода";
            // 
            // ulCurrentDate
            // 
            this.ulCurrentDate.Location = new System.Drawing.Point(6, 24);
            this.ulCurrentDate.Name = "ulCurrentDate";
            this.ulCurrentDate.Size = new System.Drawing.Size(100, 23);
            this.ulCurrentDate.TabIndex = 0;
            this.ulCurrentDate.Text = "Расчетная дата";
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.ugbServerSettings);
            this.ultraTabPageControl2.Controls.Add(this.ugbCaching);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(593, 256);
            // 
            // ugbServerSettings
            // 
            this.ugbServerSettings.BackColorInternal = System.Drawing.Color.Transparent;
            this.ugbServerSettings.Controls.Add(this.uteSqlTimeout);
            this.ugbServerSettings.Controls.Add(this.ulSqlTimeOut);
            this.ugbServerSettings.Controls.Add(this.uteDataBase);
            this.ugbServerSettings.Controls.Add(this.ulDataBase);
            this.ugbServerSettings.Controls.Add(this.uteSqlServer);
            this.ugbServerSettings.Controls.Add(this.ulSqlServer);
            this.ugbServerSettings.Controls.Add(this.uteServiceTimeout);
            this.ugbServerSettings.Controls.Add(this.ulServiceTimeOut);
            this.ugbServerSettings.Controls.Add(this.uteAppServer);
            this.ugbServerSettings.Controls.Add(this.ulAppServer);
            this.ugbServerSettings.Location = new System.Drawing.Point(277, 3);
            this.ugbServerSettings.Name = "ugbServerSettings";
            this.ugbServerSettings.Size = new System.Drawing.Size(305, 162);
            this.ugbServerSettings.TabIndex = 1;
            this.ugbServerSettings.Text = "Настройки сервера";
            // 
            // uteSqlTimeout
            // 
            appearance6.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteSqlTimeout.Appearance = appearance6;
            this.uteSqlTimeout.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteSqlTimeout.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uteSqlTimeout.Location = new System.Drawing.Point(142, 128);
            this.uteSqlTimeout.Name = "uteSqlTimeout";
            this.uteSqlTimeout.ShowOverflowIndicator = true;
            this.uteSqlTimeout.Size = new System.Drawing.Size(156, 21);
            this.uteSqlTimeout.TabIndex = 4;
            // 
            // ulSqlTimeOut
            // 
            this.ulSqlTimeOut.Location = new System.Drawing.Point(6, 131);
            this.ulSqlTimeOut.Name = "ulSqlTimeOut";
            this.ulSqlTimeOut.Size = new System.Drawing.Size(130, 23);
            this.ulSqlTimeOut.TabIndex = 10;
            this.ulSqlTimeOut.Text = "SQL таймаут";
            // 
            // uteDataBase
            // 
            appearance7.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteDataBase.Appearance = appearance7;
            this.uteDataBase.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteDataBase.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uteDataBase.Location = new System.Drawing.Point(142, 101);
            this.uteDataBase.Name = "uteDataBase";
            this.uteDataBase.ShowOverflowIndicator = true;
            this.uteDataBase.Size = new System.Drawing.Size(156, 21);
            this.uteDataBase.TabIndex = 3;
            // 
            // ulDataBase
            // 
            this.ulDataBase.Location = new System.Drawing.Point(6, 104);
            this.ulDataBase.Name = "ulDataBase";
            this.ulDataBase.Size = new System.Drawing.Size(130, 23);
            this.ulDataBase.TabIndex = 8;
            this.ulDataBase.Text = "База данных";
            // 
            // uteSqlServer
            // 
            appearance8.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteSqlServer.Appearance = appearance8;
            this.uteSqlServer.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteSqlServer.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uteSqlServer.Location = new System.Drawing.Point(142, 74);
            this.uteSqlServer.Name = "uteSqlServer";
            this.uteSqlServer.ShowOverflowIndicator = true;
            this.uteSqlServer.Size = new System.Drawing.Size(156, 21);
            this.uteSqlServer.TabIndex = 2;
            // 
            // ulSqlServer
            // 
            this.ulSqlServer.Location = new System.Drawing.Point(6, 77);
            this.ulSqlServer.Name = "ulSqlServer";
            this.ulSqlServer.Size = new System.Drawing.Size(130, 23);
            this.ulSqlServer.TabIndex = 6;
            this.ulSqlServer.Text = "SQL сервер";
            // 
            // uteServiceTimeout
            // 
            appearance9.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteServiceTimeout.Appearance = appearance9;
            this.uteServiceTimeout.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteServiceTimeout.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uteServiceTimeout.Location = new System.Drawing.Point(142, 47);
            this.uteServiceTimeout.Name = "uteServiceTimeout";
            this.uteServiceTimeout.ShowOverflowIndicator = true;
            this.uteServiceTimeout.Size = new System.Drawing.Size(156, 21);
            this.uteServiceTimeout.TabIndex = 1;
            // 
            // ulServiceTimeOut
            // 
            this.ulServiceTimeOut.Location = new System.Drawing.Point(6, 47);
            this.ulServiceTimeOut.Name = "ulServiceTimeOut";
            this.ulServiceTimeOut.Size = new System.Drawing.Size(130, 23);
            this.ulServiceTimeOut.TabIndex = 4;
            this.ulServiceTimeOut.Text = "Таймаут сервиса";
            // 
            // uteAppServer
            // 
            appearance10.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteAppServer.Appearance = appearance10;
            this.uteAppServer.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uteAppServer.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.uteAppServer.Location = new System.Drawing.Point(142, 20);
            this.uteAppServer.Name = "uteAppServer";
            this.uteAppServer.ShowOverflowIndicator = true;
            this.uteAppServer.Size = new System.Drawing.Size(156, 21);
            this.uteAppServer.TabIndex = 0;
            // 
            // ulAppServer
            // 
            this.ulAppServer.Location = new System.Drawing.Point(6, 20);
            this.ulAppServer.Name = "ulAppServer";
            this.ulAppServer.Size = new System.Drawing.Size(130, 23);
            this.ulAppServer.TabIndex = 0;
            this.ulAppServer.Text = "Сервер приложений";
            // 
            // ugbCaching
            // 
            this.ugbCaching.BackColorInternal = System.Drawing.Color.Transparent;
            this.ugbCaching.Controls.Add(this.uceSaveServerDocs);
            this.ugbCaching.Controls.Add(this.uceRefreshDocList);
            this.ugbCaching.Controls.Add(this.uceForceComplexSettings);
            this.ugbCaching.Controls.Add(this.uceForceDates);
            this.ugbCaching.Controls.Add(this.ubUpdateDictionary);
            this.ugbCaching.Controls.Add(this.uceForceToolbar);
            this.ugbCaching.Controls.Add(this.uceForceDocumentSchema);
            this.ugbCaching.Controls.Add(this.uceForceNode);
            this.ugbCaching.Location = new System.Drawing.Point(10, 3);
            this.ugbCaching.Name = "ugbCaching";
            this.ugbCaching.Size = new System.Drawing.Size(261, 240);
            this.ugbCaching.TabIndex = 0;
            this.ugbCaching.Text = "Параметры обновления";
            // 
            // uceSaveServerDocs
            // 
            this.uceSaveServerDocs.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceSaveServerDocs.Location = new System.Drawing.Point(7, 161);
            this.uceSaveServerDocs.Name = "uceSaveServerDocs";
            this.uceSaveServerDocs.Size = new System.Drawing.Size(240, 35);
            this.uceSaveServerDocs.TabIndex = 8;
            this.uceSaveServerDocs.Text = "Сохранять серверные документы при просмотре";
            // 
            // uceRefreshDocList
            // 
            this.uceRefreshDocList.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceRefreshDocList.Location = new System.Drawing.Point(7, 92);
            this.uceRefreshDocList.Name = "uceRefreshDocList";
            this.uceRefreshDocList.Size = new System.Drawing.Size(240, 20);
            this.uceRefreshDocList.TabIndex = 3;
            this.uceRefreshDocList.Text = "Обновлять список документов";
            // 
            // uceForceComplexSettings
            // 
            this.uceForceComplexSettings.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceForceComplexSettings.Location = new System.Drawing.Point(7, 142);
            this.uceForceComplexSettings.Name = "uceForceComplexSettings";
            this.uceForceComplexSettings.Size = new System.Drawing.Size(240, 20);
            this.uceForceComplexSettings.TabIndex = 5;
            this.uceForceComplexSettings.Text = "Синхронизировать настройки комплекса";
            // 
            // uceForceDates
            // 
            this.uceForceDates.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceForceDates.Location = new System.Drawing.Point(7, 117);
            this.uceForceDates.Name = "uceForceDates";
            this.uceForceDates.Size = new System.Drawing.Size(230, 20);
            this.uceForceDates.TabIndex = 4;
            this.uceForceDates.Text = "Синхронизировать расчетный период";
            // 
            // ubUpdateDictionary
            // 
            this.ubUpdateDictionary.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubUpdateDictionary.Location = new System.Drawing.Point(7, 209);
            this.ubUpdateDictionary.Name = "ubUpdateDictionary";
            this.ubUpdateDictionary.Size = new System.Drawing.Size(166, 23);
            this.ubUpdateDictionary.TabIndex = 7;
            this.ubUpdateDictionary.Text = "Обновить справочники";
            this.ubUpdateDictionary.Click += new System.EventHandler(this.ubUpdateDictionary_Click);
            // 
            // uceForceToolbar
            // 
            this.uceForceToolbar.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceForceToolbar.Location = new System.Drawing.Point(7, 67);
            this.uceForceToolbar.Name = "uceForceToolbar";
            this.uceForceToolbar.Size = new System.Drawing.Size(223, 20);
            this.uceForceToolbar.TabIndex = 2;
            this.uceForceToolbar.Text = "Обновлять панель инструментов";
            // 
            // uceForceDocumentSchema
            // 
            this.uceForceDocumentSchema.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceForceDocumentSchema.Location = new System.Drawing.Point(7, 42);
            this.uceForceDocumentSchema.Name = "uceForceDocumentSchema";
            this.uceForceDocumentSchema.Size = new System.Drawing.Size(223, 20);
            this.uceForceDocumentSchema.TabIndex = 1;
            this.uceForceDocumentSchema.Text = "Обновлять структуру документов";
            // 
            // uceForceNode
            // 
            this.uceForceNode.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceForceNode.Location = new System.Drawing.Point(7, 17);
            this.uceForceNode.Name = "uceForceNode";
            this.uceForceNode.Size = new System.Drawing.Size(223, 20);
            this.uceForceNode.TabIndex = 0;
            this.uceForceNode.Text = "Обновлять узлы навигатора";
            // 
            // ultraTabPageControl3
            // 
            this.ultraTabPageControl3.Controls.Add(this.ugbLogging);
            this.ultraTabPageControl3.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl3.Name = "ultraTabPageControl3";
            this.ultraTabPageControl3.Size = new System.Drawing.Size(593, 256);
            // 
            // ugbLogging
            // 
            this.ugbLogging.BackColorInternal = System.Drawing.Color.Transparent;
            this.ugbLogging.Controls.Add(this.logCopyButton);
            this.ugbLogging.Controls.Add(this.uosLogging);
            this.ugbLogging.Controls.Add(this.ubShowLog);
            this.ugbLogging.Location = new System.Drawing.Point(10, 3);
            this.ugbLogging.Name = "ugbLogging";
            this.ugbLogging.Size = new System.Drawing.Size(261, 250);
            this.ugbLogging.TabIndex = 1;
            this.ugbLogging.Text = "Ведение логов";
            // 
            // logCopyButton
            // 
            this.logCopyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.logCopyButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.logCopyButton.Location = new System.Drawing.Point(6, 221);
            this.logCopyButton.Name = "logCopyButton";
            this.logCopyButton.Size = new System.Drawing.Size(132, 23);
            this.logCopyButton.TabIndex = 2;
            this.logCopyButton.Text = "Копировать лог ...";
            this.logCopyButton.Click += new System.EventHandler(this.logCopyButton_Click);
            // 
            // uosLogging
            // 
            this.uosLogging.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.uosLogging.GlyphInfo = Infragistics.Win.UIElementDrawParams.Office2007RadioButtonGlyphInfo;
            valueListItem1.DataValue = "OFF";
            valueListItem1.DisplayText = "Отключить протоколирование";
            valueListItem2.DataValue = "ERROR";
            valueListItem2.DisplayText = "Протоколировать ошибки";
            valueListItem3.DataValue = "DEBUG";
            valueListItem3.DisplayText = "Полное протоколирование";
            this.uosLogging.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2,
            valueListItem3});
            this.uosLogging.ItemSpacingVertical = 5;
            this.uosLogging.Location = new System.Drawing.Point(6, 19);
            this.uosLogging.Name = "uosLogging";
            this.uosLogging.Size = new System.Drawing.Size(249, 66);
            this.uosLogging.TabIndex = 0;
            this.uosLogging.TextIndentation = 5;
            this.uosLogging.UseMnemonics = true;
            // 
            // ubShowLog
            // 
            this.ubShowLog.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ubShowLog.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubShowLog.Location = new System.Drawing.Point(6, 192);
            this.ubShowLog.Name = "ubShowLog";
            this.ubShowLog.Size = new System.Drawing.Size(132, 23);
            this.ubShowLog.TabIndex = 1;
            this.ubShowLog.Text = "Просмотреть лог";
            this.ubShowLog.Click += new System.EventHandler(this.ubShowLog_Click);
            // 
            // ultraTabPageControl5
            // 
            this.ultraTabPageControl5.Controls.Add(this.ultraGroupBox6);
            this.ultraTabPageControl5.Controls.Add(this.ultraGroupBox2);
            this.ultraTabPageControl5.Controls.Add(this.ultraGroupBox4);
            this.ultraTabPageControl5.Controls.Add(this.ultraGroupBox3);
            this.ultraTabPageControl5.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl5.Name = "ultraTabPageControl5";
            this.ultraTabPageControl5.Size = new System.Drawing.Size(593, 256);
            // 
            // ultraGroupBox6
            // 
            this.ultraGroupBox6.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox6.Controls.Add(this.primaryPath);
            this.ultraGroupBox6.Controls.Add(this.ultraLabel7);
            this.ultraGroupBox6.Location = new System.Drawing.Point(299, 3);
            this.ultraGroupBox6.Name = "ultraGroupBox6";
            this.ultraGroupBox6.Size = new System.Drawing.Size(284, 73);
            this.ultraGroupBox6.TabIndex = 8;
            this.ultraGroupBox6.Text = "Сканер оправдательных документов";
            // 
            // primaryPath
            // 
            appearance11.BackColor = System.Drawing.Color.WhiteSmoke;
            this.primaryPath.Appearance = appearance11;
            this.primaryPath.BackColor = System.Drawing.Color.WhiteSmoke;
            this.primaryPath.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.primaryPath.Location = new System.Drawing.Point(8, 42);
            this.primaryPath.Name = "primaryPath";
            this.primaryPath.ReadOnly = true;
            this.primaryPath.ShowOverflowIndicator = true;
            this.primaryPath.Size = new System.Drawing.Size(270, 21);
            this.primaryPath.TabIndex = 0;
            // 
            // ultraLabel7
            // 
            this.ultraLabel7.Location = new System.Drawing.Point(6, 22);
            this.ultraLabel7.Name = "ultraLabel7";
            this.ultraLabel7.Size = new System.Drawing.Size(256, 23);
            this.ultraLabel7.TabIndex = 0;
            this.ultraLabel7.Text = "Путь для оправдательных документов";
            // 
            // ultraGroupBox2
            // 
            this.ultraGroupBox2.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox2.Controls.Add(this.readerDllPath);
            this.ultraGroupBox2.Controls.Add(this.ultraLabel11);
            this.ultraGroupBox2.Location = new System.Drawing.Point(299, 82);
            this.ultraGroupBox2.Name = "ultraGroupBox2";
            this.ultraGroupBox2.Size = new System.Drawing.Size(284, 73);
            this.ultraGroupBox2.TabIndex = 7;
            this.ultraGroupBox2.Text = "Сканер штрих кода";
            // 
            // readerDllPath
            // 
            appearance12.BackColor = System.Drawing.Color.WhiteSmoke;
            this.readerDllPath.Appearance = appearance12;
            this.readerDllPath.BackColor = System.Drawing.Color.WhiteSmoke;
            this.readerDllPath.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.readerDllPath.Location = new System.Drawing.Point(8, 42);
            this.readerDllPath.Name = "readerDllPath";
            this.readerDllPath.ReadOnly = true;
            this.readerDllPath.ShowOverflowIndicator = true;
            this.readerDllPath.Size = new System.Drawing.Size(270, 21);
            this.readerDllPath.TabIndex = 0;
            // 
            // ultraLabel11
            // 
            this.ultraLabel11.Location = new System.Drawing.Point(6, 22);
            this.ultraLabel11.Name = "ultraLabel11";
            this.ultraLabel11.Size = new System.Drawing.Size(182, 23);
            this.ultraLabel11.TabIndex = 0;
            this.ultraLabel11.Text = "Путь к библиотеке АПС-Ридер";
            // 
            // ultraGroupBox4
            // 
            this.ultraGroupBox4.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox4.Controls.Add(this.uceSignPrimarySave);
            this.ultraGroupBox4.Controls.Add(this.uceCompressPrimary);
            this.ultraGroupBox4.Controls.Add(this.uceLan);
            this.ultraGroupBox4.Location = new System.Drawing.Point(7, 131);
            this.ultraGroupBox4.Name = "ultraGroupBox4";
            this.ultraGroupBox4.Size = new System.Drawing.Size(285, 108);
            this.ultraGroupBox4.TabIndex = 6;
            this.ultraGroupBox4.Text = "Передача данных";
            // 
            // uceSignPrimarySave
            // 
            this.uceSignPrimarySave.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceSignPrimarySave.Location = new System.Drawing.Point(15, 69);
            this.uceSignPrimarySave.Name = "uceSignPrimarySave";
            this.uceSignPrimarySave.Size = new System.Drawing.Size(240, 30);
            this.uceSignPrimarySave.TabIndex = 8;
            this.uceSignPrimarySave.Text = "Подписывать первичные документы при сохранении";
            // 
            // uceCompressPrimary
            // 
            this.uceCompressPrimary.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceCompressPrimary.Location = new System.Drawing.Point(15, 47);
            this.uceCompressPrimary.Name = "uceCompressPrimary";
            this.uceCompressPrimary.Size = new System.Drawing.Size(240, 20);
            this.uceCompressPrimary.TabIndex = 7;
            this.uceCompressPrimary.Text = "Сжимать первичные документы";
            // 
            // uceLan
            // 
            this.uceLan.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.uceLan.Location = new System.Drawing.Point(15, 22);
            this.uceLan.Name = "uceLan";
            this.uceLan.Size = new System.Drawing.Size(110, 20);
            this.uceLan.TabIndex = 1;
            this.uceLan.Text = "Локальная сеть";
            // 
            // ultraGroupBox3
            // 
            this.ultraGroupBox3.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox3.Controls.Add(this.showConnectDialogCheck);
            this.ultraGroupBox3.Controls.Add(this.keepAliveCheck);
            this.ultraGroupBox3.Controls.Add(this.connLabel);
            this.ultraGroupBox3.Controls.Add(this.connCombo);
            this.ultraGroupBox3.Location = new System.Drawing.Point(11, 3);
            this.ultraGroupBox3.Name = "ultraGroupBox3";
            this.ultraGroupBox3.Size = new System.Drawing.Size(281, 126);
            this.ultraGroupBox3.TabIndex = 5;
            this.ultraGroupBox3.Text = "Удаленное подключение";
            // 
            // showConnectDialogCheck
            // 
            this.showConnectDialogCheck.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.showConnectDialogCheck.Location = new System.Drawing.Point(6, 47);
            this.showConnectDialogCheck.Name = "showConnectDialogCheck";
            this.showConnectDialogCheck.Size = new System.Drawing.Size(216, 20);
            this.showConnectDialogCheck.TabIndex = 5;
            this.showConnectDialogCheck.Text = "Показывать диалог подключения";
            // 
            // keepAliveCheck
            // 
            this.keepAliveCheck.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.keepAliveCheck.Location = new System.Drawing.Point(7, 21);
            this.keepAliveCheck.Name = "keepAliveCheck";
            this.keepAliveCheck.Size = new System.Drawing.Size(175, 20);
            this.keepAliveCheck.TabIndex = 4;
            this.keepAliveCheck.Text = "Поддерживать подключение";
            // 
            // connLabel
            // 
            this.connLabel.Location = new System.Drawing.Point(7, 75);
            this.connLabel.Name = "connLabel";
            this.connLabel.Size = new System.Drawing.Size(161, 15);
            this.connLabel.TabIndex = 3;
            this.connLabel.Text = "Подключаемое соединение";
            // 
            // connCombo
            // 
            this.connCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connCombo.FormattingEnabled = true;
            this.connCombo.Location = new System.Drawing.Point(7, 95);
            this.connCombo.Name = "connCombo";
            this.connCombo.Size = new System.Drawing.Size(156, 21);
            this.connCombo.TabIndex = 2;
            // 
            // ultraTabPageControl4
            // 
            this.ultraTabPageControl4.Controls.Add(this.ultraGroupBox5);
            this.ultraTabPageControl4.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl4.Name = "ultraTabPageControl4";
            this.ultraTabPageControl4.Size = new System.Drawing.Size(593, 256);
            // 
            // ultraGroupBox5
            // 
            this.ultraGroupBox5.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox5.Controls.Add(this.allowConfigDeleteCheckBox);
            this.ultraGroupBox5.Controls.Add(this.showLocalCheckBox);
            this.ultraGroupBox5.Location = new System.Drawing.Point(10, 3);
            this.ultraGroupBox5.Name = "ultraGroupBox5";
            this.ultraGroupBox5.Size = new System.Drawing.Size(299, 81);
            this.ultraGroupBox5.TabIndex = 3;
            this.ultraGroupBox5.Text = "Менеджер кэша";
            // 
            // allowConfigDeleteCheckBox
            // 
            this.allowConfigDeleteCheckBox.AutoSize = true;
            this.allowConfigDeleteCheckBox.Location = new System.Drawing.Point(20, 47);
            this.allowConfigDeleteCheckBox.Name = "allowConfigDeleteCheckBox";
            this.allowConfigDeleteCheckBox.Size = new System.Drawing.Size(269, 17);
            this.allowConfigDeleteCheckBox.TabIndex = 4;
            this.allowConfigDeleteCheckBox.Text = "Разрешить удаление конфигурации программы";
            this.allowConfigDeleteCheckBox.UseVisualStyleBackColor = true;
            // 
            // showLocalCheckBox
            // 
            this.showLocalCheckBox.AutoSize = true;
            this.showLocalCheckBox.Location = new System.Drawing.Point(20, 24);
            this.showLocalCheckBox.Name = "showLocalCheckBox";
            this.showLocalCheckBox.Size = new System.Drawing.Size(189, 17);
            this.showLocalCheckBox.TabIndex = 3;
            this.showLocalCheckBox.Text = "Показывать локальные данные";
            this.showLocalCheckBox.UseVisualStyleBackColor = true;
            // 
            // ultraTabPageControl6
            // 
            this.ultraTabPageControl6.Controls.Add(this.ultraGroupBox7);
            this.ultraTabPageControl6.Controls.Add(this.webServiceGroupBox);
            this.ultraTabPageControl6.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl6.Name = "ultraTabPageControl6";
            this.ultraTabPageControl6.Size = new System.Drawing.Size(593, 256);
            // 
            // ultraGroupBox7
            // 
            this.ultraGroupBox7.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox7.Controls.Add(this.backupButton);
            this.ultraGroupBox7.Location = new System.Drawing.Point(302, 9);
            this.ultraGroupBox7.Name = "ultraGroupBox7";
            this.ultraGroupBox7.Size = new System.Drawing.Size(288, 244);
            this.ultraGroupBox7.TabIndex = 6;
            this.ultraGroupBox7.Text = "Разное";
            // 
            // backupButton
            // 
            this.backupButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.backupButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.backupButton.Location = new System.Drawing.Point(140, 215);
            this.backupButton.Name = "backupButton";
            this.backupButton.Size = new System.Drawing.Size(142, 23);
            this.backupButton.TabIndex = 6;
            this.backupButton.Text = "Восстановить backup...";
            ultraToolTipInfo1.ToolTipText = "Восстановление локальных справочников на указанную дату";
            this.ultraToolTipManager.SetUltraToolTip(this.backupButton, ultraToolTipInfo1);
            this.backupButton.Click += new System.EventHandler(this.backupButton_Click);
            // 
            // webServiceGroupBox
            // 
            this.webServiceGroupBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.webServiceGroupBox.Controls.Add(this.checkPrimary);
            this.webServiceGroupBox.Controls.Add(this.execWebService);
            this.webServiceGroupBox.Controls.Add(this.clearTempBox);
            this.webServiceGroupBox.Controls.Add(this.clearCacheBox);
            this.webServiceGroupBox.Location = new System.Drawing.Point(5, 9);
            this.webServiceGroupBox.Name = "webServiceGroupBox";
            this.webServiceGroupBox.Size = new System.Drawing.Size(288, 244);
            this.webServiceGroupBox.TabIndex = 5;
            this.webServiceGroupBox.Text = "Web-сервис";
            // 
            // checkPrimary
            // 
            this.checkPrimary.AutoSize = true;
            this.checkPrimary.Location = new System.Drawing.Point(19, 71);
            this.checkPrimary.Name = "checkPrimary";
            this.checkPrimary.Size = new System.Drawing.Size(246, 17);
            this.checkPrimary.TabIndex = 6;
            this.checkPrimary.Text = "Проверить целостность первичных файлов";
            ultraToolTipInfo2.ToolTipText = "Обязательно сохраните backup первичных документов сохраненных на сервисе.";
            ultraToolTipInfo2.ToolTipTitle = "Внимание! Функция экспериментальная!!!";
            this.ultraToolTipManager.SetUltraToolTip(this.checkPrimary, ultraToolTipInfo2);
            this.checkPrimary.UseVisualStyleBackColor = true;
            this.checkPrimary.CheckedChanged += new System.EventHandler(this.clearCacheBox_CheckedChanged);
            // 
            // execWebService
            // 
            this.execWebService.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.execWebService.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.execWebService.Enabled = false;
            this.execWebService.Location = new System.Drawing.Point(207, 215);
            this.execWebService.Name = "execWebService";
            this.execWebService.Size = new System.Drawing.Size(75, 23);
            this.execWebService.TabIndex = 5;
            this.execWebService.Text = "Выполнить";
            this.execWebService.Click += new System.EventHandler(this.execWebService_Click);
            // 
            // clearTempBox
            // 
            this.clearTempBox.AutoSize = true;
            this.clearTempBox.Location = new System.Drawing.Point(20, 48);
            this.clearTempBox.Name = "clearTempBox";
            this.clearTempBox.Size = new System.Drawing.Size(216, 17);
            this.clearTempBox.TabIndex = 4;
            this.clearTempBox.Text = "Очистить временные файлы сервиса";
            ultraToolTipInfo3.ToolTipText = "Очищает папку Temp на web-сервисе";
            this.ultraToolTipManager.SetUltraToolTip(this.clearTempBox, ultraToolTipInfo3);
            this.clearTempBox.UseVisualStyleBackColor = true;
            this.clearTempBox.CheckedChanged += new System.EventHandler(this.clearCacheBox_CheckedChanged);
            // 
            // clearCacheBox
            // 
            this.clearCacheBox.AutoSize = true;
            this.clearCacheBox.Location = new System.Drawing.Point(20, 24);
            this.clearCacheBox.Name = "clearCacheBox";
            this.clearCacheBox.Size = new System.Drawing.Size(178, 17);
            this.clearCacheBox.TabIndex = 3;
            this.clearCacheBox.Text = "Обновить кэш пользователей";
            ultraToolTipInfo4.ToolTipText = "Устанавливает на web-сервисе признак принудительного обновления кэша пользователей";
            this.ultraToolTipManager.SetUltraToolTip(this.clearCacheBox, ultraToolTipInfo4);
            this.clearCacheBox.UseVisualStyleBackColor = true;
            this.clearCacheBox.CheckedChanged += new System.EventHandler(this.clearCacheBox_CheckedChanged);
            // 
            // registerButton
            // 
            this.registerButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.registerButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.registerButton.Location = new System.Drawing.Point(238, 290);
            this.registerButton.Name = "registerButton";
            this.registerButton.Size = new System.Drawing.Size(110, 23);
            this.registerButton.TabIndex = 2;
            this.registerButton.Text = "Регистрация dll";
            ultraToolTipInfo5.ToolTipText = "Зарегистрировать библиотеку печати";
            this.ultraToolTipManager.SetUltraToolTip(this.registerButton, ultraToolTipInfo5);
            this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
            // 
            // utcSettings
            // 
            this.utcSettings.Controls.Add(this.ultraTabPageControl1);
            this.utcSettings.Controls.Add(this.ultraTabPageControl2);
            this.utcSettings.Controls.Add(this.ultraTabPageControl3);
            this.utcSettings.Controls.Add(this.ultraTabPageControl4);
            this.utcSettings.Controls.Add(this.ultraTabSharedControlsPage1);
            this.utcSettings.Controls.Add(this.ultraTabPageControl5);
            this.utcSettings.Controls.Add(this.ultraTabPageControl6);
            this.utcSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.utcSettings.Location = new System.Drawing.Point(0, 0);
            this.utcSettings.Name = "utcSettings";
            this.utcSettings.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.utcSettings.Size = new System.Drawing.Size(595, 277);
            this.utcSettings.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.Office2007Ribbon;
            this.utcSettings.TabIndex = 0;
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "Настройки комплекса";
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Text = "Системные настройки";
            ultraTab3.TabPage = this.ultraTabPageControl3;
            ultraTab3.Text = "Протоколирование";
            ultraTab4.TabPage = this.ultraTabPageControl5;
            ultraTab4.Text = "Параметры";
            ultraTab5.TabPage = this.ultraTabPageControl4;
            ultraTab5.Text = "Дополнительно";
            ultraTab5.Visible = false;
            ultraTab6.Key = "admin";
            ultraTab6.TabPage = this.ultraTabPageControl6;
            ultraTab6.Text = "Администрирование";
            this.utcSettings.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3,
            ultraTab4,
            ultraTab5,
            ultraTab6});
            this.utcSettings.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2003;
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(593, 256);
            // 
            // ubOK
            // 
            this.ubOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ubOK.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ubOK.Location = new System.Drawing.Point(427, 290);
            this.ubOK.Name = "ubOK";
            this.ubOK.Size = new System.Drawing.Size(75, 23);
            this.ubOK.TabIndex = 3;
            this.ubOK.Text = "ОК";
            this.ubOK.Click += new System.EventHandler(this.ubOK_Click);
            // 
            // ubCancel
            // 
            this.ubCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ubCancel.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ubCancel.Location = new System.Drawing.Point(508, 290);
            this.ubCancel.Name = "ubCancel";
            this.ubCancel.Size = new System.Drawing.Size(75, 23);
            this.ubCancel.TabIndex = 4;
            this.ubCancel.Text = "Отмена";
            this.ubCancel.Click += new System.EventHandler(this.ubCancel_Click);
            // 
            // ubTemporaryFiles
            // 
            this.ubTemporaryFiles.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ubTemporaryFiles.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ubTemporaryFiles.Location = new System.Drawing.Point(6, 290);
            this.ubTemporaryFiles.Name = "ubTemporaryFiles";
            this.ubTemporaryFiles.Size = new System.Drawing.Size(110, 23);
            this.ubTemporaryFiles.TabIndex = 1;
            this.ubTemporaryFiles.Text = "Менеджер кэша...";
            ultraToolTipInfo6.ToolTipText = "Открыть  окно управления  кэшем";
            this.ultraToolTipManager.SetUltraToolTip(this.ubTemporaryFiles, ultraToolTipInfo6);
            this.ubTemporaryFiles.Click += new System.EventHandler(this.ubTemporaryFiles_Click);
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraGroupBox1.Controls.Add(this.ultraButton1);
            this.ultraGroupBox1.Controls.Add(this.ultraButton2);
            this.ultraGroupBox1.Controls.Add(this.ultraTextEditor1);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel2);
            this.ultraGroupBox1.Controls.Add(this.ultraButton3);
            this.ultraGroupBox1.Controls.Add(this.ultraDateTimeEditor1);
            this.ultraGroupBox1.Controls.Add(this.ultraComboEditor1);
            this.ultraGroupBox1.Controls.Add(this.ultraDateTimeEditor2);
            this.ultraGroupBox1.Controls.Add(this.ultraDateTimeEditor3);
            this.ultraGroupBox1.Controls.Add(this.ultraCheckEditor2);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel3);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel4);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel5);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel6);
            this.ultraGroupBox1.Location = new System.Drawing.Point(10, 3);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(573, 195);
            this.ultraGroupBox1.TabIndex = 0;
            this.ultraGroupBox1.Text = "Расчетный период";
            // 
            // ultraButton1
            // 
            this.ultraButton1.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ultraButton1.Location = new System.Drawing.Point(309, 166);
            this.ultraButton1.Name = "ultraButton1";
            this.ultraButton1.Size = new System.Drawing.Size(126, 23);
            this.ultraButton1.TabIndex = 11;
            this.ultraButton1.Text = "Обновить с сервера";
            // 
            // ultraButton2
            // 
            this.ultraButton2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ultraButton2.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ultraButton2.Location = new System.Drawing.Point(530, 19);
            this.ultraButton2.Name = "ultraButton2";
            this.ultraButton2.Size = new System.Drawing.Size(30, 23);
            this.ultraButton2.TabIndex = 10;
            this.ultraButton2.Text = "...";
            // 
            // ultraTextEditor1
            // 
            appearance13.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraTextEditor1.Appearance = appearance13;
            this.ultraTextEditor1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraTextEditor1.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ultraTextEditor1.Location = new System.Drawing.Point(399, 20);
            this.ultraTextEditor1.Name = "ultraTextEditor1";
            this.ultraTextEditor1.ShowOverflowIndicator = true;
            this.ultraTextEditor1.Size = new System.Drawing.Size(130, 21);
            this.ultraTextEditor1.TabIndex = 8;
            // 
            // ultraLabel2
            // 
            this.ultraLabel2.Location = new System.Drawing.Point(235, 25);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(158, 19);
            this.ultraLabel2.TabIndex = 7;
            this.ultraLabel2.Text = "Лицевой счет по умолчанию";
            // 
            // ultraButton3
            // 
            this.ultraButton3.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ultraButton3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraButton3.Location = new System.Drawing.Point(441, 166);
            this.ultraButton3.Name = "ultraButton3";
            this.ultraButton3.Size = new System.Drawing.Size(126, 23);
            this.ultraButton3.TabIndex = 6;
            this.ultraButton3.Text = "Записать на сервер";
            // 
            // ultraDateTimeEditor1
            // 
            appearance14.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor1.Appearance = appearance14;
            this.ultraDateTimeEditor1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor1.DateTime = new System.DateTime(0L);
            this.ultraDateTimeEditor1.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ultraDateTimeEditor1.Location = new System.Drawing.Point(112, 20);
            this.ultraDateTimeEditor1.Name = "ultraDateTimeEditor1";
            this.ultraDateTimeEditor1.Size = new System.Drawing.Size(97, 21);
            this.ultraDateTimeEditor1.TabIndex = 1;
            this.ultraDateTimeEditor1.Value = new System.DateTime(0L);
            // 
            // ultraComboEditor1
            // 
            appearance15.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraComboEditor1.Appearance = appearance15;
            this.ultraComboEditor1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraComboEditor1.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.ultraComboEditor1.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ultraComboEditor1.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.ultraComboEditor1.Location = new System.Drawing.Point(113, 106);
            this.ultraComboEditor1.Name = "ultraComboEditor1";
            this.ultraComboEditor1.ShowOverflowIndicator = true;
            this.ultraComboEditor1.Size = new System.Drawing.Size(96, 21);
            this.ultraComboEditor1.TabIndex = 4;
            // 
            // ultraDateTimeEditor2
            // 
            appearance16.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor2.Appearance = appearance16;
            this.ultraDateTimeEditor2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor2.DateTime = new System.DateTime(0L);
            this.ultraDateTimeEditor2.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ultraDateTimeEditor2.Location = new System.Drawing.Point(112, 78);
            this.ultraDateTimeEditor2.Name = "ultraDateTimeEditor2";
            this.ultraDateTimeEditor2.Size = new System.Drawing.Size(97, 21);
            this.ultraDateTimeEditor2.TabIndex = 3;
            this.ultraDateTimeEditor2.Value = new System.DateTime(0L);
            // 
            // ultraDateTimeEditor3
            // 
            appearance17.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor3.Appearance = appearance17;
            this.ultraDateTimeEditor3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ultraDateTimeEditor3.DateTime = new System.DateTime(0L);
            this.ultraDateTimeEditor3.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ultraDateTimeEditor3.Location = new System.Drawing.Point(112, 49);
            this.ultraDateTimeEditor3.Name = "ultraDateTimeEditor3";
            this.ultraDateTimeEditor3.Size = new System.Drawing.Size(97, 21);
            this.ultraDateTimeEditor3.TabIndex = 2;
            this.ultraDateTimeEditor3.Value = new System.DateTime(0L);
            // 
            // ultraCheckEditor2
            // 
            this.ultraCheckEditor2.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ultraCheckEditor2.Location = new System.Drawing.Point(7, 141);
            this.ultraCheckEditor2.Name = "ultraCheckEditor2";
            this.ultraCheckEditor2.Size = new System.Drawing.Size(224, 20);
            this.ultraCheckEditor2.TabIndex = 5;
            this.ultraCheckEditor2.Text = "Менять расчетную дату каждый день";
            // 
            // ultraLabel3
            // 
            this.ultraLabel3.Location = new System.Drawing.Point(6, 111);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel3.TabIndex = 3;
            this.ultraLabel3.Text = "Показывать за";
            // 
            // ultraLabel4
            // 
            this.ultraLabel4.Location = new System.Drawing.Point(6, 82);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel4.TabIndex = 2;
            this.ultraLabel4.Text = "Конец периода";
            // 
            // ultraLabel5
            // 
            this.ultraLabel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ultraLabel5.Location = new System.Drawing.Point(6, 53);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel5.TabIndex = 1;
            this.ultraLabel5.Text = "Начало периода";
            // 
            // ultraLabel6
            // 
            this.ultraLabel6.Location = new System.Drawing.Point(6, 24);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel6.TabIndex = 0;
            this.ultraLabel6.Text = "Расчетная дата";
            // 
            // openReaderDllDialog
            // 
            this.openReaderDllDialog.FileName = "BPKnlApi.dll";
            this.openReaderDllDialog.Filter = "АПС Ридер DLL|BPKnlApi.dll";
            this.openReaderDllDialog.ShowReadOnly = true;
            // 
            // clearCacheButton
            // 
            this.clearCacheButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.clearCacheButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.clearCacheButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.clearCacheButton.Location = new System.Drawing.Point(122, 290);
            this.clearCacheButton.Name = "clearCacheButton";
            this.clearCacheButton.Size = new System.Drawing.Size(110, 23);
            this.clearCacheButton.TabIndex = 5;
            this.clearCacheButton.Text = "Очистить кэш";
            ultraToolTipInfo7.ToolTipText = "Очистить из кэша все, кроме локальных документов";
            this.ultraToolTipManager.SetUltraToolTip(this.clearCacheButton, ultraToolTipInfo7);
            this.clearCacheButton.Click += new System.EventHandler(this.clearCacheButton_Click);
            // 
            // ultraToolTipManager
            // 
            this.ultraToolTipManager.ContainingControl = this;
            // 
            // FormSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(595, 325);
            this.Controls.Add(this.clearCacheButton);
            this.Controls.Add(this.registerButton);
            this.Controls.Add(this.ubTemporaryFiles);
            this.Controls.Add(this.ubOK);
            this.Controls.Add(this.ubCancel);
            this.Controls.Add(this.utcSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FormSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки";
            this.Load += new System.EventHandler(this.FormSettings_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSettings_FormClosing);
            this.ultraTabPageControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox8)).EndInit();
            this.ultraGroupBox8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ugbCountPeriod)).EndInit();
            this.ugbCountPeriod.ResumeLayout(false);
            this.ugbCountPeriod.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.personalAccountEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceShowFor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udteBegin)).EndInit();
            this.ultraTabPageControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ugbServerSettings)).EndInit();
            this.ugbServerSettings.ResumeLayout(false);
            this.ugbServerSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uteSqlTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteDataBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteSqlServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteServiceTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteAppServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugbCaching)).EndInit();
            this.ugbCaching.ResumeLayout(false);
            this.ultraTabPageControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ugbLogging)).EndInit();
            this.ugbLogging.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uosLogging)).EndInit();
            this.ultraTabPageControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox6)).EndInit();
            this.ultraGroupBox6.ResumeLayout(false);
            this.ultraGroupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.primaryPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
            this.ultraGroupBox2.ResumeLayout(false);
            this.ultraGroupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.readerDllPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox4)).EndInit();
            this.ultraGroupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).EndInit();
            this.ultraGroupBox3.ResumeLayout(false);
            this.ultraTabPageControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox5)).EndInit();
            this.ultraGroupBox5.ResumeLayout(false);
            this.ultraGroupBox5.PerformLayout();
            this.ultraTabPageControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox7)).EndInit();
            this.ultraGroupBox7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webServiceGroupBox)).EndInit();
            this.webServiceGroupBox.ResumeLayout(false);
            this.webServiceGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utcSettings)).EndInit();
            this.utcSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraComboEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor3)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
