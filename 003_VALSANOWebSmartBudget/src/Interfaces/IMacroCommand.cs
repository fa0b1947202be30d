/*
 * Both interfaces execute at data coordinates with a validate flag and a value; only IMacroCommand
 * raises StatusCalculated.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IMacroCommand
    {
        event ColumnHandler StatusCalculated;
        bool Execute(IDataCoordinates coord, bool validate, object value);
    }
    public interface IMacroOperation
    {
        bool Execute(IDataCoordinates coord, bool validate, object value);
    }
}
