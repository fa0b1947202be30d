// Stand-in for Infragistics.Win.UltraWinMaskedEdit.MaskMode (Infragistics WinForms): how a masked
// value is handed over, with or without the mask's literals.
namespace Infragistics.Win.UltraWinMaskedEdit
{
    /// <summary>
    /// Вид значения поля с маской
    /// </summary>
    public enum MaskMode
    {
        Raw
    }
}
