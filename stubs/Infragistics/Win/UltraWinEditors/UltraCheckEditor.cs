// Stand-in for Infragistics.Win.UltraWinEditors.UltraCheckEditor (Infragistics WinForms): a check box.
// It is the system check box, so setting Checked in code raises CheckedChanged as a click does.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Флажок
    /// </summary>
    public class UltraCheckEditor : CheckBox
    {
        /// <summary>
        /// Стиль рисования флажка; флажок рисуется системным стилем
        /// </summary>
        public UIElementButtonStyle ButtonStyle { get; set; }
    }
}
