// Stand-in for the enumerations of Infragistics.Win.UltraWinTabControl (Infragistics WinForms) that
// the client names.
namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// Стиль рисования вкладок
    /// </summary>
    public enum UltraTabControlStyle
    {
        Default,
        VisualStudio2005,
        Office2007Ribbon
    }

    /// <summary>
    /// Общий стиль элемента
    /// </summary>
    public enum ViewStyle
    {
        Default,
        Office2003
    }
}
