/*
 * Builds the data package for a report or document print request and stores the user's choices
 * along the way. GetReportData drives the whole flow, and its order matters. GetNastr creates the
 * c_nastr settings table first. Control values and requisites are then added as rows to that
 * table. Tree and grouping selections are written to the database next, and GetData fetches the
 * data. GetTemplName runs last because it reads both c_nastr and the link that GetData stores. Two
 * thread-static fields carry state between these steps: group, set by SaveGroup, and link, set by
 * GetData. Both hold only what earlier calls on the same thread left there. The result is one
 * compressed DataSet holding the fetched tables, an optional grouping table and copies of the
 * settings tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using Allabex.Reports;
using Allabex.Repmaker.Compiler;
using Microsoft.ApplicationBlocks.Data;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSPrimary.SQL;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Holds only static members; the private constructor below stops anyone from creating an
    /// instance.
    /// </summary>
    public sealed class reportData
    {
        /// <summary>
        /// Grouping table from the current request. SaveGroup sets it, and GetReportData appends it
        /// to the result. GetReportData clears it before each SaveGroup call, so if deserialization
        /// fails it stays null rather than keeping a previous request's table.
        /// </summary>
        [ThreadStatic]
        private static DataTable group;
        /// <summary>
        /// object_var link that SaveOtbors resolves from the gate link in GetData's report branch.
        /// GetTemplName later uses it to find the template formula, so GetData must run first on
        /// the same thread.
        /// </summary>
        [ThreadStatic]
        private static string link;

        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private reportData()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' literal in the generated
        /// SQL; for example O'Neil becomes O''Neil. A null value passes through as null, and
        /// String.Format then renders it as nothing.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a value into a bare invariant-culture decimal so only a sign, digits and a point
        /// reach the SQL text. For example " -12.50 " becomes "-12.50", with the scale kept.
        /// Letters, thousands separators, exponents, an empty string, null and DBNull (both convert
        /// to an empty string) all throw FormatException.
        /// </summary>
        private static string SqlNumber(object value)
        {
            return decimal.Parse(Convert.ToString(value, CultureInfo.InvariantCulture),
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores a compressed, serialized ReportControls without running a report. Returns false
        /// only when no bytes are given. Otherwise it saves every common control's Value under its
        /// SelectedLink, then every filter's selected links, and returns true. Exceptions from
        /// deserialization or SQL are not caught.
        /// </summary>
        public static bool SaveReportSettings(byte[] rcCompr, string connectionString)
        {
            if (rcCompr == null) return false;

            ReportControls rc = new ReportControls();
            rc = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Deserialize(
                VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Decompress(rcCompr), rc.GetType()) as ReportControls;

            // SaveControl opens this connection on first use and reuses it for every control; the
            // using block closes it afterwards.
            using (SqlConnection gateSql = new SqlConnection(connectionString))
            {
                foreach (ReportCommonControl rcc in rc.CommonControls())
                {
                    SaveControl(rcc.SelectedLink, rcc.Value, gateSql);
                }
            }

            // Filters are written after the control loop, each through saveOtbors1, which opens
            // its own connections from the connection string. The user value comes from the
            // deserialized m_user.
            foreach (ReportOtbor rep in rc.Otbors())
            {
                saveOtbors1(rep.SelectedLinks, rep.SelectedUserSquery.ToString(), connectionString, rc.m_user);
            }

            return true;
        }

        /// <summary>
        /// Finds every common control whose Code matches controlName, ignoring case. For each match
        /// it adds a (code, typed value) row to ds1.Tables[0], which is c_nastr, then turns the raw
        /// value into display text. That text goes into rcc.Value and, when Save is set, into the
        /// database. Duplicate codes each add their own row.
        /// </summary>
        public static void SaveValue2Control(ReportControls rc, string controlName, string controlValue, SqlConnection sc, ref DataSet ds1)
        {

            foreach (ReportCommonControl rcc in rc.CommonControls())
            {
                if (rcc.Code.ToLower() == controlName.ToLower())
                {
                    // A fresh two-slot row for each match, matching the Nastr and Value columns of
                    // c_nastr.
                    object[] o = new object[2];
                    o[0] = rcc.Code;

                    string temp = controlValue;
                    switch (rcc.ControlType.ToUpper().Trim())
                    {
                        case "CHECKBOX":
                            // Only the exact text "1" (after trimming) counts as on. Any other
                            // text, including "true", gives 0. The row receives 1 or 0, while the
                            // saved and displayed text becomes the on or off label.
                            if (temp.ToLower().Trim() == "1")
                            {
                                o[1] = 1;
                                ds1.Tables[0].Rows.Add(o);
                                temp = "Вкл.";
                            }
                            else
                            {
                                temp = "Выкл.";
                                o[1] = 0;
                                ds1.Tables[0].Rows.Add(o);
                            }
                            break;

                        // The value is a 1-based index into the comma-separated Source. For
                        // example, Source "A,B,C" with value "2" puts 2 in the row and "B" in the
                        // text. The row is added before the lookup, so an index of 0 or beyond the
                        // list throws after the row exists. Non-numeric input throws before any
                        // row is added.
                        case "OPTIONGROUP":
                            o[1] = Convert.ToInt32(temp);
                            ds1.Tables[0].Rows.Add(o);
                            string[] src = rcc.Source.Split(',');
                            temp = src[(Convert.ToInt32(temp) - 1)];
                            break;

                        // Same index rule as the option group: the number goes into the row and
                        // the matching Source item becomes the text.
                        case "COMBOBOX":
                            o[1] = Convert.ToInt32(temp);
                            ds1.Tables[0].Rows.Add(o);
                            string[] src1 = rcc.Source.Split(',');
                            temp = src1[(Convert.ToInt32(temp) - 1)];
                            break;
                        // The parsed DateTime goes into the row, while temp stays unchanged, so
                        // the stored text is exactly what the client sent.
                        case "DATEBOX":
                            o[1] = Convert.ToDateTime(temp);
                            ds1.Tables[0].Rows.Add(o);
                            break;
                        default:
                            o[1] = temp;
                            ds1.Tables[0].Rows.Add(o);
                            break;
                    }

                    // Persists the display text (the option name or on/off label), not the numeric
                    // value placed in the row.
                    if (rcc.Save) SaveControl(rcc.SelectedLink, temp, sc);

                    rcc.Value = temp;
                }
            }
        }

        /// <summary>
        /// Inserts or updates the current user's SQUERY_NASTR_VALUE property row for object link.
        /// The user is resolved on the server from the connection login through
        /// user_id(suser_sname()). The connection is opened only if it is closed and is left open,
        /// so disposing it is the caller's job.
        /// </summary>
        public static void SaveControl(int link, string val, SqlConnection sc)
        {
            int timeout;
            timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            if (sc.State == System.Data.ConnectionState.Closed)
                sc.Open();

            // The count comes back as a string. Only the exact text "0" leads to an insert; any
            // other result, including a count above one, takes the update path, which rewrites
            // every matching row.
            string count = VALSANO.Web.SmartBudget.KSPrimary.SQL.SqlCommon.GetScalar(sc,
                string.Format("select count(*) from object_var_values where link_up={0} and users=(select user_id(suser_sname())) and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                link.ToString()));

            if (count == "0")
            {
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text,
                  string.Format(@"insert into object_var_values(link_up,users,value, property) select {0}, user_id(suser_sname()),'{1}',(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                  link.ToString(), SqlQuote(val)), timeout);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text,
                    string.Format(@"update object_var_values set value='{1}' where link_up={0} and users=(select user_id(suser_sname())) and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')",
                    link.ToString(), SqlQuote(val)), timeout);
            }
        }

        /// <summary>
        /// Stores the chosen variant as the SQUERY_USER_VARIANT property of report repNum for one
        /// user id. Both ids go through SqlNumber first, so a non-numeric id throws before any
        /// query runs.
        /// </summary>
        public static void saveVariant(string variant, string user, string repNum, string connString)
        {
            int timeout;
            timeout = Utils.ExtSqlCmdTimeout(connString);
            	
            repNum = SqlNumber(repNum);
            user = SqlNumber(user);

            DataSet ds = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteDataset(
                        connString, CommandType.Text,
                        string.Format("select value from object_var_values where link_up ={0} and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={1}",
                        repNum, user), timeout);

            // An existing row means update in place.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                SqlCommon.ExecNonQuery(connString,
                    string.Format(@"update object_var_values set value='{2}' where link_up ={0} and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={1}",
                    repNum, user, SqlQuote(variant)));
            }
            else
            {
                // An insert happens only when the select returned a table with zero rows. If the
                // dataset is null or has no tables, nothing is written.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count == 0)
                {
                    SqlCommon.ExecNonQuery(connString,
                    String.Format(@"insert into object_var_values(link_up,property,users,value) select top 1 {0}, link,{1},'{2}' from s_objects where code='SQUERY_USER_VARIANT'", 
                    repNum, user, SqlQuote(variant)));
                }
            }
        }

        /// <summary>
        /// Entry point for one print request. It builds the settings, stores controls, the variant,
        /// the tree and grouping, fetches the data, resolves the template name, and returns
        /// everything as one compressed DataSet. Any exception inside is logged and returned as a
        /// failed ServerQueryResult carrying the exception message instead of being thrown.
        /// </summary>
        public static VALSANO.Web.SmartBudget.KSPrimary.ServerResult GetReportData(
            string userName,
            string connectionString,
            string repCode,
            string links,
            string pathTempl,
            string pathDbf,
            string nastr,
            string otbors,
            string repName,
            string tree,
            string currTree,
            string currGroup,
            string gateLink,
            string variant,
            byte[] rcCompr
            )
        {
            try
            {
                Logger.Debug("Начало получения данных отчета.  " + Utils.GetConnParams(connectionString));
                // Built first because SaveValue2Control, the requisite rows and the template row
                // all add to ds1.Tables[0], which is c_nastr.
                DataSet ds1 = GetNastr(connectionString, repCode, nastr, currTree);

                #region MyRegion
                ReportControls rc = new ReportControls();
                // Without compressed controls, nastr is not applied here and rc stays a new
                // ReportControls. With them, nastr looks like "CHK='1';KIND='2';": the trailing
                // semicolon is dropped, each pair is split at '=' and the value is stripped of
                // quotes, giving (CHK,1) and (KIND,2). A pair without '=' throws, and a value
                // containing '=' is cut at the first one.
                if (rcCompr != null)
                {
                    string[] controls = nastr.TrimEnd(';').Split(';');
                    rc = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Deserialize(
                        VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Decompress(rcCompr), rc.GetType()) as ReportControls;

                    using (SqlConnection gateSql = new SqlConnection(connectionString))
                    {
                        foreach (string dd in controls)
                        {
                            string vname = dd.Split('=')[0];
                            string vvalue = dd.Split('=')[1].Trim('\'');
                            SaveValue2Control(rc, vname, vvalue, gateSql, ref ds1);
                        }
                    }
                }

                // The variant is keyed by the user id that the server reports for this
                // connection's login and by the report's Link.
                if (rc.UseVariant)
                {
                    string userId = SqlCommon.GetScalar(connectionString,
                    "select user_id(suser_sname())");

                    saveVariant(rc.getActiveVariant, userId, rc.Link.ToString(), connectionString);
                }
                #endregion

                // Adds a "rekv" table to ds1; the block below depends on it being there.
                GetRekv(connectionString, ref ds1);

                // One array is reused for all rows because DataRowCollection.Add copies the values
                // into a new row.
                object[] mrow = new object[2];

                // Only the first requisite row is used. Its name, inn, code_orfk and code columns
                // become four named settings rows, and then the rekv table is removed so it is not
                // sent as a separate table.
                if (ds1.Tables["rekv"].Rows.Count > 0)
                {
                    mrow[0] = "User_Name";
                    mrow[1] = ds1.Tables["rekv"].Rows[0]["name"];
                    ds1.Tables["c_nastr"].Rows.Add(mrow);

                    mrow[0] = "User_INN";
                    mrow[1] = ds1.Tables["rekv"].Rows[0]["inn"];
                    ds1.Tables["c_nastr"].Rows.Add(mrow);

                    mrow[0] = "User_COFK";
                    mrow[1] = ds1.Tables["rekv"].Rows[0]["code_orfk"];
                    ds1.Tables["c_nastr"].Rows.Add(mrow);

                    mrow[0] = "User_CBP";
                    mrow[1] = ds1.Tables["rekv"].Rows[0]["code"];
                    ds1.Tables["c_nastr"].Rows.Add(mrow);

                    ds1.Tables.Remove("rekv");
                }

                // A null or empty tree leaves the stored tree for currTree untouched.
                if (tree != null && tree != "")
                {
                    SaveTree(tree, connectionString, currTree);
                }

                // Cleared first so that a failed SaveGroup leaves nothing for the later append to
                // pick up.
                if (currGroup != null)
                {
                    group = null;
                    SaveGroup(connectionString, currGroup);
                }

                // Remaps a few document codes to the codes whose print data and templates are
                // actually used. The remapped code drives both GetData and GetTemplName.
                switch (repCode)
                {
                    case "DOCUMENTS_7700022":
                        repCode = "DOCUMENTS_0520713";
                        break;
                    case "DOCUMENTS_T7700022":
                        repCode = "DOCUMENTS_T0520713";
                        break;
                    case "DOCUMENTS_7700261":
                        repCode = "DOCUMENTS_7700262";
                        break;
                    case "DOCUMENTS_T7700261":
                        repCode = "DOCUMENTS_T7700262";
                        break;
                    case "DOCUMENTS_BR_DEF":
                        repCode = "DOCUMENTS_BR_DEF_I";
                        break;
                    case "DOCUMENTS_TBR_DEF":
                        repCode = "DOCUMENTS_TBR_DEF_I";
                        break;
                    case "DOCUMENTS_7700248":
                        repCode = "DOCUMENTS_0520714";
                        break;
                    case "DOCUMENTS_T7700248":
                        repCode = "DOCUMENTS_T0520714";
                        break;
                }

                VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult q = GetData(connectionString, repCode, links, nastr, otbors, userName, currTree, gateLink, variant);

                // On failure or no data, the GetData result goes back to the client as is, without
                // settings tables.
                if (q.D == null)
                {
                    Logger.Debug("Окончание получения данных отчета, данные не получены.  " + Utils.GetConnParams(connectionString));
                    return q;
                }
                // The grouping table is renamed by its position in the result. For example, with
                // data, data1 and data2 already present, it becomes the fourth table and is named
                // "data3".
                if (currGroup != null && group != null)
                {
                    (q.D as DataSet).Tables.Add(group);
                    (q.D as DataSet).Tables[group.TableName].TableName = "data" + ((q.D as DataSet).Tables.Count - 1); //меняем имя таблицы в соотв.с ее позицией в наборе данных 
                }

                // Called after GetData because, for reports, the template lookup uses the link
                // field that GetData set.
                string templName = GetTemplName(connectionString, repCode, links, repName, ds1);

                // The template name becomes one more settings row and may be null or empty when no
                // template was found.
                mrow[0] = "templName";
                mrow[1] = templName;
                ds1.Tables[0].Rows.Add(mrow);

                // Copies are added because a DataTable can belong to only one DataSet at a time.
                foreach (DataTable tbl in ds1.Tables)
                {
                    (q.D as DataSet).Tables.Add(tbl.Copy());
                }

                byte[] bytes = Misc.SerializeAndCompress(q.D as DataSet);

                Logger.Debug("Окончание получения данных отчета, результат получен.  " + Utils.GetConnParams(connectionString));
                return new ServerQueryResult(bytes, true);
            }
            catch (Exception e1)
            {
                Logger.Error("Ошибка сжатия данных.  " + Utils.GetConnParams(connectionString), e1);
                return new ServerQueryResult(null, false, "", e1.Message);
            }
        }


        /// <summary>
        /// Looks for the template in this order: the user-level NASTR_XL_USER_SHABLON, then
        /// NASTR_XL_SHABLON. A value found there is returned with its square brackets removed; for
        /// example "[form.xls]" becomes "form.xls". If neither is set, reports compute the name
        /// from a formula, while documents log an error and return an empty string.
        /// </summary>
        private static string GetTemplName(string connectionString, string repCode, string links, string repName, DataSet ds1)
        {
            Logger.Debug("Начало получения шаблона отчета.  " + Utils.GetConnParams(connectionString));
            string templName = SqlCommon.GetUserObjectPropertyValue(connectionString, repCode, "NASTR_XL_USER_SHABLON");

            if (templName == "") { templName = SqlCommon.GetUserObjectPropertyValue(connectionString, repCode, "NASTR_XL_SHABLON"); }

            string res = "";
            if (templName == "")
            {
                Logger.Debug("Настройка NASTR_XL_SHABLON пуста.  " + Utils.GetConnParams(connectionString));
                if (string.IsNullOrEmpty(links))
                {
                    Logger.Debug("Получаем имя шаблона из настроек отчета.  " + Utils.GetConnParams(connectionString));
                    // For reports (no document links), reads the template formula stored on the
                    // thread-static link under either the SQUERY_REPORT or the QUERY_REPORT
                    // property.
                    string sq = string.Format("select value from object_var_values where (property={0}or property={2})and link_up={1}",
                        GetObjId(connectionString, "SQUERY_REPORT"), link, GetObjId(connectionString, "QUERY_REPORT"));
                    templName = SqlCommon.GetScalar(connectionString, sq);
                    if (templName.Trim() == "")
                    {
                        Logger.Error(string.Format("Не указано имя шаблона печати объекта:{0}({1}).Печать невозможна.  {2}",
                            repCode, repName, Utils.GetConnParams(connectionString)));
                        return null;
                    }
                    else
                    {
                        // Replaces parameters in the formula with values from the settings table
                        // and removes '@'. It then swaps ';' for ',' and replaces .T. and .F. with
                        // the words written here before evaluating the formula.
                        string com1 = NorveVia.Lib.Comm.replParam(templName, ds1.Tables[0]).Replace("@", "");
                        res = CalcFormula.CalculateString(null, com1.Replace(';', ',').Replace(".T.", "ИСТИНА").Replace(".F.", "ЛОЖЬ"));
                        // A computed name shorter than three characters is treated as invalid, and
                        // null is returned.
                        if (res.Length < 3)
                        {
                            Logger.Error(string.Format("Некорректное имя шаблона печати объекта:{0}({1}). Получено следующее имя:{2}   {3}",
                            repCode, repName, res, Utils.GetConnParams(connectionString)));
                            return null;
                        }
                    }
                }
                else
                {
                    Logger.Error(string.Format("Не указан шаблон печати документа:{0}({1})   {2}", repCode, repName, Utils.GetConnParams(connectionString)));
                }
            }
            else
            {
                res = templName.TrimEnd(']').TrimStart('[');
            }
            Logger.Debug("Окончание получения шаблона отчета.  " + Utils.GetConnParams(connectionString));
            return res;
        }

        /// <summary>
        /// currGroup is a comma-separated list of decimal byte values. Each value must fit 0..255,
        /// or Convert.ToByte throws and the request fails. The bytes are decompressed and
        /// deserialized into a DataTable. A table with a link_up column is a user grouping and is
        /// written back, then re-read. Otherwise the table itself becomes the system grouping.
        /// </summary>
        private static void SaveGroup(string connectionString, string currGroup)
        {
            #region Группировка
            Logger.Debug("Сохранение таблицы с группировкой на сервер.  " + Utils.GetConnParams(connectionString));
            string[] b = currGroup.Split(',');
            byte[] bytesGroup = new byte[b.Length];
            for (int i = 0; i < b.Length; i++)
            {
                bytesGroup[i] = Convert.ToByte(b[i]);
            }
            bytesGroup = VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Decompress(bytesGroup);

            DataTable ntab = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Deserialize(bytesGroup, typeof(DataTable)) as DataTable;
            if (ntab == null)
            {
                Logger.Error("Ошибка при десериализации таблицы с группировкой.  " + Utils.GetConnParams(connectionString));
                return;
            }
            else
            {
                #region Если есть записи - пользовательская группировка
                // User grouping: every row updates checked and orders in object_var_tree, matched
                // by name and link_up. A table with the column but no rows throws at Rows[0]
                // below.
                if (ntab.Columns["link_up"] != null)
                {
                    foreach (DataRow dr in ntab.Rows)
                    {
                        string dd = String.Format(@"update object_var_tree set checked={0},orders={1} where name='{2}' and link_up={3}",
                            SqlNumber(dr["checked"]), SqlNumber(dr["orders"]), SqlQuote(Convert.ToString(dr["name"])), SqlNumber(dr["link_up"]));
                        SqlCommon.ExecNonQuery(connectionString, dd);
                    }

                    // Re-reads the whole grouping for the first row's link_up, ordered by orders.
                    // FIELD is the largest SQUERY_FIELD_CODE value of the linked object_var,
                    // converted to text.
                    string ss = string.Format(@"select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, 	ovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders",
                        SqlNumber(ntab.Rows[0]["link_up"]));

                    // Copied so the table is detached from its query DataSet and can later be
                    // added to the result.
                    group = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteDataset(connectionString, CommandType.Text, ss, Utils.ExtSqlCmdTimeout(connectionString)).Tables[0].Copy();
                }
                #endregion
                #region Если нет записей - системная группировка
                else
                {
                    group = ntab;
                }
                #endregion
            }
            Logger.Debug("Завершение сохранения таблицы с группировкой на сервер.  " + Utils.GetConnParams(connectionString));
            #endregion
        }

        /// <summary>
        /// Decodes the tree the same way as SaveGroup. It deletes the stored rows for currTree
        /// before checking the decoded table, so an empty or undecodable tree still clears what was
        /// stored. It then inserts the root rows and their direct children, pointing each child at
        /// its root's new server link. Rows nested deeper than that are not written.
        /// </summary>
        private static void SaveTree(string tree, string conString, string currTree)
        {
            #region Дерево
            Logger.Debug("Сохранение таблицы с иерархическим деревом на сервер.  " + Utils.GetConnParams(conString));
            string[] t = tree.Split(',');
            byte[] trees = new byte[t.Length];
            for (int i = 0; i < t.Length; i++)
            {
                trees[i] = Convert.ToByte(t[i]);
            }
            trees = VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Decompress(trees);

            DataTable otree = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Deserialize(trees, typeof(DataTable)) as DataTable;
            // currTree must be numeric when present; without it, the text null is used for link_up
            // in every statement.
            string treeLink = (currTree != null) ? SqlNumber(currTree) : "null";
            string ss = "delete from object_var_tree where link_up=" + treeLink;
            SqlCommon.ExecNonQuery(conString, ss);

            if (otree == null)
            {
                Logger.Error("Ошибка при десериализации таблицы с иерархическим деревом.  " + Utils.GetConnParams(conString));
                return;
            }
            else if (otree.Rows.Count < 1)
            {
                Logger.Debug("Tаблица с иерархическим деревом пуста.  " + Utils.GetConnParams(conString));
                return;
            }
            else
            {
                // Roots are the rows without a parent.
                DataRow[] rw = otree.Select("link_self is null");
                foreach (DataRow dr in rw)
                {

                    string chrc = (dr["checked"] != System.DBNull.Value) ? SqlNumber(dr["checked"]) : "null";
                    string namc = (dr["name"] != System.DBNull.Value) ? SqlQuote(dr["name"].ToString()) : "null";
                    string recc = (dr["record"] != System.DBNull.Value) ? SqlNumber(dr["record"]) : "null";
                    string link_selfc = (dr["link_self"] != System.DBNull.Value) ? SqlNumber(dr["link_self"]) : "null";
                    string link_upc = treeLink;
                    string ordc = (dr["orders"] != System.DBNull.Value) ? SqlNumber(dr["orders"]) : "null";

                    Logger.Debug("Сохраняем узел дерева на сервер.  " + Utils.GetConnParams(conString));
                    ss = String.Format("insert into object_var_tree(checked,name,record,link_self,link_up,orders)values({0},'{1}',{2},{3},{4},{5})",
                        chrc, namc, recc, link_selfc, link_upc, ordc);

                    SqlCommon.ExecNonQuery(conString, ss);

                    Logger.Debug("Получаем линк сохраненного узла.  " + Utils.GetConnParams(conString));
                    // Finds the row just inserted by matching every column. A null value has to
                    // become "is null" because "= null" matches nothing. For example, checked 1
                    // with a null name gives "checked=1 and name is null".
                    ss = String.Format("select link from object_var_tree where checked{0} and name{1} and record{2} and link_up{3} and link_self{4} and orders{5}",
                        chrc != "null" ? "=" + chrc : " is null",
                        namc != "null" ? "='" + namc + "'" : " is null",
                        recc != "null" ? "=" + recc : " is null",
                        link_upc != "null" ? "=" + link_upc : " is null",
                        link_selfc != "null" ? "=" + link_selfc : " is null",
                        ordc != "null" ? "=" + ordc : " is null");

                    // If no row is found, link_selfh is null and the children are inserted with a
                    // null parent.
                    string link_selfh = SqlCommon.GetScalar(conString, ss);

                    // Children are found through the client table's own link column. Only their
                    // link_self is replaced with the server link just read.
                    DataRow[] dNext = otree.Select("link_self=" + dr["link"]);
                    foreach (DataRow drn in dNext)
                    {
                        string chrcn = (drn["checked"] != System.DBNull.Value) ? SqlNumber(drn["checked"]) : "null";
                        string namcn = (drn["name"] != System.DBNull.Value) ? SqlQuote(drn["name"].ToString()) : "null";
                        string reccn = (drn["record"] != System.DBNull.Value) ? SqlNumber(drn["record"]) : "null";
                        string link_selfcn = (link_selfh != null) ? link_selfh : "null";
                        string link_upcn = treeLink;
                        string ordcn = (drn["orders"] != System.DBNull.Value) ? SqlNumber(drn["orders"]) : "null";
                        Logger.Debug("Сохраняем подузлы сохраненного узла.  " + Utils.GetConnParams(conString));
                        ss = String.Format("insert into object_var_tree(checked,name,record,link_self,link_up,orders)values({0},'{1}',{2},{3},{4},{5})",
                            chrcn, namcn, reccn, link_selfcn, link_upcn, ordcn);

                        SqlCommon.ExecNonQuery(conString, ss);
                    }
                }
            }
            Logger.Debug("Завершение сохранения таблицы с иерархическим деревом на сервер.  " + Utils.GetConnParams(conString));
            #endregion
        }

        /// <summary>
        /// Builds DataSet "nastr" with table c_nastr, which has a string Nastr column and an object
        /// Value column. The rows come in this order: user-wide print properties under fixed names,
        /// the current date in two formats, report-specific Budget_Level and Footer, the currTree
        /// pairs, and finally every row of m_get_print_nastr's first result set.
        /// </summary>
        private static DataSet GetNastr(string connectionString, string nameRep, string nastr, string currTree)
        {
            Logger.Debug("Создание таблицы с настройками отчета.  " + Utils.GetConnParams(connectionString));
            DataSet ds1 = new DataSet("nastr");
            ds1.Tables.Add("c_nastr");
            DataColumn column1 = new DataColumn();
            column1.DataType = System.Type.GetType("System.String");
            column1.ColumnName = "Nastr";
            ds1.Tables["c_nastr"].Columns.Add(column1);

            DataColumn column2 = new DataColumn();
            column2.DataType = System.Type.GetType("System.Object");
            column2.ColumnName = "Value";
            ds1.Tables["c_nastr"].Columns.Add(column2);
            // A single array is reused for every row; Rows.Add copies its values.
            object[] m_row = new object[2];

            m_row[0] = "User_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_USER_MAKER", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Zam_Boss_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_ZAM_BOSS_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Zam_Chef_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_ZAM_CHEF_DEP_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Zam_Buh_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_ZAM_BUH_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "User_Dol";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_USER_DOL", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "User_Phone";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_USER_PHONE", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Rash_Date";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_RASH_DATE", "DATE_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Chef_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_CHEF_DEP_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Boss_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_BOSS_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Buh_FIO";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_BUH_NAME", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Chef_Dol";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_CHEF_DEP_DOL", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Buh_Dol";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_BUH_DOL", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Boss_Dol";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_BOSS_DOL", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Struct_Podraz";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_REPORT_STRUCT_PODRAZ", "CHAR_VALUE");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            // Today2 and Today format the same moment with different dateprop1 flags.
            m_row[0] = "Today2";
            m_row[1] = NorveVia.Lib.Comm.dateprop1(DateTime.Now, true, true);
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Today";
            m_row[1] = NorveVia.Lib.Comm.dateprop1(DateTime.Now, false, false);
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Budget_Level";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, nameRep, "NASTR_PRINT_LEVEL_BUDGET");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            m_row[0] = "Footer";
            m_row[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, nameRep, "NASTR_XL_FOOTER");
            ds1.Tables["c_nastr"].Rows.Add(m_row);

            // For example, "T=9;U=4;" adds (T,"9") and (U,"4"). Values stay strings, and any pair
            // without '=' throws.
            if (!string.IsNullOrEmpty(currTree))
            {
                string[] temp = currTree.TrimEnd(';').Split(';');
                foreach (string d in temp)
                {
                    string[] dd = d.Split('=');
                    m_row[0] = dd[0];
                    m_row[1] = dd[1];
                    ds1.Tables["c_nastr"].Rows.Add(m_row);
                }
            }

            // A failure is only logged; the code continues and unpacks whatever D holds.
            VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult res = SqlCommon.ExecutePackedDataSet(connectionString, "exec m_get_print_nastr");
            if (!res.S) 
                 Logger.Error("Ошибка на сервисе при выполнении m_get_print_nastr." + res.L);

            DataSet ds = VALSANO.Web.SmartBudget.KSPrimary.Misc.UnPackData<DataSet>(res.D as byte[]);

            // Only the first two columns of each returned row are used, as name and value.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                m_row[0] = dr[0];
                m_row[1] = dr[1];
                ds1.Tables["c_nastr"].Rows.Add(m_row);
            }
            Logger.Debug("Завершение создания таблицы с настройками отчета.  " + Utils.GetConnParams(connectionString));
            return ds1;
        }

        /// <summary>
        /// Non-empty print (the document links) selects the document path. Otherwise the report
        /// path runs: it normalizes the strings, stores the filters, builds the query command and
        /// runs it. Either path ends with a successful ServerQueryResult holding the DataSet. Only
        /// report failures return a failed result here.
        /// </summary>
        private static VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult GetData(
            string connectionString,
            string docCode,
            string print,
            string nastr,
            string otbors,
            string user,
            string curTree,
            string gateLink,
            string variant
            )
        {
            DataSet dt;

            #region Если отчет - документ
            if (!string.IsNullOrEmpty(print))
            {
                Logger.Debug("Получение данных документа.  " + Utils.GetConnParams(connectionString));
                // Budget-breakdown codes have their own readers; every other document goes through
                // StandartGetData.
                switch (docCode)
                {
                    case "DOCUMENTS_7700248":
                        dt = BrGetData(print, docCode, connectionString);
                        break;
                    case "DOCUMENTS_T7700248":
                        dt = TBrGetData(print, docCode, connectionString);
                        break;
                    default:
                        dt = StandartGetData(print, docCode, connectionString);
                        break;
                }
            }
            #endregion
            #region Если отчет - дбф
            else
            {
                Logger.Debug("Получение данных отчета.  " + Utils.GetConnParams(connectionString));
                // Removes one trailing ';' from otbors and nastr before they are split.
                NormalizeParams(ref otbors, ref nastr);

                string ot1 = "";
                string userOtbors = "";
                // Turns gateLink into the report's object_var link, picks the filter set (the
                // latest one or the chosen variant), stores the selections, and returns the
                // per-filter user links in userOtbors.
                SaveOtbors(connectionString, ref ot1, otbors, ref gateLink, user, docCode, ref userOtbors, variant);
                // Stored for GetTemplName, which runs later on this thread.
                link = gateLink;

                // For squery reports, ot1 is rebuilt with one entry per otbors item: the matching
                // user filter link when that item has selected values, and 0 otherwise. For
                // example, otbors "A=5,7;B=" with userOtbors "101,102" gives "101,0". userOtbors
                // needs at least as many entries as otbors.
                if (docCode.ToLower().StartsWith("squery"))
                {
                    ot1 = "";
                    string[] otb1 = otbors.Split(';');
                    string[] userOtb = userOtbors.Split(',');
                    for (int i = 0; i < otb1.Length; i++)
                    {
                        string s1 = otb1[i];
                        string[] dd = s1.Split('=');
                        if ((dd.Length > 1) && (dd[1] != ""))
                        {
                            ot1 += userOtb[i] + ",";
                        }
                        else
                            ot1 += "0,";
                    }
                    ot1 = ot1.TrimEnd(',');
                }

                string comand = CreateQueryString(docCode, nastr, ot1, curTree, link);
                DataSet dt1;
                try
                {
                    dt1 = GetDS(connectionString, comand);
                }
                catch (Exception e1)
                {
                    Logger.Error(e1);
                    return new ServerQueryResult(null, false, "", e1.Message);
                }

                // GetDS returns null on any error, so a null here means the query failed.
                if (dt1 == null)
                {
                    Logger.Debug("Данные отчета не получены.  " + Utils.GetConnParams(connectionString));
                    return new VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult(null, false, "", "Данные не получены");
                }

                // DataAdapter names result sets Table, Table1 and so on. The names are passed
                // through replaceCsIS with "table" and "data", toward the data naming used across
                // the package.
                foreach (DataTable dt5 in dt1.Tables)
                {
                    dt5.TableName = NorveVia.Lib.Comm.replaceCsIS(dt5.TableName, "table", "data");
                }
                dt = dt1;
            }
            #endregion
            Logger.Debug("Завершение получения данных отчета или документа.  " + Utils.GetConnParams(connectionString));
            return new ServerQueryResult(dt, true);
        }

        /// <summary>
        /// Replaces the gate link with the object_var link stored in gate. The SqlNumber conversion
        /// sits outside the try, so a non-numeric gate link ends the request. The literal text
        /// "null" in variant means use the user's latest filter set; any other value must be
        /// numeric. Errors after the link lookup are logged and swallowed, leaving ot1 and
        /// userOtbors as they were.
        /// </summary>
        private static void SaveOtbors(string connectionString, ref string ot1, string otbors, ref string link, string user, string code, ref string userOtbors, string variant)
        {
            Logger.Debug("Сохранение отборов.  " + Utils.GetConnParams(connectionString));
            link = SqlCommon.GetScalar(connectionString, string.Format("select object_var from gate where link={0}", SqlNumber(link)));

            try
            {
                if (variant == "null") //если отчет не использует пользовательские варианты (или не установлен конкретный вариант)
                {
                    ot1 = GetLastUserOtborLink(connectionString, link, user);
                }
                else //устанавливаем отбор по указанному варианту
                {
                    ot1 = SqlNumber(variant);
                }
                userOtbors = ChangeUserOtbors(ot1, otbors, connectionString, user);
            }
            catch (Exception e1)
            {
                Logger.Error("Ошибка при сохранении отборов.  " + Utils.GetConnParams(connectionString), e1);
            }
            // Drops one trailing comma from the filter set link.
            if ((ot1 != null) && ot1.EndsWith(",") && (ot1.Length > 0)) ot1 = ot1.Substring(0, ot1.Length - 1);
            Logger.Debug("Завершение сохранения отборов.  " + Utils.GetConnParams(connectionString));
        }

        /// <summary>
        /// Removes one trailing ';' only when the string is longer than one character, so ";" on
        /// its own stays unchanged. Null is left alone.
        /// </summary>
        private static void NormalizeParams(ref string otbors, ref string nastr)
        {
            Logger.Debug("Нормализация отборов");
            if ((otbors != null) && otbors.EndsWith(";") && (otbors.Length > 1)) otbors = otbors.Substring(0, otbors.Length - 1);
            Logger.Debug("Нормализация настроек");
            if ((nastr != null) && nastr.EndsWith(";") && (nastr.Length > 1)) nastr = nastr.Substring(0, nastr.Length - 1);
            Logger.Debug("Завешение нормализации отборов и настроек");
        }

        /// <summary>
        /// Only the first id in the comma-separated print list is used, passed to
        /// SELECT_DOC_7700022 in mode 2. Result sets are named data, data1, data2 and so on. The
        /// first table gets izm set to 0, a fixed obj_n label and summa3 copied from summa. The
        /// empty cvariant and st_n columns are added for the template's use.
        /// </summary>
        private static DataSet TBrGetData(string print, string doc_code, string connectionString)
        {
            Logger.Debug(string.Format("Получение данных черновика бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            string[] x = print.Split(',');

            DataSet ds;
            string com = string.Format(@"exec SELECT_DOC_7700022 2,{0}, '', '', '','','','{1}'", SqlNumber(x[0]), doc_code);
            ds = GetDS(connectionString, com);

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                if (i > 0)
                    ds.Tables[i].TableName = "data" + i;
                else ds.Tables[i].TableName = "data";
            }

            ds.Tables[0].Columns.Add("izm", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("obj_n");
            ds.Tables[0].Columns.Add("cvariant");
            ds.Tables[0].Columns.Add("st_n");

            ds.Tables[0].Columns.Add("summa3", System.Type.GetType("System.Decimal"));

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["izm"] = 0;
                dr["obj_n"] = "Бюдж-ая роспись(расх)";
                dr["summa3"] = dr["summa"];
            }
            ds = AddOtherDate(connectionString, doc_code, ds);
            Logger.Debug(string.Format("Завершение получения данных черновика бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            return ds;
        }

        /// <summary>
        /// Same query and naming as TBrGetData. The first table also gets ss copied from summa and
        /// s_1 to s_4 copied from kv_1 to kv_4.
        /// </summary>
        private static DataSet BrGetData(string print, string doc_code, string connectionString)
        {
            Logger.Debug(string.Format("Получение данных бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            string[] x = print.Split(',');

            DataSet ds;
            string com = string.Format(@"exec SELECT_DOC_7700022 2,{0}, '', '', '','','','{1}'", SqlNumber(x[0]), doc_code);
            ds = GetDS(connectionString, com);

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                if (i > 0)
                    ds.Tables[i].TableName = "data" + i;
                else ds.Tables[i].TableName = "data";
            }

            ds.Tables[0].Columns.Add("izm", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("obj_n");
            ds.Tables[0].Columns.Add("cvariant");
            ds.Tables[0].Columns.Add("st_n");
            ds.Tables[0].Columns.Add("ss", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_1", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_2", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_3", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_4", System.Type.GetType("System.Decimal"));

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["izm"] = 0;
                dr["obj_n"] = "Бюдж-ая роспись(расх)";
                dr["ss"] = dr["summa"];
                dr["s_1"] = dr["kv_1"];
                dr["s_2"] = dr["kv_2"];
                dr["s_3"] = dr["kv_3"];
                dr["s_4"] = dr["kv_4"];
            }
            ds = AddOtherDate(connectionString, doc_code, ds);
            Logger.Debug(string.Format("Завершение получения данных бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            return ds;
        }

        /// <summary>
        /// Runs the document's PRINT_SELECT_RECORDS_SQL against a temporary table #temp_link. Each
        /// selected id is inserted with its 1-based position as REC_ORDER; for example, print
        /// "15,22" inserts (15,1) and (22,2). The [m.TempTable] placeholder in the stored SQL is
        /// replaced with the table name.
        /// </summary>
        private static DataSet OldGetData(string print, string doc_code, string connectionString)
        {
            Logger.Debug(string.Format("Получение данных документа старым способом:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            DataSet ds;

            string com = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "PRINT_SELECT_RECORDS_SQL");

            string[] x = print.Split(',');
            string t = "#temp_link";
            string strinst = "";
            int i = 0;
            foreach (string y in x)
            {
                i++;
                strinst += string.Format("INSERT INTO {0} (link,REC_ORDER) VALUES({1},{2})\r\n", t, SqlNumber(y), i);
            }

            com = com.Replace("[m.TempTable]", t);

            // Stored SQL that does not start with create, declare, "select " or "exec " is treated
            // as a procedure name and prefixed with exec.
            if (!com.Trim().ToLower().StartsWith("create") && !com.Trim().ToLower().StartsWith("declare") && !com.Trim().ToLower().StartsWith("select ") && !com.Trim().ToLower().StartsWith("exec "))
                com = "exec " + com;

            // The script creates the table, fills it, runs the stored SQL, then drops the table,
            // all in one batch on one connection.
            com = string.Format("CREATE TABLE {0}(link int, REC_ORDER int)\r\n", t) + strinst + com + string.Format("\r\n DROP TABLE {0}", t);
            // Every double quote in the whole script becomes two single quotes, including any
            // inside the stored SQL.
            com = com.Replace("\"", "''");
            ds = GetDS(connectionString, com);

            foreach (DataTable dt in ds.Tables)
            {
                dt.TableName = NorveVia.Lib.Comm.replaceCsIS(dt.TableName, "table", "data");
            }

            ds = AddOtherDate(connectionString, doc_code, ds);
            Logger.Debug(string.Format("Завершение получение данных документа старым способом:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            return ds;
        }

        private static DataSet NewGetData(string print, string doc_code, string connectionString)
        {
            Logger.Debug(string.Format("Получение данных документа новым способом:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            DataSet ds;

            string com = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "SQL_PRINT");

            string[] x = print.Split(',');
            string t = Guid.NewGuid().ToString();
            string strinst = "";
            int i = 0;
            foreach (string y in x)
            {
                i++;
                strinst += string.Format("INSERT INTO sys_link (RID,link) VALUES('{0}',{1})\r\n", t, SqlNumber(y));
            }

            com = string.Format("Declare @RID uniqueidentifier\r\n set @RID='{0}'\r\n", t) + strinst + com;
            com = com.Replace("\"", "''");
            ds = GetDS(connectionString, com);

            foreach (DataTable dt in ds.Tables)
            {
                dt.TableName = NorveVia.Lib.Comm.replaceCsIS(dt.TableName, "table", "data");
            }

            ds = AddOtherDate(connectionString, doc_code, ds);
            Logger.Debug(string.Format("Завершение получение данных документа новым способом:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            return ds;
        }

        /// <summary>
        /// A non-empty SQL_PRINT selects the GUID-based reader; otherwise PRINT_SELECT_RECORDS_SQL
        /// is used.
        /// </summary>
        private static DataSet StandartGetData(string print, string doc_code, string connectionString)
        {
            Logger.Debug(string.Format("Получение данных документа:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            DataSet ds;
            string x = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "SQL_PRINT");
            if (!string.IsNullOrEmpty(x))
            {
                ds = NewGetData(print, doc_code, connectionString);
            }
            else
            {
                ds = OldGetData(print, doc_code, connectionString);
            }
            Logger.Debug(string.Format("Завершение получение данных документа:{0}  {1}", doc_code, Utils.GetConnParams(connectionString)));
            return ds;
        }

        /// <summary>
        /// Builds the procedure call that fetches report data. nastr "name=value" pairs are sorted
        /// as whole strings, so the parameters come out in name order; for example, "Z=7;A=3" gives
        /// "3,7". Names containing "date" have their value converted with ConvDate and wrapped in
        /// doubled quotes, because the whole list sits inside one quoted literal.
        /// </summary>
        private static string CreateQueryString(string code, string nastr, string ot1, string currTree, string link)
        {
            string comand;
            Logger.Debug(string.Format("Создание строки запроса для получения данных отчета:{0}", code));
            string nas1 = "";
            if ((nastr != null) && (nastr.Length > 0))
            {
                ArrayList arr1 = new ArrayList();
                string[] nas = nastr.Split(';');
                foreach (string t in nas) arr1.Add(t);
                arr1.Sort();
                foreach (Object obj1 in arr1)
                {
                    string temp = obj1.ToString();
                    string[] nas1x = temp.Split('=');
                    if (nas1x[0].ToLower().IndexOf("date") > -1)
                    {
                        nas1 = nas1 + "''" + SqlQuote(ConvDate(nas1x[1])) + "'',";
                    }
                    else
                        nas1 = nas1 + SqlQuote(nas1x[1]) + ",";
                }
                if ((nas1 != null) && nas1.EndsWith(",") && (nas1.Length > 0)) nas1 = nas1.Substring(0, nas1.Length - 1);
            }

            // squery_ reports: the settings, the filter links and the tree values are joined into
            // one list. For example, "3,7", "101,0" and tree "T=9;" give "3,7,101,0,9", and the
            // command becomes M_EXEC_SQUERY link,'3,7,101,0,9','','','101,0','9'.
            if (code.ToLower().StartsWith("squery_"))
            {
                Logger.Debug("Тип отчета - новый");
                nas1 = nas1 ?? "";
                ot1 = ot1 ?? "";
                currTree = currTree ?? "";
                string tree1 = nas1;
                tree1 += tree1 != "" ? ("," + ot1) : ot1;
                if (currTree != "")
                {
                    string[] tree;
                    tree = currTree.TrimEnd(';').Split(';');
                    currTree = "";
                    foreach (string t in tree)
                    {
                        currTree += SqlQuote(t.Split('=')[1]) + ',';
                    }
                    currTree = currTree.TrimEnd(',');
                }
                tree1 += tree1 != "" ? (",") + currTree : currTree;
                if (tree1.EndsWith(",") && (tree1.Length > 0)) tree1 = tree1.Substring(0, tree1.Length - 1);
                comand = string.Format("EXECUTE M_EXEC_SQUERY {0},'{1}','','','{2}','{3}'", link, tree1, ot1, currTree);
            }
            else
            {
                // Other reports call m_exec_query. Filter links are appended to the settings list
                // and also passed as the last argument, or 0 when there are none.
                Logger.Debug("Тип отчета - старый");
                if ((ot1 != null) && (ot1 != ""))
                    comand = string.Format("exec m_exec_query {0},'{1},{2}','','',{2}", link, nas1, ot1);
                else comand = string.Format("exec m_exec_query {0},'{1}','','',0", link, nas1);
            }
            Logger.Debug(string.Format("Завершение создания строки запроса для получения данных отчета:{0}.Получена строка {1}", code, comand));
            return comand;
        }

        /// <summary>
        /// Fetches the user's filter objects under filter set ot1 as a comma list, ordered by the
        /// orders of their SQUERY_OTBOR definitions. That order has to line up with the otbors
        /// items by position. Selections are rewritten only when the two counts are equal;
        /// otherwise nothing is stored. The fetched list is always returned.
        /// </summary>
        private static string ChangeUserOtbors(string ot1, string otbors, string connectionString, string user)
        {
            Logger.Debug("Сохранение отборов.  " + Utils.GetConnParams(connectionString));
            string ot2 = SqlCommon.GetScalar(connectionString,
                string.Format(
@"declare @str varchar(8000) set @str='' select @str = @str + convert(varchar(10), ov.link) +',' from object_var ov,(select * from object_var where link_self=(select link_self from object_var where link={0}) and object=(select link from s_objects where code='SQUERY_OTBOR')) ov1 where ov.link_self={0} and ov.users={1} and ov.object=(select link from s_objects where code='SQUERY_USER_OTBOR') and ov1.link=ov.link_state order by ov1.orders select @str"
                    , ot1, ReportService.GetUserId(user, connectionString)));
            if ((ot2.Length > 0) && ot2.EndsWith(",")) ot2 = ot2.Substring(0, ot2.Length - 1);
            string[] ot = ot2.Split(',');
            string[] otb1 = otbors.Split(';');

            if (ot.Length == otb1.Length)
            {
                int i = 0;
                foreach (string t in ot)
                {
                    if (i != ot.Length)
                    {
                        string checkValue = "";
                        int selectedCount = 0;
                        ReportService.ClearOVR(t, connectionString);

                        // Each otbors item needs '='. For example, "A=5,7" clears filter t, then
                        // adds links 5 and 7, so the count is 2.
                        string selectedLinks = otb1[i].Split('=')[1];
                        if (selectedLinks.Length > 0)
                        {
                            string[] linkArray = selectedLinks.Split(',');
                            selectedCount = linkArray.Length;
                            foreach (string s1 in linkArray)
                            {
                                ReportService.AddOVR(t, s1, connectionString);
                            }
                        }
                        else ot[i] = "0";

                        if (selectedCount > 0)
                        {
                            checkValue = "1";
                        }


                        // The value text and the check flag are only updated, never inserted, so a
                        // filter with no such property rows keeps none. saveOtbors1 creates
                        // missing rows.
                        string valueText = string.Format("Отобрано элементов:{0}", selectedCount);
                        if (selectedCount == 0) valueText = "Не отобрано";
                        SqlCommon.ExecNonQuery(connectionString,
                            string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_VALUE')",
                                t, valueText));
                        SqlCommon.ExecNonQuery(connectionString,
                            string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_CHECK')",
                                t, checkValue));
                    }
                    i++;
                }
            }
            Logger.Debug("Завершение сохранения отборов.  " + Utils.GetConnParams(connectionString));
            return ot2;
        }

        /// <summary>
        /// Stores one filter's selection. It clears the filter's links, adds each link in the
        /// comma-separated list, and writes the value text and check flag. The property codes
        /// depend on whether the owning object's type code starts with SQUERY_. Each property is
        /// updated when present, or inserted for the given user id when missing. A null otbor does
        /// nothing.
        /// </summary>
        private static void saveOtbors1(string links, string otbor, string connectionString, string user)
        {
            int timeout;
            timeout = Utils.ExtSqlCmdTimeout(connectionString);
           	
            if ((otbor != null))
            {
                SqlConnection sqlc = new SqlConnection(connectionString);

                // Type code of the object that owns the filter's parent. ToString throws when the
                // lookup finds no row.
                string stateCode = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, string.Format(@"select code from s_objects where link=(select object from object_var where link=(select link_self from object_var where link={0}))", SqlNumber(otbor)), timeout).ToString();

                string checkValue = "";
                int selectedCount = 0;
                string t = SqlNumber(otbor);
                ReportService.ClearOVR(t, connectionString);

                // An empty list leaves the filter cleared, with a count of 0 and the not-selected
                // text.
                if (links != "")
                {
                    string[] linkArray = links.Split(',');
                    for (int n = 0; n < linkArray.Length; n++)
                    {
                        selectedCount++;
                        ReportService.AddOVR(t, linkArray[n], connectionString);
                    }
                }

                string fldCode = "";

                if ((selectedCount > 0) || (fldCode == "DICTIONARY_PERSONAL_ACCOUNT"))
                {
                    checkValue = "1";
                }

                string valueText = string.Format("Отобрано элементов:{0}", selectedCount);
                if (selectedCount == 0) valueText = "Не отобрано";
                // QUERY_OTBOR_* properties are used for other reports; the else branch writes the
                // SQUERY_OTBOR_* ones.
                if (!stateCode.StartsWith("SQUERY_"))
                {
                    int count = 0;
                    count = Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, string.Format("select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE')", t, valueText), timeout));
                    if (count != 0)
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_VALUE')", t, valueText), timeout);
                    else
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE'),'{1}',{2}", t, valueText, SqlNumber(user)), timeout);

                    count = Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, string.Format("select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')", t, valueText), timeout));
                    if (count != 0)
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')", t, checkValue), timeout);
                    else
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK'),'{1}',{2}", t, checkValue, SqlNumber(user)), timeout);

                }
                else
                {
                    int count = Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, string.Format("select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')", t, valueText), timeout));
                    if (count != 0)
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')", t, valueText), timeout);
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE'),'{1}',{2}", t, valueText, SqlNumber(user)), timeout);

                    }

                    count = Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, string.Format("select count(*) from object_var_values where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')", t, valueText), timeout));
                    if (count != 0)
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')", t, checkValue), timeout);
                    else
                    {
                        SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select {0},(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK'),'{1}',{2}", t, checkValue, SqlNumber(user)), timeout);
                    }

                }
            }
        }

        /// <summary>
        /// Parses with the current culture through Convert.ToDateTime and returns year, month and
        /// day with no separators. Month and day are padded to two digits, so month 3 day 5 give
        /// "0305" after the year. Text that cannot be parsed is returned unchanged.
        /// </summary>
        private static string ConvDate(string date)
        {
            Logger.Debug("Конвертация даты из формата DD.MM.YYYY в формат YYYY.MM.DD");
            try
            {
                DateTime dt = Convert.ToDateTime(date);
                string year = dt.Year.ToString();
                string month = dt.Month.ToString();
                if (month.Length == 1) month = "0" + month;
                string day = dt.Day.ToString();
                if (day.Length == 1) day = "0" + day;
                Logger.Debug("Успешное завершение конвертации даты из формата DD.MM.YYYY в формат YYYY.MM.DD");
                return year + month + day;
            }
            catch (Exception e1)
            {
                Logger.Error(string.Format("Невозможно преобразовать строку {0} в фокс дату", date), e1);
                return date;
            }
        }

        /// <summary>
        /// Picks the user's QUERY_OTBORS or SQUERY_FILTER object under report repNum with the
        /// highest orders value, so the latest filter set wins.
        /// </summary>
        private static string GetLastUserOtborLink(string connectionString, string repNum, string user)
        {
            Logger.Debug("Получение линка на последний пользовательский отбор.  " + Utils.GetConnParams(connectionString));
            return SqlCommon.GetScalar(connectionString,
                                string.Format("select top 1 link from object_var where link_self={1} and (object = (select link from s_objects where code like 'QUERY_OTBORS') or object=(select link from s_objects where code like 'SQUERY_FILTER'))and users={0} order by orders desc", ReportService.GetUserId(user, connectionString), repNum));
        }

        /// <summary>
        /// For the listed payment document codes, replaces the fetched tables with one reshaped
        /// "data" table; every other code gets ds back unchanged. Empty tables are renamed from
        /// data to table so they are ignored. The first non-empty table is renamed "data" when it
        /// is not first in the set. If every table is empty, ds is returned with just those
        /// renames.
        /// </summary>
        private static DataSet AddOtherDate(string connectionString, string doc_code, DataSet ds)
        {
            Logger.Debug("Получение дополнительных данных, отсутствующих в основной выборке.  " + Utils.GetConnParams(connectionString));
            DataSet res = new DataSet("ds");
            switch (doc_code)
            {
                case "DOCUMENTS_0401002":
                case "DOCUMENTS_T0401002":
                case "DOCUMENTS_0401003":
                case "DOCUMENTS_7700126":
                case "DOCUMENTS_T7700126":
                case "DOCUMENTS_T7700116":
                case "DOCUMENTS_7700116":
                    AddResTablesField(res, doc_code);
                    bool t1 = true;
                    bool tem = false;
                    int cn1 = 0;
                    foreach (DataTable tb in ds.Tables)
                    {
                        cn1++;
                        if (tb.Rows.Count < 1)
                        {
                            // For example, an empty "data1" becomes "table1".
                            tb.TableName = tb.TableName.Replace("data", "table"); continue;
                        }
                        else
                        {
                            t1 = false;
                            // For example, with data empty and data1 filled, data becomes table
                            // and data1 becomes data. When the first table has rows it keeps its
                            // name, which must already be "data" for the next step to find it.
                            if (!tem && cn1 > 1) tb.TableName = "data";
                            tem = true;
                        }
                    }
                    if (t1) return ds;
                    AddDataToAdditionalFields(res, doc_code, ds, connectionString);
                    break;
                default:
                    res = ds;
                    break;
            }
            Logger.Debug("Завершение получения дополнительных данных, отсутствующих в основной выборке.  " + Utils.GetConnParams(connectionString));
            return res;
        }

        /// <summary>
        /// Adds one row to res's data table for each source row, using a single 38-slot array. The
        /// slots are positional and must follow the column order in AddResTablesField. That puts
        /// raw summa in the orders column, "1" in rec_order and note1 in primech. Any exception,
        /// such as a missing source column, is logged and swallowed, keeping the rows already
        /// added.
        /// </summary>
        private static void AddDataToAdditionalFields(DataSet res, string doc_code, DataSet ds, string connectionString)
        {
            Logger.Debug("Заполнение дополнительных полей, отсутствующих в основной выборке.  " + Utils.GetConnParams(connectionString));
            object[] dr = new object[38];
            try
            {
                // Per-document print settings are read once and act as defaults for blank row
                // values.
                string line_pp = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_LINE_PL");
                string cod_pp = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_CODE_PL");
                string val_pp = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_VALUE_PL");
                string view_p = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_VIEW_PL");
                string time_p = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_TIME_PL");
                string view_o = SqlCommon.GetScalar(connectionString,
                    string.Format("SELECT TOP 1 SN.CODE FROM S_NOTE SN, dbo.get_val_rec('{0}', 'NASTR_OPER_SORT') RR WHERE RR.RECORD = SN.LINK", doc_code.Trim()));

                string month_word = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_MONTH_WORD");
                string long_year = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_LONG_YEAR");
                string pad_kop = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_PAD_KOP");
                string sum_sign = SqlCommon.GetUserObjectPropertyValue(connectionString, doc_code, "NASTR_SUM_SIGN");

                foreach (DataRow d in ds.Tables["data"].Rows)
                {
                    dr[0] = d["link"];
                    dr[1] = d["number"];
                    // Date text comes from dateprop1, with the long-year and month-word flags set
                    // when the matching settings equal "1".
                    dr[2] = NorveVia.Lib.Comm.dateprop1(Convert.ToDateTime(d["date"]), long_year == "1", month_word == "1");
                    // The amount is parsed from its string form, so it follows the current
                    // culture. It then appears twice as formatted text, with different summaprop1
                    // flags.
                    double df = Convert.ToDouble(d["summa"].ToString());
                    dr[3] = NorveVia.Lib.Comm.summaprop1(df, true, pad_kop == "1", sum_sign == "1");
                    dr[4] = NorveVia.Lib.Comm.summaprop1(df, false, false, sum_sign == "1");
                    dr[5] = d["summa"];
                    dr[6] = "1";
                    // A null or blank LINE_PL falls back to the NASTR_LINE_PL setting. DBNull
                    // prints as an empty string, so evaluating both sides with the
                    // non-short-circuit | operator is harmless.
                    if (d["LINE_PL"] == DBNull.Value | d["LINE_PL"].ToString().Trim() == "") { dr[7] = line_pp; } else { dr[7] = d["LINE_PL"]; }
                    if (cod_pp == null) { cod_pp = ""; }
                    dr[8] = cod_pp;
                    if (val_pp == null) { val_pp = ""; }
                    dr[9] = val_pp;
                    // A null, blank or "0" VIEW_PL falls back to NASTR_VIEW_PL.
                    if (d["VIEW_PL"] == DBNull.Value | d["VIEW_PL"].ToString().Trim() == "" | d["VIEW_PL"].ToString().Trim() == "0") { dr[10] = view_p; } else { dr[10] = d["VIEW_PL"]; }
                    dr[11] = time_p;
                    // A missing operation sort code defaults to "01". The variable is reassigned,
                    // so the default stays for the remaining rows.
                    if (view_o == null | view_o == "") { view_o = "01"; }
                    dr[12] = view_o;
                    // The 7700126 layout takes recipient and bank data from the corr2 and bank2
                    // columns and leaves slots 16, 19, 25, 26 and 28 to 37 null. The other layout
                    // fills them from both parties' columns and the payment fields.
                    if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
                    {
                        dr[13] = d["caccount2l"];
                        dr[14] = d["corr2_inn"];
                        dr[15] = d["corr2l_inn"];
                        dr[16] = null;
                        dr[17] = d["corr2_name"];
                        dr[19] = null;
                        dr[20] = d["corr2l_n"];
                        dr[21] = d["bank2_bic"];
                        dr[22] = d["bank2_ks"];
                        dr[23] = d["bank2_n"];
                        dr[24] = d["bank2_city"];
                        dr[25] = null;
                        dr[26] = null;
                        dr[28] = null;
                        dr[29] = null;
                        dr[30] = null;
                        dr[31] = null;
                        dr[32] = null;
                        dr[33] = null;
                        dr[34] = null;
                        dr[35] = null;
                        dr[36] = null;
                        dr[37] = null;
                    }
                    else
                    {
                        dr[13] = d["caccount1"];
                        dr[14] = d["ccorr1"];
                        dr[15] = d["cppu1"];
                        dr[16] = d["cppu2"];
                        dr[17] = d["corr_n1"];
                        dr[19] = d["ccorr2"];
                        dr[20] = d["corr_n2"];
                        dr[21] = d["bic1"];
                        dr[22] = d["ks1"];
                        dr[23] = d["bank_n1"];
                        dr[24] = d["bic2"];
                        dr[25] = d["ks2"];
                        dr[26] = d["bank_n2"];
                        dr[28] = d["date_ibank"];
                        dr[29] = d["date_acpt"];
                        dr[30] = d["paystatus"];
                        dr[31] = d["paycincome"];
                        dr[32] = d["paycate"];
                        dr[33] = d["payreason"];
                        dr[34] = d["payperiod"];
                        dr[35] = d["payincnumb"];
                        dr[36] = d["payincdate"];
                        dr[37] = d["payinctype"];
                    }
                    dr[18] = d["caccount2"];
                    dr[27] = d["note1"];
                    res.Tables["data"].Rows.Add(dr);
                }
            }
            catch (Exception e1)
            {
                Logger.Error("При заполнении дополнительных полей, отсутствующих в основной выборке, произошло исключение  " + Utils.GetConnParams(connectionString), e1);
            }
            Logger.Debug("Завершение заполнения дополнительных полей, отсутствующих в основной выборке  " + Utils.GetConnParams(connectionString));
        }

        /// <summary>
        /// Creates the reshaped data table with exactly 38 columns in a fixed order. Columns
        /// without a type are strings. Slots 13 to 15, 17, 20 and 21 to 26 change names for the
        /// 7700126 codes, but their count and positions stay the same, which the array indices in
        /// AddDataToAdditionalFields rely on.
        /// </summary>
        private static void AddResTablesField(DataSet res, string doc_code)
        {
            Logger.Debug("Добавление дополнительных полей, отсутствующих в основной выборке.");
            res.Tables.Add("data");
            res.Tables["data"].Columns.Add("link", System.Type.GetType("System.Int32"));
            res.Tables["data"].Columns.Add("number");
            res.Tables["data"].Columns.Add("date");
            res.Tables["data"].Columns.Add("summa_prop");
            res.Tables["data"].Columns.Add("summa");

            res.Tables["data"].Columns.Add("orders", System.Type.GetType("System.Decimal"));
            res.Tables["data"].Columns.Add("rec_order", System.Type.GetType("System.Int32"));

            res.Tables["data"].Columns.Add("line_pl");
            res.Tables["data"].Columns.Add("code_pl");
            res.Tables["data"].Columns.Add("value_pl");
            res.Tables["data"].Columns.Add("view_pl");
            res.Tables["data"].Columns.Add("time_pl");
            res.Tables["data"].Columns.Add("view_op");
            if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
            {
                res.Tables["data"].Columns.Add("caccount2l");
                res.Tables["data"].Columns.Add("corr2_inn");
                res.Tables["data"].Columns.Add("corr2l_inn");
            }
            else
            {
                res.Tables["data"].Columns.Add("caccount1");
                res.Tables["data"].Columns.Add("ccorr1");
                res.Tables["data"].Columns.Add("cppu1");
            }
            res.Tables["data"].Columns.Add("cppu2");
            if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
            {
                res.Tables["data"].Columns.Add("corr2_name");
            }
            else
            {
                res.Tables["data"].Columns.Add("corr_n1");
            }
            res.Tables["data"].Columns.Add("caccount2");
            res.Tables["data"].Columns.Add("ccorr2");
            if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
            {
                res.Tables["data"].Columns.Add("corr2l_n");
            }
            else
            {
                res.Tables["data"].Columns.Add("corr_n2");
            }

            if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
            {
                res.Tables["data"].Columns.Add("bank2_bic");
                res.Tables["data"].Columns.Add("bank2_ks");
                res.Tables["data"].Columns.Add("bank2_n");
                res.Tables["data"].Columns.Add("bank2_city");
                res.Tables["data"].Columns.Add("ks2");
                res.Tables["data"].Columns.Add("bank_n2");
            }
            else
            {
                res.Tables["data"].Columns.Add("bic1");
                res.Tables["data"].Columns.Add("ks1");
                res.Tables["data"].Columns.Add("bank_n1");
                res.Tables["data"].Columns.Add("bic2");
                res.Tables["data"].Columns.Add("ks2");
                res.Tables["data"].Columns.Add("bank_n2");
            }

            res.Tables["data"].Columns.Add("primech");
            res.Tables["data"].Columns.Add("date_ibank", System.Type.GetType("System.DateTime"));
            res.Tables["data"].Columns.Add("date_acpt", System.Type.GetType("System.DateTime"));
            res.Tables["data"].Columns.Add("paystatus");
            res.Tables["data"].Columns.Add("paycincome");
            res.Tables["data"].Columns.Add("paycate");
            res.Tables["data"].Columns.Add("payreason");
            res.Tables["data"].Columns.Add("payperiod");
            res.Tables["data"].Columns.Add("payincnumb");
            res.Tables["data"].Columns.Add("payincdate");
            res.Tables["data"].Columns.Add("payinctype");
            Logger.Debug("Завершение добавления дополнительных полей, отсутствующих в основной выборке.");
        }

        /// <summary>
        /// Runs G_EOD_PREPARE_TABLES 6,0 and adds a copy of its first table to ds1 as "rekv".
        /// Errors are logged and swallowed, leaving ds1 without that table.
        /// </summary>
        public static void GetRekv(string connectionString, ref DataSet ds1)
        {
            Logger.Debug("Получение реквизитов.  " + Utils.GetConnParams(connectionString));
            try
            {
                DataSet ds = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec G_EOD_PREPARE_TABLES 6,0", Utils.ExtSqlCmdTimeout(connectionString));
                ds.Tables[0].TableName = "rekv";
                ds1.Tables.Add(ds.Tables[0].Copy());
            }
            catch (SqlException e1)
            {
                Logger.Error(string.Format("Ошибка при выполнении GetRekv  {0}", Utils.GetConnParams(connectionString)), e1);
            }
            catch (Exception e1)
            {
                Logger.Error(e1);
            }
            Logger.Debug("Завершение получения реквизитов.  " + Utils.GetConnParams(connectionString));
        }

        /// <summary>
        /// Returns the object id that dbo.obj_id reports for a code, as text; GetTemplName places
        /// it straight into its query.
        /// </summary>
        public static String GetObjId(string connectionString, string objCode)
        {
            return SqlCommon.GetScalar(connectionString, string.Format("select dbo.obj_id('{0}')", objCode));
        }

        /// <summary>
        /// Runs a command batch and returns every result set, or null on any exception after
        /// logging it. The connection string's connect timeout of 1 is raised, and the command
        /// timeout is set to 1000000 seconds.
        /// </summary>
        public static DataSet GetDS(string connectionString, string strComm)
        {
            Logger.Debug("Получение датасета.  " + Utils.GetConnParams(connectionString));
            DataSet ds = new DataSet();
            try
            {
                using (SqlConnection cn1 = new SqlConnection(Regex.Replace(connectionString, "connect timeout=1", "connect timeout=1000000", RegexOptions.IgnoreCase)))
                {
                    cn1.Open();

                    // The SET options are sent in the same batch before the command so that every
                    // query runs under these session settings.
                    SqlDataAdapter dataAdap = new SqlDataAdapter("SET ANSI_NULLS ON SET ARITHABORT ON SET CONCAT_NULL_YIELDS_NULL ON SET ANSI_PADDING ON SET ANSI_WARNINGS ON SET NUMERIC_ROUNDABORT OFF " + strComm, cn1);

                    // Filled rows keep the Added state instead of being accepted.
                    dataAdap.AcceptChangesDuringFill = false;
                    dataAdap.SelectCommand.CommandTimeout = 1000000;
                    dataAdap.Fill(ds);
                }
            }
            catch (SqlException e1)
            {
                Logger.Error(String.Format("Ошибка при получении датасета на основе следующих параметров:строка запроса:{0},строка соединения:{1}", strComm, Utils.GetConnParams(connectionString)), e1);
                ds = null;
            }
            catch (Exception e1)
            {
                Logger.Error(e1);
                ds = null;
            }
            Logger.Debug("Завершение получения датасета.  " + Utils.GetConnParams(connectionString));
            return ds;
        }
    } //class
} //namespace
