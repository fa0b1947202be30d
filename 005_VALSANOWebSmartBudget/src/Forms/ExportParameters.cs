namespace VALSANO.Web.SmartBudget.Forms
{
  using System.Collections.Specialized;

  /// <summary>
  /// Параметры выгрузки информации для ИФНС (приказ 28н): период, типы документов, отборы
  /// </summary>
  public class ExportParameters
  {
    /// <summary>
    /// Начало периода (ГГГГММДД)
    /// </summary>
    public string beginDate;

    /// <summary>
    /// Конец периода (ГГГГММДД)
    /// </summary>
    public string endDate;

    /// <summary>
    /// Не создавать пустые файлы: "1" или "0"
    /// </summary>
    public string notCreateEmptyFiles;

    /// <summary>
    /// Типы выгружаемых документов ("1", "5")
    /// </summary>
    public StringCollection documentTypes;

    /// <summary>
    /// Выбранные записи каждого отбора (через запятую; пусто - все)
    /// </summary>
    public string[] links;

    /// <summary>
    /// Фильтры строк отборов в object_var
    /// </summary>
    public string[] rowFilters;

    /// <summary>
    /// Названия отборов для сообщений
    /// </summary>
    public string[] selectionNames;
  }
}
