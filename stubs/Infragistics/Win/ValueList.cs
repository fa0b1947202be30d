// Stand-in for Infragistics.Win.ValueList, ValueListItem, ValueListItemsCollection and
// ValueListsCollection (Infragistics WinForms, shared assembly): lists of value/text pairs that the
// combo editor, the option set and grid cells show. A change to a list raises the internal Changed
// event, so a control showing it rebuilds.
using System;
using System.Collections.Generic;

namespace Infragistics.Win
{
    /// <summary>
    /// Элемент списка: значение и отображаемый текст
    /// </summary>
    public class ValueListItem
    {
        private string m_displayText;

        public ValueListItem()
        {
        }

        public ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            m_displayText = displayText;
        }

        public object DataValue { get; set; }

        /// <summary>
        /// Текст элемента; если не задан - значение в виде строки
        /// </summary>
        public string DisplayText
        {
            get
            {
                if (m_displayText != null)
                    return m_displayText;
                return DataValue == null ? "" : DataValue.ToString();
            }
            set { m_displayText = value; }
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }

    /// <summary>
    /// Элементы списка значений
    /// </summary>
    public class ValueListItemsCollection
    {
        private readonly List<ValueListItem> m_items = new List<ValueListItem>();

        /// <summary>
        /// Добавить элемент со значением; текстом будет значение
        /// </summary>
        public ValueListItem Add(object dataValue)
        {
            ValueListItem item = new ValueListItem();
            item.DataValue = dataValue;
            Add(item);
            return item;
        }

        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            Add(item);
            return item;
        }

        /// <summary>
        /// Добавить элемент; возвращает его номер
        /// </summary>
        public int Add(ValueListItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            m_items.Add(item);
            OnChanged();
            return m_items.Count - 1;
        }

        public void AddRange(ValueListItem[] items)
        {
            foreach (ValueListItem item in items)
            {
                if (item == null)
                    throw new ArgumentNullException("items");
                m_items.Add(item);
            }
            OnChanged();
        }

        public void Clear()
        {
            m_items.Clear();
            OnChanged();
        }

        #region Для элементов управления

        internal event EventHandler Changed;

        internal int Count
        {
            get { return m_items.Count; }
        }

        internal ValueListItem this[int index]
        {
            get { return m_items[index]; }
        }

        internal int IndexOf(ValueListItem item)
        {
            return m_items.IndexOf(item);
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        #endregion
    }

    /// <summary>
    /// Именованный список значений
    /// </summary>
    public class ValueList
    {
        internal ValueList(string key)
        {
            Key = key;
            ValueListItems = new ValueListItemsCollection();
        }

        internal string Key { get; private set; }

        public ValueListItemsCollection ValueListItems { get; private set; }

        /// <summary>
        /// Значение элемента с данным номером
        /// </summary>
        public object GetValue(int index)
        {
            return ValueListItems[index].DataValue;
        }
    }

    /// <summary>
    /// Списки значений, по ключу
    /// </summary>
    public class ValueListsCollection
    {
        private readonly List<ValueList> m_lists = new List<ValueList>();

        /// <summary>
        /// Добавить пустой список с ключом; ключи уникальны без учета регистра
        /// </summary>
        public ValueList Add(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Не задан ключ списка значений.", "key");
            if (Exists(key))
                throw new ArgumentException("Список значений с ключом '" + key + "' уже есть.", "key");
            ValueList list = new ValueList(key);
            m_lists.Add(list);
            return list;
        }

        public ValueList this[string key]
        {
            get { return Find(key); }
        }

        public bool Exists(string key)
        {
            return Find(key) != null;
        }

        internal ValueList Find(string key)
        {
            foreach (ValueList list in m_lists)
                if (string.Equals(list.Key, key, StringComparison.OrdinalIgnoreCase))
                    return list;
            return null;
        }
    }
}
