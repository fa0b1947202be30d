namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Расширенный интерфейс заглушки для возможности reflection'а
    /// </summary>
    public interface IBudgetClassification
    {
        /// <summary>
        /// Вычисление значения связанных с классификатором полей
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="calledRow"></param>
        /// <returns></returns>
        string GetRelationFieldValue(string fieldName, System.Data.DataRow calledRow);
    }
}
