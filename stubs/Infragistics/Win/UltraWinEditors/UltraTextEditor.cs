// Stand-in for Infragistics.Win.UltraWinEditors.UltraTextEditor (Infragistics WinForms): a text box
// with optional buttons at its right edge (ButtonsRight). The text is edited in a system text box
// inside; its TextChanged and key events are raised as the editor's own.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Поле ввода текста с кнопками
    /// </summary>
    public class UltraTextEditor : Control, ISupportInitialize
    {
        // Created before the base constructor runs, which already reads the overridden Text and BackColor.
        private readonly TextBox m_textBox = new TextBox();
        private Appearance m_appearance;

        public UltraTextEditor()
        {
            m_textBox.Dock = DockStyle.Fill;
            m_textBox.TextChanged += delegate(object sender, EventArgs e) { OnTextChanged(e); };
            m_textBox.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
            m_textBox.KeyPress += delegate(object sender, KeyPressEventArgs e) { OnKeyPress(e); };
            m_textBox.KeyUp += delegate(object sender, KeyEventArgs e) { OnKeyUp(e); };
            Controls.Add(m_textBox);
            ButtonsRight = new EditorButtonsCollection(this);
            Size = new Size(100, 21);
        }

        public override string Text
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        /// <summary>
        /// Цвет фона поля ввода
        /// </summary>
        public override Color BackColor
        {
            get { return m_textBox.BackColor; }
            set { m_textBox.BackColor = value; }
        }

        public bool ReadOnly
        {
            get { return m_textBox.ReadOnly; }
            set { m_textBox.ReadOnly = value; }
        }

        public bool Multiline
        {
            get { return m_textBox.Multiline; }
            set
            {
                m_textBox.Multiline = value;
                PerformLayout();
            }
        }

        public char PasswordChar
        {
            get { return m_textBox.PasswordChar; }
            set { m_textBox.PasswordChar = value; }
        }

        public ScrollBars Scrollbars
        {
            get { return m_textBox.ScrollBars; }
            set { m_textBox.ScrollBars = value; }
        }

        /// <summary>
        /// Попадает ли поле в обход по Tab
        /// </summary>
        public new bool TabStop
        {
            get { return m_textBox.TabStop; }
            set
            {
                base.TabStop = value;
                m_textBox.TabStop = value;
            }
        }

        /// <summary>
        /// Кнопки у правого края поля
        /// </summary>
        public EditorButtonsCollection ButtonsRight { get; private set; }

        /// <summary>
        /// Оформление поля: цвета, шрифт, выравнивание текста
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

        public bool ShowOverflowIndicator { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// Очистить текст
        /// </summary>
        public void Clear()
        {
            m_textBox.Clear();
        }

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

        private void Appearance_Changed(object sender, EventArgs e)
        {
            if (m_appearance == null)
                return;
            m_appearance.ApplyTo(m_textBox);
            switch (m_appearance.TextHAlign)
            {
                case HAlign.Center: m_textBox.TextAlign = HorizontalAlignment.Center; break;
                case HAlign.Right: m_textBox.TextAlign = HorizontalAlignment.Right; break;
                case HAlign.Left: m_textBox.TextAlign = HorizontalAlignment.Left; break;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_textBox.Focus();
        }
    }
}
