/*
 * Plugin that calls OperationTree.ChangeOperationAll for the document at coordinates copied from
 * CUR_COORD by SmartCopy. Without ARGS the copy points to alias "2" and field "OPER"; with ARGS it
 * uses args[0] as the alias and args[1] as the field. A false result is reported with an error
 * dialog.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;



namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class OperationTreeChangeAll : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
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

            if ( !Forms.OperationTree.ChangeOperationAll( doc, cur_cord ) )
                MessageBox.Show( "Ошибка изменения операций", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error );

            return null;
        }
    }
}
