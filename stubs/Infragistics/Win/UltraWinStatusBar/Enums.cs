// Stand-in for the enumerations of Infragistics.Win.UltraWinStatusBar (Infragistics WinForms) that the
// client names.
namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// Как определяется ширина панели: Fixed - Width, Automatic - по тексту, Spring - делит
    /// оставшееся место с другими такими панелями
    /// </summary>
    public enum PanelSizingMode
    {
        Fixed,
        Automatic,
        Spring
    }

    /// <summary>
    /// Что показывает панель: текст, индикатор хода работы или вложенный элемент
    /// </summary>
    public enum PanelStyle
    {
        Text,
        Progress,
        ProgressBar,
        ExtendedProgressBar,
        ControlContainer
    }

    /// <summary>
    /// Общий стиль строки состояния
    /// </summary>
    public enum ViewStyle
    {
        Default,
        WindowsXP,
        Office2003,
        Office2007
    }
}
