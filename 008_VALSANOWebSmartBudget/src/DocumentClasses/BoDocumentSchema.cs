/*
 * Model for the account-state document, whose field values all live in one table aliased st.
 * Initialisation makes sure a values table exists, points every field at that alias and keeps a
 * single relation for it.
 */
using System.Data;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс, описывающий модель документа состояния бюджетных обязательств.
    /// </summary>
    public class BoDocumentSchema : DocumentSchema
    {
        #region Константы

        /// <summary>
        /// Алиас таблицы со значениями документа
        /// </summary>
        private const string ALIAS = "st";

        /// <summary>
        /// Код модели
        /// </summary>
        public const string BO_CODE = "BO_EXEC";

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public BoDocumentSchema()
            : base(BO_CODE)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод, инициализирующий модель документа.
        /// </summary>
        /// <param name="schemaObject">Описание модели</param>
        protected override object InitModel(ObjectSchema schemaObject)
        {
            bool valuesCreated = false;
            // Если значений нет, то создаем таблицу с одной пустой строкой
            if (schemaObject.DocumentValues == null)
            {
                // With no stored values, a placeholder set with one table named st and one
                // unchanged empty row is passed to the base initialisation.
                schemaObject.DocumentValues = new DataSet();
                schemaObject.DocumentValues.Tables.Add(new DataTable(ALIAS));
                schemaObject.DocumentValues.Tables[0].Rows.Add(schemaObject.DocumentValues.Tables[0].NewRow());
                schemaObject.DocumentValues.Tables[0].AcceptChanges();
                valuesCreated = true;
            }
            object result = base.InitModel(schemaObject);
            if (valuesCreated)
            {
                if (result != null)
                {
                    // Добавляем колонки для всех полей модели
                    foreach (ColumnDescription cd in ControlsList)
                    {
                        if (!Misc.IsStringEmpty(cd.FieldData))
                        {
                            // Columns are added only in the placeholder case;
                            // DataColumnCollection.Add throws if two descriptions share a data or
                            // key column name.
                            m_documentValues.Tables[0].Columns.Add(new DataColumn(cd.FieldData));
                        }
                        if (!Misc.IsStringEmpty(cd.FieldKey))
                        {
                            m_documentValues.Tables[0].Columns.Add(new DataColumn(cd.FieldKey));
                        }
                    }
                    m_documentValues.Tables[0].AcceptChanges();
                }
                // The placeholder is detached again, so the schema object is left as it came in.
                schemaObject.DocumentValues = null;
            }
            foreach (ColumnDescription cd in ControlsList)
            {
                // Every field is bound to st, whatever alias the loaded description carried.
                cd.Alias = ALIAS;
            }
            // If the existing relations do not include st, they are all replaced by a single
            // relation for st; otherwise they are kept.
            if (!Relations.Contains(ALIAS))
            {
                Relations.Clear();
                Relations.Add(new Relation(ALIAS, 0, "", "1"));
            }
            return result;
        }

        #endregion
    }
}
