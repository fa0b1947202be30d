/*
 * Plugin that splits the comma-separated keys of the selected documents and asks the calling
 * document-list form to copy them to draft asynchronously. A null or empty ACTIVE_LINKS shows an
 * error dialog and stops.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{

    /// <summary>
    /// Плагин  копирования в проект
    /// </summary>
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, FORM")]
    public class CopyToDraft : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            string currLinks = callParameters[0] as string;
            string[] activeDocs = null;
			if (!VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(currLinks))
				activeDocs = currLinks.Split(',');

            if (activeDocs == null)
            {
                MessageBox.Show("Выберите документы для копирования", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            ((FormDocList)callParameters[1]).CopyToDraftAsync(activeDocs, false);
            return null;
        }
    }

}
