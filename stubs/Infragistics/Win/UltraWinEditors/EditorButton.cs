// Stand-in for Infragistics.Win.UltraWinEditors.EditorButton, EditorButtonsCollection,
// EditorButtonEventArgs and EditorButtonEventHandler (Infragistics WinForms): a button shown inside a
// text editor, at its right edge. A click on it raises its Click event with the button as sender.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// Обработчик нажатия кнопки редактора
    /// </summary>
    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    /// <summary>
    /// Данные события нажатия кнопки редактора
    /// </summary>
    public class EditorButtonEventArgs : EventArgs
    {
        internal EditorButtonEventArgs()
        {
        }
    }

    /// <summary>
    /// Кнопка внутри редактора
    /// </summary>
    public class EditorButton
    {
        private string m_text;

        public EditorButton()
            : this(null)
        {
        }

        public EditorButton(string key)
        {
            Key = key;
            Appearance = new Appearance();
            Appearance.Changed += delegate { OnChanged(); };
        }

        internal string Key { get; private set; }

        public object Tag { get; set; }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; OnChanged(); }
        }

        public Appearance Appearance { get; private set; }

        /// <summary>
        /// Стиль рисования кнопки; кнопка рисуется системным стилем
        /// </summary>
        public UIElementButtonStyle ButtonStyle { get; set; }

        /// <summary>
        /// Нажатие кнопки
        /// </summary>
        public event EditorButtonEventHandler Click;

        #region Для редактора

        internal event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the button shown for this editor button is clicked.
        /// </summary>
        internal void PerformClick()
        {
            if (Click != null)
                Click(this, new EditorButtonEventArgs());
        }

        /// <summary>
        /// Creates the system button that shows this editor button.
        /// </summary>
        internal Button CreateButton()
        {
            Button button = new Button();
            button.Dock = DockStyle.Right;
            button.TabStop = false;
            button.FlatStyle = FlatStyle.System;
            button.Click += delegate { PerformClick(); };
            EventHandler update = delegate
            {
                button.Text = m_text;
                button.Image = Appearance.ResolveImage(null);
                int width = button.Image != null ? button.Image.Width + 8 : 0;
                if (!string.IsNullOrEmpty(m_text))
                    width += TextRenderer.MeasureText(m_text, button.Font).Width + 8;
                button.Width = Math.Max(width, 20);
            };
            Changed += update;
            button.Disposed += delegate { Changed -= update; };
            update(this, EventArgs.Empty);
            return button;
        }

        #endregion
    }

    /// <summary>
    /// Кнопки редактора
    /// </summary>
    public class EditorButtonsCollection
    {
        private readonly List<EditorButton> m_buttons = new List<EditorButton>();
        private readonly Control m_owner;

        internal EditorButtonsCollection(Control owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Добавить кнопку; возвращает ее номер
        /// </summary>
        public int Add(EditorButton button)
        {
            if (button == null)
                throw new ArgumentNullException("button");
            m_buttons.Add(button);
            // Added after the text box, the button docks first and the text box fills the rest.
            m_owner.Controls.Add(button.CreateButton());
            return m_buttons.Count - 1;
        }

        public EditorButton this[int index]
        {
            get { return m_buttons[index]; }
        }
    }
}
