// Stand-in for the enumerations of Infragistics.Win.UltraWinToolbars (Infragistics WinForms) that the
// client names.
namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Край формы, к которому прикреплена область панелей
    /// </summary>
    public enum DockedPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Вид стрелки выпадающего меню инструмента
    /// </summary>
    public enum DropDownArrowStyle
    {
        Default,
        Standard,
        Segmented,
        SeparateDropDownButton,
        Flat,
        None
    }

    /// <summary>
    /// Анимация открытия меню
    /// </summary>
    public enum MenuAnimationStyle
    {
        Default,
        None,
        Slide,
        Fade
    }

    /// <summary>
    /// Как инструмент сливается с меню родительской формы MDI
    /// </summary>
    public enum MenuMergeType
    {
        Default,
        Add,
        Merge,
        MergeOnly
    }

    /// <summary>
    /// Что пользователь может настраивать в панелях
    /// </summary>
    public enum RuntimeCustomizationOptions
    {
        Default,
        None
    }

    /// <summary>
    /// Вид кнопки-переключателя в меню
    /// </summary>
    public enum StateButtonMenuDisplayStyle
    {
        Default,
        DisplayToolImage
    }

    /// <summary>
    /// Что показывает инструмент: изображение, текст или оба
    /// </summary>
    public enum ToolDisplayStyle
    {
        Default,
        Image,
        ImageAndText,
        ImageOnlyOnToolbars
    }

    /// <summary>
    /// Общий стиль панелей
    /// </summary>
    public enum ToolbarStyle
    {
        Default,
        Office2003,
        Office2007,
        WindowsXP
    }
}
