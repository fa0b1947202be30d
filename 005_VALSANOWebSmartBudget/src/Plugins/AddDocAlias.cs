/*
 * Plugin that passes a six-element string argument array to the document's alias-adding routine.
 * If ARGS is null or has the wrong length, Execute logs the case, shows an error dialog and stops.
 * A DOCUMENT that is not a Document is skipped silently. Execute always returns null.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// The names listed here match the indices Execute reads: ARGS at 0 and DOCUMENT at 1.
    /// </summary>
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ARGS, DOCUMENT")]
    public class AddDocAlias : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute( object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            string[] args = callParameters[0] as string[];
            // Exactly six entries are required, so five or seven both end here.
            if (args == null || args.Length != 6)
            {
                if ( args == null )
                    ClientLogger.Error("Ошибка вызова плагина AddDocAlias. args == null");
                else
                    ClientLogger.Error("Ошибка вызова плагина AddDocAlias. Неверное число параметров args");
                
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            Document doc = callParameters[1] as Document;
            if (doc != null)
                doc.AddDocAlias(args);
            return null;
        }
    }
}
