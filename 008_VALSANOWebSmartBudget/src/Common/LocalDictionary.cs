using System.Collections.Generic;
using System.Xml;

namespace VALSANO.Web.SmartBudget.Common
{
    /// <summary>
    /// Локальный справочник (файл *_local.xml в папке DICTIONARIES): записи справочника,
    /// заведенные на этом компьютере. Файл - элемент dictionary с элементами record, поля записи -
    /// атрибуты record.
    /// </summary>
    public class LocalDictionary
    {
        #region Внутренние классы

        /// <summary>
        /// Записи локального справочника
        /// </summary>
        public class RecordCollection : List<LocalDictionaryRecord>
        {
            /// <summary>
            /// Есть ли в справочнике такая же запись
            /// </summary>
            public bool HasRecord(LocalDictionaryRecord record)
            {
                foreach (LocalDictionaryRecord current in this)
                {
                    if (current.IsSameRecord(record))
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Поля

        private const string ROOT_NAME = "dictionary";
        private const string RECORD_NAME = "record";

        private readonly string m_fileName;
        private readonly RecordCollection m_records = new RecordCollection();

        #endregion

        private LocalDictionary(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// Записи справочника
        /// </summary>
        public RecordCollection Records
        {
            get { return m_records; }
        }

        /// <summary>
        /// Читает локальный справочник из файла
        /// </summary>
        /// <param name="fileName">файл справочника</param>
        public static LocalDictionary LoadLocalDictionary(string fileName)
        {
            LocalDictionary dictionary = new LocalDictionary(fileName);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);

            if (doc.DocumentElement == null)
                return dictionary;

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Name != RECORD_NAME)
                    continue;

                LocalDictionaryRecord record = new LocalDictionaryRecord();
                foreach (XmlAttribute attr in node.Attributes)
                    record.Fields[attr.Name] = attr.Value;
                dictionary.m_records.Add(record);
            }

            return dictionary;
        }

        /// <summary>
        /// Записывает справочник в его файл
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(ROOT_NAME);
            doc.AppendChild(root);

            foreach (LocalDictionaryRecord record in m_records)
            {
                XmlElement elem = doc.CreateElement(RECORD_NAME);
                foreach (KeyValuePair<string, string> field in record.Fields)
                    elem.SetAttribute(field.Key, field.Value);
                root.AppendChild(elem);
            }

            doc.Save(m_fileName);
        }
    }
}
