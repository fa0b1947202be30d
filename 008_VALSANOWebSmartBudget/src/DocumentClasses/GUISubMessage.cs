namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Сообщения документа его представлению (карточке)
    /// </summary>
    public enum GUISubMessage
    {
        /// <summary>
        /// Разрешить или запретить поле ("1.поле", bool)
        /// </summary>
        SET_FLDENABLED,
        /// <summary>
        /// Показать закладку (код закладки, bool)
        /// </summary>
        FINDTABPAGE,
        /// <summary>
        /// Перейти к значению ("таблица.поле", {номер строки})
        /// </summary>
        FOCUS_ITEM
    }

    /// <summary>
    /// Аргумент сообщения документа: элемент карточки и значения
    /// </summary>
    public class GUISubMessageArg
    {
        /// <summary>
        /// Аргумент с признаком (разрешить поле, показать закладку)
        /// </summary>
        public GUISubMessageArg(string target, bool state)
            : this(target, new object[] { state })
        {
        }

        /// <summary>
        /// Аргумент со значениями
        /// </summary>
        public GUISubMessageArg(string target, object[] values)
        {
            Target = target ?? "";
            Values = values ?? new object[0];
        }

        /// <summary>
        /// Элемент карточки: "номер таблицы.поле", "таблица.поле" или код закладки
        /// </summary>
        public string Target { get; private set; }

        /// <summary>
        /// Значения
        /// </summary>
        public object[] Values { get; private set; }

        /// <summary>
        /// Признак (первое значение)
        /// </summary>
        public bool State
        {
            get { return Values.Length > 0 && Values[0] is bool && (bool)Values[0]; }
        }
    }
}
