// Stand-in for Infragistics.Win.UltraWinGrid.Resources (Infragistics WinForms): the strings that the
// grid shows (the group-by box prompt, its buttons' tool tip), which the program may replace by name.
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Строки грида
    /// </summary>
    public class Resources
    {
        private static readonly ResourceCustomizer s_customizer = new ResourceCustomizer();

        private Resources()
        {
        }

        /// <summary>
        /// Замена строк для всех гридов процесса
        /// </summary>
        public static ResourceCustomizer Customizer
        {
            get { return s_customizer; }
        }
    }
}
