// Stand-in for Infragistics.Win.Misc.UltraLabel (Infragistics WinForms): a text label drawn with an
// Appearance (colours, font, text alignment).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// Надпись
    /// </summary>
    public class UltraLabel : Label
    {
        private Appearance m_appearance;

        /// <summary>
        /// Оформление надписи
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

        private void Appearance_Changed(object sender, EventArgs e)
        {
            if (m_appearance == null)
                return;
            m_appearance.ApplyTo(this);
            TextAlign = m_appearance.ResolveTextAlign(ContentAlignment.TopLeft);
            Image = m_appearance.ResolveImage(null);
        }
    }
}
