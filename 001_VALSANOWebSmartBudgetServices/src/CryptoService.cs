/*
 * Serves the digital-signature operations of the budget web services over SQL Server: reading the
 * signing certificate id and crypto provider settings, gathering existing signatures and the
 * strings to sign for a set of document links, saving and deleting signatures, and checking
 * signing levels and the revocation-list setting. Each public method takes a connection string,
 * runs its own SQL or stored procedures through SqlHelper, and logs through Logger. Exceptions in
 * the main body are caught and returned as a failed ServerQueryResult or SignDocumentResult.
 * Several operations pass document links to the server as rows in dbo.SYS_LINK, tagged with a
 * fresh GUID, and remove them afterwards with dbo.SYS_LINK_DELETE for that same GUID.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// The class is stateless and has no fields, so every call works only from its arguments and
    /// the database.
    /// </summary>
    public static class CryptoService
    {
        /// <summary>
        /// Returns the certificate key id and the crypto provider as one string, or a failed result
        /// that names which setting could not be read.
        /// </summary>
        public static ServerQueryResult GetCryptoSettings(string connectionString)
        {
            try
            {
                Logger.Debug(string.Format("Запрос крипто-настроек {0}", Utils.GetConnParams(connectionString)));
                string[] signSettings = new string[2];
                // The key id comes from the CHAR_VALUE property of NASTR_EDS_KEYID. A null here
                // means the setting could not be read, and the call stops before the provider is
                // queried.
                signSettings[0] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_EDS_KEYID", "CHAR_VALUE");
                if (signSettings[0] == null)
                {
                    Logger.Error(string.Format("Ошибка при получении настройки - идентификатора сертификата. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "Ошибка при получении настройки - идентификатора сертификата", "Ошибка при получении настройки - идентификатора сертификата");
                }
                signSettings[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_ALGO_CRYPT", "CASE_VALUE");
                if (signSettings[1] == null)
                {
                    Logger.Error(string.Format("Ошибка при получении настройки - крипто-провайдер. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "Ошибка при получении настройки - крипто-провайдер", "Ошибка при получении настройки - крипто-провайдер");
                }
                // Keeps only the text before the first '#', so "Provider#2" becomes "Provider".
                // With no '#', IndexOf gives -1, Substring throws, and the catch returns a failed
                // result carrying that message.
                signSettings[1] = signSettings[1].Substring(0, signSettings[1].IndexOf("#"));
                Logger.Debug(string.Format("Возвращаем крипто-настройки [{0}, {1}]  {2}", signSettings[0], signSettings[1], Utils.GetConnParams(connectionString)));
                // The two values are joined with '$', so a key id "K1" and a provider "P" give
                // "K1$P".
                return new ServerQueryResult(string.Join("$", signSettings), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения криптонастроек. " + Utils.GetConnParams(connectionString), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Builds a compressed DataSet named SignInfo for the given links of one document type. It
        /// holds two tables: the existing signature info and the SignStrings table.
        /// </summary>
        public static ServerQueryResult GetSignatures(string connectionStr, string documentCode, string[] documentLinks)
        {
            SqlConnection sqlConnection = null;
            DataSet ret = new DataSet("SignInfo");
            string RID = "";
            try
            {
                Logger.Debug(string.Format("Получение информации об имеющихся ЭЦП. {0}", Utils.GetConnParams(connectionStr)));
                // An empty array returns early without opening a connection. A null array throws
                // here and is reported through the catch.
                if (documentLinks.Length == 0)
                {
                    Logger.Warn(string.Format("Не переданы линки документов [{0}]. {1}", documentLinks, Utils.GetConnParams(connectionStr)));
                    return new ServerQueryResult(null, false, "", "Не переданы линки документов.");
                }
                // One open connection is used for every step because #linksTable is a session temp
                // table, and only this connection's session can see it.
                sqlConnection = new SqlConnection(connectionStr);
                sqlConnection.Open();
                // A fresh GUID tags this call's SYS_LINK rows so that they are kept apart from
                // rows written under other ids.
                RID = Guid.NewGuid().ToString();
                ClearSysLink(sqlConnection, RID);
                CreateLinksTable(sqlConnection, "#linksTable", documentLinks, RID);
                DataTable signInfo = GetSignInfo(sqlConnection, "#linksTable", documentCode);
                // GetSignInfo returns null when the procedure gave fewer than two result sets. The
                // SYS_LINK rows are cleared before returning.
                if (signInfo == null)
                { 
                    ClearSysLink(sqlConnection, RID);
                    Logger.Error(string.Format("Не удалось получить информацию об имеющихся подписях. {0}", Utils.GetConnParams(connectionStr)));
                    sqlConnection.Close();
                    return new ServerQueryResult(null, false, "", "Не удалось получить информацию об имеющихся подписях.");
                }
                ret.Tables.Add(signInfo);
                // This runs while this call's SYS_LINK rows still exist, because the procedure is
                // passed the same RID. The rows are removed right after it returns.
                DataTable signStrings = GetSignStrings(sqlConnection, documentCode, RID);
                ClearSysLink(sqlConnection, RID);
                sqlConnection.Close();
                if (signStrings == null)
                {
                    Logger.Error(string.Format("Не удалось получить строки для подписания. {0}", Utils.GetConnParams(connectionStr)));
                    return new ServerQueryResult(null, false, "", "Не удалось получить строки для подписания.");
                }
                ret.Tables.Add(signStrings);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка получения данных подписывания. " + Utils.GetConnParams(connectionStr), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            finally
            {
                // This runs on the error paths where the connection is still open and deletes the
                // SYS_LINK rows for RID again. On normal paths the connection is already closed,
                // so the step is skipped.
                if ((sqlConnection != null) && (sqlConnection.State == ConnectionState.Open))
                {
                    SqlHelper.ExecuteNonQuery(sqlConnection, System.Data.CommandType.Text, string.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", RID), sqlConnection.ConnectionTimeout);
                    sqlConnection.Close();
                }
            }
            // Packing happens after the connection is released and has its own try, so a
            // serialization error is reported apart from the database errors.
            try
            {
                Logger.Debug(string.Format("Упаковываем выборку c информацией об имеющихся подписях и строками для подписания. {0}", Utils.GetConnParams(connectionStr)));
                return new ServerQueryResult(Misc.SerializeAndCompress(ret), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при упаковке. {0}", Utils.GetConnParams(connectionStr)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Calls dbo.SYS_LINK_DELETE for rid on the given open connection. It uses the connection's
        /// own timeout rather than the extended command timeout.
        /// </summary>
        private static void ClearSysLink(SqlConnection sqlConnection, string rid)
        {
            SqlHelper.ExecuteNonQuery(sqlConnection, System.Data.CommandType.Text, string.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", rid), sqlConnection.ConnectionTimeout);
        }

        /// <summary>
        /// Builds a VarChar parameter. A null value is sent as an empty string, not as NULL.
        /// </summary>
        private static SqlParameter TextParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.VarChar);
            parameter.Value = value ?? string.Empty;
            return parameter;
        }

        /// <summary>
        /// Normalizes a link to a plain integer literal before it is written into SQL text: " 0042
        /// " becomes "42" and "-7" stays "-7". Non-numeric text throws FormatException, and a value
        /// beyond the long range throws OverflowException.
        /// </summary>
        private static string LinkToSql(string link)
        {
            return long.Parse(link, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the first result set of SIGNGETTEXT in SIGN mode, renamed to SignStrings. It
        /// returns null if the call failed or gave no table; errors are logged here and not
        /// rethrown.
        /// </summary>
        private static DataTable GetSignStrings(SqlConnection sqlConnection, string documentCode, string RID)
        {
            DataSet ds = null;
            string cmd = "exec dbo.SIGNGETTEXT @ObjCode=@objCode, @RID = @rid, @Mode='SIGN'";
            try
            {
                int timeout = Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString);
                ds = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, cmd, timeout, TextParameter("@objCode", documentCode), TextParameter("@rid", RID));
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при получении выборки [{0}] со строками для подписания.  {1}", cmd, Utils.GetConnParams(sqlConnection.ConnectionString)), ex);
            }
            if ((ds != null) && (ds.Tables.Count > 0))
            {
                ds.Tables[0].TableName = "SignStrings";
                // Copy gives a table with no parent DataSet, which the caller needs because a
                // table that already belongs to a DataSet cannot be added to another one.
                return ds.Tables[0].Copy();
            }
            return null;
        }

        /// <summary>
        /// Runs web_temp_collection in mode 4 on the given temp table. The first result set is
        /// named from the text the procedure writes to its output parameter. Exceptions here are
        /// not caught and reach the caller.
        /// </summary>
        private static DataTable GetSignInfo(SqlConnection sqlConnection, string tableName, string objCode)
        {
            string cmd = @"declare @P1 varchar(8000) ";
            cmd += String.Format(" exec web_temp_collection @cObjCode = @objCode, @nMode = 4, @cTable = '{0}', @cTextOut = @P1 output select @P1 as columns", tableName);
            DataSet ds = SqlHelper.ExecuteDataset(sqlConnection, System.Data.CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString), TextParameter("@objCode", objCode));
            // The second result set holds the single 'columns' value selected from @P1. Without it
            // there is no naming text, and the method returns null.
            if (ds.Tables.Count < 2)
            {
                return null;
            }
            string columns = ds.Tables[1].Rows[0]["columns"].ToString();
            // The text is split on '&': the first part names the table, and later parts become
            // captions of columns 1, 2 and so on. For "Signs&A&B" over a five-column table,
            // colCount is 3, so columns 1 and 2 get captions A and B and column 0 keeps its own.
            string[] arr = columns.Split('&');
            ds.Tables[0].TableName = arr[0];
            int colCount = arr.Length - 1 < ds.Tables[0].Columns.Count ? arr.Length : ds.Tables[0].Columns.Count;
            //Начинаем с 1. Потому что 0-ой - имя таблицы
            for (int i = 1; i < colCount; i++)
            {
                ds.Tables[0].Columns[i].Caption = arr[i];
            }
            return ds.Tables[0].Copy();
        }

        /// <summary>
        /// Creates the session temp table and writes each link both into it and into dbo.SYS_LINK
        /// under RID. Everything runs as one list of scripts.
        /// </summary>
        private static void CreateLinksTable(SqlConnection sqlConnection, string tableName, string[] links, string RID)
        {
            List<string> cmds = new List<string>();
            cmds.Add(string.Format("CREATE TABLE {0} (link int, text varchar(8000))\r\n", tableName));
            for (int i = 0; i < links.Length; i++)
            {
                // Each link passes through LinkToSql first, so a non-numeric link throws here,
                // outside the try below, and reaches the caller's catch.
                string link = LinkToSql(links[i]);
                cmds.Add(string.Format("INSERT INTO {0} (link) VALUES ({1})\r\n", tableName, link));
                cmds.Add(string.Format("INSERT dbo.SYS_LINK (link, rid) VALUES ({0},'{1}')\r\n", link, RID));
            }
            try
            {
                SqlCommon.ExecuteScripts(sqlConnection, cmds.ToArray());
            }
            catch (Exception ex)
            {
                // A script failure is logged and this RID's SYS_LINK rows are deleted. The
                // exception is not rethrown, so GetSignatures goes on to GetSignInfo.
                Logger.Error("Ошибка при создании временной таблицы с линками документов. " + Utils.GetConnParams(sqlConnection.ConnectionString), ex);
                SqlHelper.ExecuteNonQuery(sqlConnection, System.Data.CommandType.Text, string.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", RID), sqlConnection.ConnectionTimeout);
            }
        }

        /// <summary>
        /// Устанавливаем набор сигнатур для документов с линками
        /// </summary>
        /// <param name="documentCode">код типа документа</param>
        /// <param name="links">линки</param>
        /// <param name="signatures">сигнатуры подписывания (порядок соответствует порядку линков)</param>
        /// <returns>В случае успехв - согласие, на с ошибкой</returns>
        public static SignDocumentResult SetSignatures(string connectionString, string documentCode, string[] links, string[] signatures)
        {
            // The connection is created only after signing succeeds, to read back the document
            // list. The finally block closes it if it is still open.
            SqlConnection sqlConnection = null;
            try
            {
                SignDocumentResult ret = new SignDocumentResult();
                Logger.Debug(string.Format("Установка ЭЦП. [Код документа: {0}, links: {1}]  {2}", documentCode, string.Join(",", links), Utils.GetConnParams(connectionString)));
                if ((links == null) || (links.Length == 0))
                {
                    Logger.Error("Не передано ни одного линка для подписания.");
                    ret.S = false;
                    ret.E = "0 документов для подписания";
                    return ret;
                }
                SqlParameter p1 = new SqlParameter("@cDocCode", SqlDbType.VarChar, 100);
                p1.Direction = ParameterDirection.Input;
                p1.Value = documentCode;
                XmlDocument doc = new XmlDocument();
                XmlElement rootLinks = doc.CreateElement("Links");
                // Builds <Links><Link Link="..." Signature="..."/>...</Links>, pairing links[i]
                // with signatures[i]. A signatures array shorter than links throws
                // IndexOutOfRangeException and ends in the catch.
                for (int i = 0; i < links.Length; i++)
                {
                    XmlElement link = doc.CreateElement("Link");
                    XmlAttribute atrLink = doc.CreateAttribute("Link");
                    atrLink.Value = links[i];
                    link.Attributes.Append(atrLink);
                    atrLink = doc.CreateAttribute("Signature");
                    atrLink.Value = signatures[i];
                    link.Attributes.Append(atrLink);
                    rootLinks.AppendChild(link);
                }
                doc.AppendChild(rootLinks);
                SqlParameter p2 = new SqlParameter("@xmlLinks", SqlDbType.Text);
                p2.Direction = ParameterDirection.Input;
                // The windows-1251 declaration is prepended as text, because the document has no
                // XmlDeclaration node and so its OuterXml carries none.
                p2.Value = doc.OuterXml.Insert(0, "<?xml version=\"1.0\" encoding=\"windows-1251\" ?>");
                SqlParameter p3 = new SqlParameter("@out", SqlDbType.VarChar, 100);
                p3.Direction = ParameterDirection.Output;
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_sign_DocsSign", Utils.ExtSqlCmdTimeout(connectionString), p1, p2, p3);
                // The result is preset to a failure with a structure message, so both early
                // returns below carry that message.
                ret.S = false;
                ret.E = "Датасет возвращенный хранимкой установки ЭЦП имеет не верную структуру.";
                if (ds.Tables.Count < 1)
                {
                    Logger.Error("Хранимка установки ЭЦП вернула DataSet.Table.Count < 1. " + Utils.GetConnParams(connectionString));
                    return ret;
                }
                // The protocol HTML is built from the procedure's DataSet. An empty protocol
                // counts as a failure even though the procedure ran.
                HTMLReportData inf = HTMLReport.GetHtmlCode(ds, connectionString);
                if (Misc.IsStringEmpty(inf.HTMLCode))
                {
                    Logger.Error("DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола. " + Utils.GetConnParams(connectionString));
                    return ret;
                }
                ret.S = true;
                ret.E = null;
                // H carries the compressed protocol. D is filled only when the document list could
                // be read back.
                ret.H = Misc.SerializeAndCompress(inf.HTMLCode);
                inf = null;
                sqlConnection = new SqlConnection(connectionString);
                DataSet documentElement = DocumentService.GetDocListData(sqlConnection, documentCode, links);
                sqlConnection.Close();
                if (documentElement != null)
                {
                    // Only the first table of the document list is packed.
                    ret.D = Misc.SerializeAndCompress(documentElement.Tables[0]);
                }
                Logger.Debug("Документ успешно подписан. " + Utils.GetConnParams(connectionString));
                return ret;
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка сохранения сигнатур подписывания. " + Utils.GetConnParams(connectionString), ex);
                SignDocumentResult ret = new SignDocumentResult();
                ret.S = false;
                //Описываем ошибку
                ret.E = ex.Message;
                return ret;
            }
            finally
            {
                if ((sqlConnection != null) && (sqlConnection.State == ConnectionState.Open))
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes signatures for the links of one object type and returns the compressed protocol.
        /// All the database steps go in one SQL batch.
        /// </summary>
        public static ServerQueryResult DeleteSignatures(string connectionString, string[] links, string objCode)
        {
            // The GUID is wrapped in quotes here, so rid is written into the SQL as a ready string
            // literal.
            string rid = string.Format("'{0}'", Guid.NewGuid());
            string clear_CMD = string.Format(" exec dbo.SYS_LINK_DELETE @RID={0}", rid);
            try
            {
                StringBuilder cmd = new StringBuilder("");
                foreach (var link in links)
                {
                    cmd.Append(string.Format(" insert dbo.SYS_LINK (link, rid) select {0}, {1} \r\n", LinkToSql(link), rid));
                }
                // The batch inserts each link under rid, runs DOC_SIGN_DELETE for that rid, then
                // clears the SYS_LINK rows. With no links, only the two procedure calls run.
                cmd.Append(string.Format(" exec dbo.DOC_SIGN_DELETE @RID={0},@ObjCode=@objCode\r\n {1}", rid, clear_CMD));
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, cmd.ToString(), Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@objCode", objCode));
                HTMLReportData inf = HTMLReport.GetHtmlCode(ds, connectionString);
                if (Misc.IsStringEmpty(inf.HTMLCode))
                {
                    Logger.Error(string.Format("DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола.");

                }
                return new ServerQueryResult(Misc.SerializeAndCompress(inf.HTMLCode), true, "", "");
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка удаления подписей. " + Utils.GetConnParams(connectionString), ex);
                // If the batch failed partway, SYS_LINK rows for rid may remain, so the clear
                // command is run again on its own.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, clear_CMD, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Looks up an object's code by its link, then reads the SQUERY_UNION_EDS_REQ_LEVEL value
        /// for that code through dbo.get_val and returns it as text.
        /// </summary>
        public static ServerQueryResult GetSignLevel(string connectionString, string oid)
        {
            // An empty oid is rejected before any database call.
            if (Misc.IsStringEmpty(oid))
            {
                return new ServerQueryResult(null, false, "", "Указан пустой oid");
            }
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, "select code from s_objects where link=@oid", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@oid", oid));
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "", "Объект не найден.");
                }
                var code = ds.Tables[0].Rows[0][0].ToString();
                if (Misc.IsStringEmpty(code))
                {
                    return new ServerQueryResult(null, false, "", "Возвращен пустой код объекта.");
                }
                ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, "select dbo.get_val(@code,'SQUERY_UNION_EDS_REQ_LEVEL',0)", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@code", code));
                // A DBNull value comes back as an empty string through ToString.
                return new ServerQueryResult(ds.Tables[0].Rows[0][0].ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения уровня подписывания. [{0}]{1}", oid, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Succeeds only when the current database user appears in the LEVEL{n}_USERS list of
        /// NASTR_ECP_LEVELS; level 2, for example, reads LEVEL2_USERS.
        /// </summary>
        public static ServerQueryResult CheckSignLevel(string connectionString, int level)
        {
            try
            {
                // The current user is found with user_id(suser_sname()). Because level is an int,
                // only its digits are formatted into the setting name.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("declare @nUid int set @nUid = user_id( suser_sname()) select * from s_users u inner join dbo.get_val_rec( 'NASTR_ECP_LEVELS', 'LEVEL{0}_USERS') L on L.record = u.uid where u.uid = @nUid", level), Utils.ExtSqlCmdTimeout(connectionString));
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "Недостаточный уровень ЭЦП пользователя.", "Недостаточный уровень ЭЦП пользователя.");
                }
                return new ServerQueryResult(true, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка проверки уровня подписывания текущего пользователя. [{0}]{1}", level, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult CheckRevocationList(string connectionString)
        {
            try
            {
                // Returns the CASE_VALUE of NASTR_EDS_CHK_REVOCATION_LIST for the current database
                // user as text, without interpreting it.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, System.Data.CommandType.Text, "declare @nUid int set @nUid = user_id( suser_sname()) exec get_val_1 'NASTR_EDS_CHK_REVOCATION_LIST', 'CASE_VALUE', @nUid", Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(ds.Tables[0].Rows[0][0].ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка проверки списка отозванных сертификатов. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        /// <summary>
        /// Stores an autonomous signature for a link: the signature count and certificate, the
        /// output file path, and a new ready_for_sending status row.
        /// </summary>
        public static ServerQueryResult SaveAutonomSign(string connectionString, string sigCount, string certStr, string link, string path)
        {
            try
            {
                //сохранения сертификата
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, "update rem1_app set orders=@sigCount,value=@certStr where link_up=@link and object=(select dbo.obj_id('DIGITAL_SIGNATURE'))", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@sigCount", sigCount), TextParameter("@certStr", certStr), TextParameter("@link", link));
                //сохранения файла
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, "update rem1_app set value=@path where link_up=@link and object=(select dbo.obj_id('REFERENCE_OUT_FILE_NAME'))", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@path", path), TextParameter("@link", link));
                //Проставление отметки файла вывода
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, "update rem1_app set value=@path where link_up=@link and object=(select dbo.obj_id('REFERENCE_OUT_FILE_NAME'))", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@path", path), TextParameter("@link", link));
                //смена статуса документа сообщения на ready_for_sending
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, "declare @remLink int select @remLink=link from s_note where code='ready_for_sending' and object=(select dbo.obj_id('SYS_STAT_EODDOCSTATUS')) insert rem1_sign(link_up,stat)values(@link, @remLink)", Utils.ExtSqlCmdTimeout(connectionString), TextParameter("@link", link));
                // Each statement runs as its own command with no shared transaction. An exception
                // partway therefore leaves the earlier updates applied and returns a failed
                // result.
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения подписей автономных документов. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }
}
