/*
 * Searches a form's control tree depth first and returns the first control of a type, or the first
 * tool strip item with exact text, or null when nothing matches.
 */
using System.Windows.Forms;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Finds what a user would click in a form's controls.
    /// </summary>
    internal static class Ui
    {
        public static T FindControl<T>(Control control) where T : Control
        {
            // The root itself is never tested, and each child is tested before its descendants.
            foreach (Control child in control.Controls)
            {
                T found = child as T ?? FindControl<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static ToolStripItem FindItem(Control control, string text)
        {
            ToolStrip strip = control as ToolStrip;
            // Only this strip's own Items are compared, case-sensitively, so drop-down subitems
            // are not found.
            if (strip != null)
                foreach (ToolStripItem item in strip.Items)
                    if (item.Text == text)
                        return item;
            foreach (Control child in control.Controls)
            {
                ToolStripItem found = FindItem(child, text);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
