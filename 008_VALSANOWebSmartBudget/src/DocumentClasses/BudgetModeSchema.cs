/*
 * Model for the budget-mode selection page, whose fields are all bound to one in-memory table.
 * After a successful base initialisation the loaded values are replaced by a set whose value table
 * holds a single empty row, with a column for each data and key field.
 */
using System.Data;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс, описывающий модель документа для страницы выбора режима бюдета.
    /// </summary>
    class BudgetModeSchema : DocumentSchema
    {
        /// <summary>
        /// Код модели
        /// </summary>
        private const string OBJ_CODE = "FORM_BUDGET_MODE";

        private const string ValueTableAlias = "valueTable";
        #region Конструктор

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public BudgetModeSchema()
            : base(OBJ_CODE)
        {
        }


        /// <summary>
        /// Every alias number resolves to the value table, so all field references land in it.
        /// </summary>
        public override string ResolveAlias(string aliasNumber)
		{
            return ValueTableAlias;
 		}

        #endregion



        #region Методы

        /// <summary>
        /// Метод, инициализирующий модель документа.
        /// </summary>
        /// <param name="schemaObject"></param>
        /// <returns></returns>
        protected override object InitModel(ObjectSchema schemaObject)
        {
            object result = base.InitModel(schemaObject);
            if (result != null)
            {
                m_documentValues = new DataSet();
                // The alias and hdr tables are added first and left empty, which puts the value
                // table at index 2.
                m_documentValues.Tables.Add("alias");
                m_documentValues.Tables.Add("hdr");
                DataTable dt = m_documentValues.Tables.Add(ValueTableAlias);
                dt.Rows.Add(dt.NewRow());
                foreach (ColumnDescription cd in ControlsList)
                {
                    // Duplicate column names across descriptions are skipped, so two fields may
                    // share one column.
                    if (!Misc.IsStringEmpty(cd.FieldData) && dt.Columns.IndexOf(cd.FieldData) < 0)
                    {
                        dt.Columns.Add(cd.FieldData);
                    }
                    if (!Misc.IsStringEmpty(cd.FieldKey) && dt.Columns.IndexOf(cd.FieldKey) < 0)
                    {
                         dt.Columns.Add(cd.FieldKey);
                    }
                    cd.Alias = ValueTableAlias;
                }
            }
            return result;      
        }
        #endregion
    }
}
