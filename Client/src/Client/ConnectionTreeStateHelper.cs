using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Controls
{
    /// <summary>
    /// The GTK form: keeps a connection tree's expanded rows and selection across its reloads:
    /// SaveState before the store is emptied, LoadState and LoadSelectionState once it is filled
    /// again. Rows are known by the chain of their names from the root, so they are found again in
    /// the new store. (The macOS form, over the tree view controller's outline view, is
    /// Client.ConnectionTreeStateHelper.)
    /// </summary>
    public class ConnectionTreeStateHelper
    {
        private readonly ConnectionTreeView treeView;

        private HashSet<string> expandedRows;

        private Connection[] selection;

        public ConnectionTreeStateHelper(ConnectionTreeView treeView)
        {
            this.treeView = treeView;
        }

        /// <summary>
        /// A drag and drop moves entries and reloads the tree: the state is saved when the drag
        /// begins, so the reload shows the tree as it was.
        /// </summary>
        public void EnableDragDrop()
        {
            this.treeView.DragBegin -= this.OnDragBegin;
            this.treeView.DragBegin += this.OnDragBegin;
        }

        /// <summary>
        /// Expands the rows that were expanded at the last SaveState; false when no state was saved.
        /// </summary>
        public bool LoadState()
        {
            if (this.expandedRows == null || this.treeView.Model == null)
            {
                return false;
            }

            var paths = new List<TreePath>();
            this.treeView.Model.Foreach((model, path, iter) =>
            {
                if (this.expandedRows.Contains(GetRowKey(model, iter)))
                {
                    paths.Add(path.Copy());
                }

                return false;
            });

            // Parents come before their children in the store's order, so each row's parent is
            // already expanded when the row is.
            foreach (var path in paths)
            {
                this.treeView.ExpandRow(path, false);
            }

            return true;
        }

        public void LoadSelectionState()
        {
            if (this.selection != null && this.selection.Length > 0)
            {
                this.treeView.SelectConnections(this.selection, true);
            }
        }

        public void SaveState()
        {
            if (this.treeView.Model == null)
            {
                return;
            }

            var rows = new HashSet<string>();
            this.treeView.MapExpandedRows((view, path) =>
            {
                if (view.Model.GetIter(out var iter, path))
                {
                    rows.Add(GetRowKey(view.Model, iter));
                }
            });
            this.expandedRows = rows;
            this.selection = this.treeView.CurrentSelection?.ToArray();
        }

        private static string GetRowKey(ITreeModel model, TreeIter iter)
        {
            var names = new List<string>();
            do
            {
                names.Insert(0, model.GetValue(iter, (int)ConnectionTreeView.ConnectionTreeViewColumnID.Name) as string ?? string.Empty);
            }
            while (model.IterParent(out iter, iter));

            return string.Join("\n", names);
        }

        private void OnDragBegin(object sender, DragBeginArgs args)
        {
            this.SaveState();
        }
    }
}
