/*
 * Declares the dictionary-call, validation and change events on table cells, each using
 * ColumnHandler; the provider interface adds a bool-returning method per event.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IBaseEvents
    {
        event ColumnHandler CallDictionary;
        event ColumnHandler Validate;
        event ColumnHandler Changed;
    }

    public interface IBaseEventsProvider : IBaseEvents
    {
        bool OnCallDictionary(IDataCoordinates coord, object value);
        bool OnValidate(IDataCoordinates coord, object value);
        bool OnChanged(IDataCoordinates coord, object value);
    }
}
