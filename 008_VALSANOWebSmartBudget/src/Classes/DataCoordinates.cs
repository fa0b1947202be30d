using System;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Координата значения документа: таблица (имя таблицы значений) и поле; строка - первая.
    /// </summary>
    public class DataCoordinates : IDataCoordinates
    {
        #region Поля

        private readonly string m_alias;
        private string m_field;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Координата поля field таблицы alias
        /// </summary>
        /// <param name="alias">имя таблицы значений документа</param>
        /// <param name="field">поле</param>
        public DataCoordinates(string alias, string field)
        {
            m_alias = alias ?? "";
            m_field = field ?? "";
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Пустая координата (нет активного значения)
        /// </summary>
        public static IDataCoordinates Empty
        {
            get { return new DataCoordinates("", ""); }
        }

        /// <summary>
        /// Таблица значений
        /// </summary>
        public string Alias
        {
            get { return m_alias; }
        }

        /// <summary>
        /// Поле
        /// </summary>
        public string Field
        {
            get { return m_field; }
            set { m_field = value ?? ""; }
        }

        #endregion

        #region IDataCoordinates

        /// <summary>
        /// Координата пуста, если не задана таблица
        /// </summary>
        public virtual bool IsEmpty()
        {
            return Misc.IsStringEmpty(m_alias);
        }

        /// <summary>
        /// Номер строки: у одиночной координаты - первая строка
        /// </summary>
        public virtual int GetRowNum()
        {
            return 0;
        }

        /// <summary>
        /// Новая координата той же строки
        /// </summary>
        public virtual IDataCoordinates SmartCopy(string newAlias, string newField)
        {
            return new DataCoordinates(newAlias, newField);
        }

        #endregion

        public override string ToString()
        {
            return String.Format("{0}.{1}", m_alias, m_field);
        }
    }

    /// <summary>
    /// Координата значения в многострочной таблице документа: таблица, поле и номер строки
    /// </summary>
    public class MultiRowCoord : DataCoordinates
    {
        /// <summary>
        /// Координата поля первой строки
        /// </summary>
        public MultiRowCoord(string alias, string field)
            : this(alias, field, 0)
        {
        }

        /// <summary>
        /// Координата поля строки rowNum
        /// </summary>
        public MultiRowCoord(string alias, string field, int rowNum)
            : base(alias, field)
        {
            RowNum = rowNum;
        }

        /// <summary>
        /// Номер строки (с нуля)
        /// </summary>
        public int RowNum { get; set; }

        /// <summary>
        /// Пуста, если не задана таблица или строки нет
        /// </summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() || RowNum < 0;
        }

        public override int GetRowNum()
        {
            return RowNum;
        }

        public override IDataCoordinates SmartCopy(string newAlias, string newField)
        {
            return new MultiRowCoord(newAlias, newField, RowNum);
        }

        public override string ToString()
        {
            return String.Format("{0}[{1}]", base.ToString(), RowNum);
        }
    }
}
