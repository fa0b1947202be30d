/*
 * Turns requests from the document settings editors into calls to SQL Server procedures and scalar
 * functions through SqlHelper, and packs the results with Misc.SerializeAndCompress into a
 * ServerQueryResult. Every public method does its work inside try/catch, logs failures together
 * with the connection parameters, and returns a failed result carrying a user message and the
 * exception text instead of throwing. Input strings become typed SqlParameters through
 * TextParameter, UserParameter and LinkParameter; the user uid usually arrives as the last element
 * of a param array. Parameter rows are built by GetParams and BuildParamRow, which are shared by
 * the listing, single-read and reset paths. Saved row formats are parsed recursively by
 * BuildFormatRows into a flat tree. No state is shared between calls apart from the constants.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис настроек документов: дерево настроек типа документа, параметры настроек и их значения
    /// для пользователей, справочные параметры, автоматы операций и форматы строк первичных документов
    /// (таблицы и функции db/docsettings.sql). Данные упаковываются в виде, в котором их читают
    /// редакторы настроек клиента.
    /// </summary>
    public static class DocSettingsService
    {
        #region Константы

        /// <summary>
        /// Код "пользователя" общих значений (для всех пользователей)
        /// </summary>
        private const string AllUsersUid = "NULL";

        /// <summary>
        /// Признак настройки без параметров
        /// </summary>
        private const string NoneSettings = "$NONE$";

        /// <summary>
        /// Разделитель частей условия в формате строки
        /// </summary>
        private const char FmtSeparator = '\u007F';

        /// <summary>
        /// Свойство настройки с запросом формата строки
        /// </summary>
        private const string FmtQueryProperty = "FMT_PRIM_QUERY";

        #endregion

        #region Дерево настроек и пользователи

        /// <summary>
        /// Дерево настроек документа: "признак администратора@название", затем по четыре элемента на
        /// узел (код, название, код родителя, признак значений для пользователей), узел перед своими
        /// дочерними
        /// </summary>
        public static ServerQueryResult GetDocumentSettings(string connectionString, string docCode)
        {
            try
            {
                Logger.Debug(string.Format("Получаем настройки документа {0}. {1}", docCode, Utils.GetConnParams(connectionString)));
                // The procedure returns the nodes already ordered with each node before its
                // children, and the first row's name serves as the document title in the header.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "dbo.doc_sett_tree",
                    Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@cDocCode", docCode));
                DataRowCollection rows = ds.Tables[0].Rows;
                // No rows means the document code is unknown, and this is reported as a normal
                // failed result rather than an exception.
                if (rows.Count == 0)
                    return new ServerQueryResult(null, false, string.Format("Объект {0} не найден", docCode), "Не найден объект настроек " + docCode);

                // When no user data is found for the connection, the admin flag is written as
                // "false" rather than failing.
                UserData user = Utils.GetUserData(connectionString);
                List<string> res = new List<string>();
                // The header joins the admin flag and the title with '@'; for an admin user and a
                // first row named "Root" it is "true@Root".
                res.Add(string.Format("{0}@{1}", user != null && user.IsAdmin ? "true" : "false", rows[0]["name"]));
                // Each node adds exactly four strings, so the client reads the elements after the
                // header in steps of four; three nodes give 1 + 3*4 = 13 elements.
                foreach (DataRow row in rows)
                {
                    res.Add(row["code"].ToString());
                    res.Add(row["name"].ToString());
                    res.Add(row["parent_code"].ToString());
                    res.Add(row["allow_users"].ToString());
                }
                return new ServerQueryResult(Misc.SerializeAndCompress(res), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения настроек документа {0}. {1}", docCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения настроек документа", ex.Message);
            }
        }

        /// <summary>
        /// Список пользователей [имя, uid]; первым идут общие значения (uid "NULL"). Пользователи -
        /// учетные записи базы данных, при getSelects - справочник пользователей комплекса
        /// </summary>
        public static ServerQueryResult GetUserList(string connectionString, bool getSelects)
        {
            try
            {
                // Both queries are fixed text with no parameters; getSelects picks the complex's
                // user directory, where a missing name falls back to the login name, and otherwise
                // picks database accounts, excluding roles.
                string query = getSelects
                    ? "select coalesce(u.name, u.loginame) as name, u.uid from dbo.s_users u order by 1"
                    : "select s.name, s.uid from dbo.sysusers s where s.issqlrole = 0 order by s.name";
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString));

                List<string[]> res = new List<string[]>();
                // The first entry carries the "NULL" uid, which UserParameter later turns into a
                // database NULL so that the common value for all users is read or written.
                res.Add(new[] { "Все пользователи", AllUsersUid });
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    res.Add(new[] { row["name"].ToString(), row["uid"].ToString() });
                }
                // The list is converted to an array of [name, uid] pairs before serialization, so
                // the client receives a jagged string array.
                return new ServerQueryResult(Misc.SerializeAndCompress(res.ToArray()), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения списка пользователей. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка получения списка пользователей", ex.Message);
            }
        }

        #endregion

        #region Параметры настроек и их значения

        /// <summary>
        /// Параметры настройки для пользователя: [0] - строки параметров (название, код, тип,
        /// ";uid" пользователей со своими значениями, признак сброса для всех, значение, варианты
        /// или справочник); без параметров - "$NONE$"
        /// </summary>
        public static ServerQueryResult GetSubPropArr(string connectionString, string settingCode, string userId, string[] userIds)
        {
            try
            {
                // Selected uids are joined with commas; a null array stays null and reaches the
                // procedure as NULL.
                DataTable table = GetParams(connectionString, settingCode, userId, userIds == null ? null : string.Join(",", userIds));
                string[][] rows;
                // An empty result becomes a single row holding only the "$NONE$" marker, which
                // lets the client tell "no parameters" apart from a failed call.
                if (table.Rows.Count == 0)
                {
                    rows = new[] { new[] { NoneSettings } };
                }
                else
                {
                    rows = new string[table.Rows.Count][];
                    for (int i = 0; i < rows.Length; i++)
                    {
                        // A null userId makes BuildParamRow fill column [3] from the "writers"
                        // column, which lists every user with an own value, instead of using the
                        // single-user "own" flag.
                        rows[i] = BuildParamRow(table.Rows[i], null);
                    }
                }
                // The rows are wrapped in one more array so that element [0] of the result is the
                // row list, as the summary describes.
                return new ServerQueryResult(Misc.SerializeAndCompress(new[] { rows }), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения параметров настройки {0}. {1}", settingCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения параметров настройки", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить значение параметра [код настройки, код параметра, uid]
        /// </summary>
        public static ServerQueryResult SaveParamValue(string connectionString, string[] param, string value)
        {
            try
            {
                // At least three elements are required: setting code, parameter code and, as the
                // last element, the uid.
                if (param == null || param.Length < 3)
                    return new ServerQueryResult(null, false, "Ошибка сохранения настройки", "Неверные параметры сохранения настройки");

                // The uid is always taken from the last element, so any extra elements in the
                // middle are ignored; a null value is stored as an empty string, not as NULL.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.set_val", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", param[0]),
                    TextParameter("@cPropCode", param[1]),
                    UserParameter("@nUser", param[param.Length - 1]),
                    TextParameter("@cValue", value ?? ""));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка сохранения значения настройки. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка сохранения настройки", ex.Message);
            }
        }

        /// <summary>
        /// Описание параметра для пользователя [код настройки, код параметра, ..., uid]
        /// </summary>
        public static ServerQueryResult GetPropertyValue(string connectionString, string[] param)
        {
            try
            {
                // GetParamDescription can itself return failed results for bad input or an unknown
                // parameter; these pass through unchanged, and only exceptions are caught here.
                return GetParamDescription(connectionString, param);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения значения настройки. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка получения значения настройки", ex.Message);
            }
        }

        /// <summary>
        /// Сбросить значение параметра пользователя (uid "NULL" - общее значение); возвращает новое
        /// описание параметра
        /// </summary>
        public static ServerQueryResult ResetProperty(string connectionString, string[] param)
        {
            // The uid in the last element decides whose value is reset; "NULL" or an empty uid
            // targets the common value.
            return Reset(connectionString, param, false);
        }

        /// <summary>
        /// Сбросить все значения параметра (общее и пользователей); возвращает новое описание параметра
        /// </summary>
        public static ServerQueryResult ResetPropValueAll(string connectionString, string[] param)
        {
            // Passes the all flag so that the procedure clears the common value and every user's
            // value together.
            return Reset(connectionString, param, true);
        }

        #endregion

        #region Справочные параметры (REFER)

        /// <summary>
        /// Данные справочного параметра [код настройки, код параметра, тип, как находить, uid]:
        /// [0] - колонки [имя, заголовок, CHECKED/HIDDEN], [1] - записи, [2][0][0] - справочник,
        /// [2][1] - выбранные записи, [3][0] - надписи выбора (ничего, одна, несколько, все)
        /// </summary>
        public static ServerQueryResult GetReferData(string connectionString, string[] param)
        {
            try
            {
                // At least two elements are required here; the uid is still read from the last
                // element.
                if (param == null || param.Length < 2)
                    return new ServerQueryResult(null, false, "Ошибка получения данных настройки", "Неверные параметры настройки");

                // The procedure returns three tables: column definitions, the records, and one row
                // with the dictionary name and the selection captions.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "dbo.doc_sett_refer_data",
                    Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", param[0]),
                    TextParameter("@cProp", param[1]),
                    UserParameter("@nUser", param[param.Length - 1]));

                List<string[]> columns = new List<string[]>();
                // The synthetic leading "checked" column matches the first column of each record,
                // and the hidden "link" column added later matches the last, so record columns
                // must come in the order checked, fields, link.
                columns.Add(new[] { "checked", "", "CHECKED" });
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    columns.Add(new[] { row["field"].ToString(), row["caption"].ToString(), "" });
                }
                columns.Add(new[] { "link", "link", "HIDDEN" });

                DataTable records = ds.Tables[1];
                string[][] rows = new string[records.Rows.Count][];
                List<string> checkedLinks = new List<string>();
                for (int r = 0; r < rows.Length; r++)
                {
                    // Every cell is copied with ToString, so database NULLs become empty strings.
                    rows[r] = new string[records.Columns.Count];
                    for (int c = 0; c < records.Columns.Count; c++)
                    {
                        rows[r][c] = records.Rows[r][c].ToString();
                    }
                    // The first column is compared with "True" ignoring case, which is how a
                    // boolean column renders through ToString; checked records contribute their
                    // last column, the link, to the selected list.
                    if ("True".Equals(rows[r][0], StringComparison.InvariantCultureIgnoreCase))
                        checkedLinks.Add(rows[r][rows[r].Length - 1]);
                }

                // The dictionary table must contain at least one row; otherwise indexing throws,
                // and the catch below turns that into a failed result.
                DataRow dict = ds.Tables[2].Rows[0];
                // Each caption falls back to its default when the column is NULL or empty, and
                // SelectFormat wraps it in square brackets; the "some records" default keeps its
                // trailing space inside the brackets.
                string[] selectFormat = {
                    SelectFormat(dict["msg_none"], "Ничего не выбрано"),
                    SelectFormat(dict["msg_one"], "Выбрана одна запись"),
                    SelectFormat(dict["msg_some"], "Выбрано записей: "),
                    SelectFormat(dict["msg_all"], "Выбраны все записи")
                };

                // The result is a three-level array: columns, records, then [dictionary name] with
                // the checked links, then the four captions.
                string[][][] data = {
                    columns.ToArray(),
                    rows,
                    new[] { new[] { dict["dict"].ToString() }, checkedLinks.ToArray() },
                    new[] { selectFormat }
                };
                return new ServerQueryResult(Misc.SerializeAndCompress(data), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения данных справочной настройки. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка получения данных настройки", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить выбор справочного параметра: добавленные и снятые записи и текст выбора
        /// </summary>
        public static ServerQueryResult SaveRefers(string connectionString, string[] param, string dictName, string[] addValues, string[] removeValues, string displayValue)
        {
            try
            {
                if (param == null || param.Length < 2)
                    return new ServerQueryResult(null, false, "Ошибка сохранения настройки", "Неверные параметры настройки");

                // LinkList turns the added and removed ids into comma-separated integers; a null
                // array reaches the procedure as NULL, an empty array as an empty string, and a
                // non-numeric id throws a FormatException that the catch reports.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.doc_sett_save_refer", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", param[0]),
                    TextParameter("@cProp", param[1]),
                    UserParameter("@nUser", param[param.Length - 1]),
                    TextParameter("@cDict", dictName),
                    TextParameter("@cAdd", LinkList(addValues)),
                    TextParameter("@cDel", LinkList(removeValues)),
                    TextParameter("@cDisplay", displayValue));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка сохранения справочной настройки. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка сохранения настройки", ex.Message);
            }
        }

        #endregion

        #region Автомат операций

        /// <summary>
        /// Данные автомата операций параметра: [0][0] - автомат (ключ, настройка, id, id документа,
        /// справочник операций, "true" - можно генерировать SQL, название); [1] - поля (название, код,
        /// вид значения, значения); [2] - дерево (id, текст, тип, id родителя, вид значения, значения,
        /// состояние), операция перед своими функциями и условиями
        /// </summary>
        public static ServerQueryResult GetOperData(string connectionString, string settingCode, string propCode)
        {
            try
            {
                // The procedure returns three tables: one automat header row, the field list, and
                // the operation tree.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "dbo.auto_oper_data",
                    Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", settingCode),
                    TextParameter("@cProp", propCode));

                // The header row must exist; an unknown setting or property makes this indexing
                // throw, and the error is returned as a failed result.
                DataRow automat = ds.Tables[0].Rows[0];
                UserData user = Utils.GetUserData(connectionString);
                // SQL generation is offered only when the automat's allow_sql flag equals 1 and
                // the current user is an administrator; a missing user counts as not an
                // administrator.
                bool allowSql = Convert.ToInt32(automat["allow_sql"]) == 1 && user != null && user.IsAdmin;
                // The seven header elements are positional, and the client reads them in this
                // exact order.
                string[] header = {
                    automat["code"].ToString(),
                    automat["setting"].ToString(),
                    automat["link"].ToString(),
                    automat["object"].ToString(),
                    automat["oper_dict"].ToString(),
                    allowSql ? "true" : "false",
                    automat["name"].ToString()
                };

                DataTable fieldTable = ds.Tables[1];
                string[][] fields = new string[fieldTable.Rows.Count][];
                for (int i = 0; i < fields.Length; i++)
                {
                    DataRow row = fieldTable.Rows[i];
                    fields[i] = new[] { row["name"].ToString(), row["code"].ToString(), row["kind"].ToString(), row["vals"].ToString() };
                }

                DataTable treeTable = ds.Tables[2];
                string[][] tree = new string[treeTable.Rows.Count][];
                for (int i = 0; i < tree.Length; i++)
                {
                    DataRow row = treeTable.Rows[i];
                    // A NULL parent is kept as null rather than the empty string ToString would
                    // give, so root items stay distinguishable; the last element, the state,
                    // always starts empty.
                    tree[i] = new[] {
                        row["link"].ToString(),
                        row["text"].ToString(),
                        row["item_type"].ToString(),
                        row["link_up"] == DBNull.Value ? null : row["link_up"].ToString(),
                        row["kind"].ToString(),
                        row["vals"].ToString(),
                        ""
                    };
                }

                // The header is wrapped in its own array so that all three parts share the
                // string[][] shape.
                return new ServerQueryResult(Misc.SerializeAndCompress(new[] { new[] { header }, fields, tree }), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения автомата операций {0}.{1}. {2}", settingCode, propCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения автомата операций", ex.Message);
            }
        }

        /// <summary>
        /// Удалить операцию автомата с ее условиями; остальные операции нумеруются заново
        /// </summary>
        public static ServerQueryResult OperDelete(string connectionString, string automatCode, string settingCode, string operLink, string operNum)
        {
            try
            {
                // Only the automat code and the operation link are passed to the procedure; an
                // empty link becomes NULL, and a non-numeric one throws before the call.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.auto_oper_delete", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cAutomat", automatCode),
                    LinkParameter("@nOper", operLink));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка удаления операции {0} ({1}) автомата {2}. {3}", operLink, operNum, automatCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка удаления операции", ex.Message);
            }
        }

        /// <summary>
        /// Удалить функцию или условие автомата со всем, что под ними
        /// </summary>
        public static ServerQueryResult ItemCascadeDelete(string connectionString, string link)
        {
            try
            {
                // The item id is parsed as an integer; what lies under the item is removed by the
                // procedure.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.auto_item_delete", Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nItem", link));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка удаления элемента автомата {0}. {1}", link, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка удаления элемента автомата", ex.Message);
            }
        }

        /// <summary>
        /// Вставить операцию в автомат; возвращает id операции
        /// </summary>
        public static ServerQueryResult InsertOperation(string connectionString, string automatId, string docId, string operNum, string operCode)
        {
            try
            {
                // The scalar function is called through a SELECT so that the new operation id
                // comes back as a single value.
                object link = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.auto_oper_insert(@nAutomat, @nObject, @nNum, @cCode)", Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nAutomat", automatId),
                    LinkParameter("@nObject", docId),
                    LinkParameter("@nNum", operNum),
                    TextParameter("@cCode", operCode));
                // The id is returned as a plain string and is not serialized; a NULL function
                // result would become an empty string through DBNull's ToString.
                return new ServerQueryResult(link.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка вставки операции {0} в автомат {1}. {2}", operCode, automatId, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка вставки операции", ex.Message);
            }
        }

        /// <summary>
        /// Выбранные записи справочника условия автомата
        /// </summary>
        public static ServerQueryResult GetConditionCheckedCodes(string connectionString, string settingCode, string automatCode, string link)
        {
            try
            {
                // The joins limit the records to an item that belongs to the automat with the
                // given code, so a link from another automat returns nothing; records come back
                // ordered by their own link.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    "select r.record from dbo.auto_item_records r " +
                    "join dbo.auto_item i on i.link = r.link_up join dbo.auto_automat a on a.link = i.automat " +
                    "where r.link_up = @nItem and a.code = @cAutomat order by r.link",
                    Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nItem", link),
                    TextParameter("@cAutomat", automatCode));

                string[] res = new string[ds.Tables[0].Rows.Count];
                for (int i = 0; i < res.Length; i++)
                {
                    res[i] = ds.Tables[0].Rows[i]["record"].ToString();
                }
                return new ServerQueryResult(Misc.SerializeAndCompress(res), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения выбранных записей условия {0}. {1}", link, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения выбранных записей условия", ex.Message);
            }
        }

        /// <summary>
        /// Вставить функцию (AND, OR, NOT) и перенести под нее сохраненные элементы
        /// [тип, id(, поле для AUTO_EXPR)]...; возвращает id функции
        /// </summary>
        public static ServerQueryResult FuncInsert(string connectionString, string funcType, string parentLink, string[] childObjects)
        {
            try
            {
                List<string> children = new List<string>();
                // childObjects is read as [type, id] pairs, and an AUTO_EXPR entry carries a third
                // element, the field, which is skipped; for
                // ["X","12","AUTO_EXPR","15","F","X","20"] the ids collected are 12, 15 and 20. A
                // trailing type with no id is dropped by the i + 1 guard.
                for (int i = 0; childObjects != null && i + 1 < childObjects.Length; i += 2)
                {
                    children.Add(childObjects[i + 1]);
                    if ("AUTO_EXPR".Equals(childObjects[i], StringComparison.InvariantCultureIgnoreCase))
                        i++;
                }

                // The collected ids are normalized by LinkList and passed as one comma-separated
                // string, and the function returns the id of the new function item.
                object link = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.auto_func_insert(@cType, @nParent, @cChildren)", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cType", funcType),
                    LinkParameter("@nParent", parentLink),
                    TextParameter("@cChildren", LinkList(children.ToArray())));
                return new ServerQueryResult(link.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка вставки функции {0} в {1}. {2}", funcType, parentLink, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка вставки функции", ex.Message);
            }
        }

        /// <summary>
        /// Изменить тип и родителя функции
        /// </summary>
        public static ServerQueryResult FuncUpdate(string connectionString, string link, string funcType, string parentLink)
        {
            try
            {
                // Link and parent are parsed as integers; an empty parent becomes NULL.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.auto_func_update", Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nItem", link),
                    TextParameter("@cType", funcType),
                    LinkParameter("@nParent", parentLink));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка изменения функции {0}. {1}", link, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка изменения функции", ex.Message);
            }
        }

        /// <summary>
        /// Вставить условие [вид значения, функция, значения, значение, поле] с выбранными записями;
        /// возвращает id условия
        /// </summary>
        public static ServerQueryResult CondInsert(string connectionString, string[] condValues, string[] checks, string parentLink)
        {
            try
            {
                // The five condition values are positional: kind, function, values, value, field.
                if (condValues == null || condValues.Length < 5)
                    return new ServerQueryResult(null, false, "Ошибка вставки условия", "Неверные параметры условия");

                // Selected records go as a comma-separated id list; null checks become NULL.
                object link = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.auto_cond_insert(@nParent, @cKind, @cFunc, @cVals, @cValue, @cField, @cRecords)",
                    Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nParent", parentLink),
                    TextParameter("@cKind", condValues[0]),
                    TextParameter("@cFunc", condValues[1]),
                    TextParameter("@cVals", condValues[2]),
                    TextParameter("@cValue", condValues[3]),
                    TextParameter("@cField", condValues[4]),
                    TextParameter("@cRecords", LinkList(checks)));
                return new ServerQueryResult(link.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка вставки условия в {0}. {1}", parentLink, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка вставки условия", ex.Message);
            }
        }

        /// <summary>
        /// Изменить условие; выбранные записи заменяются, если переданы
        /// </summary>
        public static ServerQueryResult CondUpdate(string connectionString, string link, string[] condValues, string[] checks, string parentLink)
        {
            try
            {
                if (condValues == null || condValues.Length < 5)
                    return new ServerQueryResult(null, false, "Ошибка изменения условия", "Неверные параметры условия");

                // @nRecords is 1 whenever checks is non-null, even an empty array, and 0 when it
                // is null, so the procedure can tell "replace the records, possibly with none"
                // apart from "leave them as they are".
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.auto_cond_update", Utils.ExtSqlCmdTimeout(connectionString),
                    LinkParameter("@nItem", link),
                    LinkParameter("@nParent", parentLink),
                    TextParameter("@cKind", condValues[0]),
                    TextParameter("@cFunc", condValues[1]),
                    TextParameter("@cVals", condValues[2]),
                    TextParameter("@cValue", condValues[3]),
                    TextParameter("@cField", condValues[4]),
                    TextParameter("@cRecords", LinkList(checks)),
                    new SqlParameter("@nRecords", SqlDbType.SmallInt) { Value = checks != null ? 1 : 0 });
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка изменения условия {0}. {1}", link, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка изменения условия", ex.Message);
            }
        }

        /// <summary>
        /// Пересоздать функцию автомата по его операциям
        /// </summary>
        public static ServerQueryResult GenerateAutomatSql(string connectionString, string automatCode, string propCode)
        {
            try
            {
                // Only the automat code is sent; the procedure rebuilds the automat's function
                // from its stored operations.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.auto_generate_sql", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cAutomat", automatCode));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка пересоздания автомата {0}. {1}", automatCode, Utils.GetConnParams(connectionString)), ex);
                // DbMessage puts the first server error message in front of the user, so errors
                // raised inside the procedure reach the client readably.
                return new ServerQueryResult(null, false, DbMessage(ex), ex.Message);
            }
        }

        /// <summary>
        /// Экспорт операций автомата (всех или выбранных) в скрипт
        /// </summary>
        public static ServerQueryResult ExportOperations(string connectionString, string automatCode, string propCode, string[] operLinks, bool allExport)
        {
            try
            {
                // For a full export the links parameter is NULL; otherwise the selected links form
                // a comma list, and an empty selection gives an empty string rather than NULL.
                object script = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.auto_export(@cAutomat, @cLinks)", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cAutomat", automatCode),
                    TextParameter("@cLinks", allExport ? null : LinkList(operLinks)));
                // The script is serialized as one string; a NULL function result becomes an empty
                // script.
                return new ServerQueryResult(Misc.SerializeAndCompress(script.ToString()), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка экспорта автомата {0}. {1}", automatCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка экспорта автомата", ex.Message);
            }
        }

        /// <summary>
        /// Импорт операций из скрипта экспорта: вместо операций автомата или после них
        /// </summary>
        public static ServerQueryResult ImportOperations(string connectionString, string automatCode, string propCode, string importData, bool replace)
        {
            try
            {
                // The function returns the number of imported operations, which is only logged;
                // @nReplace is 1 to replace the existing operations and 0 to append after them.
                object count = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.auto_import(@cAutomat, @cText, @nReplace)", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cAutomat", automatCode),
                    TextParameter("@cText", importData),
                    new SqlParameter("@nReplace", SqlDbType.SmallInt) { Value = replace ? 1 : 0 });
                Logger.Debug(string.Format("В автомат {0} импортировано операций: {1}", automatCode, count));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка импорта автомата {0}. {1}", automatCode, Utils.GetConnParams(connectionString)), ex);
                // As with generation, the first server error message becomes the user-facing text.
                return new ServerQueryResult(null, false, DbMessage(ex), ex.Message);
            }
        }

        #endregion

        #region Формат строки (FMT_PRIM)

        /// <summary>
        /// Формат строки для пользователя: [0] - строки дерева (FIELDNAME: номер, текст, тип, формат
        /// поля; CONDITION/OPERATION: номер строки родителя, текст, тип), [1] - поля запроса
        /// (название, код, справочник), [2][0][0] - запрос
        /// </summary>
        public static ServerQueryResult GetFmtData(string connectionString, string settingCode, string propCode, string userId)
        {
            try
            {
                // Two SELECTs in one batch produce two tables; the second reads the query stored
                // under the same property code that SetFmtQueryId writes, for the same user, and
                // lists that query's fields.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    "select * from dbo.fmt_prim_get(@cSetting, @cProp, @nUser) " +
                    "select * from dbo.fmt_prim_fields(dbo.get_val(@cSetting, 'FMT_PRIM_QUERY', @nUser))",
                    Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", settingCode),
                    TextParameter("@cProp", propCode),
                    UserParameter("@nUser", userId));

                // The format row must exist; its absence throws and is reported as a failed
                // result.
                DataRow format = ds.Tables[0].Rows[0];
                DataTable fieldTable = ds.Tables[1];
                string[][] fields = new string[fieldTable.Rows.Count][];
                for (int i = 0; i < fields.Length; i++)
                {
                    DataRow row = fieldTable.Rows[i];
                    fields[i] = new[] { row["name"].ToString(), row["code"].ToString(), row["dict"].ToString() };
                }

                // The "as string" casts turn database NULLs into null, which BuildFormatRows and
                // SplitFormat treat as empty input.
                string[][] rows = BuildFormatRows(format["fmt_text"] as string, format["fmt_fields"] as string, format["fmt_conds"] as string);
                // The result holds the tree rows, the query fields, and the query wrapped two
                // levels deep so that all parts are string[][].
                string[][][] data = { rows, fields, new[] { new[] { format["query"].ToString() } } };
                return new ServerQueryResult(Misc.SerializeAndCompress(data), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения формата строки {0}.{1}. {2}", settingCode, propCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения формата строки", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить запрос формата строки настройки для пользователя
        /// </summary>
        public static ServerQueryResult SetFmtQueryId(string connectionString, string settingCode, string queryId, string userId)
        {
            try
            {
                // Uses the same set_val procedure as SaveParamValue, with the property code fixed;
                // GetFmtData then picks up the stored query for that user.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.set_val", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cObjCode", settingCode),
                    TextParameter("@cPropCode", FmtQueryProperty),
                    UserParameter("@nUser", userId),
                    TextParameter("@cValue", queryId ?? ""));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения запроса формата строки {0}. {1}", settingCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка сохранения запроса", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить формат строки для пользователя: текст, форматы полей, условия полей
        /// </summary>
        public static ServerQueryResult SaveFmtPrim(string connectionString, string settingCode, string propCode, string formatText, string formatFields, string formatConditions, string userId)
        {
            try
            {
                // A null text is saved as an empty string, while null field formats or conditions
                // reach the procedure as NULL.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.fmt_prim_save", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", settingCode),
                    TextParameter("@cProp", propCode),
                    UserParameter("@nUser", userId),
                    TextParameter("@cText", formatText ?? ""),
                    TextParameter("@cFields", formatFields),
                    TextParameter("@cConds", formatConditions));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения формата строки {0}.{1}. {2}", settingCode, propCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка сохранения формата строки", ex.Message);
            }
        }

        /// <summary>
        /// Выгрузка форматов строк в скрипт: признаки "1"/"0" документов (0-3) и реквизитов (4-7)
        /// формы выгрузки
        /// </summary>
        public static ServerQueryResult ExportFmtPrim(string connectionString, string[] exportParams)
        {
            try
            {
                // Eight flags are required: the first four select documents and the next four
                // select items.
                if (exportParams == null || exportParams.Length < 8)
                    return new ServerQueryResult(null, false, "Ошибка выгрузки настроек", "Неверные параметры выгрузки");

                List<string> docs = new List<string>();
                List<string> items = new List<string>();
                // Flag i maps to number i + 1, and only an exact "1" counts;
                // ["1","0","1","0","0","1","0","0"] gives documents "1,3" and items "2". With
                // nothing selected, an empty string is sent rather than NULL.
                for (int i = 0; i < 4; i++)
                {
                    if ("1".Equals(exportParams[i]))
                        docs.Add((i + 1).ToString());
                    if ("1".Equals(exportParams[i + 4]))
                        items.Add((i + 1).ToString());
                }

                object script = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                    "select dbo.fmt_prim_export_script(@cDocs, @cItems)", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cDocs", string.Join(",", docs.ToArray())),
                    TextParameter("@cItems", string.Join(",", items.ToArray())));
                // The generated script is serialized as a single string.
                return new ServerQueryResult(Misc.SerializeAndCompress(script.ToString()), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка выгрузки форматов строк. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка выгрузки настроек", ex.Message);
            }
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Параметры настройки для пользователя (функция doc_sett_params)
        /// </summary>
        private static DataTable GetParams(string connectionString, string settingCode, string userId, string userIds)
        {
            // userIds may be null when a single user's description is wanted; UserParameter maps
            // "NULL" or an empty uid to the common values.
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "dbo.doc_sett_params",
                Utils.ExtSqlCmdTimeout(connectionString),
                TextParameter("@cSetting", settingCode),
                UserParameter("@nUser", userId),
                TextParameter("@cUids", userIds));
            return ds.Tables[0];
        }

        /// <summary>
        /// Строка параметра: [0] название, [1] код, [2] тип, [3] ";uid" пользователей со своими
        /// значениями (для userId - он сам, если значение его), [4] "1" - можно сбросить для всех,
        /// [5] значение; далее для CASE/MCASE варианты, для справочных - справочник
        /// </summary>
        private static string[] BuildParamRow(DataRow row, string userId)
        {
            string name = row["name"].ToString();
            string code = row["code"].ToString();
            string type = row["type_code"].ToString();
            // Group rows return six elements with an empty writer, reset flag and value, and no
            // variant or dictionary tail.
            if ("NASTR_GROUPS".Equals(type, StringComparison.InvariantCultureIgnoreCase))
                return new[] { name, code, type, "", "", "" };

            // In listing mode (userId null) column [3] is the writers list from the database; for
            // a single user it is that uid when "own" is 1, otherwise empty.
            string writer = userId == null
                ? row["writers"].ToString()
                : (Convert.ToInt32(row["own"]) == 1 ? userId : "");
            string resetAll = row["reset_all"].ToString();
            // The "as string" casts make NULL values null, so the ?? fallbacks below reach the
            // default value.
            string value = row["value"] as string;
            string defValue = row["def_value"] as string;

            List<string> res = new List<string>(new[] { name, code, type, writer, resetAll });
            switch (type)
            {
                case "CASE":
                case "MCASE":
                    // A choice value has the form "selected#label#label..."; when the stored value
                    // has no labels, they are taken from the default. With value "2" and default
                    // "1#Yes#No", this adds "2", "Yes", "No". If both are null, only an empty
                    // selection is added.
                    string[] parts = (value ?? defValue ?? "").Split('#');
                    string[] labels = parts.Length > 1 ? parts : (defValue ?? "").Split('#');
                    res.Add(parts[0]);
                    for (int i = 1; i < labels.Length; i++)
                    {
                        res.Add(labels[i]);
                    }
                    break;
                case "REFER":
                case "SINGLE_REFER":
                case "REFER_01":
                case "REFER_02":
                case "LIMIT":
                    // Reference types never fall back to the default value; the source column, the
                    // dictionary, follows the value.
                    res.Add(value ?? "");
                    res.Add(row["source"].ToString());
                    break;
                default:
                    // Other types use the value, then the default, then an empty string.
                    res.Add(value ?? defValue ?? "");
                    break;
            }
            return res.ToArray();
        }

        /// <summary>
        /// Описание параметра [код настройки, код параметра, ..., uid] для пользователя
        /// </summary>
        private static ServerQueryResult GetParamDescription(string connectionString, string[] param)
        {
            // At least three elements are required; the uid is the last one.
            if (param == null || param.Length < 3)
                return new ServerQueryResult(null, false, "Ошибка получения значения настройки", "Неверные параметры настройки");

            string userId = param[param.Length - 1];
            // Loads every parameter of the setting for this one user, then searches linearly; the
            // comparison with the code is ordinal and case-sensitive.
            DataTable table = GetParams(connectionString, param[0], userId, null);
            foreach (DataRow row in table.Rows)
            {
                if (param[1].Equals(row["code"].ToString()))
                    return new ServerQueryResult(Misc.SerializeAndCompress(BuildParamRow(row, userId)), true);
            }
            // An unknown parameter code is a failed result, not an exception.
            return new ServerQueryResult(null, false, "Параметр настройки не найден", string.Format("Нет параметра {0} настройки {1}", param[1], param[0]));
        }

        /// <summary>
        /// Сброс значения параметра для пользователя или для всех
        /// </summary>
        private static ServerQueryResult Reset(string connectionString, string[] param, bool all)
        {
            try
            {
                if (param == null || param.Length < 3)
                    return new ServerQueryResult(null, false, "Ошибка сброса настройки", "Неверные параметры настройки");

                // @nAll is 1 for ResetPropValueAll and 0 for a single user's value.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "dbo.doc_sett_reset", Utils.ExtSqlCmdTimeout(connectionString),
                    TextParameter("@cSetting", param[0]),
                    TextParameter("@cProp", param[1]),
                    UserParameter("@nUser", param[param.Length - 1]),
                    new SqlParameter("@nAll", SqlDbType.SmallInt) { Value = all ? 1 : 0 });
                // After the reset, the parameter is read again so that the client gets the value
                // that now applies; a failed re-read is returned as it is.
                return GetParamDescription(connectionString, param);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка сброса значения настройки. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "Ошибка сброса настройки", ex.Message);
            }
        }

        /// <summary>
        /// Сообщение для пользователя: первое сообщение сервера БД, иначе текст исключения
        /// </summary>
        private static string DbMessage(Exception ex)
        {
            SqlException se = ex as SqlException;
            // Only a SqlException with at least one error uses the server's first message; any
            // other exception falls back to its own text.
            return se != null && se.Errors.Count > 0 ? se.Errors[0].Message : ex.Message;
        }

        /// <summary>
        /// Надпись выбора справочника в виде "[текст]" (текст в скобках выводится как есть)
        /// </summary>
        private static string SelectFormat(object value, string defaultText)
        {
            // NULL or empty captions take the default text.
            string text = value as string;
            if (string.IsNullOrEmpty(text))
                text = defaultText;
            // Text that already starts with "[" is kept as is; otherwise it is bracketed, so
            // "Nothing" becomes "[Nothing]".
            return text.StartsWith("[") ? text : string.Format("[{0}]", text);
        }

        /// <summary>
        /// Строки дерева формата строки из сохраненных текста, форматов полей ("$формат$...$") и
        /// условий ("$условие#$...$"); строки CONDITION/OPERATION ссылаются на номер строки родителя
        /// </summary>
        private static string[][] BuildFormatRows(string text, string formatFields, string formatConditions)
        {
            List<string[]> rows = new List<string[]>();
            // Null or empty text gives no rows, which also guarantees that the line list below is
            // never empty.
            if (string.IsNullOrEmpty(text))
                return rows.ToArray();

            // Carriage returns are removed so that CRLF and LF text split alike, and one trailing
            // empty line is dropped; "a\nb\n" gives two lines.
            List<string> lines = new List<string>(text.Replace("\r", "").Split('\n'));
            if (lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            // Field formats and conditions are matched to lines by index; missing entries give an
            // empty field format or no condition.
            string[] fields = SplitFormat(formatFields);
            string[] conditions = SplitFormat(formatConditions);

            // All line rows are added first, so the row index of line i equals i, and top-level
            // conditions can use the line number as their parent row number.
            for (int i = 0; i < lines.Count; i++)
            {
                rows.Add(new[] { i.ToString(), lines[i], "FIELDNAME", i < fields.Length ? fields[i] : "" });
            }
            // Only conditions starting with '#' and the separator are parsed; empty or other parts
            // are skipped, and conditions beyond the last line are ignored.
            for (int i = 0; i < lines.Count && i < conditions.Length; i++)
            {
                string leaf = conditions[i];
                if (leaf.Length > 1 && leaf[0] == '#' && leaf[1] == FmtSeparator)
                {
                    // Each condition is parsed from its own start, and the line index is the
                    // parent.
                    int pos = 0;
                    ParseFormatLeaf(leaf, ref pos, i, rows);
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Части формата между "$"
        /// </summary>
        private static string[] SplitFormat(string format)
        {
            // Null or empty input gives no parts.
            if (string.IsNullOrEmpty(format))
                return new string[0];
            if (format.StartsWith("$"))
                format = format.Substring(1);
            if (format.EndsWith("$"))
                format = format.Substring(0, format.Length - 1);
            return format.Split('$');
        }

        /// <summary>
        /// Разбор условия "#\x7F\x7Fполе\x7Fзнак\x7Fзначение#" или функции "#\x7Fфункция\x7F...#"
        /// с позиции pos; строки добавляются в rows с номером строки родителя
        /// </summary>
        private static void ParseFormatLeaf(string leaf, ref int pos, int parent, List<string[]> rows)
        {
            // '#' followed by two separators marks a condition, and '#' followed by one separator
            // marks a function.
            if (pos + 2 < leaf.Length && leaf[pos + 1] == FmtSeparator && leaf[pos + 2] == FmtSeparator)
            {
                // Skips the '#' and both separators; field and sign end at separators and the
                // value ends at '#', so "#SSQTYS>S5#" (S being the separator) yields the row text
                // "QTY > 5" and leaves pos after the closing '#'.
                pos += 3;
                string field = ReadFormatToken(leaf, ref pos, FmtSeparator);
                string func = ReadFormatToken(leaf, ref pos, FmtSeparator);
                string value = ReadFormatToken(leaf, ref pos, '#');
                rows.Add(new[] { parent.ToString(), string.Format("{0} {1} {2}", field, func, value), "CONDITION", "" });
                return;
            }

            // Skips '#' and one separator to reach the function name.
            pos += 2;
            string oper = ReadFormatToken(leaf, ref pos, FmtSeparator);
            // The function's row number is its index in rows, captured before adding it, so its
            // children can reference it as their parent.
            int index = rows.Count;
            rows.Add(new[] { parent.ToString(), oper, "OPERATION", "" });
            // Keeps parsing children while the next text starts a new item with '#' and a
            // separator; recursion handles nested functions, each consuming its own closing '#'.
            while (pos + 1 < leaf.Length && leaf[pos] == '#' && leaf[pos + 1] == FmtSeparator)
            {
                ParseFormatLeaf(leaf, ref pos, index, rows);
            }
            // Steps over the function's closing '#', so "#SANDS" followed by two conditions and
            // '#' yields an AND row and two CONDITION rows pointing at it.
            pos++;
        }

        /// <summary>
        /// Текст до символа end; позиция переходит за него
        /// </summary>
        private static string ReadFormatToken(string leaf, ref int pos, char end)
        {
            // A missing terminator throws a FormatException carrying the whole condition text;
            // GetFmtData catches it and returns a failed result.
            int found = leaf.IndexOf(end, pos);
            if (found < 0)
                throw new FormatException("Ошибка формата строки: " + leaf);
            string token = leaf.Substring(pos, found - pos);
            // The position moves past the terminator, so the next read starts right after it.
            pos = found + 1;
            return token;
        }

        /// <summary>
        /// Текстовый параметр запроса (null - NULL)
        /// </summary>
        private static SqlParameter TextParameter(string name, string value)
        {
            // Size -1 makes the parameter nvarchar(max); a null value becomes DBNull.
            return new SqlParameter(name, SqlDbType.NVarChar, -1) { Value = (object)value ?? DBNull.Value };
        }

        /// <summary>
        /// Пользователь: uid или NULL для общих значений ("NULL" или пусто)
        /// </summary>
        private static SqlParameter UserParameter(string name, string userId)
        {
            // The parameter starts as NULL, so an empty uid or "NULL" in any case and with
            // surrounding spaces means the common values.
            SqlParameter parameter = new SqlParameter(name, SqlDbType.Int) { Value = DBNull.Value };
            // Any other uid must parse as an invariant-culture integer after trimming; otherwise
            // int.Parse throws and the calling method's catch reports the failure.
            if (!Misc.IsStringEmpty(userId) && !AllUsersUid.Equals(userId.Trim(), StringComparison.InvariantCultureIgnoreCase))
                parameter.Value = int.Parse(userId.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return parameter;
        }

        /// <summary>
        /// Числовой параметр-ссылка (пусто - NULL)
        /// </summary>
        private static SqlParameter LinkParameter(string name, string link)
        {
            // Starts as NULL and stays NULL when Misc.IsStringEmpty reports the link as empty.
            SqlParameter parameter = new SqlParameter(name, SqlDbType.Int) { Value = DBNull.Value };
            if (!Misc.IsStringEmpty(link))
                parameter.Value = int.Parse(link.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return parameter;
        }

        /// <summary>
        /// Ссылки через запятую (null - null)
        /// </summary>
        private static string LinkList(string[] links)
        {
            // A null array stays null and therefore becomes a NULL parameter, which is distinct
            // from an empty array, which gives an empty string.
            if (links == null)
                return null;
            List<string> res = new List<string>();
            foreach (string link in links)
            {
                // Empty entries are skipped and the others are normalized by parsing, so " 007"
                // becomes "7"; a non-numeric entry throws a FormatException that the caller
                // catches.
                if (!Misc.IsStringEmpty(link))
                    res.Add(int.Parse(link.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", res.ToArray());
        }

        #endregion
    }
}
