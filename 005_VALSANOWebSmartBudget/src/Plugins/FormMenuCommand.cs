/*
 * Plugin that finds an open form by name and runs a menu command on it as the main form. The FORM
 * parameter is looked up in Application.OpenForms, and if no such form is open a warning names it
 * and nothing runs. KEY "mds_tabbed" turns tabbed MDI display on and "mds_default" turns it off.
 * "v_navigator" and any other key do nothing.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("FORM, KEY")]
    /// <summary>
    /// Выполнение команды меню главной формы.
    /// </summary>
    public class FormMenuCommand : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
			System.Windows.Forms.Form _targetForm;
            string menuKey = callParameters[1] as string;

            try
            {
			    // A name with no match gives null, which is handled below. The catch reports any
			    // exception from the lookup in the same way.
			    _targetForm = Application.OpenForms[callParameters[0] as string];
            }
			catch 
			{
				MessageBox.Show(string.Format("Формы {0} не существует!", callParameters[0]), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}
			if (_targetForm == null)
			{
				MessageBox.Show(string.Format("Формы {0} не существует!", callParameters[0]), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}
			// The cast assumes the named form is a FormMain; any other form type throws
			// InvalidCastException.
			FormMain _mainForm = (FormMain) _targetForm;

            switch (menuKey)
            {
                case "v_navigator":
                    break;
                case "mds_default":
                    _mainForm.ShowMDITabbed(false);
                    break;
                case "mds_tabbed":
                    _mainForm.ShowMDITabbed(true);
                    break;
            }
            return null;
        }
    }

}
