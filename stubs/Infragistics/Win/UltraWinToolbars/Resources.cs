// Stand-in for Infragistics.Win.UltraWinToolbars.Resources (Infragistics WinForms): the strings that
// the toolbars show (the MDI window list's commands), which the program may replace by name.
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Строки панелей инструментов
    /// </summary>
    public class Resources
    {
        private static readonly ResourceCustomizer s_customizer = new ResourceCustomizer();

        private Resources()
        {
        }

        /// <summary>
        /// Замена строк для всех панелей инструментов процесса
        /// </summary>
        public static ResourceCustomizer Customizer
        {
            get { return s_customizer; }
        }
    }
}
