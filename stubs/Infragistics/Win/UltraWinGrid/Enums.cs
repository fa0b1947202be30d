// Stand-in for the enumerations of Infragistics.Win.UltraWinGrid (Infragistics WinForms) that the
// client names: only the values the client uses, plus the default value where a property needs one.
namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Доступность ячейки: редактирование, только выбор, недоступна
    /// </summary>
    public enum Activation
    {
        AllowEdit,
        ActivateOnly,
        NoEdit
    }

    /// <summary>
    /// Разрешено ли добавление строк
    /// </summary>
    public enum AllowAddNew
    {
        Default,
        No
    }

    /// <summary>
    /// Перемещение колонок
    /// </summary>
    public enum AllowColMoving
    {
        Default,
        NotAllowed,
        WithinBand
    }

    /// <summary>
    /// Изменение ширины колонок
    /// </summary>
    public enum AllowColSizing
    {
        Default,
        Free
    }

    /// <summary>
    /// Обмен колонок местами
    /// </summary>
    public enum AllowColSwapping
    {
        Default,
        NotAllowed,
        WithinBand
    }

    /// <summary>
    /// Перемещение групп колонок
    /// </summary>
    public enum AllowGroupMoving
    {
        Default,
        NotAllowed,
        WithinGroup
    }

    /// <summary>
    /// Обмен групп колонок местами
    /// </summary>
    public enum AllowGroupSwapping
    {
        Default,
        WithinGroup
    }

    /// <summary>
    /// Операции над несколькими ячейками (копирование, вставка)
    /// </summary>
    public enum AllowMultiCellOperation
    {
        Default,
        None
    }

    /// <summary>
    /// Разрешены ли итоги по колонкам, выбираемые пользователем
    /// </summary>
    public enum AllowRowSummaries
    {
        Default,
        True,
        False,
        BasedOnDataType
    }

    /// <summary>
    /// Подгонка ширины колонок под ширину грида
    /// </summary>
    public enum AutoFitStyle
    {
        None,
        ResizeAllColumns
    }

    /// <summary>
    /// Что делает щелчок по ячейке
    /// </summary>
    public enum CellClickAction
    {
        Default,
        Edit,
        EditAndSelectText,
        RowSelect,
        CellSelect
    }

    /// <summary>
    /// Как подбирается ширина колонки по содержимому
    /// </summary>
    public enum ColumnAutoSizeMode
    {
        Default,
        None,
        VisibleRows,
        SiblingRowsOnly,
        AllRowsInBand
    }

    /// <summary>
    /// Где можно тянуть границу колонки
    /// </summary>
    public enum ColumnSizingArea
    {
        Default,
        EntireColumn
    }

    /// <summary>
    /// Вид редактора ячеек колонки
    /// </summary>
    public enum ColumnStyle
    {
        Default,
        CheckBox,
        Image,
        URL,
        Date,
        Double
    }

    /// <summary>
    /// Где показывается кнопка очистки фильтра
    /// </summary>
    public enum FilterClearButtonLocation
    {
        Default,
        RowAndCell
    }

    /// <summary>
    /// Когда применяется фильтр
    /// </summary>
    public enum FilterEvaluationTrigger
    {
        Default,
        OnCellValueChange
    }

    /// <summary>
    /// Условие фильтра по умолчанию
    /// </summary>
    public enum FilterOperatorDefaultValue
    {
        Default,
        Contains
    }

    /// <summary>
    /// Как пользователь задает фильтр
    /// </summary>
    public enum FilterUIType
    {
        Default,
        FilterRow
    }

    /// <summary>
    /// Что делает щелчок по заголовку колонки
    /// </summary>
    public enum HeaderClickAction
    {
        Default,
        SortSingle,
        SortMulti
    }

    /// <summary>
    /// Вид заголовка над селекторами строк
    /// </summary>
    public enum RowSelectorHeaderStyle
    {
        Default,
        ColumnChooserButton,
        ColumnChooserButtonFixedSize
    }

    /// <summary>
    /// Граница прокрутки строк
    /// </summary>
    public enum ScrollBounds
    {
        ScrollToLastItem,
        ScrollToFill
    }

    /// <summary>
    /// Прокрутка при перетаскивании ползунка
    /// </summary>
    public enum ScrollStyle
    {
        Default,
        Immediate
    }

    /// <summary>
    /// Направление сортировки колонки
    /// </summary>
    public enum SortIndicator
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// Где показывается итог
    /// </summary>
    public enum SummaryPosition
    {
        UseSummaryPositionColumn
    }

    /// <summary>
    /// Вид итога
    /// </summary>
    public enum SummaryType
    {
        Sum
    }

    /// <summary>
    /// Когда изменения строки записываются в источник данных
    /// </summary>
    public enum UpdateMode
    {
        OnRowChangeOrLostFocus,
        OnCellChangeOrLostFocus
    }

    /// <summary>
    /// Показ одного или нескольких уровней данных
    /// </summary>
    public enum ViewStyle
    {
        MultiBand,
        SingleBand
    }

    /// <summary>
    /// Вид уровней: вертикальный или с областью группировки
    /// </summary>
    public enum ViewStyleBand
    {
        Vertical,
        OutlookGroupBy
    }
}
