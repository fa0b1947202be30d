// Stand-in for Infragistics.Win.UltraWinEditors.UltraPictureBox (Infragistics WinForms): shows an
// image centred in its bounds. It is the system picture box.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Изображение
    /// </summary>
    public class UltraPictureBox : PictureBox
    {
        public UltraPictureBox()
        {
            SizeMode = PictureBoxSizeMode.CenterImage;
        }

        /// <summary>
        /// Цвет тени рамки; рамка рисуется без тени
        /// </summary>
        public Color BorderShadowColor { get; set; }
    }
}
