// Stand-in for Infragistics.Shared.ResourceCustomizer (Infragistics WinForms, shared assembly): the
// strings a control assembly shows (menu items, prompts), which the program may replace by name. Each
// control namespace has one static customizer (its Resources.Customizer), so a replaced string applies
// to every control of that kind in the process.
using System.Collections.Generic;

namespace Infragistics.Shared
{
    /// <summary>
    /// Замена строк, которые показывают элементы управления
    /// </summary>
    public class ResourceCustomizer
    {
        private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

        internal ResourceCustomizer()
        {
        }

        /// <summary>
        /// Заменить строку с данным именем
        /// </summary>
        public void SetCustomizedString(string name, string customizedText)
        {
            m_strings[name] = customizedText;
        }

        /// <summary>
        /// The replaced string with this name, or the given default when it was not replaced.
        /// </summary>
        internal string GetString(string name, string defaultText)
        {
            string text;
            return m_strings.TryGetValue(name, out text) ? text : defaultText;
        }
    }
}
