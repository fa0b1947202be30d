/*
 * Lets the user choose which of four document kinds and which of four attribute options to export,
 * builds the export text in the background, and writes it to a file the user picks.
 * execButton_Click checks the choices and starts bwExportData with an eight-flag array.
 * bwExportData_DoWork passes the flags to DocPropertyFmtPrim.ExportData, which fills m_fileData
 * and returns a server result. bwExportData_RunWorkerCompleted then either shows the error or
 * saves m_fileData through saveFileDialog. The status bar manager polls IsBusy to show progress,
 * and the window bounds are loaded in the constructor and saved on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Класс управления локальными настройками
    /// </summary>
    public class FormDocumentSettingsFmtPrimExport : BoundsStorableForm
    {
        /// <summary>
        /// Менеджер для вывода информации в строку статуса, включая прогресс
        /// </summary>
        readonly StatusBarManager m_statusmanager;
        
        /// <summary>
        /// Конструктор класса 
        /// </summary>
        public FormDocumentSettingsFmtPrimExport()
        {
            ClientLogger.Debug("Создание экземпляра класс формы экспорта формата строки");
            InitializeComponent();
            // The manager gets IsBusy as a callback rather than a flag, so it always reads the
            // worker's live state; the status bar must already exist, so this follows
            // InitializeComponent.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
            LoadBounds();
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Старт выгрузки настроек форматов строк
        /// </summary>
        private void execButton_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException on a worker that is still running,
            // so a second click during an export only shows a warning.
            if (bwExportData.IsBusy)
            {
                MessageBox.Show("Подождите завершения предыдущей операции", "Внимание",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The order is fixed: items 0–3 come from the document boxes checkBox1–checkBox4 and
            // items 4–7 from the option boxes checkBox5–checkBox8, each "1" or "0". With only
            // checkBox1 and checkBox6 checked the array is {"1","0","0","0","0","1","0","0"}.
            string[] param = {checkBox1.Checked ? "1" : "0",
                               checkBox2.Checked ? "1" : "0",
                               checkBox3.Checked ? "1" : "0",
                               checkBox4.Checked ? "1" : "0",
                               checkBox5.Checked ? "1" : "0",
                               checkBox6.Checked ? "1" : "0",
                               checkBox7.Checked ? "1" : "0",
                               checkBox8.Checked ? "1" : "0",
                              };
            // At least one document box and at least one option box must be checked; otherwise
            // nothing is started.
            if (!(checkBox1.Checked || checkBox2.Checked || checkBox3.Checked || checkBox4.Checked ))
            {
                MessageBox.Show("Выделите хотя бы один документ для экспорта", "Внимание",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!(checkBox5.Checked || checkBox6.Checked || checkBox7.Checked || checkBox8.Checked))
            {
                MessageBox.Show("Выделите хотя бы одну опцию экспорта", "Внимание",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            bwExportData.RunWorkerAsync(param);
            m_statusmanager.StartProgress("Экспорт данных", false);
        }

        /// <summary>
        /// Обработчик фонового потока - выгрузка настроек в скрипт
        /// </summary>
        void bwExportData_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread; m_fileData is filled through the out parameter and
            // is read only in the completion handler on the UI thread, after the worker has
            // finished.
            e.Result = DocPropertyFmtPrim.ExportData(e.Argument as string[], out m_fileData);
        }
        /// <summary>
        /// Данные для экспорта
        /// </summary>
        string m_fileData = "";

        /// <summary>
        /// Обработчик - завершение фоновго потока проверок - анализ результатов и вывод 
        /// сообщения в строке статуса
        /// </summary>
        void bwExportData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When ShowErrMsg returns true the handler stops here, the form stays open and no file
            // dialog is shown.
            if (CommonUtils.ShowErrMsg(e.Result as global::KSCommon.Services.ServerResult, "Ошибка экспорта данных. "))
                return;


            // Cancelling the save dialog closes the form, and the exported text in m_fileData is
            // not kept.
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                Close();
                return;
            }
            try
            {
                //открытие потока
                System.IO.Stream fileStream = saveFileDialog.OpenFile();
                //сохранение файла
                System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStream);
                // Closing the StreamWriter also closes the stream from OpenFile; the form is
                // closed only after a successful write, so after an error it stays open for
                // another attempt.
                writer.Write(m_fileData);
                writer.Close();
                Close();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения экспортируемого файла", ex);
                MessageBox.Show(
                      "Ошибка сохранения файла", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Признак запуска потока загрузки данных
        /// </summary>
        bool IsBusy()
        {
            // The manager may poll after the form's controls are disposed; in that case the export
            // is reported as not running.
            if (statusBar == null || statusBar.IsDisposed)
                return false;
            return bwExportData.IsBusy;
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        private void FormDocumentSettingsFmtPrimExport_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Pairs with LoadBounds in the constructor, so the next opening of the form restores
            // this size and position.
            SaveBounds();
        }

        /// <summary>
        /// Очистка ресурсов, занимаемых формой
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Метод инициализации компонентов окна 
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox8 = new System.Windows.Forms.CheckBox();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.execButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.bwExportData = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox4);
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Location = new System.Drawing.Point(6, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(300, 134);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Документы к выгрузке";
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Checked = true;
            this.checkBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox4.Location = new System.Drawing.Point(15, 102);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(138, 17);
            this.checkBox4.TabIndex = 3;
            this.checkBox4.Text = "Мемориальный ордер";
            this.checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Checked = true;
            this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3.Location = new System.Drawing.Point(15, 79);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(148, 17);
            this.checkBox3.TabIndex = 2;
            this.checkBox3.Text = "Заявка на безналичные";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Location = new System.Drawing.Point(15, 56);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(280, 17);
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "Платежное поручение(расходная классификация)";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(15, 33);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(274, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Платежное поручение(доходная классификация)";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox8);
            this.groupBox2.Controls.Add(this.checkBox7);
            this.groupBox2.Controls.Add(this.checkBox6);
            this.groupBox2.Controls.Add(this.checkBox5);
            this.groupBox2.Location = new System.Drawing.Point(310, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(300, 134);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Реквизиты к выгрузке";
            // 
            // checkBox8
            // 
            this.checkBox8.AutoSize = true;
            this.checkBox8.Location = new System.Drawing.Point(19, 102);
            this.checkBox8.Name = "checkBox8";
            this.checkBox8.Size = new System.Drawing.Size(129, 17);
            this.checkBox8.TabIndex = 3;
            this.checkBox8.Text = "Привязка к запросу";
            this.checkBox8.UseVisualStyleBackColor = true;
            // 
            // checkBox7
            // 
            this.checkBox7.AutoSize = true;
            this.checkBox7.Checked = true;
            this.checkBox7.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox7.Location = new System.Drawing.Point(19, 79);
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.Size = new System.Drawing.Size(133, 17);
            this.checkBox7.TabIndex = 2;
            this.checkBox7.Text = "Назначение платежа";
            this.checkBox7.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            this.checkBox6.AutoSize = true;
            this.checkBox6.Checked = true;
            this.checkBox6.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox6.Location = new System.Drawing.Point(19, 56);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new System.Drawing.Size(85, 17);
            this.checkBox6.TabIndex = 1;
            this.checkBox6.Text = "Получатель";
            this.checkBox6.UseVisualStyleBackColor = true;
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Checked = true;
            this.checkBox5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox5.Location = new System.Drawing.Point(19, 33);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(92, 17);
            this.checkBox5.TabIndex = 0;
            this.checkBox5.Text = "Отправитель";
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // execButton
            // 
            this.execButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            this.execButton.Location = new System.Drawing.Point(454, 152);
            this.execButton.Name = "execButton";
            this.execButton.Size = new System.Drawing.Size(77, 23);
            this.execButton.TabIndex = 2;
            this.execButton.Text = "&Выполнить";
            this.execButton.Click += new System.EventHandler(this.execButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(535, 152);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(77, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Отменить";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // bwExportData
            // 
            this.bwExportData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwExportData_DoWork);
            this.bwExportData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwExportData_RunWorkerCompleted);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sql";
            this.saveFileDialog.FileName = "FormatString_Export";
            this.saveFileDialog.Filter = "Файлы SQL(*.sql) | *.sql";
            this.saveFileDialog.Title = "Экспорт формата строки";
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 180);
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
            this.statusBar.Size = new System.Drawing.Size(616, 23);
            this.statusBar.TabIndex = 29;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // FormDocumentSettingsFmtPrimExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(616, 203);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.execButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(622, 227);
            this.Name = "FormDocumentSettingsFmtPrimExport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Выгрузка настроек в скрипт";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsFmtPrimExport_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox8;
        private System.Windows.Forms.CheckBox checkBox7;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.CheckBox checkBox5;
        private UltraButton execButton;
        private UltraButton cancelButton;
        private BackgroundWorker bwExportData;
        private SaveFileDialog saveFileDialog;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
    }
}
