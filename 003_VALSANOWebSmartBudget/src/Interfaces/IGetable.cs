using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, который загружается с веб-сервиса
    /// </summary>
    public interface IGetable
    {
        /// <summary>
        /// Загружает данные объекта с сервиса. Успешный результат несет в D данные для кэша.
        /// </summary>
        ServerResult GetFromWebService(KSSmartService service);
    }
}
