/*
 * Plugin that calls BreakReasons.Show with the schema's object code and the ACTIVE_LINKS string.
 * ACTIVE_LINKS becomes null if it is not a string. DOC_SCHEMA is cast directly and throws
 * InvalidCastException if it is another type.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, DOC_SCHEMA")]
    /// <summary>
    /// Получение причин разрыва
    /// Параметры вызова:
    /// ACTIVE_LINKS - string
    /// DOC_SCHEMA - DocumentSchema
    /// </summary>
    public class ViewBreakReason : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute( object[] callParameters )
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );

            VALSANO.Web.SmartBudget.DocumentClasses.DocumentSchema schema = (VALSANO.Web.SmartBudget.DocumentClasses.DocumentSchema)callParameters[1];

            VALSANO.Web.SmartBudget.Classes.BreakReasons.Show( schema.ObjectCode, callParameters[0] as string );
            
            return null;
        }
    }
}
