/*
 * Dialog that lists print template names and returns the one chosen by OK, Enter or a
 * double-click.
 */
using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Выбор шаблона печати, когда у отчета их несколько (имена шаблонов по строкам настройки)
    /// </summary>
    public class FormSelectTemplVariants : Form
    {
        /// <summary>
        /// Выбранный шаблон; пока выбора нет - первый из списка
        /// </summary>
        public string selectedVariant;

        /// <summary>
        /// Names are trimmed before being listed, and the first one is preselected and stored, so a
        /// caller that reads selectedVariant after the dialog was closed another way gets the first
        /// name; an empty array leaves it null.
        /// </summary>
        public FormSelectTemplVariants(string[] variants)
        {
            InitializeComponent();
            foreach (string variant in variants)
                lbVariants.Items.Add(variant.Trim());
            if (lbVariants.Items.Count > 0)
            {
                lbVariants.SelectedIndex = 0;
                selectedVariant = lbVariants.Items[0].ToString();
            }
        }

        #region Event Handlers

        /// <summary>
        /// Does nothing when no item is selected; otherwise it stores the choice and sets
        /// DialogResult to OK before closing, so ShowDialog reports OK.
        /// </summary>
        private void Choose()
        {
            if (lbVariants.SelectedItem == null)
                return;
            selectedVariant = lbVariants.SelectedItem.ToString();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Choose();
        }

        private void lbVariants_DoubleClick(object sender, EventArgs e)
        {
            Choose();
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

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lbVariants = new System.Windows.Forms.ListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(300, 18);
            this.lblTitle.Text = "Выберите шаблон печати:";
            // 
            // lbVariants
            // 
            this.lbVariants.Location = new System.Drawing.Point(12, 30);
            this.lbVariants.Name = "lbVariants";
            this.lbVariants.Size = new System.Drawing.Size(300, 160);
            this.lbVariants.TabIndex = 0;
            this.lbVariants.DoubleClick += new System.EventHandler(this.lbVariants_DoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(237, 200);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FormSelectTemplVariants
            // 
            this.AcceptButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(324, 236);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lbVariants);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectTemplVariants";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Шаблон печати";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListBox lbVariants;
        private System.Windows.Forms.Button btnOk;
    }
}
