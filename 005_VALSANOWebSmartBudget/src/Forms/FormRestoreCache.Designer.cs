namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormRestoreCache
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.backupsList = new System.Windows.Forms.ListView();
            this.dateColumn = new System.Windows.Forms.ColumnHeader();
            this.sizeColumn = new System.Windows.Forms.ColumnHeader();
            this.kindColumn = new System.Windows.Forms.ColumnHeader();
            this.emptyLabel = new System.Windows.Forms.Label();
            this.restoreButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(220, 13);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Резервные копии локальных данных:";
            // 
            // backupsList
            // 
            this.backupsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.backupsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.dateColumn,
            this.sizeColumn,
            this.kindColumn});
            this.backupsList.FullRowSelect = true;
            this.backupsList.GridLines = true;
            this.backupsList.HideSelection = false;
            this.backupsList.Location = new System.Drawing.Point(12, 28);
            this.backupsList.MultiSelect = false;
            this.backupsList.Name = "backupsList";
            this.backupsList.Size = new System.Drawing.Size(330, 180);
            this.backupsList.TabIndex = 1;
            this.backupsList.UseCompatibleStateImageBehavior = false;
            this.backupsList.View = System.Windows.Forms.View.Details;
            this.backupsList.SelectedIndexChanged += new System.EventHandler(this.backupsList_SelectedIndexChanged);
            this.backupsList.DoubleClick += new System.EventHandler(this.restoreButton_Click);
            // 
            // dateColumn
            // 
            this.dateColumn.Text = "Дата копии";
            this.dateColumn.Width = 110;
            // 
            // sizeColumn
            // 
            this.sizeColumn.Text = "Размер";
            this.sizeColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.sizeColumn.Width = 110;
            // 
            // kindColumn
            // 
            this.kindColumn.Text = "Вид";
            this.kindColumn.Width = 90;
            // 
            // emptyLabel
            // 
            this.emptyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.emptyLabel.AutoSize = true;
            this.emptyLabel.Location = new System.Drawing.Point(12, 219);
            this.emptyLabel.Name = "emptyLabel";
            this.emptyLabel.Size = new System.Drawing.Size(160, 13);
            this.emptyLabel.TabIndex = 2;
            this.emptyLabel.Text = "Резервных копий нет.";
            this.emptyLabel.Visible = false;
            // 
            // restoreButton
            // 
            this.restoreButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.restoreButton.Enabled = false;
            this.restoreButton.Location = new System.Drawing.Point(176, 214);
            this.restoreButton.Name = "restoreButton";
            this.restoreButton.Size = new System.Drawing.Size(85, 23);
            this.restoreButton.TabIndex = 3;
            this.restoreButton.Text = "Восстановить";
            this.restoreButton.UseVisualStyleBackColor = true;
            this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(267, 214);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 4;
            this.closeButton.Text = "Закрыть";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // FormRestoreCache
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(354, 249);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.restoreButton);
            this.Controls.Add(this.emptyLabel);
            this.Controls.Add(this.backupsList);
            this.Controls.Add(this.titleLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "FormRestoreCache";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Восстановление кэша";
            this.Load += new System.EventHandler(this.FormRestoreCache_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.ListView backupsList;
        private System.Windows.Forms.ColumnHeader dateColumn;
        private System.Windows.Forms.ColumnHeader sizeColumn;
        private System.Windows.Forms.ColumnHeader kindColumn;
        private System.Windows.Forms.Label emptyLabel;
        private System.Windows.Forms.Button restoreButton;
        private System.Windows.Forms.Button closeButton;
    }
}
