/*
 * Backs a GTK tree of connections and favourite folders: two tables turn column ids into lookup
 * names and localized titles, and a type array fixes the layout of the row store. The handlers
 * then respond to GTK signals for the popup menu, column changes, drag-and-drop into favourite
 * folders, selection changes and in-place renaming. A rename runs OnEditStarted, then
 * OnEditingCellKeyPressed, then OnEditingDone, and these share isRenaming, escapePressed,
 * favoriteFolderToRename and connectionToRename. Drops and renames write their changes through
 * FavoriteManager, ActionManager or ConnectionManager, then call RefreshView. Selection handling
 * keeps previousConnectionGuid and selectedPaths so that repeated notifications for an unchanged
 * selection are dropped.
 */
namespace Client.Views.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    using Gdk;

    using Daldevel.Cadeau;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Forms;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Kernel.Services;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.QuickConnect;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;

    /// <summary>
    /// TreeView for Linux
    /// </summary>
    public partial class ConnectionTreeView : Gtk.TreeView, ITreeConnectionSource
    {
        #region Constants

        // This dictionnary is used to find the column name in the authorized externaltools
        public static readonly Dictionary<ConnectionTreeViewColumnID, string> ColumnNameDictionary =
            new Dictionary<ConnectionTreeViewColumnID, string>
            {
                {ConnectionTreeViewColumnID.Image, string.Empty},
                {ConnectionTreeViewColumnID.Name, "Name"},
                {ConnectionTreeViewColumnID.Value, string.Empty},
                {ConnectionTreeViewColumnID.Visible, string.Empty},
                {ConnectionTreeViewColumnID.Editable, string.Empty},
                {ConnectionTreeViewColumnID.Color, string.Empty},
                {ConnectionTreeViewColumnID.SelectedVisible, string.Empty},
                {ConnectionTreeViewColumnID.Selected, string.Empty},
                {ConnectionTreeViewColumnID.Parameter, "Parameter"},
                {ConnectionTreeViewColumnID.Description, "Description"},
                {ConnectionTreeViewColumnID.Host, "Host"},
                {ConnectionTreeViewColumnID.Username, "Username"},
                {ConnectionTreeViewColumnID.AlternateHosts, "Alternate Hosts"},
                {ConnectionTreeViewColumnID.AttachmentCount, "Attachment Count"},
                {ConnectionTreeViewColumnID.HandbookCount, "Documentation Count"},
                {ConnectionTreeViewColumnID.TaskCount, "Task Count"},
                {ConnectionTreeViewColumnID.Company, "Company"},
                {ConnectionTreeViewColumnID.ConnectionType, "Connection Type"},
                {ConnectionTreeViewColumnID.CustomField1, "Custom Field 1"},
                {ConnectionTreeViewColumnID.CustomField2, "Custom Field 2"},
                {ConnectionTreeViewColumnID.CustomField3, "Custom Field 3"},
                {ConnectionTreeViewColumnID.CustomField4, "Custom Field 4"},
                {ConnectionTreeViewColumnID.CustomField5, "Custom Field 5"},
                {ConnectionTreeViewColumnID.IsVirtualMachine, "Is Virtual Machine"},
                {ConnectionTreeViewColumnID.Details, "Details"},
                {ConnectionTreeViewColumnID.Domain, "Domain"},
                {ConnectionTreeViewColumnID.DynamicCredential, "Dynamic Credential"},
                {ConnectionTreeViewColumnID.Expiration, "Expiration"},
                {ConnectionTreeViewColumnID.IPAddress, "IP Address"},
                {ConnectionTreeViewColumnID.LastInventoryLoad, "Last System Information Load"},
                {ConnectionTreeViewColumnID.MAC, StaticResources.MAC},
                {ConnectionTreeViewColumnID.Manufacturer, "Manufacturer"},
                {ConnectionTreeViewColumnID.ModelInformation, "Model Information"},
                {ConnectionTreeViewColumnID.CustomerNumber, "Customer #"},
                {ConnectionTreeViewColumnID.OS, "OS"},
                {ConnectionTreeViewColumnID.Permission, "Permissions"},
                {ConnectionTreeViewColumnID.Rack, "Rack"},
                {ConnectionTreeViewColumnID.Serial, "Serial"},
                {ConnectionTreeViewColumnID.Site, "Site"},
                {ConnectionTreeViewColumnID.SpecificSettings, "Specific Settings"},
                {ConnectionTreeViewColumnID.Status, "Status"},
                {ConnectionTreeViewColumnID.StatusMessage, "Status Message"},
                {ConnectionTreeViewColumnID.Tag, "Tag"},
                {ConnectionTreeViewColumnID.URL, "URL"},
                {ConnectionTreeViewColumnID.Version, "Version"},
                {ConnectionTreeViewColumnID.Repository, "Vaults"},
                {ConnectionTreeViewColumnID.ServerFeatureRoles, "Server Roles"},
                {ConnectionTreeViewColumnID.CreationDateTime, "Creation Date" },
                {ConnectionTreeViewColumnID.UpdateDateTime, "Last Update" },
                {ConnectionTreeViewColumnID.IsAvailable, "Availability" }
            };

        /// <summary>
        /// Has the same keys as ColumnNameDictionary, but its values are localized display titles.
        /// The store-only columns (Image through Selected) map to an empty title, and MAC uses the
        /// same StaticResources value in both tables.
        /// </summary>
        public static readonly Dictionary<ConnectionTreeViewColumnID, string> ColumnTitleDictionary =
            new Dictionary<ConnectionTreeViewColumnID, string>
            {
                {ConnectionTreeViewColumnID.Image, string.Empty},
                {ConnectionTreeViewColumnID.Name, UIResources.lblName},
                {ConnectionTreeViewColumnID.Value, string.Empty},
                {ConnectionTreeViewColumnID.Visible, string.Empty},
                {ConnectionTreeViewColumnID.Editable, string.Empty},
                {ConnectionTreeViewColumnID.Color, string.Empty},
                {ConnectionTreeViewColumnID.SelectedVisible, string.Empty},
                {ConnectionTreeViewColumnID.Selected, string.Empty},
                {ConnectionTreeViewColumnID.Parameter, UIResources.lblParameter},
                {ConnectionTreeViewColumnID.Description, UIResources.lblDescription},
                {ConnectionTreeViewColumnID.Host, UIResources.lblHost},
                {ConnectionTreeViewColumnID.Username, UIResources.lblUserName},
                {ConnectionTreeViewColumnID.AlternateHosts, UIResources.gbAlternateHost},
                {ConnectionTreeViewColumnID.AttachmentCount, UIResources.gbAttachmentCountLabel},
                {ConnectionTreeViewColumnID.HandbookCount, UIResources.gbHandbookCountLabel},
                {ConnectionTreeViewColumnID.TaskCount, UIResources.gbTodoOpenCount},
                {ConnectionTreeViewColumnID.Company, UIResources.lblCompany},
                {ConnectionTreeViewColumnID.ConnectionType, UIResources.lblConnectionType},
                {ConnectionTreeViewColumnID.CustomField1, UIResources.gbCustomField1},
                {ConnectionTreeViewColumnID.CustomField2, UIResources.gbCustomField2},
                {ConnectionTreeViewColumnID.CustomField3, UIResources.gbCustomField3},
                {ConnectionTreeViewColumnID.CustomField4, UIResources.gbCustomField4},
                {ConnectionTreeViewColumnID.CustomField5, UIResources.gbCustomField5},
                {ConnectionTreeViewColumnID.IsVirtualMachine, UIResources.gbIsVirtualMachineLabel},
                {ConnectionTreeViewColumnID.Details, UIResources.lblDetails},
                {ConnectionTreeViewColumnID.Domain, UIResources.lblDomain},
                {ConnectionTreeViewColumnID.DynamicCredential, UIResources.gbDynamicCredential},
                {ConnectionTreeViewColumnID.Expiration, UIResources.lblExpiration},
                {ConnectionTreeViewColumnID.IPAddress, UIResources.lblIPAddress},
                {ConnectionTreeViewColumnID.LastInventoryLoad, UIResources.gbLastLoadFromInventoryDate},
                {ConnectionTreeViewColumnID.MAC, StaticResources.MAC},
                {ConnectionTreeViewColumnID.Manufacturer, UIResources.lblManufacturer},
                {ConnectionTreeViewColumnID.ModelInformation, UIResources.lblModelInformation},
                {ConnectionTreeViewColumnID.CustomerNumber, UIResources.lblCustomerNumber},
                {ConnectionTreeViewColumnID.OS, UIResources.lblOS},
                {ConnectionTreeViewColumnID.Permission, UIResources.lblPermissions},
                {ConnectionTreeViewColumnID.Rack, UIResources.lblRack},
                {ConnectionTreeViewColumnID.Serial, UIResources.lblSerial},
                {ConnectionTreeViewColumnID.Site, UIResources.lblSite},
                {ConnectionTreeViewColumnID.SpecificSettings, UIResources.lblSpecificSettings},
                {ConnectionTreeViewColumnID.Status, UIResources.lblStatus},
                {ConnectionTreeViewColumnID.StatusMessage, UIResources.gbStatusMessage},
                {ConnectionTreeViewColumnID.Tag, UIResources.lblTag},
                {ConnectionTreeViewColumnID.URL, StaticResources.Url},
                {ConnectionTreeViewColumnID.Version, UIResources.lblVersion},
                {ConnectionTreeViewColumnID.Repository, UIResources.gbRepositories},
                {ConnectionTreeViewColumnID.ServerFeatureRoles, UIResources.gbServerFeatureRoles},
                {ConnectionTreeViewColumnID.CreationDateTime, UIResources.lblCreationDate},
                {ConnectionTreeViewColumnID.UpdateDateTime, UIResources.lblLastUpdate },
                {ConnectionTreeViewColumnID.IsAvailable, UIResources.lblAvailability }
            };

        /// <summary>
        /// Store column types in index order: 0 image, 1 text, 2 the row's object, 3 visible, 4
        /// editable, 5 colour, 6 checkbox shown, 7 checkbox checked. Other code here reads or
        /// writes indexes 0, 2, 4, 6 and 7 by number, so reordering this array breaks those calls.
        /// </summary>
        private static readonly Type[] ConnectionTreeTypes = new[]
        {
            typeof(Pixbuf),
            typeof(string),
            typeof(GLib.Value),
            typeof(bool), // visible
            typeof(bool), // editable
            typeof(Gdk.RGBA), // color
            typeof(bool), // Selected Visible
            typeof(bool) // Selected
        };

        #endregion

        #region ITreeConnectionSource

        #region Methods

        /// <summary>
        /// Explicit interface member that forwards to Gtk.TreeView's own ExpandAll, so callers
        /// holding only the interface expand every row.
        /// </summary>
        void ITreeConnectionSource.ExpandAll()
        {
            base.ExpandAll();
        }

        #endregion

        #endregion

        #region Signal Methods

        /// <summary>
        /// Raises the same OnTreeRightClick event for GTK's popup-menu signal as for a right click;
        /// with no subscriber nothing happens.
        /// </summary>
        private void OnPopupMenu(object o, Gtk.PopupMenuArgs args)
        {
            this.OnTreeRightClick?.Invoke(this);
        }

        /// <summary>
        /// Only in navigation tree mode: when the set of columns changes, the icon and checkbox
        /// renderers are moved out of the previous image column into whatever column is now first.
        /// </summary>
        private void OnColumnsChanged(object sender, EventArgs args)
        {
            if (!this.isNavigationTreeMode)
            {
                return;
            }

            // With no columns, or with no image column recorded yet, nothing is moved and the
            // reference is cleared; renderers move only after CurrentImageColumn has been set
            // elsewhere.
            if (base.Columns.IsEmpty() || this.CurrentImageColumn == null)
            {
                this.CurrentImageColumn = null;
                return;
            }

            if (this.showSelectCheckBox)
            {
                // The old checkbox renderer is removed and disposed so that the new one packed
                // below does not sit beside a stale copy.
                int toggleIndex = Array.FindIndex(this.CurrentImageColumn.Cells, renderer => renderer is Gtk.CellRendererToggle);
                if (toggleIndex != -1)
                {
                    Gtk.CellRendererToggle oldToggleRenderer = this.CurrentImageColumn.Cells[toggleIndex] as Gtk.CellRendererToggle;
                    this.CurrentImageColumn.CellArea.Remove(oldToggleRenderer);
                    oldToggleRenderer?.Dispose();
                }
            }

            // The pixbuf renderer's position in the old column is kept in pixbufIndex and reused
            // when the replacement is placed in the new column.
            int pixbufIndex = Array.FindIndex(this.CurrentImageColumn.Cells, renderer => renderer is Gtk.CellRendererPixbuf);
            Gtk.CellRendererPixbuf oldPixbufRenderer = this.CurrentImageColumn.Cells[pixbufIndex] as Gtk.CellRendererPixbuf;
            this.CurrentImageColumn.CellArea.Remove(oldPixbufRenderer);
            oldPixbufRenderer?.Dispose();

            // The first column becomes the new image column and gets fresh renderers.
            this.CurrentImageColumn = base.Columns[0];

            Gtk.CellRendererPixbuf pixbufRenderer = new Gtk.CellRendererPixbuf();
            this.CurrentImageColumn.PackStart(pixbufRenderer, false);
            // Binds the icon to store column Image (index 0), the one SetNodeConnected writes.
            this.CurrentImageColumn.SetAttributes(pixbufRenderer, "pixbuf", ConnectionTreeViewColumnID.Image);
            // Puts the icon at the position it had in the old column. For example, if the old
            // column held the checkbox at 0 and the icon at 1, the new icon goes to 1, and the
            // checkbox is then moved to 0 below.
            this.CurrentImageColumn.Reorder(pixbufRenderer, pixbufIndex);

            if (this.showSelectCheckBox)
            {
                Gtk.CellRendererToggle toggleRenderer = new Gtk.CellRendererToggle();
                toggleRenderer.Mode = Gtk.CellRendererMode.Activatable;
                toggleRenderer.Toggled += this.OnToggleSelected;
                this.CurrentImageColumn.PackStart(toggleRenderer, false);
                // Binds whether the checkbox can be clicked to store column 6 and its checked
                // state to column 7, as laid out in ConnectionTreeTypes; moving it to position 0
                // keeps it ahead of the icon.
                this.CurrentImageColumn.SetAttributes(toggleRenderer, "activatable", 6, "active", 7);
                this.CurrentImageColumn.Reorder(toggleRenderer, 0);
            }
        }

        /// <summary>
        /// Refresh requests rebuild the view with RefreshView(false), while a completed rename
        /// passes true.
        /// </summary>
        private void OnRefreshRequested(object sender, EventArgs args)
        {
            this.RefreshView(false);
        }

        /// <summary>
        /// ConnectBefore runs this ahead of GTK's default drop handling. RetVal is set first, so
        /// every early return still reports the drop as handled.
        /// </summary>
        [GLib.ConnectBefore()]
        private void OnDragDropCustomFolder(object sender, Gtk.DragDropArgs args)
        {
            args.RetVal = true;
            if (!this.canDragDrop || this.dragCancelled)
            {
                return;
            }

            Gdk.DragContext context = args.Context;

            // A drop that offers the Ask action is ignored and nothing moves.
            if ((context.Actions & Gdk.DragAction.Ask) != 0)
            {
                return;
            }
            SaveTreeState();

            bool continueProcess = true;
            // Confirmation is asked only when the option is on and the action is not Copy;
            // declining leaves folders and connections untouched.
            if (OptionManager.Options.ConfirmOnDragAndDropMove &&
                   context.SelectedAction != Gdk.DragAction.Copy &&
                   !UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToMoveThisSelection, false))
            {
                continueProcess = false;
            }

            if (!continueProcess)
            {
                return;
            }

            // GetPathAtPos works in bin-window coordinates, so the drop point is converted first;
            // the widget coordinates include the header area and would point at the wrong row.
            this.ConvertWidgetToBinWindowCoords(args.X, args.Y, out int binWindowX, out int binWindowY);

            //Find the path at the current mouse position
            this.GetPathAtPos(binWindowX, binWindowY, out Gtk.TreePath pathUnderCursor);

            ICustomConnectionFolder destinationFolder = null;

            // Dropping where there is no row ends the drop without any change.
            if (pathUnderCursor == null || !ConnectionModelFilter.GetIter(out Gtk.TreeIter treeIterUnderCursor, pathUnderCursor))
            {
                return;
            }

            // The view's model is used as a TreeModelFilter. Column 2 of the target row holds its
            // object; if that object is not a custom folder, destinationFolder stays null, which
            // later means the root.
            Gtk.TreeModelFilter modelSortFilter = this.Model as Gtk.TreeModelFilter;

            Gtk.TreeIter localTreeIter;

            if (modelSortFilter == null || !modelSortFilter.GetIter(out localTreeIter, pathUnderCursor))
            {
                return;
            }

            destinationFolder = modelSortFilter.GetValue(localTreeIter, 2) as ICustomConnectionFolder;

            // Selected rows are sorted by depth so parents come before children. Each list below
            // has one entry per path, with null where the row is not of that type.
            Gtk.TreePath[] draggedPaths = base.Selection.GetSelectedRows().OrderBy(x => x.Depth).ToArray();

            List<FavoriteFolder> draggedFavoriteFolders = draggedPaths
                .Select(treeListNode => this.GetTagFromPath(treeListNode) as Daldevel.RemoteDesktopManager.Business.FavoriteFolder).ToList();

            List<Connection> draggedConnections = draggedPaths
                .Select(treeListNode => this.GetTagFromPath(treeListNode) as Connection).ToList();

            foreach (var draggedFolder in draggedFavoriteFolders)
            {
                // A folder dropped onto itself is skipped.
                if (!(draggedFolder is null) && draggedFolder != destinationFolder)
                {
                    // Sub-folders are collected before the delete so they can be added back under
                    // the new path.
                    Daldevel.RemoteDesktopManager.Business.FavoriteFolder[] subFavoriteFolders = Daldevel.RemoteDesktopManager.Managers.FavoriteManager.GetCustomSubFolders(draggedFolder);

                    // Moving a folder into one of its own sub-folders is refused.
                    if (!subFavoriteFolders.Contains(destinationFolder))
                    {
                        FavoriteManager.DeleteFolder(draggedFolder.Name, subFavoriteFolders, true);
                        // The old path is split on backslashes; its last segment becomes the
                        // folder's name under the target, or the whole new path when dropped
                        // outside any folder.
                        string[] folderTree = draggedFolder.Name.Split('\\');
                        draggedFolder.Name = destinationFolder == null
                            ? folderTree.Last()
                            : destinationFolder.Name.EnsureTraillingSlash() + folderTree.Last();
                        FavoriteManager.AddFolder(draggedFolder);

                        foreach (Daldevel.RemoteDesktopManager.Business.FavoriteFolder subFavoriteFolder in subFavoriteFolders.OrderBy(folder => folder.Name.Split('\\').Length))
                        {
                            // Sub-folders are re-added shallowest first, keeping the part below
                            // the moved folder. Example: dragging "A\B" onto "X" gives folderTree
                            // [A,B] and the name "X\B"; its sub-folder "A\B\C" skips two segments,
                            // leaving "C", and becomes "X\B\C".
                            subFavoriteFolder.Name = draggedFolder.Name.EnsureTraillingSlash() + string.Join("\\", subFavoriteFolder.Name.Split('\\').Skip(folderTree.Length));
                            FavoriteManager.AddFolder(subFavoriteFolder);
                        }
                    }
                }
            }

            foreach (Connection connection in draggedConnections)
            {
                // Only connections with a defined FavoriteStatus are moved. Each is taken out of
                // its current custom folder first, so it ends up in a single folder.
                if (!(connection is null) && connection.FavoriteStatus != FavoriteStatus.NotDefined)
                {
                    ICustomConnectionFolder currentCustomFolder = this.CustomFolderManager.Find(connection);
                    currentCustomFolder?.Remove(connection);

                    // Dropping on the first visible row, or on a row that is not a favourite
                    // folder, puts the entry at the root. Otherwise it goes into the drop target.
                    if (treeIterUnderCursor.Equals(FirstVisibleItem) || destinationFolder == null)
                    {
                        this.CustomFolderManager.AddInRoot(connection);
                    }
                    else
                    {
                        destinationFolder.Add(connection);
                    }
                }
            }

            // Favourite folders are saved even when nothing was moved.
            FavoriteManager.SaveFavoriteFolders();

            //Early checking if no items were selected;
            if (draggedPaths.Length == 0)
            {
                return;
            }

            // The refresh happens only when rows were dragged. The view then expands to the drop
            // target's row, using the iterator taken before the refresh.
            this.RefreshView(false);

            this.ExpandToPath(ConnectionModelFilter.GetPath(treeIterUnderCursor));
        }

        /// <summary>
        /// The default arguments let this handler be called directly as well as from the selection
        /// signal.
        /// </summary>
        private void OnTreeSelectionChanged(object sender = null, EventArgs args = null)
        {
            var isRootSelected = this.IsConnectionRootSelected;
            var connection = isRootSelected ? null : this.CurrentConnectionWithGroup;

            // Decides whether the selected connection differs from the last one handled. Root
            // selected again after root (previous is Guid.Empty) gives false. For a connection, it
            // is true when nothing was recorded before, when no connection resolves, or when the
            // ID differs.
            var hasConnectionChanged = (!isRootSelected || !previousConnectionGuid.Equals(Guid.Empty)) &&
                                       (!previousConnectionGuid.HasValue || connection == null || !connection.ID.Equals(previousConnectionGuid));

            var currentSelectedPaths = Selection.GetSelectedRows();

            // A changed set of selected paths updates the cache and always continues. An identical
            // set continues only when the connection changed, so repeated signals for the same
            // selection stop here.
            if (currentSelectedPaths.Length != selectedPaths.Length || currentSelectedPaths.Any(path => !selectedPaths.Contains(path)))
            {
                selectedPaths = currentSelectedPaths;
            }
            else if (!hasConnectionChanged)
            {
                // Do not continue if selection did not change because the selected can be triggered if any other connection has changed
                return;
            }

            // Stores Guid.Empty for the root, the connection's ID, or null when neither applies;
            // the check above compares against this value on the next call.
            this.previousConnectionGuid = isRootSelected || connection != null ? (isRootSelected ? Guid.Empty : connection.ID) : (Guid?)null;

            // The handler is timed by a DebugStopwatch; the using block ends it on every return
            // path.
            using (DebugStopwatch timer = DebugStopwatchManager.Create($"SelectionChanged - {ConnectionSourceContext}", true, ProfilerLevel.Info, false))
            {
                // We do not need any OnSelectionChange if there's more than one entry selected
                if (currentSelectedPaths.Length > 1)
                {
                    // With several rows selected, only the main form's control states are updated,
                    // and any pending button-release replay is cancelled.
                    UIManager.FrmMain.SetControlStates();
                    this.shouldDoButtonReleaseEvent = false;
                    return;
                }

                // First, deal with the currently embedded tool before getting the new one
                EmbeddedViewManager.SaveCurrentEmbeddedForms();

                // Now get the current embedded tool
                this.OnSelectionChange?.Invoke(this);

                // A button release event (From the Connect Signal) needs to be issued if the mouse-click comes from an embedded form
                if (this.shouldDoButtonReleaseEvent)
                {
                    // Replays the stored button-press arguments through OnButtonReleased once; the
                    // flag is cleared so the replay does not repeat.
                    this.OnButtonReleased(this.storedButtonPressedArgs.Item1, this.storedButtonPressedArgs.Item2);
                    this.shouldDoButtonReleaseEvent = false;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Commits an in-place rename for one of three targets: a favourite folder, a connection
        /// group, or a single entry. The finally block always resets the edit state and unhooks the
        /// handlers added in OnEditStarted.
        /// </summary>
        private void OnEditingDone(object sender, EventArgs args)
        {
            Gtk.Entry control = (Gtk.Entry)sender;

            // Flag to tell if the changes have been saved.
            bool hasChangeBeenSaved = false;

            try
            {
                string newName = control.Text;

                // Empty text or an Escape press cancels the rename. The finally block still runs
                // and turns the row's editable flag off.
                if (string.IsNullOrEmpty(newName) || this.escapePressed)
                {
                    return;
                }

                if (this.IsCustomFolderSelected && this.favoriteFolderToRename != null)
                {
                    // Keeps the parent path and replaces only the last segment. Example:
                    // "Work\Servers" renamed to "Prod" becomes "Work\Prod", and a top-level
                    // "Servers" becomes "Prod".
                    var newPath = this.favoriteFolderToRename.Name.Contains("\\") ? this.favoriteFolderToRename.Name.Substring(0, this.favoriteFolderToRename.Name.LastIndexOf('\\') + 1) + newName : newName;

                    if (this.favoriteFolderToRename.Name != newPath)
                    {
                        // If the new path already exists, the entry text is restored to the old
                        // last segment and a message is shown; nothing is saved.
                        if (FavoriteManager.FolderExists(newPath))
                        {
                            control.Text = this.favoriteFolderToRename.Name.Substring(this.favoriteFolderToRename.Name.LastIndexOf('\\') + 1);
                            UIManager.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
                            return;
                        }

                        FavoriteManager.Rename(this.favoriteFolderToRename, newPath);
                    }
                }
                else
                {
                    if (this.connectionToRename?.ConnectionType == ConnectionType.Group)
                    {
                        if (!string.IsNullOrEmpty(newName))
                        {
                            // Strips leading and trailing backslashes and collapses doubled ones,
                            // so "\a\\b\" becomes "a\b".
                            newName = newName.Trim('\\');
                            while (newName.Contains("\\\\"))
                            {
                                newName = newName.Replace("\\\\", "\\");
                            }
                        }

                        string pathPrefix = string.Empty;

                        if (!string.IsNullOrEmpty(this.connectionToRename.ParentGroupName))
                        {
                            pathPrefix = this.connectionToRename.ParentGroupName + "\\";
                        }

                        string oldGroupName = this.connectionToRename.GroupMain;
                        // The group's full path is its parent path plus the new name, such as
                        // "Root" plus "Web" giving "Root\Web". If that equals the current path,
                        // nothing is saved.
                        string newGroupName = pathPrefix + newName;

                        if (oldGroupName == newGroupName)
                        {
                            return;
                        }

                        ActionManager.RenameGroup(oldGroupName, newGroupName, Guid.Empty);
                        this.connectionToRename.GroupMain = newGroupName;
                    }
                    else
                    {
                        // A plain entry gets its new name and is saved. For a legacy child, its
                        // ParentLegacy is passed to SaveConnection in place of the child itself.
                        this.connectionToRename.Name = newName;
                        ConnectionManager.SaveConnection(DataSourceManager.FromConnection(this.connectionToRename),
                                                         this.connectionToRename.IsChildLegacy
                                                             ? this.connectionToRename.ParentLegacy
                                                             : this.connectionToRename, null, true);
                    }
                }

                // forceRefreshConnectionView stays true only for this RefreshView(true) call; the
                // finally block clears it even if the refresh throws.
                this.forceRefreshConnectionView = true;

                this.RefreshView(true);

                // Changes to connection or connection folder have been saved.
                hasChangeBeenSaved = true;

                // not necessary, but fixes a bug on the RefreshView thingy, dont ask why it works //
                if (this.connectionToRename?.ConnectionType == ConnectionType.Group)
                {
                    // Uses the object FindConnectionGroup returns for the new group path, so the
                    // selection below works on the group found after the refresh.
                    this.connectionToRename = this.FindConnectionGroup(this.connectionToRename.GroupMain);
                }

                if (!this.IsCustomFolderSelected)
                {
                    // Re-selects the renamed connection or group; this is skipped when a favourite
                    // folder is selected.
                    this.SelectConnection(this.connectionToRename);
                }
            }
            finally
            {
                this.forceRefreshConnectionView = false;

                // If changes were not saved then reset timer otherwise name of data item
                // will be out of sync with what is shown in the tree.
                if (!hasChangeBeenSaved)
                {
                    // When nothing was saved, the first selected row's path is resolved through
                    // the filter to an iterator in ConnectionStore. Store column 4 (editable) is
                    // then set to false on that row, so the cell leaves edit mode with its old
                    // name.
                    Gtk.TreePath[] selectedRows = base.Selection.GetSelectedRows();
                    Gtk.TreePath sortModelSelectedPath = selectedRows[0];
                    this.ConnectionModelFilter.GetIter(out Gtk.TreeIter filterModelSelectedIter, sortModelSelectedPath);
                    Gtk.TreeIter connectionStoreSelectedIter = this.ConnectionModelFilter.ConvertIterToChildIter(filterModelSelectedIter);
                    this.ConnectionStore.SetValue(connectionStoreSelectedIter, 4, false); //editable: false
                }

                this.escapePressed = false;
                // Removes the handlers added in OnEditStarted, so the next edit session does not
                // run them twice, and clears the renaming flag.
                control.EditingDone -= this.OnEditingDone;
                control.KeyPressEvent -= this.OnEditingCellKeyPressed;
                this.isRenaming = false;
            }
        }

        /// <summary>
        /// Marks a rename as in progress and hooks key and editing-done handlers on the cell's
        /// editor, which is used as a Gtk.Entry. OnEditingDone unhooks both handlers in its finally
        /// block.
        /// </summary>
        private void OnEditStarted(object sender, Gtk.EditingStartedArgs args)
        {
            this.isRenaming = true;
            var editable = args.Editable as Gtk.Entry;
            editable.KeyPressEvent += this.OnEditingCellKeyPressed;
            args.Editable.EditingDone += this.OnEditingDone;
        }

        /// <summary>
        /// ConnectBefore records the key before the entry handles it and ends editing, so
        /// OnEditingDone can tell an Escape cancel apart from a commit. Any other key sets the flag
        /// back to false.
        /// </summary>
        [GLib.ConnectBefore()]
        private void OnEditingCellKeyPressed(object sender, Gtk.KeyPressEventArgs arg)
        {
            this.escapePressed = arg.Event.Key == Gdk.Key.Escape;
        }

        /// <summary>
        /// Writes the connected-status icon into image column 0 of the store row. The node must be
        /// a ConnectionStore iterator, not a filter iterator; if there is no store, nothing
        /// happens.
        /// </summary>
        private void SetNodeConnected(Gtk.TreeIter node)
        {
            this.ConnectionStore?.SetValue(node, 0, Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusConnectedSmall.ToPixbuf());
        }


        #endregion
    }
}
