/*
 * Answers account-state queries for budget documents. GetRospis and GetLimit return sums already
 * booked against a schedule or a limit, GetPlan and GetBrLboTable return account state from
 * DocBR_GetAcc, GetSumMoving returns movement sums, and the class also serves user account info
 * and an HTML info panel. Most methods build SQL text: numeric inputs pass through SqlNumber,
 * which throws FormatException unless given a plain number or the word null, and text inputs have
 * their quotes doubled. GetBrLboTable instead sends every value as a typed parameter. Every public
 * method catches all exceptions and returns a failed ServerQueryResult.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;
using log4net;
using System.Data.SqlClient;

namespace VALSANO.Web.SmartBudget.Services
{
    public class StateService
    {
        /// <summary>
        /// Returns the booked total as text for one account, up to a date, leaving out document
        /// docLink. bkValues must hold exactly six classification values in the order dep, div,
        /// tgt, exp, item, add_bk; otherwise a failure is returned before any query runs.
        /// </summary>
        public static ServerQueryResult GetRospis(
            string connectionString,
            string docLink,
            string account,
            string date,
            string[] bkValues)
        {
            try
            {
                if (bkValues == null || bkValues.Length != 6)
                    return new ServerQueryResult(null, false, "Ошибка вычисления росписи", "Неверное число параметров БК");
                
                account = SqlNumber(account);
                docLink = SqlNumber(docLink);
                // Quotes are quadrupled because the date sits inside a literal that is itself
                // inside the exec('...') literal. One quote becomes four, unpacking the exec
                // string leaves two, and the inner literal reads those two as one.
                date = date == null ? null : date.Replace("'", "''''");
                // Empty entries skip validation because they become IS NULL below. The text null
                // passes SqlNumber and is treated the same way.
                for (int i = 0; i < bkValues.Length; ++i)
                    if (!Misc.IsStringEmpty(bkValues[i]))
                        bkValues[i] = SqlNumber(bkValues[i]);

                // Selects posted documents from v_DocBR. The doubled quotes in this text become
                // single quotes once exec unpacks its string. A null account or docLink, or any
                // non-numeric value, has already thrown in SqlNumber.
                string whiteCalc = "declare @sum money SELECT @sum = SUM(SUMMA) FROM v_DocBR (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_7700248, DOCUMENTS_0520714, DOCUMENTS_7700022, DOCUMENTS_7700023, DOCUMENTS_0520713'')) and ACCOUNT2="
                    + account
                    +" and date <= CONVERT(DATETIME,''"
                    +date
                    +"'', 120) AND link<>"
                    +docLink; // Документы

                // Drafts from v_TDoc get the same filters, so both sums cover the same account,
                // date range, excluded link and classification.
                string yellowCalc = "declare @sum_draft money SELECT @sum_draft = SUM(SUMMA) FROM v_TDoc (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_T7700248, DOCUMENTS_T0520714, DOCUMENTS_T7700022, DOCUMENTS_T7700023, DOCUMENTS_T0520713'')) and ACCOUNT2="
                    + account
                    + " and date <= CONVERT(DATETIME,''"
                    +date
                    +"'', 120) AND link<>"
                    +docLink;// Черновики

                string[] bkNames = new string[] { "dep", "div", "tgt", "exp", "item", "add_bk" };
                // For example, the values 10, empty, null, 3, 4, 5 append AND dep = 10 AND div IS
                // NULL AND tgt IS NULL AND exp = 3 AND item = 4 AND add_bk = 5 to both queries.
                for (int i = 0; i < bkValues.Length; ++i)
                {
                    string bkAdd = IsNullValue(bkValues[i])
                        ? string.Format(" AND {0} IS NULL", bkNames[i])
                        : string.Format(" AND {0} = {1}", bkNames[i], bkValues[i]);
                    whiteCalc += bkAdd;
                    yellowCalc += bkAdd;
                }

                
                // Both batches run inside one exec so their variables share a scope. The final
                // SELECT returns each sum, which may be NULL, together with TOTAL, in which a
                // missing sum counts as zero.
                whiteCalc = string.Format("exec('{0} {1} SELECT @sum AS SUM_WHITE, @sum_draft  AS SUM_DRAFT, ISNULL(@sum, 0) + ISNULL(@sum_draft, 0) as TOTAL')", whiteCalc, yellowCalc);

                
                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, whiteCalc, Utils.ExtSqlCmdTimeout(connectionString));
                   
                string retVal = "0";
                // With no row or a NULL TOTAL the result stays "0". The value is returned as plain
                // text rather than serialised and compressed like the other results.
                if (res.Tables[0].Rows.Count > 0 && res.Tables[0].Rows[0]["TOTAL"] != DBNull.Value)
                    retVal = res.Tables[0].Rows[0]["TOTAL"].ToString();
                
                return new ServerQueryResult(retVal, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка вычисления росписи. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Returns two tables: "first" holds the user's account rows with duplicates by caccount
        /// removed, and "second" holds the DOCS_INFO output. Both are serialised and compressed
        /// together.
        /// </summary>
        public static ServerQueryResult GetUserInfo(string connectionString)
        {
            try
            {
                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "select * from corr_user_data()", Utils.ExtSqlCmdTimeout(connectionString));

                //стираем дубликаты
                if (res.Tables[0].Rows.Count > 0)
                {
                    // Rows are visited in caccount order so that duplicates sit next to each
                    // other. Each row equal to its predecessor is deleted, which keeps the first
                    // row of each group: A, A, B leaves A, B.
                    DataRow[] rows = res.Tables[0].Select("", "caccount ASC");
                    string prevCode = "";
                    for (int i = 0; i < rows.Length; ++i)
                    {
                        string c = rows[i]["caccount"].ToString();
                        if (c == prevCode)
                        {
                            rows[i].Delete();
                            // Calling AcceptChanges right after Delete removes the row from the
                            // table at once. The sorted array still holds removed rows, but the
                            // loop only reads rows at later indexes.
                            res.AcceptChanges();
                        }
                        
                        prevCode = c;
                    }
                }

                DataSet concatRes = new DataSet();
                DataTable r1 = res.Tables[0];
                r1.TableName = "first";
                // A DataTable can belong to only one DataSet, so it must be removed from res
                // before concatRes can take it.
                res.Tables.RemoveAt(0);
                concatRes.Tables.Add(r1);

                // res is reused for the second query, and only its first table is kept.
                res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec [DOCS_INFO]", Utils.ExtSqlCmdTimeout(connectionString));
                DataTable r2 = res.Tables[0];
                r2.TableName = "second";
                res.Tables.RemoveAt(0);
                concatRes.Tables.Add(r2);

                return new ServerQueryResult(Misc.SerializeAndCompress(concatRes), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения информации по счету пользователя. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Returns DocBR_GetAcc output for a single account row, leaving out docLink. An empty
        /// corr2 becomes NULL, and the base account is taken from acc_bacc when the account has one
        /// there.
        /// </summary>
        public static ServerQueryResult GetPlan(
            string connectionString,
            string docLink,
            string docCode, string corr2, string account, string dateStr, string period)
        {
            string[] colDefinitions = new string[]
            {
                "[CORR2] numeric(20)NULL",
                "[ACCOUNT2] numeric(20)NULL",
                "[BACCOUNT] numeric(20)NULL"
            };

            try
            {
                int timeout = Utils.ExtSqlCmdTimeout(connectionString);
                account = SqlNumber(account);
                if (Misc.IsStringEmpty(corr2))
                    corr2 = "NULL";
                corr2 = SqlNumber(corr2);
                string baccount = "NULL";
                //Если передан счет, а базовый счет нет - пробуем его заполнить
                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "select baccount from acc_bacc where account = " + account, timeout);
                if (res.Tables[0].Rows.Count > 0)
                    baccount = res.Tables[0].Rows[0]["baccount"].ToString();
                
                // An empty or negative link is replaced by 0 before validation.
                if (Misc.IsStringEmpty(docLink) || docLink.StartsWith("-"))
                    docLink = "0";
                docLink = SqlNumber(docLink);
                period = SqlNumber(period);
                //Создаем ислк - все всязки не кроме текущего документа
                string cmdString = DocumentService.PrepareTempTableSql("#temp_links", colDefinitions, new string[][] { new string[] { corr2, account, baccount } });
                
                // PrepareTempTableSql and @cCorrAcc use the same table name, #temp_links, because
                // the procedure receives the table by name. The single row holds corr2, account
                // and baccount in colDefinitions order. dateStr has its quotes doubled only once
                // here because it is a plain literal.
                cmdString += string.Format(
                    " EXECUTE dbo.DocBR_GetAcc @cObjCode = '{0}', @cCorrAcc = '{1}', @cEndDate = '{2}', @nExclLink = {3}, @nPeriod = {4} ",
                    docCode == null ? null : docCode.Replace("'", "''"),
                    "#temp_links",
                    dateStr == null ? null : dateStr.Replace("'", "''"),
                    docLink,
                    period);
                
                DataSet planRes = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmdString, timeout);
                              
                return new ServerQueryResult(Misc.SerializeAndCompress(planRes), true);
            }
            catch (Exception ex)
            {
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получить состояние счетов росписи и лимитов по таблице счетов: поля fields и строки values
        /// кладутся во временную таблицу #temp_links, которую читает DocBR_GetAcc
        /// </summary>
        /// <param name="docLink">линк документа, который не учитывается</param>
        /// <param name="docCode">код объекта документа</param>
        /// <param name="fields">имена полей таблицы счетов</param>
        /// <param name="values">строки таблицы счетов: числа или пусто</param>
        /// <param name="dateStr">дата окончания</param>
        /// <param name="period">период</param>
        public static ServerQueryResult GetBrLboTable(
            string connectionString,
            string docLink,
            string docCode, string[] fields, string[][] values, string dateStr, string period)
        {
            try
            {
                if (fields == null || fields.Length == 0)
                    return new ServerQueryResult(null, false, "Ошибка получения состояния счетов", "Не переданы поля таблицы счетов");
                if (values == null)
                    values = new string[0][];

                // The array has one slot per table cell plus four for the procedure arguments.
                // With 2 fields and 3 rows that is 2*3+4 = 10 slots: cells fill 0–5 and the
                // arguments fill 6–9.
                var parameters = new SqlParameter[values.Length * fields.Length + 4];
                var cmd = new StringBuilder("create table #temp_links (");
                // Each field name is wrapped in brackets with any ] doubled, so the name is read
                // as a single identifier. Every column is numeric(20) NULL.
                for (int i = 0; i < fields.Length; ++i)
                    cmd.AppendFormat("{0}[{1}] numeric(20) NULL", i > 0 ? ", " : "", fields[i].Replace("]", "]]"));
                cmd.Append(")\r\n");

                int p = 0;
                for (int r = 0; r < values.Length; ++r)
                {
                    cmd.Append("insert #temp_links values (");
                    for (int i = 0; i < fields.Length; ++i)
                    {
                        string name = string.Format("@v{0}_{1}", r, i);
                        cmd.Append(i > 0 ? ", " + name : name);
                        // Cells are named @v{row}_{column}. A row shorter than fields gets NULL
                        // for the missing cells, and extra values in a longer row are ignored. A
                        // non-numeric cell makes decimal.Parse throw, which ends in a failed
                        // result.
                        parameters[p++] = NumberParameter(name, i < values[r].Length ? values[r][i] : null);
                    }
                    cmd.Append(")\r\n");
                }

                // Empty or negative links become 0, the same as in GetPlan.
                if (Misc.IsStringEmpty(docLink) || docLink.StartsWith("-"))
                    docLink = "0";
                // The temporary table is created and filled in this same batch, so it still exists
                // when DocBR_GetAcc reads it by name.
                cmd.Append("EXECUTE dbo.DocBR_GetAcc @cObjCode = @cObjCode, @cCorrAcc = '#temp_links', @cEndDate = @cEndDate, @nExclLink = @nExclLink, @nPeriod = @nPeriod");
                parameters[p++] = new SqlParameter("@cObjCode", SqlDbType.VarChar, 100) { Value = (object)docCode ?? DBNull.Value };
                parameters[p++] = new SqlParameter("@cEndDate", SqlDbType.VarChar, 30) { Value = (object)dateStr ?? DBNull.Value };
                parameters[p++] = NumberParameter("@nExclLink", docLink);
                // p is not incremented here because this is the last slot.
                parameters[p] = NumberParameter("@nPeriod", period);

                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd.ToString(), Utils.ExtSqlCmdTimeout(connectionString), parameters);

                return new ServerQueryResult(Misc.SerializeAndCompress(res), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения состояния счетов. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Пустое значение параметра или текст "null" означают NULL
        /// </summary>
        private static bool IsNullValue(string value)
        {
            // Text that Misc.IsStringEmpty reports as empty, or the word null in any letter case
            // with surrounding spaces, counts as NULL. For example, " NULL " is null but "0" is
            // not.
            return Misc.IsStringEmpty(value) || value.Trim().Equals("null", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// числовой параметр запроса: пусто или null дают NULL
        /// </summary>
        private static SqlParameter NumberParameter(string name, string value)
        {
            // The decimal parameter has precision 20 and scale 0 to match the numeric(20) columns.
            // Its value starts as DBNull and is replaced only for non-null text.
            var parameter = new SqlParameter(name, SqlDbType.Decimal) { Precision = 20, Scale = 0, Value = DBNull.Value };
            if (!IsNullValue(value))
                parameter.Value = decimal.Parse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            return parameter;
        }

        /// <summary>
        /// Does the same computation as GetRospis, but over limit documents from v_Doclim and their
        /// drafts, with extra filters on baccount and corr2. baccount, corr2 and docLink must be
        /// numbers or the text null, and empty text fails in SqlNumber. Empty bkValues entries, by
        /// contrast, are allowed and become IS NULL.
        /// </summary>
        public static ServerQueryResult GetLimit(
            string connectionString,
            string docLink, string objCode,
            string account, string corr2, string baccount, string date, string[] bkValues)
        {
            try
            {
                if (bkValues == null || bkValues.Length != 6)
                    return new ServerQueryResult(null, false, "Ошибка вычисления росписи", "Неверное число параметров БК");

                account = SqlNumber(account);
                baccount = SqlNumber(baccount);
                corr2 = SqlNumber(corr2);
                docLink = SqlNumber(docLink);
                date = date == null ? null : date.Replace("'", "''''");
                for (int i = 0; i < bkValues.Length; ++i)
                    if (!Misc.IsStringEmpty(bkValues[i]))
                        bkValues[i] = SqlNumber(bkValues[i]);

                string whiteCalc;
                string yellowCalc;

                // Any of the four 7703075/7703076 codes, posted or draft, selects that pair of
                // document types, compared case-insensitively. Every other objCode uses the
                // 7703077/7703078 pair.
                if (objCode.Equals("DOCUMENTS_7703075", StringComparison.InvariantCultureIgnoreCase)
                    || objCode.Equals("DOCUMENTS_7703076", StringComparison.InvariantCultureIgnoreCase)
                    || objCode.Equals("DOCUMENTS_T7703075", StringComparison.InvariantCultureIgnoreCase)
                    || objCode.Equals("DOCUMENTS_T7703076", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The baccount and corr2 conditions follow ACCOUNT2. For example, baccount 5
                    // with corr2 null gives " and baccount=5 and corr2 IS NULL".
                    whiteCalc = "declare @sum money SELECT @sum = SUM(SUMMA) FROM v_Doclim (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_7703075, DOCUMENTS_7703076'')) and ACCOUNT2="
                    + account +
                    SqlEquals("baccount", baccount) +
                    SqlEquals("corr2", corr2) +
                    " and date <= CONVERT(DATETIME,''" +
                    date + "'', 120) AND link<>" +
                    docLink; // Документы

                    yellowCalc = "declare @sum_draft money SELECT @sum_draft = SUM(SUMMA) FROM v_TDoc (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_T7703075, DOCUMENTS_T7703076'')) and ACCOUNT2="
                        + account +
                        SqlEquals("baccount", baccount) +
                        SqlEquals("corr2", corr2) +
                        " and date <= CONVERT(DATETIME,''"
                        + date +
                        "'', 120) AND link<>"
                        + docLink;// Черновики
                }
                else
                {
                    whiteCalc = "declare @sum money SELECT @sum = SUM(SUMMA) FROM v_Doclim (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_7703077, DOCUMENTS_7703078'')) and ACCOUNT2="
                    + account +
                    SqlEquals("baccount", baccount) +
                    SqlEquals("corr2", corr2) +
                    " and date <= CONVERT(DATETIME,''" +
                    date + "'', 120) AND link<>" +
                    docLink; // Документы

                    yellowCalc = "declare @sum_draft money SELECT @sum_draft = SUM(SUMMA) FROM v_TDoc (noexpand) WHERE OBJECT IN (select link from obj_id_m(''DOCUMENTS_T7703077, DOCUMENTS_T7703078'')) and ACCOUNT2="
                        + account +
                        SqlEquals("baccount", baccount) +
                        SqlEquals("corr2", corr2) +
                        " and date <= CONVERT(DATETIME,''"
                        + date +
                        "'', 120) AND link<>"
                        + docLink;// Черновики
                }

                string[] bkNames = new string[] { "dep", "div", "tgt", "exp", "item", "add_bk" };
                for (int i = 0; i < bkValues.Length; ++i)
                {
                    string bkAdd = IsNullValue(bkValues[i])
                        ? string.Format(" AND {0} IS NULL", bkNames[i])
                        : string.Format(" AND {0} = {1}", bkNames[i], bkValues[i]);
                    whiteCalc += bkAdd;
                    yellowCalc += bkAdd;
                }

                
                // Both sums and their total come back from a single exec, exactly as in GetRospis.
                whiteCalc = string.Format("exec('{0} {1} SELECT @sum AS SUM_WHITE, @sum_draft  AS SUM_DRAFT, ISNULL(@sum, 0) + ISNULL(@sum_draft, 0) as TOTAL') ", whiteCalc, yellowCalc);

                
                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, whiteCalc, Utils.ExtSqlCmdTimeout(connectionString));
                    
                string retVal = "0";
                // With no row or a NULL TOTAL the result stays "0", returned as plain text.
                if (res.Tables[0].Rows.Count > 0 && res.Tables[0].Rows[0]["TOTAL"] != DBNull.Value)
                    retVal = res.Tables[0].Rows[0]["TOTAL"].ToString();
                
                return new ServerQueryResult(retVal, true);

            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка вычисления росписи. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Computes movement sums through AccStateMove. Each data row (account, baccount, corr) is
        /// inserted into Sys_Control_Corr_Acc tagged with a fresh GUID, the procedure is given that
        /// GUID, and the same batch deletes the tagged rows afterwards.
        /// </summary>
        public static ServerQueryResult GetSumMoving(string connectionString,
            string link,
            string[] bk,
            string[][] data,
            string dateStr)
        {
            try
            {
                // A new GUID on every call keeps this call's rows apart from rows written by other
                // calls to the same table.
                Guid rid = Guid.NewGuid();
                string ridStr = rid.ToString();
                
                StringBuilder sb = new StringBuilder("");

                // Each data row needs at least three entries. Each entry must be a number or the
                // text null, and null is inserted as SQL NULL.
                for (int i = 0; i < data.Length; ++i )
                {
                    sb.AppendFormat("INSERT [dbo].[Sys_Control_Corr_Acc](RID,account,baccount,corr) select '{0}', {1}, {2}, {3}\r\n", ridStr, SqlNumber(data[i][0]), SqlNumber(data[i][1]), SqlNumber(data[i][2]));
                }

                // bk needs at least seven entries, with bk[6] compared to lcl. Empty or null
                // entries become 0, matching the IsNull(column, 0) comparisons, so 0 and a missing
                // value select the same rows.
                for (int i = 0; i < bk.Length; ++i)
                {
                    if (Misc.IsStringEmpty(bk[i]) || bk[i].Equals("null", StringComparison.InvariantCultureIgnoreCase))
                        bk[i] = "0";
                    bk[i] = SqlNumber(bk[i]);
                }

                link = SqlNumber(link);

                
                // The filter reaches the procedure as one string literal, and only values that
                // passed SqlNumber are placed in it.
                sb.Append("EXECUTE [dbo].[AccStateMove]  @RID = '" + ridStr + "',@nLink = " + link + ", @cWhere = 'IsNull([dep], 0) = " + bk[0] + " AND IsNull([div], 0) = " + bk[1] + " AND IsNull([tgt], 0) = " + bk[2] + " AND IsNull([exp], 0) = " + bk[3] + " AND IsNull([item], 0) =" + bk[4] + " AND IsNull([add_bk], 0) = " + bk[5] + " AND IsNull([lcl], 0) = " + bk[6] + "'");
                // @cEndDate is passed only when dateStr is non-empty, with its quotes doubled.
                if (Misc.IsStringEmpty(dateStr))
                    sb.Append("\r\n");
                else
                    sb.AppendFormat(", @cEndDate = '{0}'\r\n", dateStr.Replace("'", "''"));
                // The tagged rows are deleted in the same batch, after the procedure has used
                // them.
                sb.AppendFormat("DELETE FROM [dbo].[Sys_Control_Corr_Acc] WHERE [rid] ='{0}'\r\n", ridStr);
                
                
                DataSet retVal = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sb.ToString(), Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(Misc.SerializeAndCompress(retVal), true);

            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения движения по суммам. ", ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Returns the text unchanged when it is a plain number or null in any letter case, so it
        /// can be pasted into SQL. Anything else, including a null reference or empty text, throws
        /// FormatException, which the callers' catch blocks turn into a failed result. For example,
        /// " 12.5 " passes with its spaces, while "12,5" throws.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            if (value != null
                && (value.Trim().Equals("null", StringComparison.InvariantCultureIgnoreCase)
                    || decimal.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number)))
                return value;
            throw new FormatException("Неверное числовое значение параметра запроса");
        }

        /// <summary>
        /// Produces " and col=value" or " and col IS NULL". The value is inserted as given, so
        /// callers pass it through SqlNumber first.
        /// </summary>
        private static string SqlEquals(string column, string value)
        {
            return IsNullValue(value)
                ? " and " + column + " IS NULL"
                : " and " + column + "=" + value;
        }

        /// <summary>
        /// Runs DOCS_INFO with a mode and a parameter, both sent as quoted literals with their
        /// quotes doubled. The result is rendered through HTMLReport.GetHtmlCode, and only its HTML
        /// code is returned, serialised and compressed.
        /// </summary>
        public static ServerQueryResult GetAdditionalInfoData(string connectionString, string mode, string par)
        {
            try
            {
                DataSet data =
                    SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                             string.Format("exec [DOCS_INFO] @cModeCode = '{0}', @cParam1 = '{1}'",
                                                           mode == null ? null : mode.Replace("'", "''"),
                                                           par == null ? null : par.Replace("'", "''")), Utils.ExtSqlCmdTimeout(connectionString));

                HTMLReportData hd = HTMLReport.GetHtmlCode(data,connectionString);
                
                return new ServerQueryResult(Misc.SerializeAndCompress(hd.HTMLCode), true);

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения дополнительных данных [{0}, {1}]",mode,par), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }
}
