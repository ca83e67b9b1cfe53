/*
 * Static helpers behind the session menu that keep two lazily created menus bound to the current
 * connection source and drive the import, move-to-group and save-as-template flows. Import entry
 * points gather Connection arrays from importers or a file chooser and pass them to
 * SelectImportSessionList, which adds any missing group folders, lets the user pick items,
 * resolves duplicates and then saves through a path chosen by data source type. Moves and imports
 * wrap their writes in BeginBatch/EndBatch and set static suppression flags, which finally blocks
 * reset even when the work throws or returns early.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Menus;
using Client.Windows;
using Client.Windows.Import;
using Client.Windows.Result;
using Client.Windows.Select;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Has no instance state, so every caller shares the two cached menus below.
    /// </summary>
    public static class SessionMenuManager
    {
        /// <summary>
        /// Created on the first GetSessionMenu call and reused afterwards; only rebound to a new
        /// source when one is passed.
        /// </summary>
        private static SessionMenu sessionMenu;
        /// <summary>
        /// Created on the first GetFavoriteCustomFolderMenu call and rebound on every later call.
        /// </summary>
        private static FavoriteCustomFolderMenu favoriteCustomFolderMenu;

        /// <summary>
        /// The first call builds the menu from the given source, or from the main window's tree
        /// source when none is given, and returns it without RefreshAll. Later calls with a null
        /// source return the cached menu untouched, while a non-null source rebinds it and
        /// refreshes all items.
        /// </summary>
        public static SessionMenu GetSessionMenu(IConnectionSource source = null)
        {
            if (sessionMenu == null)
            {
                sessionMenu = new SessionMenu(source ?? UIManager.FrmMain.TreeSource);
                return sessionMenu;
            }

            if (source == null)
            {
                return sessionMenu;
            }

            sessionMenu.SetSource(source);
            sessionMenu.RefreshAll();

            return sessionMenu;
        }

        /// <summary>
        /// Unlike GetSessionMenu, a cached menu is rebound and refreshed on every call, even when
        /// the passed source is null.
        /// </summary>
        public static FavoriteCustomFolderMenu GetFavoriteCustomFolderMenu(IConnectionSource source)
        {
            if (favoriteCustomFolderMenu == null)
            {
                favoriteCustomFolderMenu = new FavoriteCustomFolderMenu(source);
                return favoriteCustomFolderMenu;
            }

            favoriteCustomFolderMenu.SetSource(source);
            favoriteCustomFolderMenu.RefreshAll();

            return favoriteCustomFolderMenu;
        }

        /// <summary>
        /// An expired data source stops the import before any dialog is shown.
        /// </summary>
        public static void DoImport(string[] importFilter = null, string importFileStartingDirectory = null)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            // The dialog is given the current group as a default target only when a group other
            // than the connection root is selected; otherwise it receives null.
            var dlg = new SelectImportFileWindow(UIManager.FrmMain.IsGroupSelected && !UIManager.FrmMain.IsConnectionRootSelected ? UIManager.FrmMain.CurrentGroup : null)
            {
                FileChooserStartingDirectory = importFileStartingDirectory
            };

            if (!ArrayUtils.IsNullOrEmpty(importFilter))
            {
                dlg.ImportFilter = importFilter;
            }

            // A cancelled dialog and an OK with an empty file list are handled the same way:
            // dispose and return without importing.
            if (dlg.Run() != (int)Gtk.ResponseType.Ok || dlg.FilesList.Length == 0)
            {
                dlg.Dispose();
                return;
            }

            // The selected folder is read before Dispose so it is still available for
            // ImportOrLinkFiles.
            var selectedFolder = dlg.SelectedFolder;

            dlg.Dispose();

            ImportExportService.ImportOrLinkFiles(dlg.FilesList, true, selectedFolder);
            UIManager.FrmMain.RefreshView(true);
        }

        /// <summary>
        /// This and the next four wrappers pass one importer's result array to ImportConnections,
        /// which handles the empty case and the selection dialog.
        /// </summary>
        public static void ImportFromAsbru()
        {
            ImportConnections(ActionManager.ImportFromAsbru());
        }

        public static void ImportFromRoyalTS()
        {
            ImportConnections(ActionManager.ImportFromRoyalTS());
        }

        public static void ImportFromRDCM()
        {
            ImportConnections(ActionManager.ImportFromRDCM());
        }

        public static void ImportFromCSV()
        {
            ImportConnections(ActionManager.ImportFromCSV());
        }

        public static void ImportFromSSHConfigFile()
        {
            ImportConnections(SSHConfigImportManager.ImportFromSSHConfig());
        }

        public static void SaveAsTemplate(IConnectionSource source)
        {
            // Nothing happens without a current connection that carries a group.
            if (source?.CurrentConnectionWithGroup == null)
            {
                return;
            }

            // Edit permission is checked on the engine that owns the current connection, which can
            // differ from the current UI engine used later.
            var result = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).Security.CanEdit(source.CurrentConnection);
            if (!result.Result)
            {
                UIManager.ShowAccessDenied(result);
                return;
            }

            // Defaults to shared whenever shared templates are supported; the user is asked only
            // when both kinds are supported, where Cancel aborts and Yes selects shared.
            var isSharedTemplate = TemplateManager.IsSharedTemplateSupported;
            if (TemplateManager.IsLocalTemplateSupported && TemplateManager.IsSharedTemplateSupported)
            {
                var dialogResult = UIManager.ShowYesNoCancelMessage(ImageResources.RibbonTemplateLarge,
                    MsgResources.PleaseChooseTheDesiredTemplateType, UIResources.butLocalTemplate,
                    UIResources.butSharedTemplate, UIResources.lblCancel);

                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                isSharedTemplate = dialogResult == System.Windows.Forms.DialogResult.Yes;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var connectionsSelectedWithGroups = source.CurrentConnectionsWithGroups.ToList();

            // Walks backwards from the original last index, so parents appended during the loop
            // sit past the start point and are never visited or checked for parents of their own.
            for (var i = connectionsSelectedWithGroups.Count - 1; i >= 0; i--)
            {
                var connection = connectionsSelectedWithGroups[i];
                // This pattern also matches null entries, so both nulls and connections that are
                // not sub-connections are skipped.
                if (connection is not { IsSubConnection: true })
                {
                    continue;
                }

                var parentConnection = engine.FindParent(connection, false);

                // A parent is appended only when no selected item has its ID. Example: selecting A
                // and sub-connection B whose parent is P gives [A, B, P]; selecting A, B and P
                // leaves the list unchanged.
                if (parentConnection != null && !connectionsSelectedWithGroups.Any(c => c != null && c.ID == parentConnection.ID))
                {
                    connectionsSelectedWithGroups.Add(parentConnection);
                }
            }

            ActionManager.SaveAsTemplate(connectionsSelectedWithGroups.ToArray(), isSharedTemplate, source.CurrentGroup);
        }

        /// <summary>
        /// An empty result shows a "no entries" message and returns; otherwise the selection flow
        /// runs and the view is refreshed.
        /// </summary>
        private static void ImportConnections(Connection[] connections)
        {
            if (connections.IsEmpty())
            {
                UIManager.ShowMessage(MsgResources.NoEntriesFound);
                return;
            }

            SelectImportSessionList(connections);
            UIService.RefreshView();
        }

        public static void MoveToAnotherGroup(IConnectionSource source)
        {
            // A null source makes this a no-op.
            if (source == null)
            {
                return;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var dataSource = engine.DataSource;

            var frmGroup = new SelectGroupWindow(false, false, false, true);
            var connectionsTags = engine.Connections;

            // The view mode comes from the first connection in the engine (private, then global,
            // else normal); with no connections it falls back to whichever manager is current.
            var mode = ConnectionViewMode.Normal;
            if (connectionsTags.Length == 0)
            {
                mode = PrivateConnectionManager.IsCurrent ? ConnectionViewMode.Private : GlobalConnectionManager.IsCurrent ? ConnectionViewMode.Global : ConnectionViewMode.Normal;
            }
            else
            {
                mode = connectionsTags[0].IsPrivate ? ConnectionViewMode.Private : connectionsTags[0].IsGlobal ? ConnectionViewMode.Global : ConnectionViewMode.Normal;
            }

            // The dialog starts on the current connection's group, or on the root (empty string)
            // when there is no current connection.
            frmGroup.LoadConnectionList(source.CurrentConnection != null ? source.CurrentConnection.Group : string.Empty, connectionsTags, true, false, true, mode);

            try
            {
                if (frmGroup.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                // A null group from the dialog becomes an empty string, which means the root and
                // so requires CanAddInRoot.
                var toGroup = StringUtils.NullToEmpty(frmGroup.CurrentGroup);

                if (string.IsNullOrEmpty(toGroup) && !RootConnectionManager.CanAddInRoot)
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return;
                }

                // Group-level permission is checked after the root rule, so a root move has to
                // pass both checks.
                var resultCanAddInGroup = engine.Security.CanAddInGroup(toGroup);
                if (!resultCanAddInGroup.Result)
                {
                    UIManager.ShowAccessDenied(resultCanAddInGroup);
                    return;
                }

                // For tree sources the selection is read from the nodes themselves, where a node's
                // Tag is either a Connection or a group path string.
                var useSelectItemOnTreeViewNoKeyword = source is ITreeConnectionSource;

                var treeSource = source as ITreeConnectionSource ?? UIManager.FrmMain.TreeSource;
                // Batching and the change-suppression flag cover the whole move, and the finally
                // block ends the batch, clears the flag and hides progress even if MoveConnections
                // throws.
                using (new UIBeginUpdate())
                {
                    dataSource.BeginBatch();
                    DataSourceManager.DisableDataSourceAndRepositoryChanging = true;

                    UIManager.ShowWaitProgress(MsgResources.Moving);

                    try
                    {
                        if (useSelectItemOnTreeViewNoKeyword && treeSource != null)
                        {
                            // Nodes are ordered by tree level so shallower items, such as a
                            // folder, come before the entries nested under it.
                            var selectedNodes = treeSource.CurrentSelectedNodes.OrderBy(x => x.Level).ToArray();
                            var selectedConnectionTypes = selectedNodes.Select(x => x.Tag).OfType<Connection>().ToArray();
                            var selectedGroupPaths = selectedNodes.Select(x => x.Tag).OfType<string>().ToArray();

                            GroupConnectionManager.MoveConnections(dataSource, source, toGroup, selectedConnectionTypes, selectedGroupPaths);
                        }
                        else
                        {
                            // For other sources, groups show up as SessionGroup connections; their
                            // Group path is passed separately from the plain connections.
                            var allSelected = source.CurrentConnectionsWithGroups;
                            var selectedConnections = allSelected.Where(x => x.ConnectionType != ConnectionType.SessionGroup).ToArray();
                            var selectedGroupPaths = allSelected.Where(x => x.ConnectionType == ConnectionType.SessionGroup).Select(x => x.Group).ToArray();

                            GroupConnectionManager.MoveConnections(dataSource, source, toGroup, selectedConnections, selectedGroupPaths);
                        }
                    }
                    finally
                    {
                        dataSource.EndBatch();
                        DataSourceManager.DisableDataSourceAndRepositoryChanging = false;
                        UIManager.HideWaitProgress();
                    }
                }

                // After refreshing, the target group is selected and expanded so the moved items
                // are visible; treeSource already falls back to the main tree.
                source.RefreshView();

                var selectedSource = treeSource ?? UIManager.FrmMain.TreeSource;
                if (selectedSource != null)
                {
                    selectedSource.SelectGroup(toGroup);
                    selectedSource.ExpandGroup(toGroup);
                }
            }
            finally
            {
                // The dialog is disposed on every path, including the permission and cancel
                // returns above.
                frmGroup.Dispose();
            }
        }

        /// <summary>
        /// A null importer sends null counts; otherwise the importer's SkipCount, ErrorCount and
        /// Separator are forwarded positionally.
        /// </summary>
        public static bool SelectImportSessionList(Connection[] connections, CsvPasswordImporter importer = null)
        {
            return SelectImportSessionList(connections, importer?.SkipCount, importer?.ErrorCount, importer?.Separator);
        }

        /// <summary>
        /// Forwards the importer's counts together with the promptForSelection and changeID flags
        /// to the private overload.
        /// </summary>
        public static bool SelectImportSessionList(RDMImport rdmImport, CsvPasswordImporter importer = null, bool promptForSelection = true, bool changeID = false)
        {
            return SelectImportSessionList(rdmImport, importer?.SkipCount, importer?.ErrorCount, importer?.Separator, promptForSelection, changeID);
        }

        /// <summary>
        /// Wraps a bare array in an RDMImport so both kinds of input share one flow.
        /// </summary>
        private static bool SelectImportSessionList(Connection[] connections, int? skipCount, int? errorCount, int? parseCount)
        {
            return SelectImportSessionList(new RDMImport() { Connections = connections }, skipCount, errorCount, parseCount);
        }

        /// <summary>
        /// Returns false for empty input, a cancelled dialog or a cancelled duplicate prompt, and
        /// true otherwise, including when the user confirms with nothing selected.
        /// </summary>
        private static bool SelectImportSessionList(RDMImport rdmImport, int? skipCount, int? errorCount, int? parseCount, bool promptForSelection = true, bool changeIDs = false)
        {
            if (ArrayUtils.IsNullOrEmpty(rdmImport.Connections))
            {
                return false;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var dataSource = engine.DataSource;

            var frmImports = new ImportItemsWindow();
            var connections = new List<Connection>();

            // In global mode only entries whose type the global manager supports are offered; in
            // any other mode everything is kept.
            if (GlobalConnectionManager.IsCurrent)
            {
                foreach (var connection in rdmImport.Connections)
                {
                    if (GlobalConnectionManager.IsConnectionTypeSupported(connection))
                    {
                        connections.Add(connection);
                    }
                }
            }
            else
            {
                connections.AddRange(rdmImport.Connections);
            }

            // Iterates a snapshot because group folders synthesized below are appended to
            // connections; those new folders are not walked themselves.
            foreach (var t in connections.ToList())
            {
                if (t.ConnectionType == ConnectionType.MetaInformation)
                {
                    continue;
                }

                foreach (var group in t.Groups)
                {
                    if (string.IsNullOrEmpty(group))
                    {
                        continue;
                    }

                    var s = string.Empty;
                    // Builds each prefix of the path in turn. Example: "A\B\C" checks "A", then
                    // "A\B", then "A\B\C", and creates a virtual group named after the last
                    // segment for each prefix the engine does not know.
                    foreach (var groupName in group.Split('\\'))
                    {
                        s = string.IsNullOrEmpty(s) ? groupName : s + @"\" + groupName;

                        var connectionGroup = engine.FindConnectionGroup(s, true);
                        if (connectionGroup == null)
                        {
                            connectionGroup = TemplateManager.CreateDefaultTypeTemplate(GroupConnectionType.VirtualGroup, null, false, s);
                            connectionGroup.Name = groupName;

                            // A synthesized group is skipped when the list already holds a
                            // SessionGroup with the same Group and Name, so two entries under
                            // "A\B" yield one "A" and one "B" folder.
                            if (!connections.Any(c => c.Group == connectionGroup.Group && c.Name == connectionGroup.Name && c.ConnectionType == ConnectionType.SessionGroup))
                            {
                                connections.Add(connectionGroup);
                            }
                        }
                    }
                }
            }

            frmImports.LoadItems(ToImportItems(connections.ToArray()));
            
            if (frmImports.Run() != (int)Gtk.ResponseType.Ok)
            {
                frmImports.Dispose();
                return false;
            }

            var selectedImports = frmImports.SelectedImportItems;
            // The ChangeID choice is read before the dialog is disposed.
            var shouldChangeIDs = frmImports.ChangeID;

            frmImports.Dispose();
            
            // Lets pending UI events run so the closed dialog disappears before the long import
            // starts.
            ApplicationManager.DoEvents();

            //If nothing select then cancel
            if (selectedImports.Length == 0)
            {
                return true;
            }

            UIManager.ShowWaitProgress(MsgResources.Importing);

            using (new UIBeginUpdate())
            {
                // Remote handling and change notifications are suppressed during the batch; the
                // finally block below undoes each flag even when the duplicate prompt returns
                // false.
                SELROVIAConnectionManager.DisableRemote = true;
                dataSource.BeginBatch();
                DataSourceManager.DisableDataSourceAndRepositoryChanging = true;

                try
                {
                    // Kept across loop iterations: YesToAll, NoToAll and CreateDuplicate apply to
                    // every later duplicate without asking again, while one-off answers prompt
                    // again at the next duplicate.
                    var duplicateAction = DuplicateAction.None;

                    var toAdd = new List<Connection>();

                    var connectionsToImport = new List<Connection>();
                    foreach (var item in selectedImports)
                    {
                        // Only items whose Tag is a Connection are imported; any other Tag is
                        // ignored.
                        if (item.Tag is Connection connection)
                        {
                            connectionsToImport.Add(connection);
                        }
                    }

                    if (shouldChangeIDs)
                    {
                        // When IDs are changed, MetaInformation items are filtered out first, so
                        // they are absent from the resulting list and are not imported.
                        connectionsToImport = ConnectionManager.ChangeConnectionsIDs(connectionsToImport.Where(c => c.ConnectionType != ConnectionType.MetaInformation).ToArray()).ToList();
                    }

                    foreach (var connection in connectionsToImport)
                    {
                        // Every imported item is assigned to the current engine's repository.
                        connection.RepositoryID = engine.RepositoryID;

                        // An ID the engine does not yet hold is a new entry: it takes the engine's
                        // private flag and is added without a prompt.
                        if (!engine.Exists(connection.ID))
                        {
                            connection.IsPrivate = engine.IsPrivate;

                            if (engine.IsPrivate)
                            {
                                connection.RepositoryID = engine.RepositoryID;
                            }

                            toAdd.Add(connection);
                            continue;
                        }

                        // An existing MetaInformation entry is always added again, without asking.
                        if (connection.ConnectionType == ConnectionType.MetaInformation)
                        {
                            toAdd.Add(connection);
                            continue;
                        }

                        switch (duplicateAction)
                        {
                            // Yes and YesToAll leave the incoming entry out; No and NoToAll add it
                            // with its existing ID; CreateDuplicate assigns a fresh Guid and adds
                            // it.
                            case DuplicateAction.YesToAll:
                                continue;
                            case DuplicateAction.NoToAll:
                                toAdd.Add(connection);
                                continue;
                            case DuplicateAction.CreateDuplicate:
                                // If it's a new connection then it needs a new Guid
                                connection.ID = Guid.NewGuid();
                                toAdd.Add(connection);
                                continue;
                        }

                        // Reached only for a duplicate when no sticky choice is active; the answer
                        // becomes the sticky choice for the next duplicate.
                        duplicateAction = UIService.ShowDuplicateActionMessage((string.Format(MsgResources.TheSessionXAlreadyExistsPleaseSelectAnAction, connection.Name)));
                        // The Cancel choice
                        if (duplicateAction == DuplicateAction.None)
                        {
                            return false;
                        }

                        if (duplicateAction == DuplicateAction.No || duplicateAction == DuplicateAction.NoToAll)
                        {
                            toAdd.Add(connection);
                            continue;
                        }

                        if (duplicateAction == DuplicateAction.Yes || duplicateAction == DuplicateAction.YesToAll)
                        {
                            continue;
                        }

                        // If it's a new connection then it needs a new Guid
                        connection.ID = Guid.NewGuid();
                        toAdd.Add(connection);
                    }

                    // Favorites are registered through FavoriteManager, and the flags are cleared
                    // before saving so the stored connection does not keep them.
                    foreach (var connection in toAdd.Where(connection => connection.IsFavorite))
                    {
                        FavoriteManager.AddToFavorite(connection, connection.FavoritePath);
                        connection.IsFavorite = false;
                        connection.FavoritePath = string.Empty;
                    }

                    // A meta data source receives all entries in one AddConnections call after
                    // every entry has its clear-text fields moved to stored fields.
                    if (dataSource.DataSourceType == DataSourceType.MetaDataSource)
                    {
                        foreach (var connection in toAdd)
                        {
                            VerifyConnectionProperties(connection);
                        }

                        ConnectionManager.AddConnections(dataSource, toAdd);
                    }
                    else
                    {
                        //Add path first
                        toAdd = toAdd.OrderBy(t => t.ConnectionType != ConnectionType.SessionGroup ? 1 : 0).ThenBy(c => c.GroupMain).ToList();

                        // Web API and browser sources save in chunks of 50. Example: 120 items
                        // trigger saves at i = 50, 100 and 120, with the last call carrying 20
                        // items.
                        if (dataSource.DataSourceType == DataSourceType.RemoteWebApi || dataSource.DataSourceType == DataSourceType.Browser)
                        {
                            var connectionBatch = new List<Connection>();
                            const int batchSize = 50;

                            for (var i = 1; i <= toAdd.Count; i++)
                            {
                                var connection = toAdd[i - 1];
                                VerifyConnectionProperties(connection);
                                // Each item is also passed through EnsureNonVirtualGroup before it
                                // joins the batch.
                                GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

                                connectionBatch.Add(connection);

                                if (i % batchSize == 0 || i == toAdd.Count)
                                {
                                    dataSource.SaveConnections(connectionBatch.ToArray());
                                    connectionBatch.Clear();
                                }
                            }
                        }
                        else if (DataSourceManager.IsHub)
                        {
                            // No RDMImport is passed here, so the attachment and handbook steps in
                            // DoImportToHub do nothing for this path.
                            DoImportToHub(toAdd, dataSource, null);
                        }
                        else
                        {
                            if (toAdd.Any())
                            {
                                UIManager.ShowWaitProgress(MsgResources.Importing);
                            }

                            // Other data sources add one connection at a time after verifying its
                            // properties.
                            foreach (var connection in toAdd)
                            {
                                VerifyConnectionProperties(connection);
                                ConnectionManager.AddConnection(dataSource, connection);
                            }
                        }
                    }
                }
                finally
                {
                    DataSourceManager.DisableDataSourceAndRepositoryChanging = false;
                    dataSource.EndBatch();
                    SELROVIAConnectionManager.DisableRemote = false;
                    UIManager.HideWaitProgress();
                }
            }

            return true;
        }

        /// <summary>
        /// Saves entries to a hub in chunks of 100, first turning any virtual ancestor groups into
        /// real ones, and then shows a failure table for every entry the data source reports as not
        /// saved.
        /// </summary>
        private static void DoImportToHub(List<Connection> toAdd, BaseConnectionDataSource dataSource, RDMImport rdmImport = null)
        {
            var engine = dataSource.Engine;

            // Existing engine connections plus the new ones form the lookup list for parent
            // resolution, and the whole list is also sent with each batch.
            var connectionList = engine.Connections.ToList().Concat(toAdd.ToList()).ToList();
            var toCreateOrUpdate = new List<Connection>();

            var missingParents = new List<string>();
            var failedIds = new List<Guid>();

            // Make sure that parents are set before continuing.
            foreach (var connection in toAdd)
            {
                VerifyConnectionProperties(connection);

                // A connection can list several group paths separated by ';', and each path is
                // resolved separately.
                var groupPath = connection.Group.Split(';').ToList();
                
                foreach (var group in groupPath)
                {
                    foreach (var parent in GroupConnectionManager.SplitInGroupConnections(connectionList, group, connection.ConnectionType == ConnectionType.SessionGroup).Where(c => c.GroupDetails.IsVirtual))
                    {
                        // Parents are matched by Name and parent path, so two virtual groups with
                        // the same name under different paths are both added.
                        if (toCreateOrUpdate.FirstOrDefault(c => c.Name == parent.Name && c.Group == parent.Group) is null)
                        {
                            // The parent object is changed in place and added to both lists, so
                            // later lookups see it as non-virtual and the batch saves it as a real
                            // group.
                            parent.GroupDetails.IsVirtual = false;
                            toCreateOrUpdate.Add(parent);
                            connectionList.Add(parent);
                        }
                    }
                }

                // Each connection is queued after its parents, which keeps parents earlier in the
                // save order.
                toCreateOrUpdate.Add(connection);
            }

            var hasattachments = rdmImport?.AttachmentItems?.Length > 0;
            var hashandbook = rdmImport?.ConnectionHandbookPages?.Length > 0;

            var connectionBatch = new List<Connection>();

            for (int i = 1; i <= toCreateOrUpdate.Count; i++)
            {
                var connection = toCreateOrUpdate[i - 1];
                connectionBatch.Add(connection);

                // Same chunking as above with a size of 100; for example, 250 items are saved as
                // 100, 100 and 50.
                if (i % 100 == 0 || i == toCreateOrUpdate.Count)
                {
                    UIManager.ShowWaitProgress(MsgResources.Importing);
                    // SaveConnectionsBatch returns the IDs it could not save, and these are
                    // gathered for the report and for skipping dependent data.
                    failedIds.AddRange(dataSource.SaveConnectionsBatch(connectionBatch.ToArray(), connectionList.ToArray()));
                    connectionBatch.Clear();
                }

            }

            // Create the missingParents list.
            if (failedIds.Any())
            {
                foreach (var failedConnectionId in failedIds)
                {
                    // Each failed ID is turned into a message made of the entry name and the
                    // unable-to-save text.
                    missingParents.Add(toCreateOrUpdate.First(c => c.ID == failedConnectionId).Name + ": " + MsgResources.UnableToSaveEntry);
                }
            }

            // Attachments and handbook pages are transferred only when the data source supports
            // them and the import actually contains some.
            var hasAttachmentsCapabilities = dataSource.Attachment.IsSupported && hasattachments;
            var hasHandbookCapabilities = dataSource.Handbook.IsSupported && hashandbook;

            // Make sure that attachments are transfered after the connection creations.
            if (hasAttachmentsCapabilities)
            {
                foreach (var attachment in rdmImport.AttachmentItems)
                {
                    // Attachments belonging to a failed connection are skipped.
                    if (!failedIds.Contains(attachment.ConnectionID))
                    {
                        // Audit fields are set to the current Windows user and to the UTC time of
                        // the import, not to the values from the import file.
                        attachment.CreatedBy = SecurityManager.CurrentWindowsUserName;
                        attachment.CreationDate = DateTime.UtcNow;
                        attachment.ModifiedDate = DateTime.UtcNow;
                        attachment.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
                        attachment.ModifiedLoggedUsername = dataSource.Engine.Context.User.CurrentLoggedUserName;

                        // The data is taken off the attachment object and passed to SaveAttachment
                        // as a separate argument, leaving an empty array on the object itself.
                        var temp = attachment.AttachmentData;
                        attachment.AttachmentData = new byte[0];
                        UIManager.ShowWaitProgress(MsgResources.Importing);
                        ConnectionManager.DataSource.Attachment.SaveAttachment(attachment, temp);
                    }
                }
            }

            // Make sure that handbook pages are transfered after the connection creations.
            if (hasHandbookCapabilities)
            {
                foreach (var handbook in rdmImport.ConnectionHandbookPages)
                {
                    // Handbook pages store ConnectionID in a form that needs ToGuid before it can
                    // be compared with the failed IDs.
                    if (!failedIds.Contains(handbook.ConnectionID.ToGuid()))
                    {
                        UIManager.ShowWaitProgress(MsgResources.Importing);
                        HandbookManager.CreateHandbookPage(engine, handbook);
                    }
                }
            }

            UIManager.HideWaitProgress();

            // Every failure is shown as a Failure row in a modal results window, which is disposed
            // after it closes.
            if (missingParents.Any())
            {
                var messageTable = new BatchActionResults();
                foreach (var missingParent in missingParents.ToArray())
                {
                    messageTable.Add(new BatchActionResult() { Message = missingParent, Status = BatchActionResultStatus.Failure });
                }

                var frm = new BatchActionResultWindow(messageTable);
                frm.Run();
                frm.Dispose();
            }
        }

        // Make sure there is no ClearText passwords or credentials
        private static void VerifyConnectionProperties(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.ClearTextPassword))
            {
                ConnectionTypeManager.SetHostPassword(connection, connection.ClearTextPassword);
                connection.ClearTextPassword = string.Empty;
            }

            // A secure note is converted to RTF only when the data entry is of SecureNote type;
            // otherwise its clear text stays unchanged.
            if (!string.IsNullOrEmpty(connection.DataEntry.ClearTextSecureNote) && connection.DataEntry.HasType(DataEntryConnectionType.SecureNote))
            {
                connection.DataEntry.SecureNoteRtf = RtfHelper.ToRtf(connection.DataEntry.ClearTextSecureNote);
                connection.DataEntry.ClearTextSecureNote = string.Empty;
            }

            // A clear-text connection string is moved only for Custom credentials.
            if (!string.IsNullOrEmpty(connection.Credentials.ClearTextConnectionString) && connection.Credentials.CredentialType == CredentialResolverConnectionType.Custom)
            {
                connection.Credentials.ConnectionString = connection.Credentials.ClearTextConnectionString;
                connection.Credentials.ClearTextConnectionString = string.Empty;
            }

            if (!string.IsNullOrEmpty(connection.ClearTextPrivateKeyData))
            {
                // Literal backslash-r-backslash-n character sequences become real newlines before
                // ReplaceXmlLine; for example, the text "a\r\nb" written with literal backslashes
                // becomes "a", newline, "b".
                var key = StringUtils.ReplaceXmlLine(connection.ClearTextPrivateKeyData.Replace("\\r\\n", "\n"));

                // The key goes to the property that matches the connection type; for any other
                // type, and for OpenSSH without CustomSSH credentials, it is not stored, but the
                // clear text is still emptied.
                switch (connection.ConnectionType)
                {
                    case ConnectionType.RDPConfigured:
                    case ConnectionType.RemoteAssistance:
                    case ConnectionType.Console:
                        connection.Terminal.PrivateKeyData = key;
                        break;
                    case ConnectionType.Ftp:
                    case ConnectionType.Sftp:
                        connection.Ftp.PrivateKeyData = key;
                        break;
                    case ConnectionType.Putty:
                        connection.Putty.PrivateKeyData = key;
                        break;
                    case ConnectionType.Scp:
                        connection.Scp.PrivateKeyData = key;
                        break;
                    case ConnectionType.WebDav:
                        connection.WebDav.PrivateKeyData = key;
                        break;
                    case ConnectionType.OpenSSH:
                        if (connection.Credentials.CredentialType == CredentialResolverConnectionType.CustomSSH)
                        {
                            connection.Credentials.PrivateKeyData = key;
                        }
                        break;
                }

                connection.ClearTextPrivateKeyData = string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty array for null or empty input. In global mode unsupported types are
        /// dropped and the type name is shown as well; ID entries show their URL, MetaInformation
        /// shows blank labels, and everything else shows group, name and host.
        /// </summary>
        private static ImportItem[] ToImportItems(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return [];
            }

            var list = new List<ImportItem>();

            foreach (var connection in connections)
            {
                if (GlobalConnectionManager.IsCurrent)
                {
                    if (GlobalConnectionManager.IsConnectionTypeSupported(connection))
                    {
                        list.Add(new ImportItem(connection.Group, connection.Name, connection.Host, connection, connection.ConnectionTypeName));
                    }
                    continue;
                }

                if (connection.ConnectionType == ConnectionType.ID)
                {
                    list.Add(new ImportItem(connection.Group, connection.Name, connection.DataEntry.Url, connection));
                }
                else if (connection.ConnectionType == ConnectionType.MetaInformation)
                {
                    list.Add(new ImportItem(string.Empty, string.Empty, string.Empty, connection));
                }
                else
                {
                    list.Add(new ImportItem(connection.Group, connection.Name, connection.Host, connection));
                }
            }

            return list.ToArray();
        }
    }
}
