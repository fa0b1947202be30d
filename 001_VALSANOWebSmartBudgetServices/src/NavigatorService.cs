using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Класс реализует метод получения навигатора
    /// </summary>
    public static class NavigatorService
    {
        /// <summary>
        /// Метод возвращает сжатую сериализованную таблицу навигатора, полученную из БД пользователя через хранимую процедуру Navigator.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static ServerQueryResult GetNavigatorTree(string connectionString)
        {
            try
            {
                // The fixed parameter nCut = 1 is part of the query text, so callers cannot vary
                // it; the timeout is resolved per connection string.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    "exec [dbo].[Navigator] @nCut = 1", Utils.ExtSqlCmdTimeout(connectionString));
                // Only the first result table is serialized; an empty result set makes Tables[0]
                // throw, and the catch below reports that as a failure.
                return new ServerQueryResult(KSZipHandler.Compress(ObjectSerializer.Serialize(ds.Tables[0]).ToArray()), true);
            }
            catch (Exception ex)
            {
                // Connection parameters are logged to identify the user's database, and errors are
                // returned in the result rather than rethrown.
                Logger.Error("Ошибка получения навигатора. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }
}
