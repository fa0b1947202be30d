using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Форма редактирования формата поля строки: поля запроса, из которых складывается значение,
    /// с текстом до и после каждого и длиной. Формат элемента - "#поле##текст до#текст после#длина".
    /// Сохранение закрывает форму с результатом Yes.
    /// </summary>
    public partial class FormDocumentSettingsFmtPrimEdit : BoundsStorableForm
    {
        /// <summary>
        /// Число частей одного элемента формата (поле, резерв, текст до, текст после, длина)
        /// </summary>
        private const int m_itemLength = 5;

        /// <summary>
        /// Свойство формата строки
        /// </summary>
        private readonly DocPropertyFmtPrim m_property;

        /// <summary>
        /// Элементы формата: [поле, "", текст до, текст после, длина]
        /// </summary>
        private readonly List<string[]> m_items = new List<string[]>();

        /// <summary>
        /// Параметры формата поля (передаются без изменений)
        /// </summary>
        private readonly string[] m_options;

        /// <summary>
        /// Идет вывод выбранного элемента в поля ввода
        /// </summary>
        private bool m_itemShowing;

        /// <summary>
        /// Признак изменения данных
        /// </summary>
        public bool HasModifiedData { get; private set; }

        /// <summary>
        /// Элементы формата в виде частей строки формата (первая часть пустая)
        /// </summary>
        public string[] SelectedItems
        {
            get
            {
                if (m_items.Count == 0)
                    return new string[0];
                var result = new List<string> { "" };
                foreach (string[] item in m_items)
                    result.AddRange(item);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Параметры формата в виде частей строки формата
        /// </summary>
        public string[] SelectedOptions
        {
            get { return m_options; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="property">Свойство формата строки (поля запроса)</param>
        /// <param name="items">Части строки элементов формата</param>
        /// <param name="options">Части строки параметров формата</param>
        public FormDocumentSettingsFmtPrimEdit(DocPropertyFmtPrim property, string[] items, string[] options)
        {
            ClientLogger.Debug("Открытие формы редактирования формата поля");
            InitializeComponent();
            LoadBounds();
            m_property = property;
            m_options = options;
            // Первая часть - пустая строка перед первым "#"
            for (int i = 1; i + m_itemLength <= items.Length; i += m_itemLength)
            {
                var item = new string[m_itemLength];
                Array.Copy(items, i, item, 0, m_itemLength);
                m_items.Add(item);
            }
            m_property.FillFieldsList(fieldsList);
            FillItemsList();
            ShowItem();
        }

        #region Элементы формата

        /// <summary>
        /// Текст элемента в списке
        /// </summary>
        private string GetItemText(string[] item)
        {
            string name = String.IsNullOrEmpty(item[0]) ? DocumentSettingsCommon.GetUndefinedState() : m_property.GetFieldText(item[0]);
            return String.Format("{0}{1}{2}", item[2], String.IsNullOrEmpty(name) ? item[0] : name, item[3]);
        }

        /// <summary>
        /// Вывод списка элементов
        /// </summary>
        private void FillItemsList()
        {
            int selected = itemsList.SelectedIndex;
            itemsList.Items.Clear();
            foreach (string[] item in m_items)
                itemsList.Items.Add(GetItemText(item));
            if (itemsList.Items.Count > 0)
                itemsList.SelectedIndex = Math.Max(0, Math.Min(selected, itemsList.Items.Count - 1));
        }

        /// <summary>
        /// Вывод выбранного элемента в поля ввода
        /// </summary>
        private void ShowItem()
        {
            m_itemShowing = true;
            bool selected = itemsList.SelectedIndex >= 0;
            prefixBox.Enabled = selected;
            suffixBox.Enabled = selected;
            lengthBox.Enabled = selected;
            removeButton.Enabled = selected;
            upButton.Enabled = selected && itemsList.SelectedIndex > 0;
            downButton.Enabled = selected && itemsList.SelectedIndex < m_items.Count - 1;
            if (selected)
            {
                string[] item = m_items[itemsList.SelectedIndex];
                prefixBox.Text = item[2];
                suffixBox.Text = item[3];
                int length;
                lengthBox.Value = int.TryParse(item[4], out length) ? Math.Min(Math.Max(length, 0), (int)lengthBox.Maximum) : 0;
            }
            else
            {
                prefixBox.Text = "";
                suffixBox.Text = "";
                lengthBox.Value = 0;
            }
            m_itemShowing = false;
        }

        /// <summary>
        /// Текст без символов-разделителей формата
        /// </summary>
        private static string StripSeparators(string text)
        {
            return text.Replace("#", "").Replace("$", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Отметка изменения данных
        /// </summary>
        private void SetModified()
        {
            HasModifiedData = true;
            saveButton.Enabled = true;
        }

        #endregion

        #region Обработчики событий

        private void addButton_Click(object sender, EventArgs e)
        {
            var field = fieldsList.SelectedItem as ComboBoxItem;
            if (field == null)
                return;
            m_items.Add(new[] { field.Key, "", "", m_items.Count > 0 ? " " : "", "0" });
            FillItemsList();
            itemsList.SelectedIndex = m_items.Count - 1;
            SetModified();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            if (itemsList.SelectedIndex < 0)
                return;
            m_items.RemoveAt(itemsList.SelectedIndex);
            FillItemsList();
            ShowItem();
            SetModified();
        }

        private void moveButton_Click(object sender, EventArgs e)
        {
            int index = itemsList.SelectedIndex;
            int other = sender == upButton ? index - 1 : index + 1;
            if (index < 0 || other < 0 || other >= m_items.Count)
                return;
            string[] item = m_items[index];
            m_items[index] = m_items[other];
            m_items[other] = item;
            FillItemsList();
            itemsList.SelectedIndex = other;
            SetModified();
        }

        private void itemsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_itemShowing)
                return;
            ShowItem();
        }

        private void fieldsList_DoubleClick(object sender, EventArgs e)
        {
            addButton_Click(sender, e);
        }

        private void itemValue_Changed(object sender, EventArgs e)
        {
            if (m_itemShowing || itemsList.SelectedIndex < 0)
                return;
            int index = itemsList.SelectedIndex;
            string[] item = m_items[index];
            item[2] = StripSeparators(prefixBox.Text);
            item[3] = StripSeparators(suffixBox.Text);
            item[4] = ((int)lengthBox.Value).ToString();
            // Замена строки списка может снять выделение: возвращаем его, не трогая поля ввода
            m_itemShowing = true;
            itemsList.Items[index] = GetItemText(item);
            itemsList.SelectedIndex = index;
            m_itemShowing = false;
            SetModified();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            ClientLogger.Debug("Сохранение формата поля");
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void quitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormDocumentSettingsFmtPrimEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.Yes && HasModifiedData)
            {
                DialogResult dr = MessageBox.Show("Сохранить измененные данные?", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                HasModifiedData = dr == DialogResult.Yes;
                DialogResult = dr;
            }
            SaveBounds();
            ClientLogger.Debug("Закрытие формы редактирования формата поля");
        }

        #endregion
    }
}
