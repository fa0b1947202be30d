/*
 * Loads a document toolbar menu. GetToolBar checks its numeric arguments with IsSqlNumber, builds
 * a GET_DOC_MENU call and returns the result serialised and compressed. Bad input or a database
 * error gives a failed ServerQueryResult.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class ToolbarService
    {
        public static ServerQueryResult GetToolBar(string connectionString, string code, string visibility1, string visibility2, string nLink)
        {
            Logger.Debug("Debug = false");
            // Both visibility values are required and must be numbers or the text null. nLink may
            // be empty but otherwise must be numeric. Bad input fails before any query is built.
            if (!IsSqlNumber(visibility1) || !IsSqlNumber(visibility2) || (!Misc.IsStringEmpty(nLink) && !IsSqlNumber(nLink)))
                return new ServerQueryResult(null, false, "", "Неверные параметры запроса тулбара");
            string query = string.Format("GET_DOC_MENU '{0}' , {1}, {2}", code == null ? null : code.Replace("'", "''"), visibility1, visibility2);
            if (!Misc.IsStringEmpty(nLink))
            {
                // When a link is given, that gate row's object_var is passed as a fourth argument.
                // For example, nLink 15 gives DECLARE ... WHERE link = 15 exec GET_DOC_MENU 'X' ,
                // 1, 0, @nLinkObjVar.
                query = string.Format("DECLARE @nLinkObjVar varchar(max) SELECT @nLinkObjVar = object_var  FROM gate WHERE link = {0} exec {1}, @nLinkObjVar", nLink, query);
            }
            
            Logger.Debug(string.Format("Запрос тулбара [{0}]  {1}", query, Utils.GetConnParams(connectionString)));
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка загрузки тулбара. [{0}]  {1}", query, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Applies the same rule as StateService.SqlNumber but returns false instead of throwing.
        /// </summary>
        private static bool IsSqlNumber(string value)
        {
            decimal number;
            return value != null
                && (value.Trim().Equals("null", StringComparison.InvariantCultureIgnoreCase)
                    || decimal.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number));
        }
    }
}
