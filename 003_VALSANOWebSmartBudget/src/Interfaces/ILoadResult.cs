using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, который загружает ObjectManager: результат последней загрузки
    /// </summary>
    public interface ILoadResult
    {
        /// <summary>
        /// Результат загрузки (с сервиса или из кэша); заполняет ObjectManager
        /// </summary>
        ServerResult LoadResult { get; set; }
    }
}
