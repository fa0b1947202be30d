namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Identifies a data cell by alias plus field; only Field can be reassigned in place.
    /// </summary>
    public interface IDataCoordinates
    {
        string Alias { get; }
        string Field { get; set; }
        bool IsEmpty();
        /// <summary>
        /// Номер строки таблицы (у одиночной координаты - 0)
        /// </summary>
        int GetRowNum();
        /// <summary>
        /// Создание новых коорлинат
        /// </summary>
        /// <param name="newAlias">Новый псевдоним</param>
        /// <param name="newField">Новое имя поля</param>
        /// <returns>IDataCoordinates</returns>
        IDataCoordinates SmartCopy(string newAlias, string newField);
    }
}
