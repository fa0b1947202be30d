using System;
using System.Collections.ObjectModel;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Таблица значений документа и номер, под которым на нее ссылаются ("1.NUM" - поле NUM таблицы
    /// с номером 1)
    /// </summary>
    public class Relation
    {
        /// <summary>
        /// Описание таблицы документа
        /// </summary>
        /// <param name="tableName">имя таблицы значений</param>
        /// <param name="levels">0 - одна строка на документ, больше - много строк</param>
        /// <param name="childField">поле связи строк таблицы с документом</param>
        /// <param name="alias">номер таблицы</param>
        public Relation(string tableName, int levels, string childField, string alias)
        {
            TableName = tableName ?? "";
            Levels = levels;
            ChildField = childField ?? "";
            Alias = alias ?? "";
        }

        /// <summary>
        /// Имя таблицы значений
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// 0 - одна строка на документ, больше - много строк
        /// </summary>
        public int Levels { get; private set; }

        /// <summary>
        /// Поле связи строк таблицы с документом
        /// </summary>
        public string ChildField { get; private set; }

        /// <summary>
        /// Номер таблицы
        /// </summary>
        public string Alias { get; private set; }

        /// <summary>
        /// Таблица с многими строками
        /// </summary>
        public bool IsMultiRow
        {
            get { return Levels > 0; }
        }
    }

    /// <summary>
    /// Таблицы документа по именам таблиц (без учета регистра)
    /// </summary>
    public class RelationCollection : KeyedCollection<string, Relation>
    {
        public RelationCollection()
            : base(StringComparer.InvariantCultureIgnoreCase)
        {
        }

        protected override string GetKeyForItem(Relation item)
        {
            return item.TableName;
        }

        /// <summary>
        /// Таблица по номеру; null - нет
        /// </summary>
        public Relation FindByAlias(string alias)
        {
            foreach (Relation relation in this)
            {
                if (relation.Alias.Equals(alias, StringComparison.InvariantCultureIgnoreCase))
                    return relation;
            }
            return null;
        }
    }
}
