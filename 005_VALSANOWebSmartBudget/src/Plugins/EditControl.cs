/*
 * Plugin that runs an editing command on an UltraTree control, chosen by the first ARGS entry.
 * Cut, copy, paste, delete and edit map onto the tree's own operations, while "new" adds an empty
 * node and opens it for editing. If CUR_CONTROL is not an UltraTree, or the command is unknown,
 * nothing happens. The result is always null.
 */
namespace VALSANO.Web.SmartBudget.Plugins
{
    using Infragistics.Win;
    using Infragistics.Win.UltraWinTree;

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("CUR_CONTROL, ARGS")]
    public class EditControl : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            Infragistics.Win.UltraWinTree.UltraTree tree = callParameters[0] as Infragistics.Win.UltraWinTree.UltraTree;
            if (tree == null)
            {
                return null;
            }

            // ARGS is cast directly and indexed at 0, so a value that is not an array, or an empty
            // array, throws instead of being ignored.
            string to_do = ((string[]) callParameters[1])[0];
            switch (to_do)
            {
                case "cut":
                    tree.CutSelectedNodes();
                    break;
                case "copy":
                    tree.CopySelectedNodes();
                    break;
                case "paste":
                    tree.PasteNodes();
                    break;
                case "delete":
                    tree.PerformAction( Infragistics.Win.UltraWinTree.UltraTreeAction.DeleteNodes, false, false );
                    break;
                case "new":
                    // New nodes are added only when the tree allows paste. AllowPaste set to False
                    // or Default skips the command.
                    if ( tree.Override.AllowPaste != Infragistics.Win.DefaultableBoolean.True )
                    {
                        break;
                    }
                    UltraTreeNode newNode;
                    // If nodes are selected, the new node becomes a child of the first selected
                    // node; otherwise it is added at the root. Its key is a new GUID string, so
                    // each new node gets a distinct key.
                    if ( (tree.SelectedNodes != null) && (tree.SelectedNodes.Count > 0) )
                    {
                        newNode = tree.SelectedNodes[0].Nodes.Add(System.Guid.NewGuid().ToString(), "");
                    }
                    else
                    {
                        newNode = tree.Nodes.Add(System.Guid.NewGuid().ToString(), "");
                    }
                    newNode.Selected = true;
                    newNode.BeginEdit();
                    break;
                case "edit":
                    tree.PerformAction(UltraTreeAction.EnterEditMode, false, false);
                    break;
                default:
                    break;
            }
            return null;

        }
    }
}
