using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.KSPrimary.SQL
{
    /// <summary>
    /// Выполнение запросов на открытом подключении
    /// </summary>
    public static class SqlCommon
    {
        /// <summary>
        /// Получить значение выборки строкой (null, если значения нет)
        /// </summary>
        /// <param name="sqlConnection">подключение</param>
        /// <param name="sql">текст запроса</param>
        public static string GetScalar(SqlConnection sqlConnection, string sql)
        {
            object result = SqlHelper.ExecuteScalar(sqlConnection, CommandType.Text, sql, sqlConnection.ConnectionTimeout);
            return result == null || result == DBNull.Value ? null : result.ToString();
        }
    }
}
