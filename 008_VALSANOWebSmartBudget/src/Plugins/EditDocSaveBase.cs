/*
 * Hands an edit in the document's active cell to EditDocSave: it points the active coordinates at
 * the field named in args[1], checks that the document has that column, then passes the cell's
 * current text and the arguments on.
 */
using System;
using System.Data;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class EditDocSaveBase 
    {
        protected static object Exec(FormDocument form, Document doc, object[] args)
        {
            IDataCoordinates coord = doc.GetActiveCoord();

            if (coord == null || coord.IsEmpty())
                return null;

            coord.Field = (string)args[1];
            // A qualified name keeps only the part after the first dot, so "1.summa" becomes
            // "summa" and "a.b.c" becomes "b".
            if (coord.Field.Contains("."))
                coord.Field = coord.Field.Split(new char[] { '.' })[1];

            if (!doc.HasColumn(coord))
            {
                ClientLogger.Error(String.Format("Не найдена колонка {0} .", coord.Field));
                return null;
            }

            return doc.EditDocSave(doc.GetText(coord), args);
        }

    }
}
