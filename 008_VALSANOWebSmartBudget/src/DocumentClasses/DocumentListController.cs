/*
 * Connects a DocumentList model and a DocumentListView in both directions. The model's row-added,
 * changed and refresh events are forwarded to the view, and the view's cell edits are written back
 * into the model. AssignDocList must supply both objects before Init, because Init subscribes
 * through both fields.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    class DocumentListController
    {
        DocumentList m_doclist;
        DocumentListView m_view;

        internal void AssignDocList(DocumentList list, DocumentListView view)
        {
            m_doclist = list;
            m_view = view;
        }

        public void Init()
        {
            m_doclist.AfterAddRow += model_OnAddRow;
            m_doclist.Changed += model_OnChanged;
            m_doclist.AfterRefresh += model_OnAfterRefresh;

            m_view.CellChange += view_OnCellChange;
        }

        private bool model_OnAddRow(IDataCoordinates coord, object value)
        {
            return m_view.OnAfterAddRow(coord);
        }

        private bool model_OnChanged(IDataCoordinates coord, object value)
        {
            return m_view.SetValue(coord, value);
        }

        private void model_OnAfterRefresh(object sender, EventArgs e)
        {
            m_view.Refresh();
        }

        /// <summary>
        /// Returns the model's SetValue result to the view's CellChange event.
        /// </summary>
        private bool view_OnCellChange(IDataCoordinates coord, object value)
        {
            return m_doclist.SetValue(coord, value); 
        }
    }
}
