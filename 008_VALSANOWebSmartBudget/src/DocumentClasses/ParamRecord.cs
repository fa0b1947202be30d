using System;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Параметр функции выбора из справочника (элемент Param описания ControlDictMethod): имя,
    /// значение и связь (Rel) - поля документа ("1.CORR2, 1.ACCOUNT2"), значения которых
    /// подставляются в значение на места {0}, {1} ...
    /// </summary>
    public class ParamRecord
    {
        public ParamRecord(string name, string value, string rel)
        {
            Name = name ?? "";
            Value = value ?? "";
            Rel = rel ?? "";
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Значение
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Поля документа, значения которых подставляются в значение
        /// </summary>
        public string Rel { get; private set; }

        /// <summary>
        /// Значение с подставленными значениями связанных полей документа document
        /// </summary>
        public string GetValue(IDocBase document)
        {
            if (Misc.IsStringEmpty(Rel) || document == null)
                return Value;
            string[] fields = Rel.Split(',');
            object[] values = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                string[] parts = fields[i].Trim().Split('.');
                string table = parts.Length > 1 ? document.Schema.ResolveAlias(parts[0]) : document.Schema.ResolveAlias("1");
                string field = parts[parts.Length - 1];
                values[i] = document.GetText(new DataCoordinates(table, field)).Replace("'", "''");
            }
            return String.Format(Value, values);
        }
    }
}
