namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Описание компоновки, полуение фолдера с пользовательскими объектами
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// получение фолдера с пользовательскими объектами
        /// </summary>
        /// <returns>Фолдер с объектами</returns>
        string GetObjFolder();

        /// <summary>
        /// Получение кода компоновки
        /// </summary>
        /// <returns>код компоновки</returns>
        string GetSaveCode();
    }
}
