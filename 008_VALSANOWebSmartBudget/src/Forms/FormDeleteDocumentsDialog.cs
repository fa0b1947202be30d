/*
 * A modal prompt asking whether to delete only local documents or both local and server ones. Each
 * of the two action buttons records its choice in DeleteAction, sets DialogResult to OK and closes
 * the form. Cancel, Esc (through CancelButton) or the window's close box returns without an OK
 * result, and DeleteAction then stays None.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Диалог для удаления документа.
    /// </summary>
    public class FormDeleteDocumentsDialog : Form
    {
        /// <summary>
        /// Callers read this after the dialog closes. It is meaningful only when DialogResult is
        /// OK; otherwise it remains None.
        /// </summary>
        public DeleteDocumentsAction DeleteAction = DeleteDocumentsAction.None;

        #region Constructor

        public FormDeleteDocumentsDialog()
        {
            InitializeComponent();
            // The icon is assigned after InitializeComponent because questionPicture is created
            // there.
            questionPicture.Image = SystemIcons.Question.ToBitmap();
        }
        #endregion

        #region Event Handlers

        private void localButton_Click(object sender, EventArgs e)
        {
            DeleteAction = DeleteDocumentsAction.LocalOnly;
            DialogResult = DialogResult.OK;
            Close();
        }
        private void allButton_Click(object sender, EventArgs e)
        {
            DeleteAction = DeleteDocumentsAction.All;
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.localButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.allButton = new Infragistics.Win.Misc.UltraButton();
            this.label = new Infragistics.Win.Misc.UltraLabel();
            this.questionPicture = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.questionPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // localButton
            // 
            this.localButton.Location = new System.Drawing.Point(10, 70);
            this.localButton.Name = "localButton";
            this.localButton.Size = new System.Drawing.Size(143, 23);
            this.localButton.TabIndex = 0;
            this.localButton.Text = "&Только локальные";
            this.localButton.Click += new System.EventHandler(this.localButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(308, 70);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(143, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Отмена";
            // 
            // allButton
            // 
            this.allButton.Location = new System.Drawing.Point(159, 70);
            this.allButton.Name = "allButton";
            this.allButton.Size = new System.Drawing.Size(143, 23);
            this.allButton.TabIndex = 2;
            this.allButton.Text = "&Локальные и серверные";
            this.allButton.Click += new System.EventHandler(this.allButton_Click);
            // 
            // label
            // 
            this.label.Location = new System.Drawing.Point(92, 12);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(345, 43);
            this.label.TabIndex = 3;
            this.label.Text = "Среди отмеченных есть локальные и серверные документы. \r\n\r\nКакие следует удалят" +
                "ь?";
            // 
            // questionPicture
            // 
            this.questionPicture.Location = new System.Drawing.Point(12, 12);
            this.questionPicture.Name = "questionPicture";
            this.questionPicture.Size = new System.Drawing.Size(32, 32);
            this.questionPicture.TabIndex = 4;
            this.questionPicture.TabStop = false;
            // 
            // FormDeleteDocumentsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(462, 100);
            this.Controls.Add(this.questionPicture);
            this.Controls.Add(this.label);
            this.Controls.Add(this.allButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.localButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FormDeleteDocumentsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Внимание";
            ((System.ComponentModel.ISupportInitialize)(this.questionPicture)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraButton localButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        private Infragistics.Win.Misc.UltraButton allButton;
        private Infragistics.Win.Misc.UltraLabel label;
        private System.Windows.Forms.PictureBox questionPicture;
    }
}
