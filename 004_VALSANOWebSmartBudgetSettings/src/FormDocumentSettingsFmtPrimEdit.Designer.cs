namespace VALSANO.Web.SmartBudget.Settings
{
    partial class FormDocumentSettingsFmtPrimEdit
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
            this.fieldsLabel = new System.Windows.Forms.Label();
            this.fieldsList = new System.Windows.Forms.ListBox();
            this.addButton = new Infragistics.Win.Misc.UltraButton();
            this.removeButton = new Infragistics.Win.Misc.UltraButton();
            this.itemsLabel = new System.Windows.Forms.Label();
            this.itemsList = new System.Windows.Forms.ListBox();
            this.upButton = new Infragistics.Win.Misc.UltraButton();
            this.downButton = new Infragistics.Win.Misc.UltraButton();
            this.prefixLabel = new System.Windows.Forms.Label();
            this.prefixBox = new System.Windows.Forms.TextBox();
            this.suffixLabel = new System.Windows.Forms.Label();
            this.suffixBox = new System.Windows.Forms.TextBox();
            this.lengthLabel = new System.Windows.Forms.Label();
            this.lengthBox = new System.Windows.Forms.NumericUpDown();
            this.saveButton = new Infragistics.Win.Misc.UltraButton();
            this.quitButton = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.lengthBox)).BeginInit();
            this.SuspendLayout();
            // 
            // fieldsLabel
            // 
            this.fieldsLabel.AutoSize = true;
            this.fieldsLabel.Location = new System.Drawing.Point(12, 9);
            this.fieldsLabel.Name = "fieldsLabel";
            this.fieldsLabel.TabIndex = 0;
            this.fieldsLabel.Text = "Поля запроса:";
            // 
            // fieldsList
            // 
            this.fieldsList.Location = new System.Drawing.Point(12, 25);
            this.fieldsList.Name = "fieldsList";
            this.fieldsList.Size = new System.Drawing.Size(200, 212);
            this.fieldsList.TabIndex = 1;
            this.fieldsList.DoubleClick += new System.EventHandler(this.fieldsList_DoubleClick);
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(218, 80);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(30, 23);
            this.addButton.TabIndex = 2;
            this.addButton.Text = ">";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Location = new System.Drawing.Point(218, 109);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(30, 23);
            this.removeButton.TabIndex = 3;
            this.removeButton.Text = "<";
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // itemsLabel
            // 
            this.itemsLabel.AutoSize = true;
            this.itemsLabel.Location = new System.Drawing.Point(254, 9);
            this.itemsLabel.Name = "itemsLabel";
            this.itemsLabel.TabIndex = 4;
            this.itemsLabel.Text = "Поля формата:";
            // 
            // itemsList
            // 
            this.itemsList.Location = new System.Drawing.Point(254, 25);
            this.itemsList.Name = "itemsList";
            this.itemsList.Size = new System.Drawing.Size(200, 134);
            this.itemsList.TabIndex = 5;
            this.itemsList.SelectedIndexChanged += new System.EventHandler(this.itemsList_SelectedIndexChanged);
            // 
            // upButton
            // 
            this.upButton.Location = new System.Drawing.Point(460, 25);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(68, 23);
            this.upButton.TabIndex = 6;
            this.upButton.Text = "В&верх";
            this.upButton.Click += new System.EventHandler(this.moveButton_Click);
            // 
            // downButton
            // 
            this.downButton.Location = new System.Drawing.Point(460, 54);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(68, 23);
            this.downButton.TabIndex = 7;
            this.downButton.Text = "В&низ";
            this.downButton.Click += new System.EventHandler(this.moveButton_Click);
            // 
            // prefixLabel
            // 
            this.prefixLabel.AutoSize = true;
            this.prefixLabel.Location = new System.Drawing.Point(254, 168);
            this.prefixLabel.Name = "prefixLabel";
            this.prefixLabel.TabIndex = 8;
            this.prefixLabel.Text = "Текст до:";
            // 
            // prefixBox
            // 
            this.prefixBox.Location = new System.Drawing.Point(350, 165);
            this.prefixBox.Name = "prefixBox";
            this.prefixBox.Size = new System.Drawing.Size(178, 20);
            this.prefixBox.TabIndex = 9;
            this.prefixBox.TextChanged += new System.EventHandler(this.itemValue_Changed);
            // 
            // suffixLabel
            // 
            this.suffixLabel.AutoSize = true;
            this.suffixLabel.Location = new System.Drawing.Point(254, 194);
            this.suffixLabel.Name = "suffixLabel";
            this.suffixLabel.TabIndex = 10;
            this.suffixLabel.Text = "Текст после:";
            // 
            // suffixBox
            // 
            this.suffixBox.Location = new System.Drawing.Point(350, 191);
            this.suffixBox.Name = "suffixBox";
            this.suffixBox.Size = new System.Drawing.Size(178, 20);
            this.suffixBox.TabIndex = 11;
            this.suffixBox.TextChanged += new System.EventHandler(this.itemValue_Changed);
            // 
            // lengthLabel
            // 
            this.lengthLabel.AutoSize = true;
            this.lengthLabel.Location = new System.Drawing.Point(254, 220);
            this.lengthLabel.Name = "lengthLabel";
            this.lengthLabel.TabIndex = 12;
            this.lengthLabel.Text = "Длина (0 - любая):";
            // 
            // lengthBox
            // 
            this.lengthBox.Location = new System.Drawing.Point(454, 217);
            this.lengthBox.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.lengthBox.Name = "lengthBox";
            this.lengthBox.Size = new System.Drawing.Size(74, 20);
            this.lengthBox.TabIndex = 13;
            this.lengthBox.ValueChanged += new System.EventHandler(this.itemValue_Changed);
            // 
            // saveButton
            // 
            this.saveButton.Enabled = false;
            this.saveButton.Location = new System.Drawing.Point(372, 250);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 14;
            this.saveButton.Text = "&Сохранить";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // quitButton
            // 
            this.quitButton.Location = new System.Drawing.Point(453, 250);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new System.Drawing.Size(75, 23);
            this.quitButton.TabIndex = 15;
            this.quitButton.Text = "В&ыход";
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // FormDocumentSettingsFmtPrimEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(540, 282);
            this.Controls.Add(this.quitButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.lengthBox);
            this.Controls.Add(this.lengthLabel);
            this.Controls.Add(this.suffixBox);
            this.Controls.Add(this.suffixLabel);
            this.Controls.Add(this.prefixBox);
            this.Controls.Add(this.prefixLabel);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.itemsList);
            this.Controls.Add(this.itemsLabel);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.fieldsList);
            this.Controls.Add(this.fieldsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDocumentSettingsFmtPrimEdit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Формат поля";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsFmtPrimEdit_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.lengthBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label fieldsLabel;
        private System.Windows.Forms.ListBox fieldsList;
        private Infragistics.Win.Misc.UltraButton addButton;
        private Infragistics.Win.Misc.UltraButton removeButton;
        private System.Windows.Forms.Label itemsLabel;
        private System.Windows.Forms.ListBox itemsList;
        private Infragistics.Win.Misc.UltraButton upButton;
        private Infragistics.Win.Misc.UltraButton downButton;
        private System.Windows.Forms.Label prefixLabel;
        private System.Windows.Forms.TextBox prefixBox;
        private System.Windows.Forms.Label suffixLabel;
        private System.Windows.Forms.TextBox suffixBox;
        private System.Windows.Forms.Label lengthLabel;
        private System.Windows.Forms.NumericUpDown lengthBox;
        private Infragistics.Win.Misc.UltraButton saveButton;
        private Infragistics.Win.Misc.UltraButton quitButton;
    }
}
