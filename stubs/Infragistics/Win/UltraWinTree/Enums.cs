// Stand-in for the enumerations of Infragistics.Win.UltraWinTree (Infragistics WinForms, tree
// assembly) that the client names: only the values the client uses, plus the default value where a
// setting needs one.
namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Вид узла: обычный или с флажком
    /// </summary>
    public enum NodeStyle
    {
        Default,
        Standard,
        CheckBox
    }

    /// <summary>
    /// Положение относительно другого узла
    /// </summary>
    public enum NodePosition
    {
        Next,
        Previous
    }

    /// <summary>
    /// Докуда прокручивается дерево: до последнего узла вверху окна или до заполнения окна
    /// </summary>
    public enum ScrollBounds
    {
        ScrollToLastItem,
        ScrollToFill
    }

    /// <summary>
    /// Когда показывать кнопки редактора узла
    /// </summary>
    public enum ShowEditorButtons
    {
        Default,
        WhenSelected
    }

    /// <summary>
    /// Действия пользователя, которые можно выполнить из кода (PerformAction)
    /// </summary>
    public enum UltraTreeAction
    {
        DeleteNodes,
        EnterEditMode
    }
}
