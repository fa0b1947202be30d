/*
 * Connects an LsDocumentView to its LsDocument: after base initialization, Init casts the
 * controller's model and view and routes the view's DocumentAction event to the model's
 * OnButtonAction.
 */
using System;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
	internal class LsDocumentController : DocumentController
	{
		LsDocument m_lsModel;
		LsDocumentView m_lsView;

		public override void Init()
		{
			base.Init();
			m_lsModel = (LsDocument)(m_model);
			m_lsView = (LsDocumentView)m_view;
			m_lsView.DocumentAction += new EventHandler(view_OnDocumentAction);
		}
		/// <summary>
		/// Forwards the view's button action to the model.
		/// </summary>
		void view_OnDocumentAction(object sender, EventArgs e)
		{
			m_lsModel.OnButtonAction();
		}
	}
}
