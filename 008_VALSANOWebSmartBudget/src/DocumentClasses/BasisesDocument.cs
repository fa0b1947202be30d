/*
 * Builds a document with code "0" and no document list, whose loaded values hold only the table
 * the caller passes in.
 */
using System.Xml.Serialization;

using System.Data;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
	public class BasisesDocument : Document
	{
		public BasisesDocument(VALSANO.Web.SmartBudget.Interfaces.IDocumentSchema schema)
			: base(schema, "0", (VALSANO.Web.SmartBudget.Interfaces.IDocumentList)null)
		{
		}

		public void LoadBasisValues(DataTable table)
		{
			// The copy is emptied of its tables, so the given table becomes its only table.
			m_loadedValues = m_documentValues.Copy();
			m_loadedValues.Tables.Clear();
			m_loadedValues.Tables.Add(table);
		}
	}
}
