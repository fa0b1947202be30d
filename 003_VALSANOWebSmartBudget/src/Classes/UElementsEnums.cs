namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary> Тип контейнера элментов /// </summary>
    public enum UToolbarType
    {
        /// <summary>
        /// Selects whether elements go into the main menu or into a toolbar.
        /// </summary>
        MainMenu,
        ToolBar,
        TT_MENU = MainMenu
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
        StateButton,
        TT_POPUP_MENU = MenuPopup,
        TT_POPUP_MDI_TOOLS = MDIWindowList,
        TT_OPTION_LIST_OPTION = StateButton
    }
}
