/*
 * Adds new entries to a data source through a chain of GTK dialogs, and logs timed comments
 * against entries. Each add path first checks the engine, then the user's add right and the target
 * group, then runs a type-picking window and an entry editor. Only when a dialog returns its
 * expected response code is the entry handed to ConnectionManager.AddConnection, or to the
 * parent's AddChild plus a save; AfterAddRefresh follows when refresh is set. AddEntry with an
 * AddConnectionType can loop over batches and calls AddConnection with its editor on.
 * AddConnection in turn expands session templates through AddFromTemplateGroup.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.AuthenticationServices;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using System.Timers;
using Daldevel.Cadeau;
using Avalonia.X11;
using Client.Windows;
using System.Runtime.InteropServices;
using System.Linq;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Utils.ExceptionsManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using Daldevel.RemoteDesktopManager.Modules.Transcript;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RemoteDesktopManager.IoC;
using GtkMessageType = Gtk.MessageType;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager.Business.Docker;
using Daldevel.RemoteDesktopManager.Modules.ZoomDiag;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Anyone can read this, but the private setter means only ActionManager changes it.
        /// </summary>
        public static bool IsClosing { get; private set; }

        private static Timer editDataSourceTimer { get; set; }

        private static Windows.DataSourceDiagnosticsWindow dataSourceDiagnosticsWindow { get; set; }

        private static Windows.MessageListWindow secureMessageWindow { get; set; } = null;

        public static bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            // The analyzer is offered only to administrators or while the private connection
            // manager is current. In either case the data source's SupportReports decides, and
            // false is returned when that value cannot be reached.
            if (engine.Context.IsAdministrator || PrivateConnectionManager.IsCurrent)
            {
                return engine?.DataSource.SupportReports ?? false;
            }

            return false;
        }

        /* Applications */

        /* Credentials */
        public static void AddCredential(ConnectionEngine engine, IConnectionSource source, bool refresh)
        {
            // Runs before the engine is touched, so every later check works on an engine that has
            // passed the assertion.
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Both the add right and a ready data source are required. Failing either shows the
            // access-denied message and adds nothing.
            if (!engine.Context.AllowAdd || !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessDenied);
                return;
            }

            // The group check uses the source's current group, or null when there is no source.
            // .Result blocks until the security check has finished.
            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            using (var dialogProperty = new Windows.AddConnectionWindow(engine))
            {
                // The type picker opens on the login category; the other add methods leave the
                // picker on its default category.
                dialogProperty.AddConnectionType = AddConnectionType.Login;

                // Any response other than -3 leaves without adding, and the same code gates the
                // editor below.
                if (dialogProperty.Run() != -3)
                {
                    return;
                }

                Connection item = dialogProperty.SelectedConnection;

                // An entry that comes back from the picker without a group goes into the main
                // window's current group.
                if (string.IsNullOrEmpty(item.Group))
                {
                    item.Group = UIManager.FrmMain.CurrentGroup;
                }

                using (var dialog = ConnectionEditorManager.GetEditor(engine, item))
                {
                    if (dialog.Run() != -3)
                    {
                        return;
                    }

                    // Reached only after both the picker and the editor returned -3.
                    ConnectionManager.AddConnection(engine, item);

                    if (refresh)
                    {
                        AfterAddRefresh(engine, item);
                    }
                }
            }
        }

        public static bool AddFromTemplateGroup(ConnectionEngine engine, Connection connection, bool refresh)
        {
            // Expands a session template into its stored sub-entries and adds each one. It returns
            // false only when the naming dialog is not confirmed with -5.
            EngineCurrencyManager.AssertNotNull(ref engine);

            var dataSource = engine.DataSource;

            foreach (var templateSubConnection in connection.TemplateGroup)
            {
                // Rebuilds each sub-entry's Group from its Groups with trailing backslashes
                // removed. A session group left with no group is given its own name as group, and
                // the rename check further down relies on that to spot it.
                templateSubConnection.Group = GroupConnectionManager.ToGroup(from g in templateSubConnection.Groups select g.TrimEnd('\\'));

                if (templateSubConnection.ConnectionType == ConnectionType.SessionGroup && string.IsNullOrEmpty(templateSubConnection.Group))
                {
                    templateSubConnection.Group = templateSubConnection.Name;
                }
            }

            // Collects every distinct group path in the template, widened by GenerateAllGroups and
            // deduplicated again, then sorts them. A prefix such as "A" sorts before "A\B".
            var allGroupsFromTemplate = connection.TemplateGroup.SelectMany(t => t.Groups).Distinct().SelectMany(GenerateAllGroups).Distinct().Select(t => t).OrderBy(t => t).ToList();
            // && binds tighter than ||, so this is true when the only path is the empty string, or
            // when the paths do not share exactly one first segment. Example: ["A", "A\B"] share
            // "A", giving false and root "A"; ["A", "B"] have two roots, giving true and no root;
            // an empty list has zero roots and also gives true.
            var hasUniqueSingleGroup = allGroupsFromTemplate.Count == 1 && allGroupsFromTemplate[0] == string.Empty || allGroupsFromTemplate.Select(g => g.Split(new string[] { @"\" }, StringSplitOptions.None).FirstOrDefault()).Distinct().Count() != 1;
            var rootGroupName = hasUniqueSingleGroup ? null : allGroupsFromTemplate.FirstOrDefault();

            string newGroupName;
            // The dialog is handed the root as a suggested group name only when all paths share
            // one root.
            using (var addFromTemplateGroupWindow = new Windows.AddFromTemplateGroupWindow(connection.TemplateName, connection.GroupMain, hasUniqueSingleGroup ? null : rootGroupName))
            {
                if (addFromTemplateGroupWindow.Run() != -5)
                {
                    return false;
                }

                newGroupName = addFromTemplateGroupWindow.GroupName;
            }

            // The mappings come from the chosen name, the root and the template's original group.
            // Below they are looked up by each entry in a sub-entry's Groups.
            var groupMappings = GroupMappings(newGroupName, hasUniqueSingleGroup, allGroupsFromTemplate, rootGroupName, connection.Group);
            var subConnectionList = ReGuidConnections(connection.TemplateGroup);

            // Group entries sort ahead of all other entries, then everything sorts by group and
            // name, so each group entry is added before any ordinary entry.
            subConnectionList = subConnectionList.OrderBy(t => t.ConnectionType == ConnectionType.SessionGroup ? 0 : 1)
                .ThenBy(t => t.Group)
                .ThenBy(t => t.Name)
                .ToArray();

            foreach (var subConnection in subConnectionList)
            {
                // When the new name is null or empty, the group entry sitting at the root group is
                // not added.
                if (subConnection.ConnectionType == ConnectionType.SessionGroup &&
                    subConnection.Group == rootGroupName &&
                    string.IsNullOrEmpty(newGroupName))
                    continue;

                // A group entry whose group equals its own name takes the chosen name. This
                // happens only when the paths share one root and a name was entered.
                if (subConnection.ConnectionType == ConnectionType.SessionGroup && subConnection.Group == subConnection.Name &&
                    !hasUniqueSingleGroup && rootGroupName != null && newGroupName != null)
                {
                    subConnection.Name = newGroupName!;
                }

                // Each value in Groups is swapped for its mapped value when a mapping exists, and
                // values without a mapping stay as they are.
                if (groupMappings.Count > 0)
                {
                    subConnection.Group = GroupConnectionManager.ToGroup(from g in subConnection.Groups
                        select groupMappings.ContainsKey(g) ? groupMappings[g] : g);
                }

                TemplateManager.InitializeTemplateInstance(engine, subConnection, applyAllDefaultSettings: false);

                // Without virtual groups, every group path an entry refers to must exist in the
                // engine before the entry is added.
                if (!engine.DataSourceSettings.AllowVirtualGroups)
                {
                    foreach (var group in subConnection.Groups)
                    {
                        // A group entry's own path is skipped. For its other paths only the parent
                        // part is checked, so for "A\B" the path "A" is looked up, because the
                        // entry itself is about to become the last level.
                        if (subConnection.ConnectionType == ConnectionType.SessionGroup && subConnection.Name == group) continue;

                        var groupPath = subConnection.ConnectionType == ConnectionType.SessionGroup
                            ? GroupConnectionManager.TrimLastGroup(group)
                            : group;

                        // Only paths the engine cannot find are created, so existing groups are
                        // left as they are.
                        if (engine.FindConnectionGroup(groupPath) is null)
                        {
                            CreateMissingGroups(dataSource, groupPath);
                        }
                    }
                }

                ConnectionManager.AddConnection(engine, subConnection);
            }

            // Refresh runs once, for the template entry, not once per sub-entry.
            if (refresh)
            {
                AfterAddRefresh(engine, connection);
            }

            return true;
        }

        public static AddActionResult AddConnection(ConnectionEngine engine, Connection connection, bool refresh, bool prompt = true, bool isInBatch = false, Connection fromConnection = null)
        {
            // Adds one entry, optionally after showing its editor, and reports success in an
            // AddActionResult.
            EngineCurrencyManager.AssertNotNull(ref engine);

            // A null entry, or a type that CheckTypeSupported rejects, gives a failed result
            // without any dialog.
            if (connection == null || !CheckTypeSupported(connection.ConnectionType))
            {
                return new AddActionResult(false);
            }

            if (connection.ConnectionType == ConnectionType.SessionTemplate)
            {
                // Templates are not edited here. The result wraps the outcome of expanding the
                // template group.
                return new AddActionResult(AddFromTemplateGroup(engine, connection, refresh));
            }

            if (prompt)
            {
                // Privacy follows whether the private connection manager is current at the time of
                // adding.
                connection.IsPrivate = PrivateConnectionManager.IsCurrent;

                using var dialog = ConnectionEditorManager.GetEditor(engine, connection);
                if (dialog.Run() != -3)
                {
                    return new AddActionResult(false);
                }
            }

            // For an embedded document copied from another entry, the source's attachment is
            // exported and its bytes are written into both the offline and the online embedded
            // info.
            if (connection.ConnectionType == ConnectionType.Document
                && connection.DocumentDataMode == DocumentDataMode.Embedded)
            {
                var fromConnectionId = fromConnection?.ID.ToString() ?? string.Empty;

                // Skipped for templates, and when no source entry is given, because
                // fromConnectionId is then empty.
                if (!connection.IsTemplate && !string.IsNullOrEmpty(fromConnectionId))
                {
                    var (data, file) = AttachmentManager.ExportEmbeddedAttachment(engine, fromConnectionId);

                    // A null file means nothing was exported, and the document keeps whatever
                    // embedded data it already had.
                    if (file != null)
                    {
                        connection.OfflineEmbeddedDataInfo.Data = data;
                        connection.OfflineEmbeddedDataInfo.Path = file.Filename;
                        connection.OfflineEmbeddedDataInfo.SubType = file.PrivateSubType;
                        // IsEmptyBytes marks a zero-length attachment, and Document.Size takes the
                        // byte count, so a 2048-byte file gives a Size of 2048.
                        connection.OfflineEmbeddedDataInfo.IsEmptyBytes = data.Length == 0;

                        connection.EmbeddedDataInfo.Data = data;
                        // The online Path is cleared while the offline copy keeps the exported
                        // file name.
                        connection.EmbeddedDataInfo.Path = string.Empty;
                        connection.Document.Size = data.Length;
                    }
                }
            }

            // Saved whether or not the editor ran, because prompt set to false skips the editor
            // entirely.
            ConnectionManager.AddConnection(engine, connection);

            if (refresh)
            {
                AfterAddRefresh(engine, connection);
            }

            return new AddActionResult(true);
        }

        /* Data Entry */
        public static void AddDataEntry(ConnectionEngine engine, IConnectionSource source, bool refresh)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!engine.Context.AllowAdd || !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessDenied);
                return;
            }

            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            // Same flow as AddCredential, except that the type picker keeps its default category.
            using (var dialogProperty = new Windows.AddConnectionWindow(engine))
            {
                if (dialogProperty.Run() != -3)
                {
                    return;
                }

                Connection item = dialogProperty.SelectedConnection;

                if (string.IsNullOrEmpty(item.Group))
                {
                    item.Group = UIManager.FrmMain.CurrentGroup;
                }

                using (var dialog = ConnectionEditorManager.GetEditor(engine, item))
                {
                    if (dialog.Run() != -3)
                    {
                        return;
                    }

                    ConnectionManager.AddConnection(engine, item);

                    if (refresh)
                    {
                        AfterAddRefresh(engine, item);
                    }
                }
            }
        }

        /* Documents */
        public static void AddDocumentEntry(ConnectionEngine engine, IConnectionSource source, bool refresh)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!engine.Context.AllowAdd || !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessDenied);
                return;
            }

            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            // Same flow as AddDataEntry: picker, group fallback, editor, then add.
            using (var dialogProperty = new Windows.AddConnectionWindow(engine))
            {
                if (dialogProperty.Run() != -3)
                {
                    return;
                }

                Connection item = dialogProperty.SelectedConnection;

                if (string.IsNullOrEmpty(item.Group))
                {
                    item.Group = UIManager.FrmMain.CurrentGroup;
                }

                using (var dialog = ConnectionEditorManager.GetEditor(engine, item))
                {
                    if (dialog.Run() != -3)
                    {
                        return;
                    }

                    ConnectionManager.AddConnection(engine, item);

                    if (refresh)
                    {
                        AfterAddRefresh(engine, item);
                    }
                }
            }
        }

        /* Entry Wizard */
        public static void AddEntry(ConnectionEngine engine, IConnectionSource source, bool refresh)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!engine.Context.AllowAdd || !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessDenied);
                return;
            }

            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            // The sub-entry question is asked only when there is a current entry the user may
            // edit. That entry must also be a session, data entry, contact or session script tool.
            var addAsSubConnection = false;
            var connection = source?.CurrentConnection;
            if (connection != null && SubConnectionManager.IsSupported(null) && engine.Security.CanEdit(connection).Result)
            {
                if (ConnectionDefinitionManager.IsSessionType(connection)
                    || ConnectionDefinitionManager.IsDataEntryType(connection)
                    || ConnectionDefinitionManager.IsContactType(connection)
                    || ConnectionDefinitionManager.IsSessionScriptToolType(connection))
                {
                    // Yes makes the new entry a child of the current one, and No cancels the whole
                    // add. Any other answer falls through and adds a normal entry.
                    switch (UIManager.ShowItemTypeSelection(engine, connection))
                    {
                        case DialogResult.Yes:
                            addAsSubConnection = true;
                            break;
                        case DialogResult.No:
                            return;
                    }
                }
            }

            var dialog = new Windows.AddConnectionWindow(engine);
            // The current group is read before the picker runs, and it is used when the picked
            // entry has no group.
            var currentGroup = source?.CurrentGroup;
            try
            {
                if (dialog.Run() != -3)
                {
                    return;
                }
            }
            finally
            {
                dialog.Dispose();
            }

            Connection item = dialog.SelectedConnection;

            // A picker that returns no entry ends the method here.
            if (item == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(item.Group))
            {
                item.Group = currentGroup;
            }

            // Each kind looks up its type definition by type and subtype. Session templates stop
            // here without reaching the editor.
            switch (item.ConnectionType)
            {
                case ConnectionType.SessionGroup:
                    GroupConnectionTypeManager.Find(item.GroupDetails.GroupType, item.GroupDetails.ConnectionSubType);
                    break;
                case ConnectionType.DataEntry:
                    DataEntryConnectionTypeManager.Find(engine, item.DataEntry.CommonConnectionType(), item.DataEntry.CommonConnectionSubType());
                    break;
                case ConnectionType.Contact:
                    ContactTypeManager.Find(item.MetaInformation.ContactType, item.MetaInformation.ConnectionSubType);
                    break;
                case ConnectionType.Credential:
                    CredentialTypeManager.Find(engine, item.Credentials.CredentialType, item.Credentials.ConnectionSubType);
                    break;
                case ConnectionType.Sync:
                    SyncTypeManager.Find(engine, item.Sync.SyncType, item.Sync.ConnectionSubType);
                    break;
                case ConnectionType.SessionTool:
                    SessionToolTypeManager.Find(engine, item.Tools.ConnectionType, item.Tools.ConnectionSubType);
                    break;
                case ConnectionType.Document:
                    Kernel.DocumentTypeService.Find(engine, item.Document.DocumentType, item.Document.ConnectionSubType);
                    break;
                case ConnectionType.SessionTemplate:
                    return;
                default:
                    ConnectionTypeManager.Find(engine, item.ConnectionType, item.ConnectionSubType);
                    break;
            }

            using var dialogProperty = ConnectionEditorManager.GetEditor(engine, item);

            int response;
            // The editor runs again as long as it returns -2. Only a response of -3 saves, and
            // every other response cancels.
            do
            {
                response = dialogProperty.Run();
            } while (response == -2);

            if (response != -3)
            {
                return;
            }

            // A child is stored by adding it to the parent and saving the parent with all its
            // info, not by adding it on its own.
            if (addAsSubConnection)
            {
                connection.AddChild(item);
                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, saveAllInfo: true);
            }
            else
            {
                ConnectionManager.AddConnection(engine, item);
            }

            if (refresh)
            {
                AfterAddRefresh(engine, item);
            }
        }

        public static void AddEntry(ConnectionEngine engine, IConnectionSource source, AddConnectionType addType = AddConnectionType.Default, bool? isSubConnectionForce = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Web logins take a separate path and skip everything below.
            if (addType == AddConnectionType.LoginWeb)
            {
                AddLoginWeb(engine, source);
                return;
            }

            bool isSubConnection = false;
            // A forced value overrides the question. Otherwise the question is asked only when a
            // child may be added, the add is neither an import nor a discovery, and the global
            // connection manager is not current.
            if (isSubConnectionForce is { } isSubConnectionValue)
            {
                isSubConnection = isSubConnectionValue;
            }
            else
            {
                if (CanAddChild(engine, source)
                    && addType is not AddConnectionType.Import
                    && addType is not AddConnectionType.Discover
                    && !GlobalConnectionManager.IsCurrent)
                {
                    // Yes gives a sub-entry and No a new entry. Any other answer, such as cancel,
                    // adds nothing.
                    switch (UIManager.ShowYesNoCancelMessage(Kernel.ApplicationService.Descriptor.ApplicationLarge, string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, source.CurrentConnection.GetNameExpanded(engine)), Daldevel.RemoteDesktopManager.Properties.UIResources.butNewSubConnection, Daldevel.RemoteDesktopManager.Properties.UIResources.butNewEntry, Daldevel.RemoteDesktopManager.Properties.UIResources.lblCancel))
                    {
                        case DialogResult.Yes: isSubConnection = true; break;
                        case DialogResult.No: break;
                        default: return;
                    }
                }
            }

            Windows.AddConnectionWindow dialog = new Windows.AddConnectionWindow(engine) { IsSubConnection = isSubConnection, IsChildLegacy = false, CanLoadImportTypes = false };
            try
            {
                // In global mode with the default add type, the picker offers only documents,
                // images, to-dos and imports.
                if (GlobalConnectionManager.IsCurrent && addType == AddConnectionType.Default)
                {
                    dialog.AddConnectionTypes = new AddConnectionType[] { AddConnectionType.Document, AddConnectionType.Image, AddConnectionType.Todo, AddConnectionType.Import };
                }
                else
                {
                    dialog.AddConnectionType = addType;
                }

                dialog.CurrentConnectionForTemplates = source?.CurrentConnectionWithGroup;

                var addFailed = false;
                var createAnotherConnection = true;

                if (dialog.Run() != -3)
                {
                    return;
                }

                // Batch mode
                do
                {
                    // Each pass clears the flag. It is set again only by the last added entry's
                    // CreateAnother, and when set the whole batch repeats.
                    createAnotherConnection = false;

                    // The inner loop runs AddBatch times and asks the dialog for a fresh list on
                    // each pass. An empty list ends the whole method.
                    for (int batchCounter = 0; batchCounter < dialog.AddBatch; batchCounter++)
                    {
                        Connection[] connections = dialog.GetList();
                        Connection[] selectedConnections = dialog.SelectedConnections;

                        if (connections.IsNullOrEmpty())
                        {
                            return;
                        }

                        Connection currentConnection = source?.CurrentConnection;
                        // Zip pairs the list with the selected entries and stops at the shorter of
                        // the two; only the list side is added.
                        foreach (var (connection, _) in connections.Zip(selectedConnections, (a, b) => (a, b)))
                        {
                            // Legacy child mode adds only the first entry, as a sub-connection
                            // through its own editor, and leaves at once.
                            if (dialog.IsChildLegacy && currentConnection != null)
                            {
                                AddSubConnection(engine, currentConnection, connection, true);
                                return;
                            }

                            if (dialog.IsSubConnection && currentConnection != null)
                            {
                                connection.Group = currentConnection.Group;
                                // The new entry always hangs off a top-level entry: if the current
                                // entry has no parent it becomes the parent, otherwise its parent
                                // does. Example: a current X with no parent gives ParentID X, and
                                // a current Y under P gives ParentID P.
                                connection.ParentID = string.IsNullOrEmpty(currentConnection.ParentID)
                                    ? currentConnection.ID.ToString()
                                    : currentConnection.ParentID;
                            }

                            connection.RepositoryID = engine.RepositoryID;
                            connection.IsPrivate = engine.IsPrivate;

                            PrepareAddConnection(source, connection);

                            // Runs with refresh and the editor on, so each entry gets its own
                            // editor. The batch flag is set when AddBatch is above 1.
                            AddActionResult result =
                                AddConnection(engine, connection, true, true, dialog.AddBatch > 1, null);

                            // The first failure stops both loops.
                            if (!result.Result)
                            {
                                addFailed = true;
                                createAnotherConnection = false;
                                break;
                            }

                            createAnotherConnection = result.CreateAnother;
                        }
                        if (addFailed)
                            break;
                    }
                } while (createAnotherConnection);

                // Without a source nobody is told of the change, though the finally block still
                // disposes the dialog.
                if (source is null)
                {
                    return;
                }

                source.NotifyCurrentConnectionListChanged();
            }
            finally
            {
                dialog?.Dispose();
            }
        }

        public static void AddLogComment(ConnectionEngine engine, Connection connection = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Falls back to the main window's current entry, and does nothing when there is none.
            if (connection == null)
            {
                connection = UIManager.FrmMain.CurrentConnection;
            }

            if (connection == null)
            {
                return;
            }

            // Start and end both default to the current time, and the note is optional.
            using var commentWindow =
                new Windows.ConnectionLogCommentWindow(connection.GetNameFormatted(engine), DateTime.Now, DateTime.Now)
                {
                    NoteIsRequired = false
                };

            // Only response -5 logs the comment.
            if (commentWindow.Run() != -5)
            {
                return;
            }

            // The end time is kept in local time and also in UTC, converted from the window's
            // local value.
            var info = new LogConnectionCommentInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, commentWindow.Message)
            {
                StartDateTime = commentWindow.StartDateTime,
                EndDateTime = commentWindow.EndDateTime,
                EndDateTimeUtc = DateUtils.ConvertLocalTimeToUtc(commentWindow.EndDateTime),
                Comment = commentWindow.Notes,
                TicketNumber = commentWindow.TicketNumber
            };
            ConnectionManager.DataSource.Log.LogConnectionComment(engine, info);
        }

        public static bool AddSubConnection(ConnectionEngine engine, Connection parent, Connection connection, bool refresh)
        {
            // A null entry returns false before the engine is even checked.
            if (connection == null)
            {
                return false;
            }

            EngineCurrencyManager.AssertNotNull(ref engine);

            // On an expired data source the method returns whatever the expired-subscription
            // message returns, without opening the editor.
            if (engine.DataSource.IsExpired)
            {
                return UIManager.ShowExpiredSubscriptionMessage();
            }

            // The editor opens in add-to-parent mode.
            using (var dialog = ConnectionEditorManager.GetEditor(engine, connection, editMethod: ConnectionEditMethod.AddToParent))
            {
                if (dialog.Run() != -3)
                {
                    return false;
                }

                // The child is persisted by saving the parent, while the refresh targets the
                // child.
                parent.AddChild(connection);
                engine.SaveConnection(parent, null);

                if (refresh)
                {
                    AfterAddRefresh(engine, connection);
                }

                return true;
            }
        }
    }
}
