// Stand-in for Infragistics.Win.UltraWinToolbars.ToolClickEventArgs and ToolClickEventHandler
// (Infragistics WinForms): the ToolClick event's data, the tool instance that was clicked.
using System;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Обработчик нажатия инструмента
    /// </summary>
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    /// <summary>
    /// Данные события нажатия инструмента
    /// </summary>
    public class ToolClickEventArgs : EventArgs
    {
        internal ToolClickEventArgs(ToolBase tool)
        {
            Tool = tool;
        }

        /// <summary>
        /// Нажатый экземпляр инструмента
        /// </summary>
        public ToolBase Tool { get; private set; }
    }
}
