using System;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Используется для получения даты работы из ядра
    /// </summary>
    public interface IDateProvider
    {
        /// <summary>
        /// Взять дату работы из ядра
        /// </summary>
        /// <returns>дата работы БД</returns>
        DateTime GetDate();
    }
}
