namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Перечисление типов работы справочника S3
    /// </summary>
    public enum ReferFormMode
    {
        Sort,
        Total,
        Search,
        Default
    }
}
