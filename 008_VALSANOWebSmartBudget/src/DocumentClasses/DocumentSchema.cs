/*
 * Holds the description of an object type: its properties, card fields, card containers (grids and
 * tabs), list columns, column order, empty value tables and the mapping from table numbers to
 * table names. All of it is built in InitModel from an ObjectSchema. That ObjectSchema comes
 * either from the service through GetFromWebService, which unpacks and converts it, or from the
 * cache through LoadCached; GetSaveId gives the cache key. Until InitModel succeeds, the
 * properties return their initial empty values, and DocumentValues and TableSchemas stay null.
 * GetEmptySchema builds an instance from a blank ObjectSchema and marks it as not cacheable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема (модель) типа документа, справочника или объекта: свойства, поля карточки, таблицы и
    /// закладки карточки, колонки списка, таблицы значений документа. Загружается через
    /// ObjectManager с сервиса (GetSchema: упакованный SchemaTransferObject) и хранится в кэше
    /// схем (schema_код).
    /// </summary>
    public class DocumentSchema : IDocumentSchema, IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Константы

        /// <summary>
        /// Property codes looked up in the dictionary filled from the first row of
        /// ObjectProperties; a code that is not there reads as an empty string.
        /// </summary>
        private const string PROPERTY_CLOSE_CODE = "CLOSE_CODE";
        private const string PROPERTY_SELECT_RECORDS = "SELECT_RECORDS_METHOD_SQL";
        private const string PROPERTY_REMOVE_OBJECT = "REMOVE_OBJECT_METHOD_SQL";

        /// <summary>
        /// Таблицы описания полей (ObjectFields) по порядку: поля карточки, таблицы и закладки,
        /// колонки списка, порядок колонок списка
        /// </summary>
        private const int FIELDS_TABLE = 0;
        private const int CLASSES_TABLE = 1;
        private const int DOCLIST_TABLE = 2;
        private const int GRID_TABLE = 3;

        #endregion

        #region Поля

        /// <summary>
        /// Stays null until InitModel runs; it then holds the DataSet taken from the ObjectSchema.
        /// </summary>
        protected DataSet m_documentValues;
        /// <summary>
        /// Null when the schema has no SchemaTables or when building the collection threw; callers
        /// see null in both cases.
        /// </summary>
        protected TableSchemaCollection m_tableSchemas;
        protected string m_objectLink = "";
        /// <summary>
        /// Set from the constructor argument and replaced in InitModel by the CODE property when
        /// that property is not empty.
        /// </summary>
        protected string m_objectCode;
        protected string m_objectName = "";
        protected ColumnDescription[] m_controlList = new ColumnDescription[0];

        private ColumnDescription[] m_docListColumns = new ColumnDescription[0];
        /// <summary>
        /// Initial empty values, so these properties do not return null even before a model is
        /// built.
        /// </summary>
        private GridSettings m_gridSettings = new GridSettings(null);
        private DataTable m_containers = new DataTable();
        private readonly RelationCollection m_relations = new RelationCollection();
        /// <summary>
        /// Property codes compare without regard to case, so CODE and code refer to the same entry.
        /// </summary>
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private bool m_isCacheable = true;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Схема объекта с кодом objectCode (загружается через ObjectManager)
        /// </summary>
        public DocumentSchema(string objectCode)
        {
            // A null code is stored as an empty string, so log messages and GetSaveId never format
            // null.
            m_objectCode = objectCode ?? "";
        }

        /// <summary>
        /// Пустая схема объекта, которая не загружается и не кэшируется
        /// </summary>
        public static DocumentSchema GetEmptySchema(string objectCode)
        {
            // Marked not cacheable before the model is built, so this schema is not saved under
            // its schema_ key.
            DocumentSchema schema = new DocumentSchema(objectCode);
            schema.IsCacheable = false;
            schema.InitModel(new ObjectSchema());
            return schema;
        }

        #endregion

        #region Свойства

        public string ObjectCode
        {
            get { return m_objectCode; }
        }

        public string ObjectName
        {
            get { return m_objectName; }
        }

        public string ObjectLink
        {
            get { return m_objectLink; }
        }

        /// <summary>
        /// Колонка списка документов, в которой линк документа
        /// </summary>
        public string CloseCode
        {
            // Gives an empty string when the schema has no CLOSE_CODE property, because
            // GetProperty never returns null.
            get { return GetProperty(PROPERTY_CLOSE_CODE); }
        }

        /// <summary>
        /// Запрос выборки записей объекта
        /// </summary>
        public string SelectRecordsMethodSQL
        {
            get { return GetProperty(PROPERTY_SELECT_RECORDS); }
        }

        /// <summary>
        /// Запрос удаления документов (DeleteDocuments)
        /// </summary>
        public string RemoveObjectMethodSQL
        {
            get { return GetProperty(PROPERTY_REMOVE_OBJECT); }
        }

        /// <summary>
        /// Пустые таблицы значений документа
        /// </summary>
        public DataSet DocumentValues
        {
            get { return m_documentValues; }
        }

        /// <summary>
        /// Описания колонок таблиц значений (типы для временных таблиц сервера)
        /// </summary>
        public TableSchemaCollection TableSchemas
        {
            get { return m_tableSchemas; }
        }

        /// <summary>
        /// Поля карточки
        /// </summary>
        public ColumnDescription[] ControlsList
        {
            get { return m_controlList; }
        }

        /// <summary>
        /// Колонки списка документов
        /// </summary>
        public IEnumerable<ColumnDescription> DocListColumns
        {
            get { return m_docListColumns; }
        }

        /// <summary>
        /// Порядок колонок списка документов, заданный в схеме
        /// </summary>
        public GridSettings GridSettings
        {
            get { return m_gridSettings; }
        }

        /// <summary>
        /// Таблицы документа и их номера
        /// </summary>
        public RelationCollection Relations
        {
            get { return m_relations; }
        }

        /// <summary>
        /// Таблицы (гриды) и закладки карточки: OBJ_CODE, CLASS_NAME, ATTRIBUTES, ALIAS, TITLE,
        /// PARENT, ORDERS
        /// </summary>
        public DataTable Containers
        {
            get { return m_containers; }
        }

        /// <summary>
        /// Значение свойства объекта; "" - свойство не задано
        /// </summary>
        public string GetProperty(string code)
        {
            string value;
            return m_properties.TryGetValue(code, out value) ? value : "";
        }

        #endregion

        #region Псевдонимы таблиц

        /// <summary>
        /// Имя таблицы значений по ее номеру ("1" - заголовок). Не найденный номер - имя таблицы
        /// с таким именем или первая таблица документа.
        /// </summary>
        public virtual string ResolveAlias(string aliasNumber)
        {
            // Null is treated as an empty string, and surrounding spaces are removed before any
            // lookup.
            string alias = (aliasNumber ?? "").Trim();
            Relation relation = m_relations.FindByAlias(alias);
            if (relation != null)
                return relation.TableName;
            // The name of a relation table, or of a table in DocumentValues, is returned
            // unchanged.
            if (m_relations.Contains(alias) || (m_documentValues != null && m_documentValues.Tables.Contains(alias)))
                return alias;
            // Any other value falls back to the first relation's table, so an unknown number such
            // as 9 resolves to the first table instead of failing; with no relations the trimmed
            // input is returned as is.
            if (m_relations.Count > 0)
                return m_relations[0].TableName;
            return alias;
        }

        /// <summary>
        /// Заполняет таблицы документа по таблице псевдонимов (ALIAS, TABLE_NAME, LEVELS, KEY_FIELD)
        /// </summary>
        protected void InitRelations(DataTable aliases)
        {
            // Cleared first so a rebuild never keeps relations of an earlier schema; without ALIAS
            // and TABLE_NAME columns the collection stays empty.
            m_relations.Clear();
            if (aliases == null || !aliases.Columns.Contains("ALIAS") || !aliases.Columns.Contains("TABLE_NAME"))
                return;
            foreach (DataRow row in aliases.Rows)
            {
                string tableName = row["TABLE_NAME"].ToString().Trim();
                // Rows without a table name are skipped, and only the first row for each table
                // name is kept, so a repeated name keeps the alias of its first occurrence.
                if (tableName.Length == 0 || m_relations.Contains(tableName))
                    continue;
                int levels = 0;
                // LEVELS is optional: a missing column or unparsable text leaves levels at 0, and
                // a missing KEY_FIELD likewise becomes an empty string.
                if (aliases.Columns.Contains("LEVELS"))
                    int.TryParse(row["LEVELS"].ToString(), out levels);
                string keyField = aliases.Columns.Contains("KEY_FIELD") ? row["KEY_FIELD"].ToString().Trim() : "";
                m_relations.Add(new Relation(tableName, levels, keyField, row["ALIAS"].ToString().Trim()));
            }
        }

        #endregion

        #region Модель

        /// <summary>
        /// Строит модель по описанию объекта. null - описание не подошло.
        /// </summary>
        protected virtual object InitModel(ObjectSchema schemaObject)
        {
            // A null description, such as the result of a failed cast in LoadCached, returns null
            // so the caller treats the model as not built.
            if (schemaObject == null)
                return null;
            try
            {
                // Only the first row of the first properties table is read; every column becomes a
                // property, with DBNull stored as an empty string.
                m_properties.Clear();
                if (schemaObject.ObjectProperties != null && schemaObject.ObjectProperties.Tables.Count > 0 &&
                    schemaObject.ObjectProperties.Tables[0].Rows.Count > 0)
                {
                    DataRow row = schemaObject.ObjectProperties.Tables[0].Rows[0];
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        m_properties[column.ColumnName] = row[column] == DBNull.Value ? "" : row[column].ToString();
                    }
                    m_objectLink = GetProperty("LINK");
                    // The constructor code is kept when CODE is empty or missing.
                    if (!Misc.IsStringEmpty(GetProperty("CODE")))
                        m_objectCode = GetProperty("CODE");
                    m_objectName = GetProperty("NAME");
                }

                // Each part comes from a fixed table index in ObjectFields; a missing table yields
                // an empty array, an empty containers table, or GridSettings built from null.
                DataSet fields = schemaObject.ObjectFields;
                m_controlList = GetColumns(GetTable(fields, FIELDS_TABLE));
                m_containers = GetTable(fields, CLASSES_TABLE) ?? new DataTable();
                m_docListColumns = GetColumns(GetTable(fields, DOCLIST_TABLE));
                m_gridSettings = new GridSettings(GetTable(fields, GRID_TABLE));

                m_documentValues = schemaObject.DocumentValues;
                InitRelations(schemaObject.ObjectAliases != null && schemaObject.ObjectAliases.Tables.Count > 0
                                  ? schemaObject.ObjectAliases.Tables[0]
                                  : new DataTable());
                // Reset before the attempt, so a failure to read SchemaTables leaves null and not
                // the collection of an earlier load; the error is logged and the rest of the model
                // still counts as built.
                m_tableSchemas = null;
                if (schemaObject.SchemaTables != null)
                {
                    try
                    {
                        m_tableSchemas = new TableSchemaCollection(schemaObject.SchemaTables);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(string.Format("Ошибка чтения описаний таблиц схемы [{0}]", m_objectCode), ex);
                    }
                }
                // The description itself is returned as the success marker; LoadCached passes it
                // on, and GetFromWebService only compares it with null.
                return schemaObject;
            }
            catch (Exception ex)
            {
                // Any exception while building is logged and returns null, which GetFromWebService
                // turns into a failed result.
                ClientLogger.Error(string.Format("Ошибка построения модели схемы [{0}]", m_objectCode), ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the data set is null or has no table at that
        /// index.
        /// </summary>
        private static DataTable GetTable(DataSet ds, int index)
        {
            return ds != null && ds.Tables.Count > index ? ds.Tables[index] : null;
        }

        /// <summary>
        /// Описания полей по таблице полей схемы
        /// </summary>
        private static ColumnDescription[] GetColumns(DataTable table)
        {
            // A null table gives an empty array, never null.
            List<ColumnDescription> result = new List<ColumnDescription>();
            if (table == null)
                return result.ToArray();
            foreach (DataRow row in table.Rows)
            {
                ColumnDescription column = new ColumnDescription
                                               {
                                                   ObjCode = GetString(row, "OBJ_CODE"),
                                                   AspType = GetString(row, "ASP_TYPE"),
                                                   Alias = GetString(row, "ALIAS"),
                                                   FieldData = GetString(row, "FIELD_DATA"),
                                                   FieldKey = GetString(row, "FIELD_KEY"),
                                                   Title = GetString(row, "TITLE"),
                                                   Attributes = GetString(row, "ATTRIBUTES"),
                                                   Dictionary = GetString(row, "DICTIONARY"),
                                                   ControlDictMethod = GetString(row, "CONTROL_DICT_METHOD"),
                                                   ControlSourceEdit = GetString(row, "CONTROL_SOURCE_EDIT"),
                                                   Parent = GetString(row, "PARENT"),
                                                   Required = GetString(row, "REQUIRED") == "1"
                                               };
                // Only the exact text 1, after trimming, counts as true for REQUIRED and READONLY;
                // READONLY sets Editable to None, and otherwise Editable keeps the default of
                // ColumnDescription.
                if (GetString(row, "READONLY") == "1")
                    column.Editable = EditableModes.None;
                result.Add(column);
            }
            return result.ToArray();
        }

        private static string GetString(DataRow row, string column)
        {
            // Missing columns and DBNull both give an empty string, so field tables with fewer
            // columns are read without errors.
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return "";
            return row[column].ToString().Trim();
        }

        #endregion

        #region IManagableObject, ICacheable

        public virtual string GetSaveId()
        {
            // Builds the cache key from the current code, for example BUDGET gives schema_BUDGET;
            // InitModel may already have replaced the code with CODE.
            return string.Format("schema_{0}", m_objectCode);
        }

        public virtual object LoadCached(object data)
        {
            // Cached data that is not an ObjectSchema becomes null through the as cast, and
            // InitModel then returns null.
            return InitModel(data as ObjectSchema);
        }

        public bool IsDownloadForced
        {
            get { return SmartClientSettings.ForceDocumentSchema; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(ObjectSchema) };
        }

        #endregion

        #region IGetable, ILoadResult

        /// <summary>
        /// Загружает схему с сервиса. В D успешного результата - описание объекта для кэша.
        /// </summary>
        public virtual ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(string.Format("Загружаем схему [{0}] через сервис.", m_objectCode));
            ServerQueryResult res = service.GetSchema(SmartClientSettings.ConnectionString, m_objectCode);
            // On a failed service call the result is logged and returned unchanged, and the model
            // is not rebuilt.
            if (!res.S)
            {
                ClientLogger.Error(string.Format("Ошибка на сервисе при получении схемы [{0}]. {1}", m_objectCode, res.L));
                return res;
            }
            // The packed bytes are unpacked to a SchemaTransferObject and converted into the
            // ObjectSchema that InitModel and the cache work with.
            ObjectSchema schemaObject = Utils.ConvertSchemaObject(Misc.UnPackData<SchemaTransferObject>(res.D as byte[]));
            // A model that could not be built gives a failed result with a user message and the
            // object code in the details.
            if (InitModel(schemaObject) == null)
                return ServiceWrapper.GetResultObject(null, false, "Ошибка получения схемы документа.",
                                                      string.Format("Схема [{0}] не построена", m_objectCode));
            // On success the ObjectSchema is returned inside the result object instead of being
            // discarded.
            return ServiceWrapper.GetResultObject(schemaObject, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
