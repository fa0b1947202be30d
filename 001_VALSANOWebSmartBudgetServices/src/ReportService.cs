/*
 * Handles report requests against the database. It checks whether a user may open a gate's query,
 * decides whether a document prints directly or through a report, zips templates and modules for
 * download, builds a report's settings DataSet, and renders an HTML document register through
 * XSLT. GetReportSettings is the main path: it finds the report's code and link, runs NormOtbors
 * to repair or recreate the user's saved filter, executes the settings procedure, and then appends
 * tables through AddConst, GetOVR, AddTree and AddGroup before compressing the result. A report
 * whose s_objects code starts with "SQUERY_" takes the composite branch throughout, with its own
 * object codes and the helpers whose names end in 1. No state is kept between calls; each method
 * works only from the connection string and arguments it receives.
 */
using System;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data;
using System.Data.SqlClient;

using log4net;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Services;

namespace VALSANO.Web.SmartBudget.Services
{
	/// <summary>
	/// Every member is static and the class declares no fields, so calls share nothing but the
	/// database; each query opens its own connection from the connection string passed in.
	/// </summary>
	public class ReportService
	{
        /// <summary>
        /// Grants access when the gate's object_var has an empty users value, or one equal to the
        /// database user id of userName; both values are compared as strings, so an empty users
        /// value lets every user in.
        /// </summary>
        public static ServerQueryResult GetUserSqueryAccess(string connectionString, string code, string userName)
        {
              // int.Parse rejects a non-numeric code before it is formatted into the SQL; the
              // FormatException is not caught here and reaches the caller.
              string users = SqlCommon.GetScalar(connectionString, string.Format("select users from object_var where link=(select object_var from gate where link={0})", int.Parse(code)));
              // Apostrophes are doubled so the name stays inside the SQL literal; a null name
              // formats as an empty string, giving user_id('').
              string userId = SqlCommon.GetScalar(connectionString, string.Format("select user_id('{0}')", userName == null ? null : userName.Replace("'", "''")));
              // The access flag travels in the second constructor argument; no data is returned.
              ServerQueryResult res = new ServerQueryResult(null, (users == string.Empty || users == userId));
              return res;
        }

        /// <summary>
        /// Any failure while building the path or hashing is logged, and null is returned, so
        /// callers must treat null as "no hash".
        /// </summary>
        public static byte[] GetHash(string fileName, string path)
        {
            try
            {
                // Joins with the platform separator, for example path "C:\rep" and fileName
                // "a.xml" give "C:\rep\a.xml"; a path that already ends with a separator gets a
                // doubled one.
                string fp = path + System.IO.Path.DirectorySeparatorChar + fileName;

                return Misc.GetHashFromFile(fp);
            }
            catch(Exception exp)
            {
              Logger.Error("Ошибка полсчета хэша.",exp);
              return null;
            }
        }

        /// <summary>
        /// Success with null data means print directly. Success with a string array means print
        /// through the report it names. Any exception becomes a failed result carrying the
        /// exception message.
        /// </summary>
        public static ServerQueryResult GetDocType(string docCode, string connectionString)
        {
          Logger.Debug("Получение типа документа - печатать через отчет или напрямую.  " + Utils.GetConnParams(connectionString));

          try
          {
            // A code containing "DOCUMENTS_T" anywhere, matched case-sensitively, is a draft and
            // never reaches the database property lookup.
            if (docCode.IndexOf("DOCUMENTS_T") > -1)
            {
                Logger.Debug("Черновик - печатать напрямую.  " + Utils.GetConnParams(connectionString));
                return new ServerQueryResult(null, true, "Черновик - печатать напрямую", "Черновик - печатать напрямую");
            }
            
            // Stays null when the print method is not m_print_sq, so the caller then receives
            // success with no data.
            string[] result = null;
            // If the property comes back null, Trim below throws, and the catch turns that into a
            // failed result.
            string prop = SqlCommon.GetUserObjectPropertyValue(connectionString, docCode, "PRINT_OBJECT_METHOD");

            // Matched after trimming and lower-casing, so "  M_PRINT_SQ(" also qualifies.
            if (prop.Trim().ToLower().StartsWith("m_print_sq("))
            {
                Logger.Debug("Печатать через отчет. Получаем линк на отчет и его название.  " + Utils.GetConnParams(connectionString));
                
                // The following lines expect f to keep its enclosing parentheses: for f =
                // (1,"REP"), which is 9 characters, Substring(1, 7) yields 1,"REP".
                string f = NorveVia.Lib.Comm.grabFunc(prop, "", '(', ')', "");
                string p = "";
                // An f of two characters or fewer, such as "()", leaves p empty, so no report code
                // is found.
                if (f.Length > 2)
                {
                    p = f.Substring(1, f.Length - 2);
                }

                string c = "";
                if (p != "")
                {
                    // Only the second comma-separated argument is used: for 1,"REP" the parts are
                    // 1 and "REP", and trimming spaces and quotes leaves REP.
                    string[] ps = p.Split(',');
                    if (ps.Length > 1)
                    {
                      c = ps[1].Trim().Trim('"');
                    }
                }

                if (c != "")
                {
                    // Three lookups keyed by the same code: the gate link, the gate name, and
                    // then, through that gate link, the s_objects code of the object behind it.
                    // The array order is [link, name, objectCode].
                    string l = SqlCommon.GetScalar(connectionString, string.Format("select link from gate where object_var=(select link from object_var where code='{0}')", c.Replace("'", "''")));
                    string name = SqlCommon.GetScalar(connectionString, string.Format("select name from gate where object_var=(select link from object_var where code='{0}')", c.Replace("'", "''")));
                    string o = SqlCommon.GetScalar(connectionString, string.Format("select code from s_objects where link=(select object from object_var where link=(select object_var from gate where link={0}))", l));
                    result = new string[] { l, name, o };
                }
                else
                {
                    // An m_print_sq call without a second argument returns a two-element array
                    // whose first entry is null, which the caller must handle apart from the
                    // three-element case.
                    result = new string[2];
                    result[0] = null;
                }
              
            }

            Logger.Debug("Завершение получение типа документа.  " + Utils.GetConnParams(connectionString));

            return new ServerQueryResult(result, true);
          }
          catch (Exception exp)
          {
            Logger.Error("Ошибка получения типа документа. " + Utils.GetConnParams(connectionString), exp);
            // The user-facing message is empty; the exception text goes in the detail slot.
            return new ServerQueryResult(null, false, "", exp.Message);
          }
        }

