// Stand-in for Infragistics.Win.Misc.UltraGroupBox (Infragistics WinForms): a captioned frame around
// other controls. It is the system group box.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// Рамка с заголовком для группы элементов
    /// </summary>
    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        /// <summary>
        /// Цвет фона рамки
        /// </summary>
        public Color BackColorInternal
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Lays the control out once the designer has set all its properties.
        /// </summary>
        public void EndInit()
        {
            PerformLayout();
        }
    }
}
