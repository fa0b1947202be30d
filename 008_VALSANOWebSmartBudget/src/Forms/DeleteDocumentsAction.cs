namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Какие документы удалять
    /// </summary>
    public enum DeleteDocumentsAction
    {
        /// <summary>
        /// Удаление отменено
        /// </summary>
        None,
        /// <summary>
        /// Только локальные документы
        /// </summary>
        LocalOnly,
        /// <summary>
        /// Локальные и серверные документы
        /// </summary>
        All
    }
}
