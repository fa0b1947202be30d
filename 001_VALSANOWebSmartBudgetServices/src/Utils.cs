/*
 * Helpers shared by the services. They parse the connection string for the timeout, the login and
 * password-free text for logs, and read the current user's admin flags from the account list. They
 * also read and write appSettings values in memory and in CacheCounter.config, and run a service
 * mode whose result sets are rendered as HTML. Most helpers log and return a default instead of
 * throwing, except on an empty connection string.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// дополнительные функции
    /// </summary>
    public static class Utils
        // псевдо-синглетон, пользуемся тем, что серверный класс все-равно в единственом экземпляре
    {
        /// <summary>
        /// The same name serves as the GetSection key and as the XML element searched for in
        /// CacheCounter.config.
        /// </summary>
        private const string SETTINGS_SECTION = "appSettings";

        #region номер версии
        /// <summary>
        /// получить версию БИС
        /// </summary>
        /// <returns></returns>
        public static ServerQueryResult GetBksVersion(string connectionStr)
        {
            try
            {
                System.Data.DataSet ds = SqlHelper.ExecuteDataset(connectionStr, System.Data.CommandType.Text, "exec get_val_1 'PROJECT', 'RELEASE_NUMBER',NULL", Utils.ExtSqlCmdTimeout(connectionStr));
                // Separate checks give distinct messages for a missing table and a missing row.
                // The value returned is the raw VALUE cell of the first row.
                if (ds.Tables.Count == 0)
                {
                    return new ServerQueryResult(null, false, "", "Возвращено 0 таблиц. Получение версии БКС невозможно");
                }
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "", "Возвращено 0 рядов. Получение версии БКС невозможно");
                }
                return new ServerQueryResult(ds.Tables[0].Rows[0]["VALUE"], true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения версии БКС.  {0}", Utils.GetConnParams(connectionStr)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        #endregion

        #region Строка подключения

        /// <summary>
        /// получить таймаут выполнения запросов
        /// </summary>
        /// <returns></returns>
        public static int ExtSqlCmdTimeout(string connectionStr)
        {
            // The throw happens before the try, so it is not turned into the default 60 here and
            // reaches the caller.
            if (Misc.IsStringEmpty(connectionStr))
                throw new ArgumentNullException("connectionStr", "Невозможно получить значение таймаута из неиинициализированной строки");

            try
            {
                var sb = new SqlConnectionStringBuilder(connectionStr);
                // The Connect Timeout keyword, which defaults to 15 when absent, is what every
                // caller passes as the command timeout.
                return sb.ConnectTimeout;
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка разбора строки подключения. Возвращаем значение по умолчанию == 60. " + Utils.GetConnParams(connectionStr), ex);
                return 60;
            }
        }

        /// <summary>
        /// очистить строку подключения 
        /// </summary>
        /// <returns></returns>
        public static string CleanConnectionString(string connectionString)
        {
            if (Misc.IsStringEmpty(connectionString))
                throw new ArgumentNullException("connectionString", "Невозможно получить строку подключения без пароля из неиинициализированной строки");

            try
            {
                var sb = new SqlConnectionStringBuilder(connectionString);
                // The password is blanked so that the returned string can be written to logs. An
                // unparsable string returns "".
                sb.Password = "";
                return sb.ConnectionString;
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка разбора строки подключения. " + Utils.GetConnParams(connectionString), ex);
                return "";
            }
        }

        /// <summary>
        /// получить параметры подключения
        /// </summary>
        /// <returns></returns>
        public static string GetConnParams(string connectionString)
        {
            //параметры подключения (добавляем в конец для облегчения контроля)
            try
            {
                // On failure the password-free string is logged through CleanConnectionStringSafe
                // and not CleanConnectionString. The latter logs through GetConnParams on its own
                // failure, which would loop back here.
                return Misc.GetConnectParams(connectionString);
            }
            catch (Exception exp)
            {
                Logger.Error("Ошибка разбора строки подключения.  " + CleanConnectionStringSafe(connectionString), exp);
                return "";
            }
        }

        /// <summary>
        /// строка подключения без пароля для записи в журнал
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        private static string CleanConnectionStringSafe(string connectionString)
        {
            try
            {
                // This repeats CleanConnectionString without the empty check and without logging,
                // so any failure simply yields "".
                var sb = new SqlConnectionStringBuilder(connectionString);
                sb.Password = "";
                return sb.ConnectionString;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// получить имя пользователя из строки подключения
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetUserName(string connectionString)
        {
            try
            {
                var sb = new SqlConnectionStringBuilder(connectionString);
                // This is the SQL login used to find the user's row in the account lists. Only
                // FormatException is handled here, and any other exception reaches the caller.
                return sb.UserID;
            }
            catch (FormatException fex)
            {
                Logger.Error(string.Format("Неверный формат строки подключения [{0}]", CleanConnectionStringSafe(connectionString)), fex);
                return "";
            }
        }

        #endregion

        #region Пользователи

        /// <summary>
        /// получить данные пользователя 
        /// 
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static UserData GetUserData(string connectionString)
        {
            try
            {
                //функция эмуляции значений сеансов при работе БИС 2009
                System.Data.DataSet ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, "exec admin_users_groups @cMode = 'get_users_list'", Utils.ExtSqlCmdTimeout(connectionString));
                
                // A result with no table yields null, which callers treat as a user without
                // rights.
                if (ds.Tables.Count == 0) return null;

                //найти текущего пользователя
                System.Data.DataRow[] drs = ds.Tables[0].Select(string.Format("NAME='{0}'", Utils.GetUserName(connectionString)));
                // Rows are matched on NAME equal to the login from the connection string. No match
                // returns null.
                if (drs.Length == 0) return null;

                var res = new UserData();

                //определить тип учетной записи 
                int tmp;
                // Any positive ADM_SYS sets IsSysAdmin. A null or non-numeric cell leaves the flag
                // false.
                if (int.TryParse(drs[0]["ADM_SYS"].ToString(), out tmp))
                    res.IsSysAdmin = tmp > 0;

                // IsComplexAdmin is set only when ADM_ARM is exactly 4.
                if (int.TryParse(drs[0]["ADM_ARM"].ToString(), out tmp))
                    res.IsComplexAdmin = tmp == 4;

                return res;
            }
            catch (FormatException fex)
            {
                // Only FormatException is handled, so database errors propagate to the caller.
                Logger.Error(string.Format("Не удалось получить данные пользователя [{0}]", Utils.GetConnParams(connectionString)), fex);
                return null;
            }
        }
        #endregion

        #region Работа с web.config
        /// <summary>
        /// получить значение настройки из файла web.config
        /// </summary>
        /// <param name="settingCode"></param>
        /// <returns></returns>
        public static string GetWebConfigSettingValue(string settingCode)
        {
            try
            {
                // This needs HttpContext.Current. Without it the NullReferenceException is caught
                // and "" is returned.
                object curObj = HttpContext.Current.GetSection(SETTINGS_SECTION);

                Object settingsObject = curObj as NameValueCollection;
                if (settingsObject == null) return "";

                var nvcSettings = (NameValueCollection)settingsObject;

                // GetValues returns null for a missing key. When a key appears more than once,
                // only the first value is used.
                string[] vals = nvcSettings.GetValues(settingCode);
                if (vals != null && vals.Length > 0)
                {
                    return vals[0];
                }

                return "";
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения значения настройки {0}", settingCode), ex);
                return "";
            }
        }

        /// <summary>
        /// записать значение настройки в файл web.config
        /// </summary>
        /// <param name="settingCode"></param>
        /// <returns></returns>
        public static bool SetWebConfigSettingValue(string settingCode, string value)
        {
            try
            {
                object curObj = HttpContext.Current.GetSection(SETTINGS_SECTION);

                Object settingsObject = curObj as NameValueCollection;
                if (settingsObject == null) return false;

                var nvcSettings = (NameValueCollection)settingsObject;
                // The collection is updated before the file, so if Set throws the file is left
                // unchanged and false is returned.
                nvcSettings.Set(settingCode, value);

                // Exceptions from ModifyWebConfig, such as a missing appSettings element or an I/O
                // error, are caught below and give false.
                ModifyWebConfig(settingCode, value);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка записи значения настройки {0}", settingCode), ex);
                return false;

            }
        }

        /// <summary>
        /// запись кэша в файл
        /// </summary>
        /// <param name="settingCode"></param>
        /// <param name="value"></param>
        private static void ModifyWebConfig(string settingCode, string value)
        {
            var config = new XmlDocument();
            // With no resolver, external entities or DTDs referenced by the file are not fetched
            // while it is parsed.
            config.XmlResolver = null;
            // the values live in the file that appSettings of Web.config names (file=): the host reads it when
            // it starts, and a change of it, unlike one of Web.config, does not restart the host mid-request
            string path = HttpContext.Current.Server.MapPath("") + Path.DirectorySeparatorChar + "CacheCounter.config";
            // The file holds only the appSettings element, so it is wrapped in a configuration
            // root to form one document. A missing file starts as an empty appSettings.
            config.LoadXml("<configuration>" + (File.Exists(path) ? File.ReadAllText(path) : "<appSettings />") + "</configuration>");
            XmlNode founded = null;
            // find node
            bool isFound = false;
            foreach (XmlNode node in config.ChildNodes)
            {
                if (node.Name.Equals("configuration", StringComparison.InvariantCultureIgnoreCase))
                {
                    founded = node;
                    isFound = true;
                    break;
                }
            }
            // When loading succeeds, the wrapper always makes configuration the root. The
            // appSettings check fails when the file's own top element is named differently.
            if (!isFound) throw new Exception("Не найдена секция configuration");
            isFound = false;
            foreach (XmlNode node in founded.ChildNodes)
            {
                if (node.Name.Equals(SETTINGS_SECTION, StringComparison.InvariantCultureIgnoreCase))
                {
                    founded = node;
                    isFound = true;
                    break;
                }
            }
            if (!isFound) throw new Exception("Не найдена секция appSettings");

            isFound = false;
            XmlNode cacheNode = null;
            // find correct app settings element
            foreach (XmlNode node in founded.ChildNodes)
            {
                // Non-element nodes such as comments and text have no attributes and are skipped.
                // Keys match without regard to case.
                XmlAttribute keyAttr = node.Attributes == null ? null : node.Attributes["key"];
                if (keyAttr != null && keyAttr.Value.Equals(settingCode, StringComparison.InvariantCultureIgnoreCase))
                {
                    cacheNode = node;
                    isFound = true;
                    break;
                }
            }
            if (isFound)
            {
                // A matching element without a value attribute makes attr null, and the resulting
                // exception ends as false in SetWebConfigSettingValue.
                XmlAttribute attr = cacheNode.Attributes["value"];
                attr.Value = value;
            }
            else
            {
                // The new add element takes the namespace of appSettings, so it is not written
                // with an empty xmlns.
                cacheNode = config.CreateElement("add", founded.NamespaceURI);
                founded.AppendChild(cacheNode);
                XmlAttribute attr = config.CreateAttribute("key");
                attr.Value = settingCode;
                cacheNode.Attributes.Append(attr);
                attr = config.CreateAttribute("value");
                attr.Value = value;
                cacheNode.Attributes.Append(attr);
            }

            // Only the appSettings element is written back, without the wrapper, so the next load
            // wraps the file the same way again.
            File.WriteAllText(path, founded.OuterXml);
            return;
        }

        #endregion

        #region сервисный режим
        /// <summary>
        /// выполнить сервисный режим
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="docCode"></param>
        /// <param name="mode"></param>
        /// <param name="links"></param>
        /// <returns></returns>
        public static ServerQueryResult ExecuteServiceMode(string connectionString, string docCode, string mode, string[] links)
        {
            //строка с входными ссылками 
            var sbCmd = new StringBuilder(string.Format("if object_id('tempdb..{0}') is not null drop table {0} create table {0} (link int)", "#TMP_EXEC_LINKS"));
            try
            {
                // A null links array leaves the temp table empty, and the procedure still runs.
                if (links != null)
                {
                    foreach (string link in links)
                    {
                        // Each link goes through int.Parse, so a non-numeric link throws before
                        // anything is sent, and its number needs no quoting.
                        sbCmd.AppendFormat(" insert into {0} (link) values({1}) ", "#TMP_EXEC_LINKS", int.Parse(link));
                    }
                }
                // Code and mode are quoted and escaped by EscapeSqlString. The temp table's name
                // is passed to the procedure as @cTable.
                sbCmd.AppendFormat("exec EXECUTE_SERVICE_MODES @cDocCode='{0}', @cModeCode='{1}', @cTable={2}", EscapeSqlString(docCode), EscapeSqlString(mode), "#TMP_EXEC_LINKS");

                // Creation, inserts and the procedure call go as one batch because the temp table
                // exists only in this session.
                System.Data.DataSet ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, sbCmd.ToString(), Utils.ExtSqlCmdTimeout(connectionString));
                // All returned result sets are rendered by HTMLReport.GetHtmlCode, and only the
                // HTMLCode string is sent back, compressed.
                HTMLReportData rd = HTMLReport.GetHtmlCode(ds, connectionString);

                return new ServerQueryResult(Misc.SerializeAndCompress(rd.HTMLCode), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения результата сервисного режима. " , ex);

                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// экранировать строку для вставки в текст запроса
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlString(string value)
        {
            // Single quotes are doubled, so it's becomes it''s. A null stays null, which
            // string.Format renders as an empty value between the quotes.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }

    /// <summary>
    /// данные пользователя
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// администратор
        /// </summary>
        public bool IsSysAdmin;
        /// <summary>
        /// комплексный администратор
        /// </summary>
        public bool IsComplexAdmin;

        /// <summary>
        /// True when either flag is set.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return IsSysAdmin || IsComplexAdmin;
            }
        }
    }
}
