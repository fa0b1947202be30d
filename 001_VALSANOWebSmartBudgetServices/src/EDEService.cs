using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Электронный прием документов из файлов обмена и выгрузка документов в файлы обмена
    /// </summary>
    public static class EDEService
    {
        #region Электронный прием

        /// <summary>
        /// Получить список документов файла обмена для отбора перед приемом
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="packedScript">упакованный скрипт клиента: таблицы схемы документа, таблицы формата
        /// обмена с данными файла и #eod_filename</param>
        /// <param name="objectCode">код вида документов, в который принимаются документы</param>
        /// <returns>упакованный DataSet: документ файла в строке, link - номер записи документа в файле</returns>
        public static ServerQueryResult EDEGetDocumentList(string connectionString, byte[] packedScript, string objectCode)
        {
            SqlConnection sqlConnection = null;
            try
            {
                Logger.Debug(string.Format("Электронный прием, список документов файла [{0}]. {1}", objectCode, Utils.GetConnParams(connectionString)));
                string script = Misc.UnPackData<string>(packedScript);
                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                // The client's temporary tables live only in the session that made them, so the
                // script and the procedure that reads them run on the same connection.
                DataSet ds = RunScriptAndProcedure(sqlConnection, script, "exec dbo.SIMPLEEOD_GETDOCLIST @cObjCode = @objCode", objectCode);
                sqlConnection.Close();
                if (ds.Tables.Count == 0)
                {
                    return new ServerQueryResult(null, false, "Не получен список документов файла", "Процедура SIMPLEEOD_GETDOCLIST не вернула выборку");
                }
                ds.Tables[0].TableName = "EdeDocuments";
                Logger.Debug(string.Format("Документов в файле: {0}. {1}", ds.Tables[0].Rows.Count, Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (SqlException se)
            {
                Logger.Error(string.Format("Ошибка разбора файла обмена. {0} {1}", SqlCommon.DetailedSqlExceptionMessage(se), Utils.GetConnParams(connectionString)), se);
                return new ServerQueryResult(null, false, se.Message, se.Message);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения списка документов файла обмена. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Принять отобранные документы файла обмена
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="packedScript">упакованный скрипт клиента: скрипт списка документов и #smartedelinks
        /// с номерами записей отобранных документов</param>
        /// <param name="objectCode">код вида документов, в который принимаются документы</param>
        /// <returns>упакованный html-протокол приема; успех - принят хотя бы один документ</returns>
        public static ServerQueryResult EDESaveDocuments(string connectionString, byte[] packedScript, string objectCode)
        {
            SqlConnection sqlConnection = null;
            try
            {
                Logger.Debug(string.Format("Электронный прием, сохранение документов [{0}]. {1}", objectCode, Utils.GetConnParams(connectionString)));
                string script = Misc.UnPackData<string>(packedScript);
                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                DataSet ds = RunScriptAndProcedure(sqlConnection, script, "exec dbo.SIMPLEEOD_SAVEDOCS @cObjCode = @objCode", objectCode);
                sqlConnection.Close();
                // The procedure answers with the reception (its first table holds the counts) and
                // the result of each chosen document; both become tables of the protocol.
                if (ds.Tables.Count < 2 || ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "Не получен протокол приема", "Процедура SIMPLEEOD_SAVEDOCS не вернула протокол");
                }
                int saved = Convert.ToInt32(ds.Tables[0].Rows[0]["Принято"]);
                string protocol = HTMLReport.GetHtmlCode(ds, connectionString).HTMLCode;
                Logger.Debug(string.Format("Принято документов: {0} из {1}. {2}", saved, ds.Tables[1].Rows.Count, Utils.GetConnParams(connectionString)));
                if (saved == 0)
                {
                    // The protocol goes back with the failure too, so the user sees why each
                    // document was refused.
                    return new ServerQueryResult(Misc.SerializeAndCompress(protocol), false, "Ни один документ не принят", "Ни один документ не принят");
                }
                return new ServerQueryResult(Misc.SerializeAndCompress(protocol), true);
            }
            catch (SqlException se)
            {
                Logger.Error(string.Format("Ошибка приема документов. {0} {1}", SqlCommon.DetailedSqlExceptionMessage(se), Utils.GetConnParams(connectionString)), se);
                return new ServerQueryResult(null, false, se.Message, se.Message);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка приема документов файла обмена. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Выполнить скрипт клиента, затем процедуру приема на том же соединении
        /// </summary>
        private static DataSet RunScriptAndProcedure(SqlConnection sqlConnection, string script, string procedureCall, string objectCode)
        {
            int timeout = Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString);
            // The client's script is run as it was built, as one batch without parameters, so its
            // temporary tables stay in the session after it ends.
            SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, script, timeout);
            return SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, procedureCall, timeout, TextParameter("@objCode", objectCode));
        }

        #endregion

        #region Настройки разбора

        /// <summary>
        /// Получить настройку замены запрещенных символов формата файла обмена
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="nastrCode">код настройки (формата файла обмена)</param>
        /// <returns>строка пар символов: первый символ пары заменяется вторым (пустая - замен нет)</returns>
        public static ServerQueryResult GetReplaceSetting(string connectionString, string nastrCode)
        {
            const string cmd = "select dbo.ov_val(f.link, 'EOD_CHAR_TRANSLATE') as value from object_var f where f.object = dbo.obj_id('SIMPLEEOD_FORMAT') and f.code = @code";
            try
            {
                Logger.Debug(string.Format("Запрос настройки замены символов [{0}]. {1}", nastrCode, Utils.GetConnParams(connectionString)));
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@code", nastrCode));
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    Logger.Warn(string.Format("Не найден формат файла обмена [{0}]. {1}", nastrCode, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, string.Format("Не найден формат файла обмена {0}", nastrCode), string.Format("Не найден формат файла обмена {0}", nastrCode));
                }
                return new ServerQueryResult(Convert.ToString(ds.Tables[0].Rows[0]["value"]), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения настройки замены символов [{0}]. {1}", nastrCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получить настройки разбора назначения платежа
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <returns>массив строк: [0] - разбирать ли назначение платежа (True/False), [1] - битовая маска шаблонов разбора</returns>
        public static ServerQueryResult GetParseSettings(string connectionString)
        {
            try
            {
                Logger.Debug(string.Format("Запрос настроек разбора назначения платежа. {0}", Utils.GetConnParams(connectionString)));
                string kbkEnabled = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_EOD_NAZNPLAT_KBK", "BIT_VALUE");
                string template = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_EOD_NAZNPLAT_TEMPLATE", "CHAR_VALUE");
                int mask;
                if (kbkEnabled == null || template == null || !int.TryParse(template.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out mask))
                {
                    Logger.Error(string.Format("Не заданы настройки разбора назначения платежа [{0}, {1}]. {2}", kbkEnabled, template, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "Не заданы настройки разбора назначения платежа", "Не заданы настройки разбора назначения платежа");
                }
                string[] settings = new string[2];
                // The client reads the flag with bool.TryParse and the mask with int.TryParse.
                settings[0] = (kbkEnabled.Trim() == "1").ToString();
                settings[1] = mask.ToString(CultureInfo.InvariantCulture);
                return new ServerQueryResult(settings, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения настроек разбора назначения платежа. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        #endregion

        #region Выгрузка

        /// <summary>
        /// Получить файлы обмена документов
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="documentCode">код вида документов</param>
        /// <param name="links">линки документов через запятую</param>
        /// <returns>упакованная таблица: FILENAME - имя файла, text - текст файла</returns>
        public static ServerQueryResult GetFilesData(string connectionString, string documentCode, string links)
        {
            try
            {
                Logger.Debug(string.Format("Получение файлов обмена [{0}: {1}]. {2}", documentCode, links, Utils.GetConnParams(connectionString)));
                if (Misc.IsStringEmpty(links))
                {
                    return new ServerQueryResult(null, false, "Не переданы документы для выгрузки", "Не переданы линки документов");
                }
                foreach (string link in links.Split(','))
                {
                    long number;
                    if (!long.TryParse(link.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        return new ServerQueryResult(null, false, "Неверный список документов", string.Format("Неверный линк документа [{0}]", link));
                    }
                }
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec dbo.SIMPLEEOD_GETFILES @cObjCode = @objCode, @cLinks = @links",
                    Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@objCode", documentCode), TextParameter("@links", links));
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "Не найдены документы для выгрузки", string.Format("Не найдены документы [{0}: {1}]", documentCode, links));
                }
                DataTable files = ds.Tables[0];
                files.TableName = "EdeFiles";
                return new ServerQueryResult(Misc.SerializeAndCompress(files), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения файлов обмена [{0}: {1}]. {2}", documentCode, links, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        #endregion

        private static SqlParameter TextParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.VarChar);
            parameter.Value = value ?? string.Empty;
            return parameter;
        }
    }
}
