using System;
using System.ComponentModel;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using System.Globalization;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Форма редактирования документов простых типов
    /// </summary>
    public partial class FormDocumentSettingsSimple : BoundsStorableForm
    {
        /// <summary>
        /// признак изменения данных
        /// </summary>
        public bool DataChanged
        {
            // Once any edit is made this stays true, even after the data is saved.
            get { return m_valueChanged; }
        }

        /// <summary>
        /// Сидключ размерности
        /// </summary>
        private const int m_baseLength = 5;
        /// <summary>
        /// Внутренний формат даты
        /// </summary>
        private const string m_dateTimeFormat = "yyyyMMdd";
        /// <summary>
        /// Спрятать все компоненты
        /// </summary>
        private void HideAll()
        {
            selectPath.Visible = false;
            dateEditor.Visible = false;
            multiLineValue.Visible = false;
            oneLineValue.Visible = false;
            groupPanel.Visible = false;
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="docProp"></param>
        public FormDocumentSettingsSimple(DocPropertySimple docProp)
        {
            ClientLogger.Debug("Открытие формы редактирования простых данных");
            InitializeComponent();
            //загружаем размеры формы и координаты
            LoadBounds();
            //получаем описание свойства
            m_property = docProp;
            // The property description is read by position: [0] is the name, [2] the type, [5] the
            // current value, and for CASE and MCASE the option texts run from [6] on.
            m_propValues = docProp.PropertyDescription;
            //название
            propertyName.Text = m_propValues[0];
            //результат диалога
            DialogResult = DialogResult.OK;
            //спрячем все
            HideAll();
            //модификация формы в зависимости  от типа документа
            switch (m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE])
            {
                //CASE или BIT - задают значения переключателем 
                case "CASE":
                case "BIT":
                    //размерность по переключателю
                    int dim = m_baseLength;
                    //бэкграунд переключателей
                    groupPanel.Visible = true;
                    // The option panel takes the place of the hidden multi-line box.
                    groupPanel.Top = multiLineValue.Top;
                    string[] optValues;
                    //для CASE варианты и выбранное значение берем из описания свойства
                    if ("CASE".Equals(m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE], StringComparison.InvariantCultureIgnoreCase))
                    {
                        optValues = m_propValues;
                    }
                    //для BIT формируем строковый массив из Нет, Да, Не определено
                    else
                    {
                        //создадим массив с выбранным значением по полю [baseLength]
                        optValues = new string[]
                            { m_propValues[dim], "Нет", "Да", "Не определено" };
                        //Сдвигаем значение, чтобы оно совпало с номером переключателя (пустое - "Не определено")
                        optValues[0] = String.IsNullOrEmpty(optValues[0]) ? "3" : (int.Parse(optValues[0]) + 1).ToString();
                        // With dim 0, the loop reads items 1..3 and gives them Tags 1..3.
                        dim = 0;
                    }
                    //создаем контролы
                    for (int i = dim + 1; i < optValues.Length; i++)
                    {
                        RadioButton r = new RadioButton() { Text = optValues[i], Tag = i - dim};
                        // Tags are 1-based option numbers, compared as text with the stored value.
                        // For CASE this is [5], so "2" checks the option at [7].
                        r.Checked = r.Tag.ToString() == optValues[dim];
                        r.Left = 20;
                        // Options stack from the top of the panel, one control height apart,
                        // starting at row 0.
                        r.Top = 3 + r.Height * (i - dim - 1);
                        // The handler is attached after Checked is set, so the initial selection
                        // does not mark the data as changed.
                        r.CheckedChanged += new EventHandler(dataChangedHandler);
                        r.AutoSize = true;
                        groupPanel.Controls.Add(r);
                    }
                    //переносим вниз кнопки и меняем высоту формы
                    saveButton.Top = groupPanel.Top + groupPanel.Height + 9;
                    quitButton.Top = saveButton.Top;
                    // Height is the outer form height, so two button heights plus 12 leave room
                    // for the title bar. For example, a panel of height 72 at Top 32 puts the
                    // buttons at 113 and gives a form height of 113+46+12 = 171.
                    Height = saveButton.Top + 2 * saveButton.Height + 12;
                    break;
                //Дата - календарь
                case "DATETIME":
                    dateEditor.Visible = true;
                    DateTime date;
                    // The stored date must be yyyyMMdd, with trailing spaces allowed. If parsing
                    // fails, the editor keeps its default date.
                    if (DateTime.TryParseExact(docProp.DisplayValue, m_dateTimeFormat, Application.CurrentCulture, DateTimeStyles.AllowTrailingWhite, out date))
                    {
                        dateEditor.DateTime = date;
                    }
                    dateEditor.Top = 27;
                    Height = 115;
                    saveButton.Top = 55;
                    quitButton.Top = 55;
                    // This is subscribed after the date is loaded, so loading it does not enable
                    // saving.
                    dateEditor.TextChanged += new EventHandler(dataChangedHandler);
                    break;

                //числа и пути - textBox
                //DIRPATH - содержит кнопочку
                case "NUMERIC":
                case "DIRPATH":
                case "SMALLINT":
                case "INT":
                    oneLineValue.Visible = true;
                    oneLineValue.Text = m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    oneLineValue.Top = 27;
                    Height = 115;
                    saveButton.Top = 55;
                    quitButton.Top = 55;
                    if ("DIRPATH".Equals(m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE], StringComparison.InvariantCultureIgnoreCase))
                    {
                        // This narrows the box to fit the "..." button: 359-(27+5) = 327.
                        oneLineValue.Width -= selectPath.Width + 5;
                        selectPath.Top = oneLineValue.Top;
                        selectPath.Visible = true;
                    }
                    // This is subscribed after Text is filled, so the initial value does not count
                    // as a change.
                    oneLineValue.TextChanged += new EventHandler(dataChangedHandler);
                    break;

                //строковый тип (можно с учетом мультилинии)
                case "VARCHAR":
                    multiLineValue.Visible = true;
                    multiLineValue.Text = m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    Height = 230;
                    saveButton.Top = 170;
                    quitButton.Top = 170;
                    break;
                //разное с checkBox
                case "MCASE":
                    //бэкграунд переключателей
                    groupPanel.Visible = true;
                    groupPanel.Top = multiLineValue.Top;
                    // The MCASE value must be an integer; an empty or non-numeric value makes
                    // int.Parse throw.
                    int bVal = int.Parse(m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE]);
                    //cоздаем поля по ПАРАМЕТРично компонентам выбора
                    for (int i = m_baseLength + 1; i < m_propValues.Length; i++)
                    {
                        // Option [i] maps to bit i-6. For example, a stored value of 5 (binary
                        // 101) checks options [6] and [8].
                        CheckBox r = new CheckBox() { 
                                Text = m_propValues[i], 
                                Tag = i - m_baseLength,
                                AutoSize = true,
                                Checked = (bVal & ((1 << (i - m_baseLength-1))))!=0,
                                Left = 20,
                            };
                        r.Top = 3 + r.Height * (i - m_baseLength - 1);
                        r.CheckedChanged += new EventHandler(dataChangedHandler);
                        groupPanel.Controls.Add(r);
                    }
                    //переносим вниз кнопки и меняем высоту формы
                    saveButton.Top = groupPanel.Top + groupPanel.Height + 9;
                    quitButton.Top = saveButton.Top;
                    Height = saveButton.Top + 2 * saveButton.Height + 12;
                    break;
            }
            //может быть int или smallint - значит проверяем на целое число
            m_checkInt = m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE].Equals("INT", StringComparison.InvariantCultureIgnoreCase) ||
                            m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE].Equals("SMALLINT", StringComparison.InvariantCultureIgnoreCase);
            //может быть Float  - значит проверяем на лдробное число
            m_checkfloat = m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE].Equals("NUMERIC", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Выход 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void quitButton_Click(object sender, EventArgs e)
        {
            // The button's DialogResult (Cancel) closes the modal form, and FormClosing asks about
            // saving; asking here too would ask again after Cancel.
            ClientLogger.Debug("Закрытие формы редактирования простых данных");
        }

        /// <summary>
        /// Сохранение данных
        /// </summary>
        /// <returns></returns>
        private bool SaveData()
        {
            ClientLogger.Debug("Сохраняем значение простойй настройки");
            //проверки на коректность
            int intValue; float floatValue;
            // Only the INT, SMALLINT and NUMERIC types are checked. NUMERIC is parsed with the
            // current culture.
            if ((m_checkInt && !int.TryParse(oneLineValue.Text.Trim(), out intValue)) ||
                (m_checkfloat && !float.TryParse(oneLineValue.Text.Trim(), out floatValue)))
            {
                MessageBox.Show("Ошибка формата числа", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //сохраняем данные и пробуем сохранить на сервере 
            switch (m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE])
            {
                    //сохранение в case
                case "CASE":
                    String[] values = new String[groupPanel.Controls.Count+1];
                    for (int i = 0; i < groupPanel.Controls.Count; i++)
                    {
                        RadioButton rb = (RadioButton)groupPanel.Controls[i];
                        values[i + 1] = rb.Text;
                        if (rb.Checked)
                        {
                            // The stored CASE value is the 1-based position of the checked button.
                            // If none is checked, values[0] stays null and null is stored.
                            values[0] = (i + 1).ToString();
                        }
                    }
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = values[0];
                    break;
                //сохранение в битике
                case "BIT":
                    int bitIndex;
                    // This relies on the panel holding the three radios in the order they were
                    // added, and on one of them being checked.
                    for (bitIndex = 0; !((RadioButton)groupPanel.Controls[bitIndex]).Checked; bitIndex++)
                    {
                    }
                   
                    // This is the inverse of the constructor's shift. Control 0 (Нет) stores "0",
                    // control 1 (Да) stores "1", and control 2 (Не определено) stores an empty
                    // string.
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = bitIndex!=2 ? bitIndex.ToString():"";
                    break;
                //сохранение в дате
                case "DATETIME":
                    // This writes the same yyyyMMdd format that the constructor parses.
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = dateEditor.DateTime.ToString(m_dateTimeFormat);
                    break;
                //строки и целые числа
                case "DIRPATH":
                case "SMALLINT":
                case "INT":
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = oneLineValue.Text;
                    break;
                case "NUMERIC":
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = oneLineValue.Text;
                    break;
                //строки
                case "VARCHAR":
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = multiLineValue.Text;
                    break;
                //mcase
                case "MCASE":
                    int newValue = 0;
                    String[] mcaseValues = new String[groupPanel.Controls.Count + 1];
                    for ( int i = 0; i < groupPanel.Controls.Count; i++)
                    {
                        CheckBox checkBox = (CheckBox)groupPanel.Controls[i];
                        mcaseValues[i + 1] = checkBox.Text;
                        if (checkBox.Checked)
                        {
                            // Control i sets bit i, which matches the constructor because the
                            // checkboxes were added in option order. With the first and third
                            // checked, the saved value is 1|4 = 5.
                            newValue |= (1 << i);
                        }
                    }
                    mcaseValues[0] = newValue.ToString();
                    m_propValues[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = mcaseValues[0];
                    break;

            }
            //пытаемся сохранить
            ServerResult result;
            try
            {
                result = m_property.SaveToWebService();
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка сохранения данных простой настройки", e);
                // A thrown exception is turned into a result object so it goes through the same
                // error display as a server error.
                result = ServiceWrapper.GetResultObject(null, e);
            }
            // Success is the negation of ShowErrMsg's result.
            return !CommonUtils.ShowErrMsg(result, "Ошибка сохранения данных. ");
        }

        /// <summary>
        /// Сохранить
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveButton_Click(object sender, EventArgs e)
        {
            if (!(SaveData()))
            {
                return;
            }
            // The flag is cleared before Close so the closing handler does not offer to save data
            // that was just saved.
            m_saveableData = false;
            Close();
        }
        /// <summary>
        /// Обработчик события изменения данных
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataChangedHandler(object sender, EventArgs e)
        {
            m_valueChanged = true;
            saveButton.Enabled = true;
            m_saveableData = true;
        }
        /// <summary>
        /// Обработчик закрытия формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormDocumentSettingsEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClientLogger.Debug("Попытка закрытия формы простых настроек");
            DialogResult dr = DialogResult.No;
            if (m_saveableData)
            {
                dr = MessageBox.Show("Сохранить измененные данные?", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            }
            DialogResult = dr;
            bool dataSaveResult = true;
            if (dr == DialogResult.Yes)
            {
                dataSaveResult = SaveData();
            }
            // Closing is blocked when the user picks Cancel or when saving fails. Form bounds are
            // stored only when the form actually closes.
            e.Cancel = dr == DialogResult.Cancel || !dataSaveResult;
            if (e.Cancel)
            {
                return;
            }
            // The flag is cleared here so that the FormClosing raised by a later Close does
            // not ask a second time.
            m_saveableData = false;
            ClientLogger.Debug("Закрываем форму простых настроек");
            SaveBounds();
        }
        /// <summary>
        /// признак изменения данных в источниках
        /// </summary>
        private bool m_saveableData;
        /// <summary>
        /// признак изменения данных в окнах
        /// </summary>
        private bool m_valueChanged;
        /// <summary>
        /// значения свойства
        /// </summary>
        private readonly string[] m_propValues;
        /// <summary>
        /// Свойство док-та с которым работаем
        /// </summary>
        readonly DocPropertySimple m_property;
        /// <summary>
        /// Проверять на инт
        /// </summary>
        readonly bool m_checkInt;
        /// <summary>
        /// Проверять на дробное
        /// </summary>
        readonly bool m_checkfloat;
        //------------------------------------------------------------
        /// <summary>
        /// Выбор станицы ввода корневого каталога
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectPath_Click(object sender, EventArgs e)
        {
            folderBrowser.Description = "Выберите путь: ";
            folderBrowser.SelectedPath = oneLineValue.Text;
            if (folderBrowser.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            oneLineValue.Text = folderBrowser.SelectedPath;
            // This marks the data as changed even when the chosen path equals the current text,
            // because in that case TextChanged does not fire.
            dataChangedHandler(null, null);
        }
    }
}
