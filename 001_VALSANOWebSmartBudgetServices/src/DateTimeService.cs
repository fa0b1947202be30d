/*
 * Reads and writes the budget's working dates. GetDateTime returns the text produced by the
 * WEB_GET_CUSTOMDATES procedure as UTF-16 bytes, compressed with KSZipHandler. SetDateTime takes a
 * '$'-separated list of key_value pairs and stores each recognised value as a setting through
 * SqlCommon. Both methods report failures as an unsuccessful ServerQueryResult that carries the
 * exception message, and neither throws.
 */
using System;
using System.Data;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;
using log4net;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class DateTimeService
    {
        public static ServerQueryResult GetDateTime(string connectionString)
        {
            try
            {
                // Only the first column of the first row is read. No row gives null, and a
                // database NULL gives DBNull, whose text is empty, so both cases fall through to
                // the empty-data failure below.
                object res = SqlHelper.ExecuteScalar(connectionString, CommandType.StoredProcedure, "[dbo].[WEB_GET_CUSTOMDATES]", Utils.ExtSqlCmdTimeout(connectionString));
                if (res != null && !Misc.IsStringEmpty(res.ToString()))
                {
                    // Encoding.Unicode produces UTF-16 little-endian bytes, so the receiver must
                    // decompress and then decode with that same encoding.
                    return new ServerQueryResult(KSZipHandler.Compress(Encoding.Unicode.GetBytes(res.ToString())), true);                    
                }
                return new ServerQueryResult(null, false, "", "Получен пустой объект с данными");
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения рассчетного периода [{0}]  {1}", "[dbo].[WEB_GET_CUSTOMDATES]", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// For example, "begin_X$cded_1$list_2" sets three settings. Pairs are applied one at a
        /// time in input order, and an exception from any write stops the loop and returns failure,
        /// so the pairs after it are never applied.
        /// </summary>
        public static ServerQueryResult SetDateTime(string connectionString, string clientDateTimes)
        {
            if (string.IsNullOrEmpty(clientDateTimes))
                return new ServerQueryResult(null, false, "", "Не задан даты для сохранения");

            try
            {
                string[] a = clientDateTimes.Split('$');

                foreach (string s in a)
                { 
                    // A pair whose value itself contains '_' splits into more than two parts and
                    // is skipped without error. Unknown keys are skipped the same way.
                    string[] param = s.Split('_');
                    if (param.Length == 2)
                        switch (param[0])
                        {
                            case "current":
                                // The three date keys write DATE_VALUE, cded writes BIT_VALUE and
                                // list writes CASE_VALUE. The value text is passed on exactly as
                                // received.
                                SqlCommon.SetObjectPropertyValue(connectionString, "NASTR_RASH_DATE", "DATE_VALUE", param[1]);     
                                break;
                            case "begin":
                                SqlCommon.SetObjectPropertyValue(connectionString, "NASTR_BEGIN_DATE", "DATE_VALUE", param[1]);
                                break;
                            case "end":
                                SqlCommon.SetObjectPropertyValue(connectionString, "NASTR_END_DATE", "DATE_VALUE", param[1]);
                                break;
                            case "cded":
                                SqlCommon.SetObjectPropertyValue(connectionString, "NASTR_RASH_CHANGE_DATE", "BIT_VALUE", param[1]);
                                break;
                            case "list":
                                SqlCommon.SetObjectPropertyValue(connectionString, "NASTR_SHOW_DOC_SPISOK", "CASE_VALUE", param[1]);
                                break;
                            default:
                                break;
                        }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка установки даты. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }

            // Success carries no payload, even when no pair matched a known key.
            return new ServerQueryResult(null, true);
        }
    }
}
