using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using System.Windows.Forms;

using KSCommon.Services;

using Infragistics.Win.UltraWinGrid;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Ways to change checkbox states across a list relative to the current item. Only the first
    /// four values have explicit numbers; DeselectAll and SelectAll continue as 4 and 5, so
    /// inserting a value before them shifts their numbers.
    /// </summary>
    public enum ChecksSelectMode
    {
        /// <summary>
        /// Инвертировать состояние выделения
        /// </summary>
        Inverse = 0,
        /// <summary>
        /// Выделить всё от начала до текущего
        /// </summary>
        FromBeginToCurrent = 1,
        /// <summary>
        /// Выделить от текущего до конца
        /// </summary>
        FromCurrentToEnd = 2,
        /// <summary>
        /// От первого выделенного по последнего
        /// </summary>
        BeetweenChecked = 3,
        /// <summary>
        /// Развыделить всё
        /// </summary>
        DeselectAll,
        /// <summary>
        /// Выделить всё
        /// </summary>
        SelectAll
    }
}
