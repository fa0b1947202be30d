/*
 * Lists the files a report generator returned, moves the error codes into a separate error list,
 * and opens chosen files with their associated program. Each file item shows only the name but
 * keeps the full path in Tag. Opening may rename the file first, and the item is updated to match,
 * so opening it again finds the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Allabex.Repmaker;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Файлы отчета, когда генератор построил их несколько (например, по листу шаблона): выбранный
    /// файл открывается так же, как единственный результат формата repGenFormat (GenFormats)
    /// </summary>
    public class FormMultiResultOpen : Form
    {
        /// <summary>
        /// Generator format code, compared with GenFormats.Excel to decide whether the file is
        /// renamed.
        /// </summary>
        private readonly int m_format;

        public FormMultiResultOpen(List<string> result, int format)
        {
            InitializeComponent();
            m_format = format;
            Repmaker repmaker = new Repmaker();
            foreach (string file in result)
            {
                // Строка с '#' - код ошибки генератора
                if (file.StartsWith("#"))
                    lbErrors.Items.Add(repmaker.getErrorMessage(file));
                else
                    lvFiles.Items.Add(new ListViewItem(Path.GetFileName(file)) { Tag = file });
            }
            // The first file is preselected so that Open, the accept button, works at once.
            if (lvFiles.Items.Count > 0)
                lvFiles.Items[0].Selected = true;
            // The error list appears only when the result held error codes.
            lbErrors.Visible = lbErrors.Items.Count > 0;
        }

        #region Event Handlers

        private void OpenSelected()
        {
            foreach (ListViewItem item in lvFiles.SelectedItems)
            {
                string fileName = (string)item.Tag;
                // Excel открывает HTML-отчет, переименованный в .xls
                if (m_format == (int)GenFormats.Excel && fileName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase))
                {
                    // For example, C:\r\sheet1.htm becomes C:\r\sheet1.xls; the four characters
                    // dropped are the extension matched above.
                    string xls = fileName.Substring(0, fileName.Length - 4) + ".xls";
                    // The file on disk is renamed, not copied, so the .htm path no longer exists
                    // after this.
                    new FileInfo(fileName).MoveTo(xls);
                    fileName = xls;
                    item.Tag = xls;
                    item.Text = Path.GetFileName(xls);
                }
                // Every selected item is opened in turn; the ListView allows more than one
                // selection by default.
                ReportClass.RunProcess(fileName, " ");
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void lvFiles_DoubleClick(object sender, EventArgs e)
        {
            OpenSelected();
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
            this.lvFiles = new System.Windows.Forms.ListView();
            this.lbErrors = new System.Windows.Forms.ListBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(400, 18);
            this.lblTitle.Text = "Отчет сформирован в нескольких файлах:";
            // 
            // lvFiles
            // 
            this.lvFiles.Location = new System.Drawing.Point(12, 30);
            this.lvFiles.Name = "lvFiles";
            this.lvFiles.Size = new System.Drawing.Size(400, 160);
            this.lvFiles.TabIndex = 0;
            this.lvFiles.View = System.Windows.Forms.View.List;
            this.lvFiles.DoubleClick += new System.EventHandler(this.lvFiles_DoubleClick);
            // 
            // lbErrors
            // 
            this.lbErrors.Location = new System.Drawing.Point(12, 196);
            this.lbErrors.Name = "lbErrors";
            this.lbErrors.Size = new System.Drawing.Size(400, 45);
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(256, 250);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(75, 25);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "Открыть";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(337, 250);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 25);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Закрыть";
            // 
            // FormMultiResultOpen
            // 
            this.AcceptButton = this.btnOpen;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(424, 286);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lvFiles);
            this.Controls.Add(this.lbErrors);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMultiResultOpen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Файлы отчета";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListView lvFiles;
        private System.Windows.Forms.ListBox lbErrors;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnClose;
    }
}
