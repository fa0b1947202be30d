using System;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Plugins;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, FORM, DOC_LIST")]
    /// <summary>
    /// Установка признака "Аналитика проставлена" выбранным документам
    /// параметры вызова:
    /// ACTIVE_LINKS - string ключи выделенных в активной форме документов. Если выделен только текущий документ, то в этом поле значение null 
    /// FORM - форма, из которой вызван плагин.
    /// DOC_LIST - DocumentList - список документов формы,  из которой вызван плагин
    /// </summary>
    public class RunAnaliticSigns : RunAnaliticSignsBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute(object[] callParameters)
        {
            // Needs the links, the calling form and its document list, in that order.
            PluginUtils.CheckCallParameters(callParameters, 3);

            // Null links mean only the current document is selected, so Exec gets null rather than
            // an empty string in that case.
            return RunAnaliticSignsBase.Exec( 
                callParameters[0] as string, 
                (VALSANO.Web.SmartBudget.Forms.FormDocList)callParameters[1], 
                (DocumentList)callParameters[2] );
        }
    }
}
