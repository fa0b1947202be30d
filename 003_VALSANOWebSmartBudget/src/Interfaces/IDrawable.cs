/*
 * Draws an object onto a Windows Forms container, optionally with an UltraToolTipManager.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IDrawable
    {
        void Draw(Control container);
        void Draw(Control container, UltraToolTipManager uttm);
    }
}
