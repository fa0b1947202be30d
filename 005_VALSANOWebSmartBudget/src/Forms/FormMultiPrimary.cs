/*
 * Collects a list of distinct files and one shared comment, one primary document per file; the
 * caller reads FileNames and Comment after a DialogResult of OK. Window bounds are restored when
 * the form is built and saved on every close through the BoundsStorableForm base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Выбор файлов для создания первичных документов (по документу на файл) и общего примечания
    /// </summary>
    public class FormMultiPrimary : BoundsStorableForm
    {
        private ListBox filesList;
        private Button addButton;
        private Button removeButton;
        private Label commentLabel;
        private TextBox commentBox;
        private Button okButton;
        private Button cancelButton;

        public FormMultiPrimary()
        {
            InitializeComponent();
            LoadBounds();
        }

        /// <summary>
        /// Выбранные файлы
        /// </summary>
        public string[] FileNames
        {
            get
            {
                string[] files = new string[filesList.Items.Count];
                // Copies the list items into a new array on each call; with no files the array is
                // empty, not null.
                filesList.Items.CopyTo(files, 0);
                return files;
            }
        }

        /// <summary>
        /// Примечание первичных документов
        /// </summary>
        public string Comment
        {
            get { return commentBox.Text.Trim(); }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true, Title = "Файлы первичных документов" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                foreach (string file in dialog.FileNames)
                {
                    // A file picked again, even in a later dialog, is not added twice; the match
                    // is exact, case-sensitive string equality.
                    if (!filesList.Items.Contains(file))
                        filesList.Items.Add(file);
                }
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            if (filesList.SelectedIndex >= 0)
                filesList.Items.RemoveAt(filesList.SelectedIndex);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // OK with an empty list only warns and keeps the dialog open, so a result of OK always
            // comes with at least one file.
            if (filesList.Items.Count == 0)
            {
                MessageBox.Show("Выберите файлы первичных документов.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Runs on OK, on Cancel and on the window's close box alike.
        /// </summary>
        private void FormMultiPrimary_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void InitializeComponent()
        {
            filesList = new ListBox();
            addButton = new Button();
            removeButton = new Button();
            commentLabel = new Label();
            commentBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // filesList
            // 
            filesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            filesList.Bounds = new Rectangle(10, 10, 370, 160);
            filesList.Name = "filesList";
            // 
            // addButton
            // 
            addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            addButton.Bounds = new Rectangle(390, 10, 90, 24);
            addButton.Name = "addButton";
            addButton.Text = "Добавить...";
            addButton.Click += addButton_Click;
            // 
            // removeButton
            // 
            removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            removeButton.Bounds = new Rectangle(390, 40, 90, 24);
            removeButton.Name = "removeButton";
            removeButton.Text = "Убрать";
            removeButton.Click += removeButton_Click;
            // 
            // commentLabel
            // 
            commentLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            commentLabel.AutoSize = true;
            commentLabel.Location = new Point(10, 183);
            commentLabel.Text = "Примечание";
            // 
            // commentBox
            // 
            commentBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            commentBox.Bounds = new Rectangle(90, 180, 390, 20);
            commentBox.Name = "commentBox";
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.Bounds = new Rectangle(294, 212, 90, 24);
            okButton.Name = "okButton";
            okButton.Text = "Создать";
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Bounds = new Rectangle(390, 212, 90, 24);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Отмена";
            // 
            // FormMultiPrimary
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(490, 246);
            Controls.AddRange(new Control[] { filesList, addButton, removeButton, commentLabel, commentBox, okButton, cancelButton });
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMultiPrimary";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Первичные документы";
            FormClosing += FormMultiPrimary_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
