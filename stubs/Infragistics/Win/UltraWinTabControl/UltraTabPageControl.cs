// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabPageControl and UltraTabSharedControlsPage
// (Infragistics WinForms): the panel that holds a tab's controls, and the panel for controls shown on
// every tab. The tab control places them below its headers and shows the selected tab's page.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// Страница вкладки
    /// </summary>
    public class UltraTabPageControl : Panel
    {
    }

    /// <summary>
    /// Страница элементов, общих для всех вкладок
    /// </summary>
    public class UltraTabSharedControlsPage : Panel
    {
    }
}
