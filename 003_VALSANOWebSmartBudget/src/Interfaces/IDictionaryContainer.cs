/*
 * Returns the dictionary that serves the cell at given data coordinates.
 */
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IDictionaryContainer
    {
        IDictionary GetDictionary(IDataCoordinates coord);
    }
}
