/*
 * Collects a date range, document types 1 and/or 5 and up to four dictionary selections, then has
 * the server build export texts and saves them as arj archives in a chosen folder. Ticking a
 * selection checkbox opens a dictionary and stores the chosen links in that checkbox's OtborArg
 * Tag. The Execute button copies these into an ExportParameters object and starts bwExport. The
 * worker recreates the user's selection rows in object_var, fills object_var_records, and runs
 * V_EOD_FO2FNS once per document type. The completion handler then asks for a folder, writes each
 * row's text to a file, packs it with arj32 and deletes the unpacked file.
 */
namespace VALSANO.Web.SmartBudget.Forms
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Data;
  using System.Diagnostics;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;
  using VALSANO.Web.SmartBudget.Classes;
  using VALSANO.Web.SmartBudget.DocumentClasses;
  using VALSANO.Web.SmartBudget.Forms.Properties;
  using VALSANO.Web.SmartBudget.KSBase;
  using VALSANO.Web.SmartBudget.KSCommon;
  using VALSANO.Web.SmartBudget.KSPrimary;
  using global::KSCommon.Services;
  using DateTimeConverter = VALSANO.Web.SmartBudget.KSPrimary.DateTimeConverter;
  using ServerResult = global::KSCommon.Services.ServerResult;
  using ServerQueryResult = global::KSCommon.Services.ServerQueryResult;

  public class FormExport28n : BoundsStorableForm
  {
    #region Fields

    private global::System.ComponentModel.IContainer components;

    private Infragistics.Win.UltraWinTabControl.UltraTabControl utp1;
    private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage utc1;
    private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ut1;
    private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ut2;
    private Infragistics.Win.Misc.UltraLabel ultraLabel2;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
    private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditor2;
    private Infragistics.Win.Misc.UltraLabel ultraLabel3;
    private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditor1;
    private Infragistics.Win.Misc.UltraLabel ultraLabel9;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceIFNS;
    private Infragistics.Win.Misc.UltraLabel ultraLabel8;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceIncome;
    private Infragistics.Win.Misc.UltraLabel ultraLabel7;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceOKATO;
    private Infragistics.Win.Misc.UltraLabel ultraLabel6;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceBudgetAccounts;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceDocumentType1;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceDeleteOldFiles;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceNotCreateEmpty;
    private Button buttonExec;
    private FolderBrowserDialog folderBrowserDialog;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceDocumentType5;
    private Button buttonCancel;
    private System.ComponentModel.BackgroundWorker bwExport;

    private readonly StatusBarManager m_statusmanager;

    #endregion

    #region Destructor

    /// <summary>
    /// Standard designer disposal: releases the components container only on an explicit Dispose,
    /// then lets the base form clean up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
      Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
      this.ut1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
      this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
      this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
      this.uceIFNS = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
      this.uceIncome = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
      this.uceOKATO = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
      this.uceBudgetAccounts = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
      this.uceDocumentType5 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.uceDocumentType1 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraDateTimeEditor2 = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
      this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
      this.ultraDateTimeEditor1 = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
      this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
      this.ut2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
      this.uceDeleteOldFiles = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.uceNotCreateEmpty = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.utp1 = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
      this.utc1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
      this.buttonExec = new System.Windows.Forms.Button();
      this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.bwExport = new System.ComponentModel.BackgroundWorker();
      this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
      this.ut1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
      this.ultraGroupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
      this.ultraGroupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor1)).BeginInit();
      this.ut2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.utp1)).BeginInit();
      this.utp1.SuspendLayout();
      this.SuspendLayout();
      // 
      // ut1
      // 
      this.ut1.Controls.Add(this.ultraGroupBox2);
      this.ut1.Controls.Add(this.ultraGroupBox1);
      this.ut1.Controls.Add(this.ultraDateTimeEditor2);
      this.ut1.Controls.Add(this.ultraLabel3);
      this.ut1.Controls.Add(this.ultraDateTimeEditor1);
      this.ut1.Controls.Add(this.ultraLabel2);
      this.ut1.Location = new System.Drawing.Point(1, 23);
      this.ut1.Name = "ut1";
      this.ut1.Size = new System.Drawing.Size(565, 284);
      // 
      // ultraGroupBox2
      // 
      this.ultraGroupBox2.Controls.Add(this.ultraLabel9);
      this.ultraGroupBox2.Controls.Add(this.uceIFNS);
      this.ultraGroupBox2.Controls.Add(this.ultraLabel8);
      this.ultraGroupBox2.Controls.Add(this.uceIncome);
      this.ultraGroupBox2.Controls.Add(this.ultraLabel7);
      this.ultraGroupBox2.Controls.Add(this.uceOKATO);
      this.ultraGroupBox2.Controls.Add(this.ultraLabel6);
      this.ultraGroupBox2.Controls.Add(this.uceBudgetAccounts);
      this.ultraGroupBox2.Location = new System.Drawing.Point(3, 156);
      this.ultraGroupBox2.Name = "ultraGroupBox2";
      this.ultraGroupBox2.Size = new System.Drawing.Size(559, 125);
      this.ultraGroupBox2.TabIndex = 0;
      // 
      // ultraLabel9
      // 
      this.ultraLabel9.Location = new System.Drawing.Point(158, 100);
      this.ultraLabel9.Name = "ultraLabel9";
      this.ultraLabel9.Size = new System.Drawing.Size(395, 18);
      this.ultraLabel9.TabIndex = 11;
      this.ultraLabel9.Text = "ultraLabel9";
      // 
      // uceIFNS
      // 
      this.uceIFNS.Location = new System.Drawing.Point(6, 96);
      this.uceIFNS.Name = "uceIFNS";
      this.uceIFNS.Size = new System.Drawing.Size(124, 22);
      this.uceIFNS.TabIndex = 10;
      this.uceIFNS.Text = "ИФНС...";
      this.uceIFNS.CheckedChanged += new System.EventHandler(this.UltraCheckEditor_CheckedChanged);
      // 
      // ultraLabel8
      // 
      this.ultraLabel8.Location = new System.Drawing.Point(158, 72);
      this.ultraLabel8.Name = "ultraLabel8";
      this.ultraLabel8.Size = new System.Drawing.Size(395, 18);
      this.ultraLabel8.TabIndex = 9;
      this.ultraLabel8.Text = "ultraLabel8";
      // 
      // uceIncome
      // 
      this.uceIncome.Location = new System.Drawing.Point(6, 68);
      this.uceIncome.Name = "uceIncome";
      this.uceIncome.Size = new System.Drawing.Size(124, 22);
      this.uceIncome.TabIndex = 8;
      this.uceIncome.Text = "Доходы...";
      this.uceIncome.CheckedChanged += new System.EventHandler(this.UltraCheckEditor_CheckedChanged);
      // 
      // ultraLabel7
      // 
      this.ultraLabel7.Location = new System.Drawing.Point(158, 44);
      this.ultraLabel7.Name = "ultraLabel7";
      this.ultraLabel7.Size = new System.Drawing.Size(395, 18);
      this.ultraLabel7.TabIndex = 7;
      this.ultraLabel7.Text = "ultraLabel7";
      // 
      // uceOKATO
      // 
      this.uceOKATO.Location = new System.Drawing.Point(6, 40);
      this.uceOKATO.Name = "uceOKATO";
      this.uceOKATO.Size = new System.Drawing.Size(124, 22);
      this.uceOKATO.TabIndex = 6;
      this.uceOKATO.Tag = "28n_ate";
      this.uceOKATO.Text = "ОКАТО...";
      this.uceOKATO.CheckedChanged += new System.EventHandler(this.UltraCheckEditor_CheckedChanged);
      // 
      // ultraLabel6
      // 
      this.ultraLabel6.Location = new System.Drawing.Point(158, 16);
      this.ultraLabel6.Name = "ultraLabel6";
      this.ultraLabel6.Size = new System.Drawing.Size(395, 18);
      this.ultraLabel6.TabIndex = 5;
      this.ultraLabel6.Text = "ultraLabel6";
      // 
      // uceBudgetAccounts
      // 
      this.uceBudgetAccounts.Location = new System.Drawing.Point(6, 12);
      this.uceBudgetAccounts.Name = "uceBudgetAccounts";
      this.uceBudgetAccounts.Size = new System.Drawing.Size(124, 22);
      this.uceBudgetAccounts.TabIndex = 4;
      this.uceBudgetAccounts.Tag = "28n_baccount";
      this.uceBudgetAccounts.Text = "Счета бюджета...";
      this.uceBudgetAccounts.CheckedChanged += new System.EventHandler(this.UltraCheckEditor_CheckedChanged);
      // 
      // ultraGroupBox1
      // 
      this.ultraGroupBox1.Controls.Add(this.uceDocumentType5);
      this.ultraGroupBox1.Controls.Add(this.uceDocumentType1);
      this.ultraGroupBox1.Location = new System.Drawing.Point(3, 64);
      this.ultraGroupBox1.Name = "ultraGroupBox1";
      this.ultraGroupBox1.Size = new System.Drawing.Size(559, 86);
      this.ultraGroupBox1.TabIndex = 7;
      // 
      // uceDocumentType5
      // 
      this.uceDocumentType5.Location = new System.Drawing.Point(6, 49);
      this.uceDocumentType5.Name = "uceDocumentType5";
      this.uceDocumentType5.Size = new System.Drawing.Size(547, 22);
      this.uceDocumentType5.TabIndex = 1;
      this.uceDocumentType5.Text = "Информация об административно-территориальном составе субъектов РФ(T05MMMML.nnn)";
      // 
      // uceDocumentType1
      // 
      this.uceDocumentType1.Location = new System.Drawing.Point(6, 21);
      this.uceDocumentType1.Name = "uceDocumentType1";
      this.uceDocumentType1.Size = new System.Drawing.Size(547, 22);
      this.uceDocumentType1.TabIndex = 0;
      this.uceDocumentType1.Text = "Информация о предоставленных налоговых льготах(T01MMMML.nnn)";
      // 
      // ultraDateTimeEditor2
      // 
      this.ultraDateTimeEditor2.Location = new System.Drawing.Point(298, 29);
      this.ultraDateTimeEditor2.Name = "ultraDateTimeEditor2";
      this.ultraDateTimeEditor2.Size = new System.Drawing.Size(89, 21);
      this.ultraDateTimeEditor2.TabIndex = 6;
      // 
      // ultraLabel3
      // 
      this.ultraLabel3.Location = new System.Drawing.Point(266, 33);
      this.ultraLabel3.Name = "ultraLabel3";
      this.ultraLabel3.Size = new System.Drawing.Size(36, 25);
      this.ultraLabel3.TabIndex = 5;
      this.ultraLabel3.Text = "по";
      // 
      // ultraDateTimeEditor1
      // 
      this.ultraDateTimeEditor1.Location = new System.Drawing.Point(161, 29);
      this.ultraDateTimeEditor1.Name = "ultraDateTimeEditor1";
      this.ultraDateTimeEditor1.Size = new System.Drawing.Size(89, 21);
      this.ultraDateTimeEditor1.TabIndex = 4;
      // 
      // ultraLabel2
      // 
      this.ultraLabel2.Location = new System.Drawing.Point(3, 33);
      this.ultraLabel2.Name = "ultraLabel2";
      this.ultraLabel2.Size = new System.Drawing.Size(163, 25);
      this.ultraLabel2.TabIndex = 3;
      this.ultraLabel2.Text = "Выбрать данные за период с ";
      // 
      // ut2
      // 
      this.ut2.Controls.Add(this.uceDeleteOldFiles);
      this.ut2.Controls.Add(this.uceNotCreateEmpty);
      this.ut2.Location = new System.Drawing.Point(-10000, -10000);
      this.ut2.Name = "ut2";
      this.ut2.Size = new System.Drawing.Size(565, 284);
      // 
      // uceDeleteOldFiles
      // 
      this.uceDeleteOldFiles.Location = new System.Drawing.Point(3, 40);
      this.uceDeleteOldFiles.Name = "uceDeleteOldFiles";
      this.uceDeleteOldFiles.Size = new System.Drawing.Size(325, 22);
      this.uceDeleteOldFiles.TabIndex = 1;
      this.uceDeleteOldFiles.Text = "Удалить старые файлы посылок";
      // 
      // uceNotCreateEmpty
      // 
      this.uceNotCreateEmpty.Location = new System.Drawing.Point(3, 12);
      this.uceNotCreateEmpty.Name = "uceNotCreateEmpty";
      this.uceNotCreateEmpty.Size = new System.Drawing.Size(325, 22);
      this.uceNotCreateEmpty.TabIndex = 0;
      this.uceNotCreateEmpty.Text = "Не создавать пустые файлы и отчеты";
      // 
      // utp1
      // 
      this.utp1.Controls.Add(this.utc1);
      this.utp1.Controls.Add(this.ut1);
      this.utp1.Controls.Add(this.ut2);
      this.utp1.Location = new System.Drawing.Point(12, 12);
      this.utp1.Name = "utp1";
      this.utp1.SharedControlsPage = this.utc1;
      this.utp1.Size = new System.Drawing.Size(569, 310);
      this.utp1.TabIndex = 0;
      ultraTab1.TabPage = this.ut1;
      ultraTab1.Text = "Отборы";
      ultraTab2.TabPage = this.ut2;
      ultraTab2.Text = "Дополнительные настройки";
      this.utp1.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
      // 
      // utc1
      // 
      this.utc1.Location = new System.Drawing.Point(-10000, -10000);
      this.utc1.Name = "utc1";
      this.utc1.Size = new System.Drawing.Size(565, 284);
      // 
      // buttonExec
      // 
      this.buttonExec.Location = new System.Drawing.Point(411, 328);
      this.buttonExec.Name = "buttonExec";
      this.buttonExec.Size = new System.Drawing.Size(75, 23);
      this.buttonExec.TabIndex = 3;
      this.buttonExec.Text = "Выполнить";
      this.buttonExec.UseVisualStyleBackColor = true;
      this.buttonExec.Click += new System.EventHandler(this.buttonExec_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(504, 328);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "Отмена";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // bwExport
      // 
      this.bwExport.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwExport_DoWork);
      this.bwExport.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwExport_RunWorkerCompleted);
      // 
      // statusBar
      // 
      this.statusBar.Location = new System.Drawing.Point(0, 358);
      this.statusBar.Name = "statusBar";
      statusPanel1.Key = "status";
      statusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
      statusPanel2.Key = "progress";
      statusPanel2.ProgressBarInfo.Maximum = 500;
      statusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
      statusPanel2.Width = 300;
      statusPanel3.Key = "period";
      statusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
      statusPanel3.ToolTipText = "Расчетный период";
      statusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
      this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel1,
            statusPanel2,
            statusPanel3});
      this.statusBar.Size = new System.Drawing.Size(593, 23);
      this.statusBar.TabIndex = 5;
      this.statusBar.Text = "ultraStatusBar1";
      this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
      // 
      // FormExport28n
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(593, 381);
      this.Controls.Add(this.statusBar);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonExec);
      this.Controls.Add(this.utp1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormExport28n";
      this.Text = "Выгрузка информации ";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormExport28n_FormClosing);
      this.Load += new System.EventHandler(this.FormExport28n_Load);
      this.ut1.ResumeLayout(false);
      this.ut1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
      this.ultraGroupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
      this.ultraGroupBox1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraDateTimeEditor1)).EndInit();
      this.ut2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.utp1)).EndInit();
      this.utp1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    /// <summary>
    /// Also used by m_statusmanager, which draws status text and progress into the "status",
    /// "progress" and "period" panels created above.
    /// </summary>
    internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
    #endregion


    /// <summary>
    /// The status bar manager is built after InitializeComponent because it needs the statusBar
    /// instance created there. It gets IsBusy so it can ask whether an export is running.
    /// </summary>
    public FormExport28n()
    {
      InitializeComponent();

      this.m_statusmanager = new StatusBarManager(this.statusBar, new StatusBarManager.checkDelegate(this.IsBusy));
    }

    #region FormExport28n Events

    /// <summary>
    /// Replaces the designer's string Tags with OtborArg objects (dictionary code plus selected
    /// links). This must happen before any checkbox is ticked, because the checked handler casts
    /// the Tag to OtborArg. Every label starts at "all elements selected" to match the empty
    /// initial selection.
    /// </summary>
    private void FormExport28n_Load(object sender, EventArgs e)
    {
      this.ultraLabel6.Text = @"Отобраны все элементы";
      this.ultraLabel7.Text = @"Отобраны все элементы";
      this.ultraLabel8.Text = @"Отобраны все элементы";
      this.ultraLabel9.Text = @"Отобраны все элементы";

      this.uceBudgetAccounts.Tag = new OtborArg("28n_baccount", "", "", "", 0);
      this.uceOKATO.Tag = new OtborArg("28n_ate", "", "", "", 0);
      this.uceIncome.Tag = new OtborArg("DICTIONARY_KBK_ALL", "", "", "", 0);
      this.uceIFNS.Tag = new OtborArg("28n_imns", "", "", "", 0);

      // Panels 1 and 2 are the progress and period panels. Only the status text is visible when
      // the form opens.
      this.statusBar.Panels[1].Visible = false;
      this.statusBar.Panels[2].Visible = false;

      // Restores the saved window bounds; FormClosing stores them again with SaveBounds.
      this.LoadBounds();
    }

    /// <summary>
    /// Check delegate for StatusBarManager. It reports false once the status bar is gone, so the
    /// manager never asks a disposed form about the worker.
    /// </summary>
    private bool IsBusy()
    {
      if (this.statusBar == null || this.statusBar.IsDisposed)
        return false;
      return this.bwExport.IsBusy;
    }

    /// <summary>
    /// Shared handler for the four selection checkboxes. It acts only when a box becomes checked.
    /// Unchecking returns at once, so any earlier selection stays in the Tag and is still sent on
    /// export.
    /// </summary>
    private void UltraCheckEditor_CheckedChanged(object sender, EventArgs e)
    {
      Infragistics.Win.UltraWinEditors.UltraCheckEditor checkEditor = sender as Infragistics.Win.UltraWinEditors.UltraCheckEditor;

      if (checkEditor == null || !checkEditor.Checked)
        return;

      OtborArg otborArg = checkEditor.Tag as OtborArg;
      string dictCode = otborArg.dictCode;
      // The dictionary opens with the current selection (OtborArr) preset, so picking again edits
      // the previous choice instead of starting over.
      Dictionary dictionary = Dictionary.PrepareDictionary(dictCode, otborArg.OtborArr);

      if (!dictionary.GetDictionaryWithProgress())
      {
        ClientLogger.Error(string.Format("Не инициализированный справочник [{0}]", dictCode));
        return;
      }
      dictionary.Show();

      string[] links = dictionary.SelectedLinks;
      // A null SelectedLinks leaves the stored selection and the label untouched. An empty array
      // is treated below as "all elements".
      if (links == null)
        return;

      // Stored as a comma-separated list; GetFillValuesSqlScripts later splits it back on ',' and
      // inserts one record per value.
      otborArg.OtborArr = string.Join(",", links);

      string labelText;

      // A first link that is empty also counts as "all elements". For example, links {"12","15"}
      // gives "Отобрано элементов: 2".
      if (links.Length == 0 || string.IsNullOrEmpty(links[0]))
        labelText = @"Отобраны все элементы";
      else
        labelText = String.Format("Отобрано элементов: {0}", links.Length);

      // Matches on the control's Name, so renaming a checkbox in the designer means updating these
      // case strings.
      switch (checkEditor.Name)
      {
        //Счета бюджета
        case "uceBudgetAccounts":
          this.ultraLabel6.Text = labelText;
          break;
        //OKATO
        case "uceOKATO":
          this.ultraLabel7.Text = labelText;
          break;
        //Доходы
        case "uceIncome":
          this.ultraLabel8.Text = labelText;
          break;
        //ИФНС
        case "uceIFNS":
          this.ultraLabel9.Text = labelText;
          break;
      }
    }

    /// <summary>
    /// Validates the request, packs the UI state into ExportParameters and hands it to bwExport. It
    /// does nothing if no document type is ticked or an export is already running, since a
    /// BackgroundWorker cannot be started twice at once.
    /// </summary>
    private void buttonExec_Click(object sender, EventArgs e)
    {
      if (!uceDocumentType1.Checked && !uceDocumentType5.Checked)
      {
        MessageBox.Show("Не выбран тип документа для выгрузки");
        return;
      }

      if (this.bwExport.IsBusy)
        return;

      ExportParameters exportParameters = new ExportParameters();

      // Both dates are converted to the server date format with ConvertYMD and later go into the
      // stored procedure call as quoted strings.
      exportParameters.beginDate = DateTimeConverter.ConvertYMD(ultraDateTimeEditor1.DateTime.ToShortDateString(),
                                                                DateTimeConverter.SmartDateFormat.YAMDA);
      exportParameters.endDate = DateTimeConverter.ConvertYMD(ultraDateTimeEditor2.DateTime.ToShortDateString(),
                                                              DateTimeConverter.SmartDateFormat.YAMDA);
      exportParameters.notCreateEmptyFiles = uceNotCreateEmpty.Checked ? "1" : "0";

      exportParameters.documentTypes = new StringCollection();
      if (uceDocumentType1.Checked)
        exportParameters.documentTypes.Add("1");

      if (uceDocumentType5.Checked)
        exportParameters.documentTypes.Add("5");

      // These three arrays and links are parallel, with index i = 0..3 meaning budget accounts,
      // IFNS, OKATO, income. This order matches object_var orders 1..4 and names БЮДЖЕТ, ИФНС,
      // АТЕ, ДОХОДЫ, which GetSelectionLinks relies on.
      exportParameters.selectionNames = new string[4] {"счета бюджета", "ИМНС", "ОКАТО", "доходов"};
      exportParameters.rowFilters = new string[4] {"orders = 1", "orders = 2", "orders = 3", "orders = 4"};

      exportParameters.links = new string[4];
      // The editor order must match selectionNames and rowFilters; it differs from the on-screen
      // order, where OKATO comes before IFNS.
      Infragistics.Win.UltraWinEditors.UltraCheckEditor[] selectionEditors =
        new Infragistics.Win.UltraWinEditors.UltraCheckEditor[4] {uceBudgetAccounts, uceIFNS, uceOKATO, uceIncome};
      for (int i = 0; i < selectionEditors.Length; i++)
      {
        exportParameters.links[i] = ((OtborArg)selectionEditors[i].Tag).OtborArr;
      }

      bwExport.RunWorkerAsync(exportParameters);

      // Progress starts after the worker is queued; the form stays responsive while the server
      // work runs.
      m_statusmanager.StartProgress(Resources.ProgressExport28n, false);
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      Close();
    }
    #endregion

    #region FormExport28n Assistance routines

    /// <summary>
    /// Removes arj archives from earlier runs in the target folder. Substring(3) of the four-digit
    /// year keeps its last digit, so a year ending in 7 gives the pattern T0?????7.arj. A file that
    /// cannot be deleted is logged and the rest are still tried.
    /// </summary>
    private static void DeleteOldFiles(string path)
    {
      DirectoryInfo dirInfo = new DirectoryInfo(path);

      FileInfo[] files = dirInfo.GetFiles(string.Format("T0?????{0}.arj", DateTime.Now.Year.ToString().Substring(3)));
      foreach (FileInfo fi in files)
      {
        try
        {
          fi.Delete();
        }
        catch (Exception ex)
        {
          ClientLogger.Error(string.Format("Ошибка при попытке удалить старые файл 28Н [{0}]", fi.Name), ex);
        }
      }
    }

    private void FormExport28n_FormClosing(object sender, FormClosingEventArgs e)
    {
      this.SaveBounds();
    }

    #region Async event routines
    /// <summary>
    /// Runs on a worker thread and never touches controls. Each step stores its ServerResult in
    /// e.Result before checking it, so a failing step returns with its own error as the result. On
    /// success the dataset of exported tables is attached to the last command's result object.
    /// </summary>
    private void bwExport_DoWork(object sender, DoWorkEventArgs e)
    {
      ExportParameters exportParameters = (ExportParameters)e.Argument;
      ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

      // If no service connection can be obtained, its failure result is passed straight to the
      // completion handler.
      if (!result.S)
      {
        e.Result = result;
        return;
      }

      //Удаление из object_var параметров предыдущих отборов и создание новых.
      string sql = GetDeleteSelectionsSqlScripts();
      ClientLogger.Debug(@"Удаляем из object_var старые отборы для 28Н, создаем новые");
      ServerResult sr;
      try
      {
        // The script is serialized and compressed before it is sent. It deletes this user's old
        // selection rows and inserts four new ones.
        sr = result.Service.ExecNonQuery(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));

        e.Result = sr;
        if (!sr.S)
        {
          ClientLogger.Error(string.Format("Ошибка на сервисе при удалении из object_var старых отборов. {0}", sr.L));
          return;
        }
      }
      catch (Exception ex)
      {
        ClientLogger.Error("Ошибка при удалении из object_var старых отборов для 28 и создании новых", ex);
        e.Result = ServiceWrapper.GetResultObject(null, ex);
        return;
      }


      //Получение линков на новые созданнные отборы object_var
      sql = string.Format(
         @"SELECT link,orders,name FROM object_var WHERE users = (select user_id('{0}')) AND object=(select dbo.obj_id('SQUERY_OTBOR')) AND orders IN (1,2,3,4) AND name IN ('БЮДЖЕТ','ИФНС','АТЕ','ДОХОДЫ')",
         EscapeSqlString(SmartClientSettings.UserName));
      ClientLogger.Debug(@"Получаем линки на созданные в object_var отборы 28Н");
      // Reads back the links of the four rows just inserted, by user, object, orders and names,
      // because the insert script does not return them.
      ServerResult itemResult = CommonUtils.GetDataSet(sql);
      e.Result = itemResult;
      if (!itemResult.S)
      {
        ClientLogger.Error(string.Format("Ошибка получения линков на отборы. {0}", itemResult.L));
        return;
      }

      DataSet ds = ((ServerQueryResult)itemResult).D as DataSet;
      if (ds == null || ds.Tables.Count < 1)
      {
        ClientLogger.Error(@"Не удалось получить линки на созданные отборы по 28Н");
        e.Result = ServiceWrapper.GetResultObject(null, new Exception(@"Не удалось получить линки на созданные отборы по 28Н"));
        return;
      }

      // A null result means a non-empty selection has no matching object_var row, and the export
      // stops.
      string[] selectionLinks = GetSelectionLinks(ds, exportParameters);

      if (selectionLinks == null)
      {
        e.Result = ServiceWrapper.GetResultObject(null, new Exception(@"Не удалось получить линки на созданные отборы по 28Н"));
        return;
      }

      //Запись значений фильтров
      sql = GetFillValuesSqlScripts(selectionLinks, exportParameters);
      ClientLogger.Debug(@"Заполняем object_var_records значениями отборов");
      try
      {
        sr = result.Service.ExecNonQuery(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));
        e.Result = sr;
        if (!sr.S)
        {
          ClientLogger.Error(@"Ошибка на сервисе Не удалось заполнить object_var_records значениями отборов");
          return;
        }
      }
      catch (Exception ex)
      {
        ClientLogger.Error(@"Не удалось заполнить object_var_records значениями отборов", ex);
        e.Result = ServiceWrapper.GetResultObject(null, ex);
        return;
      }

      ds = new DataSet();

      // Each document type is fetched separately. A failed or empty result only skips that type,
      // so the other type can still be exported.
      foreach (string docType in exportParameters.documentTypes)
      {
        // Выгрузка информации 28Н
        sql = GetExportSqlScript(selectionLinks, docType, exportParameters);
        ClientLogger.Debug(string.Format(@"Получение информации по 28н для типа документа {0}", docType));
        ServerResult results = CommonUtils.GetDataSet(sql);
        if (!results.S)
        {
          ClientLogger.Error(string.Format(@"Ошибка выгрузки информации по 28Н с сервиса. {0}", results.L));
          continue;
        }

        DataSet resultsDataSet = ((ServerQueryResult)results).D as DataSet;
        if (resultsDataSet == null || resultsDataSet.Tables.Count == 0 || resultsDataSet.Tables[0].Rows.Count == 0)
        {
          ClientLogger.Debug(@"При попытке выгрузить информацию по 28Н с сервиса получен пустой набор данных");
          continue;
        }

        // The table is named after the document type and copied because a DataTable can belong to
        // only one DataSet.
        resultsDataSet.Tables[0].TableName = docType;
        ds.Tables.Add(resultsDataSet.Tables[0].Copy());
      }

      (sr as ServerQueryResult).D = ds;
    }

    /// <summary>
    /// Runs on the UI thread after the worker. The result carries the tables in its D property, one
    /// per document type. The folder is asked for only after data has arrived, and cancelling the
    /// dialog discards it.
    /// </summary>
    private void bwExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      ServerResult srv = e.Result as ServerResult;

      // Returns early when CommonUtils.ShowErrMsg returns true for the result of a failed step.
      if (CommonUtils.ShowErrMsg(srv, @"Произошла ошибка при получении информации для выгрузки. "))
        return;

      DataSet ds =
        (DataSet)((ServerQueryResult)srv).D;

      if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
        return;

      if (uceDeleteOldFiles.Checked)
        DeleteOldFiles(folderBrowserDialog.SelectedPath);

      Dictionary<string, string> files;

      // Each table is written, packed and cleaned up separately. A packing failure for one
      // document type is reported and its unpacked files are kept, but later tables are still
      // processed.
      foreach (DataTable dt in ds.Tables)
      {
        files = new Dictionary<string, string>();

        foreach (DataRow dataRow in dt.Rows)
        {
          string fullFileName = string.Format("{0}{1}{2}", folderBrowserDialog.SelectedPath, Path.DirectorySeparatorChar,
                                              dataRow["cNameFile"]);
          string fileData = dataRow["cText"].ToString();
          // Keys are full paths. A repeated cNameFile in one table makes Dictionary.Add throw
          // ArgumentException.
          files.Add(fullFileName, fileData);
        }

        // Order matters: write the text files, pack each into an archive, then remove the unpacked
        // files. If packing fails, the unpacked files are kept.
        WriteDataToFiles(files);
        try
        {
          ArjFiles(files);
        }
        catch (Exception ex)
        {
          MessageBox.Show("Ошибка при упаковке файлов.\r\n" + ex.Message, @"Ошибка", MessageBoxButtons.OK,
                          MessageBoxIcon.Hand);
          continue;
        }
        DeleteFiles(files);
      }
    }
    #endregion

    #region SQL Script routines

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example a'b
    /// becomes a''b. A null value becomes an empty string.
    /// </summary>
    private static string EscapeSqlString(string value)
    {
      return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// Builds one batch that deletes all of this user's SQUERY_OTBOR selection rows for orders 1..4
    /// through DEL_STEP and a temp table of their links, then inserts four fresh rows. The new rows
    /// get their links on the server; the worker reads them back afterwards.
    /// </summary>
    private static string GetDeleteSelectionsSqlScripts()
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendFormat(
        "declare @user int,@object int set @object = dbo.obj_id('SQUERY_OTBOR') set @user = user_id('{0}')\r\n",
        EscapeSqlString(SmartClientSettings.UserName));
      sb.AppendLine(
        "SELECT DISTINCT link INTO #vol FROM object_var WHERE users = @user AND object=@object AND orders IN (1,2,3,4) AND name IN ('БЮДЖЕТ','ИФНС','АТЕ','ДОХОДЫ')");
      sb.AppendLine("EXECUTE DEL_STEP 'object_var',link,'#vol'");
      sb.AppendLine("DROP TABLE #vol");
      sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 1,'БЮДЖЕТ',@object,@user)");
      sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 2,'ИФНС',@object,@user)");
      sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 3,'АТЕ',@object,@user)");
      sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 4,'ДОХОДЫ',@object,@user)");

      return sb.ToString();
    }

    /// <summary>
    /// Maps each non-empty selection to the link of its new object_var row by filtering on orders.
    /// Selections left empty keep "0", which is passed to the procedure as "no selection". For
    /// example, only IFNS selected with its row at link 501 gives {"0","501","0","0"}.
    /// </summary>
    private static string[] GetSelectionLinks(DataSet resultDataSet, ExportParameters exportParameters)
    {
      string[] selectionLinks = new string[4] {"0", "0", "0", "0"};

      DataView idview = resultDataSet.Tables[0].DefaultView;

      for (int i = 0; i < exportParameters.rowFilters.Length; ++i)
      {
        if (!Misc.IsStringEmpty(exportParameters.links[i]))
        {
          idview.RowFilter = exportParameters.rowFilters[i];
          if (idview.Count == 0 || idview[0]["link"] == DBNull.Value)
          {
            ClientLogger.Error(string.Format(@"Не удалось получить линк на созданный отбор {0} по 28Н",
                                             exportParameters.selectionNames[i]));
            return null;
          }
          selectionLinks[i] = idview[0]["link"].ToString();
        }
      }
      return selectionLinks;
    }

    /// <summary>
    /// For every non-empty selection, clears the records under its new link and inserts one row per
    /// selected value. With link 300 and values "12,15" this gives a DELETE for link_up 300 and
    /// inserts (300,12) and (300,15). Values go into the SQL unquoted.
    /// </summary>
    private static string GetFillValuesSqlScripts(string[] selectionLinks, ExportParameters exportParameters)
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < selectionLinks.Length; ++i)
      {
        if (!Misc.IsStringEmpty(exportParameters.links[i]))
        {
          string[] vals = exportParameters.links[i].Split(',');
          sb.AppendFormat(string.Format("DELETE object_var_records WHERE link_up = {0}\r\n", selectionLinks[i]));
          foreach (string s in vals)
            sb.AppendFormat(string.Format("INSERT object_var_records (link_up,record) VALUES ({0},{1})\r\n",
                                          selectionLinks[i], s));
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Placeholders are not in argument order. The call passes document type, begin, end, IFNS
    /// link, OKATO link, income link, budget link, today's date and the empty-files flag. For
    /// document type 5 this gives exec V_EOD_FO2FNS
    /// 5,'begin','end','ifns','okato','income','budget','today',0 when empty files are allowed.
    /// </summary>
    private static string GetExportSqlScript(string[] selectionLinks, string documentType,
                                             ExportParameters exportParameters)
    {
      return string.Format("exec V_EOD_FO2FNS {8},'{0}','{1}','{3}','{4}','{5}','{2}','{6}',{7}",
                           exportParameters.beginDate, exportParameters.endDate,
                           selectionLinks[0], selectionLinks[1], selectionLinks[2], selectionLinks[3],
                           DateTimeConverter.ConvertYMD(DateTime.Now.ToShortDateString(),
                                                        DateTimeConverter.SmartDateFormat.YAMDA),
                                                        exportParameters.notCreateEmptyFiles, documentType);
    }

    #endregion

    #region File routines

    /// <summary>
    /// Packs each file into an archive with the same base name, for example C:\out\T0112345.001
    /// becomes C:\out\T0112345.arj; a name without a dot just gets .arj appended. Exceptions are
    /// logged and rethrown, which makes the caller keep the unpacked files.
    /// </summary>
    private static void ArjFiles(IDictionary<string, string> files)
    {
      foreach (string fileName in files.Keys)
      {
        FileInfo fileInfo = new FileInfo(fileName);
        string arjName;

        if (fileInfo.Name.IndexOf('.') > -1)
          arjName = string.Format("{0}{1}{2}.arj", fileInfo.DirectoryName, Path.DirectorySeparatorChar,
                                  fileInfo.Name.Substring(0, fileInfo.Name.LastIndexOf('.')));
        else
          arjName = string.Format("{0}.arj", fileInfo.FullName);

        ClientLogger.Debug(string.Format("Запаковка файла {0} в архив {1}.", fileInfo.FullName, arjName));

        Process arjProc = new Process();
        try
        {
          // An existing archive is deleted first so arj's add command builds a new archive instead
          // of adding to the old one.
          if (File.Exists(arjName))
            File.Delete(arjName);

          arjProc.StartInfo.FileName = "arj32";
          // Quotes are stripped from both names so they cannot break the quoted arguments. The
          // bare file name plus WorkingDirectory keeps the folder path out of the archive.
          arjProc.StartInfo.Arguments = " a \"" + arjName.Replace("\"", "") + "\" \"" + fileInfo.Name.Replace("\"", "") + "\"";
          arjProc.StartInfo.WorkingDirectory = fileInfo.DirectoryName;
          arjProc.Start();
          arjProc.WaitForExit();
          arjProc.Close();
        }
        catch (IOException ex)
        {
          ClientLogger.Error(@"IOException при упаковке файла.", ex);
          throw;
        }
        catch (Exception ex)
        {
          ClientLogger.Error(@"Exception при упаковке файла.", ex);
          throw;
        }
      }
    }

    /// <summary>
    /// Overwrites each file (append false) in windows-1251 encoding. A write error is logged and
    /// shown, and the remaining files are still written; the writer is closed in every case.
    /// </summary>
    private static void WriteDataToFiles(IDictionary<string, string> files)
    {
      foreach (string fileName in files.Keys)
      {
        StreamWriter sw = null;
        try
        {
          sw = new StreamWriter(fileName, false, Encoding.GetEncoding("windows-1251"));
          sw.Write(files[fileName]);
        }
        catch (Exception ex)
        {
          ClientLogger.Error(string.Format(@"Ошибка при записи в файл {0}", fileName), ex);
          MessageBox.Show("Ошибка при записи в файл.\r\n" + ex.Message, @"Ошибка", MessageBoxButtons.OK,
                          MessageBoxIcon.Hand);
        }
        finally
        {
          if (sw != null)
            sw.Close();
        }
      }
    }

    /// <summary>
    /// Removes the unpacked text files after packing. Missing files are skipped, and a failed
    /// delete is only logged.
    /// </summary>
    private static void DeleteFiles(IDictionary<string, string> files)
    {
      foreach (string fileName in files.Keys)
      {
        if (!File.Exists(fileName))
          continue;

        try
        {
          File.Delete(fileName);
        }
        catch (Exception ex)
        {
          ClientLogger.Error(string.Format(@"Ошибка при удалении файла {0}", fileName), ex);
        }
      }
    }

    #endregion

    #endregion
  }
}
