namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Значения документа по координатам (таблица, поле, строка)
    /// </summary>
    public interface IDocBase
    {
        /// <summary>
        /// Схема документа
        /// </summary>
        IDocumentSchema Schema { get; }
        /// <summary>
        /// Значение текстом ("" - нет значения)
        /// </summary>
        string GetText(IDataCoordinates coord);
        /// <summary>
        /// Значение (null - нет значения)
        /// </summary>
        object GetValue(IDataCoordinates coord);
        /// <summary>
        /// Записывает значение
        /// </summary>
        void SetValue(IDataCoordinates coord, object value);
        /// <summary>
        /// Есть ли поле в документе
        /// </summary>
        bool HasColumn(IDataCoordinates coord);
        /// <summary>
        /// Число строк таблицы значений
        /// </summary>
        int GetRowCount(string alias);
    }
}
