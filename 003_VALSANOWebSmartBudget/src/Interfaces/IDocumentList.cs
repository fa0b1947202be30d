namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Список документов: загрузка и кэш, отметка документов, локальные документы
    /// </summary>
    public interface IDocumentList : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        /// <summary>
        /// Схема документов списка
        /// </summary>
        IDocumentSchema Schema { get; }
        /// <summary>
        /// Отмечает (снимает отметку) все документы
        /// </summary>
        void SetAllChecks(bool state);
        /// <summary>
        /// Инвертирует отметку документов
        /// </summary>
        void InverseSelection();
        /// <summary>
        /// Отмечает документы от начала списка до текущего
        /// </summary>
        void CheckFromStartTillCurrent();
        /// <summary>
        /// Отмечает документы от текущего до конца списка
        /// </summary>
        void CheckFromCurrenttTillEnd();
        /// <summary>
        /// Отмечает документы между отмеченным и текущим
        /// </summary>
        void CheckBeetweenSelected();
        /// <summary>
        /// Добавляет локально сохраненный документ в список
        /// </summary>
        void AddLocalDocument(IDocument doc);
    }
}
