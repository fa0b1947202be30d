using System;

namespace VALSANO.Web.SmartBudget.Common
{
    /// <summary>
    /// Состояние (операция) элемента дерева менеджера кэша. Разрешенные и видимые в меню
    /// операции элемента - комбинация флагов; отметка элемента - одна операция.
    /// </summary>
    [Flags]
    public enum NodeState
    {
        /// <summary>
        /// Операция не выбрана
        /// </summary>
        None = 0,
        /// <summary>
        /// Удалить
        /// </summary>
        Delete = 1,
        /// <summary>
        /// Выгрузить в пакет
        /// </summary>
        Unload = 2,
        /// <summary>
        /// Обновить с сервера
        /// </summary>
        Update = 4,
        /// <summary>
        /// Открыть на редактирование
        /// </summary>
        Edit = 8,
        /// <summary>
        /// Основные операции: удалить, выгрузить
        /// </summary>
        Base = Delete | Unload,
        /// <summary>
        /// Все операции, кроме редактирования
        /// </summary>
        AllNotEdit = Delete | Unload | Update
    }
}
