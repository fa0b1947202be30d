/*
 * Holds three column event handlers, for the dictionary call, validation and change, and raises
 * each through a virtual On method that returns a bool. Subscriptions go through synchronized
 * accessors, and each raiser returns true when nobody is subscribed.
 */
using System.Runtime.CompilerServices;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Controls
{
    public class BaseEventsProvider : IBaseEventsProvider, IBaseEvents
    {
        private ColumnHandler m_dictionaryHandler; // вызов справочника по кнопке F1
        /// <summary>
        /// MethodImplOptions.Synchronized locks on this instance, so adds and removes made from
        /// different threads do not lose handlers.
        /// </summary>
        public event ColumnHandler CallDictionary
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_dictionaryHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_dictionaryHandler -= value; }
        }

        private ColumnHandler m_validateHandler;   // происходит перед попыткой завершить редактирование
        public event ColumnHandler Validate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_validateHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_validateHandler -= value; }
        }
        
        private ColumnHandler m_changedHandler;    // происходит после завершения редактирования ячейки
        public event ColumnHandler Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_changedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_changedHandler -= value; }
        }

        /// <summary>
        /// With several subscribers the multicast call runs them all but returns only the last
        /// handler's result; derived classes can override this method to change that.
        /// </summary>
        public virtual bool OnCallDictionary(IDataCoordinates coord, object value)
        {
            if (m_dictionaryHandler == null) return true;
            return m_dictionaryHandler(coord, value);
        }

        public virtual bool OnValidate(IDataCoordinates coord, object value)
        {
            if (m_validateHandler == null) return true;
            return m_validateHandler(coord, value);
        }

        public virtual bool OnChanged(IDataCoordinates coord, object value)
        {
            if (m_changedHandler == null) return true;
            return m_changedHandler(coord, value);
        }
    }
}
