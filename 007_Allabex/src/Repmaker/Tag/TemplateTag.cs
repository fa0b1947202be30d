using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Allabex.Repmaker.Tag
{
    /// <summary>
    /// Тег в тексте ячейки шаблона, в квадратных скобках:
    /// [имя] - параметр отчета (строка таблицы настроек, например [User_Name], [Today]);
    /// [таблица.поле] - поле записи таблицы данных: строка шаблона с таким тегом повторяется для
    /// каждой записи таблицы (например [data.caccount]);
    /// [sum(таблица.поле)] - сумма поля по всем записям, [first(таблица.поле)] - поле первой записи
    /// (строку не повторяют).
    /// </summary>
    public class TemplateTag
    {
        #region Поля
        private static readonly Regex pattern = new Regex(@"\[\s*(?:(?<func>sum|first)\s*\(\s*(?<body>[^\[\]()]+?)\s*\)|(?<body>[^\[\]()]+?))\s*\]",
                                                          RegexOptions.IgnoreCase);

        private string m_text;
        private int m_index;
        private string m_function;
        private string m_table;
        private string m_field;
        #endregion

        private TemplateTag()
        {
        }

        #region Разбор
        /// <summary>
        /// Теги текста ячейки в порядке их следования
        /// </summary>
        public static List<TemplateTag> Parse(string text)
        {
            List<TemplateTag> tags = new List<TemplateTag>();
            if (string.IsNullOrEmpty(text))
                return tags;
            foreach (Match m in pattern.Matches(text))
            {
                TemplateTag tag = new TemplateTag();
                tag.m_text = m.Value;
                tag.m_index = m.Index;
                string body = m.Groups["body"].Value.Trim();
                if (body.Length == 0)
                    continue;
                int dot = body.IndexOf('.');
                if (m.Groups["func"].Success)
                {
                    // у функции всегда поле таблицы
                    if (dot <= 0 || dot == body.Length - 1)
                        continue;
                    tag.m_function = m.Groups["func"].Value.ToLowerInvariant();
                }
                if (dot > 0 && dot < body.Length - 1)
                {
                    tag.m_table = body.Substring(0, dot).Trim();
                    tag.m_field = body.Substring(dot + 1).Trim();
                }
                else
                {
                    tag.m_field = body;
                }
                tags.Add(tag);
            }
            return tags;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Текст тега со скобками
        /// </summary>
        public string Text
        {
            get { return m_text; }
        }

        /// <summary>
        /// Позиция тега в тексте ячейки
        /// </summary>
        public int Index
        {
            get { return m_index; }
        }

        /// <summary>
        /// sum, first или null
        /// </summary>
        public string Function
        {
            get { return m_function; }
        }

        /// <summary>
        /// Таблица данных; null - параметр отчета
        /// </summary>
        public string Table
        {
            get { return m_table; }
        }

        /// <summary>
        /// Поле таблицы или имя параметра
        /// </summary>
        public string Field
        {
            get { return m_field; }
        }

        /// <summary>
        /// Поле текущей записи: строка с таким тегом повторяется для каждой записи таблицы
        /// </summary>
        public bool IsRecordField
        {
            get { return m_table != null && m_function == null; }
        }
        #endregion
    }
}
