/*
 * Saves and restores which rows of a connection tree are expanded and selected, keyed by strings
 * built from each row's value in column 2. SaveState stores the keys of expanded rows in options
 * per data source and team folder, and only when no filter is applied. It also keeps the keys of
 * selected rows in memory. LoadState expands everything, collapses the rows whose keys were not
 * stored while sparing selected rows and their ancestors, then reapplies the remembered selection
 * through LoadSelectionState. The remembered selection therefore lives only as long as this helper
 * instance.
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
    /// Keys of the rows selected at the last SaveState; refilled there and read by
    /// LoadSelectionState.
    /// </summary>
    private readonly List<string> selectedTags = new List<string>();

    public PamConnectionTreeStateHelper(TreeView connectionTree)
    {
      this.ConnectionTree = connectionTree;
    }

    private TreeView ConnectionTree { get; }

    public bool LoadState()
    {
      string[] openNodes =
        OptionManager.OptionExtension.GetPamVaultOpenedNodes(EngineCurrencyManager.DataSourceEngine.DataSourceID,
                                                             PamVaultManager.CurrentTeamFolder.Id);

      // With nothing stored, the tree is left untouched and false tells the caller that no state
      // was applied.
      if (openNodes.Length == 0)
        return false;
      // Everything is expanded first, so the rows whose keys are stored end up open and the pass
      // below only has to collapse the rest.
      ConnectionTree.ExpandAll();
      ConnectionTree.Model.Foreach((model, path, iter) =>
                                   {
                                     foreach (TreePath selectedPath in ConnectionTree.Selection.GetSelectedRows())
                                     {
                                       // A selected row and its ancestors stay expanded, so the
                                       // selection stays visible.
                                       if (selectedPath.Compare(path) == 0 || path.IsAncestor(selectedPath))
                                         return false;
                                     }

                                     string key = this.ToKey(iter);
                                     // Rows without a key are never collapsed here.
                                     if (key != null && !openNodes.Contains(key))
                                       ConnectionTree.CollapseRow(path);
                                     return false;
                                   });
      this.LoadSelectionState();
      return true;
    }

    public bool LoadSelectionState()
    {
      ConnectionTree.Model.Foreach((model, path, iter) =>
                                   {
                                     string key = this.ToKey(iter);
                                     if (key != null && this.selectedTags.Contains(key))
                                     {
                                       // ExpandToPath opens the ancestors so the reselected row is
                                       // visible.
                                       ConnectionTree.ExpandToPath(path);
                                       ConnectionTree.Selection.SelectIter(iter);
                                     }

                                     return false;
                                   });
      return true;
    }

    public void SaveState()
    {
      if (!PamVaultManager.IsCurrent)
        return;
      // Expanded rows are saved only while no filter is applied, so a filtered view does not
      // overwrite the stored layout; the selection is saved either way.
      if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter))
      {
        List<string> openedNodes = new List<string>();
        this.ConnectionTree.MapExpandedRows((view, path) =>
                                            {
                                              if (this.ConnectionTree.Model.GetIter(out TreeIter iter, path))
                                              {
                                                string key = this.ToKey(iter);
                                                if (key != null)
                                                  openedNodes.Add(key);
                                              }
                                            });
        OptionManager.OptionExtension.SetPamVaultOpenedNodes(EngineCurrencyManager.DataSourceEngine.DataSourceID,
                                                             PamVaultManager.CurrentTeamFolder.Id,
                                                             openedNodes.ToArray());
      }

      this.selectedTags.Clear();
      ConnectionTree.Selection.SelectedForeach((model, path, iter) =>
                                               {
                                                 string key = this.ToKey(iter);
                                                 if (key != null)
                                                   this.selectedTags.Add(key);
                                               });
    }

    /// <summary>
    /// Walks up to the top-level ancestor and returns its IntTag value, or -1 when that row's value
    /// is not an IntTag.
    /// </summary>
    private int GetRootNodeTag(TreeIter node)
    {
      TreeIter prevNode = node;
      while (this.ConnectionTree.Model.IterParent(out TreeIter parentIter, prevNode))
      {
        prevNode = parentIter;
      }

      if (!prevNode.Equals(TreeIter.Zero))
      {
        if (this.ConnectionTree.Model.GetValue(prevNode, 2) is IntTag tag)
          return tag.Value;
      }

      return -1;
    }

    /// <summary>
    /// A StringTag row gets its root tag prepended, so root tag 3 and tag "Servers" give
    /// "3Servers". A Connection row gives its PAM id. A null value, or any other value type, gives
    /// null.
    /// </summary>
    private string ToKey(TreeIter node)
    {
      object value = this.ConnectionTree.Model.GetValue(node, 2);
      if (value != null)
      {
        if (value is StringTag stringTag)
          return this.GetRootNodeTag(node) + stringTag.Value;
      }
      else
      {
        return null;
      }

      return (value as Connection)?.PAM.Id;
    }
  }
}
