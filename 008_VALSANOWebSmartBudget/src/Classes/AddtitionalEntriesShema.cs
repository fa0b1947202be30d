/*
 * Describes the model for editing extra document attributes and reorders its field tables before
 * the shared initialisation runs. When the first field table already has rows, the loaded tables
 * are used as they are. Otherwise tables 1, 2 and 0 move to positions 0, 1 and 2, each taking the
 * name of the table previously at that position, while table 3 stays last.
 */
using System.Data;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;

using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Класс описывает модель документа с дополнительными реквизитами
    /// </summary>
    public class AddtitionalEntriesShema : DocumentSchema
    {
        #region Переменные
        /// <summary>
        /// Код объекта модели документа с дополнительными реквизитами
        /// </summary>
        private const string ADD_SCHEMA_CODE = "DOCUMENTS_EXTRA_ATTR_EDIT";

        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public AddtitionalEntriesShema()
            : base(ADD_SCHEMA_CODE)
        {

        }
        #endregion

        /// <summary>
        /// Returns a fixed identifier rather than one derived from the object code.
        /// </summary>
        public override string GetSaveId()
        {
            return "schema_additional_entries";
        }

        protected override object InitModel(ObjectSchema schemaObject)
        {
            if (schemaObject.ObjectFields.Tables[0].Rows.Count > 0)
                return base.InitModel(schemaObject);

            // Copies are added to a new set because a DataTable cannot belong to two data sets at
            // once.
            DataSet newDs = new DataSet();

            DataTable tbl = schemaObject.ObjectFields.Tables[1].Copy();
            tbl.TableName = schemaObject.ObjectFields.Tables[0].TableName;
            newDs.Tables.Add(tbl);

            tbl = schemaObject.ObjectFields.Tables[2].Copy();
            tbl.TableName = schemaObject.ObjectFields.Tables[1].TableName;
            newDs.Tables.Add(tbl);

            tbl = schemaObject.ObjectFields.Tables[0].Copy();
            tbl.TableName = schemaObject.ObjectFields.Tables[2].TableName;
            newDs.Tables.Add(tbl);

            tbl = schemaObject.ObjectFields.Tables[3].Copy();
            tbl.TableName = schemaObject.ObjectFields.Tables[3].TableName;
            newDs.Tables.Add(tbl);

            schemaObject.ObjectFields = newDs;

            return base.InitModel(schemaObject);
        }
    }
}
