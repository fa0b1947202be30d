/*
 * Builds a document schema, for "BASISES" or a given object code, whose single grid is bound to a
 * caller-supplied alias. Before the base model is initialised, InitModel does two things. It seeds
 * an empty value table cloned from the supplied DataTable. If no GRID_CLASS row exists in the
 * second fields table, it also adds one sized by GridWidth and GridHeight. When the base class
 * returns a model, every column is re-aliased to the alias and the relations are reduced to one on
 * it.
 */
using System;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    public class BasisesSchema : DocumentSchema
    {
        /// <summary>
        /// Код объекта
        /// </summary>
        private const string OBJ_CODE = "BASISES";

        /// <summary>
        /// This single alias serves as the name of the value table, the alias of every column and
        /// the name of the relation.
        /// </summary>
        private readonly string m_aliasName;

        private readonly DataTable m_docValuesTable;

        /// <summary>
        /// The grid size only takes effect when InitModel generates the grid row itself. An
        /// existing GRID_CLASS row keeps its own attributes.
        /// </summary>
        public readonly int GridHeight = 200;

        public readonly int GridWidth = 500;

        public BasisesSchema(string aliasName, DataTable docValuesTable)
            : base(OBJ_CODE)
        {
            m_aliasName = aliasName;
            m_docValuesTable = docValuesTable;
        }
        public BasisesSchema(string code, string aliasName, DataTable docValuesTable)
            : base(code)
        {
            m_aliasName = aliasName;
            m_docValuesTable = docValuesTable;
        }
        protected override object InitModel(ObjectSchema schemaObject)
        {
            // The lookup runs before any row is added, so the count reflects the fields exactly as
            // they were supplied.
            DataRow[] rows = schemaObject.ObjectFields.Tables[1].Select("CLASS_NAME = 'GRID_CLASS'");
            if (schemaObject.DocumentValues == null)
            {
                schemaObject.DocumentValues = new DataSet();
                // Copy keeps the columns and then all rows are cleared. AcceptChanges leaves the
                // new table empty with no pending row states, and m_docValuesTable itself is not
                // altered.
                DataTable documentTable = m_docValuesTable.Copy();
                documentTable.TableName = m_aliasName;
                documentTable.Rows.Clear();
                documentTable.AcceptChanges();
                schemaObject.DocumentValues.Tables.Add(documentTable);
            }
            if (rows.Length == 0)
            {
                DataRow newRow = schemaObject.ObjectFields.Tables[1].NewRow();
                newRow["OBJ_CODE"] = "GRID_BASISES";
                newRow["CLASS_NAME"] = "GRID_CLASS";
                newRow["ALIAS"] = m_aliasName;
                // With the default fields, the XML carries width 500 and height 200, and both
                // extend flags are true.
                newRow["ATTRIBUTES"] = @"<?xml version=""1.0"" encoding=""windows-1251"" ?><Attr><Ctrl><prop name=""width"">" + GridWidth.ToString() +
                    @"</prop><prop name=""height"">" + GridHeight.ToString() + @"</prop><prop name=""extendtoright"">true</prop>    " +
                    @"<prop name=""extendtobottom"">true</prop></Ctrl></Attr>";
                schemaObject.ObjectFields.Tables[1].Rows.Add(newRow);
                schemaObject.ObjectFields.Tables[1].AcceptChanges();
            }
            // The seeding comes first, so the generated grid row and value table are already in
            // schemaObject when the base initialisation is called.
            object result = base.InitModel(schemaObject);
            if (result != null)
            {
                foreach (ColumnDescription colDesc in this.ControlsList)
                {
                    colDesc.Alias = m_aliasName;
                }
                // Existing relations are kept only if one already uses the alias. Otherwise all of
                // them are discarded and replaced by a single relation on it.
                if (!Relations.Contains(m_aliasName))
                {
                    Relations.Clear();
                    Relations.Add(new Relation(m_aliasName, 1, "", "1"));
                }
            }
            return result;
        }
    }
}
