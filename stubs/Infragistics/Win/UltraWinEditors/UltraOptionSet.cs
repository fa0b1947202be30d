// Stand-in for Infragistics.Win.UltraWinEditors.UltraOptionSet (Infragistics WinForms): a group of
// radio buttons, one per ValueListItem, stacked top to bottom. Value is the DataValue of the checked
// item; setting it checks the item with that value.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Группа переключателей
    /// </summary>
    public class UltraOptionSet : Control, ISupportInitialize
    {
        private readonly ValueListItemsCollection m_items = new ValueListItemsCollection();
        private int m_itemSpacingVertical;
        private int m_textIndentation;
        private bool m_useMnemonics = true;

        public UltraOptionSet()
        {
            m_items.Changed += delegate { BuildButtons(); };
            Size = new Size(100, 50);
        }

        /// <summary>
        /// Элементы группы
        /// </summary>
        public ValueListItemsCollection Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Значение (DataValue) выбранного элемента, null - ничего не выбрано
        /// </summary>
        public object Value
        {
            get
            {
                foreach (RadioButton button in Controls)
                    if (button.Checked)
                        return ((ValueListItem)button.Tag).DataValue;
                return null;
            }
            set
            {
                foreach (RadioButton button in Controls)
                {
                    object dataValue = ((ValueListItem)button.Tag).DataValue;
                    button.Checked = Equals(dataValue, value) ||
                                     (dataValue != null && value != null && dataValue.ToString() == value.ToString());
                }
            }
        }

        /// <summary>
        /// Промежуток между переключателями по вертикали
        /// </summary>
        public int ItemSpacingVertical
        {
            get { return m_itemSpacingVertical; }
            set { m_itemSpacingVertical = value; BuildButtons(); }
        }

        /// <summary>
        /// Отступ текста от значка переключателя
        /// </summary>
        public int TextIndentation
        {
            get { return m_textIndentation; }
            set { m_textIndentation = value; BuildButtons(); }
        }

        /// <summary>
        /// Выделять ли символ после &amp; как клавишу доступа
        /// </summary>
        public bool UseMnemonics
        {
            get { return m_useMnemonics; }
            set { m_useMnemonics = value; BuildButtons(); }
        }

        public UIElementBorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Значки переключателей; переключатели рисуются системным стилем
        /// </summary>
        public GlyphInfoBase GlyphInfo { get; set; }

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

        private void BuildButtons()
        {
            object value = Value;
            SuspendLayout();
            while (Controls.Count > 0)
                Controls[0].Dispose();
            int top = 0;
            for (int i = 0; i < m_items.Count; i++)
            {
                RadioButton button = new RadioButton();
                button.Tag = m_items[i];
                button.Text = m_items[i].DisplayText;
                button.UseMnemonic = m_useMnemonics;
                button.AutoSize = true;
                button.Padding = new Padding(m_textIndentation, 0, 0, 0);
                button.Location = new Point(0, top);
                Controls.Add(button);
                top += button.PreferredSize.Height + m_itemSpacingVertical;
            }
            ResumeLayout(true);
            if (value != null)
                Value = value;
        }
    }
}
