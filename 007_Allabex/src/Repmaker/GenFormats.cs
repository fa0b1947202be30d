namespace Allabex.Repmaker
{
    /// <summary>
    /// Формат генерируемых отчетов (номер в настройке NASTR_SERVER_REPORT_MODE)
    /// </summary>
    public enum GenFormats
    {
        /// <summary>
        /// Не указан (отчет строится в HTML)
        /// </summary>
        None,
        Excel,
        /// <summary>
        /// OpenOffice Calc
        /// </summary>
        Calc,
        HTML,
        /// <summary>
        /// Данные в DBF для генератора в Excel на клиенте
        /// </summary>
        DBF
    }
}
