// Stand-in for Infragistics.Win.UltraWinDataSource (Infragistics WinForms): UltraDataSource,
// UltraDataBand, UltraDataColumn, UltraDataColumnsCollection, UltraDataRow and UltraDataRowsCollection.
// An in-memory table for a grid: a band of columns and its rows, each row holding one value per column
// and a Tag. Bound to a grid (grid.DataSource = dataSource) it shows as band 0, a grid row's
// ListObject is the UltraDataRow, and rows added or values set later show at once. SaveAsXml writes
// the columns and the rows' values (with their types) to an XML file that LoadFromXml reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Infragistics.Win.UltraWinDataSource
{
    /// <summary>
    /// Источник данных в памяти: колонки и строки
    /// </summary>
    public class UltraDataSource : Component, ISupportInitialize, IListSource
    {
        private readonly UltraDataBand m_band;
        private readonly UltraDataRowsCollection m_rows;

        public UltraDataSource()
        {
            m_band = new UltraDataBand(this);
            m_rows = new UltraDataRowsCollection(this);
        }

        public UltraDataSource(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        /// <summary>
        /// Уровень (колонки) источника
        /// </summary>
        public UltraDataBand Band
        {
            get { return m_band; }
        }

        /// <summary>
        /// Строки источника
        /// </summary>
        public UltraDataRowsCollection Rows
        {
            get { return m_rows; }
        }

        /// <summary>
        /// Записать колонки и строки в XML-файл
        /// </summary>
        public void SaveAsXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("UltraDataSource");
            document.AppendChild(root);
            XmlElement band = document.CreateElement("Band");
            band.SetAttribute("Key", m_band.Key);
            root.AppendChild(band);
            foreach (UltraDataColumn column in m_band.Columns.Items)
            {
                XmlElement element = document.CreateElement("Column");
                element.SetAttribute("Key", column.Key);
                element.SetAttribute("ReadOnly", column.ReadOnly.ToString());
                band.AppendChild(element);
            }
            XmlElement rows = document.CreateElement("Rows");
            root.AppendChild(rows);
            foreach (UltraDataRow row in m_rows)
            {
                XmlElement rowElement = document.CreateElement("Row");
                for (int i = 0; i < m_band.Columns.Items.Count; i++)
                {
                    object value = row[i];
                    if (value == null)
                        continue;
                    XmlElement cell = document.CreateElement("Cell");
                    cell.SetAttribute("Key", m_band.Columns.Items[i].Key);
                    cell.SetAttribute("Type", value.GetType().FullName);
                    cell.InnerText = value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
                    rowElement.AppendChild(cell);
                }
                rows.AppendChild(rowElement);
            }
            document.Save(fileName);
        }

        /// <summary>
        /// Заменить колонки и строки прочитанными из XML-файла, записанного SaveAsXml
        /// </summary>
        public void LoadFromXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "UltraDataSource")
                throw new XmlException("Файл " + fileName + " не содержит данных UltraDataSource.");
            m_rows.ClearRows();
            m_band.Columns.ClearColumns();
            XmlElement band = (XmlElement)root.SelectSingleNode("Band");
            if (band != null)
            {
                m_band.Key = band.GetAttribute("Key");
                foreach (XmlElement element in band.SelectNodes("Column"))
                {
                    UltraDataColumn column = m_band.Columns.Add(element.GetAttribute("Key"));
                    column.ReadOnly = (DefaultableBoolean)Enum.Parse(typeof(DefaultableBoolean), element.GetAttribute("ReadOnly"));
                }
            }
            foreach (XmlElement rowElement in root.SelectNodes("Rows/Row"))
            {
                UltraDataRow row = m_rows.Add();
                foreach (XmlElement cell in rowElement.SelectNodes("Cell"))
                    row[cell.GetAttribute("Key")] = ReadValue(cell.GetAttribute("Type"), cell.InnerText);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        IList IListSource.GetList()
        {
            return m_rows;
        }

        private static object ReadValue(string typeName, string text)
        {
            Type type = Type.GetType(typeName, false);
            if (type == typeof(DBNull))
                return DBNull.Value;
            if (type == null || type == typeof(string))
                return text;
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Уровень источника данных: его колонки
    /// </summary>
    public class UltraDataBand
    {
        internal UltraDataBand(UltraDataSource owner)
        {
            Owner = owner;
            Key = "Band 0";
            Columns = new UltraDataColumnsCollection(this);
        }

        /// <summary>
        /// Колонки уровня
        /// </summary>
        public UltraDataColumnsCollection Columns { get; private set; }

        internal string Key { get; set; }

        internal UltraDataSource Owner { get; private set; }
    }

    /// <summary>
    /// Колонка источника данных
    /// </summary>
    public class UltraDataColumn
    {
        internal UltraDataColumn(string key)
        {
            Key = key;
        }

        /// <summary>
        /// True - значения колонки нельзя менять в гриде
        /// </summary>
        public DefaultableBoolean ReadOnly { get; set; }

        internal string Key { get; private set; }
    }

    /// <summary>
    /// Колонки уровня источника данных
    /// </summary>
    public class UltraDataColumnsCollection
    {
        private readonly UltraDataBand m_band;
        private readonly List<UltraDataColumn> m_columns = new List<UltraDataColumn>();

        internal UltraDataColumnsCollection(UltraDataBand band)
        {
            m_band = band;
        }

        /// <summary>
        /// Добавить колонку с ключом; ключи уникальны без учета регистра
        /// </summary>
        public UltraDataColumn Add(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Не задан ключ колонки.", "key");
            if (IndexOf(key) >= 0)
                throw new ArgumentException("Колонка с ключом '" + key + "' уже есть.", "key");
            UltraDataColumn column = new UltraDataColumn(key);
            m_columns.Add(column);
            m_band.Owner.Rows.ColumnsChanged(ListChangedType.PropertyDescriptorAdded);
            return column;
        }

        internal List<UltraDataColumn> Items
        {
            get { return m_columns; }
        }

        internal int IndexOf(string key)
        {
            for (int i = 0; i < m_columns.Count; i++)
                if (string.Equals(m_columns[i].Key, key, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        internal void ClearColumns()
        {
            m_columns.Clear();
            m_band.Owner.Rows.ColumnsChanged(ListChangedType.PropertyDescriptorDeleted);
        }
    }

    /// <summary>
    /// Строка источника данных
    /// </summary>
    public class UltraDataRow
    {
        private readonly UltraDataRowsCollection m_owner;
        private readonly Dictionary<UltraDataColumn, object> m_values = new Dictionary<UltraDataColumn, object>();

        internal UltraDataRow(UltraDataRowsCollection owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Значение колонки с данным номером
        /// </summary>
        public object this[int index]
        {
            get { return GetValue(m_owner.Columns[index]); }
            set { SetValue(m_owner.Columns[index], value); }
        }

        /// <summary>
        /// Значение колонки с ключом (без учета регистра)
        /// </summary>
        public object this[string key]
        {
            get { return GetValue(Column(key)); }
            set { SetValue(Column(key), value); }
        }

        /// <summary>
        /// Произвольные данные строки (в файл не записываются)
        /// </summary>
        public object Tag { get; set; }

        internal object GetValue(UltraDataColumn column)
        {
            object value;
            return m_values.TryGetValue(column, out value) ? value : null;
        }

        internal void SetValue(UltraDataColumn column, object value)
        {
            m_values[column] = value;
            m_owner.RowChanged(this);
        }

        private UltraDataColumn Column(string key)
        {
            int index = m_owner.ColumnIndex(key);
            if (index < 0)
                throw new ArgumentException("Колонка с ключом '" + key + "' не найдена.", "key");
            return m_owner.Columns[index];
        }
    }

    /// <summary>
    /// Строки источника данных; для грида - список с колонками-свойствами
    /// </summary>
    public class UltraDataRowsCollection : IBindingList, ITypedList, IEnumerable<UltraDataRow>
    {
        private readonly UltraDataSource m_owner;
        private readonly List<UltraDataRow> m_rows = new List<UltraDataRow>();

        internal UltraDataRowsCollection(UltraDataSource owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Добавить пустую строку
        /// </summary>
        public UltraDataRow Add()
        {
            UltraDataRow row = new UltraDataRow(this);
            m_rows.Add(row);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, m_rows.Count - 1));
            return row;
        }

        public IEnumerator<UltraDataRow> GetEnumerator()
        {
            return m_rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Для грида и источника

        public event ListChangedEventHandler ListChanged;

        internal List<UltraDataColumn> Columns
        {
            get { return m_owner.Band.Columns.Items; }
        }

        internal int ColumnIndex(string key)
        {
            return m_owner.Band.Columns.IndexOf(key);
        }

        internal void RowChanged(UltraDataRow row)
        {
            int index = m_rows.IndexOf(row);
            if (index >= 0)
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }

        internal void ColumnsChanged(ListChangedType type)
        {
            OnListChanged(new ListChangedEventArgs(type, -1));
        }

        internal void ClearRows()
        {
            m_rows.Clear();
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void OnListChanged(ListChangedEventArgs e)
        {
            if (ListChanged != null)
                ListChanged(this, e);
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            foreach (UltraDataColumn column in Columns)
                properties.Add(new ColumnPropertyDescriptor(column));
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return m_owner.Band.Key;
        }

        /// <summary>
        /// One column of the rows as a property of UltraDataRow.
        /// </summary>
        private class ColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly UltraDataColumn m_column;

            public ColumnPropertyDescriptor(UltraDataColumn column)
                : base(column.Key, null)
            {
                m_column = column;
            }

            public override Type ComponentType
            {
                get { return typeof(UltraDataRow); }
            }

            public override bool IsReadOnly
            {
                get { return m_column.ReadOnly == DefaultableBoolean.True; }
            }

            public override Type PropertyType
            {
                // In this stub, every column reports object as its type, so values stay exactly as
                // they were set. Infragistics columns carry a DataType (string by default), which
                // the grid reads.
                get { return typeof(object); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return ((UltraDataRow)component).GetValue(m_column);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                ((UltraDataRow)component).SetValue(m_column, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        #endregion

        #region IList, IBindingList

        object IList.this[int index]
        {
            get { return m_rows[index]; }
            set { throw new NotSupportedException(); }
        }

        int ICollection.Count
        {
            get { return m_rows.Count; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return m_rows; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            return m_rows.Contains(value as UltraDataRow);
        }

        int IList.IndexOf(object value)
        {
            return m_rows.IndexOf(value as UltraDataRow);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)m_rows).CopyTo(array, index);
        }

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowEdit
        {
            get { return true; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException();
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
