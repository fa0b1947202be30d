namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary> Тип контейнера элментов /// </summary>
    public enum UToolbarType
    {
        /// <summary>
        /// Selects whether elements go into the main menu or into a toolbar.
        /// </summary>
        MainMenu,
        ToolBar
    }

    /// <summary> Тип элемент в UltraToolbar /// </summary>
    public enum UToolsType
    {
        Button,
        ToolbarPopup,
        MenuPopup,
        MDIWindowList,
        /// <summary>
        /// StateButton is a button with a pressed or released state.
        /// </summary>
        StateButton
    }
}
