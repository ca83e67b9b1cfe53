/*
 * Saves and restores which rows of a GTK connection tree are expanded and selected, keyed by
 * stable string keys rather than tree paths. SaveState writes the expanded keys to the options for
 * the current data source and team folder, and it keeps the selected keys in memory. LoadState
 * expands every row, collapses the ones whose keys were not saved, and then calls
 * LoadSelectionState to reselect the remembered rows. Keys come from ToKey, which reads the tag in
 * model column 2.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;


namespace Client
{
    public class PamConnectionTreeStateHelper
    {
        /// <summary>
        /// Holds the keys of the rows selected at the last SaveState. It lives only in memory, so
        /// it is empty until SaveState has run on this instance.
        /// </summary>
        private readonly List<string> selectedTags = new List<string>(0);
        public PamConnectionTreeStateHelper(TreeView connectionTree)
        {
            this.ConnectionTree = connectionTree;
        }

        private TreeView ConnectionTree { get; }

        /// <summary>
        /// Returns false and changes nothing when no expanded nodes were saved. Otherwise it
        /// returns true.
        /// </summary>
        public bool LoadState()
        {
            var state = OptionManager.OptionExtension.GetPamVaultOpenedNodes(
                EngineCurrencyManager.DataSourceEngine.DataSourceID, 
                PamVaultManager.CurrentTeamFolder.Id);

            if (state.Length == 0)
            {
                return false;
            }

            // Every row is expanded first, so the loop below only has to collapse the rows that
            // were not saved as open.
            ConnectionTree.ExpandAll();

            ConnectionTree.Model.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                // Rows on a selected path are skipped, so collapsing never hides the current
                // selection; a row matches when it is the selected row or one of its ancestors.
                foreach (TreePath s in this.ConnectionTree.Selection.GetSelectedRows())
                {
                    if (s.Compare(path) == 0 || path.IsAncestor(s))
                    {
                        return false;
                    }
                }

                var key = this.ToKey(iter);

                // Rows without a usable tag give a null key and keep their expanded state.
                if (key != null && !state.Contains(key))
                {
                    ConnectionTree.CollapseRow(path);
                }
                // Returning false tells the GTK Foreach to continue to the next row.
                return false;
            });

            this.LoadSelectionState();

            return true;
        }

        /// <summary>
        /// Expands down to each row whose key was remembered and selects it. Rows that are already
        /// selected stay selected. It always returns true.
        /// </summary>
        public bool LoadSelectionState()
        {
            ConnectionTree.Model.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
            {
                var key = this.ToKey(iter);

                if (key != null && this.selectedTags.Contains(key))
                {
                    ConnectionTree.ExpandToPath(path);
                    ConnectionTree.Selection.SelectIter(iter);
                }

                return false;
            });

            return true;
        }

        public void SaveState()
        {
            // Nothing is saved, expansion or selection, unless the PAM vault is current.
            if (!PamVaultManager.IsCurrent)
            {
                return;
            }

            // Expanded rows are saved only when no filter is applied, so a filtered view does not
            // overwrite the stored layout.
            if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter))
            {
                var openedNodes = new List<string>();

                ConnectionTree.MapExpandedRows(delegate (TreeView view, TreePath path)
                {
                    if (ConnectionTree.Model.GetIter(out var iter, path))
                    {
                        var key = this.ToKey(iter);
                        if (key != null)
                        {
                            openedNodes.Add(key);
                        }
                    }
                });

                OptionManager.OptionExtension.SetPamVaultOpenedNodes(
                    EngineCurrencyManager.DataSourceEngine.DataSourceID, 
                    PamVaultManager.CurrentTeamFolder.Id, 
                    openedNodes.ToArray());
            }

            // The selection is captured whether or not a filter is applied.
            this.selectedTags.Clear();

            ConnectionTree.Selection.SelectedForeach(delegate (ITreeModel model, TreePath path, TreeIter iter)
            {
                var key = this.ToKey(iter);
                if (key != null)
                {
                    this.selectedTags.Add(key);
                }
            });
        }

        /// <summary>
        /// Climbs IterParent to the top-level ancestor and returns the integer in its IntTag. It
        /// returns -1 when that tag is not an IntTag.
        /// </summary>
        private int GetRootNodeTag(TreeIter node)
        {
            var currentTreeIter = node;
            while (ConnectionTree.Model.IterParent(out var parentTreeIter, currentTreeIter))
            {
                currentTreeIter = parentTreeIter;
            }

            if (!currentTreeIter.Equals(TreeIter.Zero))
            {
                if (ConnectionTree.Model.GetValue(currentTreeIter, 2) is IntTag rootLevelNodeIntTag)
                {
                    return rootLevelNodeIntTag.Value;
                }
            }

            return -1;
        }

        private string ToKey(TreeIter node)
        {
            object tag = ConnectionTree.Model.GetValue(node, 2);

            switch (tag)
            {
                case StringTag stringTag:
                    // The root tag number is joined to the string as text, so root tag 3 with
                    // "Folder" gives "3Folder", and a missing root tag gives "-1Folder".
                    return this.GetRootNodeTag(node) + stringTag.Value;
                case Connection connection:
                    // Connection rows are keyed by their PAM id alone, without any root prefix.
                    return connection.PAM.Id.ToString();
                default:
                    return null;
            }
        }
    }
}
