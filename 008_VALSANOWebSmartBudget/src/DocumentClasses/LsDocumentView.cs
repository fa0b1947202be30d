/*
 * Extends a document view so that the first button found among its controls raises DocumentAction,
 * and its lower-left corner gives an anchor point. Init must run first to hook that button. Around
 * each dictionary call and validation, SaveDate keeps the value at the first alias and field
 * listed for "1.date", and RestoreDate writes it back afterwards.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Data;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Controls;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
	internal class LsDocumentView : DocumentView
	{
		public event EventHandler DocumentAction;
		ControlButton m_button;
		object m_dateValue;
		public override void Init()
		{
			base.Init();
			ControlButton[] buttons = CommonUtils.GetControls<ControlButton>(Controls);
			// With no button, DocumentAction never fires and GetAnchorPoint returns (0, 0).
			if (buttons == null || buttons.Length == 0)
				return;
			m_button = buttons[0];
			m_button.ButtonAction += new EventHandler(button_OnButtonAction);
		}
		void button_OnButtonAction(object sender, EventArgs e)
		{
			if (DocumentAction != null)
				DocumentAction(sender, e);
		}
		public Point GetAnchorPoint()
		{
			int x = 0;
			int y = 0;
			if (m_button != null)
			{
				Rectangle r = m_button.Bounds;
				x = r.Left;
				y = r.Bottom;
			}
			return new Point(x, y);
		}
		public override bool OnCallDictionary(IDataCoordinates coord, object value)
		{
			SaveDate();
			bool result = base.OnCallDictionary(coord, value);
			RestoreDate();
			return result;
		}
		public override bool OnValidate(IDataCoordinates coord, object value)
		{
			// The date typed in its own field is kept.
			string[][] d = Model.GetCallAliases("1.date");
			// When the date field itself is being validated, the save and restore are skipped,
			// since restoring would undo the new date.
			if (coord.Alias.Equals(d[0][0], StringComparison.InvariantCultureIgnoreCase) && coord.Field.Equals(d[0][1], StringComparison.InvariantCultureIgnoreCase))
				return base.OnValidate(coord, value);
			SaveDate();
			bool result = base.OnValidate(coord, value);
			RestoreDate();
			return result;
		}
		void SaveDate()
		{
			string[][] c = Model.GetCallAliases("1.date");			
			m_dateValue = Model.GetValue(new DataCoordinates(c[0][0],c[0][1]));
		}
		void RestoreDate()
		{
			string[][] c = Model.GetCallAliases("1.date");
			Model.SetValue(new DataCoordinates(c[0][0], c[0][1]), m_dateValue);
		}
	}
}
