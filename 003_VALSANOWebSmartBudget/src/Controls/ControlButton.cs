using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Controls
{
    /// <summary>
    /// Кнопка карточки документа (поле вида button): ее нажатие - действие документа
    /// </summary>
    public class ControlButton : Button
    {
        /// <summary>
        /// Нажата кнопка
        /// </summary>
        public event EventHandler ButtonAction;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            EventHandler handler = ButtonAction;
            if (handler != null)
                handler(this, e);
        }
    }
}
