// Stand-in for Infragistics.Win.UltraWinEditors.UltraComboEditor (Infragistics WinForms): a drop-down
// list of ValueListItems (value and text). The list is shown by a system combo box inside. A change of
// the selected item, in code or by the user, raises SelectionChanged and ValueChanged; text typed into
// the editable box raises ValueChanged.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Выпадающий список
    /// </summary>
    public class UltraComboEditor : Control, ISupportInitialize
    {
        // Created before the base constructor runs, which already reads the overridden Text and BackColor.
        private readonly ComboBox m_comboBox = new ComboBox();
        private readonly ValueListItemsCollection m_items = new ValueListItemsCollection();
        private Appearance m_appearance;
        private DropDownStyle m_dropDownStyle;

        public UltraComboEditor()
        {
            m_comboBox.Dock = DockStyle.Fill;
            m_comboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
            m_comboBox.TextChanged += ComboBox_TextChanged;
            m_comboBox.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
            Controls.Add(m_comboBox);
            m_items.Changed += Items_Changed;
            Size = new Size(100, 21);
        }

        /// <summary>
        /// Элементы списка
        /// </summary>
        public ValueListItemsCollection Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Номер выбранного элемента, -1 - ничего не выбрано
        /// </summary>
        public int SelectedIndex
        {
            get { return m_comboBox.SelectedIndex; }
            set { m_comboBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Выбранный элемент или null
        /// </summary>
        public ValueListItem SelectedItem
        {
            get { return m_comboBox.SelectedItem as ValueListItem; }
        }

        public override string Text
        {
            get { return m_comboBox.Text; }
            set { m_comboBox.Text = value; }
        }

        /// <summary>
        /// Цвет фона поля
        /// </summary>
        public override Color BackColor
        {
            get { return m_comboBox.BackColor; }
            set { m_comboBox.BackColor = value; }
        }

        /// <summary>
        /// DropDownList - выбор только из списка, иначе в поле можно вводить текст
        /// </summary>
        public DropDownStyle DropDownStyle
        {
            get { return m_dropDownStyle; }
            set
            {
                m_dropDownStyle = value;
                m_comboBox.DropDownStyle = value == DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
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

        public UIElementButtonStyle ButtonStyle { get; set; }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        public bool ShowOverflowIndicator { get; set; }

        /// <summary>
        /// Изменилось значение (выбранный элемент или введенный текст)
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Изменился выбранный элемент
        /// </summary>
        public event EventHandler SelectionChanged;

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

        private void Items_Changed(object sender, EventArgs e)
        {
            // Items added at the end are appended; any other change rebuilds the list, which clears
            // the selection.
            bool appended = m_comboBox.Items.Count <= m_items.Count;
            for (int i = 0; appended && i < m_comboBox.Items.Count; i++)
                appended = m_comboBox.Items[i] == m_items[i];
            if (!appended)
                m_comboBox.Items.Clear();
            for (int i = m_comboBox.Items.Count; i < m_items.Count; i++)
                m_comboBox.Items.Add(m_items[i]);
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        private void ComboBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
            // Text typed into the box is the value; a text that comes from selecting an item has
            // already been reported by SelectedIndexChanged.
            if (m_comboBox.SelectedIndex < 0 && m_comboBox.DropDownStyle != ComboBoxStyle.DropDownList && ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            if (m_appearance != null)
                m_appearance.ApplyTo(m_comboBox);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_comboBox.Focus();
        }
    }
}
