// Stand-in for the string table Padej.Localization (an outside assembly of localised texts, not in
// the repository). It holds the texts the program reads: DOC_SETT_039_, the stored form of a
// condition of a primary format, which the web service parses (DocSettingsService).
namespace Padej.Localization
{
    /// <summary>
    /// Локализованные строки
    /// </summary>
    public static class Words
    {
        /// <summary>
        /// Условие формата строки: "#", два разделителя, поле, знак и значение через разделитель, "#"
        /// </summary>
        public static string DOC_SETT_039_
        {
            get { return "#\u007F\u007F{0}\u007F{1}\u007F{2}#"; }
        }
    }
}
