using System.Collections.Generic;
using System.Data;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Схема документа: то, что знают о ней список документов, документ и формы
    /// </summary>
    public interface IDocumentSchema
    {
        /// <summary>
        /// Код объекта
        /// </summary>
        string ObjectCode { get; }
        /// <summary>
        /// Наименование объекта
        /// </summary>
        string ObjectName { get; }
        /// <summary>
        /// Линк объекта
        /// </summary>
        string ObjectLink { get; }
        /// <summary>
        /// Колонка списка документов, в которой линк документа
        /// </summary>
        string CloseCode { get; }
        /// <summary>
        /// Запрос удаления документов
        /// </summary>
        string RemoveObjectMethodSQL { get; }
        /// <summary>
        /// Имя таблицы значений по ее номеру
        /// </summary>
        string ResolveAlias(string aliasNumber);
        /// <summary>
        /// Поля карточки
        /// </summary>
        ColumnDescription[] ControlsList { get; }
        /// <summary>
        /// Колонки списка документов
        /// </summary>
        IEnumerable<ColumnDescription> DocListColumns { get; }
        /// <summary>
        /// Порядок колонок списка
        /// </summary>
        GridSettings GridSettings { get; }
        /// <summary>
        /// Описания колонок таблиц значений
        /// </summary>
        TableSchemaCollection TableSchemas { get; }
        /// <summary>
        /// Пустые таблицы значений документа
        /// </summary>
        DataSet DocumentValues { get; }
        /// <summary>
        /// Таблицы документа и их номера
        /// </summary>
        RelationCollection Relations { get; }
    }
}
