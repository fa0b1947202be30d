/*
 * Exercises the client's tree code on a bare UltraTree with no form. EditControl.Execute takes the
 * tree and a one-item command array ("cut", "paste" or "new") and acts on the tree's selected and
 * active nodes. DocumentSettingsCommon.FullCopyNode clones a node with its children under new
 * keys. Cut follows the selected node and paste follows the active node, so the test sets those
 * between calls.
 */
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Plugins;
using VALSANO.Web.SmartBudget.Settings;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The client's own tree code on an UltraTree: the EditControl plugin's cut, paste and new, and the
    /// settings helper that copies a node. Needs a display (run under xvfb-run where there is none).
    /// </summary>
    public class TreeTests
    {
        [Fact]
        public void EditControlCutAndPasteMoveTheSelectedNodeWithItsChecksUnderTheActiveNode()
        {
            using (UltraTree tree = new UltraTree())
            {
                // The CheckBox style gives nodes a CheckedState that can be compared after the
                // move.
                tree.Override.NodeStyle = NodeStyle.CheckBox;
                UltraTreeNode income = tree.Nodes.Add("income", "Доходы");
                UltraTreeNode costs = tree.Nodes.Add("costs", "Расходы");
                // rent has one checked child and one unchecked child, so the move is checked to
                // carry both children and their states.
                UltraTreeNode rent = costs.Nodes.Add("rent", "Аренда");
                rent.Nodes.Add("office", "Офис").CheckedState = CheckState.Checked;
                rent.Nodes.Add("store", "Склад");
                costs.Nodes.Add("salary", "Зарплата");
                EditControl plugin = new EditControl();

                rent.Selected = true;
                plugin.Execute(new object[] { tree, new[] { "cut" } });
                // Paste puts the cut node under the active node, not the selected one.
                tree.ActiveNode = income;
                plugin.Execute(new object[] { tree, new[] { "paste" } });

                Assert.Equal(new[] { "salary" }, Keys(costs.Nodes));
                UltraTreeNode pasted = income.Nodes["rent"];
                // The children keep their keys and their order.
                Assert.Equal(new[] { "office", "store" }, Keys(pasted.Nodes));
                Assert.Equal(CheckState.Checked, pasted.Nodes["office"].CheckedState);
                Assert.Equal(CheckState.Unchecked, pasted.Nodes["store"].CheckedState);

                // "new" adds a child of the selected node only where the tree allows paste.
                pasted.Selected = true;
                // AllowPaste is still at its default here, and the count staying at 2 shows "new"
                // adds nothing.
                plugin.Execute(new object[] { tree, new[] { "new" } });
                Assert.Equal(2, pasted.Nodes.Count);
                tree.Override.AllowPaste = DefaultableBoolean.True;
                plugin.Execute(new object[] { tree, new[] { "new" } });
                // Only the first two keys are compared because the new node's key is not asserted.
                // The new node is appended last and becomes the selected node.
                Assert.Equal(new[] { "office", "store" }, Keys(pasted.Nodes).Take(2));
                Assert.Same(pasted.Nodes[2], tree.SelectedNodes[0]);
                // A second new node gets a key of its own.
                pasted.Selected = true;
                plugin.Execute(new object[] { tree, new[] { "new" } });
                // A fourth child shows the second add succeeded beside the first new node.
                Assert.Equal(4, pasted.Nodes.Count);
                Assert.Same(pasted.Nodes[3], tree.SelectedNodes[0]);
            }
        }

        [Fact]
        public void FullCopyOfASettingsNodeGetsNewKeysSoItGoesBesideTheOriginal()
        {
            using (UltraTree tree = new UltraTree())
            {
                UltraTreeNode operation = tree.Nodes.Add("17", "1 - Импорт");
                // Each Tag is a string array of key, name and kind.
                operation.Tag = new[] { "17", "Импорт", "OPERATION" };
                UltraTreeNode condition = operation.Nodes.Add("18", "СЧЕТ = 40101");
                condition.Tag = new[] { "18", "СЧЕТ = 40101", "CONDITION" };
                operation.Nodes.Add("19", "СУММА > 0").Tag = new[] { "19", "СУММА > 0", "CONDITION" };

                // The copy comes back detached and is added at the root beside the original. Texts
                // stay the same while every key in the copy ends with "new", so no key in the
                // collections repeats.
                UltraTreeNode copy = DocumentSettingsCommon.FullCopyNode(operation);
                tree.Nodes.Add(copy);

                Assert.Equal(new[] { "1 - Импорт", "1 - Импорт" }, tree.Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "СЧЕТ = 40101", "СУММА > 0" }, copy.Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
                Assert.All(copy.Nodes.Cast<UltraTreeNode>().Concat(new[] { copy }), n => Assert.EndsWith("new", n.Key));
                Assert.Equal((string[])condition.Tag, (string[])copy.Nodes[0].Tag);
                // The Tag arrays are equal by content but are distinct instances, so editing the
                // copy's tag leaves the original's untouched.
                Assert.NotSame(condition.Tag, copy.Nodes[0].Tag);
            }
        }

        /// <summary>
        /// Keys in collection order, for comparing order as well as membership.
        /// </summary>
        private static string[] Keys(TreeNodesCollection nodes)
        {
            return nodes.Cast<UltraTreeNode>().Select(n => n.Key).ToArray();
        }
    }
}
