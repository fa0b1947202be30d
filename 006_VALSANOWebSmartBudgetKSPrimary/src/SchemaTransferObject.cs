using System;
using System.Data;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Транспортный объект для передачи схемы с сервера в кэш.
    /// </summary>
    [Serializable]
    public class SchemaTransferObject
    {
        #region Хранимые данные

        /// <summary>
        /// Dataset, содержащий значения объекта.
        /// Обязательные для задания поля:
        ///   - Значение представителя (для ссылочных полей); // isref = 1
        ///   - Значение таблицы; //isTableValue = 1
        /// </summary>
        public DataSet DocumentValues
        {
            // This has the same shape as ObjectSchema without ObjectAliases.
            get;
            set;
        }

        /// <summary>
        /// The DateTime correction in ObjectSerializer handles only ObjectSchema, DataSet and
        /// DataTable, so these sets are not reached through this type.
        /// </summary>
        public DataSet ObjectProperties
        {
            get;
            set;
        }

        public DataSet ObjectFields
        {
            get;
            set;
        }

        public DataSet SchemaTables
        {
            get;
            set;
        }
        #endregion   
    }
}
