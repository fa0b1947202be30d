// Stand-in for the enumerations of Infragistics.Win.UltraWinTabs (Infragistics WinForms, the tab strip
// shared by the tab control and tabbed MDI) that the client names.
namespace Infragistics.Win.UltraWinTabs
{
    /// <summary>
    /// Когда показывать стрелки прокрутки вкладок
    /// </summary>
    public enum ScrollArrowStyle
    {
        Default,
        WhenNecessary
    }

    /// <summary>
    /// Расположение вкладок
    /// </summary>
    public enum TabOrientation
    {
        Default,
        TopLeft
    }
}
