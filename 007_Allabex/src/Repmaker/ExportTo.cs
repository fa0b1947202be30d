namespace Allabex.Repmaker
{
    /// <summary>
    /// Вид отчета, который строит генератор (Repmaker.reportType)
    /// </summary>
    public static class ExportTo
    {
        /// <summary>
        /// Книга Excel (.xls)
        /// </summary>
        public const int create_excel = 1;

        /// <summary>
        /// Документ OpenOffice Calc (.ods)
        /// </summary>
        public const int create_calc = 2;

        /// <summary>
        /// Страница HTML (.htm), по файлу на лист шаблона
        /// </summary>
        public const int create_html = 4;
    }
}
