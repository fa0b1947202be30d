// Stand-in for Infragistics.Win.Appearance and Infragistics.Win.FontData (Infragistics WinForms,
// shared assembly): the set of colours, font, image and text alignment that the controls draw an
// element with. Unset values (Color.Empty, DefaultableBoolean.Default, null) leave the control's own
// value in place. A change raises the internal Changed event, so a control showing the appearance
// redraws.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>
    /// Оформление элемента: цвета, шрифт, изображение, выравнивание текста
    /// </summary>
    public class Appearance
    {
        private object m_image;
        private Image m_imageBackground;
        private Color m_backColor = Color.Empty;
        private Color m_foreColor = Color.Empty;
        private HAlign m_textHAlign = HAlign.Default;
        private string m_textVAlign;

        public Appearance()
        {
            FontData = new FontData();
            FontData.Changed += delegate { OnChanged(); };
        }

        /// <summary>
        /// Изображение: Image, либо ключ (string) или номер (int) в списке изображений владельца
        /// </summary>
        public object Image
        {
            get { return m_image; }
            set { m_image = value; OnChanged(); }
        }

        public Color BackColor
        {
            get { return m_backColor; }
            set { m_backColor = value; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return m_foreColor; }
            set { m_foreColor = value; OnChanged(); }
        }

        public Color BackColor2 { get; set; }

        public Color BorderColor { get; set; }

        public GradientStyle BackGradientStyle { get; set; }

        public GradientAlignment BackGradientAlignment { get; set; }

        public TextTrimming TextTrimming { get; set; }

        public Alpha ThemedElementAlpha { get; set; }

        public HAlign TextHAlign
        {
            get { return m_textHAlign; }
            set { m_textHAlign = value; OnChanged(); }
        }

        /// <summary>
        /// Выравнивание по горизонтали строкой: "Left", "Center", "Right"
        /// </summary>
        public string TextHAlignAsString
        {
            get { return m_textHAlign.ToString(); }
            set { TextHAlign = (HAlign)Enum.Parse(typeof(HAlign), value, true); }
        }

        /// <summary>
        /// Выравнивание по вертикали строкой: "Top", "Middle", "Bottom"
        /// </summary>
        public string TextVAlignAsString
        {
            get { return m_textVAlign; }
            set { m_textVAlign = value; OnChanged(); }
        }

        public FontData FontData { get; private set; }

        public Image ImageBackground
        {
            get { return m_imageBackground; }
            set { m_imageBackground = value; OnChanged(); }
        }

        public ImageBackgroundStyle ImageBackgroundStyle { get; set; }

        /// <summary>
        /// Сбросить цвет фона к значению по умолчанию
        /// </summary>
        public void ResetBackColor()
        {
            BackColor = Color.Empty;
        }

        #region Для элементов управления

        /// <summary>
        /// Raised after any value that changes how the element looks.
        /// </summary>
        internal event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The image itself; a string key or an int index is looked up in the owner's image list.
        /// </summary>
        internal Image ResolveImage(ImageList imageList)
        {
            Image image = m_image as Image;
            if (image != null || m_image == null || imageList == null)
                return image;
            if (m_image is string && imageList.Images.ContainsKey((string)m_image))
                return imageList.Images[(string)m_image];
            if (m_image is int && (int)m_image >= 0 && (int)m_image < imageList.Images.Count)
                return imageList.Images[(int)m_image];
            return null;
        }

        /// <summary>
        /// The text alignment this appearance sets, or the given one where it sets none.
        /// </summary>
        internal ContentAlignment ResolveTextAlign(ContentAlignment defaultAlign)
        {
            int column;
            switch (m_textHAlign)
            {
                case HAlign.Left: column = 0; break;
                case HAlign.Center: column = 1; break;
                case HAlign.Right: column = 2; break;
                default: column = AlignColumn(defaultAlign); break;
            }
            int row;
            switch ((m_textVAlign ?? "").ToLowerInvariant())
            {
                case "top": row = 0; break;
                case "middle": row = 1; break;
                case "bottom": row = 2; break;
                default: row = AlignRow(defaultAlign); break;
            }
            // ContentAlignment values go 1, 2, 4 along a row, and each row is the previous one shifted by 4 bits.
            return (ContentAlignment)((1 << column) << (4 * row));
        }

        private static int AlignColumn(ContentAlignment align)
        {
            int bits = (int)align;
            while (bits > 0xF)
                bits >>= 4;
            return bits == 1 ? 0 : (bits == 2 ? 1 : 2);
        }

        private static int AlignRow(ContentAlignment align)
        {
            int bits = (int)align;
            int row = 0;
            while (bits > 0xF)
            {
                bits >>= 4;
                row++;
            }
            return row;
        }

        /// <summary>
        /// Sets the control's colours and font from the values this appearance sets.
        /// </summary>
        internal void ApplyTo(Control control)
        {
            if (!m_backColor.IsEmpty)
                control.BackColor = m_backColor;
            if (!m_foreColor.IsEmpty)
                control.ForeColor = m_foreColor;
            Font font = FontData.Resolve(control.Font);
            if (font != control.Font)
                control.Font = font;
        }

        #endregion
    }

    /// <summary>
    /// Шрифт оформления: заданные значения заменяют значения шрифта элемента
    /// </summary>
    public class FontData
    {
        private DefaultableBoolean m_bold;
        private DefaultableBoolean m_underline;
        private string m_name;
        private float m_sizeInPoints;

        public DefaultableBoolean Bold
        {
            get { return m_bold; }
            set { m_bold = value; OnChanged(); }
        }

        /// <summary>
        /// Жирность строкой: "True", "False", "Default"
        /// </summary>
        public string BoldAsString
        {
            get { return m_bold.ToString(); }
            set { Bold = (DefaultableBoolean)Enum.Parse(typeof(DefaultableBoolean), value, true); }
        }

        public DefaultableBoolean Underline
        {
            get { return m_underline; }
            set { m_underline = value; OnChanged(); }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; OnChanged(); }
        }

        public float SizeInPoints
        {
            get { return m_sizeInPoints; }
            set { m_sizeInPoints = value; OnChanged(); }
        }

        internal event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The given font with the values set here; the same font object when nothing is set.
        /// </summary>
        internal Font Resolve(Font baseFont)
        {
            if (m_bold == DefaultableBoolean.Default && m_underline == DefaultableBoolean.Default &&
                string.IsNullOrEmpty(m_name) && m_sizeInPoints <= 0)
                return baseFont;
            FontStyle style = baseFont.Style;
            if (m_bold != DefaultableBoolean.Default)
                style = m_bold == DefaultableBoolean.True ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            if (m_underline != DefaultableBoolean.Default)
                style = m_underline == DefaultableBoolean.True ? style | FontStyle.Underline : style & ~FontStyle.Underline;
            string name = string.IsNullOrEmpty(m_name) ? baseFont.FontFamily.Name : m_name;
            float size = m_sizeInPoints > 0 ? m_sizeInPoints : baseFont.SizeInPoints;
            return new Font(name, size, style, GraphicsUnit.Point);
        }
    }
}