        /// <summary>
        /// Builds pathOut\templName.zip once and reuses it afterwards. A missing pathRep gives
        /// success=false with empty messages, and an exception gives success=false with a message.
        /// </summary>
        public static ServerQueryResult PrepareTemplate(string templName, string pathRep, string pathOut)
        {
          Logger.Debug("Архивация шаблона для скачивания.");

          string msg = "";
          string mstInfo = "";
          bool success = true;
          try
          {
            // FastZip is SharpZipLib's whole-directory zipper; it writes the archive straight to
            // toFile.
            ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
            string inDir = pathRep + System.IO.Path.DirectorySeparatorChar + templName;
            fz.CreateEmptyDirectories = false;
            string toFile = pathOut + System.IO.Path.DirectorySeparatorChar + templName + ".zip";

            // The output folder must exist before CreateZip can write the archive into it.
            if (!System.IO.Directory.Exists(pathOut))
            {
              System.IO.Directory.CreateDirectory(pathOut);
            }

            // An existing archive is returned as-is, so a template changed after its first packing
            // is not re-zipped until the zip file is deleted.
            if (!System.IO.File.Exists(toFile))
            {
              // With recurse false and templName passed as the file filter, only files directly in
              // pathRep whose names match templName go into the archive.
              if (System.IO.Directory.Exists(pathRep))
                fz.CreateZip(toFile, pathRep, false, templName);
              else
                success = false;
            }

            Logger.Debug("Завершение архивации шаблона для скачивания");

            return new ServerQueryResult(null, success, msg, mstInfo);
          }
          catch (Exception exp)
          {
            Logger.Error("Ошибка при архивации шаблона", exp);
            return new ServerQueryResult(null, false, "Произошло исключение при создании архива шаблона", exp.Message);
          }
        }

        /// <summary>
        /// Zips pathRep\MODULES recursively into pathOut\MODULES.zip, reusing an archive that
        /// already exists, in the same way as PrepareTemplate.
        /// </summary>
        public static ServerQueryResult PrepareModules(string pathRep, string pathOut)
        {
          Logger.Debug("Архивация модулей для скачивания");

          string msg = "";
          string mstInfo = "";
          bool success = true;
          
          ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
          // Empty subfolders are kept, so the unpacked module tree keeps its full folder layout.
          fz.CreateEmptyDirectories = true;
          try
          {
            string inDir = pathRep + System.IO.Path.DirectorySeparatorChar + "MODULES";
            string toFile = pathOut + System.IO.Path.DirectorySeparatorChar + "MODULES.zip";

            if (!System.IO.Directory.Exists(pathOut))
            {
              System.IO.Directory.CreateDirectory(pathOut);
            }

            if (!System.IO.File.Exists(toFile))
            {
              if (System.IO.Directory.Exists(pathRep))
                fz.CreateZip(toFile, inDir, true, "");
              else
              {
                // Both texts are set and logged, and success turns false, but no exception is
                // raised; the result below still reports overall success.
                mstInfo = "Модули не найдены." + "Путь:" + inDir;
                msg = "Модули не найдены";
                Logger.Error(mstInfo);
                success = false;
              }
            }
          }
          catch (Exception exp)
          {
            Logger.Error("Ошибка при архивации шаблона", exp);
            return new ServerQueryResult(null, false, "Произошло исключение при создании архива модулей", exp.Message);
          }

          Logger.Debug("Завершение архивации модулей для скачивания");
            
          // Unlike PrepareTemplate, the outcome travels as the data (the success boolean) while
          // the result's own flag is true. Callers must read the data to see "modules not found";
          // the flag is false only after an exception.
          return new ServerQueryResult(success, true, msg, mstInfo);
        }


