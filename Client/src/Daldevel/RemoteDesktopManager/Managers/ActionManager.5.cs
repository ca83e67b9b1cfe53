/*
 * Duplicates entries and folders, runs data source diagnostics, clears the online drive offline
 * cache, exports handbook pages and documents, and opens the editors for root settings and
 * entries. Most actions first make sure an engine is set, then check edit or export rights, then
 * run a modal Gtk editor or window, and only on Accept write changes through ConnectionManager or
 * the data source. After a write they refresh the calling IConnectionSource and usually the main
 * form. EditConnection takes an edit lock and saves only when a normalized serialized snapshot
 * taken before editing differs from one taken afterwards; it releases the lock on both the cancel
 * and the save paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Export;
using Client.Windows.Result;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using File = System.IO.File;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region Action Manager

    public static partial class ActionManager
    {
        #region Methods

        #region Leaf > Copy

        /// <summary>
        /// Returns the saved copy, or null when there is no source or current entry, rights are
        /// refused, a warning or the editor is cancelled. A folder can be copied alone, or with
        /// every entry under it when the user confirms; BRAROVAN data sources take a separate
        /// folder path.
        /// </summary>
        public static Connection DuplicateConnection(ConnectionEngine engine, IConnectionSource connectionSource)
        {
            // Folder copy for BRAROVAN data sources: the clone goes to the parent group, is
            // edited, then is written with DuplicateFolder rather than AddConnection. It returns
            // null if the editor is not accepted.
            Connection DuplicateBRAROVANFolder(ConnectionEngine o, Connection currentConnection, IConnectionSource p)
            {
                var clon = ConnectionManager.CloneConnection(currentConnection);

                // Moves the clone up one level so the copy sits beside the source folder. If
                // SplitGroup yields A, B, C, the last segment is dropped and the group becomes
                // A\B; a single segment gives an empty group, which is the root.
                if (!string.IsNullOrEmpty(clon.Group))
                {
                    var split = GroupConnectionManager.SplitGroup(clon.Group).ToList();
                    split.RemoveAt(split.Count - 1);
                    clon.Group = split.Count == 0 ? string.Empty : split.Aggregate((current, next) => current + @"\" + next);
                }

                // The name is formatted against the parent group computed above, so it must run
                // after the group is changed.
                clon.Name = ConnectionManager.FormatCopyName(o, clon, clon.Group);
                clon.OriginalId = currentConnection.ID;

                using (var editor = ConnectionEditorManager.GetEditor(o, clon))
                {
                    LogManager.LogConnectionPropertiesViewed(o, currentConnection);

                    // Nothing has been written yet, so cancelling leaves the data source
                    // unchanged.
                    if (editor.Run() != (int)Gtk.ResponseType.Accept)
                        return null;

                    // Only after the write is the view refreshed and the clone selected, so the
                    // new node exists in the tree.
                    o.DataSource.DuplicateFolder(o, clon);

                    p.RefreshView();
                    UIManager.FrmMain.LoadAllConnectionView();
                    p.SelectConnection(clon);
                }

                return clon;
            }


            if (connectionSource == null)
                return null;

            // May replace the caller's engine through the ref argument; all later calls use the
            // replaced value.
            EngineCurrencyManager.AssertNotNull(ref engine);

            var currentConnection = connectionSource?.CurrentConnectionWithGroup;
            if (currentConnection == null)
                return null;

            var hasNoSubEntries = false;
            
            var connections = new List<Connection>();
            var ignoreConnections = new List<Connection>();

            // The variable hasNoSubEntries is true when the user agrees to copy every entry in the
            // folder. Later it selects the tree copy branch after the editor.
            if (currentConnection.ConnectionType == ConnectionType.BRAROVANFolder)
            {
                hasNoSubEntries = UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDuplicateEveryEntryFromThisFolder);

                if (hasNoSubEntries)
                {
                    // Collects the folder's contents, excluding the folder itself, for the warning
                    // check that follows.
                    var subEntries = connectionSource.CurrentConnectionsWithGroups.OrEmpty().Where(t => t.ID != currentConnection.ID);
                    
                    connections.AddRange(subEntries.ToList());

                    // Runs before the BRAROVAN branch, so both ways of copying a folder show the same
                    // warning and can be cancelled the same way.
                    if (!RefreshBRAROVANCache())
                    {
                        return null;
                    }

                    // Only after the warning check does the BRAROVAN path branch off, with its own
                    // rights check. The non-BRAROVAN path continues below.
                    if (engine.DataSource.IsBrarovan)
                    {
                        var folderCanEdit = engine.Security.CanEdit(currentConnection);
                        if (!folderCanEdit.Result)
                        {
                            UIManager.ShowAccessDenied(folderCanEdit);
                            return null;
                        }

                        return DuplicateBRAROVANFolder(engine, currentConnection, connectionSource);
                    }
                
                    // Every collected entry whose ID differs from its GroupMain is listed in the
                    // warning and added to ignoreConnections. Returns true when nothing was listed
                    // or the user confirms the warning, and false when the user declines.
                    bool RefreshBRAROVANCache()
                    {
                        var builder = new StringBuilder();

                        foreach (var group in connections)
                        {
                            // Entries where ID equals GroupMain pass without a warning.
                            if (group.ID == group.GroupMain) continue;

                            builder.Append(group.FullName + " " + MsgResources.SessionIDNotFound + "\n");

                            ignoreConnections.Add(group);
                        }

                        // An empty builder means no entry was flagged, so no dialog is shown.
                        if (builder.Length == 0) return true;

                        if (!UIManager.ShowConfirmationMessage($"{MsgResources.ResultExportToCsv}\n\n{builder}", true, MessageBoxIcon.Warning))
                            return false;

                        return true;
                    }
                }
            }

            // Rights check for all remaining paths: single entries, and folders on non-BRAROVAN
            // data sources.
            var symmetricKeyCanEdit = engine.Security.CanEdit(currentConnection);
            if (!symmetricKeyCanEdit.Result)
            {
                UIManager.ShowAccessDenied(symmetricKeyCanEdit);
                return null;
            }

            // Runs before cloning, so the clone starts from the values this call resolves on the
            // current entry.
            ResolveSensitivesAndPasswords(engine, currentConnection);

            var dataSource = engine.DataSource;
            var isChild = currentConnection.IsChildLegacy;
            var keepSubConnections = false;
            Connection[] subConnections = null;
            
            // Folders skip the sub-connection prompt; their contents are handled by the tree copy
            // branch.
            if (currentConnection.ConnectionType != ConnectionType.BRAROVANFolder)
            {
                subConnections = engine.FindSubConnections(currentConnection);
                // The user is asked only when legacy children or found sub connections exist;
                // otherwise keepSubConnections stays false and the clone leaves them out.
                if (currentConnection.HasChildrenLegacy || !subConnections.IsNullOrEmpty())
                {
                    keepSubConnections = UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDuplicateTheSubConnections);
                }
            }

            // The keepSubConnections flag is passed into the clone, and CreationSource is cleared
            // on the copy.
            var connection = ConnectionManager.CloneConnection(currentConnection, keepSubConnections);
            connection.CreationSource = string.Empty;

            // Same parent-group step as in the BRAROVAN local function: a folder copy is placed
            // beside the original, not inside it.
            if (connection.ConnectionType == ConnectionType.BRAROVANFolder && !string.IsNullOrEmpty(connection.Group))
            {
                var split = GroupConnectionManager.SplitGroup(connection.Group).ToList();
                split.RemoveAt(split.Count - 1);
                connection.Group = split.Count == 0 ? string.Empty : split.Aggregate((current, next) => current + @"\" + next);
            }

            connection.Name = ConnectionManager.FormatCopyName(engine, connection, connection.Group);
            connection.OriginalId = currentConnection.ID;
            // The trigger may return a different instance, so the result replaces connection
            // before the editor opens.
            connection = engine.TriggerBeforeDuplicate(connection, currentConnection);

            var connectionsToAdd = new List<Connection>();

            // Everything below runs only if the editor is accepted; cancelling returns null before
            // any add.
            using (var editor = ConnectionEditorManager.GetEditor(engine, connection))
            {
                LogManager.LogConnectionPropertiesViewed(engine, currentConnection);

                if (editor.Run() != (int)Gtk.ResponseType.Accept)
                    return null;

                // Tree copy: the edited folder plus every entry of the original group, re-parented
                // under the new folder path.
                if (currentConnection.ConnectionType == ConnectionType.BRAROVANFolder && hasNoSubEntries)
                {
                    // Surrounding backslashes are trimmed, so \A\B\ becomes A\B before it is used
                    // as the new group and GroupMain.
                    string connectionGroup = (connection.Group ?? "").Trim('\\');
                    string connectionGroupPrevFolder = currentConnection.GroupMain;

                    var children = engine.FindConnectionsInGroup(currentConnection.Group).ToArray();
                    // Leaves out the entries the user was warned about in RefreshBRAROVANCache.
                    children = children.Where(connection => !ignoreConnections.Contains(connection)).ToArray();

                    // The folder itself is added first to connectionsToAdd; its children follow in
                    // the recursive walk below.
                    connection.Group = connectionGroup;
                    connection.ResetGroupMain(connectionGroup);
                    connectionsToAdd.Add(connection);

                    ForEachTreeUpdateParameters(connection.Group, children, connectionGroupPrevFolder);

                    // Walks the children depth first. Each child's folderPath, parentPath and
                    // parentID are set from the new path, the child is converted by the data
                    // source, and the converted copy is queued. Recursion goes into the converted
                    // copy's legacy children, using the child's own subPath as the new parent
                    // path.
                    void ForEachTreeUpdateParameters(string path, Connection[] connections, string prevfolder)
                    {
                        foreach (var con in connections)
                        {
                            var prevParameters = con.BRAROVANParameters;
                            // Example: with path Prod and entry name Web, subPath is Prod\Web, and
                            // Web's own children get Prod\Web as their parent path.
                            var subPath = path + '\\' + (string)con.BRAROVANParameters.Entry.name.Value;

                            var parameters = con.BRAROVANParameters;
                            parameters.Entry.folderPath.Value = subPath;
                            parameters.Entry.parentPath.Value = path;
                            parameters.Entry.parentID.Value = Connection.FindDVLSIDentificationValue(engine, path);
                            con.BRAROVANParameters = parameters;

                            // The converted copy is what gets queued, so the name update and later
                            // adds act on it rather than on the original child.
                            var newCon = engine.DataSource.Convert(con);
                            newCon.ForceBRAROVANFormatNameUpdate(path, prevfolder);

                            connectionsToAdd.Add(newCon);

                            if (con.HasChildrenLegacy)
                            {
                                ForEachTreeUpdateParameters(subPath, newCon.ChildrenLegacy, prevfolder);
                            }
                        }
                    }

                    // Ensure a folder is add before a connection
                    connectionsToAdd = connectionsToAdd
                        .OrderBy(t => t.ConnectionType == ConnectionType.BRAROVANFolder ? 0 : 1)
                        .ThenBy(t => t.Group)
                        .ThenBy(t => t.Name)
                        .ToList();

                    // Adds in the sorted order: folders first, then by group and name. For
                    // example, folder A\B is added before entry A\B\x.
                    foreach (var con in connectionsToAdd)
                    {
                        ConnectionManager.AddConnection(engine, con);
                    }
                }
                else
                {
                    // Single entry path: the copy is added first, then the sub connections if the
                    // user chose to keep them. Those are added with the extra true argument.
                    ConnectionManager.AddConnection(engine, connection);
                    if (keepSubConnections)
                    {
                        subConnections.OrEmpty().ForEach(c => ConnectionManager.AddConnection(engine, c, true));
                    }
                }

                // The view is refreshed before selection so the new entry can be found in the
                // tree.
                connectionSource.RefreshView();
                UIManager.FrmMain.LoadAllConnectionView();
                connectionSource.SelectConnection(connection);
            }

            return connection;
        }

        #endregion

        #region Leaf > Diagnostics

        /// <summary>
        /// Opens one shared diagnostics window, or reuses the open one, and runs an analysis of the
        /// given data source and connections.
        /// </summary>
        public static void DiagnosticAnalyseDataSource(BaseConnectionDataSource dataSource, Connection[] connections)
        {
            // Only one window exists at a time. Closing it clears the field, so the next call
            // creates a fresh window.
            if(dataSourceDiagnosticsWindow == null)
            {
                dataSourceDiagnosticsWindow = new DataSourceDiagnosticsWindow();
                dataSourceDiagnosticsWindow.DeleteEvent += (o, args) => dataSourceDiagnosticsWindow = null;
            }

            // Passes both the data source and its security provider's data source, along with the
            // entries to analyse.
            dataSourceDiagnosticsWindow.Analyze(dataSource, dataSource.Context.SecurityProvider.DataSource, connections);
            dataSourceDiagnosticsWindow.Show();
        }

        #endregion

        #region Leaf > Daldevel Online Drive

        /// <summary>
        /// Clears the offline cache for online drive data sources; any other kind of source only
        /// gets the failure message.
        /// </summary>
        public static void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            if (!(baseConnectionDataSource is DaldevelOnlineDriveConnectionDataSource daldevelOnlineDriveConnectionDataSource))
            {
                UIManager.ShowMessage(MsgResources.TheOfflineCacheCouldNotBeCleared);
                return;
            }

            // The overload taking the file name returns a bool that picks the success or failure
            // message.
            UIManager.ShowMessage(DeleteOnlineDriveFile(daldevelOnlineDriveConnectionDataSource.FullFileName)
                                      ? MsgResources.TheOfflineCacheWasSuccessfullyCleared
                                      : MsgResources.TheOfflineCacheCouldNotBeCleared);

            // Runs after the message whatever the outcome, resetting the stored file time of the
            // source.
            daldevelOnlineDriveConnectionDataSource.ResetFileDateTime();
        }

        #endregion

        #region Entry > Refresh

        /// <summary>
        /// Refreshes the entry when any one of three settings asks for it: user option, policy, or
        /// data source setting. Otherwise it returns null, or the passed connection when returnNull
        /// is false.
        /// </summary>
        public static Connection DoRefreshBeforeEditEntry(ConnectionEngine engine, IConnectionSource source, Connection connection = null, bool returnNull = true)
        {
            // All three must be off to skip the refresh.
            if (!OptionManager.Options.RefreshBeforeEdit &&
                !PolicyManager.Policy.ForceRefreshBeforeEditEntry &&
                !engine.DataSourceSettings.RefreshBeforeEditEntry)
            {
                return returnNull ? (Connection)null : connection;
            }

            return DoRefreshConnection(engine, source, connection);
        }

        #endregion

        #region Online Account

        #endregion

        #region Markdown

        /// <summary>
        /// Exports each entry's handbook pages, and optionally its image attachments, under a
        /// folder chosen by the user. Failures are collected and shown in a result window at the
        /// end.
        /// </summary>
        public static void ExportDocumentationToMarkdown(ConnectionEngine engine, IConnectionSource source, bool exportAll = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            Connection[] connections;
            if (exportAll)
            {
                // Export all uses the user engine's connections when private connections are
                // current, else the engine's own.
                connections = PrivateConnectionManager.IsCurrent ? engine.UserEngine.Connections : engine.Connections;
            }
            else
            {
                connections = source.CurrentConnectionsWithGroups;
            }
            int successCount = 0;

            // The empty check runs before the rights checks, so an empty selection returns
            // silently.
            if (connections == null || connections.Length < 1) return;

            // Private connections skip the export right and the admin or vault owner checks; the
            // handbook support check applies to everyone.
            if (!engine.Role.CanExport && !PrivateConnectionManager.IsCurrent) return;
            if (!engine.DataSource.Handbook.IsSupported) return;
            if (!engine.IsAdminOrVaultOwner && !PrivateConnectionManager.IsCurrent) return;

            // The export window is disposed in the finally block on every path, including the
            // early return on cancel.
            var exportWindow = new ExportDocumentationMarkdownWindow();
            try
            {
                // Cancel or closing the window aborts. Any other response goes ahead with the export.
                var exportResponse = exportWindow.Run();
                if (exportResponse == (int)Gtk.ResponseType.Cancel || exportResponse == (int)Gtk.ResponseType.DeleteEvent) return;

                var imageFailed = new List<AttachmentItem>();
                var markdownFailed = new List<ConnectionHandbookPage>();
                var failedText = string.Empty;

                foreach (var connection in connections)
                {
                    var fileName = FileManager.ReplaceInvalidChars(connection.Name);
                    var destinationFolder = exportWindow.Filename;
                    // Mirrors the entry's group under the chosen folder. For example, /out with
                    // Servers gives /out/Servers, and /out/ with Servers also gives /out/Servers.
                    var parentDestination = connection.GetGroupMainWithParent(engine);
                    if (!string.IsNullOrEmpty(parentDestination))
                    {
                        if (!destinationFolder.EndsWith("/")) destinationFolder += "/" + parentDestination;
                        else destinationFolder += parentDestination;
                    }

                    if (exportWindow.ExportImages)
                    {
                        // Images come from ConnectionManager.DataSource, not from the engine
                        // passed in.
                        var images = ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.Image).ToArray();

                        foreach (var image in images)
                        {
                            // Each image that fails is recorded for the result window; the loop
                            // then goes on with the next image.
                            if (!AttachmentManager.ExportFileToDestination(engine, image, destinationFolder, fileName, true))
                            {
                                imageFailed.Add(image);
                            }
                        }
                    }

                    // Becomes true if at least one page of this entry was written, and only then
                    // is the export logged for the entry.
                    bool hasSuccess = false;
                    var markdownPages = ConnectionManager.DataSource.Handbook.GetHandbookPages(connection);
                    foreach (var markdown in markdownPages)
                    {
                        // Image links in the page data are made relative first, so pages can point
                        // at images exported beside them. The count goes up once per page written,
                        // not once per entry.
                        if (HandbookManager.ExportFileToDestination(HandbookManager.ChangeImagesToRelativePathForExport(markdown.Data, connection), markdown, destinationFolder, fileName, true))
                        {
                            successCount++;
                            hasSuccess = true;
                        }
                        else
                        {
                            markdownFailed.Add(markdown);
                        }
                    }

                    if (hasSuccess)
                    {
                        LogManager.LogConnectionDocumentationExported(engine, connection);
                    }
                }

                // Builds one line per failed page, then one per failed image, each ending with a
                // newline.
                foreach (var markdown in markdownFailed)
                {
                    failedText += markdown.DisplayName + " " + UIResources.lblFailed + "\n";
                }

                foreach (var image in imageFailed)
                {
                    failedText += image.Filename + " " + UIResources.lblFailed + "\n";
                }

                // The failure count is failed images plus failed pages; the success count covers
                // pages only.
                var result = new GenericResultWindow(ImageResources.GetSvgLargeImage(SvgNames.Export), UIResources.gbDocumentationExportResult, string.Empty, successCount, imageFailed.Count + markdownFailed.Count, failedText);
                result.Run();
                result.Dispose();
            }
            finally
            {
                exportWindow.Dispose();
            }
        }

        #endregion

        #region Data Source

        #region Exported Document

        /// <summary>
        /// Saves a document entry's content to a file the user picks. It returns Cancel when the
        /// entry is not an exportable document, and Failure unless the save callback reports
        /// success.
        /// </summary>
        public static ExportDocumentResult ExportDocumentAs(ConnectionEngine engine, Connection connection, bool openFolder = true)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Null entries and entries that are not documents are rejected before any dialog
            // opens.
            if (connection == null || connection.ConnectionType != ConnectionType.Document)
            {
                return ExportDocumentResult.Cancel;
            }

            if (DocumentTypeService.Find(engine, connection) == null)
            {
                return ExportDocumentResult.Cancel;
            }

            // Offline, a document kept in offline mode with no embedded data has nothing to write,
            // so the export is cancelled.
            if (engine.IsOffline && connection.Document.DocumentDataMode == DocumentDataMode.Offline && !connection.HasOfflineEmbeddedDataInfo)
            {
                return ExportDocumentResult.Cancel;
            }

            // Stays Failure if the user picks no file or no data is produced. The returned value
            // is whatever the callback has set by the time ShowSavePanel returns.
            var result = ExportDocumentResult.Failure;

            UIManager.ShowSavePanel(DocumentTypeService.GetFilter(engine, connection), filename: connection.Document.Filename
                                    , fileSelectedCallback: selectedFile =>
            {
                if (selectedFile.IsNullOrWhiteSpace()) return;

                // Embedded offline data is used when present; otherwise the document is exported
                // to bytes through DocumentTypeManager.
                var data = (connection.HasOfflineEmbeddedDataInfo && connection.OfflineEmbeddedDataInfo?.Data != null) 
                               ? connection.OfflineEmbeddedDataInfo?.Data
                               : DocumentTypeManager.ExportDocumentToBytes(engine, connection);

                if (data == null)
                {
                    result = ExportDocumentResult.Failure;
                    return;
                }

                // Overwrites an existing file at the chosen path. The folder is opened and the
                // export logged only after the write.
                File.WriteAllBytes(selectedFile, data);

                if (openFolder)
                    FileManager.BrowseFolder(FileUtils.GetDirectoryName(selectedFile));

                LogManager.LogConnectionInformation(engine, new LogConnectionInformationInfo(connection, engine.DataSource.IDString, connection.RepositoryID, MsgResources.LogDocumentExported));

                result = ExportDocumentResult.Success;
            });

            return result;
        }

        #endregion

        #region Personal Private Key

        /// <summary>
        /// Forwards to TemplateManager with the engine unchanged.
        /// </summary>
        public static void EditMyPersonalPrivateKey(ConnectionEngine engine)
        {
            TemplateManager.EditMyPersonalPrivateKey(engine);
        }

        #endregion

        #region Root

        /// <summary>
        /// Edits the root entry. It returns without saving for global engines, for non-user engines
        /// lacking ManageRoot, and when the editor is not accepted.
        /// </summary>
        public static void EditRootSettings(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            //Is Global or does not have access => Quit
            if (engine.IsGlobal || !engine.IsUser && !engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRoot))
            {
                return;
            }

            //Forced refresh
            DoRefreshConnection(engine, null);

            //Clone to detect changes
            var previousRoot = engine.RootConnection.Clone();
            // The clone and its serialized form are taken before editing. The string is used to
            // detect changes and the clone is passed to SaveRoot as the previous state.
            var previousRootSerialized = SerializationManager.SaveObjectToString(previousRoot);

            //Open the editor
            var root = engine.RootConnection;
            // The editor works on engine.RootConnection directly, so changes go into the live root
            // even before saving.
            using (var editor = ConnectionEditorManager.GetEditor(engine, root, ConnectionOverrideMode.Personalize, ConnectionEditMode.Edit, ConnectionEditMethod.Root))
            {
                if (editor.Run() != (int)Gtk.ResponseType.Accept)
                    return;

                //Detect changes and save if necessary
                var root2Serialized = SerializationManager.SaveObjectToString(root);
                // Saves, refreshes and reselects only when the serialized root differs, so
                // accepting without changes writes nothing.
                if (previousRootSerialized != root2Serialized)
                {
                    engine.SaveRoot(connection: root, previousRoot: previousRoot);
                    UIManager.FrmMain.RefreshView();
                    UIManager.FrmMain.SelectConnection(root);
                }
            }
        }

        #endregion

        #region Business Units

        /// <summary>
        /// Opens security management directly on business units, optionally at the given unit.
        /// </summary>
        public static void EditBusinessUnits(ConnectionEngine engine, Guid? businessUnitID = null)
        {
            ShowSecurityManagement(engine, new SecurityManagementOpenParameters(SecurityManagementOpenMode.BusinessUnits) { BusinessUnitID = businessUnitID });
        }

        #endregion

        #region Connection (Leaf, Group, Document, Web)

        /// <summary>
        /// Edits the selected entry or group and returns true when the editor finished. A selected
        /// root is sent to EditRootSettings and counts as true.
        /// </summary>
        public static bool EditConnection(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (source == null) return false;

            if (source.IsConnectionRootSelected)
            {
                EditRootSettings(engine);
                return true;
            }

            var isGroupSelected = source.IsGroupSelected;
            // Fails without a message when nothing is selected or edit is not enabled. A refused
            // CanEdit below shows the access denied message.
            if ((source.CurrentConnection == null && !isGroupSelected) || !engine.Security.EnableEdit(source.CurrentConnectionWithGroup))
                return false;

            var canSaveResult = engine.Security.CanEdit(source.CurrentConnectionWithGroup);
            if (!canSaveResult.Result)
            {
                UIManager.ShowAccessDenied(canSaveResult);
                return false;
            }

            var previousConnection = source.CurrentConnection;
            var currentGroupName = string.Empty;
            if (isGroupSelected)
            {
                // For a group, the name comes from the main form's selection when group details
                // are shown, else from the source.
                currentGroupName = UIManager.IsShowGroupDetails && UIManager.FrmMain.CurrentConnectionWithGroup != null
                    ? UIManager.FrmMain.CurrentConnectionWithGroup.GroupMain
                    : source.CurrentConnectionWithGroup.GroupMain;
            }

            // A refresh may return a newer copy. Null, whether refresh is off or nothing came
            // back, keeps the current value.
            previousConnection = DoRefreshBeforeEditEntry(engine, source) ?? previousConnection;

            Connection childConnection = null;
            Connection originalConnection;
            if (!isGroupSelected)
            {
                if (previousConnection != null)
                {
                    // A child entry is edited through its parent. The child is kept so the editor
                    // can open on the matching child of the parent clone.
                    if (previousConnection.ParentLegacy != null)
                    {
                        childConnection = previousConnection;
                        previousConnection = previousConnection.ParentLegacy;
                    }

                    // Looks the entry up in the engine by ID so the edit starts from the engine's
                    // copy.
                    originalConnection = engine.FindConnection(previousConnection.ID, null);
                }
                else
                {
                    //Parent connection was deleted in the refresh process, refresh view and return
                    source.RefreshView();
                    return false;
                }
            }
            else
            {
                originalConnection = source.CurrentGroupConnection ?? engine.FindConnectionGroup(currentGroupName);
            }

            // A missing entry or group ends the edit before any lock is taken.
            if (originalConnection == null) return false;

            //Clone to detect changes after the editor is saved
            originalConnection = originalConnection.Clone(true, true);

            // Read before editing so a group change can be applied to sub connections afterwards.
            var hasSubConnections = engine.HasSubConnections(originalConnection);

            var dataSource = engine.DataSource;

            #region State

            //Manage the state, displaying the editor is important
            if (ConnectionStateManager.IsSupported(engine))
            {
                // An existing lock by another user blocks editing. A lock held by the current user
                // is cleared by ClearCurrentUserLockEdit.
                var lockConnectionEditInformation = ConnectionManager.DataSource.State.GetLockEdit(originalConnection.ID.ToString());
                var clearLock = ConnectionStateManager.ClearCurrentUserLockEdit(lockConnectionEditInformation, engine.DataSource);
                ConnectionStateManager.RefreshConnectionStates(engine);

                if (lockConnectionEditInformation != null && !clearLock)
                {
                    UIManager.ShowWarningMessage(String.Format(MsgResources.TheSessionXIsCurrentlyBeingEditedByY,
                                                               VariableManager.ReplaceVariables(engine, originalConnection.Name, originalConnection, dataSource: false), lockConnectionEditInformation.CreationLoggedUserName));
                    return false;
                }

                try
                {
                    // A failed check-out or a cancel by the user ends the edit before the lock and
                    // the editor.
                    if (!ConnectionStateManager.VerifyCheckOutBeforeAction(engine, originalConnection, false))
                        return false;
                }
                catch (UserCancelConnectionException)
                {
                    return false;
                }
            }

            #endregion

            // Preload of connection data.
            var previousValueSerialized = SerializationManager.SaveObjectToString(originalConnection).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            // Line endings are normalized in both snapshots, so serializer output that differs
            // only in line endings does not count as a change. Hub permissions are compared
            // separately.
            var previousValueSerializedHubPermissions = SerializationManager.SaveObjectToString(originalConnection.Hub.HubEntryPermissions).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            var originalGroup = originalConnection.Group;

            // Taken just before the editor opens. It is released on cancel and after saving.
            ConnectionStateManager.LockEdit(engine, originalConnection);
            LogManager.LogConnectionPropertiesViewed(engine, originalConnection);

            //Open the editor
            var connectionParameter = new ConnectionEditorParameters()
            {
                Connection = childConnection == null ? originalConnection : originalConnection.Children.FirstOrDefault(c => c.ID == childConnection.ID),
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = childConnection != null ? ConnectionEditMode.EditChild : ConnectionEditMode.Edit,
                ConnectionEditMethod = isGroupSelected ? ConnectionEditMethod.Group : ConnectionEditMethod.Connection,

            };
            // The editor edits the original connection clone in place, or its matching child, so
            // the snapshots below read the edited values.
            var editorResult = ShowConnectionEditor(engine, connectionParameter);

            if (editorResult != DialogResult.OK)
            {
                ConnectionManager.DataSource.State.ReleaseLockEdit(originalConnection.ID);
                return false;
            }

            // Taken after editing; compared with the snapshots from before the editor to decide
            // whether to save.
            string currentValueSerialized = SerializationManager.SaveObjectToString(originalConnection).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            string currentValueSerializedHubPermissions = SerializationManager.SaveObjectToString(originalConnection.Hub.HubEntryPermissions).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            bool isFolder = originalConnection.ConnectionType == ConnectionType.BRAROVANFolder;
            // A rename counts only for folders whose group changed; updateChildren covers any
            // entry whose group changed and that had sub connections.
            var groupRename = isFolder && originalGroup != originalConnection.Group;
            var updateChildren = originalGroup != originalConnection.Group && hasSubConnections;

            // Saves when either the entry or its hub permissions changed. The stored previous
            // state is rebuilt from the earlier snapshot.
            if (previousValueSerialized != currentValueSerialized || previousValueSerializedHubPermissions != currentValueSerializedHubPermissions)
            {
                var prevConnection = SerializationManager.LoadObjectFromString<Connection>(previousValueSerialized, false);
                ConnectionManager.SaveConnection(
                    dataSource,
                    originalConnection,
                    prevConnection,
                    !groupRename, // If group rename then do not create history because the history will be rename in batch with the rename method
                    !(originalConnection.ConnectionType == ConnectionType.Document));
            }

            // Runs after the save check whether or not anything changed.
            SELROVIAConnectionManager.Add(engine, originalConnection);

            bool groupRenamed = false;
            if (isFolder)
            {
                var connections = source.CurrentConnectionsWithGroups;
                // Display names of the listed entries are reset so they are formatted again after
                // a folder edit.
                connections?.ForEach(c => c.ResetNameFormatted());

                if (groupRename)
                {
                    // Without child group rename support, or for private entries, the group is
                    // renamed here. Only this branch sets groupRenamed and later reselects the
                    // entry.
                    if (!dataSource.SupportsChildGroupRename || originalConnection.IsPrivate)
                    {
                        RenameGroup(engine, originalGroup, originalConnection.Group, originalConnection.ID);
                        groupRenamed = true;
                    }
                    else if (engine.IsOffline)
                    {
                        // Move from offline
                        OfflineManager.SaveRenameToOffline(engine, engine.ConnectionsAllNotSorted, originalGroup, originalConnection.Group);
                        // Offline, the rename is stored in the offline data and the connections
                        // are reloaded from it.
                        ConnectionManager.LoadConnectionsFromOffline(engine);
                    }

                    UIManager.FrmMain.LoadAllConnectionView();
                }
            }

            // Sub connections follow the new group when the group changed.
            if (updateChildren)
            {
                MoveSubConnections(engine, originalConnection);
            }

            // Releases the lock taken before the editor, then refreshes the source and notifies it
            // that the list changed.
            dataSource.State.ReleaseLockEdit(originalConnection.ID);
            source.RefreshView();
            source.NotifyCurrentConnectionListChanged();

            if (groupRenamed)
            {
                source.SelectConnection(originalConnection);
            }

            return true;
        }

        #endregion

        #endregion

        #endregion
    }

    #endregion
}
