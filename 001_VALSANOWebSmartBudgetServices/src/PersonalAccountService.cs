/*
 * Reads and stores the user's default personal account through database functions and procedures.
 * GetDefaultAccount flattens two result sets into one string array: the default account id, its
 * text, then every account available to the user. SetDefaultAccount builds a single batch in which
 * temp tables carry the new and old ids to SET_TFD, together with the current user's UID. Errors
 * are logged and returned as a failed ServerQueryResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// сервис личных лицевых счетов
    /// </summary>
    public static class PersonalAccountService
    {
        /// <summary>
        /// получить лицевой счет, выбранный по умолчанию
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static ServerQueryResult GetDefaultAccount(string connectionString)
        {
            try
            {
                List<string> res = new List<string>();
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, 
                    "select * from dbo.get_val_rec_user('NASTR_DEFAULT_PERSONAL_ACCOUNT','USED_VALUES_02', 0) " +
                    "select * from corr_user_data()",
                    Utils.ExtSqlCmdTimeout(connectionString));

                //0-значение по умолчанию, 1-текстовое значение по дефолту
                res.Add("");
                // Two placeholders make positions 0 and 1 exist even without a default, so the
                // available accounts always start at index 2. With default 15 named "X" and
                // accounts 15 and 20 the result is ["15","X","15","20"].
                res.Add("");

                // Only the first row of the first result set is used as the default.
                if(ds.Tables[0].Rows.Count > 0)
                {
                    res[0] = ds.Tables[0].Rows[0][0].ToString();
                    // The default is looked up among the user's accounts in the second result set
                    // to get its CACCOUNT text. If it is absent or null, index 1 stays "".
                    DataRow[] drs = ds.Tables[1].Select(string.Format("ACCOUNT = {0}", res[0]));
                    if(drs.Length > 0 && drs[0]["CACCOUNT"] != DBNull.Value)
                        res[1] = drs[0]["CACCOUNT"].ToString();
                }

                //остальные - список доступных л/с 
                DataRowCollection rows = ds.Tables[1].Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    // Empty account values are skipped, so the list can be shorter than the number
                    // of rows.
                    string sAcc = rows[i]["account"].ToString();
                    if(!Misc.IsStringEmpty(sAcc))
                        res.Add(sAcc);
                }

                return new ServerQueryResult(res.ToArray(), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения лицевого счета по умолчанию. " + Utils.GetConnParams(connectionString), ex);

                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// сохранить лицевой счет по умолчанию
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static ServerQueryResult SetDefaultAccount(string connectionString, string oldValue, string newValue)
        {
            try
            {
                // The connect timeout from the connection string is reused as the command timeout
                // for both statements.
                int cmdTimeout = Utils.ExtSqlCmdTimeout(connectionString);

                //получение идентификатора учетной записи
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "g_admin_users_groups @nFlagCode = 7", cmdTimeout);
                // drs[0] is read below without a length check. A login missing from the list
                // raises IndexOutOfRangeException, which ends in the catch as a failed result.
                DataRow[] drs = ds.Tables[0].Select(string.Format("NAME='{0}'", Utils.GetUserName(connectionString)));

                //экзотическая конструкция для простенького изменения со стороны слобуна запроса
                string cmd = "create table #TMP_INS_LINKS (record int)";
                // An empty newValue leaves the table created but empty. A non-numeric value makes
                // int.Parse throw before anything is sent.
                if(!Misc.IsStringEmpty(newValue))
                    cmd += string.Format("  insert into #TMP_INS_LINKS (record)values({0})", int.Parse(newValue));

                cmd += "create table #TMP_DEL_LINKS (record int)";
                if (!Misc.IsStringEmpty(oldValue))
                    cmd += string.Format("  insert into #TMP_DEL_LINKS (record)values({0})", int.Parse(oldValue));

                // The temp tables live only in this connection's session, so they and the
                // procedure call are sent as one batch.
                cmd += " execute SET_TFD 'NASTR_DEFAULT_PERSONAL_ACCOUNT', 'USED_VALUES_02','DICTIONARY_PERSONAL_ACCOUNT', @nUser =" + drs[0]["UID"];

                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, cmd, cmdTimeout);

                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка при сохранении лицевого счета по умолчанию. " + Utils.GetConnParams(connectionString), ex);

                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }
}
