/*
 * Checks whether the web service and, through it, the SQL server named in the client settings can
 * be reached, and gathers the outcome into a LoginResult. The service wrapper is obtained from the
 * connection string first. If its S flag is false, the web service is marked unreachable and SQL
 * as Failed. Otherwise the result code of the service's TestSqlConnection is mapped onto a
 * SqlConnectResult. Any exception in these steps is logged and handled like an unreachable
 * service. Last of all, offline work is allowed only when SQL ended as Failed and the stored
 * settings pass HasConnectionString.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.BrateVik
{
    public static class LoginManager
    {
        public static LoginResult TestConnection()
        {
            ClientLogger.Debug(String.Format("Проверка соединения с веб-сервисом [{0}] и SQL-сервером {1}", SmartClientSettings.AppServer, Misc.GetConnectParams(SmartClientSettings.ConnectionString)));

            var result = new LoginResult();

            try
            {
                var serviceResult = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);

                //Проверка доступности веб-сервиса
                if (serviceResult.S)
                {
                    ClientLogger.Debug("Web-сервис, соединение ОК");

                    result.WebServiceAccessible = true;

                    var sqlTest = serviceResult.Service.TestSqlConnection(SmartClientSettings.ConnectionString);

                    // Codes are matched as exact, case-sensitive strings. Any other code, a null
                    // one included, falls to the default branch, which reports Failed and leaves
                    // SqlConnectErrorMessage unset.
                    switch (sqlTest.Rt)
                    {
                        case "SUCCESS":
                            ClientLogger.Debug("SQL, соединение ОК");
                            result.SqlConnectResult = SqlConnectResult.Success;
                            break;
                        // LoginFailed is kept apart from Failed because only Failed can enable
                        // AllowOffline below, so rejected credentials never permit offline work.
                        case "LOGIN FAILED":
                            ClientLogger.Debug("SQL, неверная комбинация имя пользователя, пароль");
                            result.SqlConnectResult = SqlConnectResult.LoginFailed;
                            result.SqlConnectErrorMessage = sqlTest.Er;
                            break;
                        case "FAILED":
                            ClientLogger.Debug(String.Format("SQL, не удалось установить соединение с SQL-сервером [{0}]", sqlTest.Er));
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            result.SqlConnectErrorMessage = sqlTest.Er;
                            break;
                        default:
                            ClientLogger.Debug("SQL, не удалось установить соединение с SQL-сервером");
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            break;
                    }
                }
                else
                {
                    ClientLogger.Error(String.Format("Не удалось установить соединение с web-сервисом. {0}", serviceResult.U));
                    result.WebServiceAccessErrorMessage = serviceResult.U;
                    result.WebServiceAccessible = false;
                    // Marking SQL as Failed here and in the catch block is what lets AllowOffline
                    // turn true when the web service itself cannot be reached.
                    result.SqlConnectResult = SqlConnectResult.Failed;
                }
            }
            catch (Exception e)
            {
                // This catches exceptions from both GetService and TestSqlConnection. The
                // exception message is kept, prefixed, as the web-service error text.
                ClientLogger.Error("Ошибка при проверке соединения, веб-сервис недоступен", e);

                result.WebServiceAccessible = false;
                result.WebServiceAccessErrorMessage = String.Format("Ошибка соединения. {0}", e.Message);
                result.SqlConnectResult = SqlConnectResult.Failed;
            }

            // The check runs in two steps, and the && short-circuits, so HasConnectionString is
            // called only after a Failed outcome. For example, with the service down and all four
            // settings stored, AllowOffline is true. After Success or LoginFailed it is always
            // false.
            result.AllowOffline = result.SqlConnectResult == SqlConnectResult.Failed;
            result.AllowOffline = result.AllowOffline && SmartClientSettings.HasConnectionString(
                SmartClientSettings.UserName, SmartClientSettings.Password,
                SmartClientSettings.SqlServer, SmartClientSettings.DataBase);
            return result;
        }
    }
}
