// Stand-in for the client's RAS (Windows dial-up) helper DialClass, which drives the Windows RAS
// API that Mono lacks. The machine's own network stands in for the dial-up line: the phone book
// has no entries and the connection counts as active.
using System.Collections.Specialized;

namespace VALSANO.Web.SmartBudget.KSDial
{
    /// <summary>
    /// Удаленное подключение (RAS)
    /// </summary>
    public static class DialClass
    {
        /// <summary>
        /// Подключения телефонной книги: ключ - идентификатор, значение - название
        /// </summary>
        public static StringDictionary GetConnectionList()
        {
            return new StringDictionary();
        }

        /// <summary>
        /// Есть ли соединение
        /// </summary>
        public static bool ConnectionIsActive()
        {
            return true;
        }
    }
}
