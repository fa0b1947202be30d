using System;
using System.Collections.Generic;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Функции полей документа (описания ControlDictMethod): справочники, из которых выбираются
    /// значения полей
    /// </summary>
    public class MacroProcessor : IDictionaryContainer
    {
        private readonly IDocBase m_document;

        /// <summary>
        /// Функции полей документа document
        /// </summary>
        public MacroProcessor(IDocBase document)
        {
            m_document = document;
        }

        /// <summary>
        /// Параметры вызова всех справочников полей схемы
        /// </summary>
        public static DictionaryCallParametres[] GetCallParams(DocumentSchema schema)
        {
            List<DictionaryCallParametres> result = new List<DictionaryCallParametres>();
            if (schema == null || schema.ControlsList == null)
                return result.ToArray();
            foreach (ColumnDescription column in schema.ControlsList)
            {
                DictionaryCallParametres callParams = DictionaryCallParametres.Parse(column.ControlDictMethod);
                if (callParams != null)
                    result.Add(callParams);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Описание поля документа по координате (поле значения или ключа); null - нет
        /// </summary>
        public ColumnDescription GetColumn(IDataCoordinates coord)
        {
            if (coord == null || m_document == null)
                return null;
            foreach (ColumnDescription column in m_document.Schema.ControlsList)
            {
                if (!column.Alias.Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase))
                    continue;
                if (column.FieldData.Equals(coord.Field, StringComparison.InvariantCultureIgnoreCase) ||
                    (!Misc.IsStringEmpty(column.FieldKey) && column.FieldKey.Equals(coord.Field, StringComparison.InvariantCultureIgnoreCase)))
                    return column;
            }
            return null;
        }

        /// <summary>
        /// Справочник, из которого выбирается значение поля coord; null - у поля нет справочника
        /// </summary>
        public IDictionary GetDictionary(IDataCoordinates coord)
        {
            ColumnDescription column = GetColumn(coord);
            if (column == null)
                return null;
            DictionaryCallParametres callParams = DictionaryCallParametres.Parse(column.ControlDictMethod);
            if (callParams == null)
                return null;
            // Связанные поля условия отбора берутся из документа в момент вызова
            if (callParams.ConditionClient != null && !Misc.IsStringEmpty(callParams.ConditionClient.Rel))
                callParams.ConditionClient = new ParamRecord(callParams.ConditionClient.Name, callParams.ConditionClient.GetValue(m_document), "");
            callParams.Value = m_document.GetText(new MultiRowCoord(coord.Alias, column.FieldData, coord.GetRowNum()));
            return Dictionary.PrepareDictionary(new MultiRowCoord(coord.Alias, column.FieldData, coord.GetRowNum()), callParams);
        }
    }
}
