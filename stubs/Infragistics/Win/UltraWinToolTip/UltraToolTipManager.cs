// Stand-in for Infragistics.Win.UltraWinToolTip.UltraToolTipManager (Infragistics WinForms): shows the
// tooltips set for controls with SetUltraToolTip, through the system tooltip. The title and icon a
// tooltip does not set come from the manager.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolTip
{
    /// <summary>
    /// Всплывающие подсказки элементов формы
    /// </summary>
    public class UltraToolTipManager : Component
    {
        private readonly Dictionary<Control, ToolTip> m_toolTips = new Dictionary<Control, ToolTip>();
        private int m_autoPopDelay = 5000;

        public UltraToolTipManager(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>
        /// Форма, на которой показываются подсказки
        /// </summary>
        public ContainerControl ContainingControl { get; set; }

        /// <summary>
        /// Сколько миллисекунд показывается подсказка
        /// </summary>
        public int AutoPopDelay
        {
            get { return m_autoPopDelay; }
            set
            {
                m_autoPopDelay = value;
                foreach (ToolTip toolTip in m_toolTips.Values)
                    toolTip.AutoPopDelay = value;
            }
        }

        /// <summary>
        /// Значок подсказок, у которых он не задан
        /// </summary>
        public ToolTipImage ToolTipImage { get; set; }

        /// <summary>
        /// Заголовок подсказок, у которых он не задан
        /// </summary>
        public string ToolTipTitle { get; set; }

        /// <summary>
        /// Задать подсказку элемента
        /// </summary>
        public void SetUltraToolTip(Control control, UltraToolTipInfo toolTipInfo)
        {
            ToolTip toolTip;
            if (m_toolTips.TryGetValue(control, out toolTip))
            {
                toolTip.Dispose();
                m_toolTips.Remove(control);
            }
            if (toolTipInfo == null || toolTipInfo.Enabled == DefaultableBoolean.False)
                return;
            toolTip = new ToolTip();
            toolTip.AutoPopDelay = m_autoPopDelay;
            toolTip.ToolTipTitle = toolTipInfo.ToolTipTitle ?? ToolTipTitle ?? "";
            ToolTipImage image = toolTipInfo.ToolTipImage == ToolTipImage.Default ? ToolTipImage : toolTipInfo.ToolTipImage;
            toolTip.ToolTipIcon = image == ToolTipImage.Info ? ToolTipIcon.Info : ToolTipIcon.None;
            toolTip.SetToolTip(control, toolTipInfo.ToolTipText);
            m_toolTips[control] = toolTip;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ToolTip toolTip in m_toolTips.Values)
                    toolTip.Dispose();
                m_toolTips.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
