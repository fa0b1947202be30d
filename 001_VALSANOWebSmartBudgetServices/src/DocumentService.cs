using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис документов: схемы типов документов, списки и значения документов, сохранение и
    /// удаление, первичные документы (файлы документов), аналитические признаки.
    /// Таблицы и процедуры - db/documents.sql
    /// </summary>
    public static class DocumentService
    {
        #region Константы

        /// <summary>
        /// код объекта первичных документов
        /// </summary>
        private const string PRIMARY_OBJECT_CODE = "DOCUMENTS_PRIMARY";

        /// <summary>
        /// временная таблица удаляемых документов (link, object), которую читает метод удаления схемы
        /// </summary>
        private const string DELETE_LINKS_TABLE = "#DELETE_LINKS";

        /// <summary>
        /// код ошибки, которую процедура выдает пользователю (raise)
        /// </summary>
        private const int USER_ERROR_NUMBER = 50000;

        /// <summary>
        /// имена таблиц описания полей схемы (ObjectFields) в порядке выборок web_get_schema
        /// </summary>
        private static readonly string[] FIELDS_TABLES = { "fields", "classes", "doclist", "grid" };

        /// <summary>
        /// колонки описания колонок выборки (GetSchemaTable), которые передаются в схеме
        /// </summary>
        private static readonly string[] SCHEMA_COLUMNS = { "ColumnName", "ColumnOrdinal", "ColumnSize", "NumericPrecision", "NumericScale", "ProviderType", "AllowDBNull" };

        #endregion

        #region Схема документа

        /// <summary>
        /// Получить схему объекта: упакованный SchemaTransferObject.
        /// ObjectProperties - таблица properties (одна строка: LINK, CODE, NAME, CLASS_CODE и по колонке
        /// на каждое свойство объекта: CLOSE_CODE, SELECT_RECORDS_METHOD_SQL, REMOVE_OBJECT_METHOD_SQL ...);
        /// ObjectFields - таблицы fields (поля карточки), classes (таблицы и закладки), doclist (колонки
        /// списка), grid (порядок колонок списка); DocumentValues - первая таблица - таблицы документа
        /// (ALIAS, TABLE_NAME, LEVELS, KEY_FIELD), за ней пустые таблицы документа; SchemaTables -
        /// описания колонок тех же выборок. У объекта без таблиц документа DocumentValues и SchemaTables
        /// не заданы.
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="objectCode">код объекта</param>
        public static ServerQueryResult GetSchema(string connectionString, string objectCode)
        {
            SqlConnection sqlConnection = null;
            try
            {
                Logger.Debug(string.Format("Получение схемы объекта [{0}]. {1}", objectCode, Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(objectCode))
                    throw new ArgumentException("Не задан код объекта");

                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);

                DataSet description = SqlHelper.ExecuteDataset(sqlConnection, CommandType.StoredProcedure, "web_get_schema", timeout,
                    TextParameter("@cObjCode", objectCode));

                SchemaTransferObject schema = new SchemaTransferObject();
                schema.ObjectProperties = GetObjectProperties(description.Tables[0], description.Tables[1]);
                schema.ObjectFields = new DataSet("ObjectFields");
                for (int i = 0; i < FIELDS_TABLES.Length; i++)
                {
                    DataTable table = description.Tables[i + 2].Copy();
                    table.TableName = FIELDS_TABLES[i];
                    schema.ObjectFields.Tables.Add(table);
                }
                FillDocumentTables(sqlConnection, objectCode, schema, timeout);

                sqlConnection.Close();
                return new ServerQueryResult(Misc.SerializeAndCompress(schema), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения схемы объекта {0}", objectCode), connectionString, ex);
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    sqlConnection.Close();
            }
        }

        /// <summary>
        /// Получить поля бюджетной классификации: упакованная таблица bk_fields (code, name, field, len, orders)
        /// </summary>
        public static ServerQueryResult GetBKFields(string connectionString)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_bk_fields", Utils.ExtSqlCmdTimeout(connectionString));
                return PackedTable(ds, "bk_fields");
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка получения полей бюджетной классификации", connectionString, ex);
            }
        }

        /// <summary>
        /// Получить наименование объекта по коду
        /// </summary>
        public static ServerQueryResult GetObjectName(string connectionString, string objectCode)
        {
            try
            {
                object name = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, "select name from s_objects where code = @cCode",
                    Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@cCode", objectCode));
                if (name == null || name == DBNull.Value)
                    throw new ArgumentException(string.Format("Объект {0} не найден", objectCode));

                return new ServerQueryResult(name.ToString(), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения наименования объекта {0}", objectCode), connectionString, ex);
            }
        }

        /// <summary>
        /// Получить признаки документа: упакованная таблица flags (link, can_modify - можно ли менять
        /// документ на сервере, msg - почему нельзя)
        /// </summary>
        public static ServerQueryResult GetObjectFlags(string connectionString, string objectCode, string link)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_object_flags", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", objectCode), IntParameter("@nLink", ParseLink(link)));
                return PackedTable(ds, "flags");
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения признаков документа {0} [{1}]", link, objectCode), connectionString, ex);
            }
        }

        /// <summary>
        /// Получить настройки поиска: упакованная таблица search (caption, field, asp_type, orders) -
        /// колонки списка документов objectCode, по которым идет поиск; колонка searchObject - первой
        /// </summary>
        /// <param name="searchObject">код или поле колонки, с которой начинается поиск</param>
        /// <param name="objectCode">код объекта</param>
        public static ServerQueryResult GetSearchSettings(string connectionString, string searchObject, string objectCode)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_search_settings", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSearchObj", searchObject), TextParameter("@cObjCode", objectCode));
                return PackedTable(ds, "search");
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения настроек поиска [{0}, {1}]", searchObject, objectCode), connectionString, ex);
            }
        }

        #endregion

        #region Список и значения документов

        /// <summary>
        /// Получить список документов узла навигатора: упакованная таблица doclist (link - колонка
        /// CLOSE_CODE схемы, колонки списка, LINK_CLASS, canalitic)
        /// </summary>
        /// <param name="gateLink">линк узла навигатора</param>
        public static ServerQueryResult GetDocumentsList(string connectionString, string gateLink)
        {
            try
            {
                Logger.Debug(string.Format("Получение списка документов узла [{0}]. {1}", gateLink, Utils.GetConnParams(connectionString)));
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);
                object code = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select o.code from gate g join s_objects o on o.link = g.object where g.link = @nGate", timeout,
                    IntParameter("@nGate", ParseLink(gateLink)));
                if (code == null || code == DBNull.Value)
                    throw new ArgumentException(string.Format("Узел навигатора {0} не найден", gateLink));

                // узел справочника - записи справочника (GET_DOC_LIST)
                string procedure = code.ToString().StartsWith("DICTIONARY_", StringComparison.OrdinalIgnoreCase) ? "GET_DOC_LIST" : "web_get_doc_list";
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, procedure, timeout,
                    TextParameter("@cObjCode", code.ToString()));
                return PackedTable(ds, "doclist");
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения списка документов узла {0}", gateLink), connectionString, ex);
            }
        }

        /// <summary>
        /// Получить строки списка документов по линкам (таблица 0 - в форме списка документов).
        /// Соединение открывается, если закрыто; при ошибке - null
        /// </summary>
        public static DataSet GetDocListData(SqlConnection sqlConnection, string documentCode, string[] links)
        {
            try
            {
                if (sqlConnection.State != ConnectionState.Open)
                    sqlConnection.Open();

                DataSet ds = SqlHelper.ExecuteDataset(sqlConnection, CommandType.StoredProcedure, "web_get_doc_list",
                    Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString),
                    TextParameter("@cObjCode", documentCode), TextParameter("@cLinks", JoinLinks(links)));
                ds.Tables[0].TableName = "doclist";
                return ds;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения строк списка документов {0} [{1}]. {2}", documentCode,
                    links == null ? "" : string.Join(",", links), Utils.GetConnParams(sqlConnection.ConnectionString)), ex);
                return null;
            }
        }

        /// <summary>
        /// Получить значения документа: упакованный DataSet с таблицами документа (alias, hdr, lines ...)
        /// </summary>
        /// <param name="documentCode">код типа документа</param>
        /// <param name="documentLink">линк документа</param>
        /// <param name="isMulti">значения нескольких документов - links</param>
        /// <param name="links">линки документов</param>
        public static ServerQueryResult GetDocumentValues(string connectionString, string documentCode, string documentLink, bool isMulti, string[] links)
        {
            try
            {
                Logger.Debug(string.Format("Получение значений документа [{0}, {1}]. {2}", documentCode, isMulti ? JoinLinks(links) : documentLink, Utils.GetConnParams(connectionString)));
                string docLinks = isMulti ? JoinLinks(links) : JoinLinks(new[] { documentLink });

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_doc_values", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", documentCode), TextParameter("@cLinks", docLinks));
                if (ds.Tables.Count < 2)
                    throw new ArgumentException(string.Format("Объект {0} не является документом", documentCode));

                DataSet values = new DataSet("DocumentValues");
                for (int i = 1; i < ds.Tables.Count; i++)
                {
                    DataTable table = ds.Tables[i].Copy();
                    table.TableName = ds.Tables[0].Rows[i - 1]["TABLE_NAME"].ToString();
                    values.Tables.Add(table);
                }
                return new ServerQueryResult(Misc.SerializeAndCompress(values), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения значений документа {0} [{1}]", documentLink, documentCode), connectionString, ex);
            }
        }

        /// <summary>
        /// Установить дополнительные реквизиты документа по документу-основанию (незаполненные):
        /// упакованная таблица attributes (prop - реквизит, value - значение)
        /// </summary>
        /// <param name="currentLink">линк документа</param>
        public static ServerQueryResult SetAddAttr(string connectionString, string currentLink)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_set_add_attr", Utils.ExtSqlCmdTimeout(connectionString),
                    IntParameter("@nLink", ParseLink(currentLink)));
                return PackedTable(ds, "attributes");
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка установки дополнительных реквизитов документа {0}", currentLink), connectionString, ex);
            }
        }

        #endregion

        #region Сохранение и удаление документов

        /// <summary>
        /// Сохранить документ. В S - успех, в LN - линк сохраненного документа, в ER - ошибка,
        /// в CDR - результат контроля, в HT - упакованный HTML-протокол сохранения,
        /// в D - упакованная строка списка документов (таблица doclist)
        /// </summary>
        /// <param name="link">линк документа (0 или отрицательный - новый)</param>
        /// <param name="objectCode">код типа документа</param>
        /// <param name="savedData">упакованный DataSet значений документа (hdr, lines ...)</param>
        /// <param name="saveControl">выполнить контроль документа перед сохранением</param>
        /// <param name="newDocument">сохранить как новый документ</param>
        /// <param name="groupLinks">связанный документ: основание копии в связи, документ первичного документа</param>
        public static SaveDocumentResult SaveDocument(string connectionString, string link, string objectCode, byte[] savedData, bool saveControl, bool newDocument, string groupLinks)
        {
            SaveDocumentResult result = new SaveDocumentResult();
            SqlConnection sqlConnection = null;
            try
            {
                Logger.Debug(string.Format("Сохранение документа [{0}, {1}]. {2}", objectCode, link, Utils.GetConnParams(connectionString)));
                if (savedData == null || savedData.Length == 0)
                    throw new ArgumentException("Не переданы значения документа");

                string xmlDocument = Misc.UnPackData<DataSet>(savedData).GetXml();
                int docLink = Misc.IsStringEmpty(link) ? 0 : ParseLink(link);
                string related = Misc.IsStringEmpty(groupLinks) ? null : JoinLinks(groupLinks.Split(','));

                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);

                if (saveControl)
                {
                    DataSet control = SqlHelper.ExecuteDataset(sqlConnection, CommandType.StoredProcedure, "web_control_document", timeout,
                        TextParameter("@cObjCode", objectCode), TextParameter("@xmlDoc", xmlDocument));
                    result.CDR = GetControlResult(control, connectionString);
                    if (!result.CDR.S)
                    {
                        result.S = false;
                        result.ER = "Документ не прошел контроль. " + result.CDR.ER;
                        return result;
                    }
                }

                DataSet saved = SqlHelper.ExecuteDataset(sqlConnection, CommandType.StoredProcedure, "web_save_document", timeout,
                    TextParameter("@cObjCode", objectCode), IntParameter("@nLink", docLink), TextParameter("@cLinks", related),
                    TextParameter("@xmlDoc", xmlDocument), IntParameter("@nNew", newDocument ? 1 : 0));
                result.LN = Convert.ToString(saved.Tables[0].Rows[0]["link"], CultureInfo.InvariantCulture);
                SetProtocolCaptions(saved.Tables[0]);
                result.HT = Misc.SerializeAndCompress(HTMLReport.GetHtmlCode(saved, connectionString).HTMLCode);

                DataSet listData = GetDocListData(sqlConnection, objectCode, new[] { result.LN });
                if (listData != null)
                    result.D = Misc.SerializeAndCompress(listData.Tables[0]);

                result.S = true;
                Logger.Debug(string.Format("Документ сохранен [{0}, {1}]. {2}", objectCode, result.LN, Utils.GetConnParams(connectionString)));
                return result;
            }
            catch (Exception ex)
            {
                ServerQueryResult error = ErrorResult(string.Format("Ошибка сохранения документа {0} [{1}]", link, objectCode), connectionString, ex);
                result.S = false;
                result.LN = null;
                result.ER = error.U;
                return result;
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    sqlConnection.Close();
            }
        }

        /// <summary>
        /// Выполнить запрос сохранения исполнения документа: упакованный DataSet результата запроса
        /// </summary>
        /// <param name="documentCode">код типа документа</param>
        /// <param name="query">текст запроса</param>
        public static ServerQueryResult SaveExecDoc(string connectionString, string documentCode, string query)
        {
            try
            {
                Logger.Debug(string.Format("Сохранение исполнения документа [{0}]: [{1}]. {2}", documentCode, query, Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(query))
                    throw new ArgumentException("Не задан запрос сохранения исполнения документа");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка сохранения исполнения документа {0}", documentCode), connectionString, ex);
            }
        }

        /// <summary>
        /// Удалить документы: их линки кладутся во временную таблицу #DELETE_LINKS (link, object),
        /// затем выполняется метод удаления схемы (RemoveObjectMethodSQL) как он передан.
        /// В D - упакованный HTML-протокол удаления
        /// </summary>
        /// <param name="objectLink">линк типа документа</param>
        /// <param name="links">линки документов</param>
        /// <param name="deleteMethod">метод удаления схемы</param>
        public static ServerQueryResult DeleteDocuments(string connectionString, string objectLink, string[] links, string deleteMethod)
        {
            SqlConnection sqlConnection = null;
            try
            {
                Logger.Debug(string.Format("Удаление документов [{0}]: [{1}]. {2}", objectLink, links == null ? "" : string.Join(",", links), Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(deleteMethod))
                    throw new ArgumentException("Не задан метод удаления документов");
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");

                int docObject = ParseLink(objectLink);
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(IntParameter("@nObject", docObject));
                StringBuilder insert = new StringBuilder();
                for (int i = 0; i < links.Length; i++)
                {
                    string name = string.Format("@nLink{0}", i);
                    insert.AppendFormat("insert {0} (link, object) values ({1}, @nObject)\r\n", DELETE_LINKS_TABLE, name);
                    parameters.Add(IntParameter(name, ParseLink(links[i])));
                }

                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, string.Format("create table {0} (link int, object int)", DELETE_LINKS_TABLE), timeout);
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, insert.ToString(), timeout, parameters.ToArray());
                DataSet protocol = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, deleteMethod, timeout);
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, string.Format("drop table {0}", DELETE_LINKS_TABLE), timeout);
                sqlConnection.Close();

                return new ServerQueryResult(GetPackedProtocol(protocol, connectionString), true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка удаления документов", connectionString, ex);
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    sqlConnection.Close();
            }
        }

        /// <summary>
        /// Текст запроса, создающего временную таблицу и заполняющего ее строками.
        /// Значения строк - уже готовые литералы SQL (числа или NULL)
        /// </summary>
        /// <param name="tableName">имя временной таблицы</param>
        /// <param name="columnDefinitions">описания колонок</param>
        /// <param name="rows">строки значений</param>
        public static string PrepareTempTableSql(string tableName, string[] columnDefinitions, string[][] rows)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("create table {0} ({1})\r\n", tableName, string.Join(", ", columnDefinitions));
            foreach (string[] row in rows)
            {
                sql.AppendFormat("insert {0} values ({1})\r\n", tableName, string.Join(", ", row));
            }
            return sql.ToString();
        }

        #endregion

        #region Первичные документы

        /// <summary>
        /// Папка файлов первичных документов (папка загрузок сервиса): в ней папка базы данных, в ней
        /// папки дней
        /// </summary>
        public static string GetPrimaryRootPath()
        {
            return FileService.DefaultSaveDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Новый путь файла первичного документа: папка первичных файлов\база данных\день\случайный
        /// префикс_имя файла. Каждый вызов дает новое имя
        /// </summary>
        public static string GetPrimarySavePath(string connectionString, string fileName)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionString);
            string database = Misc.IsStringEmpty(csb.InitialCatalog) ? "default" : csb.InitialCatalog;
            return Path.Combine(Path.Combine(Path.Combine(GetPrimaryRootPath(), database), DateTime.Now.ToString("yyyyMMdd")),
                string.Format("{0}_{1}", Guid.NewGuid().ToString("N").Substring(0, 8), Path.GetFileName(fileName)));
        }

        /// <summary>
        /// Получить список первичных документов документов links: упакованная таблица doclist (link,
        /// linkdoc, numberdoc, filename, note, date, path, levels - число подписей, LINK_CLASS)
        /// </summary>
        public static ServerQueryResult GetPrimaryDocumentsList(string connectionString, string[] links)
        {
            try
            {
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_doc_list", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", PRIMARY_OBJECT_CODE), TextParameter("@cOwners", JoinLinks(links)));
                return PackedTable(ds, "doclist");
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка получения списка первичных документов", connectionString, ex);
            }
        }

        /// <summary>
        /// Получить файл первичного документа: в D - байты файла (сжатые, если compress)
        /// </summary>
        /// <param name="documentPath">путь файла первичного документа</param>
        /// <param name="compress">сжать файл</param>
        public static ServerQueryResult GetPrimaryDocument(string connectionString, string documentPath, bool compress)
        {
            try
            {
                Logger.Debug(string.Format("Получение первичного документа [{0}]. {1}", documentPath, Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(documentPath))
                    throw new ArgumentException("Не задан путь первичного документа");

                object count = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select count(*) from rem1_app where object = dbo.obj_id('URL_PRIMARY_IMAGE') and value = @cPath",
                    Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@cPath", documentPath));
                if (Convert.ToInt32(count, CultureInfo.InvariantCulture) == 0)
                    throw new ArgumentException(string.Format("Первичный документ {0} не найден", documentPath));

                byte[] data;
                if (PrimaryRemoteService.UseRemoteService)
                {
                    data = PrimaryRemoteService.GetFile(documentPath);
                }
                else
                {
                    string fullPath = ResolvePrimaryPath(documentPath);
                    data = FileService.LoadFromPathFile(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath));
                    if (data == null)
                        throw new ArgumentException(string.Format("Файл первичного документа {0} не найден на сервере", documentPath));
                }
                return new ServerQueryResult(compress ? KSZipHandler.Compress(data) : data, true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка получения первичного документа {0}", documentPath), connectionString, ex);
            }
        }

        /// <summary>
        /// Можно ли передавать файлы первичных документов частями: в D - да, если файлы хранит сам
        /// сервис, а не сервис выгрузки
        /// </summary>
        public static ServerQueryResult CanAddPrimaryByPart()
        {
            try
            {
                return new ServerQueryResult(!PrimaryRemoteService.UseRemoteService, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка проверки передачи первичных документов частями. ", ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Добавить файл первичного документа: в D - путь сохраненного файла
        /// </summary>
        /// <param name="bytes">байты файла</param>
        /// <param name="fileName">имя файла</param>
        /// <param name="compressed">байты сжаты</param>
        /// <param name="hash">хэш файла (если задан, проверяется)</param>
        public static ServerQueryResult AddPrimaryDocument(string connectionString, byte[] bytes, string fileName, bool compressed, byte[] hash)
        {
            try
            {
                Logger.Debug(string.Format("Добавление первичного документа [{0}]. {1}", fileName, Utils.GetConnParams(connectionString)));
                if (bytes == null || Misc.IsStringEmpty(fileName))
                    throw new ArgumentException("Не передан файл первичного документа");
                if (compressed)
                    bytes = KSZipHandler.Decompress(bytes);
                if (hash != null && hash.Length > 0 && !Misc.HashEqual(ComputeHash(bytes), hash))
                    throw new ArgumentException("Файл первичного документа передан с ошибкой: не совпадает контрольная сумма");

                if (PrimaryRemoteService.UseRemoteService)
                    return new ServerQueryResult(PrimaryRemoteService.UploadFile(Path.GetFileName(fileName), bytes), true);

                string savedPath = FileService.SavePrimary(connectionString, bytes, fileName);
                if (savedPath == null)
                    throw new ArgumentException("Не удалось сохранить файл первичного документа");

                return new ServerQueryResult(GetRelativePrimaryPath(savedPath), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка добавления первичного документа {0}", fileName), connectionString, ex);
            }
        }

        /// <summary>
        /// Добавить часть файла первичного документа: первая часть создает файл (fileName - имя файла),
        /// следующие дописываются в него (fileName - путь, полученный за первую часть), у последней
        /// проверяется хэш всего файла. В D - путь файла
        /// </summary>
        /// <param name="first">первая часть</param>
        /// <param name="last">последняя часть</param>
        public static ServerQueryResult AddPrimaryDocumentByPart(string connectionString, byte[] bytes, string fileName, bool compressed, bool first, bool last, byte[] hash)
        {
            try
            {
                Logger.Debug(string.Format("Добавление части первичного документа [{0}, первая {1}, последняя {2}]. {3}", fileName, first, last, Utils.GetConnParams(connectionString)));
                if (bytes == null || Misc.IsStringEmpty(fileName))
                    throw new ArgumentException("Не передан файл первичного документа");
                if (PrimaryRemoteService.UseRemoteService)
                    throw new ArgumentException("Файлы первичных документов хранит сервис выгрузки: передача файла частями недоступна");
                if (compressed)
                    bytes = KSZipHandler.Decompress(bytes);

                string fullPath;
                if (first)
                {
                    fullPath = FileService.SavePrimary(connectionString, bytes, fileName);
                    if (fullPath == null)
                        throw new ArgumentException("Не удалось сохранить файл первичного документа");
                }
                else
                {
                    fullPath = ResolvePrimaryPath(fileName);
                    string error = FileService.AppendFile(fullPath, bytes);
                    if (!Misc.IsStringEmpty(error))
                        throw new ArgumentException(error);
                }

                if (last && hash != null && hash.Length > 0 && !Misc.HashEqual(Misc.GetHashFromFile(fullPath), hash))
                {
                    File.Delete(fullPath);
                    throw new ArgumentException("Файл первичного документа передан с ошибкой: не совпадает контрольная сумма");
                }
                return new ServerQueryResult(GetRelativePrimaryPath(fullPath), true);
            }
            catch (Exception ex)
            {
                return ErrorResult(string.Format("Ошибка добавления части первичного документа {0}", fileName), connectionString, ex);
            }
        }

        /// <summary>
        /// Удалить первичные документы (подписанные не удаляются) и их файлы, которые больше не нужны
        /// другим первичным документам. В D - упакованный HTML-протокол
        /// </summary>
        /// <param name="objectLink">линк объекта первичных документов</param>
        /// <param name="links">линки первичных документов через запятую</param>
        public static ServerQueryResult RemovePrimaryDocuments(string connectionString, string objectLink, string links)
        {
            try
            {
                Logger.Debug(string.Format("Удаление первичных документов [{0}]. {1}", links, Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(links))
                    throw new ArgumentException("Не переданы линки первичных документов");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_remove_primary_documents", Utils.ExtSqlCmdTimeout(connectionString),
                    IntParameter("@nObject", ParseLink(objectLink)), TextParameter("@cLinks", JoinLinks(links.Split(','))));
                DataTable protocol = ds.Tables[0];
                foreach (DataRow row in protocol.Rows)
                {
                    if (Convert.ToInt32(row["removed"], CultureInfo.InvariantCulture) != 1 || Convert.ToInt32(row["used"], CultureInfo.InvariantCulture) != 0)
                        continue;
                    try
                    {
                        RemovePrimaryFile(row["path"].ToString());
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(string.Format("Ошибка удаления файла первичного документа {0}. {1}", row["path"], Utils.GetConnParams(connectionString)), ex);
                        row["msg"] = string.Format("{0}, файл не удален: {1}", row["msg"], ex.Message);
                    }
                }
                protocol.Columns.Remove("removed");
                protocol.Columns.Remove("used");
                return new ServerQueryResult(GetPackedProtocol(ds, connectionString), true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка удаления первичных документов", connectionString, ex);
            }
        }

        #endregion

        #region Аналитические признаки

        /// <summary>
        /// Получить аналитические признаки документов: упакованный DataSet - таблица signs (признаки
        /// типа документа: link, code, name, auto, cnt, checked: '1' у всех, '0' ни у кого, '2' у части
        /// документов) и таблица doc_signs (признаки каждого документа: link, code, name, date, users)
        /// </summary>
        /// <param name="documentCode">код типа документа</param>
        public static ServerQueryResult GetDocsSigns(string connectionString, string documentCode, string[] links)
        {
            try
            {
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_get_docs_signs", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", documentCode), TextParameter("@cLinks", JoinLinks(links)));
                ds.DataSetName = "Signs";
                ds.Tables[0].TableName = "signs";
                ds.Tables[1].TableName = "doc_signs";
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка получения аналитических признаков", connectionString, ex);
            }
        }

        /// <summary>
        /// Установить аналитические признаки документов: checks - пары [код признака, значение]:
        /// "1" - установить, "0" - снять, другое - не менять
        /// </summary>
        public static ServerQueryResult SetDocsSigns(string connectionString, string documentCode, string[] links, string[][] checks)
        {
            SqlConnection sqlConnection = null;
            try
            {
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");
                if (checks == null)
                    throw new ArgumentException("Не переданы значения аналитических признаков");

                string docLinks = JoinLinks(links);
                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);
                foreach (string[] check in checks)
                {
                    if (check == null || check.Length < 2 || (check[1] != "1" && check[1] != "0"))
                        continue;
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.StoredProcedure, "web_set_docs_sign", timeout,
                        TextParameter("@cObjCode", documentCode), TextParameter("@cLinks", docLinks),
                        TextParameter("@cSign", check[0]), IntParameter("@nValue", check[1] == "1" ? 1 : 0));
                }
                sqlConnection.Close();
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка сохранения аналитических признаков", connectionString, ex);
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    sqlConnection.Close();
            }
        }

        /// <summary>
        /// Автоматически проставить документам следующий аналитический признак (undo - отменить
        /// последний). В D - упакованный HTML-протокол
        /// </summary>
        /// <param name="undo">отменить последний признак</param>
        public static ServerQueryResult AutoSetDocsSigns(string connectionString, string[] links, bool undo)
        {
            try
            {
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_auto_set_docs_signs", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cLinks", JoinLinks(links)), IntParameter("@nUndo", undo ? 1 : 0));
                return new ServerQueryResult(GetPackedProtocol(ds, connectionString), true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка автоматической простановки аналитических признаков", connectionString, ex);
            }
        }

        /// <summary>
        /// Сбросить все аналитические признаки документов. В D - упакованный HTML-протокол
        /// </summary>
        public static ServerQueryResult ResetDocsSigns(string connectionString, string[] links)
        {
            try
            {
                if (links == null || links.Length == 0)
                    throw new ArgumentException("Не переданы линки документов");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_reset_docs_signs", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cLinks", JoinLinks(links)));
                return new ServerQueryResult(GetPackedProtocol(ds, connectionString), true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка сброса аналитических признаков", connectionString, ex);
            }
        }

        /// <summary>
        /// Используется ли ЭЦП (настройка NASTR_EDS_USE): в D - bool
        /// </summary>
        public static ServerQueryResult IsUseSigning(string connectionString)
        {
            try
            {
                object value = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, "select dbo.get_val('NASTR_EDS_USE', 'BIT_VALUE', 0)", Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(value != null && value != DBNull.Value && value.ToString().Trim() == "1", true);
            }
            catch (Exception ex)
            {
                return ErrorResult("Ошибка получения настройки использования ЭЦП", connectionString, ex);
            }
        }

        #endregion

        #region Вспомогательные функции

        /// <summary>
        /// Результат с ошибкой. Ошибки, которые процедуры выдают пользователю, и ошибки проверки
        /// параметров передаются пользователю как есть, остальные - общим текстом
        /// </summary>
        private static ServerQueryResult ErrorResult(string message, string connectionString, Exception ex)
        {
            Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)), ex);
            SqlException se = ex as SqlException;
            string userMessage = message;
            if (se != null && se.Number == USER_ERROR_NUMBER)
                userMessage = se.Errors.Count > 0 ? se.Errors[0].Message : se.Message;
            else if (ex is ArgumentException)
                userMessage = ex.Message;
            return new ServerQueryResult(null, false, userMessage, ex.Message);
        }

        /// <summary>
        /// Упакованная первая таблица выборки под заданным именем
        /// </summary>
        private static ServerQueryResult PackedTable(DataSet ds, string tableName)
        {
            DataTable table = ds.Tables[0];
            table.TableName = tableName;
            return new ServerQueryResult(Misc.SerializeAndCompress(table), true);
        }

        /// <summary>
        /// Упакованный HTML-протокол по выборке процедуры
        /// </summary>
        private static byte[] GetPackedProtocol(DataSet ds, string connectionString)
        {
            foreach (DataTable table in ds.Tables)
                SetProtocolCaptions(table);
            return Misc.SerializeAndCompress(HTMLReport.GetHtmlCode(ds, connectionString).HTMLCode);
        }

        /// <summary>
        /// Заголовки колонок протокола
        /// </summary>
        private static void SetProtocolCaptions(DataTable table)
        {
            string[][] captions =
            {
                new[] { "link", "Документ" }, new[] { "num", "Номер" }, new[] { "path", "Файл" },
                new[] { "stage", "Этап" }, new[] { "line", "Строка" }, new[] { "msg", "Сообщение" }
            };
            foreach (string[] caption in captions)
            {
                if (table.Columns.Contains(caption[0]))
                    table.Columns[caption[0]].Caption = caption[1];
            }
        }

        /// <summary>
        /// Результат контроля документа по ошибкам, которые выдала процедура контроля (stage, line, msg)
        /// </summary>
        private static ControlDocumentResult GetControlResult(DataSet control, string connectionString)
        {
            ControlDocumentResult result = new ControlDocumentResult();
            DataTable errors = control.Tables[0];
            result.S = errors.Rows.Count == 0;
            if (result.S)
                return result;

            result.ST = Convert.ToInt32(errors.Rows[0]["stage"], CultureInfo.InvariantCulture);
            List<string> messages = new List<string>();
            foreach (DataRow row in errors.Rows)
                messages.Add(row["msg"].ToString());
            result.ER = string.Join("; ", messages.ToArray());
            SetProtocolCaptions(errors);
            result.HT = Misc.SerializeAndCompress(HTMLReport.GetHtmlCode(control, connectionString).HTMLCode);
            return result;
        }

        /// <summary>
        /// Свойства объекта одной строкой: LINK, CODE, NAME, CLASS_CODE и по колонке на свойство
        /// </summary>
        private static DataSet GetObjectProperties(DataTable objectTable, DataTable propertiesTable)
        {
            DataTable properties = objectTable.Copy();
            properties.TableName = "properties";
            foreach (DataRow row in propertiesTable.Rows)
            {
                string code = row["CODE"].ToString();
                if (!properties.Columns.Contains(code))
                    properties.Columns.Add(code, typeof(string));
                if (properties.Rows.Count > 0)
                    properties.Rows[0][code] = row["VALUE"];
            }
            DataSet ds = new DataSet("ObjectProperties");
            ds.Tables.Add(properties);
            return ds;
        }

        /// <summary>
        /// Заполнить в схеме таблицы документа (пустые) и описания их колонок
        /// </summary>
        private static void FillDocumentTables(SqlConnection sqlConnection, string objectCode, SchemaTransferObject schema, int timeout)
        {
            DataSet values = new DataSet("DocumentValues");
            DataSet schemaTables = new DataSet("SchemaTables");
            using (SqlCommand command = new SqlCommand("web_get_doc_values", sqlConnection))
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = timeout;
                command.Parameters.Add(TextParameter("@cObjCode", objectCode));
                command.Parameters.Add(TextParameter("@cLinks", ""));
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        DataTable columns = GetColumnsDescription(reader.GetSchemaTable());
                        DataTable table = new DataTable();
                        table.Load(reader);
                        // пустые таблицы заполняет клиент: без ограничений, которые Load берет из выборки
                        table.PrimaryKey = new DataColumn[0];
                        table.Constraints.Clear();
                        foreach (DataColumn column in table.Columns)
                        {
                            column.ReadOnly = false;
                            column.AllowDBNull = true;
                        }
                        // первая выборка - таблицы документа, остальные называются по ней
                        table.TableName = values.Tables.Count == 0
                            ? "aliases"
                            : values.Tables[0].Rows[values.Tables.Count - 1]["TABLE_NAME"].ToString();
                        columns.TableName = table.TableName;
                        values.Tables.Add(table);
                        schemaTables.Tables.Add(columns);
                    }
                    while (!reader.IsClosed);
                }
            }
            if (values.Tables.Count < 2)
                return;

            schema.DocumentValues = values;
            schema.SchemaTables = schemaTables;
        }

        /// <summary>
        /// Описание колонок выборки: колонки SCHEMA_COLUMNS таблицы GetSchemaTable
        /// </summary>
        private static DataTable GetColumnsDescription(DataTable schemaTable)
        {
            DataTable columns = new DataTable();
            columns.Columns.Add("ColumnName", typeof(string));
            columns.Columns.Add("ColumnOrdinal", typeof(int));
            columns.Columns.Add("ColumnSize", typeof(int));
            columns.Columns.Add("NumericPrecision", typeof(int));
            columns.Columns.Add("NumericScale", typeof(int));
            columns.Columns.Add("ProviderType", typeof(int));
            columns.Columns.Add("AllowDBNull", typeof(bool));
            if (schemaTable == null)
                return columns;

            foreach (DataRow row in schemaTable.Rows)
            {
                DataRow column = columns.NewRow();
                foreach (string name in SCHEMA_COLUMNS)
                {
                    if (schemaTable.Columns.Contains(name) && row[name] != DBNull.Value)
                        column[name] = columns.Columns[name].DataType == typeof(string) || columns.Columns[name].DataType == typeof(bool)
                            ? row[name]
                            : Convert.ToInt32(row[name], CultureInfo.InvariantCulture);
                }
                columns.Rows.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// Параметр-строка (null - NULL)
        /// </summary>
        private static SqlParameter TextParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.NVarChar);
            parameter.Value = (object)value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// Параметр-число
        /// </summary>
        private static SqlParameter IntParameter(string name, int value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.Int);
            parameter.Value = value;
            return parameter;
        }

        /// <summary>
        /// Линк из строки; не число - ошибка
        /// </summary>
        private static int ParseLink(string link)
        {
            int value;
            if (link == null || !int.TryParse(link.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new ArgumentException(string.Format("Некорректный линк [{0}]", link));
            return value;
        }

        /// <summary>
        /// Линки через запятую; каждый проверяется
        /// </summary>
        private static string JoinLinks(IEnumerable<string> links)
        {
            StringBuilder sb = new StringBuilder();
            if (links == null)
                return "";
            foreach (string link in links)
            {
                if (sb.Length > 0)
                    sb.Append(',');
                sb.Append(ParseLink(link).ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Хэш байтов тем же алгоритмом, что Misc.GetHashFromFile
        /// </summary>
        private static byte[] ComputeHash(byte[] bytes)
        {
            using (HashAlgorithm hashObj = HashAlgorithm.Create())
            {
                return hashObj.ComputeHash(bytes);
            }
        }

        /// <summary>
        /// Полный путь файла первичного документа по пути относительно папки первичных файлов;
        /// путь вне этой папки - ошибка
        /// </summary>
        private static string ResolvePrimaryPath(string documentPath)
        {
            string root = GetPrimaryRootPath();
            string rootFull = Path.GetFullPath(root + Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(root + Path.DirectorySeparatorChar + documentPath.Trim().Trim('\\', '/'));
            if (!fullPath.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(string.Format("Путь {0} вне папки первичных файлов", documentPath));
            return fullPath;
        }

        /// <summary>
        /// Путь файла относительно папки первичных файлов (так он хранится в базе)
        /// </summary>
        private static string GetRelativePrimaryPath(string fullPath)
        {
            return Path.GetFullPath(fullPath).Substring(Path.GetFullPath(GetPrimaryRootPath()).Length).Trim(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Удалить файл первичного документа (у себя или на сервисе выгрузки)
        /// </summary>
        private static void RemovePrimaryFile(string documentPath)
        {
            if (PrimaryRemoteService.UseRemoteService)
            {
                PrimaryRemoteService.RemoveFile(documentPath);
                return;
            }
            string fullPath = ResolvePrimaryPath(documentPath);
            if (File.Exists(fullPath))
                File.Delete(fullPath);
        }

        #endregion
    }
}
