// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (the Data Access Application Block), which no
// package registry serves. It holds only the overloads the web service (001) calls: each takes the command
// timeout in seconds before the parameters. The work is done over System.Data.SqlClient: a connection string
// opens a connection of its own that is closed afterwards; a given connection is opened when it is closed and
// is then closed again, an open one is left open.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    /// <summary>
    /// Выполнение команд SQL Server: набор данных, число строк, скалярное значение
    /// </summary>
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        #region ExecuteDataset

        /// <summary>
        /// Выполнить команду и вернуть все наборы строк
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="commandType">тип команды</param>
        /// <param name="commandText">текст команды или имя процедуры</param>
        /// <param name="commandTimeout">таймаут команды, секунд</param>
        /// <param name="commandParameters">параметры команды</param>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteDataset(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        /// <summary>
        /// Выполнить команду на подключении и вернуть все наборы строк
        /// </summary>
        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            bool mustClose;
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters, out mustClose))
            {
                try
                {
                    DataSet ds = new DataSet();
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                        adapter.Fill(ds);
                    command.Parameters.Clear();
                    return ds;
                }
                finally
                {
                    if (mustClose)
                        connection.Close();
                }
            }
        }

        #endregion

        #region ExecuteNonQuery

        /// <summary>
        /// Выполнить команду и вернуть число затронутых строк
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteNonQuery(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        /// <summary>
        /// Выполнить команду на подключении и вернуть число затронутых строк
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            bool mustClose;
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters, out mustClose))
            {
                try
                {
                    int result = command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    return result;
                }
                finally
                {
                    if (mustClose)
                        connection.Close();
                }
            }
        }

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// Выполнить команду и вернуть первое поле первой строки
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteScalar(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        /// <summary>
        /// Выполнить команду на подключении и вернуть первое поле первой строки
        /// </summary>
        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            bool mustClose;
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters, out mustClose))
            {
                try
                {
                    object result = command.ExecuteScalar();
                    command.Parameters.Clear();
                    return result;
                }
                finally
                {
                    if (mustClose)
                        connection.Close();
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Создать команду на подключении (открыть его, если закрыто) и присоединить параметры
        /// </summary>
        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, SqlParameter[] commandParameters, out bool mustClose)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            if (string.IsNullOrEmpty(commandText))
                throw new ArgumentNullException("commandText");

            mustClose = false;
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
                mustClose = true;
            }

            SqlCommand command = new SqlCommand(commandText, connection);
            command.CommandType = commandType;
            command.CommandTimeout = commandTimeout;
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p == null)
                        continue;
                    // Входной параметр без значения уходит как NULL
                    if ((p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput) && p.Value == null)
                        p.Value = DBNull.Value;
                    command.Parameters.Add(p);
                }
            }
            return command;
        }

        #endregion
    }
}
