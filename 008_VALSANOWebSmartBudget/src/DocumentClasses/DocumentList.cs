/*
 * Keeps a client-side table of documents for one document schema and extends it with check,
 * analytic and local-document columns, plus rows for documents saved as local files. Loading comes
 * either from a cached DataTable (LoadCached) or from the web service (GetFromWebService). Either
 * way the loaded table is copied into a working table, and InitDocumentlist adds the extra columns
 * and merges local documents through AddLocalDocument. Every cell write goes through SetValue,
 * which accepts the change at once and raises Changed; the check helpers work by row index against
 * the view's active coordinate. Further members delete documents locally and on the server,
 * download a primary document file, copy documents into new locally saved documents, refresh a row
 * from save or sign results, and write the working table back to the object cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Row numbers used by every member are positions in the working table m_docListData, and range
    /// checks compare them with GetDocumentsCount. GetDocumentsCount and GetValue throw until
    /// LoadCached or GetFromWebService has set that table.
    /// </summary>
    public class DocumentList : IDocumentList
    {
        #region private fields

        /// <summary>
        /// InitDocumentlist gives the working table this name, and every MultiRowCoord built here
        /// uses it as its table part. SetValue itself checks only the row and field of a
        /// coordinate, not its table name.
        /// </summary>
        public const string TABLE_ALIAS = "doclist_data";
        /// <summary>
        /// Holds the table exactly as loaded, without the extra columns or local rows. It is handed
        /// back to the loader and is the table HasLinkClass queries.
        /// </summary>
        private DataTable m_servDocListTable;
        /// <summary>
        /// The working copy that the view reads and that every setter changes. It holds the extra
        /// columns and the rows added for local documents.
        /// </summary>
        private DataTable m_docListData;
        /// <summary>
        /// Stores "1" or "0" as text. GetCheck treats anything other than "1", including an empty
        /// cell, as unchecked.
        /// </summary>
        public const string CHECKED_COLUMN = "checked";
        public const string ANALITIC_COLUMN = "canalitic";
        /// <summary>
        /// AddLocalDocument writes "1" here, and UpdateListData writes 0 once a saved result has
        /// been applied to the row.
        /// </summary>
        public const string LOCAL_DOC_COLUMN = "local_doc_column";
        public const string LEVELS_COLUMN = "levels";

        /// <summary>
        /// Returned by GetSerializeTypes. It matches the DataTable that LoadCached receives and
        /// that SaveDocumentListToCache writes.
        /// </summary>
        private readonly Type[] m_possibleTypes = new[] { typeof(DataTable) };

        private readonly DocumentListView m_view;
        private readonly IDocumentSchema m_schema;
        /// <summary>
        /// Copied from the schema. It prefixes the cache id built by GetSaveId and the local file
        /// pattern "code#*" searched by GetLocalSavedDocuments.
        /// </summary>
        private readonly string m_objCode = "";

        /// <summary>
        /// Used as a set of local document links; every stored value is an empty string.
        /// GetLocalSavedDocuments replaces it with a new list, AddLocalDocument adds links and
        /// DeleteLocalDocuments removes them.
        /// </summary>
        private SortedList<string, string> m_localDocumentsLinks = new SortedList<string, string>();
        /// <summary>
        /// Starts true. GetPrimaryDocumentsList clears it after a successful service call, and it
        /// is never set back to true inside this class.
        /// </summary>
        private bool m_isCacheable = true;
        #endregion

        #region public properties

        public IDocumentSchema Schema { get { return m_schema; } }

        /// <summary>
        /// The handler's return value becomes the result of SetValue. With no subscriber,
        /// OnDocChanged returns true.
        /// </summary>
        public event ColumnHandler Changed;
        public event EventHandler BeforeRefresh;
        public event EventHandler AfterRefresh;
        public event ColumnHandler AfterAddRow;

        /// <summary>
        /// The first element of Links. The array constructor refuses null or empty arrays, so this
        /// index exists for lists built that way.
        /// </summary>
        public string Link { get { return Links[0]; } }

        /// <summary>
        /// Нужно ли загружать данные с сервера, даже если объект загружен в кэш
        /// </summary>
        public bool IsDownloadForced { get { return false; } }

        /// <summary>
        /// Можно ли хранить объект в кэше объектов.
        /// </summary>
        public bool IsCacheable { get { return m_isCacheable; } set { m_isCacheable = value; } }

        #endregion

        #region ILoadResult members

        public ServerResult LoadResult { get; set; }

        public string[] Links { get; private set; }

        /// <summary>
        /// Set to false at the start of either load path, and to true only after GetFromWebService
        /// has unpacked and initialized the table.
        /// </summary>
        public bool IsFromService { get; private set; }

        #endregion

        #region constructors
        /// <summary>
        /// The schema must not be null, because ObjectCode is read from it. The link itself is not
        /// checked. The controller exists only as a local variable: it receives this list and the
        /// view and is initialized before the constructor returns.
        /// </summary>
        public DocumentList(IDocumentSchema schema, string link)
        {
            Links = new[] { link };
            m_objCode = schema.ObjectCode;

            m_schema = schema;
            m_view = new DocumentListView(this);
            var c = new DocumentListController();
            c.AssignDocList(this, m_view);
            c.Init();

        }

        /// <summary>
        /// Rejects a null or empty link array with ArgumentException before the schema is read.
        /// Otherwise the view and controller are wired exactly as in the single-link constructor.
        /// </summary>
        public DocumentList(IDocumentSchema schema, string[] links)
        {
            Links = new string[0];
            if (links == null || links.Length == 0)
            {
                throw new ArgumentException("links == null || links.Length == 0", "links");
            }
            Links = links;
            m_objCode = schema.ObjectCode;

            m_schema = schema;
            m_view = new DocumentListView(this);
            var c = new DocumentListController();
            c.AssignDocList(this, m_view);
            c.Init();
        }

        #endregion

        #region IDocumentListModel Members

        /// <summary>
        /// Выбрать чекбоксы всех документов
        /// </summary>
        /// <param name="state"> </param>
        public void SetAllChecks(bool state)
        {
            // Calls SetCheck on every row, so one Changed event is raised per row.
            int c = GetDocumentsCount();
            for (int i = 0; i < c; i++)
            {
                SetCheck(i, state);
            }
        }

        /// <summary>
        /// инвертировать выборку документов
        /// </summary>
        public void InverseSelection()
        {
            int c = GetDocumentsCount();
            for (int i = 0; i < c; i++)
            {
                // Each row is read and then rewritten before the next one. Its new state depends
                // only on its own old value, and an empty cell counts as unchecked, so it becomes
                // "1".
                SetCheck(i, !(GetCheck(i)));
            }
        }

        /// <summary>
        /// Выбирает документы от начала списка до текущего документа
        /// </summary>
        public void CheckFromStartTillCurrent()
        {
            // Without an active coordinate in the view nothing changes and no events fire.
            IDataCoordinates active = GetActiveCoord();
            if (active == null || active.IsEmpty())
            {
                return;
            }
            int rowNum = active.GetRowNum();
            // The bound is inclusive. With the cursor on row 3, rows 0, 1, 2 and 3 are checked.
            for (int i = 0; i <= rowNum; i++)
            {
                SetCheck(i, true);
            }
        }

        /// <summary>
        /// Выбирает документы от текущего документа до конца списка
        /// </summary>
        public void CheckFromCurrenttTillEnd()
        {
            IDataCoordinates active = GetActiveCoord();
            if (active == null || active.IsEmpty())
            {
                return;
            }
            int rowNum = active.GetRowNum();
            int c = GetDocumentsCount();
            // Runs from the cursor row inclusive to the last row. With 6 rows and the cursor on
            // row 4, rows 4 and 5 are checked.
            for (int i = rowNum; i < c; i++)
            {
                SetCheck(i, true);
            }
        }


        /// <summary>
        /// Выбирает документы между последнего выделенного документа и документа на котором стоит курсор
        /// </summary>
        public void CheckBeetweenSelected()
        {
            // Checks the rows between the nearest checked rows above and below the cursor.
            // Example: 6 rows, rows 1 and 4 checked, cursor on row 3. The backward scan stops at
            // 1, the forward scan stops at 4, and rows 1 to 3 are checked. If nothing is checked
            // below the cursor, the range runs to the end of the list.
            IDataCoordinates active = GetActiveCoord();
            if (active == null || active.IsEmpty())
            {
                return;
            }
            int rowNum = active.GetRowNum();
            int count = 0;
            // The backward scan starts at the cursor row and stops before row 0. If it finds no
            // checked row, the start stays at 0.
            for (int i = rowNum; i > 0; i--)
            {
                if (GetCheck(i))
                {
                    count = i;
                    break;
                }
            }
            int c = GetDocumentsCount();
            int endCount = c;
            // The forward scan also starts at the cursor row. If the cursor row is itself checked,
            // both scans stop there and the range below is empty.
            for (int i = rowNum; i < c; i++)
            {
                if (GetCheck(i))
                {
                    endCount = i;
                    break;
                }
            }

            // The range is half-open: endCount itself is not written.
            for (int i = count; i < endCount; i++)
            {
                SetCheck(i, true);
            }
        }


        /// <summary>
        /// Добавление локально сохраненного документа в список документов
        /// </summary>
        /// <param name="doc"></param>
        public virtual void AddLocalDocument(IDocument doc)
        {

            if (doc == null)
            {
                // A null document is rejected before any row is looked up or added.
                throw new ArgumentNullException("doc", "Невозможно добавить документ == null в список документов");
            }
            // The lookup compares the link with the schema's CloseCode column, ignoring case, and
            // returns -1 when the link is absent.
            int currentLinkRow = GetLinkRow(doc.Link);
            // When the link is absent from the list, a document held in the object cache is added
            // only if its link starts with "-". Uncached documents are always added, and documents
            // already in the list are updated in place.
            if (currentLinkRow < 0 && ObjectManager.IsCached(doc) && !doc.Link.StartsWith("-"))
            {
                return;
            }
            // The row number is -1 at this point for a new document and is set once the row
            // exists.
            var coord = new MultiRowCoord(TABLE_ALIAS, "", currentLinkRow);
            if (currentLinkRow < 0)
            {
                AddRow();

                // AddRow appends, so the new row is the last one: with 10 rows it gets index 10
                // and the count becomes 11. AfterAddRow fires before any values are written.
                coord.RowNum = GetDocumentsCount() - 1;
                OnAddRow(coord);
            }

            // Values are keyed by the schema's FieldData names. Only names that exist as list
            // columns are written, and each write raises Changed.
            Dictionary<string, object> values = GetDocumentListValues(doc);
            foreach (var row in values)
            {
                coord.Field = row.Key;
                if (HasColumn(coord.Field))
                {

                    SetValue(coord, row.Value);
                }
            }
            // After the copied values, the row is marked local and unchecked, and the document
            // link is written into the CloseCode column. GetLinkRow later finds the row through
            // that column.
            coord.Field = LOCAL_DOC_COLUMN;
            SetValue(coord, "1");
            SetCheck(coord.RowNum, false);
            coord.Field = Schema.CloseCode;
            SetValue(coord, doc.Link);
            // Each link is recorded once, even when the same document is added again.
            if (!m_localDocumentsLinks.ContainsKey(doc.Link))
            {
                m_localDocumentsLinks.Add(doc.Link, "");
            }
        }
        #endregion

        #region IDocumentList members

        public Type[] GetSerializeTypes()
        {
            return m_possibleTypes;
        }

        public virtual string GetSaveId()
        {
            // Example: the object code "ORDERS" gives the id "ORDERS_list".
            return String.Format("{0}_list", m_objCode);
        }

        public object LoadCached(object data)
        {
            // A null argument throws. A value that is not a DataTable fails at the cast below.
            if (data == null)
            {
                throw new ArgumentNullException("data", "Не инициализированы данные.");
            }
            IsFromService = false;
            m_servDocListTable = (DataTable)data;
            // The caller gets back the unmodified loaded table, so the extra columns and local
            // rows added to the copy are not part of the returned object.
            m_docListData = m_servDocListTable.Copy();
            return InitDocumentlist() ? m_servDocListTable : null;
        }

        /// <summary>
        /// Получить данные с сервера
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(String.Format("Пытаемся загрузить список документов [{0},{1}]  через сервис.", m_objCode, Link));
            try
            {
                // Cleared before the call so that a failed or throwing load leaves it false.
                IsFromService = false;
                ServerResult sr;
                // Primary document schemas go through GetPrimaryDocumentsList with every link.
                // Other schemas pass only the first link to GetDocumentsList.
                if (m_schema is PrimaryDocumentSchema)
                {
                    sr = GetPrimaryDocumentsList(service);
                }
                else
                {
                    sr = service.GetDocumentsList(SmartClientSettings.ConnectionString, Link);
                }
                // When the service reports failure, the result is returned after logging and
                // neither table is touched.
                if (!sr.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении списка документов. {0}", sr.L));
                    return sr;
                }
                // Assumes a successful result is a ServerQueryResult. Its byte payload is unpacked
                // into a DataTable, and the caller receives that table in place of the bytes.
                var r = (ServerQueryResult)sr;
                m_servDocListTable = Misc.UnPackData<DataTable>(r.D as byte[]);
                m_docListData = m_servDocListTable.Copy();
                r.D = m_servDocListTable;
                // The S flag of the returned result is overwritten with the outcome of
                // InitDocumentlist.
                r.S = InitDocumentlist();
                IsFromService = true;
                return r;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при получении списка документов через сервис. ", ex);
                // Unlike DeleteDocumentsFromServer, exceptions here are logged and rethrown rather
                // than turned into a result object.
                throw;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// инициализировать список документов после загрузки данных
        /// </summary>
        /// <returns></returns>
        private bool InitDocumentlist()
        {
            // The columns must be added before local documents are merged, because
            // AddLocalDocument writes the local and check columns and SetValue rejects columns
            // that do not exist.
            InitColumns();
            m_docListData.TableName = TABLE_ALIAS;
            GetLocalSavedDocuments();
            return true;
        }


        /// <summary>
        /// Инициализация дополнительных колонок данных
        /// </summary>
        private void InitColumns()
        {
            // Columns that already exist are left alone, so a table saved by
            // SaveDocumentListToCache, which already has them, passes through unchanged. New
            // columns are created with only a name, which gives them the default string type.
            if (!m_docListData.Columns.Contains(CHECKED_COLUMN))
            {
                m_docListData.Columns.Add(CHECKED_COLUMN);
            }
            if (!m_docListData.Columns.Contains(ANALITIC_COLUMN))
            {
                m_docListData.Columns.Add(ANALITIC_COLUMN);
            }
            if (!m_docListData.Columns.Contains(LOCAL_DOC_COLUMN))
            {
                m_docListData.Columns.Add(LOCAL_DOC_COLUMN);
            }
        }

        private IDataCoordinates GetActiveCoord()
        {
            // The active row comes from the view, so the range-check helpers depend on the cursor
            // position there.
            return m_view.GetActiveCoord();
        }

        /// <summary>
        /// Получение всех сохраненных локально документов
        /// </summary>
        private void GetLocalSavedDocuments()
        {
            // Without the local documents directory the method returns before resetting
            // m_localDocumentsLinks.
            if (!Directory.Exists(Mapper.LocalDocsPath))
            {
                return;
            }
            ClientLogger.Debug(String.Format("Получаем локальные документы [{0}]", m_objCode));
            // Local files are named "<object code>#<link>.<extension>", and only files for this
            // object code are matched.
            string[] localDocs = Directory.GetFiles(Mapper.LocalDocsPath, m_objCode + "#*");
            m_localDocumentsLinks = new SortedList<string, string>();
            bool restoreValue = false;
            // When ForceDates is on, DateManager data is fetched once and the flag is switched off
            // while local documents load. It is switched back on after the loop.
            if (SmartClientSettings.ForceDates)
            {
                DateManager dmanager = DateManager.GetDateManager();
                dmanager.GetData();
                restoreValue = true;
                SmartClientSettings.ForceDates = false;
            }

            foreach (string docFile in localDocs)
            {
                // The link is the text after the first '#' up to the first '.'. For example
                // "ORD#-15.dat" yields "-15".
                string strLink = docFile.Substring(docFile.IndexOf('#') + 1);
                strLink = strLink.Split('.')[0];

                try
                {
                    ClientLogger.Debug(String.Format("Загружаем документ [{0}]", strLink));

                    // Each file becomes a Document loaded from the object cache. A file whose
                    // cached data does not load is skipped. Otherwise the document is initialized,
                    // filled and merged into the list.
                    var doc = new Document(m_schema, strLink, this);
                    if (ObjectManager.LoadCached(doc) == null)
                    {
                        // A file whose cached data cannot be loaded is skipped; the remaining
                        // files are still added and the ForceDates restore below still runs.
                        continue;
                    }
                    doc.Init();
                    doc.FillDocument();
                    AddLocalDocument(doc);

                    ClientLogger.Debug(String.Format("Загрузили и добавили документ [{0}] в список", strLink));
                }
                catch (Exception ex)
                {
                    // A failure on one file is logged and shown in a message box, and the loop
                    // goes on with the remaining files.
                    ClientLogger.Error(String.Format("Ошибка загрузки документа [{0}] в список", strLink));
                    MessageBox.Show("Ошибка загрузки данных документа.\r\n" + ex.Message);
                }
            }

            if (restoreValue)
            {
                SmartClientSettings.ForceDates = true;
            }

            ClientLogger.Debug("Получили локальные документы.");
        }

        /// <summary>
        /// Получение набора значений для вставки в строку списка документов из документа
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private static Dictionary<string, object> GetDocumentListValues(IDocBase document)
        {
            // Reads the document's values for every DocListColumns entry that has FieldData,
            // returning them keyed by FieldData. Columns with neither a matching FieldData field
            // nor a matching ControlSourceEdit field in the document are left out.
            var result = new Dictionary<string, object>();
            // A column with an empty alias falls back to the alias the schema resolves for "1".
            string aliasTmpl = document.Schema.ResolveAlias("1");

            foreach (ColumnDescription column in document.Schema.DocListColumns)
            {
                string alias = column.Alias;
                if (alias.IsStringEmpty())
                {
                    alias = aliasTmpl;
                }
                string fieldName = column.FieldData;
                if (fieldName.IsStringEmpty())
                {
                    continue;
                }
                var coord = new DataCoordinates(alias, column.FieldData);
                if (!document.HasColumn(coord))
                {
                    // The first fallback: when the document lacks the FieldData field, the
                    // ControlSourceEdit field is tried under the same alias.
                    coord.Field = column.ControlSourceEdit;
                    if (!document.HasColumn(coord))
                    {
                        continue;
                    }
                }
                // When two columns share a FieldData name, the first column read wins.
                if (!result.ContainsKey(column.FieldData))
                {
                    result.Add(column.FieldData, document.GetValue(coord));
                }
            }
            return result;
        }

        /// <summary>
        /// возвращает признак наличия поля с указанным названием в таблице
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool HasColumn(string field)
        {
            // DataColumnCollection.IndexOf returns -1 for a missing name, which maps to false.
            return m_docListData.Columns.IndexOf(field) >= 0;
        }

        /// <summary>
        /// Добавить новую строку в список
        /// </summary>
        private void AddRow()
        {
            // The new row is empty, and AcceptChanges leaves the table without pending row
            // changes, the same as after each SetValue.
            DataRow row = m_docListData.NewRow();
            m_docListData.Rows.Add(row);
            m_docListData.AcceptChanges();
        }

        /// <summary>
        /// Возвращает номер строки списка документов с данным линком
        /// Если линк не сущурствует - возвращает -1
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        private int GetLinkRow(string link)
        {
            // A linear scan that returns the first row whose CloseCode cell matches ignoring case.
            // Empty cells are skipped, so an empty link never matches.
            int rowNum = -1;
            int c = GetDocumentsCount();
            for (int i = 0; i < c; i++)
            {
                string rowLink = GetText(Schema.CloseCode, i);
                if (!String.IsNullOrEmpty(rowLink) && link.Equals(rowLink, StringComparison.InvariantCultureIgnoreCase))
                {
                    rowNum = i;
                    break;
                }
            }
            return rowNum;
        }

        /// <summary>
        /// Возвращает значение чек бокса документа выбранного по номеру в списке
        /// </summary>
        /// <param name="rowNum">Номер строки данных в списке</param>
        /// <returns>true - установлена галочка, false - галочка не установлена</returns>
        private bool GetCheck(int rowNum)
        {
            // Only the upper bound is checked here. A negative row reaches GetValue, which returns
            // null, so GetText gives "" and the result is false.
            if (rowNum >= GetDocumentsCount())
            {
                throw new ArgumentException("Указан неверный номер ряда");
            }
            return GetText(CHECKED_COLUMN, rowNum).Equals("1");
        }

        /// <summary>
        /// Установка/снятие галочки документа выбранного по номеру в списке
        /// </summary>
        /// <param name="rowNum">Номер строки списка данных</param>
        /// <param name="state">true - установлена галочка, false - галочка не установлена</param>
        public void SetCheck(int rowNum, bool state)
        {

            // Rows at or past the end are ignored without an event.
            if (rowNum >= GetDocumentsCount())
            {
                return;
            }
            var coord = new MultiRowCoord(TABLE_ALIAS, CHECKED_COLUMN, rowNum);
            SetValue(coord, state ? "1" : "0");
        }

        /// <summary>
        /// Устанавливает значение в таблице
        /// </summary>
        /// <param name="coord">координата данных. Длязаполнения имени таблицы использовать <code>TABLE_ALIAS</code></param>
        /// <param name="value"></param>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            // Returns false after logging when the row is past the end or the field is not a list
            // column. Otherwise the cell is written, a null value is stored as DBNull, changes are
            // accepted, and the Changed handler's result is returned.
            int rowNum = coord.GetRowNum();
            if (rowNum >= GetDocumentsCount())
            {
                ClientLogger.Error("Номер ряда " + rowNum + " больше числа документов " + GetDocumentsCount() + ".");
                return false;
            }
            if (!HasColumn(coord.Field))
            {
                ClientLogger.Error("Колонка " + coord.Field + " не найдена в списке.");
                return false;
            }
            m_docListData.Rows[rowNum][coord.Field] = (value == null) ? DBNull.Value : value;
            m_docListData.AcceptChanges();
            return OnDocChanged(coord, value);
        }

        private void OnBeforeRefresh()
        {
            if (BeforeRefresh != null)
            {
                // Both refresh events are raised with a null sender and empty arguments.
                BeforeRefresh(null, EventArgs.Empty);
            }
        }

        private void OnRefresh()
        {
            if (AfterRefresh != null)
            {
                AfterRefresh(null, EventArgs.Empty);
            }
        }

        private void OnAddRow(IDataCoordinates coord)
        {
            if (AfterAddRow != null)
            {
                // The coordinate of the new row is passed as the first argument and an empty
                // string as the value.
                AfterAddRow(coord, "");
            }
        }

        private bool OnDocChanged(IDataCoordinates coord, object value)
        {
            if (Changed != null)
            {
                return Changed(coord, value);

            }
            return true;
        }

        /// <summary>
        /// Выдает значение поля для документа выбранного по номеру в списке
        /// </summary>
        /// <param name="field">Поле запроса</param>
        /// <param name="docNum">Номер строки данных в списке</param>
        /// <returns></returns>
        public object GetValue(string field, int docNum)
        {
            if (m_docListData == null)
            {
                // Calling this before any load throws. A row outside the table returns null, and a
                // DBNull cell is also returned as null.
                throw new NullReferenceException("Не инициализирован список документов");
            }
            if (docNum < 0 || docNum >= GetDocumentsCount())
            {
                return null;
            }
            object result = m_docListData.Rows[docNum][field];
            return result != DBNull.Value ? result : null;
        }

        /// <summary>
        /// Выдает строковое значение поля для документа выбранного по номеру в списке
        /// </summary>
        /// <param name="field"></param>
        /// <param name="docNum"></param>
        /// <returns></returns>
        public string GetText(string field, int docNum)
        {
            object obj = GetValue(field, docNum);
            // Null and empty values both come back as "", so callers can compare the result
            // without a null check.
            return (!obj.IsStringEmpty()) ? obj.ToString() : "";
        }

        /// <summary>
        /// Выдает копию внутренней таблицы списка документов
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTableCopy()
        {
            // Returns a full copy, so changes made by the caller do not reach the list.
            return m_docListData.Copy();
        }
        /// <summary>
        /// Выдает число документов в списке для отображения
        /// </summary>
        /// <returns></returns>
        public int GetDocumentsCount()
        {
            if (m_docListData == null)
            {
                throw new NullReferenceException("Не инициализирован список документов");
            }
            return m_docListData.Rows.Count;
        }

        public void Draw(Control container)
        {
            // The view is initialized again on every call before it draws into the given
            // container.
            m_view.Init();
            m_view.Draw(container);
        }

        /// <summary>
        /// Возвращает линк в указанном ряду
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public string GetRowLink(int rowIndex)
        {
            // Returns "" for any row outside the table instead of throwing.
            return rowIndex < 0 || rowIndex >= GetDocumentsCount() ? "" : GetText(Schema.CloseCode, rowIndex);
        }

        /// <summary>
        /// получить список первичных документов, фактически связь вернет все доступные связи для данной организации и подразделения
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        private ServerResult GetPrimaryDocumentsList(KSSmartService service)
        {
            // Sends every link in Links. On success the list is marked as not cacheable; on
            // failure only the service message is logged.
            ServerQueryResult sr = service.GetPrimaryDocumentsList(SmartClientSettings.ConnectionString, Links);
            if (sr.S)
            {
                IsCacheable = false;
            }
            else
            {
                ClientLogger.Error(string.Format("Ошибка получения списка первичных документов на сервисе.{0}", sr.L));
            }
            return sr;
        }

        /// <summary>
        /// выдает в строковом представлении все линки, в списке документов, перечисленные через ","
        /// </summary>
        /// <returns></returns>
        public string GetAllLinks()
        {
            // Returns null for an empty list, otherwise the row links joined by commas. Rows with
            // empty links leave empty entries: "5", "", "7" gives "5,,7". TrimEnd removes every
            // trailing comma, so "5", "" gives "5".
            var sb = new StringBuilder("");
            int rowCount = GetDocumentsCount();
            if (rowCount < 1)
            {
                return null;
            }
            int i;
            for (i = 0; i < rowCount; i++)
            {
                sb.Append(String.Format("{0},", GetRowLink(i)));
            }
            return sb.ToString().TrimEnd(',');
        }

        /// <summary>
        /// проверяет есть ли в списке документов документы имеющие связь с документом на который ссылается линк
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        public bool HasLinkClass(string link)
        {
            if (link.IsStringEmpty())
            {
                return false;
            }
            // Queries the table as loaded, not the working copy, so rows added for local documents
            // are never matched.
            DataRow[] result = m_servDocListTable.Select(String.Format("LINK_CLASS = '{0}'", link));
            return result.Length != 0;
        }

        /// <summary>
        /// Создает копию документа по указанному линку
        /// </summary>
        /// <param name="link">Линк документа для копирования</param>
        /// <param name="linkPrevDocument">True - копия в связи, False - копия не в связи</param>
        /// <returns></returns>
        public Document CopyDocument(string link, bool linkPrevDocument)
        {
            // Only documents that are present in the list can be copied. The method returns null
            // when the link is missing or when MakeCopy reports failure.
            int currentLinkRow = GetLinkRow(link);
            if (currentLinkRow < 0)
            {
                ClientLogger.Error("Невозможно создать копию документа отсутствующего в списке документов");
                return null;
            }

            var doc = new Document(Schema, link, this);
            return doc.MakeCopy(linkPrevDocument) ? doc : null;

        }

        public void RefreshAsync(bool forceServer)
        {
            // When no manager can be prepared nothing happens and neither refresh event fires.
            // Otherwise ForceDownload follows the argument, loading starts, BeforeRefresh is
            // raised, and AfterRefresh is raised through RefreshComplete when the manager reports
            // Loaded.
            var mgr = ObjectManager.PrepareManager(this);
            if (mgr == null)
            {
                return;
            }
            mgr.ForceDownload = forceServer;
            mgr.LoadAsync();
            OnBeforeRefresh();
            mgr.Loaded += RefreshComplete;
        }

        private void RefreshComplete(ILoadResult managedObject, object data)
        {
            OnRefresh();
        }

        public void DeleteLocalDocuments(string[] links, out string[] deleteFromServer, out bool hasDeleted)
        {
            if (links == null)
            {
                throw new ArgumentNullException("links", "Не проинициализирован список линков удаляемых документов");
            }
            ClientLogger.Debug("Удаляем локальные документы");
            // The server list starts with whatever Utils.FilterNegativeLinks returns for the given
            // links. The loop below drops any link whose cache deletion fails.
            var result = new List<string>();
            string[] serverLinks = Utils.FilterNegativeLinks(links);
            if (serverLinks != null)
            {
                result.InsertRange(0, serverLinks);
            }
            int cnt = 0;
            foreach (string strLink in links)
            {
                var doc = new Document(Schema, strLink, this);
                // Only cached documents are removed from the cache. Each success counts toward
                // hasDeleted and removes the link from the local set.
                if (doc.IsCached)
                {
                    try
                    {
                        doc = new Document(Schema, strLink, this);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка при создании документа", ex);
                        continue;
                    }
                    if (ObjectManager.DeleteFromCache(doc))
                    {
                        cnt++;
                        if (m_localDocumentsLinks.ContainsKey(strLink))
                        {
                            m_localDocumentsLinks.Remove(strLink);
                        }
                    }
                    else
                    {
                        result.Remove(strLink);
                    }
                }
                else if (strLink.StartsWith("-"))
                {
                    ClientLogger.Error(String.Format("Документ имеющий отрицательный линк {0} не закэширован", strLink));
                }
            }
            // hasDeleted is true when at least one cache deletion succeeded, and deleteFromServer
            // carries the remaining server links.
            hasDeleted = (cnt > 0);
            deleteFromServer = result.ToArray();
        }

        public ServerResult DeleteDocumentsFromServer(string[] links)
        {
            if (links == null)
            {
                throw new ArgumentNullException("links", "Не проинициализирован список линков удаляемых документов");
            }
            ClientLogger.Debug(String.Format("Удаляем документы {0} для {1} с сервера", String.Join(",", links), Schema.ObjectCode));

            try
            {
                // When no service can be obtained, its failed result is returned as is.
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                {
                    return gsr;
                }
                ServerResult r;
                // Primary document schemas send the links joined by commas to
                // RemovePrimaryDocuments. Other schemas send the link array together with the
                // schema's RemoveObjectMethodSQL.
                if (Schema is PrimaryDocumentSchema)
                {
                    r = gsr.Service.RemovePrimaryDocuments(SmartClientSettings.ConnectionString, Schema.ObjectLink, String.Join(",", links));
                }
                else
                {
                    r = gsr.Service.DeleteDocuments(SmartClientSettings.ConnectionString, Schema.ObjectLink, links, Schema.RemoveObjectMethodSQL);
                }
                var qr = r as ServerQueryResult;
                // When the result is a query result with a payload, the payload bytes are unpacked
                // into a string before returning.
                if (qr != null && qr.D != null)
                {
                    qr.D = Misc.UnPackData<string>(qr.D as byte[]);
                }
                if (r.S)
                {
                    ClientLogger.Debug("Сервисная функция удаления документов выполнена успешно");
                }
                else
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при удалении документов. {0}", r.L));
                }
                return r;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при удалении документов с сервера. ", ex);
                // Exceptions are logged and turned into a result object instead of propagating.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Загрузка первичного документа с сервиса
        /// </summary>
        /// <param name="fileData">Данные файла первичного документа. [0] - имя файла, [1] - путь и имя файла(локальный), куда нужно сохранить данные</param>
        /// <returns></returns>
        public static ServerResult LoadPrimaryDocument(string[] fileData)
        {
            // An empty file name returns a failed result without contacting the service.
            // fileData[1] is read only inside the try, so an array with a single element ends up
            // as a failed result through the catch.
            if (fileData[0].IsStringEmpty())
            {
                return ServiceWrapper.GetResultObject(null, false, "Не задано имя файла первичного документа", "Не задано имя файла первичного документа");
            }
            ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!gsr.S)
            {
                return gsr;
            }
            ServerQueryResult sr = gsr.Service.GetPrimaryDocument(SmartClientSettings.ConnectionString, fileData[0], SmartClientSettings.CompressPrimary);
            if (!sr.S)
            {
                ClientLogger.Error("Ошибка получения первичного документа на сервисе: " + sr.L);
                return sr;
            }
            FileStream stream = null;
            try
            {
                // Utils.GetUniqueFileName picks the local path from fileData[1]. The downloaded
                // bytes are decompressed when CompressPrimary is set, written to that path, and
                // the path replaces the payload of the returned result.
                string locFile = Utils.GetUniqueFileName(fileData[1]);
                stream = new FileStream(locFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                var data = (byte[])sr.D;
                if (SmartClientSettings.CompressPrimary)
                {
                    data = KSZipHandler.Decompress(data);
                }
                stream.Write(data, 0, data.Length);
                sr.D = locFile;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка при записи файла {0}", fileData[0]), ex);
                // A write error turns the result into the object built by GetResultObject, cast
                // back to ServerQueryResult.
                sr = (ServerQueryResult)ServiceWrapper.GetResultObject(null, ex);
            }
            finally
            {
                // The stream is closed both on success and after a failed write.
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return sr;
        }

        public void CopyBoToPp(string[] links)
        {
            // For each link, builds a new document of this schema from the listed document, copies
            // a fixed set of fields, fills bank fields from the account dictionary, and saves the
            // new document locally.
            var schemaPp = new DocumentSchema("DOCUMENTS_T0401002");
            ObjectManager mgr = ObjectManager.PrepareManager(schemaPp);
            if (mgr == null)
            {
                ClientLogger.Error("Не удалось получить менеджер объектов для схемы ПП.");
                return;
            }

            // The target schema's data and the account dictionary, with its download forced, are
            // loaded once before the loop.
            mgr.Load();
            var dictAccCorr = Dictionary.PrepareDictionary("DICTIONARY_ACCOUNT_CORR_OFK", "");
            mgr = ObjectManager.PrepareManager(dictAccCorr);
            if (mgr == null)
            {
                ClientLogger.Error("Не удалось получить справочник счетов.");
                return;
            }
            mgr.ForceDownload = true;
            mgr.Load();

            foreach (string link in links)
            {
                Document docBo = new Document(Schema, link, this);
                // Source documents that are neither cached nor on the server are not loaded, but a
                // target document is still built from them.
                if (docBo.IsCached || docBo.IsServerDocument)
                {
                    // Records whether the source was cached before loading, so a document loaded
                    // only for this copy is removed from the cache again afterwards.
                    var preCached = docBo.IsCached;
                    mgr = ObjectManager.PrepareManager(docBo);
                    if (mgr == null)
                    {
                        ClientLogger.Error("Не удалось получить менеджер объектов.");
                        // A failed manager or load stops the whole loop. Documents copied before
                        // that point have already been saved locally.
                        break; ;
                    }
                    if (mgr.Load() == null)
                    {
                        break;
                    }

                    docBo.FillDocument();
                    if (!preCached)
                    {
                        ObjectManager.DeleteFromCache(docBo);
                    }
                }
                Document docPp = new Document(schemaPp, "0", null);
                docPp.Init();

                // The two alias lists are paired by position, so the nth source field goes to the
                // nth target field. The final entries map the source LINK field to the target
                // LINK_BO field.
                var aliases = docBo.GetCallAliases("1.CACCOUNT1, 1.ACCOUNT1, 1.CORR1_N, 1.CORR1, 1.BACCOUNT, 1.BCORR, 1.CACCOUNT2, 1.ACCOUNT2, 1.CCORR2, 1.CORR2_N, 1.CORR2, 2.NUM_BO, 2.dep, 2.div, 2.tgt, 2.exp, 2.item, 2.add_bk, 2.lcl, 2.cdep, 2.cdiv, 2.ctgt, 2.cexp, 2.citem, 2.cadd_bk, 2.clcl, LINK");
                var aliases2 = docPp.GetCallAliases("1.CACCOUNT1, 1.ACCOUNT1, 1.CORR1_N, 1.CORR1, 1.BACCOUNT, 1.BCORR, 1.CACCOUNT2, 1.ACCOUNT2, 1.CCORR2, 1.CORR2_N, 1.CORR2, 2.NUM_BO, 2.dep, 2.div, 2.tgt, 2.exp, 2.item, 2.add_bk, 2.lcl, 2.cdep, 2.cdiv, 2.ctgt, 2.cexp, 2.citem, 2.cadd_bk, 2.clcl, LINK_BO");
                for (int i = 0; i < aliases.Length; i++)
                {
                    // Every source row is copied. When the target section has fewer rows than the
                    // source, a row is added first, so a source section with 3 rows produces 3
                    // target rows.
                    for (int j = 0; j < docBo.GetRowCount(aliases[i][0]); j++)
                    {
                        var coord = new MultiRowCoord(aliases[i][0], aliases[i][1], j);
                        var coord2 = new MultiRowCoord(aliases2[i][0], aliases2[i][1], j);
                        if (j >= docPp.GetRowCount(aliases2[i][0]))
                        {
                            docPp.AddRow(coord2);
                        }
                        docPp.SetValue(coord2, docBo.GetValue(coord));
                    }
                }

                aliases = docBo.GetCallAliases("1.CACCOUNT1, 1.CORR1");
                //получаем данные корр. счета
                string account = docBo.GetText(new DataCoordinates(aliases[0][0], aliases[0][1]));
                string corr = docBo.GetText(new DataCoordinates(aliases[1][0], aliases[1][1]));
                // The dictionary lookup runs only when both account and corr values are non-empty.
                // It filters the dictionary on those values.
                if (!account.IsStringEmpty() && !corr.IsStringEmpty())
                {
                    dictAccCorr.Filtered = false;
                    dictAccCorr.CallParams.ConditionClient = new ParamRecord("", String.Format("CACCOUNT = {0} and CORR = {1}", account, corr), "");
                    dictAccCorr.Filtered = true;
                    dictAccCorr.CallParams.DictionaryFields = "caccext,cbank,bank_name,ks,ccorr,cppu,CSUMKIND";
                    dictAccCorr.CallParams.ColumnsFields = "1.XCACCOUNT2, 1.BIC2, 1.BANK_N2, 1.KS2, 1.CCORR2, 1.CPP2,1.CSUMKIND2";
                    // After a successful Prepare, dictionary Values are taken by position and
                    // written to the target fields listed in ColumnsFields.
                    if (dictAccCorr.Prepare())
                    {
                        aliases2 = docPp.GetCallAliases(dictAccCorr.CallParams.ColumnsFields);
                        for (int j = 0; j < aliases2.Length; j++)
                        {
                            var field2 = new DataCoordinates(aliases2[j][0], aliases2[j][1]);
                            docPp.SetValue(field2, dictAccCorr.Values[j]);
                        }
                    }
                }
                aliases = docBo.GetCallAliases("1.CACCOUNT2,1.CORR2");
                //получаем данные корр. счета
                account = docBo.GetText(new DataCoordinates(aliases[0][0], aliases[0][1]));
                corr = docBo.GetText(new DataCoordinates(aliases[1][0], aliases[1][1]));
                // The same dictionary lookup is repeated for the second account and corr pair,
                // writing into the same target fields.
                if (!account.IsStringEmpty() && !corr.IsStringEmpty())
                {
                    dictAccCorr.Filtered = false;
                    dictAccCorr.CallParams.ConditionClient = new ParamRecord("", String.Format("CACCOUNT = {0} and CORR = {1}", account, corr), "");
                    dictAccCorr.Filtered = true;
                    dictAccCorr.CallParams.DictionaryFields = "caccext,cbank,bank_name,ks,ccorr,cppu,CSUMKIND";
                    dictAccCorr.CallParams.ColumnsFields = "1.XCACCOUNT2, 1.BIC2, 1.BANK_N2, 1.KS2, 1.CCORR2, 1.CPP2,1.CSUMKIND2";
                    if (dictAccCorr.Prepare())
                    {
                        aliases2 = docPp.GetCallAliases(dictAccCorr.CallParams.ColumnsFields);
                        for (int j = 0; j < aliases2.Length; j++)
                        {
                            var field2 = new DataCoordinates(aliases2[j][0], aliases2[j][1]);
                            docPp.SetValue(field2, dictAccCorr.Values[j]);
                        }
                    }
                }
                // Required-field checks are switched off so that the new document can be saved
                // locally even when fields are incomplete.
                docPp.CheckRequiredFields = false;
                docPp.SaveToLocal();
            }


        }

        public ServerResult MoveDS(string argument, string link)
        {
            // A null argument becomes empty and single quotes are doubled. The link is kept only
            // if it parses as an integer; otherwise NULL is sent. Example: argument "a'b" and link
            // "42" give "@cMode = 'a''b', @nLink = 42", while link "x" gives "@nLink = NULL".
            string safeArgument = (argument ?? "").Replace("'", "''");
            long linkValue;
            string safeLink = long.TryParse(link, NumberStyles.Integer, CultureInfo.InvariantCulture, out linkValue)
                ? linkValue.ToString(CultureInfo.InvariantCulture)
                : "NULL";
            return CommonUtils.GetDataSet("dbo.SET_GET_PRIMARY_IMAGE @cMode = '" + safeArgument + "', @nLink = " + safeLink);
        }

        /// <summary>
        /// Обновление данных строки списка документов сохраненными данными
        /// </summary>
        /// <param name="link">Линк документа, строку которого нужно обновить</param>
        /// <param name="result">Результат сохранения документа</param>
        /// <param name="signRes">Результат подписания документа</param>
        /// <returns></returns>
        public bool UpdateListData(string link, SaveDocumentResult result, SignDocumentResult signRes)
        {
            try
            {
                DataTable data = null;
                // A table from the sign result is used first. The save result's table is used only
                // when the sign result gives none.
                if (signRes != null)
                {
                    if (signRes.D != null)
                    {
                        data = signRes.D as DataTable;
                    }
                }
                if (data == null && result != null)
                {
                    if (result.D != null)
                    {
                        data = result.D as DataTable;
                    }
                }
                // Returns false when no table is found, when the table has no rows, or when the
                // link is not in the list.
                if (data == null || data.Rows.Count == 0)
                {
                    return false;
                }
                int currentLinkRow = GetLinkRow(link);
                if (currentLinkRow < 0)
                {
                    ClientLogger.Error(String.Format("Ошибка обновления строки списка документов. Ряд с линком {0} не найден.", link));
                    return false;
                }
                var coord = new MultiRowCoord(TABLE_ALIAS, "", currentLinkRow);
                // Only the first row of the result table is used, and only for columns that also
                // exist in the list. Each write raises Changed.
                foreach (DataColumn column in data.Columns)
                {
                    coord.Field = column.ColumnName;
                    if (HasColumn(coord.Field))
                    {

                        SetValue(coord, data.Rows[0][column]);
                    }
                }
                // Clearing the local flag marks the row as holding saved data.
                coord.Field = LOCAL_DOC_COLUMN;
                SetValue(coord, 0);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false.
                ClientLogger.Error("Ошибка обновления строки списка документов сохраненными данными. ", ex);
                return false;
            }
        }

        /// <summary>
        /// Сохранить обновленный список документов в кэш объектов
        /// </summary>
        /// <returns></returns>
        public bool SaveDocumentListToCache()
        {
            // A manager must be available before anything is saved; without one the method returns
            // false.
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null)
            {
                ClientLogger.Error("Не удалось сохранить обновленный список документов в кэш. manager == null");
                return false;
            }
            try
            {
                // Saves the working table, including the extra columns and local rows. InitColumns
                // accepts such a table if it is loaded again.
                ObjectManager.SaveAsObjectCache(this, m_docListData);
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения модифицированного списка в кэш. ", ex);
                return false;
            }
        }

        #endregion
    }
}
