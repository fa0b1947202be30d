// Stand-in for Infragistics.Win.UltraWinEditors.UltraDateTimeEditor (Infragistics WinForms): a date
// editor with a drop-down calendar. It is the system date picker; setting DateTime or Value in code
// raises ValueChanged and TextChanged when the date changes, as a user's edit does. The editor keeps any
// date (designer code sets DateTime.MinValue); the picker shows it within the dates it can show.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Поле ввода даты
    /// </summary>
    public class UltraDateTimeEditor : DateTimePicker, ISupportInitialize
    {
        private Appearance m_appearance;
        private DateTime m_dateTime;
        private bool m_settingValue;

        public UltraDateTimeEditor()
        {
            Format = DateTimePickerFormat.Short;
            m_dateTime = base.Value;
        }

        /// <summary>
        /// Дата поля
        /// </summary>
        public DateTime DateTime
        {
            get { return m_dateTime; }
            set { SetDateTime(value); }
        }

        /// <summary>
        /// Значение поля (дата)
        /// </summary>
        public new object Value
        {
            get { return m_dateTime; }
            set { SetDateTime(Convert.ToDateTime(value)); }
        }

        /// <summary>
        /// Оформление поля: цвета и шрифт
        /// </summary>
        public Appearance Appearance
        {
            get { return m_appearance; }
            set
            {
                if (m_appearance != null)
                    m_appearance.Changed -= Appearance_Changed;
                m_appearance = value;
                if (m_appearance != null)
                    m_appearance.Changed += Appearance_Changed;
                Appearance_Changed(this, EventArgs.Empty);
            }
        }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Lays the control out once the designer has set all its properties.
        /// </summary>
        public void EndInit()
        {
            PerformLayout();
        }

        private void SetDateTime(DateTime value)
        {
            bool changed = value != m_dateTime;
            m_dateTime = value;
            m_settingValue = true;
            try
            {
                base.Value = value < MinDate ? MinDate : (value > MaxDate ? MaxDate : value);
            }
            finally
            {
                m_settingValue = false;
            }
            if (changed)
                RaiseValueChanged();
        }

        /// <summary>
        /// The picker's date changed: by the user, or (ignored here) by SetDateTime.
        /// </summary>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            if (m_settingValue)
                return;
            m_dateTime = base.Value;
            RaiseValueChanged();
        }

        private void RaiseValueChanged()
        {
            base.OnValueChanged(EventArgs.Empty);
            OnTextChanged(EventArgs.Empty);
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            if (m_appearance != null)
                m_appearance.ApplyTo(this);
        }
    }
}
