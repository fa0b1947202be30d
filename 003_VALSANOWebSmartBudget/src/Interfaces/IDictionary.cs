/*
 * Describes a lookup dictionary. It has filter and marker switches, chosen values as single or
 * multi-column arrays, selected links, Prepare and Show calls, and column and length queries.
 */
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IDictionary
    {
        bool MarkerEnabled { get; set; }
        bool Filtered { get; set; }
        string CustomFilter { get; set; }

        string[] Values { get; }
        string[][] MultiValues { get; }
        string[] SelectedLinks { get; set; }

        bool Prepare();
        bool Show();

        string GetColumnsFields();
        int GetMaxLength(string field);
        object[][] GetAllValues();
    }
}
