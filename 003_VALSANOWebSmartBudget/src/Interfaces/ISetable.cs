using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, который сохраняет свои данные через веб-сервис
    /// </summary>
    public interface ISetable
    {
        /// <summary>
        /// Сохраняет данные объекта на сервисе
        /// </summary>
        ServerResult SaveToWebService();
    }
}
