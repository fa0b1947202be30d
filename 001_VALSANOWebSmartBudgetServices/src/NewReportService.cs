/*
 * Reads and writes per-user report settings kept in the object_var, object_var_values and
 * object_var_records tables, building SQL text with string.Format and running it through SqlHelper
 * and SqlCommon. GetReportSettings resolves the report number and the user's uid, then makes sure
 * the user has a filter shaped like the report's default one, choosing or creating a variant if
 * needed. It then packs objects, tree tables, record tables, dictionary codes and the user into
 * one DataSet, which it serializes and compresses into a ServerQueryResult. GetReportVariant
 * returns one variant with its otbor records, creating personal otbors first when the caller has
 * none. SaveReportSettings stores the chosen variant and then the tree, otbor and control values
 * parsed from an eleven-item string array. The tp flag chooses between the SQUERY_ object codes
 * and the older QUERY_ codes, and numeric ids pass through FormatSqlNumber while text values have
 * single quotes doubled.
 */
using System;
using System.Data;
using System.Globalization;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Web;
using Allabex.Loggers;
namespace VALSANO.Web.SmartBudget.Services
{
	/// <summary>
	/// Сервис подсистемы отчетов
	/// </summary>
	public class NewReportService
	{
		/// <summary>
		/// Only the constructor sets the static Logger.configPath, so the setting is process-wide
		/// and shared by every instance. It needs HttpContext.Current, so creating an instance
		/// outside an HTTP request throws NullReferenceException. The static methods do not need an
		/// instance.
		/// </summary>
		public NewReportService()
		{
            // The path is resolved by MapPath against the current request, so "log.config" is
            // looked up relative to that request's location.
            Allabex.Loggers.Logger.configPath = HttpContext.Current.Server.MapPath("log.config");
		}

        /// <summary>
        /// Entry point for saving. link is the report number and is handed to both helpers as their
        /// repNum. user is the numeric uid that later goes through FormatSqlNumber. nastrValues
        /// carries the packed control, tree and otbor strings that saveNastrs unpacks.
        /// </summary>
        public static void SaveReportSettings(string connectionString, string variant, string link,
                                              string user, Allabex.Reports.ReportControls rc,
                                              string[] nastrValues)
        {
            // A null variant skips the whole save, so neither the variant choice nor any control,
            // tree or otbor value is written.
            if (variant != null)
            {
                // The variant choice is written before the values, but saveNastrs does not read it
                // back, so the order only matters if one of the two calls throws.
                saveVariant(variant, user, link, connectionString);
                // saveNastrs returns early unless nastrValues has exactly eleven entries.
                saveNastrs(link, connectionString, user, rc, nastrValues);
            }
        }
        /// <summary>
        /// Получить настройки для отчета
        /// </summary>
        /// <param name="gateLink">Линк отчета в gate</param>
        /// <param name="variant1">Линк варианта (если = null то выбираем первый из списка для данного пользователя или создаем)</param>
        /// <param name="user1">Пользователь</param>
        public static ServerQueryResult GetReportSettings(string connectionString, string gateLink,
                                                          string variant1, string user1, string squeryCode)
        {
            // This per-connection timeout goes only to the SqlHelper calls in this method. The
            // SqlCommon.GetScalar calls take no timeout argument.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            // FormatSqlNumber throws FormatException for a gateLink that is not an integer, before
            // any query runs. The returned object_var value is the report number that every later
            // query in this method uses as repNum.
            string repNum = SqlCommon.GetScalar(connectionString,
                                string.Format("select object_var from gate where link={0}", FormatSqlNumber(gateLink)));

            // Working copy of the caller's variant link. It can be replaced below by a created
            // variant or by one found in the variant list.
            string variant = variant1;
            // Turns the login name into the s_users uid. user1 is the login and ends up in the
            // "user" table at the end, while user is the uid put into every later query. A null
            // login is searched as an empty name, and single quotes are doubled.
            string user =
                SqlCommon.GetScalar(connectionString,
                                    string.Format("SELECT top 1 uid from s_users where loginame='{0}'", (user1 ?? "").Replace("'", "''")));
            // Looks up the code of the s_objects row that the object_var with code squeryCode
            // points to. squeryCode is quoted the same way as the login.
            string squeryObjCode = SqlCommon.GetScalar(connectionString,
                                                       string.Format(
                                                           "SELECT top 1 code from s_objects where link=(select top 1 object FROM OBJECT_VAR WHERE CODE='{0}')",
                                                           (squeryCode ?? "").Replace("'", "''")));
            // tp selects the object family used from here on: true means SQUERY_FILTER,
            // SQUERY_OTBOR and m_get_squery_objects; false means QUERY_OTBORS, OTBOR_QUERY_% and
            // M_GET_QUERY_OBJ_PROP.
            bool tp;
            // The resolved object code decides when the lookup found one.
            if (squeryObjCode != null)
            {
                tp = squeryObjCode.StartsWith("SQUERY_");
            }
            else
            {
                // Otherwise squeryCode itself is tested. If squeryCode is null at this point,
                // StartsWith throws NullReferenceException.
                tp = squeryCode.StartsWith("SQUERY_");
            }

            // Must run before the objects are fetched. It may delete the user's filter and rebuild
            // it, so the otbor rows read afterwards match the report's current default set.
            FixOtbors(tp, repNum, user, connectionString);

            // One batch fills the global temp table ##T_SPISOK with the variant rows (object
            // SQUERY_USER_VARIANT, link_self = repNum), fills USER_NAME as "name (sysusers name)",
            // and returns them ordered by USER_NAME then VAR_NAME. The table is dropped at the
            // start if it exists and again at the end.
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                  string.Format(
                                                      @"IF NOT OBJECT_ID('tempdb..##T_SPISOK') IS NULL DROP TABLE ##T_SPISOK SELECT CONVERT(INT,OV.LINK) AS LINK,LEFT(OV.NAME,254) AS VAR_NAME,OV.USERS,CONVERT(VARCHAR(254),NULL) AS USER_NAME INTO ##T_SPISOK FROM OBJECT_VAR OV WHERE OV.OBJECT=(select dbo.obj_id('SQUERY_USER_VARIANT')) AND OV.LINK_SELF={0} UPDATE ##T_SPISOK SET USER_NAME=LEFT(LTRIM(RTRIM(ISNULL(U.NAME,'')+' ('+ISNULL(S.NAME,'')+')')),254) FROM ##T_SPISOK T,S_USERS U,SYSUSERS S WHERE T.USERS=U.UID AND T.USERS=S.UID SELECT * FROM ##T_SPISOK ORDER BY USER_NAME,VAR_NAME DROP TABLE ##T_SPISOK",
                                                      repNum), connectionTimeOut);
            // Clients find this list by the name "variants". Each later reload repeats the rename
            // so the name survives.
            ds.Tables[0].TableName = "variants";
            //Если ничего нет то делаем вариант по умолчанию

            //Проверяем вариант по умолчанию
            string defVariantExist = SqlCommon.GetScalar(connectionString,
                                                         string.Format(
                                                             @"select value from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_USE_VARIANT')", repNum));
            // A missing SQUERY_USER_VARIANT... setting (SQUERY_USE_VARIANT) counts as "0". Only
            // the exact text "1" turns variant handling on.
            if (defVariantExist == null)
                defVariantExist = "0";

            // When the report has no variants at all and variants are on, a first one is created
            // for this user. variant is overwritten with its link even if the caller passed one.
            if (ds.Tables[0].Rows.Count == 0 && defVariantExist == "1")
            {
                // createVariant returns the new variant link as text from the
                // IsvSqueryCreateVariant output parameter.
                variant = createVariant(repNum, user, connectionString);

                //Формируем полные настройки
                ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                      string.Format(
                                                          @"IF NOT OBJECT_ID('tempdb..##T_SPISOK') IS NULL DROP TABLE ##T_SPISOK SELECT CONVERT(INT,OV.LINK) AS LINK,LEFT(OV.NAME,254) AS VAR_NAME,OV.USERS,CONVERT(VARCHAR(254),NULL) AS USER_NAME INTO ##T_SPISOK FROM OBJECT_VAR OV WHERE OV.OBJECT=(select dbo.obj_id('SQUERY_USER_VARIANT')) AND OV.LINK_SELF={0} UPDATE ##T_SPISOK SET USER_NAME=LEFT(LTRIM(RTRIM(ISNULL(U.NAME,'')+' ('+ISNULL(S.NAME,'')+')')),254) FROM ##T_SPISOK T,S_USERS U,SYSUSERS S WHERE T.USERS=U.UID AND T.USERS=S.UID SELECT * FROM ##T_SPISOK ORDER BY USER_NAME,VAR_NAME DROP TABLE ##T_SPISOK",
                                                          repNum), connectionTimeOut);
                // The list is re-read after creation so the "variants" table includes the new row.
                ds.Tables[0].TableName = "variants";
            }

