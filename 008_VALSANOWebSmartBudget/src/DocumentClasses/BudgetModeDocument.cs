/*
 * Provides a document that can prefill its budget account fields from dictionaries. FillDocument
 * finds the column "column_doc_budg_account", filters its dictionary by BACCOUNT, writes the first
 * value into the data field and the raw account into the key field. If a correspondent is given,
 * it then finds "column_doc_budg_ccorr", filters that dictionary by LINK and copies each value to
 * the coordinates built from its columns. Empty input, a missing column or key field, a null
 * dictionary or a failed Prepare all end the method quietly.
 */
using System;
using System.Collections.Generic;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс документа-спецификации
    /// </summary>
    class BudgetModeDocument : Document
    {
        #region Constructors

        /// <summary>
        /// Создание экземпляра BudgetModeDocument по параметрам.
        /// </summary>
        public BudgetModeDocument(IDocumentSchema schema, string link, IDocumentList documentsList)
            : base(schema, link, documentsList)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The fill can stop partway. If the correspondent step stops early, the account values
        /// already written stay in the document.
        /// </summary>
        public void FillDocument(string baccount, string bcorr)
        {
            if (Misc.IsStringEmpty(baccount))
            {
                return;
            }
            ColumnDescription valueOwnerDesc = null;
            foreach (ColumnDescription colDesc in this.Schema.ControlsList)
            {
                // Column codes are compared case-insensitively, and only the first matching column
                // is used.
                if (colDesc.ObjCode.Equals("column_doc_budg_account", StringComparison.InvariantCultureIgnoreCase))
                {
                    valueOwnerDesc = colDesc;
                    break;
                }
            }
            if (valueOwnerDesc == null || Misc.IsStringEmpty(valueOwnerDesc.FieldKey))
            {
                return;
            }
            // One coordinates object is reused for two writes: first it targets FieldData, then
            // its Field is switched to FieldKey. For account "101", the data field gets
            // dict.Values[0] and the key field gets "101".
            DataCoordinates coordinates = new DataCoordinates(valueOwnerDesc.Alias, valueOwnerDesc.FieldData);
            IDictionary dict = m_macroProcessor.GetDictionary(coordinates);
            if (dict == null)
            {
                return;
            }
            dict.Filtered = true;
            // The value goes into the filter text unquoted, so baccount "101" gives the filter
            // "BACCOUNT=101".
            dict.CustomFilter = string.Format("BACCOUNT={0}", baccount);
            if (!dict.Prepare())
            {
                return;
            }
            SetValue(coordinates, dict.Values[0]);

            coordinates.Field = valueOwnerDesc.FieldKey;
            SetValue(coordinates, baccount);

            if (Misc.IsStringEmpty(bcorr))
            {
                return;
            }

            valueOwnerDesc = null;
            foreach (ColumnDescription colDesc in this.Schema.ControlsList)
            {
                if (colDesc.ObjCode.Equals("column_doc_budg_ccorr", StringComparison.InvariantCultureIgnoreCase))
                {
                    valueOwnerDesc = colDesc;
                    break;
                }
            }
            if (valueOwnerDesc == null || Misc.IsStringEmpty(valueOwnerDesc.FieldKey))
            {
                return;
            }
            coordinates = new DataCoordinates(valueOwnerDesc.Alias, valueOwnerDesc.FieldData);
            dict = m_macroProcessor.GetDictionary(coordinates);
            if (dict == null)
            {
                return;
            }
            dict.Filtered = true;
            dict.CustomFilter = string.Format("LINK={0}", bcorr);
            if (!dict.Prepare())
            {
                return;
            }
            // Values are taken by the same index as the pairs, so the i-th value goes to the
            // location given by element 0 (alias) and element 1 (field) of the i-th pair.
            string[][] fields = GetCallAliases(dict.GetColumnsFields());
            for (int i = 0; i < fields.Length; i++)
            {
                SetValue(new DataCoordinates(fields[i][0], fields[i][1]), dict.Values[i]);
            }
        }
        #endregion
    }
}
