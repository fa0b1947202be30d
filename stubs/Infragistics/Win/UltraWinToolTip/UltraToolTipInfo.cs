// Stand-in for Infragistics.Win.UltraWinToolTip.UltraToolTipInfo (Infragistics WinForms): the text,
// title and icon of one control's tooltip.
namespace Infragistics.Win.UltraWinToolTip
{
    /// <summary>
    /// Всплывающая подсказка элемента
    /// </summary>
    public class UltraToolTipInfo
    {
        /// <param name="toolTipText">Текст подсказки</param>
        /// <param name="toolTipImage">Значок; Default - значок менеджера подсказок</param>
        /// <param name="toolTipTitle">Заголовок; null - заголовок менеджера подсказок</param>
        /// <param name="enabled">False - подсказка не показывается</param>
        public UltraToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, DefaultableBoolean enabled)
        {
            ToolTipText = toolTipText;
            ToolTipImage = toolTipImage;
            ToolTipTitle = toolTipTitle;
            Enabled = enabled;
        }

        public string ToolTipText { get; set; }

        public string ToolTipTitle { get; set; }

        internal ToolTipImage ToolTipImage { get; private set; }

        internal DefaultableBoolean Enabled { get; private set; }
    }
}
