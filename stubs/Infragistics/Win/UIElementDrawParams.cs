// Stand-in for Infragistics.Win.UIElementDrawParams and Infragistics.Win.GlyphInfoBase (Infragistics
// WinForms, shared assembly): the glyph set that an option set draws its radio buttons with. The
// option set here shows the system's radio buttons, so the glyph set is only kept.
namespace Infragistics.Win
{
    /// <summary>
    /// Набор значков переключателей
    /// </summary>
    public class GlyphInfoBase
    {
        internal GlyphInfoBase()
        {
        }
    }

    /// <summary>
    /// Параметры рисования элементов
    /// </summary>
    public class UIElementDrawParams
    {
        /// <summary>
        /// Значки переключателей в стиле Office 2007
        /// </summary>
        public static readonly GlyphInfoBase Office2007RadioButtonGlyphInfo = new GlyphInfoBase();
    }
}
