/*
 * Plugin that calls OperationTree.ChangeOperation for the document at coordinates taken from
 * CUR_COORD. SmartCopy re-points those coordinates: without ARGS to the table resolved from alias
 * "2" and field "OPER", and with ARGS to the alias in args[0] and the field in args[1]. A false
 * result shows an error dialog.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class OperationTreeChange : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute( object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 3 );

            IDocument doc = (IDocument)callParameters[0];
            string[] args = callParameters[1] as string[];

            IDataCoordinates cur_cord = (IDataCoordinates)callParameters[2];
            if ( args == null )
                cur_cord = cur_cord.SmartCopy( doc.Schema.ResolveAlias("2"), "OPER" );
            else 
                cur_cord = cur_cord.SmartCopy( doc.Schema.ResolveAlias(args[0]), args[1] );

            if ( !Forms.OperationTree.ChangeOperation( doc, cur_cord ) )
                MessageBox.Show( "Ошибка изменения операции", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error );

            return null;
        }
    }
}
