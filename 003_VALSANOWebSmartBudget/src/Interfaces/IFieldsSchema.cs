namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IFieldsSchema
    {
        /// <summary>
        /// Вычисляет максимально возможную длинну значения
        /// </summary>
        /// <param name="field">Имя поля</param>
        /// <returns>максимальная длина для данного поля</returns>
        int GetMaxLength(string field);
    }
}
