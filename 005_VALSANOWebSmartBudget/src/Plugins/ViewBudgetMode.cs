/*
 * Plugin that opens FormBudgetMode modally for the document with up to three string arguments. A
 * missing ARGS, or one that is not a string array, becomes an empty array, so the form always gets
 * a non-null array. More than three entries are logged and reported with an error dialog.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Service;



namespace VALSANO.Web.SmartBudget.Plugins
{

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS")]
    public class ViewBudgetMode : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute(object[] callParameters)
        {
            VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug("Вызов плагин счета бюджета");
            PluginUtils.CheckCallParameters( callParameters, 2 );

            string[] args = callParameters[1] as string[] ?? new string[] {};
            if (args.Length > 3)
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Количество параметров вызова плагина в ARGS неверно == " + args.Length);
                MessageBox.Show("Неверные парметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            // DOCUMENT is cast directly to IDocument, so any other type throws before the form is
            // built.
            FormBudgetMode form = new FormBudgetMode((IDocument)callParameters[0], args);
            form.ShowDialog();
            return null;
        }
    }
}
