using System.Data;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Описывает значение объекта. Состоит из Dataset'ов, описывающих характеристти объекта
    /// </summary>
    [System.Serializable]
    public class ObjectSchema
    {
        
        #region Хранимые данные

        /// <summary>
        /// Dataset, содержащий свойства объекта
        /// </summary>
        public DataSet ObjectProperties
        {
            // Every DataSet here is serialized as XML, and ObjectSerializer resets the mode of its
            // DateTime columns before writing.
            get;
            set;
        }

        /// <summary>
        /// Dataset, содержащий поля объекта
        /// </summary>
        public DataSet ObjectFields
        {
            get;
            set;
        }

        /// <summary>
        /// Dataset, содержащий псевдонимы объекта
        /// </summary>
        public DataSet ObjectAliases
        {
            get;
            set;
        }

        /// <summary>
        /// Dataset, содержащий значения объекта.
        /// Обязательные для задания поля:
        ///   - Значение представителя (для ссылочных полей); // isref = 1
        ///   - Значение таблицы; //isTableValue = 1
        /// </summary>
        public DataSet DocumentValues
        {
            get;
            set;
        }

        /// <summary>
        /// Экземпляр схемы
        /// </summary>
        public DataSet SchemaTables
        {
            // SchemaTables is not reached by the DateTime correction in ObjectSerializer, unlike
            // the other four sets.
            get;
            set;
        }
        #endregion
    }
}
