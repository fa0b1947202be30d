/*
 * Builds the web-service proxy used for calls to the application server, and wraps call outcomes
 * in ServerResult objects. GetService first checks authorization (unless the caller passes false),
 * then checks that the connection string is not empty. Only after both checks does it build
 * KSSmartService from the address and timeout in SmartClientSettings. Every failure path returns a
 * result with S left unset and U and L filled, so callers must check S before using Service. The
 * GetResultObject overloads wrap data, a success flag and messages, or a caught exception, into a
 * ServerQueryResult; web errors get their user text from GetWebExceptionMessage.
 */
using System;
using System.Net;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace KSCommon.Services
{
    /// <summary>
    /// Получение прокси веб-сервиса и результатов вызова
    /// </summary>
    public static class ServiceWrapper
    {
        /// <summary>
        /// Прокси веб-сервиса для авторизованного пользователя
        /// </summary>
        public static ServerGetResult GetService(string connectionString)
        {
            return GetService(connectionString, true);
        }

        /// <summary>
        /// Прокси веб-сервиса по адресу и таймауту из настроек.
        /// </summary>
        /// <param name="connectionString">Строка соединения, с которой будет работать сервис</param>
        /// <param name="checkAuthorization">false - до авторизации (проверка соединения при логине)</param>
        public static ServerGetResult GetService(string connectionString, bool checkAuthorization)
        {
            ServerGetResult result = new ServerGetResult();
            // Authorization is checked first, so an unauthorized caller gets that message even
            // when the connection string is also empty. Passing false skips this check, as on the
            // login connection test.
            if (checkAuthorization && !SmartClientSettings.Authorized)
            {
                result.U = "Пользователь не авторизован";
                result.L = result.U;
                return result;
            }
            if (Misc.IsStringEmpty(connectionString))
            {
                result.U = "Не задана строка соединения с SQL-сервером";
                result.L = result.U;
                return result;
            }
            try
            {
                // Any exception thrown while building the proxy or setting its timeout is logged
                // and turned into a failed result instead of propagating to the caller.
                result.Service = new KSSmartService(SmartClientSettings.AppServer);
                result.Service.Timeout = SmartClientSettings.ServiceTimeout;
                // S is set only after both the proxy and its timeout are in place.
                result.S = true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка создания прокси веб-сервиса " + SmartClientSettings.AppServer, ex);
                result.U = string.Format("Неверный адрес веб-сервиса [{0}]", SmartClientSettings.AppServer);
                // L receives the full exception text with its stack trace, while U shows only the
                // configured address.
                result.L = ex.ToString();
            }
            return result;
        }

        public static ServerResult GetResultObject(object data, bool success)
        {
            return new ServerQueryResult(data, success);
        }

        public static ServerResult GetResultObject(object data, bool success, string userMessage, string logMessage)
        {
            return new ServerQueryResult(data, success, userMessage, logMessage);
        }

        /// <summary>
        /// Неуспешный результат по исключению: пользователю - текст ошибки, в лог - всё исключение
        /// </summary>
        public static ServerResult GetResultObject(object data, Exception ex)
        {
            // For a WebException the user text depends on its status, and any other exception
            // shows its Message. The full ex.ToString() always goes to the log message, and the
            // result is always unsuccessful.
            string message = ex is WebException ? GetWebExceptionMessage((WebException)ex) : ex.Message;
            return new ServerQueryResult(data, false, message, ex.ToString());
        }

        /// <summary>
        /// Текст ошибки обращения к веб-сервису для пользователя
        /// </summary>
        public static string GetWebExceptionMessage(WebException wex)
        {
            switch (wex.Status)
            {
                case WebExceptionStatus.Timeout:
                    return "Превышено время ожидания ответа веб-сервиса.";
                // A connection failure and a failed name lookup both give the same "unavailable"
                // text, which names the configured AppServer address.
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.NameResolutionFailure:
                    return string.Format("Веб-сервис [{0}] недоступен.", SmartClientSettings.AppServer);
                case WebExceptionStatus.ProtocolError:
                    // A protocol error that carries an HttpWebResponse reports the numeric status
                    // code and its description, for example "Веб-сервис вернул ошибку: 404 Not
                    // Found.". Without such a response, the exception's own message is used.
                    HttpWebResponse response = wex.Response as HttpWebResponse;
                    return response != null
                        ? string.Format("Веб-сервис вернул ошибку: {0} {1}.", (int)response.StatusCode, response.StatusDescription)
                        : wex.Message;
                default:
                    return wex.Message;
            }
        }
    }
}
