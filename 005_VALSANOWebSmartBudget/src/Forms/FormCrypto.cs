using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Класс, реализующий форму подписания первичного документа.
    /// </summary>
    public partial class FormCrypto : BoundsStorableForm
    {
    }
}
