/*
 * Checks at startup whether the web service and, through it, the SQL server can be reached, and
 * returns a LoginResult describing both. The SQL test runs only when the service answers; any
 * failure or exception marks the SQL connection as failed. Offline work is allowed only when the
 * SQL result is Failed and a stored connection exists for the current user, password, server and
 * database.
 */
using System;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    public static class LoginManager
    {
        #region Методы

        /// <summary>
        /// Метод проверяет наличие соединения с SQL-сервером.
        /// </summary>
        /// <returns>Результат соединения</returns>
        public static LoginResult TestConnection()
        {
            // При старте приложения сначала пробуем подключиться к веб-сервису
            KSBase.ClientLogger.Debug(string.Format("Проверка соединения с веб-сервисом [{0}] и SQL-сервером {1}",
                SmartClientSettings.AppServer,
                KSPrimary.Misc.GetConnParams(SmartClientSettings.ConnectionString)));
            LoginResult result = new LoginResult();
            // Если из-за каких-либо ошибок не получится, то работаем автономно. Во всех случаях подключения к веб-сервису 
            // обернуты на случай ошибок в try-catch.
            try
            {
                // The service is requested for the configured connection string; a result with S
                // false means it could not be reached, and U carries the reason.
                global::KSCommon.Services.ServerGetResult serviceResult = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);
                if (serviceResult.S)
                {
                    KSBase.ClientLogger.Debug("Web-сервис, соединение ОК");
                    result.WebServiceAccessible = true;
                    global::KSCommon.Services.SqCnTrOb conn = serviceResult.Service.TestSqlConnection(SmartClientSettings.ConnectionString);
                    // The server reports the SQL outcome as a status string; only the three known
                    // values are mapped, and error text is kept only for LOGIN FAILED and FAILED.
                    switch (conn.Rt)
                    {
                        case "SUCCESS":
                            KSBase.ClientLogger.Debug("SQL, соединение ОК");
                            result.SqlConnectResult = SqlConnectResult.Success;
                            break;
                        case "LOGIN FAILED":
                            KSBase.ClientLogger.Debug("SQL, неверная комбинация имя пользователя, пароль");
                            result.SqlConnectResult = SqlConnectResult.LoginFailed;
                            result.SqlConnectErrorMessage = conn.Er;
                            break;
                        case "FAILED":
                            KSBase.ClientLogger.Debug(string.Format("SQL, не удалось установить соединение с SQL-сервером [{0}]", conn.Er));
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            result.SqlConnectErrorMessage = conn.Er;
                            break;
                        // Any other status counts as a failed connection, without an error
                        // message.
                        default:
                            KSBase.ClientLogger.Debug("SQL, не удалось установить соединение с SQL-сервером");
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            break;
                    }
                }
                else
                {
                    KSBase.ClientLogger.Error(string.Format("Не удалось установить соединение с web-сервисом. {0}", serviceResult.U));
                    result.WebServiceAccessErrorMessage = serviceResult.U;
                    result.WebServiceAccessible = false;
                    result.SqlConnectResult = SqlConnectResult.Failed;
                }
            } 
			catch (Exception e) 
			{
                // An exception from the service call or the SQL test leaves the service marked
                // inaccessible, even if it had already answered.
                KSBase.ClientLogger.Error("Ошибка при проверке соединения, веб-сервис недоступен", e);
                result.WebServiceAccessible = false;
                result.WebServiceAccessErrorMessage = string.Format("Ошибка соединения. {0}", e.Message);
                result.SqlConnectResult = SqlConnectResult.Failed;
            }

            // A rejected login does not allow offline work; an unreachable service, for example,
            // gives Failed, which allows it when HasConnectionString finds a stored connection for
            // the current credentials.
            result.AllowOffline = result.SqlConnectResult == SqlConnectResult.Failed;
            result.AllowOffline = result.AllowOffline &&
                                SmartClientSettings.HasConnectionString(SmartClientSettings.UserName,SmartClientSettings.Password,
																		SmartClientSettings.SqlServer,SmartClientSettings.DataBase);

            return result;
        }

        #endregion         
    }
}
