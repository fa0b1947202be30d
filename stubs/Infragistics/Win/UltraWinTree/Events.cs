// Stand-in for the event delegates and event arguments of Infragistics.Win.UltraWinTree
// (Infragistics WinForms, tree assembly) that the client hooks: AfterCheck (NodeEventArgs) and
// AfterSelect (SelectEventArgs).
using System;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Обработчик события после изменения узла (AfterCheck)
    /// </summary>
    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    /// <summary>
    /// Обработчик события после изменения выделения (AfterSelect)
    /// </summary>
    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    /// <summary>
    /// Аргументы события узла
    /// </summary>
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        /// <summary>
        /// Узел, с которым произошло событие
        /// </summary>
        public UltraTreeNode TreeNode { get; private set; }
    }

    /// <summary>
    /// Аргументы события изменения выделения; выделенные узлы - в UltraTree.SelectedNodes
    /// </summary>
    public class SelectEventArgs : EventArgs
    {
    }
}
