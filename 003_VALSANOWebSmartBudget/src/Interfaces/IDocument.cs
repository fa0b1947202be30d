using System.Data;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Документ: значения, строки таблиц, сохранение
    /// </summary>
    public interface IDocument : IDocBase, IMultiRow
    {
        /// <summary>
        /// Линк документа (0 - новый, отрицательный - локальный)
        /// </summary>
        string Link { get; }
        /// <summary>
        /// Сохраняет документ локально. false - не сохранен.
        /// </summary>
        bool SaveToLocal();
        /// <summary>
        /// Добавляет (обновляет) документ в списке документов
        /// </summary>
        void AddToList();
        /// <summary>
        /// Копия таблицы значений
        /// </summary>
        DataTable GetDataTableCopy(string alias);
        /// <summary>
        /// Удаляет все строки таблицы значений
        /// </summary>
        bool ClearRows(string alias);
    }
}
