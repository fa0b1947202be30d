namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Immutable named setting: all three values are fixed at construction and exposed read-only.
    /// </summary>
    public class Setting
    {
        private readonly string m_code;
        private readonly string m_name;
        private readonly string m_value;

        /// <summary>
        /// Код настройки
        /// </summary>
        public string Code
        {
            get { return m_code; }
        }

        /// <summary>
        /// Имя настройки
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Значение настройки
        /// </summary>
        public string Value
        {
            get { return m_value; }
        }


        /// <summary>
        /// создание настройки
        /// </summary>
        /// <param name="code">Код настройки</param>
        /// <param name="name">имя настройки</param>
        /// <param name="value">значение настройки</param>
        public Setting(string code, string name, string value)
        {
            // Values are stored as given, with no null or empty checks, so callers must not assume
            // Code is set.
            m_code = code;
            m_name = name;
            m_value = value;
        }
    }
}
