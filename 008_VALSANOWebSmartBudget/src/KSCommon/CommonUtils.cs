/*
 * Static helpers the client uses to talk to the service and to handle common UI chores. Most
 * service methods follow one path: get a service through ServiceWrapper.GetService, check S of
 * that result, call one service method, check S of the query result, then use or unpack D.
 * Failures are logged with ClientLogger and turned into "", false or an error result instead of
 * being thrown. The ShowErrMsg overloads all end in one private method that logs the log text and
 * shows the user text. The cache version is kept in a file inside the user cache folder, and
 * CheckCacheActual compares it with the service counter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Deployment.Application;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Общие операции клиента с сервисом: версии, кэш, выборки, сообщения об ошибках
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// Файл с номером версии кэша пользователя (счетчик CacheCounter сервиса)
        /// </summary>
        private const string CACHE_VERSION_FILE = "cache.version";

        /// <summary>
        /// Начало кода схемы черновиков (проектов) документов
        /// </summary>
        public const string DRAFT_PREFIX = "DOCUMENTS_T";

        #region Версии

        /// <summary>
        /// Версия БКС (RELEASE_NUMBER комплекса); пустая строка, если ее не удалось получить
        /// </summary>
        public static string GetBksVersion()
        {
            // Any exception, including one from the service call, is logged and reported as "", so
            // callers always get a string.
            try
            {
                // Версию спрашивают и при входе, до авторизации
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);
                // If getting the service fails, L is logged and "" is returned, just as for a
                // failed query below.
                if (!gsr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения версии БКС. {0}", gsr.L));
                    return "";
                }
                ServerQueryResult res = gsr.Service.GetBksVersion(SmartClientSettings.ConnectionString);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения версии БКС. {0}", res.L));
                    return "";
                }
                // A null D also gives "", so an empty result means either a failure or no value.
                return res.D == null ? "" : res.D.ToString();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения версии БКС.", ex);
                return "";
            }
        }

        /// <summary>
        /// Обновляет программу, развернутую по сети (ClickOnce). true - обновление установлено и
        /// программу нужно перезапустить.
        /// </summary>
        public static bool IsClientUpdated()
        {
            // CurrentDeployment is only available to a network-deployed program, so other runs
            // return false before touching it.
            if (!ApplicationDeployment.IsNetworkDeployed)
                return false;
            try
            {
                ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
                // CheckForUpdate and Update run synchronously; false from either means nothing was
                // installed and the program keeps running.
                if (!deployment.CheckForUpdate())
                    return false;
                if (!deployment.Update())
                    return false;
                // The message is shown only after Update succeeded, and true tells the caller to
                // stop so the new version can be started.
                MessageBox.Show("Программа обновлена. Запустите ее снова.", "Обновление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                // Network or deployment errors are logged and treated as "not updated", so startup
                // goes on with the installed version.
                ClientLogger.Error("Ошибка обновления программы.", ex);
                return false;
            }
        }

        /// <summary>
        /// Сверяет версию кэша пользователя со счетчиком сервиса; устаревший кэш очищается
        /// (локальные документы остаются)
        /// </summary>
        public static void CheckCacheActual()
        {
            // The file sits inside the cache folder, so it is written again after the cache is
            // cleared below.
            string versionFile = Path.Combine(Mapper.UserCachePath, CACHE_VERSION_FILE);
            try
            {
                // A missing or unreadable file leaves version at 0, because TryParse sets its out
                // value to 0 on failure.
                int version = 0;
                if (File.Exists(versionFile))
                    int.TryParse(File.ReadAllText(versionFile).Trim(), out version);

                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка проверки версии кэша. {0}", gsr.L));
                    return;
                }
                ServerQueryResult res = gsr.Service.CheckCacheVersion(version);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка проверки версии кэша. {0}", res.L));
                    return;
                }
                // Convert.ToInt32(null) is 0, so a null D counts as an up-to-date cache. Example:
                // file holds 5 and the service returns 7, so the cache is cleared and the file
                // gets 7; a return of 0 changes nothing.
                int serverVersion = Convert.ToInt32(res.D);
                // 0 - кэш актуален
                if (serverVersion <= 0)
                    return;
                ClientLogger.Debug(string.Format("Кэш устарел ({0} < {1}), очищаем.", version, serverVersion));
                Mapper.ClearUserCache(true);
                // The folder is recreated first so WriteAllText has a directory even if clearing
                // removed it.
                Directory.CreateDirectory(Mapper.UserCachePath);
                // Storing the service number makes the next check send it, so the same counter
                // does not clear the cache again.
                File.WriteAllText(versionFile, serverVersion.ToString());
            }
            catch (Exception ex)
            {
                // On any failure the cache is left as it is; this check never throws to its
                // caller.
                ClientLogger.Error("Ошибка проверки версии кэша.", ex);
            }
        }

        #endregion

        #region Выборки

        /// <summary>
        /// Выполняет запрос на сервере. Успешный результат - ServerQueryResult с DataSet в D.
        /// </summary>
        public static ServerResult GetDataSet(string sql)
        {
            // Errors come back as result objects, never as exceptions.
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failed get becomes a result with null data carrying gsr.U and gsr.L.
                if (!gsr.S)
                    return ServiceWrapper.GetResultObject(null, false, gsr.U, gsr.L);
                // The SQL text is serialized and compressed before sending; the reply D is read as
                // packed bytes.
                ServerQueryResult res = gsr.Service.ExecutePackedDataSet(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));
                // A failed query result is returned unchanged, so the caller sees the service's
                // own messages.
                if (!res.S)
                    return res;
                // "as byte[]" gives null when D holds something else; the unpacked DataSet is
                // wrapped in a new result marked true.
                return ServiceWrapper.GetResultObject(Misc.UnPackData<DataSet>(res.D as byte[]), true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка выполнения запроса [{0}]", sql), ex);
                // The exception itself is passed to the result builder along with the null data.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion

        #region Сообщения об ошибках

        /// <summary>
        /// Показывает ошибку вызова сервиса. true - была ошибка.
        /// </summary>
        public static bool ShowErrMsg(VALSANO.Web.SmartBudget.KSPrimary.ServerResult result, string message)
        {
            // A null result counts as an error but is only logged; no message box is shown.
            if (result == null)
            {
                ClientLogger.Error(string.Format("{0}Нет результата.", message));
                return true;
            }
            // S, U and L go to the success, user message and log message parameters of the private
            // overload.
            return ShowErrMsg(result.S, result.U, result.L, message);
        }

        /// <summary>
        /// Показывает ошибку получения сервиса. true - была ошибка.
        /// </summary>
        public static bool ShowErrMsg(ServerGetResult result, string message)
        {
            if (result == null)
            {
                ClientLogger.Error(string.Format("{0}Нет результата.", message));
                return true;
            }
            return ShowErrMsg(result.S, result.U, result.L, message);
        }

        /// <summary>
        /// Показывает ошибку загрузки объекта. true - была ошибка; отмененная загрузка (нет объекта
        /// или результата) - тоже ошибка, но без сообщения.
        /// </summary>
        public static bool ShowErrMsg(ILoadResult obj, string message)
        {
            // A load that never ran is logged at Debug level with no message box, yet still
            // returns true so the caller stops.
            if (obj == null || obj.LoadResult == null)
            {
                ClientLogger.Debug(string.Format("{0}Загрузка не выполнялась.", message));
                return true;
            }
            return ShowErrMsg(obj.LoadResult, message);
        }

        /// <summary>
        /// message is a prefix: it is joined directly to the log text for the log and to the user
        /// text for the box, so callers end it with a space, e.g. "Ошибка выполнения сервисного
        /// режима. ".
        /// </summary>
        private static bool ShowErrMsg(bool success, string userMessage, string logMessage, string message)
        {
            if (success)
                return false;
            ClientLogger.Error(string.Format("{0}{1}", message, logMessage));
            MessageBox.Show(string.Format("{0}{1}", message, userMessage), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        #endregion

        #region Плагины

        /// <summary>
        /// Выполняет сценарий плагинов: XML, каждый элемент которого несет в тексте строку вызова
        /// плагина; не XML - сами строки вызова (по одной в строке)
        /// </summary>
        public static void ExecuteXmlPlugins(object sender, string xml, ArgumentResolverHandler argResolver)
        {
            // An empty script does nothing.
            if (Misc.IsStringEmpty(xml))
                return;
            XmlDocument doc = new XmlDocument();
            try
            {
                // Whether the text parses as XML decides which mode runs.
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                // Text that is not XML goes to a single ExecutePlugin call as it is, without
                // trimming.
                Utils.ExecutePlugin(xml, null, argResolver);
                return;
            }
            // The XPath picks the root and every descendant that has no child elements. Example:
            // <a><b>x</b><c>y</c></a> runs "x" and then "y" in document order; a root with no
            // child elements runs its own text.
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("descendant-or-self::*[not(*)]"))
            {
                // Blank leaves are skipped, and the text is trimmed before the call.
                if (!Misc.IsStringEmpty(node.InnerText))
                    Utils.ExecutePlugin(node.InnerText.Trim(), null, argResolver);
            }
        }

        #endregion

        #region Документы

        /// <summary>
        /// Наименование объекта по коду (с сервиса); "" - не удалось получить
        /// </summary>
        public static string GetObjectName(string objectCode)
        {
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failed get returns "" without a log entry.
                if (!gsr.S)
                    return "";
                ServerQueryResult res = gsr.Service.GetObjectName(SmartClientSettings.ConnectionString, objectCode);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения наименования объекта [{0}]. {1}", objectCode, res.L));
                    return "";
                }
                return res.D == null ? "" : res.D.ToString();
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка получения наименования объекта [{0}]", objectCode), ex);
                return "";
            }
        }

        /// <summary>
        /// Номер строки координаты (у одиночной координаты - 0)
        /// </summary>
        public static int GetRowNum(IDataCoordinates coord)
        {
            // A null coordinate gives -1, which is kept apart from the 0 of a single coordinate.
            return coord == null ? -1 : coord.GetRowNum();
        }

        /// <summary>
        /// Схема черновиков (проектов) документов: код DOCUMENTS_T...
        /// </summary>
        public static bool IsDraftSchema(DocumentSchema schema)
        {
            // The prefix check ignores case, and a null schema is never a draft schema.
            return schema != null && schema.ObjectCode.StartsWith(DRAFT_PREFIX, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Есть ли среди документов links локальные (сохраненные на этом компьютере)
        /// </summary>
        public static bool HasLocalDocuments(DocumentSchema schema, string[] links)
        {
            if (links == null)
                return false;
            foreach (string link in links)
            {
                // Each Document is built with no list only to read IsCached; empty links are
                // skipped and the first cached one ends the scan.
                if (!Misc.IsStringEmpty(link) && new Document(schema, link, (IDocumentList)null).IsCached)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Можно ли менять документ на сервере (GetObjectFlags); message - почему нельзя
        /// </summary>
        public static bool IsAllowServerModify(string objectCode, string link, out string message)
        {
            // message is set on every path; it stays "" when modifying is allowed and there are no
            // flags.
            message = "";
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                {
                    message = gsr.U;
                    return false;
                }
                ServerQueryResult res = gsr.Service.GetObjectFlags(SmartClientSettings.ConnectionString, objectCode, link);
                if (!res.S)
                {
                    message = res.U;
                    ClientLogger.Error(string.Format("Ошибка получения признаков документа [{0}, {1}]. {2}", objectCode, link, res.L));
                    return false;
                }
                DataTable flags = Misc.UnPackData<DataTable>(res.D as byte[]);
                // No flag rows means the document may be modified, with an empty message.
                if (flags == null || flags.Rows.Count == 0)
                    return true;
                // Only the first row is read, and a DBNull msg becomes "".
                message = flags.Rows[0]["msg"] == DBNull.Value ? "" : flags.Rows[0]["msg"].ToString();
                // can_modify must read exactly "1"; values such as "0", "" or "True" give false,
                // while msg may still carry a reason.
                return flags.Rows[0]["can_modify"].ToString() == "1";
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка получения признаков документа [{0}, {1}]", objectCode, link), ex);
                // The exception text becomes the reason shown to the caller.
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Выполняет сервисный режим toolCode документов links типа objectCode; протокол
        /// показывается
        /// </summary>
        public static void ExecServiceModule(string objectCode, string toolCode, string[] links)
        {
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // Both checks show the error through ShowErrMsg and stop before any protocol is
                // shown.
                if (ShowErrMsg(gsr, "Ошибка выполнения сервисного режима. "))
                    return;
                ServerQueryResult res = gsr.Service.ExecuteServiceMode(SmartClientSettings.ConnectionString, objectCode, toolCode, links);
                if (ShowErrMsg(res, "Ошибка выполнения сервисного режима. "))
                    return;
                // D is unpacked to the protocol text and shown in a modal FormPrint, which the
                // using block disposes.
                using (FormPrint form = new FormPrint(Misc.UnPackData<string>(res.D as byte[])))
                {
                    form.Text = "Протокол сервисного режима";
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка выполнения сервисного режима [{0}, {1}]", objectCode, toolCode), ex);
                // The user sees a general message; the details go only to the log.
                MessageBox.Show("Ошибка выполнения сервисного режима.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Располагает колонки таблицы в порядке описаний columns (колонки без описания - после)
        /// </summary>
        public static void OrderColumns(DataTable table, IEnumerable<ColumnDescription> columns)
        {
            if (table == null || columns == null)
                return;
            // index is the next position to fill; columns already placed occupy 0 to index-1.
            int index = 0;
            foreach (ColumnDescription column in columns)
            {
                // Descriptions with an empty FieldData or a name not in the table are skipped and
                // use no position.
                if (Misc.IsStringEmpty(column.FieldData) || !table.Columns.Contains(column.FieldData))
                    continue;
                DataColumn dataColumn = table.Columns[column.FieldData];
                // A column already placed, as when it is described twice, stays where it is.
                // Example: table a,b,c with descriptions b,a gives b at 0 and then a at 1, so
                // b,a,c, and the undescribed c ends up last.
                if (dataColumn.Ordinal < index)
                    continue;
                dataColumn.SetOrdinal(index++);
            }
        }

        /// <summary>
        /// Все элементы вида T среди элементов controls (с вложенными)
        /// </summary>
        public static T[] GetControls<T>(Control.ControlCollection controls) where T : Control
        {
            List<T> result = new List<T>();
            // A null collection gives an empty array, which also ends the recursion.
            if (controls == null)
                return result.ToArray();
            foreach (Control control in controls)
            {
                T found = control as T;
                if (found != null)
                    result.Add(found);
                // The search goes depth first: a parent comes before its children, and the
                // children of a matching control are searched as well.
                result.AddRange(GetControls<T>(control.Controls));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Дата из строки: дд.мм.гггг, дд.мм.гг, гггг-мм-дд или в формате системы
        /// </summary>
        public static bool TryParseDate(string text, out DateTime date)
        {
            // null is treated as an empty string.
            string value = (text ?? "").Trim();
            // Fixed formats are tried first with the invariant culture. Example: "5.3.24" matches
            // d.M.yy and gives 5 March 2024; "2024-03-05" matches yyyy-MM-dd.
            if (DateTime.TryParseExact(value, new[] { "dd.MM.yyyy", "d.M.yyyy", "dd.MM.yy", "d.M.yy", "yyyy-MM-dd", "dd.MM.yyyy H:mm:ss" },
                                       CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return true;
            // Otherwise the current culture decides, so the same text may be read differently on
            // another system.
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
        }

        #endregion
    }
}
