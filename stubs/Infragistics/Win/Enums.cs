// Stand-in for the enumerations of the Infragistics.Win namespace (Infragistics WinForms, shared
// assembly) that the client names: only the values the client uses, plus the default value where
// a property needs one.
namespace Infragistics.Win
{
    /// <summary>
    /// Логическое значение, которое может быть не задано (берется значение по умолчанию)
    /// </summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// Прозрачность элемента темы
    /// </summary>
    public enum Alpha
    {
        Default,
        Transparent
    }

    /// <summary>
    /// Режим автодополнения ввода
    /// </summary>
    public enum AutoCompleteMode
    {
        Default,
        None,
        Append
    }

    /// <summary>
    /// Стиль выпадающего списка
    /// </summary>
    public enum DropDownStyle
    {
        Default,
        DropDownList
    }

    /// <summary>
    /// Стиль отображения встроенного редактора
    /// </summary>
    public enum EmbeddableElementDisplayStyle
    {
        Default,
        Office2003,
        Office2007
    }

    /// <summary>
    /// Выравнивание градиента фона
    /// </summary>
    public enum GradientAlignment
    {
        Default,
        Element
    }

    /// <summary>
    /// Стиль градиента фона
    /// </summary>
    public enum GradientStyle
    {
        Default,
        Vertical,
        Horizontal,
        ForwardDiagonal,
        Elliptical,
        VerticalBump
    }

    /// <summary>
    /// Выравнивание по горизонтали
    /// </summary>
    public enum HAlign
    {
        Default,
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Стиль заголовков
    /// </summary>
    public enum HeaderStyle
    {
        Default,
        XPThemed,
        WindowsXPCommand
    }

    /// <summary>
    /// Размещение фонового изображения
    /// </summary>
    public enum ImageBackgroundStyle
    {
        Default,
        Centered
    }

    /// <summary>
    /// Цветовая схема Office 2007
    /// </summary>
    public enum Office2007ColorScheme
    {
        Blue,
        Silver
    }

    /// <summary>
    /// Обрезка текста, не помещающегося в элемент
    /// </summary>
    public enum TextTrimming
    {
        Default,
        EllipsisCharacter
    }

    /// <summary>
    /// Значок всплывающей подсказки
    /// </summary>
    public enum ToolTipImage
    {
        Default,
        Info
    }

    /// <summary>
    /// Стиль рамки элемента
    /// </summary>
    public enum UIElementBorderStyle
    {
        Default,
        None,
        Dotted,
        Solid
    }

    /// <summary>
    /// Стиль кнопок
    /// </summary>
    public enum UIElementButtonStyle
    {
        Default,
        Button,
        WindowsXPButton,
        WindowsXPCommandButton,
        WindowsXPToolbarButton,
        VisualStudio2005Button,
        VisualStudio2005ButtonToolbarCommand,
        Office2007RibbonButton,
        WindowsVista,
        WindowsVistaButton
    }
}
