/*
 * Plugin that reads the operation text at the current row and shows it in FormOperationTree. The
 * coordinates come from CUR_COORD through SmartCopy, pointing either to alias "2" and field "OPER"
 * or to the alias and field given in args[0] and args[1]. A null or empty operation text shows a
 * warning instead of the form.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class ViewOperationTree : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            IDocument doc = (IDocument)callParameters[0];
            string[] args = callParameters[1] as string[];

            IDataCoordinates cur_cord = (IDataCoordinates)callParameters[2];
            if ( args == null )
                cur_cord = cur_cord.SmartCopy( doc.Schema.ResolveAlias("2"), "OPER" );
            else 
                cur_cord = cur_cord.SmartCopy( doc.Schema.ResolveAlias(args[0]), args[1] );

            // GetText reads the value at the re-pointed coordinates, not at the original
            // CUR_COORD.
            string oper = doc.GetText( cur_cord );

            if ( string.IsNullOrEmpty( oper ) )
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug( "Операция по выбранной строке отсутствует" );
                MessageBox.Show( "Операция по выбранной строке отсутствует", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return null;
            }

            Forms.FormOperationTree frm = new Forms.FormOperationTree( oper );
            frm.ShowDialog();
            return null;
        }
    }
}
