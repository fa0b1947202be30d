/*
 * Every form built with the default constructor becomes a child of the main window: the
 * constructor scans the open forms and sets the first FormMain it finds as MdiParent. Dialog forms
 * skip this and stay top-level.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Дочернее окно главной формы. Окно-диалог (isDialogForm) остается отдельным окном.
    /// </summary>
    public class BaseMDIChildForm : BoundsStorableForm
    {
        public BaseMDIChildForm()
            : this(false)
        {
        }

        public BaseMDIChildForm(bool isDialogForm)
        {
            if (isDialogForm)
                return;
            // If no FormMain is open yet, the form stays a top-level window.
            foreach (Form form in Application.OpenForms)
            {
                if (form is FormMain)
                {
                    MdiParent = form;
                    break;
                }
            }
        }
    }
}
