/*
 * Implements the add actions of the static ActionManager: creating new entries, child entries,
 * entries built from a template group, application passwords and log comments. Several entry
 * points share one flow: check that the engine allows additions, run an AddConnectionWindow type
 * picker, fall back to a default group, run a connection editor, and persist only on Accept. They
 * call AfterAddRefresh when the caller asked for a refresh. The batch AddEntry overload sends each
 * picked connection through AddConnection, which diverts template-group connections to
 * AddFromTemplateGroup and can copy an embedded document from an existing entry. Child entries are
 * attached to a parent with AddChild, and the parent is then saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using File = System.IO.File;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Selbemex.Images;
using Daldevel.RemoteDesktopManager.Windows;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.Utils;
using IdentityModel.OidcClient;
using Daldevel.ADAL;
using Daldevel.NetworkManagement;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;
using GLib;
using Gtk;
using Daldevel.LaunchSessionService.Framework;
using Daldevel.LaunchSessionService.Client;
using Client.Windows.ConnectionImporter;
using Daldevel.Server.ApiWrapper;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager.Business.Offline;
using Daldevel.SensitiveDataGenerator;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Startup;
using Autofac;
using Daldevel.ApplicationPassword.Framework.Client.Models;
using Daldevel.LicensingServiceAccessor;
using Daldevel.Licensing.Backend.Packaging;
using Daldevel.Licensing.Data;
using Daldevel.LicensingServiceAccessor.Client;
using Daldevel.DaldevelAccount.Framework;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        private static Client.Windows.DiagnosticWindow diagnosticWindow = null;
        private static Client.Windows.DataSourceDiagnosticsWindow dataSourceDiagnosticsWindow = null;
        private static Client.Windows.MessageListWindow secureMessageWindow = null;
        public static bool IsClosing { get; private set; } = false;

        /// <summary>
        /// Both conditions must hold: the context is administrator or the private repository is
        /// current, and the data source reports SupportReports. The == true comparison turns the
        /// nullable result of the conditional access into a plain bool.
        /// </summary>
        public static bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            return (engine.Context.IsAdministrator || PrivateConnectionManager.IsCurrent) && engine?.DataSource.SupportReports == true;
        }

        /// <summary>
        /// The prompt runs modally and is disposed by the using block. Main form control states are
        /// refreshed after it closes, whatever the prompt returned.
        /// </summary>
        public static void AddApplicationPassword()
        {
            using (var addAppPassDialog = new DaldevelAccountApplicationPasswordPrompt())
            {
                addAppPassDialog.Run();
                UIManager.FrmMain.SetControlStates();
            }
        }

        /// <summary>
        /// The type picker is restricted to credential types. The chosen connection is then edited
        /// in New mode and added only when both the picker and the editor return Accept.
        /// </summary>
        public static void AddCredential(IConnectionSource source, bool refresh)
        {
            Connection srcConn = source?.CurrentConnection;

            // A context that disallows additions and a data source that is not ready both produce
            // the same access-denied message, and nothing opens.
            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Context.AllowAdd ||
                !EngineCurrencyManager.EngineOrDefault(srcConn).DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            // The group permission check uses source's current group, which is null when source is
            // null. Its Result is read before any window is shown.
            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            using (var sl = new AddConnectionWindow { AddConnectionType = AddConnectionType.Credentials })
            {
                if (sl.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                var conn = sl.SelectedConnection;

                // An entry that leaves the picker without a group goes into the main window's
                // current group, not necessarily into source's group.
                if (String.IsNullOrEmpty(conn.Group))
                {
                    conn.Group = UIManager.FrmMain.CurrentGroup;
                }

                // The picker stays open while the editor runs because the editor is nested inside
                // its using block. Cancelling the editor drops the connection without saving it.
                using (var setting = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.New,
                           ConnectionEditMethod.Standard, true))
                {
                    if (setting.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    // The target data source is resolved from the new connection through
                    // DataSourceManager.FromConnection, not from the engine that passed the
                    // permission checks.
                    ConnectionManager.AddConnection(DataSourceManager.FromConnection(conn), conn);

                    if (refresh)
                    {
                        AfterAddRefresh(conn);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the group-name window is not confirmed with Ok, and true once
        /// every template entry has been added. The template entries are normalized, a common root
        /// folder is detected, the user can rename that root, groups are remapped, missing folders
        /// are created when virtual groups are not allowed, and finally each entry is added to the
        /// source engine's data source.
        /// </summary>
        public static bool AddFromTemplateGroup(Business.Connection connection, bool refresh)
        {
            ConnectionEngine sourceEngine = EngineCurrencyManager.FromConnection(connection);

            var dataSource = sourceEngine.DataSource;

            string groupName;

            Connection[] templateGroup = connection.TemplateGroup;

            foreach (Connection t in templateGroup)
            {
                // Each template's Group is rebuilt from its Groups with trailing backslashes
                // trimmed. A folder template whose rebuilt group is empty uses its own name as its
                // group.
                t.Group = GroupConnectionManager.ToGroup(
                    t.Groups.Select(g => g.TrimEnd('\\')));

                if (t.ConnectionType == ConnectionType.Group && string.IsNullOrEmpty(t.Group))
                {
                    t.Group = t.Name;
                }
            }

            // The list collects the distinct group paths, expanded through GenerateAllGroups,
            // deduplicated again and sorted. Sorting puts a shorter path such as "A" before "A\B",
            // so the first element is the shallowest one.
            List<string> groups = templateGroup.SelectMany(t => t.Groups).Distinct()
                .SelectMany(GenerateAllGroups).Distinct().OrderBy(t => t).ToList();

            // A common root exists only when all paths share the same first backslash segment.
            // Example: {"A", "A\B"} has the single first segment "A", so hasMainGroup is false and
            // firstGroup is "A". With {"A", "C"} there are two segments, so hasMainGroup is true.
            // A list holding only "" and an empty list both give true.
            bool hasMainGroup = (groups.Count == 1 && groups[0] == string.Empty) || !groups
                .Select(g => g.Split(new[] { "\\" }, StringSplitOptions.None).FirstOrDefault()).Distinct().Count()
                .Equals(1);

            // firstGroup is null whenever there is no single common root; the window and the group
            // mappings receive that null.
            var firstGroup = hasMainGroup ? null : groups.FirstOrDefault();

            using (var win = new AddFromTemplateGroupWindow(connection.TemplateName, connection.GroupMain,
                       hasMainGroup ? null : firstGroup))
            {
                if (win.Run() != (int)ResponseType.Ok)
                {
                    return false;
                }

                groupName = win.GroupName;
            }

            // groupMappings is keyed by group path. It is applied to every entry's Groups in the
            // loop below.
            var groupMappings = GroupMappings(groupName, hasMainGroup, groups, firstGroup, connection.Group);

            // The rest of the method works on the array that ReGuidConnections returns, not on
            // connection.TemplateGroup.
            templateGroup = ReGuidConnections(templateGroup);

            // Order is important here since we cannot add entries without making sure the folder is created before
            // the folder children. 
            templateGroup = templateGroup
                .OrderBy(t => t.ConnectionType == ConnectionType.Group ? 0 : 1)
                .ThenBy(t => t.Group)
                .ThenBy(t => t.Name)
                .ToArray();

            foreach (var conn in templateGroup)
            {
                // When the user leaves the group name empty, the folder entry for the common root
                // is not added. Its contents are still processed and added.
                if (conn.ConnectionType == ConnectionType.Group && conn.Group == firstGroup &&
                    string.IsNullOrEmpty(groupName))
                {
                    continue;
                }

                // A root folder entry, whose Group equals its own Name, takes the name the user
                // typed. This happens only when there is a single common root and a name was
                // returned.
                if (conn.ConnectionType == ConnectionType.Group && conn.Group == conn.Name && !hasMainGroup &&
                    firstGroup != null && groupName != null)
                {
                    conn.Name = groupName;
                }

                if (groupMappings.Count > 0)
                {
                    // Elements of Groups found as keys in groupMappings are replaced by their
                    // mapped value; other elements keep their text. The elements are then joined
                    // back with ToGroup.
                    conn.Group = GroupConnectionManager.ToGroup(
                        conn.Groups.Select(g => groupMappings.ContainsKey(g) ? groupMappings[g] : g));
                }

                // Each entry is initialized as a template instance after its group is final and
                // before the folder checks and the add.
                TemplateManager.InitializeTemplateInstance(conn);

                // Without virtual groups, every folder an entry refers to must already exist as a
                // real folder entry, so any missing one is created first. Folders are sorted ahead
                // of other entries, so folders added earlier in this loop are already found here.
                if (!sourceEngine.DataSourceSettings.AllowVirtualGroups)
                {
                    foreach (var group in conn.Groups)
                    {
                        // A folder entry's own path element is skipped because that folder is the
                        // entry being added.
                        if (conn.ConnectionType == ConnectionType.Group && conn.Name == group)
                        {
                            continue;
                        }

                        // For a folder entry the group is passed through TrimLastGroup before the
                        // lookup; other entries look up the group as is.
                        var groupToFind = conn.ConnectionType == ConnectionType.Group
                            ? GroupConnectionManager.TrimLastGroup(group)
                            : group;
                        if (sourceEngine.FindConnectionGroup(groupToFind, true) == null)
                        {
                            CreateMissingGroups(dataSource, groupToFind);
                        }
                    }
                }

                // Entries go into the source engine's data source, not into a data source resolved
                // per connection.
                ConnectionManager.AddConnection(dataSource, conn);
            }

            if (refresh)
            {
                // The refresh targets the template connection passed in, not the entries that were
                // just added.
                AfterAddRefresh(connection);
            }

            return true;
        }

        /// <param name="isInBatch">Whether the method is called as part of a bulk import (or other processes) </param>
        public static AddActionResult AddConnection(Connection connection, bool refresh, bool prompt = true, bool isInBatch = false, Business.Connection fromConnection = null)
        {
            // A null connection or an unsupported type returns a false result with no message and
            // no window.
            if (connection == null)
            {
                return new AddActionResult(false);
            }

            if (!CheckTypeSupported(connection.ConnectionType))
            {
                return new AddActionResult(false);
            }

            if (connection.ConnectionType == ConnectionType.AddFromGroupTemplate)
            {
                // Template-group connections are never edited here. The success flag of
                // AddFromTemplateGroup is wrapped in the result.
                return new AddActionResult(AddFromTemplateGroup(connection, refresh));
            }

            ConnectionEngine engine = EngineCurrencyManager.FromConnection(connection);
            // With prompt false the connection is saved exactly as passed in, and IsPrivate is not
            // touched. With prompt true, IsPrivate follows the private manager before the editor
            // opens.
            if (prompt)
            {
                connection.IsPrivate = PrivateConnectionManager.IsCurrent;
                using (var setting = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.New, ConnectionEditMethod.Standard, true))
                {
                    if (setting.Run() != (int)ResponseType.Accept)
                    {
                        return new AddActionResult(false);
                    }
                }
            }

            // Applies only to a file entry whose document mode is NewEmbedded. The embedded
            // document is filled from fromConnection's embedded-document attachment.
            if (connection.ConnectionType == ConnectionType.File && connection.DocumentDataMode == DocumentDataMode.NewEmbedded) // Embedded saved as attachment by default
            {

                // With no fromConnection the ID is empty, which skips the copy below.
                string? connectionID = fromConnection?.ID.ToString() ?? string.Empty;

                // Creating an embed doc from scratch ex: properties -> Embedded Document -> New File
                if (!connection.IsTemplate && !string.IsNullOrEmpty(connectionID))
                {
                    (byte[]? bytes, AttachmentItem item) = AttachmentManager.ExportEmbeddedAttachment(engine, connectionID,
                        PrivateAttachmentType.EmbeddedDocument, true);

                    // When no attachment item comes back, nothing is copied and the entry is saved
                    // with its existing embedded data.
                    if (item != null)
                    {
                        // The same byte array feeds both the offline and the online embedded info.
                        // Only the offline info keeps the attachment filename and subtype, and
                        // IsEmptyBytes flags a zero-length document.
                        connection.OfflineEmbeddedDataInfo.Data = bytes;
                        connection.OfflineEmbeddedDataInfo.Path = item.Filename;
                        connection.OfflineEmbeddedDataInfo.SubType = item.PrivateSubType;
                        connection.OfflineEmbeddedDataInfo.IsEmptyBytes = bytes.Length == 0;

                        connection.EmbeddedDataInfo.Data = bytes;
                        connection.EmbeddedDataInfo.Path = string.Empty;

                        // Document.Size is the byte count of the copied document.
                        connection.Document.Size = bytes.Length;
                    }
                }            
            }

            ConnectionManager.AddConnection(DataSourceManager.FromConnection(connection), connection);
            if (refresh)
            {
                AfterAddRefresh(connection);
            }

            return new AddActionResult(true);
        }

        /// <summary>
        /// Follows the same gate, pick, edit and add flow as AddCredential, but the picker is not
        /// restricted to one connection type.
        /// </summary>
        public static void AddDataEntry(IConnectionSource source, bool refresh)
        {
            Connection srcConn = source?.CurrentConnection;
            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Context.AllowAdd ||
                !EngineCurrencyManager.EngineOrDefault(srcConn).DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            using (var sl = new AddConnectionWindow())
            {
                if (sl.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                Connection conn = sl.SelectedConnection;

                if (string.IsNullOrEmpty(conn.Group))
                {
                    conn.Group = UIManager.FrmMain.CurrentGroup;
                }

                using (var setting = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.New,
                           ConnectionEditMethod.Standard, true))
                {
                    if (setting.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    ConnectionManager.AddConnection(DataSourceManager.FromConnection(conn), conn);

                    if (refresh)
                    {
                        AfterAddRefresh(conn);
                    }
                }
            }
        }

        public static void AddDocumentEntry(IConnectionSource source, bool refresh)
        {
            Connection srcConn = source?.CurrentConnection;
            // The engine is resolved once here and reused for every check, instead of calling
            // EngineOrDefault per check.
            var engine = EngineCurrencyManager.EngineOrDefault(srcConn);
            if (!engine.Context.AllowAdd ||
                !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            using (var sl = new AddConnectionWindow())
            {
                if (sl.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                Connection conn = sl.SelectedConnection;

                if (string.IsNullOrEmpty(conn.Group))
                {
                    conn.Group = UIManager.FrmMain.CurrentGroup;
                }

                using (var setting = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.New,
                    ConnectionEditMethod.Standard, true))
                {
                    if (setting.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    ConnectionManager.AddConnection(DataSourceManager.FromConnection(conn), conn);

                    if (refresh)
                    {
                        AfterAddRefresh(conn);
                    }
                }
            }
        }

        /// <summary>
        /// Like AddDataEntry, but it can offer to create the new item as a child of the current
        /// entry. Only its editor loop keeps reopening on Reject.
        /// </summary>
        public static void AddEntry(IConnectionSource source, bool refresh)
        {
            Connection srcConn = source?.CurrentConnection;
            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Context.AllowAdd ||
                !EngineCurrencyManager.EngineOrDefault(srcConn).DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            bool subConnection = false;
            // The child offer appears only when there is a current connection, sub-connections are
            // supported, the user can edit that connection, and it is a session, data entry,
            // contact or session script tool type.
            if (srcConn != null
                && SubConnectionManager.IsSupported
                && EngineCurrencyManager.EngineOrDefault(srcConn).Security.CanEdit(srcConn).Result)
            {
                if (ConnectionDefinitionManager.IsSessionType(srcConn, true)
                    || ConnectionDefinitionManager.IsDataEntryType(srcConn, true)
                    || ConnectionDefinitionManager.IsContactType(srcConn, true)
                    || ConnectionDefinitionManager.IsSessionScriptToolType(srcConn, true))
                {
                    // Yes makes the new item a child and No aborts the whole add. Any other result
                    // continues with a normal entry.
                    switch (UIManager.ShowItemTypeSelection(srcConn))
                    {
                        case DialogResult.Yes:
                            subConnection = true;
                            break;
                        case DialogResult.No:
                            return;
                    }
                }
            }

            AddConnectionWindow sl = new AddConnectionWindow();
            // The current group is captured before the picker runs. It is the fallback group here,
            // unlike the other add methods, which fall back to the main window's group.
            var oldGroup = source?.CurrentGroup;

            try
            {
                if (sl.Run() != (int)ResponseType.Accept)
                {
                    return;
                }
            }
            finally
            {
                // The picker is disposed whether or not it was accepted. The selection is read
                // after this point.
                sl.Dispose();
            }

            Connection conn = sl.SelectedConnection;

            if (conn == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = oldGroup;
            }

            // Each kind of connection is looked up in its own type registry by type and subtype. A
            // template-group pick ends the method without an editor.
            switch (conn.ConnectionType)
            {
                case ConnectionType.Group:
                    GroupConnectionTypeManager.Find(conn.GroupDetails.GroupType, conn.GroupDetails.ConnectionSubType);
                    break;
                case ConnectionType.DataEntry:
                    DataEntryConnectionTypeManager.Find(conn.DataEntry.CommonConnectionType(), conn.DataEntry.CommonConnectionSubType());
                    break;
                case ConnectionType.Contact:
                    ContactTypeManager.Find(conn.MetaInformation.ContactType, conn.MetaInformation.ConnectionSubType);
                    break;
                case ConnectionType.Credentials:
                    CredentialTypeManager.Find(conn.Credentials.CredentialType, conn.Credentials.ConnectionSubType);
                    break;
                case ConnectionType.Sync:
                    SyncTypeManager.Find(conn.Sync.SyncType, conn.Sync.ConnectionSubType);
                    break;
                case ConnectionType.ToolTools:
                    Kernel.SessionToolTypeService.Find(conn.Tools.ConnectionType, conn.Tools.ConnectionSubType);
                    break;
                case ConnectionType.File:
                    Kernel.DocumentTypeService.Find(conn.Document.DocumentType, conn.Document.ConnectionSubType);
                    break;
                case ConnectionType.AddFromGroupTemplate:
                    return;
                default:
                 ConnectionTypeManager.Find(conn.ConnectionType, conn.ConnectionSubType);
                 break;
            }

            using (var setting = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.New, ConnectionEditMethod.Standard, true))
            {
                int response;
                // Reject reopens the same editor, and only Accept saves the entry. Any other
                // response abandons it.
                do
                {
                    response = setting.Run();
                } while (response == (int)ResponseType.Reject);

                if (response != (int)ResponseType.Accept)
                {
                    return;
                }

                // A child is stored inside srcConn, so the parent is saved through
                // ConnectionManager.DataSource rather than the new entry being added on its own.
                if (subConnection)
                {
                    srcConn?.AddChild(conn);
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, srcConn, null, true);
                }
                else
                {
                    ConnectionManager.AddConnection(DataSourceManager.FromConnection(conn), conn);
                }

                if (refresh)
                {
                    AfterAddRefresh(conn);
                }
            }
        }

        /// <summary>
        /// Returns nothing. Web additions go to AddLoginWeb. Otherwise the method picks child or
        /// normal mode, lets the user choose one or more connections, and sends each through
        /// AddConnection, repeating while the last result asks to create another.
        /// </summary>
        public static void AddEntry(IConnectionSource source, AddConnectionType addType = AddConnectionType.Standard, bool? isSubConnectionForce = null)
        {
            if (addType == AddConnectionType.Web)
            {
                AddLoginWeb(source);
                return;
            }

            bool isSubConnection = false;

            // A forced value wins. Without one, the child question is asked only when a child can
            // be added, the type is not Template or VaultEntry, and the global repository is not
            // current.
            if (isSubConnectionForce != null)
            {
                isSubConnection = (bool)isSubConnectionForce;
            }
            else if (CanAddChild(source) && addType != AddConnectionType.Template && addType != AddConnectionType.VaultEntry && !GlobalConnectionManager.IsCurrent)
            {
                switch (UIManager.ShowYesNoCancelMessage(ImageResources.ApplicationRDMLarge, string.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, source.CurrentConnection.GetNameExpanded()), UIResources.butNewSubConnection, UIResources.butNewEntry, UIResources.lblCancel, null))
                {
                    // Cancel, or any result other than Yes or No, ends the method without opening
                    // the picker.
                    default:
                        return;
                    case DialogResult.Yes:
                        isSubConnection = true;
                        break;
                    case DialogResult.No:
                        break;
                }
            }

            using (var win = new AddConnectionWindow() { IsSubConnection = isSubConnection, IsChildLegacy = false, CanLoadImportTypes = false })
            {
                // In the global repository a standard add offers only four types: folder, entry,
                // variable and template.
                if (GlobalConnectionManager.IsCurrent && addType == AddConnectionType.Standard)
                {
                    win.AddConnectionTypes = new[]
                    {
                        AddConnectionType.Folder,
                        AddConnectionType.Entry,
                        AddConnectionType.Variable,
                        AddConnectionType.Template
                    };
                }
                else
                {
                    win.AddConnectionType = addType;
                }
                win.CurrentConnectionForTemplates = source?.CurrentConnectionWithGroup;

                var cancel = false;
                bool createAnother = true;

                if (win.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                // createAnother takes the CreateAnother value of the last AddConnection result, so
                // one positive result reruns the whole batch from the same picker.
                while (createAnother)
                {
                    createAnother = false;

                    // The list is fetched again for every batch iteration. Zip pairs connections
                    // with selections and stops at the shorter sequence.
                    for (int i = 0; i < win.AddBatch; i++)
                    {
                        var connections = win.GetList();
                        var selectedConnections = win.SelectedConnections;

                        if (ArrayUtils.IsNullOrEmpty(connections))
                        {
                            // An empty list returns at once, which also skips the list-changed
                            // notification at the end.
                            return;
                        }

                        var currentConnection = source?.CurrentConnection;
                        foreach (var (connection, selectedConn) in connections.Zip(selectedConnections, (a, b) => (a, b)))
                        {
                            if (win.IsChildLegacy && currentConnection != null)
                            {
                                // The legacy child path adds only the first connection as a
                                // sub-connection and then returns.
                                AddSubConnection(currentConnection, connection, true);
                                return;
                            }

                            if (win.IsSubConnection && currentConnection != null)
                            {
                                connection.Group = currentConnection.Group;
                                // A new child always points at the top parent. Example: current
                                // entry X with an empty ParentID gives ParentID X, and an entry
                                // whose ParentID is X also gives X.
                                connection.ParentID = string.IsNullOrEmpty(currentConnection.ParentID)
                                    ? currentConnection.ID.ToString()
                                    : currentConnection.ParentID;
                            }

                            var engine = EngineCurrencyManager.CurrentUIEngine;
                            // Repository and privacy come from the current UI engine, not from
                            // source.
                            connection.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
                            connection.IsPrivate = engine.IsPrivate;

                            PrepareAddConnection(source, connection);

                            // Each connection opens its own editor. isInBatch is true only when
                            // AddBatch is above 1.
                            var res = AddConnection(connection, true, true, win.AddBatch > 1);
                            // A false result, for example a cancelled editor, stops the remaining
                            // connections, the batch and the outer repeat loop.
                            if (!res.Result)
                            {
                                cancel = true;
                                createAnother = false;
                                break;
                            }

                            createAnother = res.CreateAnother;
                        }

                        if (cancel)
                        {
                            break;
                        }
                    }
                }


                // Runs once after all batches. It is not reached through the early returns above.
                source?.NotifyCurrentConnectionListChanged();
            }
        }

        /// <summary>
        /// With no argument, the main window's current connection is used, and without one nothing
        /// happens.
        /// </summary>
        public static void AddLogComment(Connection connection = null)
        {
            if (connection == null)
            {
                connection = UIManager.FrmMain.CurrentConnection;
            }

            if (connection == null)
            {
                return;
            }

            // Start and end both start at the current local time. A note is optional, the window's
            // X closes it, and only Ok writes a log entry.
            using (var win = new ConnectionLogCommentWindow(connection.GetNameFormatted(), System.DateTime.Now, System.DateTime.Now))
            {
                win.NoteIsRequired = false;
                win.AllowXCancel = true;

                if (win.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // The comment is tied to the active data source ID and to the entry's repository.
                var logItem = new LogConnectionCommentInfo(connection, ConnectionManager.DataSourceID,
                    connection.RepositoryID, win.Message)
                {
                    StartDateTime = win.StartDateTime,
                    EndDateTime = win.EndDateTime,
                    EndDateTimeUtc = DateUtils.ConvertLocalTimeToUtc(win.EndDateTime),
                    Comment = win.Notes,
                    TicketNumber = win.TicketNumber
                };

                ConnectionManager.DataSource.Log.LogConnectionComment(logItem);
            }
        }

        /// <summary>
        /// Returns false for a null connection or a cancelled editor. When the engine's data source
        /// is expired, it returns whatever the expired-subscription message returns, and nothing is
        /// added.
        /// </summary>
        public static bool AddSubConnection(Business.Connection parent, Business.Connection connection, bool refresh, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return false;
            }

            // Without an explicit engine, the current UI engine is used for the expiry check, the
            // save and the refresh.
            engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
            if (engine.DataSource.IsExpired)
            {
                return UIManager.ShowExpiredSubscriptionMessage();
            }

            // The editor runs in Child mode. Nothing is attached to the parent unless it is
            // accepted.
            using (var setting = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.New,
                       ConnectionEditMethod.Child, true))
            {
                if (setting.Run() != (int)ResponseType.Accept)
                {
                    return false;
                }

                // The child lives inside the parent, so the parent is what gets saved.
                parent.AddChild(connection);
                engine.SaveConnection(parent, null);
                if (refresh)
                {
                    AfterAddRefresh(connection, engine);
                }
            }

            return true;
        }

        /// <summary>
        /// Same gate and flow as AddDataEntry, except the picker is disposed before the editor
        /// opens.
        /// </summary>
        public static void AddGroup(IConnectionSource source, bool refresh)
        {
            Connection srcConn = source?.CurrentConnection;
            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Context.AllowAdd ||
                !EngineCurrencyManager.EngineOrDefault(srcConn).DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (!EngineCurrencyManager.EngineOrDefault(srcConn).Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            Connection conn;
            using (var sl = new AddConnectionWindow())
            {
                if (sl.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                conn = sl.SelectedConnection;
            }

            // With no group chosen, the main window's current group is used.
            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = UIManager.FrmMain.CurrentGroup;
            }

            using (var setting = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.New,
                       ConnectionEditMethod.Standard, true))
            {
                if (setting.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                ConnectionManager.AddConnection(DataSourceManager.FromConnection(conn), conn);

                if (refresh)
                {
                    AfterAddRefresh(conn);
                }
            }
        }
    }
}
