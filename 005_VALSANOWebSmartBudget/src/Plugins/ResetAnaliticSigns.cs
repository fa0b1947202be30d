using System;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, FORM, DOC_LIST")]
    /// <summary>
    /// Сброс всех признаков в выбранных документах
    /// параметры вызова:
    /// parentForm  - форма, из которой вызван плагин.
    /// docList - DocumentList - список документов формы,  из которой вызван плагин
    /// activeLinks - string ключи выделенных в активной форме документов. Если выделен только текущий документ, то в этом поле значение null 
    /// </summary>
    public class ResetAnaliticSigns : ResetAnaliticSignsBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute( object[] callParameters)
        {
            // Order is links, form, list, as in the attribute rather than the summary.
            PluginUtils.CheckCallParameters( callParameters, 3 );

            // Null links mean only the current document is selected; the form and list casts throw
            // on a wrong type.
            return ResetAnaliticSignsBase.Exec( 
                callParameters[0] as string, 
                (VALSANO.Web.SmartBudget.Forms.FormDocList)callParameters[1], 
                (DocumentList)callParameters[2] );
        }
    }
}
