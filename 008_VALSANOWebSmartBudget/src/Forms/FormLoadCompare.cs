using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Подтверждение загрузки пакета кэша: различия между параметрами пакета и текущими
    /// параметрами программы, режимы загрузки. Yes - загружать.
    /// </summary>
    public partial class FormLoadCompare : Form
    {
        /// <summary>
        /// Форма сравнения
        /// </summary>
        /// <param name="differences">различия: название параметра, значение в пакете, текущее значение</param>
        public FormLoadCompare(string[][] differences)
        {
            InitializeComponent();

            foreach (string[] difference in differences)
                differencesList.Items.Add(new ListViewItem(difference));

            infoLabel.Text = differences.Length == 0
                                 ? "Пакет создан с теми же параметрами, что и текущие."
                                 : "Пакет создан с другими параметрами. Загрузка может привести к некорректной работе программы.";
        }

        /// <summary>
        /// Заменять существующие файлы файлами пакета
        /// </summary>
        public bool ReplaceFiles
        {
            get { return replaceFilesCheck.Checked; }
        }

        /// <summary>
        /// Объединять локальные справочники пакета с существующими
        /// </summary>
        public bool MergeDictionaries
        {
            get { return mergeDictionariesCheck.Checked; }
        }

        private void loadButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }
    }
}
