// Stand-in for Infragistics.Win.UltraWinTabbedMdi.MdiTabSettings and MdiTabGroupSettings (Infragistics
// WinForms): how tabbed MDI draws its tabs and tab group. The tabs here are drawn one way, so these
// settings are only kept.
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabbedMdi
{
    /// <summary>
    /// Настройки вкладок окон
    /// </summary>
    public class MdiTabSettings
    {
        internal MdiTabSettings()
        {
        }

        public MdiTabDragStyle AllowDrag { get; set; }

        public DefaultableBoolean DisplayFormIcon { get; set; }

        public DefaultableBoolean HotTrack { get; set; }
    }

    /// <summary>
    /// Настройки группы вкладок окон
    /// </summary>
    public class MdiTabGroupSettings
    {
        internal MdiTabGroupSettings()
        {
        }

        public ScrollArrowStyle ScrollArrowStyle { get; set; }

        public DefaultableTabScrollButtons ScrollButtons { get; set; }

        public DefaultableBoolean ShowTabListButton { get; set; }
    }
}
