using System;
using System.Data.SqlClient;
using VALSANO.Web.SmartBudget.Serialize;
using VALSANO.Web.SmartBudget.Services;

namespace VALSANO.Web.SmartBudget.BLL.Web
{
    /// <summary>
    /// Проверка соединения с SQL-сервером по строке подключения клиента
    /// </summary>
    public static class AuthorizationService
    {
        #region Константы

        /// <summary>
        /// соединение установлено
        /// </summary>
        private const string SUCCESS = "SUCCESS";

        /// <summary>
        /// сервер отказал во входе (неверное имя пользователя или пароль)
        /// </summary>
        private const string LOGIN_FAILED = "LOGIN FAILED";

        /// <summary>
        /// соединение не установлено по другой причине
        /// </summary>
        private const string FAILED = "FAILED";

        /// <summary>
        /// номера ошибок SQL Server, которыми он отказывает во входе
        /// </summary>
        private static readonly int[] LoginErrorNumbers = { 18456, 18470, 18487, 18488 };

        #endregion

        #region Функции

        /// <summary>
        /// проверить соединение с SQL-сервером, вернуть код результата
        /// </summary>
        /// <param name="connectionString">строка подключения клиента</param>
        /// <param name="t">признак прежнего вызова, не используется</param>
        public static string TestConnection(string connectionString, bool t)
        {
            return TestSqlConnection(connectionString).Rt;
        }

        /// <summary>
        /// проверить соединение с SQL-сервером
        /// </summary>
        /// <param name="connectionString">строка подключения клиента</param>
        /// <returns>код результата и текст ошибки</returns>
        public static SqCnTrOb TestSqlConnection(string connectionString)
        {
            var res = new SqCnTrOb();
            try
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                }
                res.Rt = SUCCESS;
                Logger.Debug("Соединение с SQL-сервером установлено. " + Utils.GetConnParams(connectionString));
            }
            catch (SqlException se)
            {
                res.Rt = Array.IndexOf(LoginErrorNumbers, se.Number) >= 0 ? LOGIN_FAILED : FAILED;
                res.Er = se.Message;
                Logger.Error("Ошибка соединения с SQL-сервером. " + Utils.GetConnParams(connectionString), se);
            }
            catch (Exception ex)
            {
                res.Rt = FAILED;
                res.Er = ex.Message;
                Logger.Error("Ошибка соединения с SQL-сервером. " + Utils.GetConnParams(connectionString), ex);
            }
            return res;
        }

        #endregion
    }
}
