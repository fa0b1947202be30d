using System;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, который сам решает, сохранять ли его в кэше, и знает типы своих данных
    /// </summary>
    public interface ICacheable
    {
        /// <summary>
        /// Сохранять ли данные объекта в кэше
        /// </summary>
        bool IsCacheable { get; set; }

        /// <summary>
        /// Типы данных кэша; первый - тип корня файла
        /// </summary>
        Type[] GetSerializeTypes();
    }
}
