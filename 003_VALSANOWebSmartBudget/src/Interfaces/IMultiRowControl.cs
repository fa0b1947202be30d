namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Интерфейс мультиграницы
    /// </summary>
    public interface IMultiRowControl : IMultiRow
    {
        /// <summary>
        /// The parameterless overload works on the control's own current position.
        /// </summary>
        bool AddRow();
        IDataCoordinates GetActiveCellCoord();
        /// <summary>
        /// Аналиог одноименного метода в ControlMultiRow, сделан, для избежания Reflection'а
        /// </summary>
        /// <param name="rowNum"></param>
        /// <param name="state"></param>
        void SetRowEditable(int rowNum, bool state);
    }
}
