using System;
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.Common
{
    /// <summary>
    /// Запись локального справочника: значения ее полей по именам полей
    /// </summary>
    public class LocalDictionaryRecord
    {
        private readonly SortedDictionary<string, string> m_fields =
            new SortedDictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Значения полей записи по именам полей
        /// </summary>
        internal IDictionary<string, string> Fields
        {
            get { return m_fields; }
        }

        /// <summary>
        /// Записи равны, если у них одни и те же поля с одними и теми же значениями
        /// </summary>
        internal bool IsSameRecord(LocalDictionaryRecord record)
        {
            if (record == null || record.m_fields.Count != m_fields.Count)
                return false;
            foreach (KeyValuePair<string, string> field in m_fields)
            {
                string value;
                if (!record.m_fields.TryGetValue(field.Key, out value) || !string.Equals(value, field.Value))
                    return false;
            }
            return true;
        }
    }
}
