/*
 * Holds a document's values as a copy of its schema's DataSet and serves as the model for a
 * DocumentView and a DocumentController. Values arrive in m_loadedValues from the service
 * (GetFromWebService) or the local cache (LoadCached), and both reset m_initialized. Init then
 * merges those values into the schema tables, gives one-row tables their row, writes the link and
 * type code, and raises ValuesReloaded. Reads and writes go through coordinates that name a table
 * by name or alias number, a field and a row; writes are converted to the column type and raise
 * ValueChanged. The link string ("0" new, negative local, positive on the server) decides how
 * saving, copying and server-procedure commands behave.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ: значения в таблицах схемы (alias, hdr, lines ...), загружаемые с сервиса
    /// (GetDocumentValues) или из локальных документов (кэш LOCALDOCS, код#линк), их правка через
    /// представление (DocumentView) и контроллер, проверка обязательных полей, локальное сохранение
    /// (новый документ получает отрицательный линк) и сохранение на сервере (SaveDocument).
    /// </summary>
    public class Document : IDocument, IDrawable, IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Константы

        /// <summary>
        /// Линк нового документа
        /// </summary>
        public const string NEW_LINK = "0";

        /// <summary>
        /// Поле линка в таблицах документа
        /// </summary>
        private const string LINK_FIELD = "link";

        /// <summary>
        /// Поле кода типа документа в таблице alias
        /// </summary>
        private const string OBJ_CODE_FIELD = "obj_code";

        /// <summary>
        /// Поле номера документа
        /// </summary>
        private const string NUMBER_FIELD = "num";

        /// <summary>
        /// Поле документа-основания (копия в связи)
        /// </summary>
        private const string LINK_CLASS_FIELD = "link_class";

        /// <summary>
        /// Поля первичного документа
        /// </summary>
        private const string PRIMARY_FILENAME = "filename";
        /// <summary>
        /// When this field of the header table already holds text, UploadPrimaryFile skips sending
        /// the file; after an upload, the returned server path is written here.
        /// </summary>
        private const string PRIMARY_PATH = "path";
        /// <summary>
        /// GetRelatedLink reads this header field and passes it to SaveDocument.
        /// </summary>
        private const string PRIMARY_LINKDOC = "linkdoc";

        /// <summary>
        /// Размер части файла первичного документа при передаче частями
        /// </summary>
        private const int PRIMARY_PART_SIZE = 512 * 1024;

        /// <summary>
        /// Свойство схемы: процедура расчета сумм документа (LoadSum)
        /// </summary>
        private const string PROPERTY_LOAD_SUM_MODE = "LOAD_SUM_MODE";

        #endregion

        #region Поля

        /// <summary>
        /// Required; the constructor throws when it is null.
        /// </summary>
        protected readonly IDocumentSchema m_schema;
        protected string m_link;
        protected IDocumentList m_docList;
        /// <summary>
        /// The working values that every read, edit and save uses. They are a copy, so edits never
        /// reach the schema's own DataSet.
        /// </summary>
        protected DataSet m_documentValues;
        /// <summary>
        /// The last loaded values are kept after Init, so calling Init again re-merges them and
        /// replaces any edits made since.
        /// </summary>
        protected DataSet m_loadedValues;
        protected readonly DocumentView m_docViewBase;
        protected readonly DocumentController m_controller;
        protected MacroProcessor m_macroProcessor;

        /// <summary>
        /// False until Init has run. LoadCached and GetFromWebService reset it, so the next
        /// FillDocument, Draw or SaveToServer rebuilds the values from the new load.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// MakeCopy switches this off only around its own SaveToLocal call.
        /// </summary>
        private bool m_checkRequiredFields = true;
        private bool m_isCacheable;

        #endregion

        #region События

        /// <summary>
        /// Изменено значение (координата, значение)
        /// </summary>
        public event ColumnHandler ValueChanged;

        /// <summary>
        /// Добавлена строка таблицы (координата строки)
        /// </summary>
        public event ColumnHandler RowAdded;

        /// <summary>
        /// Удалена строка таблицы (координата строки)
        /// </summary>
        public event ColumnHandler RowDeleted;

        /// <summary>
        /// Значения документа заменены целиком
        /// </summary>
        public event EventHandler ValuesReloaded;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Документ link типа schema в списке documentsList (может быть null)
        /// </summary>
        public Document(IDocumentSchema schema, string link, IDocumentList documentsList)
            : this(schema, new DocumentController(), new DocumentView(), link, documentsList)
        {
        }

        /// <summary>
        /// Документ со своими представлением и контроллером
        /// </summary>
        public Document(IDocumentSchema schema, DocumentController controller, DocumentView view, string link, IDocumentList documentsList)
        {
            if (schema == null)
                throw new ArgumentNullException("schema", "Не задана схема документа");
            m_schema = schema;
            // A link that Misc.IsStringEmpty rejects becomes NEW_LINK; any other link is trimmed,
            // so " 15 " is later read as server document 15.
            m_link = Misc.IsStringEmpty(link) ? NEW_LINK : link.Trim();
            m_docList = documentsList;
            // Without schema values the document starts with no tables, and only tables merged
            // from loaded values will exist.
            m_documentValues = schema.DocumentValues != null ? schema.DocumentValues.Copy() : new DataSet();
            m_macroProcessor = new MacroProcessor(this);
            m_docViewBase = view ?? new DocumentView();
            m_controller = controller ?? new DocumentController();
            // The view and controller are bound to this document here, but they are drawn and
            // initialised only in Draw.
            m_docViewBase.Model = this;
            m_controller.Assign(this, m_docViewBase);
        }

        #endregion

        #region Свойства

        public IDocumentSchema Schema
        {
            get { return m_schema; }
        }

        /// <summary>
        /// Линк: 0 - новый документ, отрицательный - локальный, положительный - документ сервера
        /// </summary>
        public string Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        /// <summary>
        /// Номер документа
        /// </summary>
        public string Number
        {
            get
            {
                // The number is read from field num of the table of alias "1". If that column is
                // missing, the link is shown instead, so a new document reads "0".
                DataCoordinates coord = new DataCoordinates(m_schema.ResolveAlias("1"), NUMBER_FIELD);
                return HasColumn(coord) ? GetText(coord) : m_link;
            }
        }

        /// <summary>
        /// Список документов, в котором документ
        /// </summary>
        public IDocumentList DocumentList
        {
            get { return m_docList; }
        }

        /// <summary>
        /// Проверять обязательные поля при сохранении
        /// </summary>
        public bool CheckRequiredFields
        {
            get { return m_checkRequiredFields; }
            set { m_checkRequiredFields = value; }
        }

        /// <summary>
        /// Документ сохранен локально (есть в локальных документах)
        /// </summary>
        public bool IsCached
        {
            get { return ObjectManager.IsCached(this); }
        }

        /// <summary>
        /// Новый, еще не сохраненный документ
        /// </summary>
        public bool IsNewDocument
        {
            get { return m_link == NEW_LINK; }
        }

        /// <summary>
        /// Документ есть на сервере
        /// </summary>
        public virtual bool IsServerDocument
        {
            get
            {
                int link;
                // Only a positive integer (invariant culture) counts as a server document, so "0",
                // negative local links and non-numeric text do not.
                return int.TryParse(m_link, NumberStyles.Integer, CultureInfo.InvariantCulture, out link) && link > 0;
            }
        }

        /// <summary>
        /// Функции полей документа
        /// </summary>
        public MacroProcessor MacroProcessor
        {
            get { return m_macroProcessor; }
        }

        #endregion

        #region Инициализация

        /// <summary>
        /// Готовит значения документа: загруженные значения (если есть) переносит в таблицы схемы,
        /// у таблиц с одной строкой на документ создает строку
        /// </summary>
        public virtual void Init()
        {
            // Loaded values replace the rows of matching schema tables before the one-row check
            // below, so a loaded header row is not duplicated.
            if (m_loadedValues != null)
                MergeValues(m_loadedValues);
            foreach (DataTable table in m_documentValues.Tables)
            {
                // A table that is not marked multi-row in the schema relations gets one empty row
                // when it has none, so coordinates for row 0 of a header always resolve.
                if (!IsMultiRowTable(table.TableName) && table.Rows.Count == 0)
                    table.Rows.Add(table.NewRow());
            }
            // The link is written after merging, so rows that came from the load or the cache
            // carry this document's current link.
            SetLinkValues(m_link);
            // AcceptChanges makes the prepared state the baseline: every row becomes Unchanged
            // before the user edits anything.
            m_documentValues.AcceptChanges();
            m_initialized = true;
            OnValuesReloaded();
        }

        /// <summary>
        /// Заполняет документ загруженными значениями (если он еще не подготовлен)
        /// </summary>
        public virtual void FillDocument()
        {
            // Init runs only once here; a reload happens only after LoadCached or
            // GetFromWebService has reset the flag.
            if (!m_initialized)
                Init();
        }

        /// <summary>
        /// Переносит таблицы values в таблицы документа (колонки по именам)
        /// </summary>
        private void MergeValues(DataSet values)
        {
            // Tables unknown to the schema are added as copies. For known tables, missing columns
            // are added with the source type, then the rows are replaced by imports. Columns found
            // only in the target keep their default values in the imported rows.
            foreach (DataTable source in values.Tables)
            {
                DataTable target = m_documentValues.Tables[source.TableName];
                if (target == null)
                {
                    m_documentValues.Tables.Add(source.Copy());
                    continue;
                }
                foreach (DataColumn column in source.Columns)
                {
                    if (!target.Columns.Contains(column.ColumnName))
                        target.Columns.Add(column.ColumnName, column.DataType);
                }
                target.Rows.Clear();
                foreach (DataRow row in source.Rows)
                    target.ImportRow(row);
            }
        }

        /// <summary>
        /// Записывает линк и код типа документа в таблицу alias и линк в поле link таблиц
        /// </summary>
        private void SetLinkValues(string link)
        {
            // String link columns receive the link text as it is. Other column types receive the
            // numeric link converted to their type, or DBNull when the link is 0 or not a number.
            // Example: link "-3" puts -3 into an int column, while "0" puts DBNull.
            int value;
            bool isNumber = int.TryParse(link, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            foreach (DataTable table in m_documentValues.Tables)
            {
                if (!table.Columns.Contains(LINK_FIELD))
                    continue;
                foreach (DataRow row in table.Rows)
                {
                    if (table.Columns[LINK_FIELD].DataType == typeof(string))
                        row[LINK_FIELD] = link;
                    else if (isNumber && value != 0)
                        row[LINK_FIELD] = Convert.ChangeType(value, table.Columns[LINK_FIELD].DataType);
                    else
                        row[LINK_FIELD] = DBNull.Value;
                }
            }
            // The table of alias "0" gets the schema's ObjectCode in every row.
            DataTable aliasTable = m_documentValues.Tables[m_schema.ResolveAlias("0")];
            if (aliasTable != null && aliasTable.Columns.Contains(OBJ_CODE_FIELD))
            {
                foreach (DataRow row in aliasTable.Rows)
                    row[OBJ_CODE_FIELD] = m_schema.ObjectCode;
            }
        }

        private bool IsMultiRowTable(string tableName)
        {
            // A table absent from the schema relations counts as single-row.
            return m_schema.Relations.Contains(tableName) && m_schema.Relations[tableName].IsMultiRow;
        }

        #endregion

        #region Значения

        /// <summary>
        /// Таблица значений координаты (по имени таблицы или по номеру); null - нет
        /// </summary>
        protected DataTable GetTable(string alias)
        {
            if (Misc.IsStringEmpty(alias))
                return null;
            // The lookup tries the table name first and then the alias through ResolveAlias, so
            // both the real name and a number such as "2" find the table.
            DataTable table = m_documentValues.Tables[alias];
            if (table == null)
                table = m_documentValues.Tables[m_schema.ResolveAlias(alias)];
            return table;
        }

        private DataRow GetRow(IDataCoordinates coord, out DataTable table)
        {
            table = coord == null ? null : GetTable(coord.Alias);
            if (table == null)
                return null;
            int rowNum = coord.GetRowNum();
            // An out-of-range row gives null here; GetValue then returns null and TrySetValue
            // returns false.
            if (rowNum < 0 || rowNum >= table.Rows.Count)
                return null;
            return table.Rows[rowNum];
        }

        public object GetValue(IDataCoordinates coord)
        {
            DataTable table;
            DataRow row = GetRow(coord, out table);
            if (row == null || !table.Columns.Contains(coord.Field))
                return null;
            object value = row[coord.Field];
            // DBNull is turned into null, so callers test only for null.
            return value == DBNull.Value ? null : value;
        }

        public string GetText(IDataCoordinates coord)
        {
            object value = GetValue(coord);
            if (value == null)
                return "";
            // Dates are shown as dd.MM.yyyy; other values are trimmed; a missing value gives "".
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy");
            return value.ToString().Trim();
        }

        public void SetValue(IDataCoordinates coord, object value)
        {
            // The result of TrySetValue is dropped, so a failed write only shows up in the log.
            TrySetValue(coord, value);
        }

        /// <summary>
        /// Записывает значение, приводя его к типу колонки. false - нет поля или значение не
        /// подходит.
        /// </summary>
        public bool TrySetValue(IDataCoordinates coord, object value)
        {
            DataTable table;
            DataRow row = GetRow(coord, out table);
            if (row == null || !table.Columns.Contains(coord.Field))
            {
                ClientLogger.Debug(string.Format("Поле {0} не найдено в документе [{1}]", coord, m_schema.ObjectCode));
                return false;
            }
            object converted;
            if (!TryConvert(value, table.Columns[coord.Field].DataType, out converted))
            {
                ClientLogger.Error(string.Format("Значение [{0}] не подходит для поля {1}", value, coord));
                return false;
            }
            // ValueChanged is raised only after a successful write, and it carries the converted
            // value rather than the one passed in.
            row[coord.Field] = converted;
            OnValueChanged(coord, converted);
            return true;
        }

        /// <summary>
        /// Приводит значение к типу колонки: пустая строка - нет значения
        /// </summary>
        private static bool TryConvert(object value, Type type, out object result)
        {
            // Null and DBNull both become DBNull and succeed, so clearing a field never fails.
            result = DBNull.Value;
            if (value == null || value == DBNull.Value)
                return true;
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            // Any other value is first turned into text: dates as dd.MM.yyyy, everything else with
            // the current culture, trimmed.
            string text = value is DateTime ? ((DateTime)value).ToString("dd.MM.yyyy") : Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
            if (type == typeof(string))
            {
                result = text;
                return true;
            }
            // Empty text for a non-string column means no value (DBNull) and counts as success.
            if (text.Length == 0)
                return true;
            try
            {
                if (type == typeof(DateTime))
                {
                    DateTime date;
                    if (value is DateTime)
                        date = (DateTime)value;
                    else if (!CommonUtils.TryParseDate(text, out date))
                        return false;
                    result = date;
                    return true;
                }
                if (type == typeof(bool))
                {
                    // For bool columns only "1" or "true" (any case) give true; any other
                    // non-empty text gives false rather than failing.
                    result = text == "1" || text.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    return true;
                }
                decimal number;
                // Spaces are removed and the current culture is tried first. If that fails, commas
                // become dots and the invariant culture is tried. Example: a decimal column given
                // "3.7" stores 3.7, while an int column gets Convert.ChangeType(3.7m) = 4.
                // Overflow or a target type Convert.ChangeType cannot reach throws, and the catch
                // below turns that into false.
                if (!decimal.TryParse(text.Replace(" ", ""), NumberStyles.Number, CultureInfo.CurrentCulture, out number) &&
                    !decimal.TryParse(text.Replace(" ", "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    return false;
                result = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool HasColumn(IDataCoordinates coord)
        {
            DataTable table = coord == null ? null : GetTable(coord.Alias);
            // True only when the table exists, the field name is not empty and the table has that
            // column.
            return table != null && !Misc.IsStringEmpty(coord.Field) && table.Columns.Contains(coord.Field);
        }

        public int GetRowCount(string alias)
        {
            DataTable table = GetTable(alias);
            return table == null ? 0 : table.Rows.Count;
        }

        /// <summary>
        /// Тип значения поля; string - поля нет
        /// </summary>
        public Type GetColumnType(DataCoordinates coord)
        {
            // A missing table or column reports string, so callers treat unknown fields as text.
            DataTable table = GetTable(coord.Alias);
            if (table == null || !table.Columns.Contains(coord.Field))
                return typeof(string);
            return table.Columns[coord.Field].DataType;
        }

        public DataTable GetDataTableCopy(string alias)
        {
            DataTable table = GetTable(alias);
            // The copy lets callers work with the data without touching the document's values or
            // raising its events.
            return table == null ? null : table.Copy();
        }

        /// <summary>
        /// Копия таблицы значений по ее порядковому номеру
        /// </summary>
        public DataTable GetDataTableCopy(int index)
        {
            return index >= 0 && index < m_documentValues.Tables.Count ? m_documentValues.Tables[index].Copy() : null;
        }

        /// <summary>
        /// Есть ли в документе таблица (по имени или номеру)
        /// </summary>
        internal bool HasTable(string alias)
        {
            return GetTable(alias) != null;
        }

        /// <summary>
        /// Таблица значений для показа в карточке (сама таблица документа)
        /// </summary>
        internal DataTable GetViewTable(string alias)
        {
            // Unlike GetDataTableCopy, this returns the live table, so edits through it bypass
            // TrySetValue and raise no ValueChanged.
            return GetTable(alias);
        }

        /// <summary>
        /// Поля через запятую ("1.NUM, 2.summa", без номера - поле заголовка) - парами
        /// [таблица, поле]
        /// </summary>
        public string[][] GetCallAliases(string aliases)
        {
            // Example: "1.NUM, 2.summa" gives [[table of "1", "NUM"], [table of "2", "summa"]]. A
            // name without a dot, or with the dot in first place, is taken whole as a field of the
            // table of alias "1".
            List<string[]> result = new List<string[]>();
            foreach (string alias in DictionaryCallParametres.SplitFields(aliases))
            {
                int dot = alias.IndexOf('.');
                string table = dot > 0 ? m_schema.ResolveAlias(alias.Substring(0, dot)) : m_schema.ResolveAlias("1");
                result.Add(new[] { table, dot > 0 ? alias.Substring(dot + 1).Trim() : alias });
            }
            return result.ToArray();
        }

        #endregion

        #region Строки таблиц (IMultiRow)

        /// <summary>
        /// Добавляет строку в таблицу координаты (в таблицу с одной строкой - только первую)
        /// </summary>
        public bool AddRow(IDataCoordinates coords)
        {
            DataTable table = coords == null ? null : GetTable(coords.Alias);
            if (table == null)
                return false;
            // A single-row table accepts a row only while empty, so headers never get a second
            // row.
            if (!IsMultiRowTable(table.TableName) && table.Rows.Count > 0)
                return false;
            DataRow row = table.NewRow();
            // Only server documents get the link in new rows; new and local documents receive it
            // from SetLinkValues when saved.
            if (table.Columns.Contains(LINK_FIELD) && IsServerDocument)
                row[LINK_FIELD] = Convert.ChangeType(m_link, table.Columns[LINK_FIELD].DataType, CultureInfo.InvariantCulture);
            table.Rows.Add(row);
            table.AcceptChanges();
            // The event carries the new last row's number together with the field named by the
            // caller's coordinate.
            MultiRowCoord added = new MultiRowCoord(table.TableName, coords.Field, table.Rows.Count - 1);
            if (RowAdded != null)
                RowAdded(added, null);
            return true;
        }

        /// <summary>
        /// Удаляет строку многострочной таблицы; координата таблицы без строки (DataCoordinates) -
        /// текущую строку этой таблицы в карточке
        /// </summary>
        public bool DeleteRow(IDataCoordinates coords)
        {
            IDataCoordinates active = GetActiveCoord();
            // A coordinate without a row (not a MultiRowCoord) that points to the same table as
            // the card's active cell is replaced by that cell, so the row selected in the card is
            // deleted.
            if (coords != null && !(coords is MultiRowCoord) && active is MultiRowCoord && GetTable(active.Alias) == GetTable(coords.Alias))
                coords = active;
            DataTable table;
            DataRow row = GetRow(coords, out table);
            // Rows of single-row tables are never removed here. Removing a row shifts the numbers
            // of all later rows down by one.
            if (row == null || !IsMultiRowTable(table.TableName))
                return false;
            table.Rows.Remove(row);
            table.AcceptChanges();
            if (RowDeleted != null)
                RowDeleted(coords, null);
            return true;
        }

        /// <summary>
        /// Удаляет все строки таблицы
        /// </summary>
        public bool ClearRows(string alias)
        {
            DataTable table = GetTable(alias);
            if (table == null)
                return false;
            // This also empties single-row tables, which stay empty until Init or AddRow adds a
            // row. Subscribers get ValuesReloaded, not RowDeleted.
            table.Rows.Clear();
            table.AcceptChanges();
            OnValuesReloaded();
            return true;
        }

        #endregion

        #region Представление

        /// <summary>
        /// Выводит поля документа на контейнер
        /// </summary>
        public void Draw(Control container)
        {
            Draw(container, null, false);
        }

        /// <summary>
        /// Выводит поля документа на контейнер; resizeContainer - размер контейнера по полям
        /// </summary>
        public void Draw(Control container, bool resizeContainer)
        {
            Draw(container, null, resizeContainer);
        }

        /// <summary>
        /// Выводит поля документа на контейнер с менеджером подсказок
        /// </summary>
        public void Draw(Control container, UltraToolTipManager uttm)
        {
            Draw(container, uttm, false);
        }

        /// <summary>
        /// Выводит поля документа на контейнер; resizeContainer - размер контейнера по полям
        /// </summary>
        public void Draw(Control container, UltraToolTipManager uttm, bool resizeContainer)
        {
            // Values are prepared before the first draw. The view and controller Init run only
            // after the controls are drawn and the container has been resized.
            if (!m_initialized)
                Init();
            m_docViewBase.Draw(container, uttm);
            if (resizeContainer)
                m_docViewBase.ResizeContainer();
            m_docViewBase.Init();
            m_controller.Init();
        }

        /// <summary>
        /// Текущее значение карточки (поле или ячейка таблицы)
        /// </summary>
        public IDataCoordinates GetActiveCoord()
        {
            return m_docViewBase.GetActiveCoord();
        }

        /// <summary>
        /// Сообщение карточке документа
        /// </summary>
        public void SendMessage(GUISubMessage message, GUISubMessageArg arg)
        {
            m_docViewBase.HandleMessage(message, arg);
        }

        /// <summary>
        /// Можно ли править поле (по режимам поля и тому, новый ли документ)
        /// </summary>
        public bool IsEditable(ColumnDescription column)
        {
            // A server document checks the Show flag and any other document checks OnCreate; the
            // field is editable when its flags share any bit with that mode.
            EditableModes mode = IsServerDocument ? EditableModes.Show : EditableModes.OnCreate;
            return (column.Editable & mode) != 0;
        }

        private void OnValueChanged(IDataCoordinates coord, object value)
        {
            if (ValueChanged != null)
                ValueChanged(coord, value);
        }

        private void OnValuesReloaded()
        {
            if (ValuesReloaded != null)
                ValuesReloaded(this, EventArgs.Empty);
        }

        #endregion

        #region Справочники полей

        /// <summary>
        /// Выбор значения поля из его справочника: выбранные значения записываются в поля
        /// документа. false - у поля нет справочника или выбор отменен.
        /// </summary>
        public bool OnCallDictionary(IDataCoordinates coord, object value)
        {
            IDictionary dictionary = m_macroProcessor.GetDictionary(coord);
            if (dictionary == null)
                return false;
            // Show returning false means nothing is written to the document.
            if (!dictionary.Show())
                return false;
            FillFromDictionary(dictionary);
            return true;
        }

        /// <summary>
        /// Проверка введенного значения поля: если у поля есть справочник, значения записи
        /// справочника с этим значением записываются в связанные поля документа
        /// </summary>
        public void OnValidate(IDataCoordinates coord, object value)
        {
            IDictionary dictionary = m_macroProcessor.GetDictionary(coord);
            Dictionary dict = dictionary as Dictionary;
            if (dict == null)
                return;
            string text = value == null ? "" : value.ToString().Trim();
            // The dictionary's field list and its own field list are paired by position: the
            // document field that matches the edited coordinate picks the dictionary column to
            // search.
            string[][] fields = GetCallAliases(dict.GetColumnsFields());
            string[] dictFields = dict.CallParams.GetDictionaryFields();
            int index = -1;
            for (int i = 0; i < fields.Length && i < dictFields.Length; i++)
            {
                if (fields[i][0].Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase) &&
                    fields[i][1].Equals(coord.Field, StringComparison.InvariantCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            // A field that is not among the dictionary's linked fields leaves the document
            // unchanged.
            if (index < 0)
                return;
            // An empty entry clears every linked field in the same row, not just the edited one.
            if (text.Length == 0)
            {
                // Пустое значение очищает связанные поля
                for (int i = 0; i < fields.Length; i++)
                    SetValue(new MultiRowCoord(fields[i][0], fields[i][1], coord.GetRowNum()), null);
                return;
            }
            dict.Filtered = true;
            // The dictionary column is compared as text with the entered value; single quotes are
            // doubled so the value stays a string literal in the filter expression.
            dict.CustomFilter = string.Format("CONVERT([{0}], 'System.String') = '{1}'", dictFields[index], text.Replace("'", "''"));
            if (dict.Prepare())
                FillFromDictionary(dict);
        }

        /// <summary>
        /// Записывает значения выбранной записи справочника в поля документа (по порядку полей)
        /// </summary>
        private void FillFromDictionary(IDictionary dictionary)
        {
            Dictionary dict = dictionary as Dictionary;
            // The target row comes from the dictionary's own coordinates, and a negative row is
            // treated as 0; other IDictionary implementations always write row 0.
            int rowNum = dict != null ? dict.Coordinates.GetRowNum() : 0;
            string[][] fields = GetCallAliases(dictionary.GetColumnsFields());
            string[] values = dictionary.Values;
            // Fields and values are paired by position; extra entries on either side are ignored.
            for (int i = 0; i < fields.Length && i < values.Length; i++)
                SetValue(new MultiRowCoord(fields[i][0], fields[i][1], rowNum < 0 ? 0 : rowNum), values[i]);
        }

        #endregion

        #region Проверка

        /// <summary>
        /// Незаполненные обязательные поля: заголовок поля (и строка таблицы)
        /// </summary>
        public string[] GetEmptyRequiredFields()
        {
            List<string> result = new List<string>();
            // Every empty cell of a required field is listed, one entry per row; a table with no
            // rows adds nothing. Example: if required «Сумма» is empty in rows 1 and 3 of a
            // multi-row table, the list gets «Сумма» (строка 1) and «Сумма» (строка 3).
            foreach (ColumnDescription column in m_schema.ControlsList)
            {
                if (!column.Required || Misc.IsStringEmpty(column.FieldData))
                    continue;
                DataTable table = GetTable(column.Alias);
                if (table == null || !table.Columns.Contains(column.FieldData))
                    continue;
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (!Misc.IsStringEmpty(table.Rows[i][column.FieldData]))
                        continue;
                    result.Add(IsMultiRowTable(table.TableName)
                                   ? string.Format("«{0}» (строка {1})", column.Title, i + 1)
                                   : string.Format("«{0}»", column.Title));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Проверяет обязательные поля; false - есть незаполненные (сообщение показано)
        /// </summary>
        private bool ValidateRequiredFields()
        {
            string[] empty = GetEmptyRequiredFields();
            if (empty.Length == 0)
                return true;
            string message = "Не заполнены обязательные поля:\r\n" + string.Join("\r\n", empty);
            ClientLogger.Debug(string.Format("Документ [{0}, {1}] не сохранен. {2}", m_schema.ObjectCode, m_link, message));
            // Validation shows a modal message box, so callers must run on the UI thread;
            // CheckLocalDocs calls GetEmptyRequiredFields directly to avoid the dialog.
            MessageBox.Show(message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// Проверка локальных документов перед передачей на сервер: по документу с ошибками -
        /// строки [линк, номер, ошибка]
        /// </summary>
        public static string[][][] CheckLocalDocs(string code, string[] links)
        {
            List<string[][]> result = new List<string[][]>();
            // One schema and manager serve all links. If the manager cannot load, the result is
            // empty, just as when every document passes.
            DocumentSchema schema = SchemaBuilder.CreateSchema(code);
            ObjectManager manager = ObjectManager.PrepareManager(schema);
            if (manager == null || manager.Load() == null)
                return result.ToArray();
            foreach (string link in links)
            {
                Document document = new Document(schema, link, (IDocumentList)null);
                // Links that are not cached, or whose cached data does not load, are skipped
                // silently.
                if (!document.IsCached || ObjectManager.LoadCached(document) == null)
                    continue;
                document.FillDocument();
                List<string[]> errors = new List<string[]>();
                foreach (string field in document.GetEmptyRequiredFields())
                    errors.Add(new[] { link, document.Number, string.Format("Не заполнено поле {0}", field) });
                // Only documents with errors are added, each as an array of [link, number,
                // message] rows.
                if (errors.Count > 0)
                    result.Add(errors.ToArray());
            }
            return result.ToArray();
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Сохраняет документ в локальных документах; новый документ получает отрицательный линк.
        /// false - не сохранен (незаполненные обязательные поля или ошибка).
        /// </summary>
        public bool SaveToLocal()
        {
            // EndEdit comes first so that a value still being edited in the view reaches the
            // tables before the required-field check.
            m_docViewBase.EndEdit();
            if (!m_initialized)
                Init();
            if (m_checkRequiredFields && !ValidateRequiredFields())
                return false;
            try
            {
                // A new document gets its negative link once; later saves keep it and overwrite
                // the same cache entry.
                if (IsNewDocument)
                    m_link = GetNewLocalLink();
                // The link is written into the rows and set as m_link before saving, because
                // GetSaveId builds the cache name from m_link.
                SetLinkValues(m_link);
                m_documentValues.AcceptChanges();
                ObjectManager.SaveAsObjectCache(this, m_documentValues.Copy());
                // Success is confirmed by asking the cache whether the document is now present,
                // not by trusting the save call.
                if (!ObjectManager.IsCached(this))
                    return false;
                ClientLogger.Debug(string.Format("Документ [{0}, {1}] сохранен локально", m_schema.ObjectCode, m_link));
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка локального сохранения документа [{0}, {1}]", m_schema.ObjectCode, m_link), ex);
                return false;
            }
        }

        /// <summary>
        /// Следующий свободный отрицательный линк локальных документов
        /// </summary>
        private static string GetNewLocalLink()
        {
            // The scan covers every file with "#-" in its name, whatever its object code. The part
            // after the first '#' is parsed and the lowest number is kept. Example: files ending
            // in #-1 and #-4 give "-5"; with no such files, or a missing folder, the result is
            // "-1".
            int min = 0;
            if (Directory.Exists(Mapper.LocalDocsPath))
            {
                foreach (string file in Directory.GetFiles(Mapper.LocalDocsPath, "*#-*"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    int link;
                    if (int.TryParse(name.Substring(name.IndexOf('#') + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out link) && link < min)
                        min = link;
                }
            }
            return (min - 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Добавляет документ в его список документов (или обновляет строку)
        /// </summary>
        public void AddToList()
        {
            // Without a document list nothing happens.
            if (m_docList != null)
                m_docList.AddLocalDocument(this);
        }

        /// <summary>
        /// Сохраняет документ на сервере: результат SaveDocumentResult (в D - строка списка
        /// документов таблицей). Линк документа не меняется: новый линк - в LN результата.
        /// </summary>
        public object SaveToServer()
        {
            SaveDocumentResult result;
            try
            {
                // Values are prepared first so that an unopened document sends its loaded data
                // rather than empty schema tables.
                if (!m_initialized)
                    Init();
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                    return new SaveDocumentResult { S = false, ER = gsr.U };
                string error;
                // For a primary document the file is uploaded first, and a failed upload stops the
                // save. The upload writes path and filename fields, and the copy below is taken
                // after that, so the new values are included.
                if (m_schema is PrimaryDocumentSchema && !UploadPrimaryFile(gsr.Service, out error))
                    return new SaveDocumentResult { S = false, ER = error };
                // Any link that is not a positive number, new or local, is sent as "0" with the
                // new flag set.
                bool isNew = !IsServerDocument;
                DataSet data = m_documentValues.Copy();
                // The copy is accepted so the serialized data has no pending row states, and the
                // document's own tables keep theirs.
                data.AcceptChanges();
                ClientLogger.Debug(string.Format("Сохраняем документ [{0}, {1}] на сервере", m_schema.ObjectCode, m_link));
                result = gsr.Service.SaveDocument(SmartClientSettings.ConnectionString, isNew ? NEW_LINK : m_link, m_schema.ObjectCode,
                                                  Misc.SerializeAndCompress(data), true, isNew, GetRelatedLink());
                // A null reply is passed back as it is, without logging.
                if (result == null)
                    return null;
                // When S is set and D holds a byte array, D is replaced by the unpacked DataTable;
                // otherwise D is left as returned.
                if (result.S && result.D is byte[])
                    result.D = Misc.UnPackData<DataTable>((byte[])result.D);
                if (!result.S)
                    ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении документа [{0}, {1}]. {2}", m_schema.ObjectCode, m_link, result.ER));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения документа [{0}, {1}] на сервере", m_schema.ObjectCode, m_link), ex);
                // Exceptions become a result with the exception message, so callers always get a
                // result object unless the service replied with null.
                result = new SaveDocumentResult { S = false, ER = ex.Message };
            }
            return result;
        }

        /// <summary>
        /// Связанный документ: документ первичного документа
        /// </summary>
        private string GetRelatedLink()
        {
            DataCoordinates coord = new DataCoordinates(m_schema.ResolveAlias("1"), PRIMARY_LINKDOC);
            // Without the linkdoc column an empty string is sent.
            return HasColumn(coord) ? GetText(coord) : "";
        }

        /// <summary>
        /// Передает на сервер файл первичного документа (если он еще не передан): в поле path -
        /// путь файла на сервере, в filename - имя файла
        /// </summary>
        private bool UploadPrimaryFile(KSSmartService service, out string error)
        {
            error = "";
            string table = m_schema.ResolveAlias("1");
            DataCoordinates pathCoord = new DataCoordinates(table, PRIMARY_PATH);
            DataCoordinates fileCoord = new DataCoordinates(table, PRIMARY_FILENAME);
            string localFile = GetText(fileCoord);
            // Returns true without sending when a server path is already recorded or the local
            // file does not exist, so the save goes on in both cases.
            if (!Misc.IsStringEmpty(GetText(pathCoord)) || !File.Exists(localFile))
                return true;
            ClientLogger.Debug(string.Format("Передаем файл первичного документа [{0}]", localFile));
            // The hash covers the whole file and is sent once: with the single request, or with
            // the last part.
            byte[] hash = Misc.GetHashFromFile(localFile);
            string fileName = Path.GetFileName(localFile);
            bool compress = SmartClientSettings.CompressPrimary;
            ServerQueryResult canByPart = service.CanAddPrimaryByPart();
            ServerQueryResult res = null;
            // The file goes in parts only when the service answers with a true bool; otherwise it
            // is sent in one request.
            if (canByPart.S && canByPart.D is bool && (bool)canByPart.D)
            {
                using (FileStream stream = File.OpenRead(localFile))
                {
                    string serverName = fileName;
                    bool first = true;
                    byte[] buffer = new byte[PRIMARY_PART_SIZE];
                    do
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        byte[] part = new byte[read];
                        Array.Copy(buffer, part, read);
                        // Each part is compressed separately when compression is on. The last flag
                        // is set once the read reaches the end of the file. Example: 1,200,000
                        // bytes go as 524,288 + 524,288 + 151,424, with last set only on the third
                        // part. An empty file is sent once as an empty part that is both first and
                        // last.
                        bool last = stream.Position >= stream.Length;
                        res = service.AddPrimaryDocumentByPart(SmartClientSettings.ConnectionString, compress ? KSZipHandler.Compress(part) : part,
                                                               serverName, compress, first, last, last ? hash : null);
                        if (!res.S)
                            break;
                        // After each part, serverName is replaced by the text of res.D and passed
                        // with the next part.
                        serverName = res.D.ToString();
                        first = false;
                    } while (stream.Position < stream.Length);
                }
            }
            else
            {
                byte[] bytes = File.ReadAllBytes(localFile);
                res = service.AddPrimaryDocument(SmartClientSettings.ConnectionString, compress ? KSZipHandler.Compress(bytes) : bytes, fileName, compress, hash);
            }
            if (res == null || !res.S)
            {
                error = res == null ? "Файл первичного документа не передан" : res.U;
                ClientLogger.Error(string.Format("Ошибка передачи файла первичного документа [{0}]. {1}", localFile, res == null ? "" : res.L));
                return false;
            }
            // The returned path and the bare file name are written back, so a later save skips the
            // upload.
            SetValue(pathCoord, res.D.ToString());
            SetValue(fileCoord, fileName);
            return true;
        }

        /// <summary>
        /// Превращает документ в новую локальную копию и сохраняет ее. linkPrevDocument - копия в
        /// связи с исходным документом.
        /// </summary>
        public bool MakeCopy(bool linkPrevDocument)
        {
            string sourceLink = m_link;
            // The source link and server state are saved before the link is reset, because
            // link_class needs them.
            bool sourceOnServer = IsServerDocument;
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null || manager.Load() == null)
            {
                ClientLogger.Error(string.Format("Не удалось загрузить документ [{0}, {1}] для копирования", m_schema.ObjectCode, m_link));
                return false;
            }
            // Init rebuilds the values from m_loadedValues, replacing any edits made before
            // copying.
            Init();
            // With NEW_LINK, SaveToLocal assigns a fresh negative link and writes it over the
            // source link that Init put into the rows.
            m_link = NEW_LINK;
            DataCoordinates linkClass = new DataCoordinates(m_schema.ResolveAlias("1"), LINK_CLASS_FIELD);
            if (HasColumn(linkClass))
                SetValue(linkClass, linkPrevDocument && sourceOnServer ? sourceLink : null);
            bool check = m_checkRequiredFields;
            // The copy is saved even when required fields are empty; the caller's setting is
            // restored afterwards.
            m_checkRequiredFields = false;
            bool saved = SaveToLocal();
            m_checkRequiredFields = check;
            return saved;
        }

        /// <summary>
        /// Копирует значения документа source в этот документ (колонки по именам, кроме линков)
        /// </summary>
        public void CopyValuesFrom(Document source)
        {
            if (!m_initialized)
                Init();
            // Tables are matched by name; source tables missing here are skipped, and matching
            // target tables lose all their rows.
            foreach (DataTable sourceTable in source.m_documentValues.Tables)
            {
                DataTable target = m_documentValues.Tables[sourceTable.TableName];
                if (target == null)
                    continue;
                target.Rows.Clear();
                foreach (DataRow sourceRow in sourceTable.Rows)
                {
                    DataRow row = target.NewRow();
                    foreach (DataColumn column in sourceTable.Columns)
                    {
                        // Link and type-code columns are not copied; SetLinkValues below fills
                        // them with this document's own link and code.
                        if (!target.Columns.Contains(column.ColumnName) || column.ColumnName.Equals(LINK_FIELD, StringComparison.InvariantCultureIgnoreCase) ||
                            column.ColumnName.Equals(OBJ_CODE_FIELD, StringComparison.InvariantCultureIgnoreCase))
                            continue;
                        object converted;
                        // A value that does not convert to the target type is left at the column
                        // default, and the rest of the row is still copied.
                        if (TryConvert(sourceRow[column], target.Columns[column.ColumnName].DataType, out converted))
                            row[column.ColumnName] = converted;
                    }
                    target.Rows.Add(row);
                }
            }
            SetLinkValues(m_link);
            m_documentValues.AcceptChanges();
            OnValuesReloaded();
        }

        #endregion

        #region Команды карточки

        /// <summary>
        /// Процедура расчета сумм документа (свойство схемы LOAD_SUM_MODE); "" - не задана
        /// </summary>
        public string GetLoadSumMode()
        {
            DocumentSchema schema = m_schema as DocumentSchema;
            // Only a DocumentSchema has properties; any other schema gives "".
            return schema == null ? "" : schema.GetProperty(PROPERTY_LOAD_SUM_MODE);
        }

        /// <summary>
        /// Заполнение документа выборкой процедуры: args[0] - процедура, args[1] - номер таблицы
        /// документа, args[2] - параметр процедуры
        /// </summary>
        public void bStringfDS(string[] args)
        {
            if (args == null || args.Length == 0 || Misc.IsStringEmpty(args[0]))
            {
                ClientLogger.Error("Не заданы аргументы заполнения документа");
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The third argument becomes a quoted literal with single quotes doubled; without it
            // an empty literal '' is passed.
            string param = args.Length > 2 ? string.Format("'{0}'", args[2].Replace("'", "''")) : "''";
            MacroCommand.BindDsF(this, args.Length > 1 ? args[1] : "", args[0], m_link, param, "");
        }

        /// <summary>
        /// Сохранение нового документа процедурой сервера: args[0] - процедура, далее - поля
        /// документа ("1.num") или значения, которые ей передаются. Результат - выборка процедуры.
        /// </summary>
        public object AddDocSave(object[] args)
        {
            // No link is passed, so this runs for new and local documents as well.
            return ExecDocProcedure(args, null, false);
        }

        /// <summary>
        /// Как AddDocSave, но первым параметром процедуре передается линк документа
        /// </summary>
        public object AddDocSaveEx(object[] args)
        {
            // Passing the link means ExecDocProcedure refuses to run unless the document is on the
            // server.
            return ExecDocProcedure(args, m_link, false);
        }

        /// <summary>
        /// Сохранение правки значения value процедурой сервера args[0]: значение, затем линк
        /// документа и параметры args[2..]
        /// </summary>
        public object EditDocSave(string value, object[] args)
        {
            // Fewer than two arguments return null. args[1] is not used: the procedure receives
            // value and the link, then args[2..]. Example: [p, x, a, b] becomes p with value,
            // link, a, b.
            if (args == null || args.Length < 2)
                return null;
            List<object> procArgs = new List<object> { args[0] };
            procArgs.Add(value);
            procArgs.Add(m_link);
            for (int i = 2; i < args.Length; i++)
                procArgs.Add(args[i]);
            return ExecDocProcedure(procArgs.ToArray(), null, false);
        }

        /// <summary>
        /// Добавление реквизита документа процедурой сервера: args[0] - процедура, далее - поля
        /// документа или значения
        /// </summary>
        public void AddDocAlias(string[] args)
        {
            ExecDocProcedure(args, m_link, true);
        }

        /// <summary>
        /// Изменение реквизита документа процедурой сервера
        /// </summary>
        public void EditDocAlias(string[] args)
        {
            ExecDocProcedure(args, m_link, true);
        }

        /// <summary>
        /// Удаление реквизита документа процедурой сервера
        /// </summary>
        public void DelDocAlias(string[] args)
        {
            ExecDocProcedure(args, m_link, true);
        }

        /// <summary>
        /// Выполняет процедуру args[0] (SaveExecDoc) с параметрами: link (если задан), затем
        /// args[1..] - значения полей документа ("1.num") или сами значения. Поля первой строки
        /// выборки записываются в одноименные поля заголовка; showProtocol - выборка показывается.
        /// </summary>
        private object ExecDocProcedure(object[] args, string link, bool showProtocol)
        {
            if (args == null || args.Length == 0 || Misc.IsStringEmpty(args[0]))
            {
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // Only calls that pass a link need a server document; AddDocSave and EditDocSave pass
            // null here.
            if (!IsServerDocument && link != null)
            {
                MessageBox.Show("Предварительно сохраните документ на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            List<string> parameters = new List<string>();
            if (link != null)
                parameters.Add(ToSqlLiteral(link));
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i] == null ? "" : args[i].ToString().Trim();
                string[][] field = GetCallAliases(arg);
                // An argument with a dot that resolves to exactly one existing field is replaced
                // by that field's current value; anything else is sent as its text. Example: ["p",
                // "1.num", "abc"] gives p with the num value, then N'abc'.
                if (arg.Contains(".") && field.Length == 1 && HasColumn(new DataCoordinates(field[0][0], field[0][1])))
                    parameters.Add(ToSqlLiteral(GetValue(new DataCoordinates(field[0][0], field[0][1]))));
                else
                    parameters.Add(ToSqlLiteral(arg));
            }
            string query = string.Format("exec {0} {1}", args[0].ToString().Trim(), string.Join(", ", parameters.ToArray()));
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // When CommonUtils.ShowErrMsg returns true the method stops and returns null.
                if (CommonUtils.ShowErrMsg(gsr, "Ошибка сохранения документа. "))
                    return null;
                ServerQueryResult res = gsr.Service.SaveExecDoc(SmartClientSettings.ConnectionString, m_schema.ObjectCode, query);
                if (CommonUtils.ShowErrMsg(res, "Ошибка сохранения документа. "))
                    return null;
                DataSet ds = Misc.UnPackData<DataSet>(res.D as byte[]);
                // Columns of the first result row whose names match header fields are written
                // through SetValue, so they are converted and raise ValueChanged.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string header = m_schema.ResolveAlias("1");
                    foreach (DataColumn column in ds.Tables[0].Columns)
                    {
                        DataCoordinates coord = new DataCoordinates(header, column.ColumnName);
                        if (HasColumn(coord))
                            SetValue(coord, ds.Tables[0].Rows[0][column]);
                    }
                }
                if (showProtocol && ds != null && ds.Tables.Count > 0)
                {
                    // The protocol shows only the number of result rows.
                    MessageBox.Show(string.Format("Выполнено. Строк результата: {0}", ds.Tables[0].Rows.Count), "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return ds;
            }
            catch (Exception ex)
            {
                // The full query text is logged before the error message is shown.
                ClientLogger.Error(string.Format("Ошибка выполнения [{0}]", query), ex);
                MessageBox.Show("Ошибка сохранения документа.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Значение литералом SQL
        /// </summary>
        internal static string ToSqlLiteral(object value)
        {
            // Null and DBNull become NULL, and dates are formatted by DateTimeConverter inside
            // quotes.
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is DateTime)
                return string.Format("'{0}'", DateTimeConverter.ConvertDBDate((DateTime)value));
            // Only these four numeric types are written unquoted in invariant culture (1234.5,
            // never 1234,5); other types such as bool, float or short become N'' strings.
            if (value is decimal || value is int || value is long || value is double)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Single quotes are doubled, so it's becomes N'it''s'.
            return string.Format("N'{0}'", value.ToString().Replace("'", "''"));
        }

        /// <summary>
        /// Дополнительный реквизит по документу-основанию: реквизит attrName (заголовок реквизита
        /// в выборке сервиса) записывается в поле заголовка field
        /// </summary>
        public void SetAddAttr(string field, string attrName)
        {
            // Server attributes exist only for a saved server document, so other documents get a
            // warning.
            if (!IsServerDocument)
            {
                MessageBox.Show("Предварительно сохраните документ на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (CommonUtils.ShowErrMsg(gsr, "Ошибка установки дополнительных реквизитов. "))
                    return;
                ServerQueryResult res = gsr.Service.SetAddAttr(SmartClientSettings.ConnectionString, m_link);
                if (CommonUtils.ShowErrMsg(res, "Ошибка установки дополнительных реквизитов. "))
                    return;
                DataTable attributes = Misc.UnPackData<DataTable>(res.D as byte[]);
                DataCoordinates coord = new DataCoordinates(m_schema.ResolveAlias("1"), field);
                // Every row whose prop matches attrName ignoring case is written, so the last
                // match wins. If the header has no such field, nothing is written.
                foreach (DataRow row in attributes.Rows)
                {
                    if (row["prop"].ToString().Equals(attrName, StringComparison.InvariantCultureIgnoreCase) && HasColumn(coord))
                        SetValue(coord, row["value"]);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка установки дополнительных реквизитов документа [{0}]", m_link), ex);
                MessageBox.Show("Ошибка установки дополнительных реквизитов.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Переносит отмеченные строки (колонка checked) таблицы source в таблицу target
        /// (номера или имена таблиц)
        /// </summary>
        public void MoveCandidates(string source, string target)
        {
            DataTable from = GetTable(source);
            DataTable to = GetTable(target);
            // Both tables must exist and the source must have a checked column; otherwise the call
            // is logged and does nothing.
            if (from == null || to == null || !from.Columns.Contains("checked"))
            {
                ClientLogger.Error(string.Format("Не найдены таблицы переноса строк [{0}, {1}]", source, target));
                return;
            }
            List<DataRow> moved = new List<DataRow>();
            // Checked rows are collected first and moved afterwards, because removing rows while
            // enumerating Rows would break the enumeration. Only "1" or "true" in any case,
            // including a bool's "True", count as checked.
            foreach (DataRow row in from.Rows)
            {
                string check = row["checked"].ToString();
                if (check == "1" || check.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                    moved.Add(row);
            }
            foreach (DataRow row in moved)
            {
                DataRow newRow = to.NewRow();
                foreach (DataColumn column in from.Columns)
                {
                    // Only columns present in both tables are copied, and the checked mark is not
                    // carried over.
                    if (to.Columns.Contains(column.ColumnName) && !column.ColumnName.Equals("checked", StringComparison.InvariantCultureIgnoreCase))
                        newRow[column.ColumnName] = row[column];
                }
                to.Rows.Add(newRow);
                from.Rows.Remove(row);
            }
            // Changes are accepted across the whole document, not only in the two tables.
            m_documentValues.AcceptChanges();
            OnValuesReloaded();
        }

        /// <summary>
        /// Заменяет строки таблицы значений строками table (колонки по именам)
        /// </summary>
        internal void LoadTable(string alias, DataTable table)
        {
            DataTable target = GetTable(alias);
            if (target == null)
                return;
            target.Rows.Clear();
            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = target.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    object converted;
                    // A value is copied only when the column exists here and converts; otherwise
                    // the new row keeps its default.
                    if (target.Columns.Contains(column.ColumnName) && TryConvert(row[column], target.Columns[column.ColumnName].DataType, out converted))
                        newRow[column.ColumnName] = converted;
                }
                target.Rows.Add(newRow);
            }
            // Only the target table's changes are accepted, and subscribers are told to reload.
            target.AcceptChanges();
            OnValuesReloaded();
        }

        #endregion

        #region IManagableObject, ICacheable, IGetable, ILoadResult

        /// <summary>
        /// Локальный документ хранится под именем код#линк
        /// </summary>
        public string GetSaveId()
        {
            // Example: code INV with link -2 gives "INV#-2", the name pattern GetNewLocalLink
            // scans for.
            return string.Format("{0}#{1}", m_schema.ObjectCode, m_link);
        }

        public object LoadCached(object data)
        {
            // Data that is not a DataSet loads as null and returns null. The values are merged
            // only at the next Init.
            m_loadedValues = data as DataSet;
            m_initialized = false;
            return m_loadedValues;
        }

        public bool IsDownloadForced
        {
            get { return false; }
        }

        /// <summary>
        /// Документ сервера не сохраняется в локальных документах при загрузке
        /// </summary>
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
        /// Загружает значения документа с сервиса
        /// </summary>
        public virtual ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(string.Format("Загружаем документ [{0}, {1}] через сервис.", m_schema.ObjectCode, m_link));
            // On a service error the raw result is returned and m_loadedValues keeps its previous
            // content.
            ServerQueryResult res = service.GetDocumentValues(SmartClientSettings.ConnectionString, m_schema.ObjectCode, m_link, false, null);
            if (!res.S)
            {
                ClientLogger.Error(string.Format("Ошибка на сервисе при получении документа [{0}, {1}]. {2}", m_schema.ObjectCode, m_link, res.L));
                return res;
            }
            m_loadedValues = Misc.UnPackData<DataSet>(res.D as byte[]);
            // The unpacked values wait for the next Init, just as cached values do.
            m_initialized = false;
            return ServiceWrapper.GetResultObject(m_loadedValues, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