        /// <summary>
        /// Produces a compressed DataSet: table 0 onward comes from the settings procedure, then
        /// "const" and "OVR", then optionally tree tables and "GroupTable". When the gate has no
        /// report code or no object_var link, the result is success with null data.
        /// </summary>
        public static ServerQueryResult GetReportSettings(string connectionString, string gateLink, string repName, string user)
        {
          Logger.Debug("Получение настроек отчета.  " + Utils.GetConnParams(connectionString));

          byte[] res = null;
          string execReportSql = "";

          try
          {
            #region код и линк отчета, настройки отчета
                // The gate link is parsed as an integer; a non-numeric value throws, and the
                // general catch below turns it into a failed result.
                object repObj = SqlCommon.GetScalar(connectionString, string.Format("select code from s_objects where link=(select object from gate where link={0})", int.Parse(gateLink)));
                if (repObj != null && repObj.ToString().Trim() != string.Empty) //код отчета
                {
                    // First looks for the report object's object_var named repName; when nothing
                    // matches, it falls back to the object_var the gate points to. A null repName
                    // is matched as name=''.
                    object repLink = SqlCommon.GetScalar(connectionString, string.Format("select * from object_var where object =(select link from s_objects where code='{0}')and name='{1}'", repObj.ToString().Replace("'", "''"), repName == null ? null : repName.Replace("'", "''")));//линк отчета
                    if (repLink == null)//если несколько отчетов собрано
                        repLink = SqlCommon.GetScalar(connectionString, string.Format("select object_var from gate where link={0}", int.Parse(gateLink)));

                    if (repLink != null && repLink.ToString().Trim() != string.Empty)
                    {
                        // Same test as AddConst: a code such as "SQUERY_X" takes the composite
                        // procedure and filters, and any other code takes the simple ones.
                        bool type = repObj.ToString().StartsWith("SQUERY_");//простой(null) или составной отчет (1)

                        // Both procedures take the report link and the numeric user id, for
                        // example link 15 and user id 7 give "exec m_get_squery_objects 15,7".
                        if (type)
                            execReportSql = string.Format("exec m_get_squery_objects {0},{1}", repLink, GetUserId(user, connectionString));
                        else
                            execReportSql = string.Format("execute M_GET_QUERY_OBJ_PROP {0},{1}", repLink, GetUserId(user, connectionString));

                        // Runs before the settings query, so any filter it deletes or creates is
                        // already in place when the query executes.
                        NormOtbors(type, connectionString, user, repLink.ToString()); //нормализовать отборы пользователя

                        DataSet ds = new DataSet();
                        try
                        {
                            // A failing procedure is only logged. ds then stays empty, and the
                            // later steps that read table 0 throw into the outer catch.
                            ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, execReportSql, Utils.ExtSqlCmdTimeout(connectionString));
                        }
                        catch(SqlException se)
                        {
                          Logger.Error(se);
                        }
                        catch (Exception exp)
                        {
                          Logger.Error(exp);
                        }

                        // AddConst and GetOVR each add exactly one table, so the four-table check
                        // below needs the procedure to have returned at least two tables.
                        ds = AddConst(connectionString, ds, repLink.ToString(), user);                        
                        ds = GetOVR(ds, type, connectionString);                  

                        // Only the first SQUERY_LINK_TREE row is used; its link_state identifies
                        // the tree whose tables AddTree appends.
                        DataRow[] rows = ds.Tables[0].Select("OBJ_CODE='SQUERY_LINK_TREE'");
                        if (rows.Length > 0)
                            ds = AddTree(connectionString, ds, repLink.ToString(), user, rows[0]["link_state"]);                    

                        // Likewise only the first SQUERY_GROUP row's link is passed on, and a null
                        // or DBNull link leaves ds unchanged.
                        rows = ds.Tables[0].Select("obj_code='SQUERY_GROUP'");
                        if (rows.Length > 0)
                        {
                            ds = AddGroup(connectionString, ds, rows[0]["link"]);
                        }

                        if (ds != null && ds.Tables.Count >= 4)
                        {
                            // Compression happens only on this branch; every other outcome returns
                            // without data.
                            res = KSPrimary.Misc.SerializeAndCompress(ds); 
                        }
                        else
                        {
                          string sMsg = "Ошибка получения параметров отчета " + repName;
                          if (ds == null)
                          {
                            sMsg += ". Датасет пуст";
                          }
                          else
                          {
                            // Lists the table names in parentheses. The trailing comma, or the "("
                            // itself when there are no tables, is cut by Substring before ")" is
                            // added, so zero tables read "...:0)".
                            sMsg += ". Получено таблиц:" + ds.Tables.Count + "(";
                            foreach (DataTable dt in ds.Tables)
                            {
                              sMsg += dt.TableName + ",";
                            }
                            sMsg = sMsg.Substring(0, sMsg.Length - 1) + ")";
                          }
                          Logger.Error(string.Format("{0} {1} {2}", sMsg, Utils.GetConnParams(connectionString), execReportSql));
                          return new ServerQueryResult(null, false, "", sMsg);
                        }
                    }
                }
                #endregion
          }
          catch (SqlException sqlExp)
          {
            Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), execReportSql), sqlExp);
            return new ServerQueryResult(null, false, "", sqlExp.Message);
          }
          catch (Exception exp)
          {
            Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), execReportSql), exp);
            return new ServerQueryResult(null, false, "", exp.Message);
          }

          Logger.Debug("Завершение получения настроек отчета.  " + Utils.GetConnParams(connectionString));

          // res is still null here when the report code or link was missing, giving success
          // without data.
          return new ServerQueryResult(res, true);
          }

      /// <summary>
      /// Appends "GroupTable": the object_var_tree entries under lnk, in their orders sequence,
      /// each with the largest SQUERY_FIELD_CODE value of its record as FIELD, its name cut to 254
      /// characters, and its checked flag.
      /// </summary>
      private static DataSet AddGroup(string conString, DataSet ds, object lnk)
      {
        DataSet result = ds;
        if (lnk != null && lnk != DBNull.Value)
        {
          string groupTable_link = lnk.ToString();
          DataSet ds1 = new DataSet();
          string sql = string.Format("select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, \tovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders", groupTable_link);
          ds1 = SqlHelper.ExecuteDataset(conString, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(conString));
          ds1.Tables[0].TableName = "GroupTable";
          // A DataTable can belong to only one DataSet, so a copy is added rather than the table
          // of ds1.
          result.Tables.Add(ds1.Tables[0].Copy());
        }
        return result;
      }
        /// <summary>
        /// Removes every object_var_records row under link; paired with AddOVR, it replaces a
        /// filter item's record list.
        /// </summary>
        public static void ClearOVR(string link, string connectionString)
        {
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = Utils.ExtSqlCmdTimeout(connectionString);
            command.Connection = new SqlConnection(connectionString);
            command.CommandText = "delete from object_var_records where link_up=@link";
            command.Parameters.Add(new SqlParameter("@link", link));
            command.CommandType = CommandType.Text;
            command.Connection.Open();
            command.ExecuteNonQuery();
            command.Connection.Close();
        }
        /// <summary>
        /// Inserts one record row under link, opening and closing its own connection per row, so
        /// copying n records costs n connections.
        /// </summary>
        public static void AddOVR(string link, string rec, string connectionString)
        {
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = Utils.ExtSqlCmdTimeout(connectionString);
            command.Connection = new SqlConnection(connectionString);
          command.CommandText = "insert into object_var_records (LINK_UP,RECORD) values (@link,@rec)";
            command.Parameters.Add(new SqlParameter("@link", link));
            command.Parameters.Add(new SqlParameter("@rec", rec));
            command.CommandType = CommandType.Text;
            command.Connection.Open();
            command.ExecuteNonQuery();
            command.Connection.Close();
        }

        /// <summary>
        /// Приводит к норме отборы пользователя.Если отбора нет-создает.
        /// </summary>
        /// <param name="tp">простой(null) или составной отчет (1)</param>
        private static void NormOtbors(bool tp, string connectionString, string user, string repNum)
        {
            // Simple-report branch. It takes the user's filter with the highest orders for this
            // report. If that filter's structure differs from the report's QUERY_FILTER, or
            // InvalidUF flags it, the filter is deleted and the next one is fetched. The loop
            // stops at the first good filter, and only when none remain is a new one created. For
            // example, two stale filters with orders 3 and 2 are both deleted and then a fresh one
            // is built.
            if (!tp)
            {
                // Format slot {0} is the user id and {1} the report link. "like 'QUERY_OTBORS'"
                // has no wildcard, so it matches exactly that code.
                object userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select top 1 link from object_var where link_self={1} and object =" +
                                                                                " (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc",
                                                                                GetUserId(user, connectionString), repNum));

                bool repeat = true;
                // The loop ends only once a filter passes or the lookup returns null, so it
                // depends on DeleteUF removing the row it was given.
                while (userFilterLink != null & repeat)
                {
                    if ((!UFequalSF(userFilterLink.ToString(), connectionString, repNum)) || InvalidUF(userFilterLink.ToString(), connectionString, repNum))
                    {
                        DeleteUF(userFilterLink.ToString(), connectionString);
                        
                    }
                    else
                        repeat = false;

                    if (repeat)
                        userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select top 1 link from object_var where link_self={1} and object =" +
                                                                              " (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc",
                                                                              GetUserId(user, connectionString), repNum));
                }

                if (userFilterLink == null)
                    CreateUserFilter(user, connectionString, repNum);                        
            }
            else
            {
                // Composite branch, the same loop over SQUERY_FILTER objects, using UFequalSF1,
                // DeleteUF1 and CreateUserFilter1.
                object userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select top 1 link from object_var where link_self={1} and object=(select link from" +
                    " s_objects where code='SQUERY_FILTER') and users={0} order by orders desc",
                                                                                GetUserId(user, connectionString), repNum));

                bool repeat = true;
                while (userFilterLink != null & repeat)
                {
                    if ((!UFequalSF1(userFilterLink.ToString(), connectionString, repNum)) || InvalidUF(userFilterLink.ToString(), connectionString, repNum))
                        DeleteUF1(userFilterLink.ToString(), connectionString);
                    else
                        repeat = false;

                    if (repeat)
                        userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select top 1 link from object_var where link_self={1} and object=(select link from" +
                      " s_objects where code='SQUERY_FILTER') and users={0} order by orders desc",
                                                                                GetUserId(user, connectionString), repNum));
                }

                if (userFilterLink == null)
                    CreateUserFilter1(user, connectionString, repNum);
            }
        }

        /// <summary>
        /// True when any child object_var of the filter has exactly one object_var_values row. For
        /// example, children holding 2 and 1 values give true, and a filter with no children gives
        /// false.
        /// </summary>
        private static bool InvalidUF(string link, string connectionString, string repNum)
        {
            int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);
            bool result = false;
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0} order by name", link), command_timeout);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                DataSet ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_values where link_up={0}", dr["link"].ToString()), command_timeout);

                if (ds1.Tables[0].Rows.Count == 1)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a composite user filter. It adds one SQUERY_FILTER row under the report, and for
        /// each SQUERY_OTBOR definition it adds an SQUERY_USER_OTBOR child whose link_state points
        /// at that definition. Each child gets empty check and value entries and a copy of the
        /// definition's records. Returns the new filter link.
        /// </summary>
        private static string CreateUserFilter1(string user, string connectionString, string repNum)
        {
            int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);
            string userId = GetUserId(user, connectionString);
            //создание пользовательского фильтра
            string objFilter = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_FILTER'").ToString();
            // The row is created with orders 1. NormOtbors calls this only when no filter remains,
            // so the top-1 read-back below finds the row just inserted.
            SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})", objFilter, repNum, userId), command_timeout);
            string userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select top 1 link from object_var where link_self={0} and object=(select link" +
                " from s_objects where code='SQUERY_FILTER') and users={1} order by orders desc", repNum, userId)).ToString();

            //добавление свойств                                
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name", repNum), command_timeout);

            // These three object links are fetched once, before the loop, and reused for every
            // child.
            string objUserOtbor = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_USER_OTBOR'").ToString();
            string objNastrChech = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_OTBOR_CHECK'").ToString();
            string objNastrValue = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_OTBOR_VALUE'").ToString();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Children copy the definition's name and orders, so ordering both by name keeps
                // them aligned for UFequalSF1.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self,link_state)values({0},'{1}',{2},{3},{4},{5})", objUserOtbor, dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(),userId, userFilterLink, dr["link"].ToString()), command_timeout);
                // The new child is found by its link_state, which is unique per definition under
                // this filter.
                string otborLink = SqlCommon.GetScalar(connectionString, string.Format("select * from object_var where link_self={0} and link_state={1}", userFilterLink, dr["link"].ToString())).ToString();
                // Two value rows are written per child. InvalidUF flags a child with exactly one
                // value row, so a freshly made filter passes that check.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})", otborLink, objNastrChech,userId), command_timeout);
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})", otborLink, objNastrValue, userId), command_timeout);

                DataSet ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"].ToString()), command_timeout);

                // Clears any records under the new child before copying the definition's records
                // one by one.
                ClearOVR(otborLink, connectionString);

                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                    AddOVR(otborLink, dr1["record"].ToString(), connectionString);
            }
            return userFilterLink;
        }
        private static void DeleteUF1(string link, string connectionString)
        {
          // Puts the link into a session temp table and runs M_DEL_STEP on OBJECT_VAR by LINK in
          // one batch, so the temp table exists for that call and is dropped afterwards.
          SqlCommon.GetScalar(connectionString, string.Format("create table #TEMP (link int) insert into #TEMP (link)values({0})  EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP", link));            
        }
        private static bool UFequalSF1(string link, string connectionString, string repNum)
        {
            // Matches only when the user filter has as many children as the report has
            // SQUERY_OTBOR definitions and, row by row in name order, each child's link_state
            // equals the definition's link. For example, definitions A (10) and B (11) match
            // children pointing at 10 and 11, but not children pointing at 10 and 12.
            bool result = true;
            int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);

            DataSet dsQoSF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0} and object=(select link"+
                " from s_objects where code='SQUERY_OTBOR') order by name", repNum), command_timeout);
            DataSet dsUFs = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0} order by name", link), command_timeout);

            if (dsUFs.Tables[0].Rows.Count != dsQoSF.Tables[0].Rows.Count)
            {
                result = false;
            }
            else
                for (int i = 0; i < dsUFs.Tables[0].Rows.Count; i++)
                {
                    if (dsUFs.Tables[0].Rows[i]["link_state"].ToString().Trim() != dsQoSF.Tables[0].Rows[i]["link"].ToString().Trim())
                        result = false;
                }

            return result;
        }
        /// <summary>
        /// Удаление пользовательских фильтров 
        /// </summary>
        private static void DeleteUF(string userFilterLink, string connectionString)
        {
            // Same batch as DeleteUF1: one link is placed in a temp table and deleted through
            // M_DEL_STEP.
            SqlCommon.GetScalar(connectionString, string.Format("create table #TEMP (link int) insert into #TEMP (link)values({0})  EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP", userFilterLink));
        }
        private static bool UFequalSF(string userFilterLink, string connectionString, string repNum)
        {
            // Compares, ordered by object, the object column of the children of the report's
            // QUERY_FILTER against the user filter's children. Counts must match and each pair
            // must share an object. The subquery must yield a single QUERY_FILTER row, or SQL
            // Server rejects the comparison.
            bool result = true;
            int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);

            DataSet dsQoSF = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self=(select link from"+
                " object_var where link_self={0} and object = (select link from s_objects where code like 'QUERY_FILTER')) order by object", repNum), command_timeout);
            DataSet dsUFs = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0} order by object", userFilterLink), command_timeout);

            if (dsUFs.Tables[0].Rows.Count != dsQoSF.Tables[0].Rows.Count)
            {
                result = false;

            }
            else
                for (int i = 0; i < dsUFs.Tables[0].Rows.Count; i++)
                {
                    if (dsUFs.Tables[0].Rows[i]["object"].ToString() != dsQoSF.Tables[0].Rows[i]["object"].ToString())
                        result = false;
                }

            return result;
        }
        /// <summary>
        /// создание пользовательского отбора для отчета с id = "repNum"        
        /// </summary>
        /// <param name="user">пользователь БД</param>
        /// <param name="repNum">id отчета</param>
        /// <returns>id пользовательского отбора в object_var</returns>
        private static string CreateUserFilter(string user, string connectionString, string repNum)
        {
          // Builds a simple-report user filter. It adds one QUERY_OTBORS row under the report,
          // then copies every child of the report's QUERY_FILTER along with its object_var_values
          // and object_var_records.
          int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);
          string userId = GetUserId(user, connectionString);
          //создание пользовательского отбора
          string objUserOtbor = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='QUERY_OTBORS'").ToString();
          // If the report has no QUERY_FILTER row and the lookup yields null, ToString throws and
          // the filter is not created.
          string objQueryFilter = SqlCommon.GetScalar(connectionString, string.Format("select link from object_var where object=(select link from s_objects where code='QUERY_FILTER') and link_self={0}", repNum)).ToString();
          SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})", objUserOtbor, repNum, userId), command_timeout);
          // No ordering is applied; NormOtbors calls this only after every earlier user filter was
          // deleted, so one row matches.
          string userFilterLink = SqlCommon.GetScalar(connectionString, string.Format("select link from object_var where object=(select link"+
            " from s_objects where code='QUERY_OTBORS') and link_self={0} and users={1}", repNum, userId)).ToString();
          
          //копирование настроек из QUERY_FILTER в Отборы пользователей
          
          DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var where link_self={0}", objQueryFilter), command_timeout);
            
          foreach (DataRow dr in ds.Tables[0].Rows)
          {
            SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'{1}',{2},{3},{4})", dr["object"].ToString(), dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(), userId, userFilterLink), command_timeout);
            // The copy is found again by object, name, orders, user and parent, so the value and
            // record copies attach to it.
            string otbor = SqlCommon.GetScalar(connectionString, string.Format("select link from object_var where object={0} and name='{1}' and orders={2} and users={3} and" +
                " link_self={4}", dr["object"].ToString(), dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(), userId, userFilterLink)).ToString();
            DataSet ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_values where link_up={0}", dr["link"].ToString()), command_timeout);
            foreach (DataRow dr1 in ds1.Tables[0].Rows)
              SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value)values({0},{1},'{2}')", otbor, dr1["property"].ToString(), dr1["value"].ToString().Replace("'","''")), command_timeout);

            ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"].ToString()), command_timeout);

            ClearOVR(otbor, connectionString);
            foreach (DataRow dr1 in ds1.Tables[0].Rows)
              AddOVR(otbor, dr1["record"].ToString(), connectionString);
          }
          return userFilterLink;
        }
        private static DataSet AddTree(string connectionString, DataSet incomingDataSet, string link, string user, object tree)
        {
          // tree is the link_state of the SQUERY_LINK_TREE row. The method adds
          // "TreeSelectedItems", then either "TreePossibleItems" or an empty "GetMask" table, then
          // a one-row "TreeCaption"; a null tree is only logged and ds returns unchanged.
          DataSet ds = incomingDataSet;
          if (tree != null)
          {
            string link_self = tree.ToString();
            // Prefers the object_var whose link_self is the tree; when there is none, the tree
            // link itself holds the selected items.
            string currTreeLink = SqlCommon.GetScalar(connectionString, string.Format("select link from object_var where link_self={0}", link_self));
            DataSet ds1 = new DataSet();
            if (currTreeLink == null)
            {
              currTreeLink = link_self;
            }
            ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_tree where link_up={0}", currTreeLink), Utils.ExtSqlCmdTimeout(connectionString));
            ds1.Tables[0].TableName = "TreeSelectedItems";
            ds.Tables.Add(ds1.Tables[0].Copy());

            string caption = SqlCommon.GetScalar(connectionString, string.Format("select object_var_values.value from object_var_values,s_objects where object_var_values.link_up = {0} and object_var_values.property=s_objects.link and s_objects.code='SQUERY_TREE_CAPTION'", link_self));
            // The tree's possible items come from SQL stored in its SQUERY_TREE_SELECT_RECORDS
            // property; the special value "getmask", in any case and padding, means no query is
            // run.
            string sql = SqlCommon.GetScalar(connectionString, string.Format("select object_var_values.value from object_var_values,s_objects where object_var_values.link_up = {0} and object_var_values.property=s_objects.link and s_objects.code='SQUERY_TREE_SELECT_RECORDS'", link_self));

            if (sql.ToLower().Trim() != "getmask")
            {
              ds1 = new DataSet();
              try
              {
                // A failed query is only logged; the empty ds1 then has no table 0, so the
                // exception still leaves the method on the next line.
                ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(connectionString));
              }
              catch (SqlException sqlExp)
              {
                Logger.Error(sqlExp);
              }
              catch (Exception exp)
              {
                Logger.Error(exp);
              }
              ds1.Tables[0].TableName = "TreePossibleItems";
              ds.Tables.Add(ds1.Tables[0].Copy());
            }
            else
            {
              // An empty table named "GetMask" marks the mask case for the reader of the DataSet.
              ds.Tables.Add("GetMask");
            }

            ds.Tables.Add("TreeCaption");
            ds.Tables["TreeCaption"].Columns.Add("Value");
            ds.Tables["TreeCaption"].Columns.Add("CurrTreeLink");
            ds.Tables["TreeCaption"].Columns.Add("Record");
            // Adds one row with every column empty, then fills its three cells.
            ds.Tables["TreeCaption"].Rows.Add(new object[] { });
            ds.Tables["TreeCaption"].Rows[0]["Value"] = caption;
            ds.Tables["TreeCaption"].Rows[0]["CurrTreeLink"] = currTreeLink;
            // Record comes from the first possible item when there is one and it isn't DBNull;
            // otherwise it is 0, which also covers the GetMask case.
            if (ds.Tables["TreePossibleItems"] != null && ds.Tables["TreePossibleItems"].Rows.Count > 0 && ds.Tables["TreePossibleItems"].Rows[0]["Record"] != DBNull.Value)
              ds.Tables["TreeCaption"].Rows[0]["Record"] = ds.Tables["TreePossibleItems"].Rows[0]["Record"];
            else
              ds.Tables["TreeCaption"].Rows[0]["Record"] = 0;
          }
          else
          {
            Logger.Error("Ссылка на дерево=NULL.  " + Utils.GetConnParams(connectionString));
          }
          return ds;
        }
        /// <summary>
        /// Appends a one-row "const" table that describes the report. Note the column mapping:
        /// nameRep holds the report code, userFilter holds the link of the filter object type
        /// (SQUERY_FILTER or QUERY_OTBORS), and linkRep holds the link passed in.
        /// </summary>
        private static DataSet AddConst(string connectionString, DataSet incomingDataSet, string link, string user)
        {
          DataSet ds = incomingDataSet;
          object code = null;
          string sql = string.Format("select code from s_objects where link=(select object from object_var where link={0})", link);
          try
          {
            // Lookup errors are only logged; code then stays null and the throw below takes over.
            code = SqlCommon.GetScalar(connectionString, sql);
          }
          catch (SqlException sqlExp)
          {
            Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), sql), sqlExp);
          }
          catch(Exception exp)
          {
            Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), sql), exp);
          }

          string codeRep = "";
          if (code != null)
            codeRep = code.ToString();
          else
          {
            string msg = "Код отчета пуст!";
            Logger.Error(msg + "  " + Utils.GetConnParams(connectionString));
            Exception exp = new Exception(msg);
            // This exception leaves AddConst, and GetReportSettings' general catch returns it as a
            // failed result.
            throw exp;
          }
          // Decided from the code of the object_var's own object, whereas GetReportSettings
          // decides from the gate's object.
          bool type = codeRep.StartsWith("SQUERY_");//простой(null) или составной отчет (1)
          string prop_name = "";
          string prop_data = "";
          string prop_type = "";
          string prop_source = "";
          string prop_object = "";
          string userId = "";
          // A failure part way through is only logged; links fetched before it keep their values
          // and the rest stay empty strings.
          try
          {
            userId = GetUserId(user, connectionString);
            if (type)
            {
              prop_name = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_NASTR_CODE'").ToString();
              prop_data = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_NASTR_VALUE'").ToString();
              prop_type = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_NASTR_OBJECT'").ToString();
              prop_source = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_NASTR_SOURCE'").ToString();
              prop_object = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='SQUERY_FILTER'").ToString();
            }
            else
            {
              prop_name = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='QUERY_NASTR_SQLPARAM'").ToString();
              prop_data = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='QUERY_NASTR_CAPTION'").ToString();
              prop_type = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='QUERY_NASTR_CONTROL'").ToString();
              prop_source = SqlCommon.GetScalar(connectionString, "select link from s_objects where code='QUERY_NASTR_SOURCE'").ToString();
              prop_object = SqlCommon.GetScalar(connectionString, "select link from s_objects where code like 'QUERY_OTBORS'").ToString();
            }
          }
          catch (SqlException sqlExp)
          {
            Logger.Error(Utils.GetConnParams(connectionString) + " Запрос на получение линков prop_name,prop_data,prop_type,prop_source", sqlExp);
          }
          catch(Exception exp)
          {
            Logger.Error(exp);
          }

          ds.Tables.Add("const");
          ds.Tables["const"].Columns.Add("prop_name");
          ds.Tables["const"].Columns.Add("prop_data");
          ds.Tables["const"].Columns.Add("prop_type");
          ds.Tables["const"].Columns.Add("prop_source");
          ds.Tables["const"].Columns.Add("nameRep");
          ds.Tables["const"].Columns.Add("userId");
          ds.Tables["const"].Columns.Add("userFilter");
          ds.Tables["const"].Columns.Add("linkRep");
          ds.Tables["const"].Rows.Add(new object[] { prop_name, prop_data, prop_type, prop_source, codeRep, userId, prop_object, link });
          return ds;
        }
        /// <summary>
        /// Always appends an "OVR" table. It holds the object_var_records of table 0's user filter
        /// items: rows with obj_code SQUERY_USER_OTBOR for composite reports, or codes starting
        /// "OTBOR_QUERY_" for simple ones.
        /// </summary>
        private static DataSet GetOVR(DataSet ds, bool tp, string connectionString)
        {
            int command_timeout = Utils.ExtSqlCmdTimeout(connectionString);
          DataSet result = ds;
          DataSet ds1 = new DataSet("temp");
          string strLinkUpOVR = "";
          foreach (DataRow dr in ds.Tables[0].Rows)
          {
            if (
              (tp && dr["obj_code"].ToString().Trim() == "SQUERY_USER_OTBOR") ||
              (!tp && dr["obj_code"].ToString().Trim().StartsWith("OTBOR_QUERY_")))
            {
                // Builds a comma list, for example links 5 and 9 give "5,9," and, once the
                // trailing comma is cut, "link_up in (5,9)".
                strLinkUpOVR = strLinkUpOVR + dr["link"].ToString().Trim() + ",";
            }
          }
          if (strLinkUpOVR.Length > 0)
          {
            strLinkUpOVR = strLinkUpOVR.Substring(0, strLinkUpOVR.Length - 1);
            ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("select * from object_var_records where link_up in ({0})", strLinkUpOVR), command_timeout);
          }
          else
          {
            // With no matching items, "top 0" still returns the table's columns, so readers find
            // an empty but shaped OVR table.
            ds1 = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "select top 0 * from object_var_records", command_timeout);
          }
          ds1.Tables[0].TableName = "OVR";
          result.Tables.Add(ds1.Tables[0].Copy());
          return result;
        }
        public static string GetUserId(string userName, string connectionString)
        {
            // Same quoting as in GetUserSqueryAccess. A null result would make ToString throw, and
            // each call is a separate database round trip.
            return SqlCommon.GetScalar(connectionString, string.Format("select user_id('{0}')", userName == null ? null : userName.Replace("'", "''"))).ToString();
        }
        /// <summary>
        /// Создание HTML реестра документов для печати
        /// </summary>
        public static ServerQueryResult CreateReestrReport(string connectionString, string[] docLinks, string xsltPath)
        {
            // html is assigned only inside try, and the catch returns, so the final return always
            // has a value.
            string html;
            try
            {
              Logger.Debug(string.Format("Получаем реестр документов для печати links={0}   {1}", string.Join(",", docLinks), Utils.GetConnParams(connectionString)));

              // One connection serves both commands because #tmpLinks is a session temp table,
              // which a second connection would not see.
              SqlConnection cn = new SqlConnection(connectionString);
              cn.Open();
              //заполняем врем таблицу link документов для печати
              string tmpLinksTable = "#tmpLinks";
              // Drops any leftover table first. For docLinks "12" and "34" the batch ends with
              // "insert #tmpLinks (link) values(12) insert #tmpLinks (link) values(34)"; an empty
              // array leaves the table empty.
              string sql = string.Format("if object_id( 'tempdb..{0}') is not null drop table {0} create table {0} (link int) ", tmpLinksTable);
              foreach (string sLink in docLinks)
              {
                  // int.Parse rejects a non-numeric link before the batch runs, and the catch
                  // below turns it into a failed result.
                  sql += string.Format("insert {0} (link) values({1}) ", tmpLinksTable, int.Parse(sLink));
              }
              int commandTimeout = Utils.ExtSqlCmdTimeout(connectionString);
                   
              SqlCommand cmd = new SqlCommand(sql, cn);
              cmd.CommandTimeout = commandTimeout;
              cmd.ExecuteNonQuery();

              cmd = new SqlCommand();
              cmd.CommandTimeout = commandTimeout;
              // The procedure receives the temp table's name as text and returns XML, which is
              // read through ExecuteXmlReader.
              cmd.CommandText = "web_eod_save_sample_2_repxml";
              cmd.Connection = cn;
              cmd.CommandType = CommandType.StoredProcedure;
              cmd.Parameters.Add(new SqlParameter("@cTableLink", SqlDbType.VarChar, 100));
              cmd.Parameters["@cTableLink"].Direction = ParameterDirection.Input;
              cmd.Parameters["@cTableLink"].Value = tmpLinksTable;
              XmlReader reader = cmd.ExecuteXmlReader();

              XmlDocument xd = new XmlDocument();
              xd.Load(reader);

              // The stylesheet is loaded from xsltPath on every call.
              XslTransform trans = new XslTransform();
              trans.Load(xsltPath);
              XsltArgumentList xslArg = new XsltArgumentList();
              StringBuilder strb = new StringBuilder();
              TextWriter tw = new StringWriter(strb);
              HtmlTextWriter w = new HtmlTextWriter(tw);
              NorveVia.Lib.Comm xslObj = new NorveVia.Lib.Comm();
              // The stylesheet reaches the extension object's methods through the
              // "urn:my-functions" namespace.
              xslArg.AddExtensionObject("urn:my-functions", xslObj);
              // Passing a null resolver means the transform does not resolve external resources
              // such as document() calls.
              trans.Transform(xd, xslArg, w, (XmlResolver)null);
              //строка html
              html = strb.ToString();

              //закрываем ресурсы
              reader.Close();
              // Closing the writer also flushes any pending output into strb before the connection
              // is released.
              w.Close();
              cn.Close();
            }
            catch (Exception exp)
            {
              Logger.Error("Ошибка создания реестра.  " + Utils.GetConnParams(connectionString), exp);
              return new ServerQueryResult(null, false, "", exp.Message);
            }
              // The HTML string is compressed with the same helper as the report settings DataSet.
              return new ServerQueryResult(VALSANO.Web.SmartBudget.KSPrimary.Misc.SerializeAndCompress(html), true);
        }
	}
}
