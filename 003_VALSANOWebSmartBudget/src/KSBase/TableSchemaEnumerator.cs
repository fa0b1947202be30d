/*
 * Wraps a schema dictionary's value enumerator as a non-generic IEnumerator, so schemas come out
 * in the dictionary's own order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Перечислитель схем таблиц коллекции TableSchemaCollection.
    /// </summary>
    public class TableSchemaEnumerator : IEnumerator
    {
        private readonly IEnumerator<TableSchema> m_enumerator;

        public TableSchemaEnumerator(Dictionary<string, TableSchema> tableSchemas)
        {
            m_enumerator = tableSchemas.Values.GetEnumerator();
        }

        public object Current
        {
            get { return m_enumerator.Current; }
        }

        /// <summary>
        /// Throws if the dictionary changes after this enumerator is created.
        /// </summary>
        public bool MoveNext()
        {
            return m_enumerator.MoveNext();
        }

        public void Reset()
        {
            m_enumerator.Reset();
        }
    }
}
