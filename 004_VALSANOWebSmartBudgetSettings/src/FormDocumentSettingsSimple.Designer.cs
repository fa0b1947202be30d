namespace VALSANO.Web.SmartBudget.Settings
{
    partial class FormDocumentSettingsSimple
    {
        /// <summary>
        /// Контейнер компонентов
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация компонентов формы
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance propertyNameAppearance = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsSimple));
            this.propertyName = new Infragistics.Win.Misc.UltraLabel();
            this.multiLineValue = new System.Windows.Forms.RichTextBox();
            this.saveButton = new Infragistics.Win.Misc.UltraButton();
            this.quitButton = new Infragistics.Win.Misc.UltraButton();
            this.groupPanel = new System.Windows.Forms.Panel();
            this.oneLineValue = new System.Windows.Forms.MaskedTextBox();
            this.selectPath = new Infragistics.Win.Misc.UltraButton();
            this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.dateEditor = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditor)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyName
            // 
            propertyNameAppearance.TextVAlignAsString = "Middle";
            this.propertyName.Appearance = propertyNameAppearance;
            this.propertyName.Location = new System.Drawing.Point(12, 0);
            this.propertyName.Name = "propertyName";
            this.propertyName.Size = new System.Drawing.Size(359, 34);
            this.propertyName.TabIndex = 0;
            this.propertyName.Text = "Название свойства";
            // 
            // multiLineValue
            // 
            this.multiLineValue.Location = new System.Drawing.Point(12, 32);
            this.multiLineValue.Name = "multiLineValue";
            this.multiLineValue.Size = new System.Drawing.Size(359, 132);
            this.multiLineValue.TabIndex = 1;
            this.multiLineValue.Text = "";
            this.multiLineValue.TextChanged += new System.EventHandler(this.dataChangedHandler);
            // 
            // saveButton
            // 
            this.saveButton.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)16;
            this.saveButton.Enabled = false;
            this.saveButton.Location = new System.Drawing.Point(216, 250);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = "&Сохранить";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // quitButton
            // 
            this.quitButton.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)16;
            this.quitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.quitButton.Location = new System.Drawing.Point(296, 250);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new System.Drawing.Size(75, 23);
            this.quitButton.TabIndex = 3;
            this.quitButton.Text = "В&ыход";
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // groupPanel
            // 
            this.groupPanel.AutoSize = true;
            this.groupPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupPanel.Location = new System.Drawing.Point(9, 170);
            this.groupPanel.Name = "groupPanel";
            this.groupPanel.Size = new System.Drawing.Size(362, 20);
            this.groupPanel.TabIndex = 4;
            // 
            // oneLineValue
            // 
            this.oneLineValue.Location = new System.Drawing.Point(12, 196);
            this.oneLineValue.Name = "oneLineValue";
            this.oneLineValue.Size = new System.Drawing.Size(359, 20);
            this.oneLineValue.TabIndex = 5;
            // 
            // selectPath
            // 
            this.selectPath.Location = new System.Drawing.Point(344, 196);
            this.selectPath.Name = "selectPath";
            this.selectPath.Size = new System.Drawing.Size(27, 20);
            this.selectPath.TabIndex = 6;
            this.selectPath.Text = "...";
            this.selectPath.Click += new System.EventHandler(this.selectPath_Click);
            // 
            // dateEditor
            // 
            this.dateEditor.Location = new System.Drawing.Point(12, 222);
            this.dateEditor.Name = "dateEditor";
            this.dateEditor.Size = new System.Drawing.Size(359, 21);
            this.dateEditor.TabIndex = 7;
            // 
            // FormDocumentSettingsSimple
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.quitButton;
            this.ClientSize = new System.Drawing.Size(383, 281);
            this.Controls.Add(this.dateEditor);
            this.Controls.Add(this.selectPath);
            this.Controls.Add(this.oneLineValue);
            this.Controls.Add(this.groupPanel);
            this.Controls.Add(this.multiLineValue);
            this.Controls.Add(this.quitButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.propertyName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FormDocumentSettingsSimple";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Изменение значения настройки";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsEdit_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dateEditor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Infragistics.Win.Misc.UltraLabel propertyName;
        private System.Windows.Forms.RichTextBox multiLineValue;
        private Infragistics.Win.Misc.UltraButton saveButton;
        private Infragistics.Win.Misc.UltraButton quitButton;
        private System.Windows.Forms.Panel groupPanel;
        private System.Windows.Forms.MaskedTextBox oneLineValue;
        private Infragistics.Win.Misc.UltraButton selectPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowser;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor dateEditor;
    }
}
