/*
 * Plugin that adds a row to a table of the given document at the selected coordinates. If
 * CUR_COORD is missing, is not IDataCoordinates or is empty, the user gets a warning and nothing
 * changes. Otherwise the document's AddRow inserts the row.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    using VALSANO.Web.SmartBudget.Classes;
    using VALSANO.Web.SmartBudget.DocumentClasses;

    /// <summary>
    /// Плагин добавления ряда в таблице начислений.
    /// Параметры вызова:
    /// DOCUMENT - Document
    /// CUR_COORD - DataCoordinates
    /// </summary>
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, CUR_COORD")]
    public class AddLine : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );

            IDataCoordinates c = callParameters[1] as IDataCoordinates;
            if (null == c || c.IsEmpty())
            {
                MessageBox.Show("Выберите таблицу для добавления ряда", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            // A DOCUMENT that is not an IDocument throws InvalidCastException here instead of
            // showing a message.
            IMultiRow doc = (IDocument)callParameters[0];
            doc.AddRow(c);
            return null;
        }
    }
}
