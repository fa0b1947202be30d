using System;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема объекта по его коду: для объектов со своей моделью - схема этой модели
    /// </summary>
    public static class SchemaBuilder
    {
        /// <summary>
        /// Схема объекта code (как он хранится в кэше схем: schema_code)
        /// </summary>
        public static DocumentSchema CreateSchema(string code)
        {
            string objectCode = code ?? "";
            if (objectCode.Equals(PrimaryDocumentSchema.PRIMARY_OBJECT_CODE, StringComparison.InvariantCultureIgnoreCase))
                return new PrimaryDocumentSchema();
            if (objectCode.Equals(BoDocumentSchema.BO_CODE, StringComparison.InvariantCultureIgnoreCase))
                return new BoSchema();
            if (objectCode.Equals(StateSchema.STATE_OBJECT_CODE, StringComparison.InvariantCultureIgnoreCase))
                return new StateSchema();
            if (objectCode.Equals("additional_entries", StringComparison.InvariantCultureIgnoreCase) ||
                objectCode.Equals("DOCUMENTS_EXTRA_ATTR_EDIT", StringComparison.InvariantCultureIgnoreCase))
                return new AddtitionalEntriesShema();
            if (objectCode.Equals("FORM_BUDGET_MODE", StringComparison.InvariantCultureIgnoreCase))
                return new BudgetModeSchema();
            return new DocumentSchema(objectCode);
        }
    }
}
