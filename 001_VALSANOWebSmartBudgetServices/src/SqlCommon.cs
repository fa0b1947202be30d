/*
 * Static helpers run SQL text against SQL Server through SqlHelper. Failures are logged and come
 * back as null, false or a failed ServerQueryResult rather than as exceptions; ExecuteScripts is
 * the exception and rethrows SqlException. Overloads that take a connection string open and close
 * their own connection, while overloads that take a SqlConnection use the caller's already opened
 * connection. The byte-array overloads unpack a command string with Misc.UnPackData and then hand
 * it to the string overloads. The property helpers build calls to get_val and set_val after
 * escaping quotes.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Общий функционал отнесен в отдельный класс
    /// </summary>
    public static class SqlCommon
    {
        ///<summary>
        /// Получить значение выборки                    
        ///</summary>
        public static string GetScalar(string connectionString, string strComm)
        {
            // Declared outside the try block so the catch block can still close it.
            SqlConnection sqlConnection = null;
            try
            {
                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();

                // The connection overload logs its own failures and returns null, so this catch
                // mainly sees failures from creating or opening the connection.
                string sql_result = GetScalar(sqlConnection, strComm);

                sqlConnection.Close();

                return sql_result;
            }
            catch (Exception ex)
            {
                // The connection is closed only if it reached the Open state, and the method then
                // returns null.
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    sqlConnection.Close();

                Logger.Error("Ошибка GetScalar " + Utils.GetConnParams(connectionString), ex);
            }
            return null;
        }
        ///<summary>
        /// Получить значение выборки
        ///</summary>
        public static string GetScalar(SqlConnection conn, string strComm)
        {
            object result = null;
            try
            {
                // The command timeout here is the connection's ConnectionTimeout, while every
                // other method in this class uses Utils.ExtSqlCmdTimeout.
                result = SqlHelper.ExecuteScalar(conn, CommandType.Text, strComm, conn.ConnectionTimeout);
            }
            catch (SqlException se)
            {
                // After a SqlException, result stays null and falls through to the null handling
                // below. Other exceptions return null straight away.
                Logger.Error(Utils.GetConnParams(conn.ConnectionString), se);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("{0} {1}", strComm, Utils.GetConnParams(conn.ConnectionString)), ex);

                return null;
            }

            // ExecuteScalar returns null when there are no rows. A SQL NULL arrives as
            // DBNull.Value instead, which skips these branches and becomes an empty string through
            // ToString.
            if (result == null)
            {
                Logger.Debug("При попытке получить значение с SQL сервера получена пустая строка.  " + Utils.GetConnParams(conn.ConnectionString));
                Logger.Debug(String.Format("{0} {1}", strComm, Utils.GetConnParams(conn.ConnectionString)));
            }
            if (result == null)
            {
                return null;
            }
            else
            {
                return result.ToString();
            }
        }
        /// <summary>
        /// Выполняет запрос ExecuteNonQuery
        /// </summary>
        /// <returns>результат выполнения запроса</returns>
        public static ServerQueryResult ExecNonQuery(SqlConnection sc, string command)
        {
            try
            {
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, command, Utils.ExtSqlCmdTimeout(sc.ConnectionString));

                // A successful non-query returns no payload.
                return new ServerQueryResult(null, true);
            }
            catch (SqlException se)
            {
                Logger.Error(Utils.GetConnParams(sc.ConnectionString), se);
                // On failure the third argument is an empty string and the fourth is the exception
                // message.
                return new ServerQueryResult(null, false, "", se.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}",
                    command, Utils.GetConnParams(sc.ConnectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult ExecNonQuery(string connectionString, string command)
        {
            try
            {
                // When Misc.IsStringEmpty reports an empty command, nothing is executed but
                // success is still returned.
                if (!Misc.IsStringEmpty(command))
                    SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, command, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, true);
            }
            catch (SqlException se)
            {
                Logger.Error(Utils.GetConnParams(connectionString), se);
                return new ServerQueryResult(null, false, "", se.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}",
                    command, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult ExecNonQuery(string connectionString, byte[] cmd)
        {
            string command = "";
            try
            {
                // If unpacking throws, command is still "", so the log line shows empty command
                // text.
                command = Misc.UnPackData<string>(cmd);
                // The called overload catches its own errors, so this catch only sees failures
                // from unpacking.
                return ExecNonQuery(connectionString, command);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}",
                    command, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult ExecutePackedDataSet(string connectionString, string commandText)
        {
             try
            {
                Logger.Debug(String.Format("Получение выборки [{0}], [{1}]",
                    Utils.GetConnParams(connectionString), commandText));

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    commandText, Utils.ExtSqlCmdTimeout(connectionString));

                // This turns a null DataSet into an ordinary exception, which the general catch
                // below reports as a failed result.
                if (ds == null) throw new Exception("Не инициализирован dataSet, полученный от сервера");

                Logger.Debug("Упаковываем выборку.  " + Utils.GetConnParams(connectionString));

                try
                {
                    // The return value is discarded and any exception is swallowed, so a failure
                    // here never stops the data from being returned.
                    HTMLReport.GetHtmlCode(ds, connectionString);
                }
                catch (Exception)
                {
                }

                // The DataSet is serialized and compressed into the result's payload.
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (SqlException se)
            {
                Logger.Error(String.Format("SqlException [{0}], [{1}]", Utils.GetConnParams(connectionString),
                    commandText), se);
                return new ServerQueryResult(null, false, "", se.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка при упаковке выборки [{0}], [{1}]",
                    Utils.GetConnParams(connectionString), commandText), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult ExecutePackedDataSet(string connectionString, byte[] cmd)
        {
            string command = "";
            try
            {
                // As in the ExecNonQuery byte-array overload, a failure here leaves command empty
                // in the log, and errors from the inner call are already handled there.
                command = Misc.UnPackData<string>(cmd);
                return ExecutePackedDataSet(connectionString, command);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}",
                    command, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получить значение свойства объекта пользователя
        /// </summary>
        public static string GetUserObjectPropertyValue(string connectionString, string aObject, string objectField)
        {
            // A null argument becomes an empty string, and single quotes are doubled so the values
            // stay inside their SQL literals. For example, a'b becomes 'a''b'.
            string queryText = string.Format("select dbo.get_val('{0}','{1}', 0)", (aObject ?? "").Replace("'", "''"), (objectField ?? "").Replace("'", "''"));
            try
            {
                object result = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, queryText, Utils.ExtSqlCmdTimeout(connectionString));
                // A SQL NULL comes back as DBNull.Value and turns into an empty string, not null.
                return result == null ? null : result.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), queryText), ex);
                return null;
            }
        }

        /// <summary>
        /// Установить значение свойства объекта пользователя
        /// </summary>
        public static bool SetObjectPropertyValue(string connectionString, string aObject, string objectField, string fieldValue)
        {
            // fieldValue is not null-coalesced, and this line sits outside the try block, so a
            // null fieldValue throws to the caller instead of returning false.
            string queryText = string.Format("set_val '{0}', '{1}', 0, '{2}'", (aObject ?? "").Replace("'", "''"), (objectField ?? "").Replace("'", "''"), fieldValue.Replace("'", "''"));
            try
            {
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, queryText, Utils.ExtSqlCmdTimeout(connectionString));
                return true;
            }
            catch (SqlException se)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), queryText), se);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), queryText), ex);
            }

            // This is reached only after one of the catch blocks has logged the failure.
            return false;
        }

        /// <summary>
        /// Выполнить группу скриптов
        /// </summary>
        public static bool ExecuteScripts(SqlConnection sqlConnection, string[] scripts)
        {
            try
            {
                // Scripts run in array order on the caller's connection. The first failure ends
                // the loop, so the scripts after it never run.
                for (int i = 0; i < scripts.Length; i++)
                {
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, scripts[i], Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString));
                }
                return true;
            }
            catch (SqlException se)
            {
                Logger.Error("Ошибка при выполнении группы SQL команд. " + Utils.GetConnParams(sqlConnection.ConnectionString), se);
                // Only SqlException is logged here, and it is rethrown with its original stack
                // trace. Other exception types propagate without being logged.
                throw;
            }
        }

        /// <summary>
        /// Cобрать сообщения об ошибке из SqlException
        /// </summary>
        public static string DetailedSqlExceptionMessage(SqlException ex)
        {
            if (ex == null) throw new ArgumentNullException("ex", "Передано не инициализированное значение SqlException");
            StringBuilder sb = new StringBuilder();
            // Each SqlError adds one bracketed entry, and entries are joined with no separator.
            // For two errors the result looks like "[Message: a, Procedure: p, LineNumber:
            // 3][Message: b, Procedure: q, LineNumber: 7]".
            for (int i = 0; i < ex.Errors.Count; i++)
            {
                SqlError err = ex.Errors[i];
                sb.AppendFormat("[Message: {0}, Procedure: {1}, LineNumber: {2}]", err.Message, err.Procedure, err.LineNumber);
            }
            return sb.ToString();
        }
    }
}