            //Проверяем есть ли личный вариант у пользователя
            string userVarLink = SqlCommon.GetScalar(connectionString,
                                                     string.Format(
                                                         @"select value from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={1}", repNum, user));

            //Проверяем разрешенно ли пользователю редактировать общий вариант
            string allowEditAllVariants = SqlCommon.GetScalar(connectionString,
                                                              string.Format(
                                                                  "exec get_val_1 'NASTR_REPORT_EDIT_VARIANT', 'BIT_VALUE',{0}",
                                                                  user));
            //Проверяем кол-во отборов в личом варианте
            string varNum = "0";
            // userVarLink above is the SQUERY_USER_VARIANT property value that saveVariant writes
            // for this report and user, i.e. the link the user last saved. allowEditAllVariants
            // comes from get_val_1 for NASTR_REPORT_EDIT_VARIANT and is compared to "1". varNum
            // stays "0" when nothing was saved.
            if (userVarLink != null)
            {
                // Counts object_var rows whose link equals the saved link. "0" means that variant
                // row no longer exists, and the user is then treated as having no variant.
                varNum = SqlCommon.GetScalar(connectionString,
                                             string.Format(@"select count(*) from object_var where link={0}",
                                                           userVarLink));
            }

            //Если нет стандартных значений или
            if (variant == null || variant == "null" || string.IsNullOrEmpty(variant))
            {
                //если пользователь не имеет своего варианта и
                if (userVarLink == null || varNum == "0")
                {
                    //разрешено переключаться между вариантами, что бы показать общий вариант
                    if (defVariantExist == "1" && allowEditAllVariants == "1")
                    {
                        // Reached only when the caller passed no variant (null, the text "null" or
                        // empty), the user has no live saved variant, and both flags are "1". The
                        // loop has no break, so the last matching row wins. Because rows are
                        // sorted by USER_NAME then VAR_NAME, a user with variants "A" and "B" gets
                        // "B".
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // users is compared as trimmed text with the uid string, and rows with
                            // a DBNull owner are skipped.
                            if (dr["users"] != DBNull.Value && dr["users"].ToString().Trim() == user)
                            {
                                // link comes from the temp table as an INT converted to text.
                                variant = dr["link"].ToString();
                            }
                        }
                        //Делаем личный вариант
                        if (variant == null || variant == "null" || variant == "")
                        {
                            // No variant of this user exists in the list, so a personal one is
                            // created.
                            variant = createVariant(repNum, user, connectionString);

                            //Снова формируем полные настройки
                            ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                                  string.Format(
                                                                      @"IF NOT OBJECT_ID('tempdb..##T_SPISOK') IS NULL DROP TABLE ##T_SPISOK SELECT CONVERT(INT,OV.LINK) AS LINK,LEFT(OV.NAME,254) AS VAR_NAME,OV.USERS,CONVERT(VARCHAR(254),NULL) AS USER_NAME INTO ##T_SPISOK FROM OBJECT_VAR OV WHERE OV.OBJECT=(select dbo.obj_id('SQUERY_USER_VARIANT')) AND OV.LINK_SELF={0} UPDATE ##T_SPISOK SET USER_NAME=LEFT(LTRIM(RTRIM(ISNULL(U.NAME,'')+' ('+ISNULL(S.NAME,'')+')')),254) FROM ##T_SPISOK T,S_USERS U,SYSUSERS S WHERE T.USERS=U.UID AND T.USERS=S.UID SELECT * FROM ##T_SPISOK ORDER BY USER_NAME,VAR_NAME DROP TABLE ##T_SPISOK",
                                                                      repNum), connectionTimeOut);
                            // Reloaded for the same reason as the earlier reload, so the returned
                            // list shows the created variant.
                            ds.Tables[0].TableName = "variants";
                        }
                    }
                }
            }


            // ds1 is the DataSet sent to the client. Clients and the code below rely on table
            // order: 0 is "obj", 1 is the property table read by index at the dictionary lookup,
            // then "variants", then the "T", "O", "DictParam" and "user" tables.
            var ds1 = new DataSet();

            // Fills ds1 from the tp-selected stored procedure with repNum and the uid.
            Exec_m_get_squery_objects(user, ds1, repNum, tp, connectionString);
            // The table is copied because a DataTable that already belongs to one DataSet cannot
            // be added to another; Add would throw ArgumentException.
            ds1.Tables.Add(ds.Tables[0].Copy());

            //Формируем дерево
            DataRow[] drs = ds1.Tables[0].Select("obj_code='SQUERY_LINK_TREE'");
            // Tree rows (obj_code SQUERY_LINK_TREE) each get their own table.
            // NASTR_TREE_GROUP_RELATION switches which query builds it; DBNull or "0" keeps the
            // default.
            object treeonlynode = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                         "select dbo.get_val('NASTR_TREE_GROUP_RELATION', 'BIT_VALUE', 0)", connectionTimeOut);
            // For every tree object, its candidate nodes become a separate table.
            foreach (DataRow dr in drs)
            {
                // Default query: the object_var row named by the tree row's link_state, plus every
                // row whose link_self is that row.
                string topLevelQuery =
                    string.Format(
                        "SELECT LINK, NAME,object,link_state FROM OBJECT_VAR WHERE LINK=(SELECT LINK_STATE FROM OBJECT_VAR WHERE LINK={0}) OR LINK_SELF=(SELECT LINK_STATE FROM OBJECT_VAR WHERE LINK={0})",
                        dr["link"]);
                // Any value other than DBNull or "0" selects the alternative query.
                if (treeonlynode != DBNull.Value && treeonlynode.ToString().Trim() != "0")
                {
                    // AND binds tighter than OR here, so the result is the tree row itself (LINK =
                    // link), plus the children of its link_state row whose users equals the gid of
                    // the user's sysusers row.
                    topLevelQuery =
                        string.Format(
                            "SELECT LINK, NAME,object,link_state FROM OBJECT_VAR ov WHERE (LINK= {0} OR (LINK_SELF=(SELECT LINK_STATE FROM OBJECT_VAR WHERE LINK={0}))and users=(select gid from sysusers where uid={1}))",
                            dr["link"], user);
                }
                // Both queries insert dr["link"] directly as taken from the stored-procedure
                // result.
                DataSet dsChild = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, topLevelQuery,
                                                           connectionTimeOut);
                // Named "T" plus the tree row link, e.g. link 345 gives "T345"; the client finds
                // the table by that name.
                dsChild.Tables[0].TableName = "T" + dr["link"];
                // Copied for the same one-DataSet-per-table reason as the "variants" copy.
                ds1.Tables.Add(dsChild.Tables[0].Copy());
            }

            //Выполняем запрос на получение дополнительных параметров отборов( с словарями)
            ds1.Tables.Add("DictParam");
            // DictParam has one row per otbor: the otbor link and the close and open codes of its
            // dictionary. All three columns are untyped, so they hold the values as given.
            ds1.Tables["DictParam"].Columns.Add("link");
            ds1.Tables["DictParam"].Columns.Add("closecode");
            ds1.Tables["DictParam"].Columns.Add("opencode");
            // With tp the otbors are the SQUERY_OTBOR and SQUERY_USER_OTBOR objects; otherwise any
            // obj_code beginning with OTBOR_QUERY_.
            if (tp)
                drs = ds1.Tables[0].Select("obj_code='SQUERY_OTBOR' or obj_code='SQUERY_USER_OTBOR'");
            else
            {
                drs = ds1.Tables[0].Select("obj_code like 'OTBOR_QUERY_%'");
            }
            // For each otbor, both its stored records and its dictionary codes are collected.
            foreach (DataRow dr in drs)
            {
                // Records of the otbor, returned as a table named "O" plus its link, e.g. "O512".
                string query = string.Format("SELECT * FROM OBJECT_VAR_RECORDS WHERE LINK_UP={0}", dr["link"]);

                DataSet ds2 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, connectionTimeOut);
                ds2.Tables[0].TableName = "O" + dr["link"];
                ds1.Tables.Add(ds2.Tables[0].Copy());

                // добавим в новую таблицу словари для отборов
                object[] objs = new object[3];
                // objs holds one DictParam row in column order link, closecode, opencode.
                objs[0] = dr["link"];
                DataRow[] ddrs;
                // The dictionary code is a property row in ds1.Tables[1], the second result of the
                // stored procedure, matched by link_up and a tp-dependent prop_code.
                if (tp)
                    ddrs =
                        ds1.Tables[1].Select(string.Format("link_up={0} and prop_code='SQUERY_OTBOR_DICTIONARY'",
                                                           dr["link"]));
                else
                    ddrs = ds1.Tables[1].Select(string.Format("link_up={0} and prop_code='QUERY_OTBOR_DICTIONARY_CODE'",
                                                           dr["link"]));

                // With no matching property, dctCode stays empty and get_val is called with an
                // empty code.
                string dctCode = "";
                // Only the first matching property row is used; its quotes are doubled for the SQL
                // literal.
                if (ddrs.Length > 0)
                    dctCode = ddrs[0]["value"].ToString().Replace("'", "''");

                // A SELECT with no FROM always returns one row, so ExecuteScalar gives a value or
                // DBNull. DBNull.ToString() is "", so a code with no CLOSE_CODE produces an empty
                // closecode.
                string codeOfDict =
                    SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                            string.Format("select dbo.get_val('{0}','CLOSE_CODE',null)",
                                                          dctCode), connectionTimeOut).ToString();
                // Same lookup for OPEN_CODE, with the same empty-string result when there is no
                // value.
                string codeOfOpenDict =
                    SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                            string.Format("select dbo.get_val('{0}','OPEN_CODE',null)", dctCode), connectionTimeOut).
                        ToString();
                objs[1] = codeOfDict;
                objs[2] = codeOfOpenDict;
                // Row order in DictParam follows the order of drs.
                ds1.Tables["DictParam"].Rows.Add(objs);
            }
            // One-row "user" table: link is the uid used in the queries, name is the login the
            // caller passed.
            ds1.Tables.Add("user");
            ds1.Tables["user"].Columns.Add("link");
            ds1.Tables["user"].Columns.Add("name");
            // If the login had no s_users row, link holds whatever GetScalar returned for the uid.
            ds1.Tables["user"].Rows.Add(new object[2] {user, user1});

            byte[] result;
            if (ds1 != null)
            {
                // The whole DataSet, including every table name the client relies on, is
                // serialized and compressed into the result bytes.
                result = Misc.SerializeAndCompress(ds1);
            }
            else
            {
                string tmpMessage = "Ошибка получения настроек отчета ";
                if (ds1 == null)
                {
                    tmpMessage += ". Датасет пуст";
                }
                else
                {
                    tmpMessage = tmpMessage + ". Получено таблиц:" + ds1.Tables.Count + "(";
                    foreach (DataTable table in ds1.Tables)
                    {
                        tmpMessage += table.TableName + ",";
                    }
                    tmpMessage = tmpMessage.Substring(0, tmpMessage.Length - 1) + ")";
                }
                Logger.Error(string.Format("{0} {1}  {2}", tmpMessage,
                                           string.Format("exec ISV_get_squery_variants {0},null,{1}", repNum, variant),
                                           Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", tmpMessage);
            }
            // Success result carrying the compressed settings.
            return new ServerQueryResult(result, true);
        }

        /// <summary>
        /// Получить Вариант отчета
        /// </summary>
        public static ServerQueryResult GetReportVariant(string connectionString, string link, string variant, string user)
        {
            // Loads one variant with its otbors and the records the caller should see. An otbor of
            // the variant's owner with no records is replaced by the caller's personal otbor that
            // has the same link_state. The caller's personal otbors are created first if none
            // exist.
            int commandTimeout = Utils.ExtSqlCmdTimeout(connectionString);
            // All three ids are normalized before use. Non-integer text throws FormatException
            // before any query, while "null" in any case passes through as SQL null.
            link = FormatSqlNumber(link);
            variant = FormatSqlNumber(variant);
            user = FormatSqlNumber(user);
            // The procedure's first table has obj_code, users, link and link_state columns, which
            // the Select filters below depend on.
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                  string.Format("exec ISV_get_squery_variants {0},null,{1}", link, variant), commandTimeout);
            // Assumes the result contains the variant row itself; with none, drs[0] throws
            // IndexOutOfRangeException.
            DataRow[] drs = ds.Tables[0].Select("obj_code='SQUERY_USER_VARIANT'");
            // varUser is the owner of the variant, which can differ from the caller.
            string varUser = drs[0]["users"].ToString();

            // drsOtbors are the owner's otbors and drsOtborsUser the caller's. Both filters
            // concatenate the id into a DataTable.Select expression.
            DataRow[] drsOtbors = ds.Tables[0].Select("obj_code='SQUERY_USER_OTBOR' and users=" + varUser);
            DataRow[] drsOtborsUser = ds.Tables[0].Select("obj_code='SQUERY_USER_OTBOR' and users=" + user);
            // The caller already has personal otbors, so they are only merged in. Example: owner
            // otbor 700 (link_state 50) has no records and caller otbor 810 also has link_state
            // 50, so the records of 810 are returned as table "O810".
            if (drsOtborsUser.Length > 0)
            {
                // Records are loaded separately for each otbor of the owner.
                foreach (var dr in drsOtbors)
                {
                    string query = string.Format("SELECT * FROM OBJECT_VAR_RECORDS WHERE LINK_UP={0}", dr["link"]);
                    DataSet dsOtborRecords = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query,
                                                               commandTimeout);
                    // Only an owner otbor with no records falls back to the caller's otbors.
                    if (dsOtborRecords.Tables[0].Rows.Count == 0)
                    {
                        foreach (var druser in drsOtborsUser)
                        {
                            // link_state ties both user otbors to the same base otbor. Every match
                            // adds a table, so duplicate link_state values add more than one.
                            if (druser["link_state"].ToString() == dr["link_state"].ToString())
                            {
                                query = string.Format("SELECT * FROM OBJECT_VAR_RECORDS WHERE LINK_UP={0}", druser["link"]);
                                dsOtborRecords = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query,
                                                               commandTimeout);
                                // The table name uses the link of the row that supplied the
                                // records, here the caller's.
                                dsOtborRecords.Tables[0].TableName = "O" + druser["link"];
                                ds.Tables.Add(dsOtborRecords.Tables[0].Copy());

                            }
                        }
                    }
                    else
                    {
                        // The owner's records are used as they are, named after the owner's otbor.
                        dsOtborRecords.Tables[0].TableName = "O" + dr["link"];
                        ds.Tables.Add(dsOtborRecords.Tables[0].Copy());
                    }
                }
            }
            else
            {
                //Делаем персональные оборы для пользователя
                createUserOtborsForVariants(user, connectionString, link, variant);
                // After createUserOtborsForVariants has copied every SQUERY_OTBOR of the report
                // for this user under the variant, the variant is re-read so the new rows appear.
                ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                                  string.Format("exec ISV_get_squery_variants {0},null,{1}", link, variant), commandTimeout);
                // Same owner and caller split as before, now over the re-read rows.
                drsOtbors = ds.Tables[0].Select("obj_code='SQUERY_USER_OTBOR' and users=" + varUser);
                drsOtborsUser = ds.Tables[0].Select("obj_code='SQUERY_USER_OTBOR' and users=" + user);
                // Same merge as the branch above, applied to the rows after creation.
                foreach (var dr in drsOtbors)
                {
                    string query = string.Format("SELECT * FROM OBJECT_VAR_RECORDS WHERE LINK_UP={0}", dr["link"]);
                    DataSet dsOtborRecords = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query,
                                                               commandTimeout);
                    // An empty owner otbor again falls back to the caller's otbor with the same
                    // link_state.
                    if (dsOtborRecords.Tables[0].Rows.Count == 0)
                    {
                        foreach (var druser in drsOtborsUser)
                        {
                            if (druser["link_state"].ToString() == dr["link_state"].ToString())
                            {
                                query = string.Format("SELECT * FROM OBJECT_VAR_RECORDS WHERE LINK_UP={0}", druser["link"]);
                                dsOtborRecords = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query,
                                                               commandTimeout);
                                // Named after the caller's otbor that supplied the records.
                                dsOtborRecords.Tables[0].TableName = "O" + druser["link"];
                                ds.Tables.Add(dsOtborRecords.Tables[0].Copy());

                            }
                        }
                    }
                    else
                    {
                        // The owner's non-empty records keep the owner's otbor link in the name.
                        dsOtborRecords.Tables[0].TableName = "O" + dr["link"];
                        ds.Tables.Add(dsOtborRecords.Tables[0].Copy());
                    }
                }
            }
            byte[] result;
            // Success needs at least two tables, meaning the procedure result plus at least one
            // more table.
            if (ds != null && ds.Tables.Count >= 2)
            {
                result = Misc.SerializeAndCompress(ds);
            }
            else
            {
                // On failure the message lists how many tables arrived and their names, for the
                // log and the returned error text.
                string tmpMessage = "Ошибка получения варианта отчета ";
                if (ds == null)
                {
                    tmpMessage += ". Датасет пуст";
                }
                else
                {
                    // Appends the table count and opens the list of names.
                    tmpMessage = tmpMessage + ". Получено таблиц:" + ds.Tables.Count + "(";
                    foreach (DataTable table in ds.Tables)
                    {
                        tmpMessage += table.TableName + ",";
                    }
                    // Removes the trailing comma, so tables "a" and "b" give "(a,b)".
                    tmpMessage = tmpMessage.Substring(0, tmpMessage.Length - 1) + ")";
                }
                // The log entry holds the message, the exact exec text used and the connection
                // parameters from Utils.GetConnParams.
                Logger.Error(string.Format("{0} {1}  {2}", tmpMessage,
                                           string.Format("exec ISV_get_squery_variants {0},null,{1}", link, variant),
                                           Utils.GetConnParams(connectionString)));
                // Failure result with no data and the message as error text.
                return new ServerQueryResult(null, false, "", tmpMessage);
            }
            // Success result carrying the compressed variant DataSet.
            return new ServerQueryResult(result, true);
        }

        /// <summary>
        /// Сохранить вариант отчета
        /// </summary>
        private static void saveVariant(string variant, string user, string repNum, string connectionString)
        {
            // Upserts this user's SQUERY_USER_VARIANT property on the report. GetReportSettings
            // reads the same row back as userVarLink.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            // repNum and user are validated as integers, so a non-numeric id throws
            // FormatException here.
            repNum = FormatSqlNumber(repNum);
            user = FormatSqlNumber(user);

            // Reads the existing value row to decide between update and insert.
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                  string.Format(
                                                      @"select value from object_var_values where link_up ={0} and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={1}",
                                                      repNum, user), connectionTimeOut);
            // At least one row exists, so it is updated. If several match, all of them get the new
            // value.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The variant text is stored with single quotes doubled.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                                          string.Format(
                                              @"update object_var_values set value='{2}' where link_up ={0} and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={1}",
                                              repNum, user, variant.Replace("'", "''")), connectionTimeOut);
            }
            else
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count == 0)
            {
                // No row yet, so one is inserted with the SQUERY_USER_VARIANT property link taken
                // from s_objects by TOP 1.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                                          string.Format(
                                              @"insert into object_var_values(link_up,property,users,value) select top 1 {0}, link,{1},'{2}' from s_objects where code='SQUERY_USER_VARIANT'",
                                              repNum, user, variant.Replace("'", "''")), connectionTimeOut);
            }
        }

        /// <summary>
        /// Сохранить значения из контролов
        /// </summary>
        private static void saveNastrs(string repNum, string connectionString, string user, Allabex.Reports.ReportControls rc
                                       ,string[] nastrValues)
        {
            // Any array length other than eleven makes the whole save a silent no-op.
            if (nastrValues.Length != 11)
            {
                return;
            }

            // Entries 0 and 1 are '$'-separated "code*value" lists that are concatenated straight
            // onto the next list, so each must end with '$' when it is not empty or its last item
            // merges with the next one.
            string nastrOtbors1 = nastrValues[0];
            string nastrOtbors2 = nastrValues[1];
            // Entry 2 holds '$'-separated "x_link" items that are rewritten into "x*link" pairs.
            string strNastrOtbors = nastrValues[2];
            string dataNumbers = nastrValues[3];
            // Entry 4 holds '$'-separated "code=value" items, read in step with the otbor arrays.
            string strNastrsNum = nastrValues[4];
            string strNastrsVal = nastrValues[5];
            // Entry 6 is the comma list of selected tree links, one per tree and in tree order.
            string strNastrsCode = nastrValues[6];
            // Entry 7 holds "code=value" pairs separated by commas, converted into "code*value"
            // items.
            string nastrValues2 = nastrValues[7];
            // Entry 8 is not used in this method.
            string otborsUserDictCode = nastrValues[8];
            // Entries 9 and 10 are parallel '$' lists: the record links chosen per otbor, and the
            // "dict^...|otborLink" descriptor of each otbor.
            string otborsUserOtborVal = nastrValues[9];
            string otborsQuery = nastrValues[10];

            string strParams = nastrOtbors1; // орбработку отборов которые в запросе
            string strParams2 = nastrOtbors2; // обработку отборов которые в фильтре

            // Every "Datex" inside the filter list becomes "Date_" before the codes are matched
            // against control codes.
            if (strParams2 != null)
                strParams2 = strParams2.Replace("Datex", "Date_");

            string Links = strNastrOtbors;

            string OtborVals = "";
            string otborIds = "";
            string otborsVals = Links;
            string strNastrsVals = strNastrsNum;
            string varNasLinks = strNastrsCode;
            string varNasVals;
            string varNasNames;
            // Trailing commas are removed so the split does not yield an empty last link.
            if (varNasLinks != null)
                varNasLinks = varNasLinks.TrimEnd(',');
            varNasVals = nastrValues2;
            varNasNames = otborsUserOtborVal;
            // Null names or descriptors become empty, and the otbor block below then does not run.
            if (varNasNames == null) varNasNames = "";
            if (otborsQuery == null) otborsQuery = "";
            // Otbors are saved only when both the record-link list and the descriptor list are
            // present.
            if ((varNasNames != "")&&(otborsQuery !=""))


            {
                string[] OtborVarNames, OtborVarVals, Ovrs, itemVals;
                // The names list loses its last character, expected to be the closing '$', before
                // splitting. The three arrays are then read at the same index i, so a shorter
                // names or Ovrs array throws IndexOutOfRangeException.
                OtborVarNames = varNasNames.Substring(0, varNasNames.Length - 1).Split('$');
                OtborVarVals = otborsQuery.TrimEnd('$').Split('$');
                Ovrs = strNastrsVals.Split('$');
                for (int i = 0; i < OtborVarVals.Length; i++)
                {
                    // Empty descriptors are skipped and their position is simply not saved.
                    if (OtborVarVals[i] != "")
                    {
                        // Example: "DICT_A^x|512" splits into "DICT_A^x" and "512". The dictionary
                        // code is the part before '^', and the otbor link is the part after '|'.
                        itemVals = OtborVarVals[i].Split('|');
                        // otborIds gets the otbor link only when this otbor has a record-link
                        // list; otherwise "0".
                        if (OtborVarNames[i] != "" && itemVals.Length > 1)
                        {
                            otborIds = otborIds + itemVals[1] + ",";
                        }
                        else otborIds += "0,";
                        if (itemVals.Length > 1)
                        {
                            // The value saved is the text after the first '=' in Ovrs[i]; for
                            // "code=abc" it is "abc". An item without '=' throws
                            // IndexOutOfRangeException.
                            saveOtbors1((itemVals[0].Split('^')[0]), ((Ovrs[i].Split('=')[1])),
                                        OtborVarNames[i], itemVals[1], connectionString, user);
                        }
                        else
                        {
                            // With no "|link" part, saveOtbors1 gets a null otbor and writes
                            // nothing.
                            saveOtbors1((itemVals[0].Split('^')[0]), ((Ovrs[i].Split('=')[1])),
                                        OtborVarNames[i], null, connectionString, user);
                        }
                    }
                }
            }
            otborIds = otborIds.TrimEnd(',');
            if (otborsVals != null)
            {
                // Each item is split at its last underscore. Example: "x_y_7" becomes "x_y*7", so
                // an underscore inside the first part survives. An item with no underscore throws
                // ArgumentOutOfRangeException from Substring.
                otborsVals = otborsVals.TrimEnd('$');
                string[] itemVals = otborsVals.Split('$');
                foreach (string itemValue in itemVals)
                {
                    if ((itemValue != null) && (itemValue != ""))
                    {
                        var val = itemValue.Substring(0, itemValue.LastIndexOf('_'));
                        var link = itemValue.Substring(itemValue.LastIndexOf('_') + 1);
                        OtborVals += string.Format("{0}*{1}$", val, link);
                    }
                }
                // The trailing separator is trimmed so an empty OtborVals really is "".
                OtborVals = OtborVals.TrimEnd('$');
            }

            if (strParams ==
                null) strParams = "";
            if (strParams2 ==
                null) strParams2 = "";
            if (OtborVals ==
                null) OtborVals = "";
            if (otborIds ==
                null) otborIds = "";
            if (varNasLinks ==
                null) varNasLinks = "";
            if (varNasVals ==
                null) varNasVals = "";
            Allabex.Reports.ReportControls rcs = rc;
            // Without a controls object, only the otbors are saved; trees and controls are
            // skipped.
            if (rcs == null)
                return;
            // Trees are matched by position. For entry 6 "15,22," the first tree gets link 15 and
            // the second gets 22. Names come from entry 5 split on '|', also by position.
            if (varNasLinks != "")
            {
                string tmp = varNasLinks.Trim('$');
                string[] varNasLinks1 = tmp.Split(',');
                string[] varNasVals1 = strNastrsVal.Trim('$').Split('|');
                for (int i = 0; i < varNasLinks1.Length; i++)
                {
                    Allabex.Reports.ReportTree tree =
                        rcs.Trees().GetValue(i) as Allabex.Reports.ReportTree;
                    // A non-numeric link throws FormatException from Convert.ToInt32. More links
                    // than trees makes GetValue throw.
                    tree.SelectedLink = System.Convert.ToInt32(varNasLinks1[i]);
                    tree.SelectedName = varNasVals1[i];
                    // SelectedLink and SelectedName are set on every tree, but only enabled trees
                    // are written to the database.
                    if (tree.Enabled)
                    {
                        saveTree(tree, connectionString);
                    }
                }
            }
            string[] strings;
            if (OtborVals != "")
            {
                // All sources are joined into one '$' list of "code*value" items. The '$' before
                // the converted entry 7 is added only when OtborVals is not empty.
                string tmp = strParams + strParams2 + OtborVals + '$' + varNasVals.Replace('=', '*').Replace(',', '$');
                tmp = tmp.TrimEnd('$');
                strings = tmp.Split('$');
            }
            else
            {
                string tmp = strParams + strParams2 + varNasVals.Replace('=', '*').Replace(',', '$');
                tmp = tmp.TrimEnd('$');
                strings = tmp.Split('$');
            }
            
            // Every saveable control is tested against every item, with codes compared
            // case-insensitively. A code that appears twice is written twice, and the later item
            // wins.
            foreach (Allabex.Reports.ReportCommonControl rcc in rcs.CommonControls())
            {
                foreach (string item in strings)
                {
                    if (rcc.Code.ToLower() == item.Split('*')[0].ToLower() && rcc.Save == true)
                    {
                        // An item without '*' whose code matches throws IndexOutOfRangeException.
                        string dValue = item.Split('*')[1];
                        // Checkbox values are stored as display text: "true" becomes "Вкл." and
                        // anything else becomes "Выкл.".
                        if (rcc.ControlType.ToUpper().Trim() == "CHECKBOX")
                        {
                            if (dValue.ToLower().Trim() == "true")
                                dValue = "Вкл.";
                            else
                            {
                                dValue = "Выкл.";
                            }
                        }

                        if (rcc.ControlType.ToUpper().Trim() == "OPTIONGROUP")
                        {
                            // Option group values are zero-based indexes into the comma list in
                            // Source. With Source "A,B,C" and value "1", "B" is stored.
                            string[] itemSource = rcc.Source.Split(',');
                            dValue = itemSource[Convert.ToInt32(dValue)];
                        }

                        if (rcc.ControlType.ToUpper().Trim() == "COMBOBOX")
                        {
                            string[] itemSource = rcc.Source.Split(',');
                            // Combo box values are one-based, so with Source "A,B,C" the value "1"
                            // stores "A". An index outside the list throws
                            // IndexOutOfRangeException.
                            dValue = itemSource[Convert.ToInt32(dValue) - 1];
                        }

                        // Only enabled controls reach saveControl, and that call always targets
                        // the control's SelectedLink.
                        if (rcc.Enabled)
                        {
                            saveControl(rcc.SelectedLink, dValue, user, connectionString);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Saves one otbor: replaces its record links with the comma list in links, then upserts
        /// its value and active-flag properties. When otbor is null nothing is written.
        /// </summary>
        public static void saveOtbors1(string dict, string val, string links, string otbor, string connectionString, string user)
        {
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            if (otbor != null)
            {
                // otbor must be an integer or the text "null", otherwise FormatException is
                // thrown.
                otbor = FormatSqlNumber(otbor);
                // Reads the code of the object whose row is the parent (link_self) of the otbor.
                // If no s_objects row matches, ExecuteScalar returns null and ToString throws
                // NullReferenceException.
                string objCode =
                    SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                            string.Format(
                                                "select code from s_objects where link=(select object from object_var where link=(select link_self from object_var where link={0}))",
                                                otbor), connectionTimeOut).ToString();
                // A parent code without the SQUERY_ prefix selects the QUERY_OTBOR_VALUE and
                // QUERY_OTBOR_CHECK properties; a prefixed one selects the SQUERY_ pair.
                bool isOldQuery = !objCode.StartsWith("SQUERY_");
                // Quotes are doubled for the SQL literal. A null val is formatted by string.Format
                // as an empty string, so it is stored as ''.
                val = val == null ? null : val.Replace("'", "''");

                // появился ли отбор
                string stringIsActive = "";

                //Добавляем данные
                int count = 0;
                string link = otbor;

                // The same connection object is passed to the delete and to every insert of
                // records.
                SqlConnection thisConnection = new SqlConnection(connectionString);
                // All old records are deleted first, so the stored set always equals the new list.
                clearOVR(link, thisConnection);
                // Each comma entry becomes one record and increments count. "3,,5" counts three,
                // and the empty entry makes FormatSqlNumber throw.
                if (links != "")
                {
                    string[] linksArray = links.Split(',');
                    for (int i = 0; i < linksArray.Length; i++)
                    {
                        count++;
                        addOVR(link, linksArray[i], thisConnection);
                    }
                }

                // The flag is "1" when at least one record was stored, or always for the
                // DICTIONARY_PERSONAL_ACCOUNT dictionary; otherwise it is written as an empty
                // string.
                if (count > 0 || dict.ToUpper().Trim() == "DICTIONARY_PERSONAL_ACCOUNT")
                {
                    stringIsActive = "1";
                }

                // Each property is an upsert: count existing rows, then update all of them or
                // insert one. Updates leave users as it is, and inserts set it to the formatted
                // user.
                if (isOldQuery)
                {
                    int VALUE_QUANT = 0;
                    // The count query takes only the otbor link; val is passed to string.Format
                    // but has no placeholder.
                    VALUE_QUANT = System.Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                                                 string.Format(
                                                                                     "select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE')",
                                                                                     link, val), connectionTimeOut));
                    if (VALUE_QUANT != 0)
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_VALUE')",
                                                                                          link, val),
                                                  connectionTimeOut);
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE'),'{1}',{2}",
                                                                                          link, val, FormatSqlNumber(user)),
                                                  connectionTimeOut);
                    }

                    // Second upsert, for the active flag computed above.
                    VALUE_QUANT = System.Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                                                 string.Format(
                                                                                     "select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')",
                                                                                     link, val), connectionTimeOut));
                    if (VALUE_QUANT != 0)
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')",
                                                                                          link, stringIsActive),
                                                  connectionTimeOut);
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK'),'{1}',{2}",
                                                                                          link, stringIsActive, FormatSqlNumber(user)),
                                                  connectionTimeOut);
                    }
                }
                else
                {
                    int VALUE_QUANT = 0;
                    // Same two upserts for the SQUERY_ properties.
                    VALUE_QUANT = System.Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                                                 string.Format(
                                                                                     "select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')",
                                                                                     link, val), connectionTimeOut));
                    if (VALUE_QUANT != 0)
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')",
                                                                                          link, val),
                                                  connectionTimeOut);
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE'),'{1}',{2}",
                                                                                          link, val, FormatSqlNumber(user)),
                                                  connectionTimeOut);
                    }

                    // Active-flag upsert under SQUERY_OTBOR_CHECK.
                    VALUE_QUANT = System.Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                                                 string.Format(
                                                                                     "select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')",
                                                                                     link, val), connectionTimeOut));
                    if (VALUE_QUANT != 0)
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')",
                                                                                          link, stringIsActive),
                                                  connectionTimeOut);
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                          "insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK'),'{1}',{2}",
                                                                                          link, stringIsActive, FormatSqlNumber(user)),
                                                  connectionTimeOut);
                    }
                }
            }
        }

        /// <summary>
        /// Upserts the SQUERY_NASTR_VALUE property of one control link for one user. The count is
        /// compared as text with "0" to choose insert or update.
        /// </summary>
        public static void saveControl(int link, string val, string user, string connectionString)
        {
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            // user must be an integer or "null", otherwise FormatException is thrown.
            user = FormatSqlNumber(user);
            // A null value is formatted as an empty string and stored as ''.
            val = val == null ? null : val.Replace("'", "''");
            string valueCount =
                    SqlCommon.GetScalar(connectionString,
                        string.Format(
                            @"select count(*) from object_var_values where link_up={0} and users={1} and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                            link, user));


            if (valueCount == "0")
            {
                // The insert creates the single per-user row that later saves update.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                  "insert into object_var_values(link_up,users,value, property) select {0},{1},'{2}',(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                                                                                  link, user, val), connectionTimeOut);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format(
                                                                                  "update object_var_values set value='{2}' where link_up={0} and users={1} and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                                                                                  link, user, val), connectionTimeOut);
            }
        }
        /// <summary>
        /// Deletes every record row of the given link. The link is validated as an integer first.
        /// </summary>
        public static void clearOVR(string link, SqlConnection sc)
        {
            SqlCommon.ExecNonQuery(sc, string.Format("delete from object_var_records where link_up={0}", FormatSqlNumber(link)));
        }
        /// <summary>
        /// Adds one record. Both link and rec must be integers or "null", otherwise FormatException
        /// is thrown.
        /// </summary>
        public static void addOVR(string link, string rec, SqlConnection sc)
        {
            SqlCommon.ExecNonQuery(sc, string.Format("insert into object_var_records (LINK_UP,RECORD) values ({0},{1})", FormatSqlNumber(link), FormatSqlNumber(rec)));
        }

        /// <summary>
        /// Normalizes an id for SQL text: leading and trailing spaces are trimmed, "null" in any
        /// case returns the bare word null, and anything else must parse as a long. " +42 " gives
        /// "42" and "-05" gives "-5", while null, "", "1.5", "1,000" or a value beyond long range
        /// throws FormatException.
        /// </summary>
        private static string FormatSqlNumber(object value)
        {
            string text = value == null ? "" : value.ToString().Trim();
            if (string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
                return "null";
            long number;
            if (!long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
                throw new FormatException("Ожидается целое число: " + text);
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives the user a personal copy of every SQUERY_OTBOR of the report, stored as
        /// SQUERY_USER_OTBOR rows with link_self set to the variant. Example: report otbors 201 "A"
        /// and 202 "B" produce two user rows with link_state 201 and 202.
        /// </summary>
        private static void createUserOtborsForVariants(string user, string connectionString, string repNum, string variant)
        {
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            string User = user;
            // The source otbors are read ordered by name, and each copy keeps the source name and
            // orders.
            DataSet dsRes = SqlHelper.ExecuteDataset(connectionString, CommandType.Text
                                                         , string.Format(@"select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name", repNum), connectionTimeOut);
            // Property and object links are read once, before the loop. A missing code makes
            // ToString on the null scalar throw.
            string user_object = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_USER_OTBOR'", connectionTimeOut).ToString();
            string user_object_check = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_OTBOR_CHECK'", connectionTimeOut).ToString();
            string user_object_value = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_OTBOR_VALUE'", connectionTimeOut).ToString();

            // This connection is used only for the record copies.
            SqlConnection thisConnection = new SqlConnection(connectionString);
            foreach (DataRow dr in dsRes.Tables[0].Rows)
            {
                //Создаем новый пользовательский отбор  
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                                          string.Format(
                                              "insert into object_var (object,name,orders,users,link_self,link_state)values({0},'{1}',{2},{3},{4},{5})",
                                              user_object, dr["name"].ToString().Replace("'", "''"), dr["orders"], User, variant, dr["link"]), connectionTimeOut);
                // ExecuteScalar returns the first column of the first row of select *, so this
                // relies on link being the table's first column.
                string obj_link = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                          string.Format(
                                                              "select * from object_var where link_self={0} and link_state={1} and users={2}",
                                                              variant, dr["link"], User), connectionTimeOut).ToString();

                // The copy gets empty SQUERY_OTBOR_CHECK and SQUERY_OTBOR_VALUE rows owned by the
                // user, which saveOtbors1 later updates.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                                          string.Format(
                                              "insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})",
                                              obj_link, user_object_check, User), connectionTimeOut);
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                                          string.Format(
                                              "insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})",
                                              obj_link, user_object_value, User), connectionTimeOut);

                //Проверяем есть ли ссылки в отборе
                DataSet dsOVR = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"]), connectionTimeOut);
                //Если есть ссылки то копируем
                clearOVR(obj_link, thisConnection);
                // Records of the source otbor are copied one by one after the copy's own records
                // have been cleared.
                foreach (DataRow drOvr in dsOVR.Tables[0].Rows)
                {
                    addOVR(obj_link, drOvr["record"].ToString(), thisConnection);
                }

            }
        }

        /// <summary>
        /// Fills myDS with every result set of the chosen procedure. ADO.NET names the tables
        /// Table, Table1 and so on, and only the first is renamed "obj".
        /// </summary>
        private static void Exec_m_get_squery_objects(string user, DataSet myDS, string repNum, bool tp, string connectionString)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            SqlCommand myCommand = new SqlCommand();
            myCommand.Connection = new SqlConnection(connectionString);
            // The timeout comes from a shared static value, not from ExtSqlCmdTimeout.
            myCommand.CommandTimeout = NorveVia.Lib.cmdTimeout;
            if (tp)
                myCommand.CommandText = "exec m_get_squery_objects " + repNum + "," + user;
            else
            {
                myCommand.CommandText = "exec M_GET_QUERY_OBJ_PROP " + repNum + "," + user;
            }
            myCommand.CommandType = CommandType.Text;
            // The connection is opened explicitly and closed after Fill.
            myCommand.Connection.Open();
            adapter.SelectCommand = myCommand;
            adapter.Fill(myDS);
            // GetReportSettings selects otbor and tree rows from this "obj" table.
            myDS.Tables[0].TableName = "obj";
            myCommand.Connection.Close();
        }

        /// <summary>
        /// Creates a variant through IsvSqueryCreateVariant and returns the link read from its
        /// output parameter as text.
        /// </summary>
        private static string createVariant(string repNum, string user, string connectionString)
        {
            // Создание варианта
            return SqlCommon.GetScalar(connectionString,
                                                 string.Format(
                                                     "declare @resVar int exec IsvSqueryCreateVariant 1,{0},{1},null,null,@resVar output select @resVar",
                                                     repNum, user));
        }

        /// <summary>
        /// Makes sure the user ends up with a filter matching the report's default. The loop
        /// repeatedly takes the user's filter with the highest orders, deletes it if it differs,
        /// and looks again. It stops at the first matching filter or when none remain, in which
        /// case a new one is built.
        /// </summary>
        private static void FixOtbors(bool tp, string repNum, string user, string connectionString)
        {
            // Each branch uses its own compare, delete and create helpers for the tp family.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            if (!tp)
            {
                //Проверяем наличие пользовательского фильтра
                object fLink = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                       string.Format(
                                                           @"select top 1 link from object_var where link_self={1} and object = (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc",
                                                           user, repNum), connectionTimeOut);

                // Example: filters with orders 3 and 2; 3 differs and is deleted, 2 matches and
                // stops the loop, so no new filter is created.
                bool repeat = true;
                // ExecuteScalar returns null when the query finds no row, which ends the loop. The
                // non-short-circuit & evaluates both operands, and neither has side effects.
                while (!(fLink == null) & (repeat == true))
                {
                    // UFequalSF compares the object types of the filter's children with the
                    // report's QUERY_FILTER children.
                    if (!UFequalSF(fLink.ToString(), connectionString, repNum))
                    {
                        deleteUF(fLink.ToString(), connectionString);
                    }
                    else
                        repeat = false;
                    if (repeat)
                    {
                        // The query is re-run after each deletion so the next-highest filter is
                        // checked.
                        fLink = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                        string.Format(
                                                            @"select top 1 link from object_var where link_self={1} and object = (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc",
                                                            user, repNum), connectionTimeOut);
                    }
                }
                // A new filter is built only when every existing one was deleted or none existed.
                if (fLink == null)
                {
                    fLink = createUserFilter(user, connectionString, repNum);
                }
            }
            else
            {
                //Проверяем наличие пользовательского фильтра
                object fLink = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                       string.Format(
                                                           @"select top 1 link from object_var where link_self={1} and object=(select link from s_objects where code='SQUERY_FILTER') and users={0} order by orders desc",
                                                           user, repNum), connectionTimeOut);
                // Same loop for the SQUERY_FILTER family.
                bool repeat=true;
                while (!(fLink == null) & (repeat == true))
                {
                    // UFequalSF1 compares the filter's children with the report's SQUERY_OTBOR
                    // rows by link_state.
                    if (!UFequalSF1(fLink.ToString(), connectionString, repNum))
                    {
                        deleteUF1(fLink.ToString(), connectionString);
                    }
                    else
                        repeat = false;
                    if (repeat)
                    {
                        // Looks up the next remaining filter after a deletion.
                        fLink = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                                                        string.Format(
                                                            @"select top 1 link from object_var where link_self={1} and object=(select link from s_objects where code='SQUERY_FILTER') and users={0} order by orders desc",
                                                            user, repNum), connectionTimeOut);
                    }
                }
                if (fLink == null)
                {
                    // No filter is left, so a fresh one is built from the report's otbors.
                    fLink = createUserFilter1(user, connectionString, repNum);
                }
            }
        }

        private static string createUserFilter1(string user, string connectionString, string repNum)
        {
            // Creates a SQUERY_FILTER row with orders 1 for the user, then hangs a
            // SQUERY_USER_OTBOR copy of every SQUERY_OTBOR of the report under it. Each copy gets
            // empty check and value rows and copied records. Returns the new filter link.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            string User = user;
            string userFilter = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                        , "select link from s_objects where code='SQUERY_FILTER'", connectionTimeOut).ToString();
            //Создаем пользовательский фильтр
            SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text
                                      , string.Format(@"insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})"
                                                      , userFilter, repNum, User), connectionTimeOut);
            // The new filter is found again as the user's filter with the highest orders.
            string userFilterLink = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                            , string.Format(@"select top 1 link from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_FILTER') and users={1} order by orders desc", repNum, User), connectionTimeOut).ToString();

            // Sources are ordered by name, matching the order UFequalSF1 uses to compare.
            DataSet dsRes = SqlHelper.ExecuteDataset(connectionString, CommandType.Text
                                                         , string.Format(@"select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name", repNum), connectionTimeOut);
            string user_object = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_USER_OTBOR'", connectionTimeOut).ToString();
            string user_object_check = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_OTBOR_CHECK'", connectionTimeOut).ToString();
            string user_object_value = SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                                         , "select link from s_objects where code='SQUERY_OTBOR_VALUE'", connectionTimeOut).ToString();

            // All per-otbor statements below share this connection object.
            SqlConnection thisConnection = new SqlConnection(connectionString);
            foreach (DataRow dr in dsRes.Tables[0].Rows)
            {
                //Создаем новый пользовательский отбор  
                SqlHelper.ExecuteNonQuery(thisConnection, CommandType.Text
                                          , string.Format(@"insert into object_var (object,name,orders,users,link_self,link_state)values({0},'{1}',{2},{3},{4},{5})"
                                                          , user_object, dr["name"].ToString().Replace("'", "''"), dr["orders"], User, userFilterLink, dr["link"]), connectionTimeOut);

                // The copy is found by parent filter and link_state, reading the first column of
                // select * as its link.
                string obj_link = SqlHelper.ExecuteScalar(thisConnection, CommandType.Text
                                                          , string.Format(@"select * from object_var where link_self={0} and link_state={1}"
                                                                          , userFilterLink, dr["link"]), connectionTimeOut).ToString();
                //Создаем его значения
                SqlHelper.ExecuteNonQuery(thisConnection, CommandType.Text
                                          , string.Format(@"insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})"
                                                          , obj_link, user_object_check, User), connectionTimeOut);
                // The value row is created empty and is filled by saveOtbors1 when settings are
                // saved.
                SqlHelper.ExecuteNonQuery(thisConnection, CommandType.Text
                                          , string.Format(@"insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})"
                                                          , obj_link, user_object_value, User), connectionTimeOut);

                //Проверяем есть ли ссылки в отборе
                DataSet dsOVR = SqlHelper.ExecuteDataset(thisConnection, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"]), connectionTimeOut);
                //Если есть ссылки то копируем
                clearOVR(obj_link, thisConnection);
                // Each source record is copied after the copy's records have been cleared.
                foreach (DataRow drOvr in dsOVR.Tables[0].Rows)
                {
                    addOVR(obj_link, drOvr["record"].ToString(), thisConnection);
                }


            }
            // The return value is assigned in FixOtbors but not read there.
            return userFilterLink;
        }

        //Удаляем пользовательский фильтр со всем содержимым
        private static void deleteUF1(string link, string connectionString)
        {
            // Puts the link into #TEMP and runs M_DEL_STEP for OBJECT_VAR by LINK. ExecuteScalar
            // is used only to run the batch, and its result is discarded.
            SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                    , string.Format(
                                        "create table #TEMP (link int) insert into #TEMP (link)values({0})  EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP"
                                        , link), Utils.ExtSqlCmdTimeout(connectionString));
        }

        //Сравниваем пользовательский фильтр и фильтр по умолчанию на равенство
        private static bool UFequalSF1(string link, string connectionString, string repNum)
        {
            // Equal means the same number of rows and, pairwise after ordering both sides by name,
            // each user row's link_state equals the link of the default otbor at the same
            // position. Renaming a default otbor can reorder the pairs and make the comparison
            // unequal.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            bool equal = true;
            DataSet dsSF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                    string.Format(
                                                        @"select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name",
                                                        repNum), connectionTimeOut);
            DataSet dsUF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                    string.Format(
                                                        @"select * from object_var where link_self={0} order by name",
                                                        link), connectionTimeOut);
            // A different number of rows decides the result without comparing pairs.
            if (dsUF.Tables[0].Rows.Count != dsSF.Tables[0].Rows.Count)
            {
                equal = false;
            }
            else
            {
                for (int i = 0; i < dsUF.Tables[0].Rows.Count; i++)
                {
                    // Values are trimmed text on both sides. The loop continues after a mismatch,
                    // but the result stays false.
                    if (dsUF.Tables[0].Rows[i]["link_state"].ToString().Trim() != dsSF.Tables[0].Rows[i]["link"].ToString().Trim())
                    {
                        equal = false;
                    }
                }
            }
            return equal;
        }
        //Удаляем пользовательский фильтр со всем содержимым
        private static void deleteUF(string userFilterLink, string connectionString)
        {
            // Same #TEMP and M_DEL_STEP batch as deleteUF1, for the QUERY_OTBORS family.
            SqlHelper.ExecuteScalar(connectionString, CommandType.Text
                                    , string.Format(
                                        "create table #TEMP (link int) insert into #TEMP (link)values({0})  EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP"
                                        , userFilterLink), Utils.ExtSqlCmdTimeout(connectionString));
        }

        // Сравниваем пользовательский фильтр и фильтр по умолчанию на равенство
        private static bool UFequalSF(string userFilterLink, string connectionString, string repNum)
        {
            // Compares only the object column of the user filter's children with the children of
            // the report's QUERY_FILTER row, both ordered by object, so names and orders do not
            // affect the result.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            bool equal = true;
            // The = subquery must find at most one QUERY_FILTER row under the report, otherwise
            // SQL Server raises an error.
            DataSet dsSF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text
                                                    , string.Format(@"select * from object_var where link_self=(select link from object_var where link_self={0} and object = (select link from s_objects where code like 'QUERY_FILTER')) order by object", repNum), connectionTimeOut);
            DataSet dsUF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text
                                                    , string.Format(@"select * from object_var where link_self={0} order by object", userFilterLink), connectionTimeOut);
            // Different row counts mean the filters differ.
            if (dsUF.Tables[0].Rows.Count != dsSF.Tables[0].Rows.Count)
            {
                equal = false;
            }
            else
            {
                for (int i = 0; i < dsUF.Tables[0].Rows.Count; i++)
                {
                    // Pairwise object comparison, in object order on both sides.
                    if (dsUF.Tables[0].Rows[i]["object"].ToString() != dsSF.Tables[0].Rows[i]["object"].ToString())
                    {
                        equal = false;
                    }
                }
            }
            return equal;
        }

        //Создаем пользовательский фильтр
        private static string createUserFilter(string user, string connectionString, string repNum)
        {
            // Builds a QUERY_OTBORS filter for the user and copies every child of the report's
            // QUERY_FILTER row into it, including that child's object_var_values. The records of
            // each copy are cleared rather than copied.
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(connectionString);
            string User = user;
            string userFilter = SqlCommon.GetScalar(connectionString
                                                        , "select link from s_objects where code='QUERY_OTBORS'");
            // sysFilter is the default filter whose children are copied.
            string sysFilter =
                SqlCommon.GetScalar(connectionString,
                    string.Format(@"select link from object_var where object=(select link from s_objects where code='QUERY_FILTER') and link_self={0}", repNum));
            //Создаем пользовательский фильтр
            SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text
                                      , string.Format(@"insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})"
                                                      , userFilter, repNum, User), connectionTimeOut);

            // The new filter is found by object, report and user. This expects a single such
            // filter, since FixOtbors deletes the others first.
            string userFilterLink = SqlCommon.GetScalar(connectionString
                                                            , string.Format(@"select link from object_var where object=(select link from s_objects where code='QUERY_OTBORS') and link_self={0} and users={1}", repNum, User));

            DataSet dsRes = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                     string.Format(@"select * from object_var where link_self={0}", sysFilter), connectionTimeOut);
            SqlConnection thisConnection = new SqlConnection(connectionString);
            foreach (DataRow dr in dsRes.Tables[0].Rows)
            {
                //Создаем новый пользовательский отбор  

                SqlHelper.ExecuteNonQuery(thisConnection, CommandType.Text
                                          , string.Format(@"insert into object_var (object,name,orders,users,link_self)values({0},'{1}',{2},{3},{4})"
                                                          , dr["object"], dr["name"].ToString().Replace("'", "''"), dr["orders"], User, userFilterLink), connectionTimeOut);

                // The copy is found again by matching all five inserted columns.
                string obj_link = SqlCommon.GetScalar(connectionString
                                                          , string.Format(@"select link from object_var where object={0} and name='{1}' and orders={2} and users={3} and link_self={4}"
                                                                          , dr["object"], dr["name"].ToString().Replace("'", "''"), dr["orders"], User, userFilterLink));

                //Создаем его значения
                DataSet dsOVV = SqlHelper.ExecuteDataset(thisConnection, CommandType.Text
                                                             , string.Format(@"select * from object_var_values where link_up={0}", dr["link"])
                                                             , connectionTimeOut);
                foreach (DataRow drValue in dsOVV.Tables[0].Rows)
                {
                    // Values are copied without the users column, with quotes doubled.
                    SqlHelper.ExecuteNonQuery(thisConnection, CommandType.Text
                                              , string.Format(@"insert into object_var_values (link_up,property,value)values({0},{1},'{2}')"
                                                              , obj_link, drValue["property"], drValue["value"].ToString().Replace("'", "''")), connectionTimeOut);
                }

                // The copy starts with no records.
                clearOVR(obj_link, thisConnection);
            }
            // The return value is not read by FixOtbors.
            return userFilterLink;
        }


        #region ==== Логика работы с группировкой ====
        /// <summary>
        /// Сохранение настроек дерева
        /// </summary>
        private static void saveTree(Allabex.Reports.ReportTree rt, string connectionString)
        {
            // Sets every object_var_values row with link_up equal to LinkForSave to the selected
            // link, whatever its property or user.
            SqlCommon.ExecNonQuery(connectionString, string.Format("update object_var_values set value='{0}' where link_up={1}", rt.SelectedLink, rt.LinkForSave));
        }

        /// <summary>
        /// Returns the grouping rows of a tree node as one compressed table. When lnk is null or
        /// DBNull, an empty DataSet with no tables is serialized and returned as success.
        /// </summary>
        public static ServerQueryResult GetGroup(object lnk, string repNum, string parent, string conString)
        {
            int connectionTimeOut = Utils.ExtSqlCmdTimeout(conString);
            DataSet ds1 = new DataSet();
            string link;
            DataSet ds;

            if (lnk != null && lnk != DBNull.Value)
            {
                // lnk must be an integer or "null", otherwise FormatException is thrown.
                link = FormatSqlNumber(lnk);

                // Each grouping row gets FIELD, the largest SQUERY_FIELD_CODE value of its record
                // as varchar(20), plus orders, name, checked and link_up, in orders order.
                ds =
                    SqlHelper.ExecuteDataset(conString, CommandType.Text,
                        string.Format("select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, \tovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked,ovt.link_up from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders",
                            link), connectionTimeOut);
                ds.Tables[0].TableName = "GroupTable";
                // A node with no grouping rows of its own falls back to the rows of parent. A null
                // parent then throws FormatException.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds =
                        SqlHelper.ExecuteDataset(conString, CommandType.Text,
                            string.Format("select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, \tovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked,ovt.link_up from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders",
                                FormatSqlNumber(parent)), connectionTimeOut);
                }
                // The table is copied into ds1 for the same one-DataSet-per-table reason as in
                // GetReportSettings.
                ds1.Tables.Add(ds.Tables[0].Copy());
            }
            byte[] result;
            if (ds1 != null)
            {
                // The DataSet is serialized and compressed into the result bytes.
                result = Misc.SerializeAndCompress(ds1);
            }
            else
            {
                string tmpMessage = "Ошибка получения группировки отчета ";
                Logger.Error(
                    string.Format(
                        "select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, \tovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked,ovt.link_up from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders       {1}",
                        lnk, Utils.GetConnParams(conString)));
                return new ServerQueryResult(null, false, "", tmpMessage);
            }
            // Success result carrying the grouping table.
            return new ServerQueryResult(result, true);
        }
        #endregion
    }
}
