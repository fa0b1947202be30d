namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, который ObjectManager хранит в кэше пользователя (и загружает: результат загрузки -
    /// в LoadResult)
    /// </summary>
    public interface IManagableObject : ILoadResult
    {
        /// <summary>
        /// Имя файла кэша объекта (без расширения)
        /// </summary>
        string GetSaveId();

        /// <summary>
        /// Восстанавливает объект по данным из кэша; null - данные не подошли
        /// </summary>
        object LoadCached(object data);

        /// <summary>
        /// Объект всегда загружается с сервиса, кэш читается только без соединения
        /// </summary>
        bool IsDownloadForced { get; }
    }
}
