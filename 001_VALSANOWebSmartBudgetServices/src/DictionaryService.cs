/*
 * Loads dictionary data for the web client. GetDictionaryView chooses an SQL command through
 * BuildGetDictionaryCommand and runs it with DictionaryGetter, which turns every result set, plus
 * the first set's column schema, into one DataSet. It then appends a four-row table of selection
 * messages from GetSelectsTable and returns the whole set serialised and compressed.
 * DictionaryGetter logs its own errors and returns null, while GetDictionaryView turns any
 * exception into a failed ServerQueryResult.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using VALSANO.Web.SmartBudget.KSPrimary;
using log4net;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class DictionaryService
    {
        /// <summary>
        /// Runs commandStr as plain text and returns all of its result sets. It returns null on any
        /// error or when no table was loaded, and the finally block closes the connection if it is
        /// still open.
        /// </summary>
        public static DataSet DictionaryGetter(string connectionStr, string commandStr, string dictCode)
        {
            Logger.Debug(string.Format("Получаем справочник [{0}].  {1}", commandStr, Utils.GetConnParams(connectionStr)));
            DataSet result;
            SqlConnection conn = null;

            try
            {
                conn = new SqlConnection(connectionStr);
                conn.Open();
                // The command timeout comes from the connection settings, not from the SqlCommand
                // default.
                var myCommand = new SqlCommand(commandStr, conn); myCommand.CommandTimeout = Utils.ExtSqlCmdTimeout(connectionStr);
                SqlDataReader dataReader = myCommand.ExecuteReader();

                if (dataReader == null)
                {
                    Logger.Error(string.Format("Не удалось получить справочник по запросу [{0}]. reader == null   {1}", commandStr, Utils.GetConnParams(connectionStr)));
                    return null;
                }
                result = new DataSet();

                // The schema is read before any data is loaded, so it describes only the first
                // result set.
                DataTable dt = dataReader.GetSchemaTable();
                // DataTable.Load consumes one result set, moves the reader to the next one and
                // closes the reader after the last. The loop therefore yields one table per result
                // set: a command with three SELECTs gives tables 0, 1 and 2.
                do
                {
                    var sourceStructure = new DataTable();
                    
                    sourceStructure.Load(dataReader);
                    result.Tables.Add(sourceStructure);
                }
                while (!dataReader.IsClosed);

                conn.Close();

                if (dt != null)
                {
                    // The schema table is added last under a fixed name, after all the data
                    // tables, so data tables keep their positions from index 0.
                    dt.TableName = "schemaTable";
                    result.Tables.Add(dt);
                }
            }
            
            catch (ThreadAbortException ex)
            {
                Logger.Error(string.Format("ThreadAbortException при получении справочника [{0}]. {1}", dictCode, Utils.GetConnParams(connectionStr)), ex);
                // ResetAbort cancels the pending abort, so the thread returns null here instead of
                // having the abort rethrown when the catch block ends.
                Thread.ResetAbort();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения справочника [{0}]. {1}", dictCode, Utils.GetConnParams(connectionStr)), ex);
                return null;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }

            // Null tells the caller that nothing came back.
            if (result.Tables.Count == 0)
            {
                Logger.Debug(string.Format("Справочник {0} получен но пуст. {1}", dictCode, Utils.GetConnParams(connectionStr)));
                return null;
            }

            Logger.Debug(string.Format("Справочник {0} получен. {1}", dictCode, Utils.GetConnParams(connectionStr)));
            return result;
        }

        /// <summary>
        /// Builds a table with one row for each of the four MSG_SEL codes, each value looked up
        /// through get_val_1 for the object. A failed lookup is logged and leaves that row's value
        /// as DBNull, so the table always has four rows and is never null.
        /// </summary>
        private static DataTable GetSelectsTable(string connectionString, string objectCode)
        {
            string[] codes = new string[]
            {
                "MSG_SEL_NONE",
                "MSG_SEL_ONE",
                "MSG_SEL_SOME",
                "MSG_SEL_ALL"
            };

            DataTable sels = new DataTable("selects");
            sels.Columns.Add("code", typeof(string));
            sels.Columns.Add("value", typeof(string));
            foreach (string code in codes)
            {
                // The row is added before the lookup, so it stays in the table even when the query
                // throws.
                DataRow dr = sels.Rows.Add(new object[2]);
                try
                {
                    dr["code"] = code;
                    // Single quotes in the object code are doubled so it stays inside its SQL
                    // literal. A null objectCode formats as the empty literal ''.
                    DataSet sqlRes = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("execute get_val_1 '{0}', '{1}',null ", objectCode == null ? null : objectCode.Replace("'", "''"), code), Utils.ExtSqlCmdTimeout(connectionString));
                    // Only the value column of the first row of the first table is used. An empty
                    // result throws here and is handled by the catch.
                    dr["value"] = sqlRes.Tables[0].Rows[0]["value"];
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Ошибка выборки {0} из {1}.  {2}", code, objectCode, Utils.GetConnParams(connectionString)), ex);
                }
            }
            return sels;
        }
        
        public static ServerQueryResult GetDictionaryView(string connectionString, string dictionaryCode, string sFields, string sFrom, string sWhere, string refDocCode)
        {
            try
            {
                
                string commandStr = BuildGetDictionaryCommand(dictionaryCode, sFields, sFrom, sWhere, refDocCode);
                
                // If DictionaryGetter returns null, ds.Tables throws below, and the catch turns
                // that into a failed result.
                DataSet ds = DictionaryGetter(connectionString, commandStr, dictionaryCode);
                commandStr = null;

                
                // The selections table is added after the schema table, so the returned order is:
                // the data tables, then schemaTable, then selects.
                DataTable sels = GetSelectsTable(connectionString, dictionaryCode);
                if (sels != null)
                    ds.Tables.Add(sels);
                
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения справочника [{0},{1}]. {2}", dictionaryCode, refDocCode, Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Five dictionary codes map to fixed commands that ignore the other arguments. Any other
        /// code becomes a GET_DOC_LIST call whose optional named parameters are appended only when
        /// they are non-empty.
        /// </summary>
        public static string BuildGetDictionaryCommand(string dictionaryCode, string sFields, string sFrom, string sWhere, string refDocCode)
        {
            string retVal;
            switch (dictionaryCode)
            {
                case "28n_baccount":
                    retVal = "select_dict_baccount 0,0,'','','','','exists(select 1 from t_acc_dict where object=(select dbo.obj_id(''REFERENCE_ACC_SORT'')) and account=a.link and account_dict in ((select link from s_account where object=(select dbo.obj_id(''DICTIONARY_ACCOUNT_SORT'')) and account=''INCOME_ACCOUNT_REG''),(select link from s_account where object=(select dbo.obj_id(''DICTIONARY_ACCOUNT_SORT'')) and account=''INCOME_EXPEND_ACC'')))'";
                    break;
                case "28n_ate":
                    retVal = "SELECT_DICT_ATE 0, 0, NULL, '', '', '', '', ''";
                    break;
                case "28n_imns":
                    retVal = "SELECT_DICT_CORR 0, 0, NULL, '', 'csono=ISNULL((SELECT TOP 1 convert(varchar(4),ltrim(value)) FROM s_corr_app WHERE link_up=c.link AND object=(select.dbo.obj_id(''COLUMN_DICT_IMNS_SONO''))),''0000'')', '', '', '', '''IMNS'''";
                    break;
                case "DICTIONARY_SETTINGS_LOGICAL":
                    retVal = "SELECT NULL AS CHECKED, CODE, dbo.OBJ_NAME(LINK) AS NAME FROM dbo.OBJ_CLASS_ID_M('AUTO_OPERATOR_CLASS')";
                    break;
                case "DICTIONARY_FMTQUERY":
                    retVal = "declare @objCode int select @objCode = dbo.obj_id('SQUERY_USER') select NULL AS CHECKED, NAME, CODE from object_var where object = @objCode and code like 'SYS_%' order by name";
                    break;
                default:
                    // Every value has its single quotes doubled. For example, code X with sWhere
                    // a='b' gives GET_DOC_LIST @cObjCode = 'X', @cWhere='a=''b'''.
                    retVal = string.Format("GET_DOC_LIST @cObjCode = '{0}'", dictionaryCode == null ? null : dictionaryCode.Replace("'", "''"));
                    if(!Misc.IsStringEmpty(sFields))
                        retVal += string.Format(", @cFields='{0}'", sFields.Replace("'", "''"));
                    if (!Misc.IsStringEmpty(sFrom))
                        retVal += string.Format(", @cFrom='{0}'", sFrom.Replace("'", "''"));
                    if (!Misc.IsStringEmpty(sWhere))
                        retVal += string.Format(", @cWhere='{0}'", sWhere.Replace("'", "''"));
                    if (!Misc.IsStringEmpty(refDocCode))
                        retVal += string.Format(", @cDocRefCode='{0}'", refDocCode.Replace("'", "''"));

                    break;
            }
            return retVal;
        }
    }
}
