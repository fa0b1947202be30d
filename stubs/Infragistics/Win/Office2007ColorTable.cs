// Stand-in for Infragistics.Win.Office2007ColorTable (Infragistics WinForms, shared assembly): the
// process-wide Office 2007 colour scheme. The controls here draw with the system colours, so the
// scheme is only kept.
namespace Infragistics.Win
{
    /// <summary>
    /// Цвета стиля Office 2007
    /// </summary>
    public class Office2007ColorTable
    {
        /// <summary>
        /// Цветовая схема для всех элементов процесса
        /// </summary>
        public static Office2007ColorScheme ColorScheme { get; set; }
    }
}
