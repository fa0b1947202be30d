// Stand-in for Infragistics.Win.Misc.UltraButton (Infragistics WinForms): a push button. It is the
// system button, so it clicks, takes a DialogResult and serves as a form's AcceptButton/CancelButton.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// Кнопка
    /// </summary>
    public class UltraButton : Button
    {
        /// <summary>
        /// Стиль рисования кнопки; кнопка рисуется системным стилем
        /// </summary>
        public UIElementButtonStyle ButtonStyle { get; set; }

        /// <summary>
        /// Цвет фона кнопки
        /// </summary>
        public Color BackColorInternal
        {
            get { return BackColor; }
            set { BackColor = value; }
        }
    }
}
