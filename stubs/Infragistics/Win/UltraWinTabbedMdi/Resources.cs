// Stand-in for Infragistics.Win.UltraWinTabbedMdi.Resources (Infragistics WinForms): the strings that
// tabbed MDI shows (the menu of a tab), which the program may replace by name.
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabbedMdi
{
    /// <summary>
    /// Строки вкладок окон
    /// </summary>
    public class Resources
    {
        private static readonly ResourceCustomizer s_customizer = new ResourceCustomizer();

        private Resources()
        {
        }

        /// <summary>
        /// Замена строк для всех вкладок окон процесса
        /// </summary>
        public static ResourceCustomizer Customizer
        {
            get { return s_customizer; }
        }
    }
}
