using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Класс описывающий схему таблицы.
    /// </summary>
    public class TableSchema
    {
        /// <summary>
        /// Словарь типов полей таблицы
        /// </summary>
        private readonly Dictionary<string, TypeContainer> m_columnTypes = new Dictionary<string, TypeContainer>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Возвращает Словарь типов полей таблицы
        /// </summary>
        public Dictionary<string, TypeContainer> ColumnTypes
        {
            // The dictionary itself is returned, so callers can change the columns that the create
            // script is built from.
            get { return m_columnTypes; }
        }

        /// <summary>
        /// Имя таблицы.
        /// </summary>
        private readonly string m_tableName;

        /// <summary>
        /// Возращает имя таблицы.
        /// </summary>
        public string TableName
        {
            get { return m_tableName; }
        }

        /// <summary>
        /// Возвращает Sql скрипт создающий схему таблицы.
        /// </summary>
        public string SqlScriptCreate
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                // The leading # makes a session-local temporary table in SQL Server.
                stringBuilder.AppendFormat("CREATE TABLE #{0} (", TableName);
                // Columns appear in dictionary enumeration order, which is not guaranteed to match
                // the schema order.
                foreach (string keyName in m_columnTypes.Keys)
                {
                    string type = m_columnTypes[keyName].ToString();
                    stringBuilder.AppendFormat("[{0}] {1},", keyName, type);
                }
                // Removes only the trailing comma; a schema with no columns gives "CREATE TABLE
                // #name ()", which the server rejects.
                return String.Format("{0})", stringBuilder.ToString().TrimEnd(new[] {','}));
            }
        }

        /// <summary>
        /// Конструктор класса сбрасывающего схему таблицы.
        /// </summary>
        /// <param name="schemaTable">Таблица на основе схемы которой необходимо создать данный объект.</param>
        public TableSchema(DataTable schemaTable)
        {
            if (schemaTable == null)
            {
                ClientLogger.Error("Не инициализирована таблица схема schemaTable = null");
                throw new ArgumentNullException("schemaTable", "Не инициализирована таблица.");
                    
            }

            // The table name is used as it stands inside the script, with no brackets around it.
            m_tableName = schemaTable.TableName;

            foreach (DataRow row in schemaTable.Rows)
            {
                // Names are lowercased, and the dictionary ignores case as well, so a duplicate
                // column name differing only in case throws on Add.
                string colname = row["ColumnName"].ToString().ToLower();
                // Expects a schema table from a SQL Server reader, where ProviderType holds a
                // SqlDbType value and ColumnSize an int; any other cell type throws
                // InvalidCastException.
                SqlDbType type = (SqlDbType)row["ProviderType"];
                int size = (int)row["ColumnSize"];
                int precision = -1;
                int scale = -1;
                if (type == SqlDbType.Decimal
                    && schemaTable.Columns.Contains("NumericPrecision") && schemaTable.Columns.Contains("NumericScale")
                    && !(row["NumericPrecision"] is DBNull) && !(row["NumericScale"] is DBNull))
                {
                    precision = Convert.ToInt32(row["NumericPrecision"]);
                    scale = Convert.ToInt32(row["NumericScale"]);
                }
                m_columnTypes.Add(colname, new TypeContainer(type, size, precision, scale));
            }
        }

        /// <summary>
        /// Получить необходимый тип данных.
        /// </summary>
        public TypeContainer this[string columnName]
        {
            get
            {
                if (!m_columnTypes.ContainsKey(columnName))
                {
                    // Throws a message that names the table instead of the bare dictionary
                    // exception.
                    throw new KeyNotFoundException(String.Format("Колонка {0} не найдена в списке колонок схемы таблицы {1}", columnName, TableName));
                }

                return m_columnTypes[columnName];
            }
        }

        /// <summary>
        /// Проверяет есть ли колонка с таким именем в списке колонок.
        /// </summary>
        /// <param name="columnName">Имя колонки</param>
        /// <returns>True - колонка в списке колонок, false - колонка отстутствует в списке колонок.</returns>
        public bool Contains(string columnName)
        {
            return m_columnTypes.ContainsKey(columnName);
        }
    }
    
    /// <summary>
    /// Класс описывающий тип и размер данных.
    /// </summary>
    public class TypeContainer
    {
        /// <summary>
        /// Built once in the constructor, since type and size never change afterwards.
        /// </summary>
        readonly string m_resultString;

        readonly SqlDbType m_type;

        /// <summary>
        /// Возвращает тип данных.
        /// </summary>
        public SqlDbType Type { get { return m_type; } }

        readonly int m_columnSize;

        /// <summary>
        /// Возвращает размер данных.
        /// </summary>
        public int ColumnSize { get { return m_columnSize; } }

        readonly int m_precision;

        readonly int m_scale;

        /// <summary>
        /// Конустрктор класса.
        /// </summary>
        /// <param name="type">Тип данных</param>
        /// <param name="size">Размер данных.</param>
        public TypeContainer(SqlDbType type, int size) : this(type, size, -1, -1)
        {
        }

        /// <summary>
        /// Конустрктор класса.
        /// </summary>
        /// <param name="type">Тип данных</param>
        /// <param name="size">Размер данных.</param>
        /// <param name="precision">Точность (-1, если неизвестна).</param>
        /// <param name="scale">Масштаб (-1, если неизвестен).</param>
        public TypeContainer(SqlDbType type, int size, int precision, int scale)
        {
            m_type = type;
            m_columnSize = size;
            m_precision = precision;
            m_scale = scale;
            m_resultString = MakeString();
        }

        /// <summary>
        /// Создает строку для Sql запроса.
        /// </summary>
        /// <returns>Sql запрос.</returns>
        private string MakeString()
        {
            if (Type == SqlDbType.VarChar || Type == SqlDbType.Char
                || Type == SqlDbType.NVarChar || Type == SqlDbType.NChar
                || Type == SqlDbType.VarBinary || Type == SqlDbType.Binary)
            {
                // Example: VarChar with size 50 gives "VarChar(50)".
                if (ColumnSize == int.MaxValue)
                {
                    return String.Format("{0}(max)", Type);
                }
                return String.Format("{0}({1})", Type, ColumnSize);
            }
            if (Type == SqlDbType.Decimal)
            {
                if (m_precision > 0 && m_scale >= 0)
                {
                    return String.Format("{0}({1},{2})", Type, m_precision, m_scale);
                }
                // Without known precision the scale is 2 and ColumnSize serves as the precision; Decimal with size
                // 18 gives "Decimal(18,2)".
                return String.Format("{0}({1},2)", Type, ColumnSize);
            }
            // Every other type is written without a length.
            return Type.ToString();
        }

        /// <summary>
        /// Возвращает sql запрос.
        /// </summary>
        /// <returns>Sql запрос.</returns>
        public override string ToString()
        {
            return m_resultString;
        }

    }


    /// <summary>
    /// Коллекция схем таблиц.
    /// </summary>
    public class TableSchemaCollection : IEnumerable
    {
        /// <summary>
        /// Кол-во таблиц в коллекции.
        /// </summary>
        public int Count { get { return m_tableSchemas.Count; } }

        /// <summary>
        /// Возвращает SQl скрипт для создания таблиц из коллекции.
        /// </summary>
        public string SqlScriptCreate
        {
            get 
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Enumerates through TableSchemaEnumerator, so the order of the scripts follows
                // that enumerator.
                foreach (TableSchema tableSchema in this)
                {
                    // One CREATE statement per line, with no batch separators between them.
                    stringBuilder.AppendLine(tableSchema.SqlScriptCreate);
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Список таблиц.
        /// </summary>
        readonly Dictionary<string, TableSchema> m_tableSchemas = new Dictionary<string, TableSchema>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Конструктор класса сбрасывающего схемы таблиц
        /// </summary>
        /// <param name="schemaDataSet">Датасет с таблицами на основе схемы которой необходимо создать оюъекты .</param>
        public TableSchemaCollection(DataSet schemaDataSet)
        {
            if (schemaDataSet == null)
            {
                ClientLogger.Error("Датасет с таблицами схемами schemaDataSet == null");
                throw new ArgumentNullException("schemaDataSet", "Не инициализирован датасет схем.");
            }

            foreach (DataTable table in schemaDataSet.Tables)
            {
                TableSchema tableSchema = new TableSchema(table);
                // Table names are compared ignoring case, so two tables with names differing only
                // in case throw here.
                m_tableSchemas.Add(table.TableName, tableSchema);
            }
        }

        /// <summary>
        /// Проверяет есть ли такая таблиц в списке таблиц.
        /// </summary>
        /// <param name="tableName">Имя таблицы.</param>
        /// <returns>True - таблица в списке таблиц, false - таблица отстутствует в списке таблиц.</returns>
        public bool Contains(string tableName)
        {
            return m_tableSchemas.ContainsKey(tableName);
        }
        
        /// <summary>
        /// Возвращает схему таблицы по имени.
        /// </summary>
        public TableSchema this[string tableName]
        {
            get
            {
                if (!m_tableSchemas.ContainsKey(tableName))
                {
                    throw new KeyNotFoundException(String.Format("Таблица {0} не найдена в списке таблиц.", tableName));
                }

                return m_tableSchemas[tableName];
            }
        }

        /// <summary>
        /// Возвращет перечислитель для коллекции.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return new TableSchemaEnumerator(m_tableSchemas);
        }
    }
}
