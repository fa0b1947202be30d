namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Режим окна состояния (FormState)
    /// </summary>
    public enum StateMode
    {
        /// <summary>
        /// Состояние лицевого счета
        /// </summary>
        LsState,
        /// <summary>
        /// Исполнение бюджетных обязательств
        /// </summary>
        BoState
    }
}
