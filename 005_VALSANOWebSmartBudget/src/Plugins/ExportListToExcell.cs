/*
 * Plugin that forwards the grid and document schema to the inherited ExportListToExcelBase.Exec
 * and returns whatever it returns. Both parameters are cast directly, so a GRID that is not an
 * UltraGrid, or a DOC_SCHEMA that is not a DocumentSchema, throws InvalidCastException.
 */
namespace VALSANO.Web.SmartBudget.Plugins
{
    using System.Windows.Forms;
    using VALSANO.Web.SmartBudget.Classes;
    using VALSANO.Web.SmartBudget.DocumentClasses;
    using VALSANO.Web.SmartBudget.Interfaces;
    using VALSANO.Web.SmartBudget.Service;
    using Infragistics.Win.UltraWinGrid.ExcelExport;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win;

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("GRID, DOC_SCHEMA")]
    public class ExportListToExcell : ExportListToExcelBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );

            return ExportListToExcelBase.Exec( (Infragistics.Win.UltraWinGrid.UltraGrid)callParameters[0], (VALSANO.Web.SmartBudget.DocumentClasses.DocumentSchema)callParameters[1] );
        }
    }
}
