using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Справочник для выбора: записи справочника с сервиса (GetDictionaryView, кэшируются под кодом
    /// справочника), их отбор (CustomFilter, условие параметров вызова) и выбор пользователем в
    /// FormDictionary: одной записи (Values - значения полей записи) или отметкой нескольких
    /// (SelectedLinks).
    /// </summary>
    public class Dictionary : IDictionary, IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Константы

        /// <summary>
        /// Колонка линка записи
        /// </summary>
        public const string LINK_COLUMN = "link";

        /// <summary>
        /// Колонка наименования записи
        /// </summary>
        public const string NAME_COLUMN = "name";

        /// <summary>
        /// Колонка отметки записи в окне выбора
        /// </summary>
        public const string CHECKED_COLUMN = "checked";

        #endregion

        #region Поля

        private readonly DictionaryCallParametres m_callParams;
        private readonly IDataCoordinates m_coordinates;
        private readonly string[] m_columns;
        private string[] m_preselectedLinks;
        private DocumentSchema m_schema;
        private DataSet m_viewData;
        private string[] m_values;
        private string[][] m_multiValues = new string[0][];
        private string[] m_selectedLinks;
        private string m_displayString = "";
        private bool m_isCacheable = true;

        #endregion

        #region Конструкторы

        private Dictionary(IDataCoordinates coordinates, DictionaryCallParametres callParams, string[] columns, string[] preselectedLinks, bool markerEnabled)
        {
            m_coordinates = coordinates ?? DataCoordinates.Empty;
            m_callParams = callParams ?? new DictionaryCallParametres();
            m_columns = columns ?? new string[0];
            m_preselectedLinks = preselectedLinks;
            MarkerEnabled = markerEnabled;
            HandleDoubleClick = true;
            CustomFilter = "";
            Filtered = m_callParams.ConditionClient != null;
        }

        /// <summary>
        /// Справочник для отметки записей; links - линки отмеченных записей через запятую
        /// </summary>
        public static Dictionary PrepareDictionary(string code, string links)
        {
            string[] preselected = Misc.IsStringEmpty(links) ? null : DictionaryCallParametres.SplitFields(links);
            return new Dictionary(null, new DictionaryCallParametres(code), null, preselected, true);
        }

        /// <summary>
        /// Справочник для выбора записи; Values - значения колонок columns выбранной записи
        /// </summary>
        public static Dictionary PrepareDictionary(string code, string[] columns)
        {
            return new Dictionary(null, new DictionaryCallParametres(code), columns, null, true);
        }

        /// <summary>
        /// Справочник по схеме (записи задаются через DictionaryViewData)
        /// </summary>
        public static Dictionary PrepareDictionary(string code, DocumentSchema schema)
        {
            Dictionary dictionary = new Dictionary(null, new DictionaryCallParametres(code), null, null, true);
            dictionary.m_schema = schema;
            dictionary.IsCacheable = false;
            return dictionary;
        }

        /// <summary>
        /// Справочник для выбора значения поля документа coordinates по параметрам вызова
        /// </summary>
        public static Dictionary PrepareDictionary(IDataCoordinates coordinates, DictionaryCallParametres callParams)
        {
            return new Dictionary(coordinates, callParams, null, null, false);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Параметры вызова справочника
        /// </summary>
        public DictionaryCallParametres CallParams
        {
            get { return m_callParams; }
        }

        /// <summary>
        /// Поле документа, для которого выбирается значение
        /// </summary>
        public IDataCoordinates Coordinates
        {
            get { return m_coordinates; }
        }

        /// <summary>
        /// Схема справочника
        /// </summary>
        public DocumentSchema Schema
        {
            get
            {
                if (m_schema == null)
                    m_schema = new DocumentSchema(m_callParams.DictionaryCode);
                return m_schema;
            }
        }

        /// <summary>
        /// Записи справочника: первая таблица
        /// </summary>
        public DataSet DictionaryViewData
        {
            get { return m_viewData; }
            set { m_viewData = value; }
        }

        /// <summary>
        /// Выбор двойным щелчком закрывает окно выбора
        /// </summary>
        public bool HandleDoubleClick { get; set; }

        /// <summary>
        /// Запись, выбранная при показе: ее значение первой колонки значений
        /// </summary>
        public object PreselectedValue { get; set; }

        /// <summary>
        /// Наименование выбранной записи (отмеченных записей - через запятую)
        /// </summary>
        public string DisplayString
        {
            get { return m_displayString; }
        }

        /// <summary>
        /// Заголовок окна выбора
        /// </summary>
        public string Title
        {
            get
            {
                if (m_schema != null && !Misc.IsStringEmpty(m_schema.ObjectName))
                    return m_schema.ObjectName;
                if (Misc.IsStringEmpty(m_callParams.DictionaryCode))
                    return "Справочник";
                if (ObjectManager.IsOnline)
                {
                    string name = CommonUtils.GetObjectName(m_callParams.DictionaryCode);
                    if (!Misc.IsStringEmpty(name))
                        return name;
                }
                return m_callParams.DictionaryCode;
            }
        }

        /// <summary>
        /// Код, под которым справочник хранится в кэше
        /// </summary>
        public string GetSaveCode()
        {
            return m_callParams.DictionaryCode;
        }

        #endregion

        #region IDictionary

        /// <summary>
        /// Выбор отметкой нескольких записей
        /// </summary>
        public bool MarkerEnabled { get; set; }

        /// <summary>
        /// Применять отбор (CustomFilter и условие параметров вызова)
        /// </summary>
        public bool Filtered { get; set; }

        /// <summary>
        /// Отбор записей (выражение DataView.RowFilter)
        /// </summary>
        public string CustomFilter { get; set; }

        /// <summary>
        /// Значения выбранной записи
        /// </summary>
        public string[] Values
        {
            get { return m_values; }
        }

        /// <summary>
        /// Значения отмеченных записей
        /// </summary>
        public string[][] MultiValues
        {
            get { return m_multiValues; }
        }

        /// <summary>
        /// Линки отмеченных записей; null - выбор отменен
        /// </summary>
        public string[] SelectedLinks
        {
            get { return m_selectedLinks; }
            set { m_selectedLinks = value; }
        }

        /// <summary>
        /// Загружает записи (если не загружены) и выбирает первую запись, прошедшую отбор.
        /// false - записей нет.
        /// </summary>
        public bool Prepare()
        {
            if (m_viewData == null)
            {
                ObjectManager manager = ObjectManager.PrepareManager(this);
                if (manager == null || manager.Load() == null || m_viewData == null)
                    return false;
            }
            DataTable table = GetFilteredTable();
            if (table == null || table.Rows.Count == 0)
            {
                SetSelection(new DataRow[0]);
                return false;
            }
            SetSelection(new[] { table.Rows[0] });
            return true;
        }

        /// <summary>
        /// Показывает окно выбора. true - пользователь выбрал запись (записи).
        /// </summary>
        public bool Show()
        {
            if (m_viewData == null && !GetDictionaryWithProgress())
            {
                CommonUtils.ShowErrMsg(this, "Ошибка получения справочника. ");
                return false;
            }
            using (FormDictionary form = new FormDictionary(this))
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// Поля документа, в которые записываются значения
        /// </summary>
        public string GetColumnsFields()
        {
            return m_callParams.ColumnsFields;
        }

        /// <summary>
        /// Наибольшая длина значения поля (по описанию колонок выборки); 0 - не известна
        /// </summary>
        public int GetMaxLength(string field)
        {
            if (m_viewData == null || !m_viewData.Tables.Contains("schemaTable"))
                return 0;
            foreach (DataRow row in m_viewData.Tables["schemaTable"].Rows)
            {
                if (row["ColumnName"].ToString().Equals(field, StringComparison.InvariantCultureIgnoreCase))
                {
                    int size;
                    return int.TryParse(row["ColumnSize"].ToString(), out size) ? size : 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Значения всех записей, прошедших отбор
        /// </summary>
        public object[][] GetAllValues()
        {
            DataTable table = GetFilteredTable();
            List<object[]> result = new List<object[]>();
            if (table == null)
                return result.ToArray();
            foreach (DataRow row in table.Rows)
                result.Add(GetRowValues(row));
            return result.ToArray();
        }

        #endregion

        #region Загрузка

        /// <summary>
        /// Загружает записи, показывая окно ожидания. true - записи получены.
        /// </summary>
        public bool GetDictionaryWithProgress()
        {
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null)
                return false;
            manager.LoadWithProgress();
            return LoadResult != null && LoadResult.S && m_viewData != null;
        }

        public string GetSaveId()
        {
            return GetSaveCode();
        }

        public object LoadCached(object data)
        {
            m_viewData = data as DataSet;
            return m_viewData;
        }

        public bool IsDownloadForced
        {
            get { return false; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataSet) };
        }

        /// <summary>
        /// Получает записи справочника с сервиса
        /// </summary>
        public ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(string.Format("Загружаем справочник [{0}] через сервис.", m_callParams.DictionaryCode));
            ServerQueryResult res = service.GetDictionaryView(SmartClientSettings.ConnectionString, m_callParams.DictionaryCode, "", "", "", "");
            if (!res.S)
            {
                ClientLogger.Error(string.Format("Ошибка на сервисе при получении справочника [{0}]. {1}", m_callParams.DictionaryCode, res.L));
                return res;
            }
            m_viewData = Misc.UnPackData<DataSet>(res.D as byte[]);
            return ServiceWrapper.GetResultObject(m_viewData, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion

        #region Выбор

        /// <summary>
        /// Записи, прошедшие отбор (копия), или null, если записей нет
        /// </summary>
        internal DataTable GetFilteredTable()
        {
            if (m_viewData == null || m_viewData.Tables.Count == 0)
                return null;
            DataTable source = m_viewData.Tables[0];
            string filter = GetFilter();
            if (Misc.IsStringEmpty(filter))
                return source.Copy();
            try
            {
                return new DataView(source, filter, "", DataViewRowState.CurrentRows).ToTable();
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка отбора записей справочника [{0}] по условию [{1}]", m_callParams.DictionaryCode, filter), ex);
                return source.Copy();
            }
        }

        private string GetFilter()
        {
            if (!Filtered)
                return "";
            List<string> conditions = new List<string>();
            if (!Misc.IsStringEmpty(CustomFilter))
                conditions.Add(string.Format("({0})", CustomFilter));
            if (m_callParams.ConditionClient != null && !Misc.IsStringEmpty(m_callParams.ConditionClient.Value))
                conditions.Add(string.Format("({0})", m_callParams.ConditionClient.GetValue(null)));
            return string.Join(" AND ", conditions.ToArray());
        }

        /// <summary>
        /// Колонка линка записей таблицы
        /// </summary>
        internal static string GetLinkColumn(DataTable table)
        {
            if (table.Columns.Contains(LINK_COLUMN))
                return table.Columns[LINK_COLUMN].ColumnName;
            return table.Columns.Count > 0 ? table.Columns[0].ColumnName : "";
        }

        /// <summary>
        /// Колонка наименования записей таблицы: name, иначе первая после линка
        /// </summary>
        internal static string GetNameColumn(DataTable table)
        {
            if (table.Columns.Contains(NAME_COLUMN))
                return table.Columns[NAME_COLUMN].ColumnName;
            string link = GetLinkColumn(table);
            foreach (DataColumn column in table.Columns)
            {
                if (!column.ColumnName.Equals(link, StringComparison.InvariantCultureIgnoreCase) &&
                    !column.ColumnName.Equals(CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                    return column.ColumnName;
            }
            return link;
        }

        /// <summary>
        /// Колонки значений: поля справочника из параметров вызова, иначе заданные колонки, иначе линк
        /// </summary>
        private string[] GetValueColumns(DataTable table)
        {
            string[] fields = m_callParams.GetDictionaryFields();
            if (fields.Length > 0)
                return fields;
            if (m_columns.Length > 0)
                return m_columns;
            return new[] { GetLinkColumn(table) };
        }

        private string[] GetRowValues(DataRow row)
        {
            string[] columns = GetValueColumns(row.Table);
            string[] values = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++)
                values[i] = GetText(row, columns[i]);
            return values;
        }

        private static string GetText(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return "";
            object value = row[column];
            return value is DateTime ? ((DateTime)value).ToShortDateString() : value.ToString().Trim();
        }

        /// <summary>
        /// Отмечена ли запись с линком link заранее
        /// </summary>
        internal bool IsPreselected(string link)
        {
            if (m_preselectedLinks == null)
                return false;
            foreach (string preselected in m_preselectedLinks)
            {
                if (preselected.Equals(link, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Номер записи таблицы, выбранной при показе (текущее значение поля), или -1
        /// </summary>
        internal int GetPreselectedRow(DataTable table)
        {
            object value = PreselectedValue;
            if (Misc.IsStringEmpty(value))
                value = m_callParams.Value;
            if (Misc.IsStringEmpty(value))
                return -1;
            string text = value.ToString().Trim();
            string[] columns = GetValueColumns(table);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                foreach (string column in columns)
                {
                    if (GetText(table.Rows[i], column).Equals(text, StringComparison.InvariantCultureIgnoreCase))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Запоминает выбор пользователя: первая запись - Values, все - MultiValues, SelectedLinks
        /// </summary>
        internal void SetSelection(DataRow[] rows)
        {
            List<string[]> multiValues = new List<string[]>();
            List<string> links = new List<string>();
            List<string> names = new List<string>();
            foreach (DataRow row in rows)
            {
                multiValues.Add(GetRowValues(row));
                links.Add(GetText(row, GetLinkColumn(row.Table)));
                names.Add(GetText(row, GetNameColumn(row.Table)));
            }
            m_multiValues = multiValues.ToArray();
            m_values = m_multiValues.Length > 0 ? m_multiValues[0] : new string[0];
            m_selectedLinks = links.ToArray();
            m_preselectedLinks = m_selectedLinks;
            m_displayString = string.Join(", ", names.ToArray());
        }

        #endregion
    }
}
