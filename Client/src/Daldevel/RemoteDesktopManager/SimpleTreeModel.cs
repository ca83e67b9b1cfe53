/*
 * Extends the array model with a selection given as an array of index paths, the form a tree
 * controller binds to, and resolves the selected object by walking the first path from its
 * top-level node.
 */
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SimpleTreeModel")]
    public class SimpleTreeModel : SimpleArrayModel
    {
        /// <summary>
        /// Empty until a selection is set, as the tree controller bound to it gives it (never null).
        /// </summary>
        private NSArray _selectionPath = new NSArray();

        public new const string KEY_SELECTION_INDEX_PATHS = "selectionIndexPaths";

        public SimpleTreeModel()
        {
        }

        /// <summary>
        /// Picks the top-level node at the first position of the first selection path, then passes
        /// the path and that node to Extensions.Get; with no selection paths, it returns null.
        /// </summary>
        public override NSObject SelectedObject
        {
            get
            {
                if (this.SelectionIndexPaths.Count == 0)
                    return null;

                var nsarray = this.ContentArray;

                var path = Runtime.GetNSObject(this.SelectionIndexPaths.ValueAt(0)) as NSIndexPath;

                var pathTreeNode = Runtime.GetNSObject(nsarray.ValueAt(path.IndexAtPosition(0)));

                return Extensions.Get(path, 0, pathTreeNode);
            }
        }

        /// <summary>
        /// The setter stores the array as given, with no explicit WillChangeValue/DidChangeValue
        /// calls.
        /// </summary>
        [Export(KEY_SELECTION_INDEX_PATHS)]
        public NSArray SelectionIndexPaths
        {
            get
            {
                return _selectionPath;
            }
            set
            {
                _selectionPath = value;
            }
        }
    }
}
