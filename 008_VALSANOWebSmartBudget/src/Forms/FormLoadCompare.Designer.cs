namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormLoadCompare
    {
        /// <summary>
        /// Требуется переменная конструктора.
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

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.infoLabel = new System.Windows.Forms.Label();
            this.differencesList = new System.Windows.Forms.ListView();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.packageColumn = new System.Windows.Forms.ColumnHeader();
            this.currentColumn = new System.Windows.Forms.ColumnHeader();
            this.replaceFilesCheck = new System.Windows.Forms.CheckBox();
            this.mergeDictionariesCheck = new System.Windows.Forms.CheckBox();
            this.loadButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoLabel.Location = new System.Drawing.Point(12, 9);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(470, 30);
            this.infoLabel.TabIndex = 0;
            // 
            // differencesList
            // 
            this.differencesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.differencesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumn,
            this.packageColumn,
            this.currentColumn});
            this.differencesList.FullRowSelect = true;
            this.differencesList.GridLines = true;
            this.differencesList.Location = new System.Drawing.Point(12, 42);
            this.differencesList.Name = "differencesList";
            this.differencesList.Size = new System.Drawing.Size(470, 150);
            this.differencesList.TabIndex = 1;
            this.differencesList.UseCompatibleStateImageBehavior = false;
            this.differencesList.View = System.Windows.Forms.View.Details;
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Параметр";
            this.nameColumn.Width = 150;
            // 
            // packageColumn
            // 
            this.packageColumn.Text = "В пакете";
            this.packageColumn.Width = 155;
            // 
            // currentColumn
            // 
            this.currentColumn.Text = "Текущее значение";
            this.currentColumn.Width = 155;
            // 
            // replaceFilesCheck
            // 
            this.replaceFilesCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.replaceFilesCheck.Checked = true;
            this.replaceFilesCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.replaceFilesCheck.Location = new System.Drawing.Point(12, 198);
            this.replaceFilesCheck.Name = "replaceFilesCheck";
            this.replaceFilesCheck.Size = new System.Drawing.Size(300, 20);
            this.replaceFilesCheck.TabIndex = 2;
            this.replaceFilesCheck.Text = "Заменять существующие файлы";
            // 
            // mergeDictionariesCheck
            // 
            this.mergeDictionariesCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mergeDictionariesCheck.Checked = true;
            this.mergeDictionariesCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mergeDictionariesCheck.Location = new System.Drawing.Point(12, 220);
            this.mergeDictionariesCheck.Name = "mergeDictionariesCheck";
            this.mergeDictionariesCheck.Size = new System.Drawing.Size(300, 20);
            this.mergeDictionariesCheck.TabIndex = 3;
            this.mergeDictionariesCheck.Text = "Объединять локальные справочники";
            // 
            // loadButton
            // 
            this.loadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.loadButton.Location = new System.Drawing.Point(326, 246);
            this.loadButton.Name = "loadButton";
            this.loadButton.Size = new System.Drawing.Size(75, 23);
            this.loadButton.TabIndex = 4;
            this.loadButton.Text = "Загрузить";
            this.loadButton.UseVisualStyleBackColor = true;
            this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.cancelButton.Location = new System.Drawing.Point(407, 246);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Отмена";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FormLoadCompare
            // 
            this.AcceptButton = this.loadButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(494, 281);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.loadButton);
            this.Controls.Add(this.mergeDictionariesCheck);
            this.Controls.Add(this.replaceFilesCheck);
            this.Controls.Add(this.differencesList);
            this.Controls.Add(this.infoLabel);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "FormLoadCompare";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Загрузка пакета файлов";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.ListView differencesList;
        private System.Windows.Forms.ColumnHeader nameColumn;
        private System.Windows.Forms.ColumnHeader packageColumn;
        private System.Windows.Forms.ColumnHeader currentColumn;
        private System.Windows.Forms.CheckBox replaceFilesCheck;
        private System.Windows.Forms.CheckBox mergeDictionariesCheck;
        private System.Windows.Forms.Button loadButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
