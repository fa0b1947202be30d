// Stand-in for the enumerations of Infragistics.Win.UltraWinTabbedMdi (Infragistics WinForms) that
// the client names.
namespace Infragistics.Win.UltraWinTabbedMdi
{
    /// <summary>
    /// Кнопки прокрутки вкладок
    /// </summary>
    public enum DefaultableTabScrollButtons
    {
        Default,
        Both
    }

    /// <summary>
    /// Перетаскивание вкладок мышью
    /// </summary>
    public enum MdiTabDragStyle
    {
        Default,
        Immediate
    }
}
