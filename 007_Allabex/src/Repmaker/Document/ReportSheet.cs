using System;
using System.Collections.Generic;
using System.Globalization;

namespace Allabex.Repmaker.Document
{
    /// <summary>
    /// Лист готового отчета: строки значений ячеек (текст, число, дата или null - пустая ячейка)
    /// </summary>
    public class ReportSheet
    {
        #region Поля
        private static readonly CultureInfo ru = CultureInfo.GetCultureInfo("ru-RU");

        private readonly string m_name;
        private readonly List<object[]> m_rows = new List<object[]>();
        #endregion

        public ReportSheet(string name)
        {
            m_name = name;
        }

        #region Свойства
        /// <summary>
        /// Имя листа (имя листа шаблона)
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Строки листа
        /// </summary>
        public List<object[]> Rows
        {
            get { return m_rows; }
        }

        /// <summary>
        /// Число колонок: длина самой длинной строки
        /// </summary>
        public int ColumnCount
        {
            get
            {
                int count = 0;
                foreach (object[] row in m_rows)
                    count = Math.Max(count, row.Length);
                return count;
            }
        }
        #endregion

        #region Значения
        /// <summary>
        /// Значение ячейки текстом: дата - дд.мм.гггг, дробное число - с разделением разрядов и двумя
        /// знаками после запятой, текст - без пробелов в конце
        /// </summary>
        public static string FormatValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy", ru);
            if (value is decimal || value is double || value is float)
                return Convert.ToDecimal(value).ToString("#,##0.00", ru);
            return Convert.ToString(value, ru).TrimEnd();
        }

        /// <summary>
        /// Число, которое пишется в ячейку числом (целое или дробное)
        /// </summary>
        public static bool IsNumber(object value)
        {
            return value is decimal || value is double || value is float || value is int || value is long || value is short
                   || value is byte;
        }

        /// <summary>
        /// Дробное число (выводится с двумя знаками после запятой)
        /// </summary>
        public static bool IsFraction(object value)
        {
            return value is decimal || value is double || value is float;
        }

        /// <summary>
        /// Ширины колонок в символах: длина самого длинного значения колонки. Строки из одной
        /// заполненной ячейки (заголовки) не учитываются: их текст выходит на соседние ячейки.
        /// </summary>
        public int[] ColumnWidths()
        {
            int[] widths = new int[ColumnCount];
            foreach (object[] row in m_rows)
            {
                int filled = 0;
                foreach (object value in row)
                    if (FormatValue(value).Length > 0)
                        filled++;
                if (filled < 2)
                    continue;
                for (int i = 0; i < row.Length; i++)
                    widths[i] = Math.Max(widths[i], FormatValue(row[i]).Length);
            }
            return widths;
        }
        #endregion
    }
}
