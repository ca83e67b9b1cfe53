/*
 * Moves selected favorite folders and connections into the custom folder under a drop, renames
 * rows in place, reports selection changes, and collects the selected connections with their
 * engines. A drop deletes each moved folder with its subfolders, re-adds them under new names,
 * moves favorite connections, saves the folders and refreshes the view. Renaming is a sequence of
 * three handlers: OnEditStarted subscribes the key and done handlers on the editor,
 * OnEditingCellKeyPressed records Escape, and OnEditingDone applies or discards the text and
 * unsubscribes. Selection changes are checked against the cached selectedPaths and
 * previousConnectionGuid, so listeners fire only on a real change. GetCurrentConnectionsEnumerable
 * feeds both CurrentConnection properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Licensing;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Mikrom;
using Daldevel.RemoteDesktopManager.Data.SQLite;
using Daldevel.RemoteDesktopManager.Data.SQLServer;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using QRCoder;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Services;
using Client.Views.Pages;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Application = Gtk.Application;
using Key = Gdk.Key;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;
using Task = System.Threading.Tasks.Task;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : TreeView, Daldevel.RemoteDesktopManager.Forms.ITreeConnectionSource, Daldevel.RemoteDesktopManager.IConnectionSource, Daldevel.RemoteDesktopManager.Managers.IConnectionSourceEx, Daldevel.RemoteDesktopManager.Managers.IEngine
    {
        /// <summary>
        /// ConnectBefore runs this before the default drop handling, and RetVal is set to true at
        /// once, so every path counts as handled, including the early returns below.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnDragDropCustomFolder(object sender, DragDropArgs args)
        {
            args.RetVal = true;
            if (!canDragDrop || dragCancelled)
            {
                return;
            }

            var srcContext = args.Context;
            // A drop whose action includes Ask is left alone here.
            if ((srcContext.Actions & DragAction.Ask) == DragAction.Ask)
            {
                return;
            }

            SaveTreeState();

            if (OptionManager.Options.ConfirmOnDragAndDropMove)
            {
                // Only moves need confirmation. A copy drop goes ahead without asking, and
                // declining ends the drop with nothing changed.
                if (srcContext.SelectedAction != DragAction.Copy)
                {
                    var messageResult = Kernel.UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToMoveThisSelection);
                    if (!messageResult)
                    {
                        return;
                    }
                }
            }

            // Drop coordinates arrive in widget space, but GetPathAtPos expects bin window
            // coordinates, so they are converted first. A drop below the last row gives no path
            // and ends the drop.
            this.ConvertWidgetToBinWindowCoords(args.X, args.Y, out var binCoordX, out var binCoordY);
            this.GetPathAtPos(binCoordX, binCoordY, out var destinationPath);

            ICustomConnectionFolder destinationFolder = null;
            if (destinationPath == null || !this.ConnectionModelFilter.GetIter(out var destinationIter, destinationPath))
            {
                return;
            }

            // The same path is read again through the view's Model to get its tag. A tag that is
            // not an ICustomConnectionFolder leaves destinationFolder null, which sends folders
            // and connections to the root.
            if (this.Model is not TreeModelFilter sourceModel || !sourceModel.GetIter(out var sourceIter, destinationPath))
            {
                return;
            }

            destinationFolder = sourceModel.GetValue(sourceIter, TreeSchema.Tag) as ICustomConnectionFolder;

            // Rows are ordered by depth so shallower selections are handled first. Each list has
            // one entry per selected row, with null where the tag is of the other type, and those
            // nulls are skipped below.
            var paths = this.Selection.GetSelectedRows().OrderBy(x => x.Depth).ToArray();
            List<FavoriteFolder> folderToMove = paths.Select(treeListNode => this.GetTagFromPath(treeListNode) as FavoriteFolder).ToList();
            List<Connection> connectionToMove = paths.Select(treeListNode => this.GetTagFromPath(treeListNode) as Connection).ToList();

            foreach (var fToMove in folderToMove)
            {
                if (fToMove != null && !ReferenceEquals(fToMove, destinationFolder))
                {
                    // If the destination is among the folder's own subfolders, the folder would
                    // end up inside its own descendant, so it is skipped.
                    var parentFolders = FavoriteManager.GetCustomSubFolders(fToMove);
                    if (parentFolders.Contains(destinationFolder))
                    {
                        continue;
                    }

                    // The folder and its subfolders are deleted, then re-added under new names.
                    // The moved folder keeps only its last name segment, placed under the
                    // destination name, or at the root when there is no destination.
                    FavoriteManager.DeleteFolder(fToMove.Name, parentFolders, true);

                    string[] oldSplitName = fToMove.Name.Split('\\');
                    fToMove.Name = destinationFolder == null ? oldSplitName.Last() : $"{StringUtils.EnsureTraillingSlash(destinationFolder.Name)}{oldSplitName.Last()}";

                    FavoriteManager.AddFolder(fToMove);

                    // Subfolders are re-added shallowest first, each losing the old folder's
                    // segments from the front of its name. Moving A\B: subfolder A\B\C has three
                    // segments, and skipping two leaves C, so it becomes the new name of A\B
                    // followed by C.
                    foreach (var parentFolder in parentFolders.OrderBy((folder) => { return folder.Name.Split('\\').Length; }))
                    {
                        parentFolder.Name = $"{StringUtils.EnsureTraillingSlash(fToMove.Name)}{string.Join("\\", parentFolder.Name.Split('\\').Skip(oldSplitName.Length))}";
                        FavoriteManager.AddFolder(parentFolder);
                    }
                }
            }

            foreach (var cToMove in connectionToMove)
            {
                // Only connections that are favorites move. Each is first removed from the custom
                // folder that holds it, so it is not left in its old folder.
                if (cToMove != null && cToMove.FavoriteStatus != FavoriteStatus.No)
                {
                    var oldCustomFolder = CustomFolderManager.Find(cToMove);
                    oldCustomFolder?.Remove(cToMove);

                    // A drop on the first visible row, or on a row that is not a custom folder,
                    // puts the entry at the root. Otherwise it goes into the destination.
                    if (destinationIter.Equals(this.FirstVisibleItem) || destinationFolder == null)
                    {
                        CustomFolderManager.AddInRoot(cToMove);
                    }
                    else
                    {
                        destinationFolder.Add(cToMove);

                    }
                }
            }

            // Folders are saved even with an empty selection, but in that case the method stops
            // before refreshing.
            FavoriteManager.SaveFavoriteFolders();

            if (paths.Length == 0)
            {
                return;
            }

            this.RefreshView(false);

            this.ExpandToPath(this.ConnectionModelFilter.GetPath(destinationIter));
        }

        /// <summary>
        /// The optional parameters let this be called directly as well as from a selection signal.
        /// </summary>
        private void OnTreeSelectionChanged(object sender = null, EventArgs args = null)
        {
            bool isConnectionRootSelected = IsConnectionRootSelected;

            var currentConnectionWithGroup = isConnectionRootSelected ? null : CurrentConnectionWithGroup;

            // Guid.Empty in previousConnectionGuid marks the root as the last selection, and null
            // marks no known connection. The selection counts as different unless the root is
            // chosen again after the root, or the same connection ID is chosen again. Previous ID
            // P with current P gives false; a current ID other than P gives true.
            var hasSelectedDifferentConnectionsThanBefore = (!isConnectionRootSelected || !previousConnectionGuid.Equals(Guid.Empty))
                                                            && (!previousConnectionGuid.HasValue || currentConnectionWithGroup == null || !currentConnectionWithGroup.ID.Equals(previousConnectionGuid));

            var selectedRows = this.Selection.GetSelectedRows();

            // The cached paths are replaced when the set of rows changed. If the rows are
            // unchanged and so is the connection, nothing is notified.
            if (selectedRows.Length != selectedPaths.Length || selectedRows.Any(path => !selectedPaths.Contains(path)))
            {
                this.selectedPaths = selectedRows;
            }
            else if (!hasSelectedDifferentConnectionsThanBefore)
            {
                return;
            }

            // This is stored before notification so the next call compares against this selection.
            previousConnectionGuid = isConnectionRootSelected 
                ? Guid.Empty 
                : currentConnectionWithGroup?.ID;

            using (DebugStopwatchManager.Create($"SelectionChanged - {this.ConnectionSourceContext}"))
            {
                // With several rows selected, only the main form's control states are updated:
                // embedded forms are not saved and OnSelectionChange is not raised.
                if (this.selectedPaths.Length > 1)
                {
                    UIManager.FrmMain.SetControlStates();
                    return;
                }

                EmbeddedViewManager.SaveCurrentEmbeddedForms();
                OnSelectionChange?.Invoke(this);
                ConnectionManager.InvokeConnectionChanged();
            }


        }

        /// <summary>
        /// Applies the text from the rename editor. editCancelled becomes true only after the
        /// refresh. Every earlier exit leaves it false, and then the finally block clears
        /// RenameMode on the first selected row.
        /// </summary>
        private void OnEditingDone(object sender, EventArgs args)
        {
            var entry = (Entry)sender;
            bool editCancelled = false;
            try
            {
                var newText = entry.Text;
                // An empty text or Escape discards the edit.
                if (string.IsNullOrEmpty(newText) || escapePressed)
                {
                    return;
                }

                if (this.IsCustomFolderSelected && this.favoriteFolderToRename != null)
                {
                    // A folder name is a backslash-separated path, and only its last segment is
                    // replaced: Work\Old renamed to New gives Work\New. A name without a backslash
                    // simply becomes the text.
                    var newValue = this.favoriteFolderToRename.Name.Contains("\\") ? this.favoriteFolderToRename.Name.Substring(0, this.favoriteFolderToRename.Name.LastIndexOf('\\') + 1) + newText : newText;
                    if (this.favoriteFolderToRename.Name != newValue)
                    {
                        // If the name is taken, the editor text goes back to the old last segment
                        // and a validation message is shown; nothing is renamed.
                        if (FavoriteManager.FolderExists(newValue))
                        {
                            entry.Text = this.favoriteFolderToRename.Name.Substring(this.favoriteFolderToRename.Name.LastIndexOf('\\') + 1);
                            UIManager.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
                            return;
                        }
                        FavoriteManager.Rename(this.favoriteFolderToRename, newValue);
                    }
                }
                else
                {
                    if (connectionToRename?.ConnectionType == ConnectionType.Group)
                    {
                        // Leading and trailing backslashes are trimmed and repeats collapsed, so
                        // \a\\\b\ becomes a\b. The result goes under the parent group name, if
                        // there is one. An unchanged path ends the edit.
                        var root = newText;
                        root = root.Trim('\\');
                        while (root.Contains("\\\\"))
                        {
                            root = root.Replace("\\\\", "\\");
                        }
                        
                        var oldPath = connectionToRename.GroupMain;

                        var path = string.Empty;
                        if (!string.IsNullOrEmpty(this.connectionToRename.ParentGroupName))
                        {
                            path = $"{connectionToRename.ParentGroupName}\\";
                        }

                        var newPath = path + root;
                        if (oldPath == newPath)
                        {
                            return;
                        }

                        // The group is renamed through ActionManager first, then GroupMain is
                        // updated to match.
                        ActionManager.RenameGroup(Engine, oldPath, newPath);
                        connectionToRename.GroupMain = newPath;
                    }
                    else
                    {
                        connectionToRename.Name = newText;
                        // For a legacy child, its parent is the object that gets saved.
                        ConnectionManager.SaveConnection(Engine.DataSource, connectionToRename.IsChildLegacy ? connectionToRename.ParentLegacy : connectionToRename, null);
                    }
                }

                // forceRefreshConnectionView stays true only for this refresh; the finally block
                // resets it.
                this.forceRefreshConnectionView = true;
                this.RefreshView(true);

                editCancelled = true;

                // After the refresh the group is looked up again by its new GroupMain, so that
                // found object is what gets selected.
                if (connectionToRename?.ConnectionType == ConnectionType.Group)
                {
                    connectionToRename = FindConnectionGroup(connectionToRename.GroupMain, false);
                }

                if (!IsCustomFolderSelected)
                {
                    this.SelectConnection(connectionToRename);
                }
            }
            finally
            {
                // The handlers are removed here because OnEditStarted adds them at every edit
                // start. Leaving them would make later edits run these handlers more than once.
                this.forceRefreshConnectionView = false;
                if (!editCancelled)
                {
                    var firstPath = this.Selection.GetSelectedRows()[0];
                    this.ConnectionModelFilter.GetIter(out var iter, firstPath);
                    this.ConnectionStore.SetValue(this.ConnectionModelFilter.ConvertIterToChildIter(iter), TreeSchema.RenameMode, false);
                }

                this.escapePressed = false;
                entry.EditingDone -= this.OnEditingDone;
                entry.KeyPressEvent -= this.OnEditingCellKeyPressed;
                this.isRenaming = false;
            }
        }

        private void OnEditStarted(object sender, EditingStartedArgs args)
        {
            // isRenaming stays true until the finally block of OnEditingDone resets it.
            this.isRenaming = true;
            ((Widget)args.Editable).KeyPressEvent += this.OnEditingCellKeyPressed;
            args.Editable.EditingDone += this.OnEditingDone;
        }

        /// <summary>
        /// ConnectBefore lets this see Escape before the editor handles it. Each key press
        /// overwrites escapePressed, so only the last key counts when editing ends.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnEditingCellKeyPressed(object sender, KeyPressEventArgs arg)
        {
            this.escapePressed = (arg.Event.Key == Key.Escape);
        }


    /// <summary>
    /// node must be an iter of ConnectionStore itself, not of the filter model. With no store,
    /// nothing is set.
    /// </summary>
    private void SetNodeConnected(TreeIter node)
    {
      ConnectionStore?.SetValue(node, TreeSchema.Icon, Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Focus, ImagePaletteType.Default, ImageEffect.None, null)));
    }

    /// <summary>
    /// Takes the first selected non-group connection. With no selection, FirstOrDefault gives a
    /// tuple of nulls, so the engine falls back to this view's Engine and the connection is null. A
    /// null engine from the lookup falls back the same way.
    /// </summary>
    public (Daldevel.RemoteDesktopManager.Managers.ConnectionEngine, Connection) CurrentConnectionEx
    {
      get
      {
        var firstConnectionEnumeration = GetCurrentConnectionsEnumerable(false).FirstOrDefault();
        return (firstConnectionEnumeration.Item1 ?? Engine, firstConnectionEnumeration.Item2);
      }
    }

    /// <summary>
    /// Collects the selected connections with the engine for each, leaving out groups unless the
    /// tree is in custom folder mode.
    /// </summary>
    public ConnectionCollection CurrentConnectionsEx
    {
      get
      {
        var collection = new ConnectionCollection();

        foreach (var (engine, connection) in GetCurrentConnectionsEnumerable(false))
        {
          collection.Add(engine, connection);
        }

        return collection;
      }
    }

    /// <summary>
    /// Lazily yields (engine, connection) pairs for the selected rows, reading the selection only
    /// when enumeration starts. alreadyAddedIds maps a repository ID to connection IDs, so a
    /// connection is yielded once per repository even when it is both selected and inside a
    /// selected group. With withEngines false, the engine is null.
    /// </summary>
    private IEnumerable<(ConnectionEngine, Connection)> GetCurrentConnectionsEnumerable(bool withGroups, bool withEngines = true)
    {
      var selectedRows = Selection.GetSelectedRows();
      if (selectedRows.IsEmpty()) yield break;

      var isFirstIteration = true;
      var alreadyAddedIds = new Dictionary<Guid, HashSet<Guid>>();

      foreach (var path in selectedRows)
      {
        if (!Model.GetIter(out var iter, path)) continue;
        
        if (Model.GetValue(iter, TreeSchema.Tag) is Connection connectionTag)
        {
          // Group rows are skipped unless groups are requested or the tree is in custom folder
          // mode.
          if (!withGroups && !IsCustomFolderMode && connectionTag.ConnectionType == ConnectionType.Group) continue;

          var engineID = connectionTag.RepositoryID.ToGuid();
          alreadyAddedIds.TryAdd(engineID, []);

          if (alreadyAddedIds[engineID].Contains(connectionTag.ID)) continue;

          alreadyAddedIds[engineID].Add(connectionTag.ID);

          var connectionEngine = withEngines ? EngineCurrencyManager.Engine(Engine.DataSource, engineID) : null;
          yield return (connectionEngine, connectionTag);

          // With withGroups, the connections under the selected row follow it, each deduplicated
          // the same way.
          if (!withGroups) continue;

          var allConnections = GetGroupConnections(Model, iter, false);
          
          foreach (var groupConnection in allConnections)
          {
            engineID = groupConnection.RepositoryID.ToGuid();
            alreadyAddedIds.TryAdd(engineID, []);
            if (alreadyAddedIds[engineID].Contains(groupConnection.ID)) continue;

            alreadyAddedIds[engineID].Add(groupConnection.ID);

            connectionEngine = withEngines ? EngineCurrencyManager.Engine(Engine.DataSource, engineID) : null;

            yield return (connectionEngine, groupConnection);
          }
          continue;
        }
        
        // A row whose tag is not a Connection, such as a folder, contributes the connections under
        // it.
        var connections = GetGroupConnections(Model, iter, withGroups);

        // isFirstIteration is cleared only in this branch, so it marks the first non-connection
        // row. That row's connections are recorded and yielded without the duplicate check; later
        // such rows are checked.
        if (isFirstIteration)
        {
          foreach (var groupConnection in connections)
          {
            var engineID = groupConnection.RepositoryID.ToGuid();
            alreadyAddedIds.TryAdd(engineID, new HashSet<Guid>());
            alreadyAddedIds[engineID].Add(groupConnection.ID);

            var connectionEngine = withEngines ? EngineCurrencyManager.Engine(Engine.DataSourceID, groupConnection.RepositoryID.ToGuid()) : null;
            yield return (connectionEngine, groupConnection);
          }
          isFirstIteration = false;
          continue;
        }
      
        foreach (var groupConnection in connections)
        {
          var engineID = groupConnection.RepositoryID.ToGuid();
          alreadyAddedIds.TryAdd(engineID, new HashSet<Guid>());
          if (alreadyAddedIds[engineID].Contains(groupConnection.ID)) continue;

          alreadyAddedIds[engineID].Add(groupConnection.ID);

          var connectionEngine = withEngines ? EngineCurrencyManager.Engine(Engine.DataSource, engineID) : null;

          yield return (connectionEngine, groupConnection);
        }
      }
    }
  }
}
