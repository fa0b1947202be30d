/*
 * Plugin that deletes a row from a table of the given document at the selected coordinates. A
 * missing, mistyped or empty CUR_COORD produces a warning and no change. Otherwise
 * IMultiRow.DeleteRow removes the row.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    using VALSANO.Web.SmartBudget.Classes;
    using VALSANO.Web.SmartBudget.DocumentClasses;

    /// <summary>
    /// Плагин удаления ряда в таблице начислений.
    /// Параметры вызова:
    /// DOCUMENT - Document
    /// CUR_COORD - DataCoordinates
    /// </summary>
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, CUR_COORD")]
    public class DelLine : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );
            IDataCoordinates c = callParameters[1] as IDataCoordinates;

            if (null == c || c.IsEmpty())
            {
                MessageBox.Show("Выберите таблицу для удаления ряда", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            // Unlike AddLine, this casts DOCUMENT straight to IMultiRow, so an object without that
            // interface throws InvalidCastException.
            IMultiRow doc = (IMultiRow)callParameters[0];
            doc.DeleteRow(c);
            return null;
        }
    }
}
