/*
 * Lets the user pick a target level and returns that level's key. The visible lbLevels and the
 * hidden lbLevelsKeys are paired by row index, so the caller must fill both in the same order
 * before showing the dialog. OK or a double-click accepts the selected row, and Cancel leaves
 * ReturnKey empty.
 */
using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Выбор уровня дерева отчета, в который переносятся или копируются элементы. Вызывающий
    /// заполняет списки lbLevels (названия уровней) и lbLevelsKeys (их ключи в том же порядке).
    /// </summary>
    public class FormMoveNodeQuery : Form
    {
        private string m_returnKey = "";

        public FormMoveNodeQuery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ключ выбранного уровня; пустая строка - уровень не выбран
        /// </summary>
        public string ReturnKey
        {
            get { return m_returnKey; }
        }

        #region Event Handlers

        private void Choose()
        {
            // Nothing is chosen when no row is selected or the key list is shorter than the name
            // list; the dialog then stays open.
            if (lbLevels.SelectedIndex < 0 || lbLevels.SelectedIndex >= lbLevelsKeys.Items.Count)
                return;
            m_returnKey = lbLevelsKeys.Items[lbLevels.SelectedIndex].ToString();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Choose();
        }

        private void lbLevels_DoubleClick(object sender, EventArgs e)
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
            this.lbLevels = new System.Windows.Forms.ListBox();
            this.lbLevelsKeys = new System.Windows.Forms.ListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(300, 18);
            this.lblTitle.Text = "Выберите уровень:";
            // 
            // lbLevels
            // 
            this.lbLevels.Location = new System.Drawing.Point(12, 30);
            this.lbLevels.Name = "lbLevels";
            this.lbLevels.Size = new System.Drawing.Size(300, 160);
            this.lbLevels.TabIndex = 0;
            this.lbLevels.DoubleClick += new System.EventHandler(this.lbLevels_DoubleClick);
            // 
            // lbLevelsKeys
            // 
            this.lbLevelsKeys.Location = new System.Drawing.Point(12, 30);
            this.lbLevelsKeys.Name = "lbLevelsKeys";
            this.lbLevelsKeys.Size = new System.Drawing.Size(300, 160);
            this.lbLevelsKeys.Visible = false;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(156, 200);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 200);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            // 
            // FormMoveNodeQuery
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 236);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lbLevels);
            this.Controls.Add(this.lbLevelsKeys);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMoveNodeQuery";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Перенос в уровень";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListBox lbLevels;
        /// <summary>
        /// Hidden list under lbLevels that only holds keys by row index.
        /// </summary>
        private System.Windows.Forms.ListBox lbLevelsKeys;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
