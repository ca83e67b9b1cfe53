/*
 * Handles the actions on the session menu: adding connections, batch edits, credential and gateway
 * overrides, closing, deleting and building playlists, plus the small tests that decide which menu
 * items apply. Most actions read the current selection from Source, run one or more sheet dialogs
 * through DialogHelper and then write through a connection data source or ActionManager. Writes
 * that touch many connections call BeginBatch on the data source first and EndBatch in a finally
 * block, and show a progress window while they run. When OfflineManager reports offline mode, the
 * add actions merge offline changes and reload the main view after adding. The private field
 * sessionToolStamp is read by the session tool change check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ActiveDirectory;
using Daldevel.RemoteDesktopManager.ConnectionProviders;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client;
using Daldevel.RemoteDesktopManager.Business.Tag;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Adds the placeholder entry only while the actions submenu has no items, so a filled
        /// submenu never gets it.
        /// </summary>
        private void AddActionNone()
        {
            if (MnuActions.DropDownItems.Count == 0)
            {
                MnuActions.DropDownItems.Add(
                    new ToolStripMenuItem(Properties.UIResources.mnuNoneEntry));
            }
        }

        /// <summary>
        /// Checks add rights and service readiness, then shows the add dialog. On OK it runs
        /// vc.AddBatch passes, and each pass calls GetList again and adds every entry through
        /// DoAddConnection. For example, AddBatch 3 with two entries listed gives six
        /// DoAddConnection calls. An AddBatch of zero or less adds nothing.
        /// </summary>
        private void AddConnection(ConnectionItemListViewModel itemListViewModel, bool prepareAddConnection = false)
        {
            if (!SecurityManager.AllowAdd || !ConnectionService.IsReady)
            {
                // The error is shown and the method stops whatever the answer is.
                bool res = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.AccessDenied, false);
                return;
            }

            var vc = new AddConnectionViewController(itemListViewModel);

            if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
            { 
                return;
            }

            for(int i = 0; i < vc.AddBatch; i++)
            {
                var connections = vc.GetList();

                // A null or empty list leaves the whole method, so the offline merge below does
                // not run either.
                if (connections.IsNullOrEmpty())
                {
                    return;
                }

                foreach (var selectedConnection in connections)
                {
                    // A default template for the entry's type in the current group is used when
                    // one exists. Otherwise the dialog's own entry is added as it is.
                    var newCon = TemplateManager.CreateDefaultTypeTemplate(selectedConnection.ConnectionType, null, true, Source.CurrentGroup);

                    if (newCon == null)
                    {
                        newCon = selectedConnection;
                    }

                    // Only an empty group is filled in, so a group already set on the entry is
                    // kept.
                    if (String.IsNullOrEmpty(newCon.Group))
                    {
                        newCon.Group = Source.CurrentGroup;
                    }

                    DoAddConnection(newCon, prepareAddConnection);
                }
            }

            // The merge and reload run once, after all passes have finished.
            if (OfflineManager.IsOffline)
            {
                OfflineManager.MergeOfflineChanges();
                Kernel.UIService.FrmMain.LoadAllConnectionView(true);
            }
        }

        /// <summary>
        /// Creates a blank connection of the given type with an empty name in the current group. It
        /// returns without a message when there is no Source or the creation yields null.
        /// </summary>
        private void AddFromConnectionType(ConnectionType connectionType)
        {
            if (Source == null)
            {
                return;
            }

            Business.Connection con = ConnectionManager.CreateNewConnection(Source.CurrentGroup, String.Empty, connectionType);

            if (con == null)
            {
                return;
            }
            
            DoAddConnection(con);

            if (OfflineManager.IsOffline)
            {
                OfflineManager.MergeOfflineChanges();
                Kernel.UIService.FrmMain.LoadAllConnectionView(true);
            }
        }

        /// <summary>
        /// Applies the action to each connection in memory, then saves them through the current
        /// data source inside one batch. Null arguments end the method silently. A failed
        /// validation ends it after ValidateBatchEdit's own warning.
        /// </summary>
        private void BatchEdit(Connection[] connections, Action<Connection> action)
        {
            if (connections == null)
            {
                return;
            }

            if (action == null)
            {
                return;
            }
            
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            // The private data source is chosen when the private connection manager is current.
            // The same instance is used for BeginBatch, the existence checks, the saves and
            // EndBatch.
            var dataSource = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.PrivateDataSource : ConnectionManager.DataSource;

            // EndBatch sits in the finally block, so the batch is closed even when the action or a
            // save throws.
            dataSource.BeginBatch();

            try
            {
                foreach (Connection c in connections)
                {
                    action(c);
                }

                // If child selected, make sure it is saved by parent and do not save twice
                List<Connection> connectionToSave = new List<Connection>();

                // Top-level connections are saved on their own.
                foreach (Connection c in connections)
                {
                    if (!c.IsChild)
                    {
                        connectionToSave.Add(c);
                    }
                }

                foreach (Connection c in connections)
                {
                    if (c.IsChild)
                    {
                        // A child is saved through its parent. For example, with parent P and its
                        // child C both selected, P is found by ID in the list and saved once. With
                        // only C selected, P is added to the list here.
                        var parent = connectionToSave.Find(c1 => c1.ID == c.ParentConnectionId);
                        if (parent == null)
                        {
                            connectionToSave.Add(c.Parent);
                            parent = c.Parent;
                        }

                        // Removing and then adding the child makes the parent hold the edited
                        // instance c.
                        parent.RemoveChild(c);
                        parent.AddChild(c);
                    }
                }

                // The total is taken before cloning and is used as the maximum of the progress
                // window.
                var totalConnections = connectionToSave.Count;
                int count = 0;

                // The list is replaced by clones made after the edits, and the progress callback
                // saves those clones.
                connectionToSave = connectionToSave.Select(c => c.Clone(true, true)).ToList();

                Kernel.UIService.ShowWaitProgress(Properties.MsgResources.Saving + ".....", totalConnections, w =>
                {
                    foreach (var connection in connectionToSave)
                    {
                        // Once the progress window is closed, the remaining items are skipped
                        // rather than saved.
                        if(!w.Window.IsVisible)
                            continue;
                        
                        // The progress value starts at 0 and rises by one for each item shown,
                        // including items skipped below.
                        w.UpdateProgress(count++, connection.Name);

                        // Connections that do not exist in the data source are passed over without
                        // a save.
                        if (!dataSource.IsConnectionExists(connection))
                        {
                            continue;
                        }

                        dataSource.SaveConnection(connection);
                    }
                });
            }
            finally
            {
                dataSource.EndBatch();
            }


            // The view is refreshed only after EndBatch has run.
            Source.RefreshView();
        }

        /// <summary>
        /// Sets one credential or gateway override on every selected connection that supports user
        /// settings. The dialog opens with the first selected connection's override as its starting
        /// value.
        /// </summary>
        private void BatchEditConnectionOverride(OverrideMode overrideMode)
        {
            Connection[] sessions = PrepareBatchEdit(false, Source, false);
            if (sessions.IsNullOrEmpty())
            {
                return;
            }

            var notSupported = new List<Business.Connection>();
            foreach (var session in sessions)
            {
                if (!ConnectionTypeService.SupportUserSettings(session.ConnectionType, session.ConnectionSubType))
                {
                    notSupported.Add(session);
                }
            }

            // When some entries are unsupported, the user picks Continue, View details or Cancel.
            // Cancel stops here. No is handled as View details and continues unless that list is
            // cancelled. Yes goes straight on.
            if (notSupported.Any())
            {
                var dialogResult = Kernel.UIService.ShowYesNoCancelMessage(null,
                    MsgResources.UnsupportedConnectionsHaveBeenFoundWhatDoYouWantToDo, MsgResources.Continue,
                    MsgResources.ViewDetails, UIResources.butCancel);
                
                if (dialogResult == DialogResult.Cancel)
                {
                    return;
                }

                if (dialogResult == DialogResult.No)
                {
                    var unsupportedVC = new BatchEditUnsupportedConnectionListViewController(notSupported.ToArray());
                    if (DialogHelper.RunSheetForController(unsupportedVC) == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            var vc = ConnectionOverrideService.GetConnectionOverride(sessions[0], overrideMode);
            // Any overrideMode other than GatewayOverride opens the dialog in credential mode.
            ConnectionOverrideMode mode = ConnectionOverrideMode.CredentialOverride;
            if (overrideMode == OverrideMode.GatewayOverride)
            {
                mode = ConnectionOverrideMode.GatewayOverride;
            }
            // The PAM flag passed to the dialog is true when at least one selected type supports
            // PAM credentials.
            var pamSession = sessions.Where(c => ConnectionTypeManager.Find(c).SupportPAMCredential).ToArray();
            var connectionOverrideController = new ConnectionOverrideViewController(vc, sessions[0], mode, pamSession.Length != 0);
            if (DialogHelper.RunSheetForController(connectionOverrideController) != DialogResult.OK)
            {
                return;
            }

            // Unsupported connections are left out here even when the user chose to continue.
            foreach (Business.Connection session in sessions)
            {
                if (ConnectionTypeService.SupportUserSettings(session.ConnectionType, session.ConnectionSubType))
                {
                    BaseConnectionOverride coverride = null;
                    // When the dialog returns no override, null is passed for every session.
                    if (connectionOverrideController.ConnectionOverride != null)
                    {
                        // Each session gets its own clone, stamped with its own ID, so no two
                        // sessions share one override object.
                        coverride = connectionOverrideController.ConnectionOverride.Clone();
                        coverride.ConnectionID = session.ID;
                    }

                    ConnectionOverrideService.AddConnectionOverride(session, coverride, overrideMode);
                }
            }

            // The dashboard and main form are refreshed once, after all sessions are done.
            ConnectionOverrideManager.RefreshDashboardAndMainForm(sessions);
        }

        /// <summary>
        /// Closes every connection in the current selection. forceLogOff selects the LogOff close
        /// action, otherwise None is used.
        /// </summary>
        private void CloseAll(bool forceLogOff = false)
        {
            var connections = Source.CurrentConnections;
            ActionManager.CloseAllCurrentConnections(connections, forceLogOff ? CloseAllConnectionAction.LogOff : 
                CloseAllConnectionAction.None);
        }

        private void CreatePlayListFromOpenSessions()
        {
            var playListLocationVc = new PlayListSaveLocationViewController();
            if (DialogHelper.RunSheetForController(playListLocationVc) == DialogResult.OK)
            {
                return;
            }

            // Collects the IDs of embedded views that are connected, in the order of
            // EmbeddedViewManager.Children. Null entries and disconnected views are skipped.
            var ids = new List<Guid>();
            
            foreach (var child in EmbeddedViewManager.Children)
            {
                if (child != null)
                {
                    if (child.IsConnected)
                    {
                        ids.Add(child.Connection.ID);
                    }
                }
            }
            
            var playlistVc = new PlayListEditorViewController(ids.ToArray(), false);
            // Any result other than Cancel goes on to save the playlist.
            if (DialogHelper.RunSheetForController(playlistVc) != DialogResult.Cancel)
            {
                Business.Connection connection = ConnectionService.CreateConnectionInstance(ConnectionType.PlayList);
                connection.PlayList.ConnectionPlayList = playlistVc.ConnectionPlayListModel.ConnectionPlayList;

                switch (playListLocationVc.Location)
                {
                    // Local saves the playlist itself; the playlist connection built above is not
                    // used on this path.
                    case PlayListSaveLocation.Local:
                        PlayList.SavePlayList(playlistVc.ConnectionPlayListModel.ConnectionPlayList, true);
                        break;

                    case PlayListSaveLocation.Standalone:
                        var res = ActionManager.AddConnection(connection, true, true);
                        break;

                    // Private appends the new connection, named after the playlist, to the
                    // existing private connections. It serializes the whole array and encrypts it,
                    // passing the user info ID string as both the second and third arguments. The
                    // result is stored as the private content.
                    case PlayListSaveLocation.Private:
                        var connectionPlayList = playlistVc.ConnectionPlayListModel.ConnectionPlayList;

                        if (connectionPlayList == null)
                        {
                            return;
                        }
                        List<Business.Connection> connections = new List<Business.Connection>();
                        connections.AddRange(PrivateConnectionService.Connections);
                        connection.Name = connectionPlayList.Name;
                        connections.Add(connection);

                        var content = SerializationManager.SaveObjectToString(connections.ToArray());

                        // Empty serialized content, or no signed-in user ID, ends the method
                        // without saving.
                        if (String.IsNullOrEmpty(content) || !SecurityManager.UserInfoID.HasValue)
                        {
                            return;
                        }
                        content = EncryptionService.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString(), SecurityManager.UserInfoID.Value.ToString());
                        PrivateConnectionService.SaveConnectionContent(content);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one connection is a terminal server, an SSH shell or a
        /// PowerShell entry. An empty array returns false.
        /// </summary>
        private static bool CheckTerminalServiceSupport(Connection[] connections)
        {
            if (!connections.Any())
            {
                return false;
            }

            foreach (var con in connections)
            {
                if (con.MetaInformation.IsTerminalServer || con.ConnectionType == ConnectionType.SSHShell || con.ConnectionType == ConnectionType.PowerShell)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a playlist from either every session entry in the main form's current list or the
        /// connected embedded views. It then saves the playlist in the place picked in the location
        /// dialog, by the same three paths used for open sessions.
        /// </summary>
        private static void CreatePlayList()
        {
            var playListLocationVc = new PlayListSaveLocationViewController();
            if (DialogHelper.RunSheetForController(playListLocationVc) == DialogResult.OK)
            {
                return;
            }

            var optionsVC = new PlayListDefaultSelectionViewController();

            if (DialogHelper.RunSheetForController(optionsVC) == DialogResult.OK)
            {
                return;
            }

            var ids = new List<Guid>();
            // DataSourceAll keeps only session-type entries from the main list. Open, and any
            // other selection type, uses the connected embedded views.
            switch (optionsVC.SelectionType)
            {
                case PlayListSelectionType.DataSourceAll:
                    foreach (var entry in UIService.FrmMain.CurrentConnections)
                    {
                        if (ConnectionDefinitionManager.IsSessionType(entry))
                        {
                            ids.Add(entry.ID);
                        }
                    }
                    break;
                case  PlayListSelectionType.Open:
                default:
                    foreach (var child in EmbeddedViewManager.Children)
                    {
                        if (child != null)
                        {
                            if (child.IsConnected)
                            {
                                ids.Add(child.Connection.ID);
                            }
                        }
                    }
                    break;
            }
            
            var playlistVc = new PlayListEditorViewController(ids.ToArray(), false);
            // Only Cancel stops here; every other result saves.
            if (DialogHelper.RunSheetForController(playlistVc) == DialogResult.Cancel)
            {
                return;
            }

            Business.Connection connection = ConnectionService.CreateConnectionInstance(ConnectionType.PlayList);
            connection.PlayList.ConnectionPlayList = playlistVc.ConnectionPlayListModel.ConnectionPlayList;

            switch (playListLocationVc.Location)
            {
                case PlayListSaveLocation.Local:
                    PlayList.SavePlayList(playlistVc.ConnectionPlayListModel.ConnectionPlayList, true);
                    break;

                case PlayListSaveLocation.Standalone:
                    var res = ActionManager.AddConnection(connection, true, true);
                    break;

                case PlayListSaveLocation.Private:
                    var connectionPlayList = playlistVc.ConnectionPlayListModel.ConnectionPlayList;

                    if (connectionPlayList == null)
                    {
                        return;
                    }
                    List<Business.Connection> connections = new List<Business.Connection>();
                    connections.AddRange(PrivateConnectionService.Connections);
                    connection.Name = connectionPlayList.Name;
                    connections.Add(connection);

                    var content = SerializationManager.SaveObjectToString(connections.ToArray());

                    if (String.IsNullOrEmpty(content) || !SecurityManager.UserInfoID.HasValue)
                    {
                        return;
                    }
                    content = EncryptionService.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString(), SecurityManager.UserInfoID.Value.ToString());
                    PrivateConnectionService.SaveConnectionContent(content);
                    break;
            }
        }

        /// <summary>
        /// Deletes the selected connections and groups after a confirmation, then moves the
        /// selection to a group that remains. The selection is read before the question is asked,
        /// and those values are used afterwards.
        /// </summary>
        private void DeleteConnections()
        {
            var connections = Source.CurrentConnections;
            var conWithChildren = Source.CurrentConnectionsWithGroups;

            var connection = Source.CurrentConnection;
            var group = Source.CurrentGroup;
            var isGroupSelected = Source.IsGroupSelected;

            var msg = GetExtendedConfirmationMessage();

            if (UIService.ShowYesNoQuestionMessage(msg) != DialogResult.Yes)
            {
                return;
            }

            string groupSelection = string.Empty;
            var type = ConnectionRootType.Normal;

            // With a connection selected, the selection afterwards goes to its GroupMain with its
            // root type. If a group is selected, its parent group is chosen instead.
            if (connection != null)
            {
                groupSelection = connection.GroupMain;
                type = ConnectionTypeService.GetConnectionRootType(connection);
            }
            
            if(isGroupSelected)
            {
                groupSelection = ConnectionEngine.FindParentGroup(group);
            }
            
            // Deletion always runs against ConnectionManager.DataSource, unlike BatchEdit, which
            // may use the private source.
            ConnectionManager.DataSource.BeginBatch();

            try
            {
                var totalConnections = conWithChildren.Length;
                int count = 0;

                // The progress total is the number of entries including groups. Closing the window
                // skips the deletes that remain.
                UIService.ShowWaitProgress(MsgResources.Deleting, totalConnections, w =>
                {
                    foreach (var con in conWithChildren)
                    {
                        if(!w.Window.IsVisible)
                            continue;
                        
                        w.UpdateProgress(count++, con.Name);

                        ConnectionManager.DeleteConnection(ConnectionManager.DataSource, con);
                    }
                });
            }
            finally
            {
                ConnectionManager.DataSource.EndBatch();
            }

            Source.SelectGroup(groupSelection, type);
            UIService.FrmMain.RefreshView();
        }

        /// <summary>
        /// Adds one connection after checking add rights on the current group connection. A denied
        /// check shows a warning and stops.
        /// </summary>
        private void DoAddConnection(Business.Connection connection, bool prepareAddConnection = false)
        {
            if (connection == null)
            {
                return;
            }
            
            var result = SecurityManager.CanAdd(Source.CurrentGroupConnection);

            if (!result.Result)
            {
                UIService.ShowWarningMessage(UIService.GetAccessDeniedMessage(result));
                return;
            }
            
            // For these kinds, when the selection can take a child, the user is asked whether to
            // add a sub item. OK adds it under the current connection and returns, None falls
            // through to a normal add, and any other result aborts.
            if (ConnectionDefinitionManager.IsSessionType(connection) || 
                connection.SharedTemplate || 
                ConnectionDefinitionManager.IsDataEntryType(connection) || 
                ConnectionDefinitionManager.IsContactType(connection) || 
                ConnectionDefinitionManager.IsSessionScriptToolType(connection) ||
                ConnectionDefinitionManager.IsDocumentType(connection))
            {
                if (ActionManager.CanAddChild(Source))
                {
                    var dialog = DialogHelper.RunSheetForController(new NewItemTypeSelectionViewController());
                    switch (dialog)
                    {
                        case DialogResult.None:
                            break;
                        
                        case DialogResult.OK:
                            ActionManager.AddSubConnection(Source.CurrentConnection, connection);
                            return;

                        default:
                            return;
                    }
                }
            }

            // PrepareAddConnection runs only when the caller asks, and always before
            // AddConnection.
            if (prepareAddConnection)
            {
                ActionManager.PrepareAddConnection(Source, connection);
            }

            var res = ActionManager.AddConnection(connection, true, true);

            // The list-changed notice is raised only when the add reports success.
            if (res)
            {
                Source.NotifyCurrentConnectionListChanged();
            }
        }

        /// <summary>
        /// Builds a sentence that counts what the selection holds. Sub-connections are summed over
        /// the Children of every entry in the selection, groups included.
        /// </summary>
        private string GetConnectionsContain(bool includeConnections)
        {
            var conWithChildren = Source.CurrentConnectionsWithGroups;

            int subConnections = 0;
            int todos = 0;
            int attachments = 0;
            int privateAttachments = 0;

            // Update number of subsessions
            foreach (var con in conWithChildren)
            {
                subConnections += con.Children.Length;
            }

            var labels = new List<string>();

            // Connection main part
            if (includeConnections)
            {
                // The connection count uses CurrentConnections, without groups. Zero adds no
                // label.
                int cons = Source.CurrentConnections.Length;

                if (cons == 1)
                {
                    labels.Add(UIResources.lblOneConnection);
                }

                if (cons > 1)
                {
                    labels.Add(String.Format(MsgResources.XConnections, cons));
                }
            }

            // Subsession part
            if (subConnections == 1)
            {
                labels.Add(UIResources.lblOneSubConnection);
            }
            if (subConnections > 1)
            {
                labels.Add(String.Format(MsgResources.XSubConnections, subConnections));
            }

            // Todo part
            if (todos == 1)
            {
                labels.Add(UIResources.lblOneOpenedTodo);
            }
            if (todos > 1)
            {
                labels.Add(String.Format(MsgResources.XOpenedTodos, todos));
            }

            // Attachment part
            if (attachments == 1)
            {
                labels.Add(UIResources.lblOneAttachment);
            }
            if (attachments > 1)
            {
                labels.Add(String.Format(MsgResources.XAttachments, attachments));
            }

            // Private attachment part
            if (privateAttachments == 1)
            {
                labels.Add(UIResources.lblOnePrivateAttachment);
            }
            if (privateAttachments > 1)
            {
                labels.Add(String.Format(MsgResources.XPrivateAttachments, privateAttachments));
            }

            // The labels are joined into one sentence. One label gives "A.", two give A,
            // AndWithSpaces, B and a full stop. Three or more put commas between all but the last
            // two, so A, B, C gives "A, B" + AndWithSpaces + "C.".
            if (labels.Count == 0)
            {
                return String.Empty;
            }

            if (labels.Count == 1)
            {
                return labels[0] + ".";
            }

            if (labels.Count == 2)
            {
                return labels[0] + MsgResources.AndWithSpaces + labels[1] + ".";
            }

            // There are at least 3 sub-categories, combine last 2 with "and"

            var msg = labels[0];

            for (int i = 1; i < labels.Count - 1; i++)
            {
                msg += ", " + labels[i];
            }

            msg += MsgResources.AndWithSpaces + labels[labels.Count - 1] + ".";

            return msg;
        }

        /// <summary>
        /// True when at least one item has the DataEntry type.
        /// </summary>
        private static bool HasDataEntrySelected(IEnumerable<Business.Connection> connections)
        {
            return connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.DataEntry) != null;
        }

        /// <summary>
        /// Hides the second of each pair of neighbouring visible separators. The visible list is
        /// taken before any change, so a run Item, Sep, Sep, Sep keeps only the first separator.
        /// Leading and trailing separators are left alone.
        /// </summary>
        private static void EnsureNoDoubleSeparator(IToolStripMenuItem menu)
        {
            var childrenVisible = new List<IToolStripMenuItem>();
            foreach (var child in menu.DropDownItems)
            {
                if (child != null && child.Visible)
                {
                    childrenVisible.Add(child);
                }
            }

            for (int i = 1; i < childrenVisible.Count; i++)
            {
                if (childrenVisible[i] is ToolStripSeparator)
                {
                    if (childrenVisible[i - 1] is ToolStripSeparator)
                    {
                        childrenVisible[i].Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns "s" only for counts above one; zero, one and negative values give an empty
        /// string.
        /// </summary>
        private static string FormatPlurial(int length)
        {
            if (length > 1) return "s";
            return string.Empty;
        }

        /// <summary>
        /// Uses this manager's own tree source when it has one, otherwise the main form's.
        /// </summary>
        private ITreeConnectionSource GetTreeViewOwner()
        {
            if (this.TreeSource != null)
            {
                return this.TreeSource;
            }
            else
            {
                return UIService.FrmMain.TreeSource;
            }
        }

        /// <summary>
        /// Reads the first column of the node and returns null when that value is not a string.
        /// </summary>
        private static string GetText(ITreeListNode sourceNode)
        {
            return sourceNode.GetValue(0) as string;
        }
        
        /// <summary>
        /// True when any connection has a non-empty Host. A null sequence gives false.
        /// </summary>
        private static bool HasHost(IEnumerable<Business.Connection> currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }

            foreach (var c in currentConnections)
            {
                if (!String.IsNullOrEmpty(c.Host))
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// With no stored stamp yet, this always reports a change. Otherwise it builds a fresh
		/// stamp from the given tools and compares it with the stored one using !=.
		/// </summary>
		private bool HasSessionToolChanges(Business.Connection[] sessionTools)
		{
			if (this.sessionToolStamp == null)
			{
				return true;
			}

			return this.sessionToolStamp != ConnectionService.CreateStamp(sessionTools);
		}

        /// <summary>
        /// A root selection is always allowed. Otherwise the required check out must be fulfilled,
        /// and either nothing is checked out by another user or a group is selected. For example, a
        /// group selected while an item is checked out by someone else is allowed once the
        /// requirement is met.
        /// </summary>
        private static bool IsActionAllowedByCheckOut(ConnectionControlStates states)
        {
            if (states.IsRootSelected)
            {
                return true;
            }

            return (!states.ContainsCheckedOutByOtherUser || states.IsGroupSelected) && states.IsRequiredCheckOutFulfilled;
        }

        /// <summary>
        /// Offline, the action is allowed only when the states allow offline use for their engine.
        /// Online, it is always allowed.
        /// </summary>
        private static bool IsActionAllowedInOfflineMode(ConnectionControlStates states)
        {
            if (states.IsAllowOffline(states.Engine) && OfflineManager.IsOffline)
            {
                return true;
            }

            return !OfflineManager.IsOffline;
        }

        /// <summary>
        /// Moves and saves one connection, recording it in movedConnections. A connection already
        /// in that list, or null, is not saved a second time, so repeat calls in one move operation
        /// save it once.
        /// </summary>
        private static void MoveSessionToAnotherGroup(string destination, Business.Connection connection, List<Business.Connection> movedConnections)
        {
            if (connection == null)
            {
                return;
            }

            if (movedConnections.Contains(connection))
            {
                return;
            }

            connection.Group = destination;
            ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.None,
                true);
            movedConnections.Add(connection);
        }
        
        /// <summary>
        /// A null connection or an empty home page URL gives false.
        /// </summary>
        private static bool ServerHomePageAvailable(Business.Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return !String.IsNullOrEmpty(connection.MetaInformation.ServerHomePageUrl);
        }

        /// <summary>
        /// A null connection or an empty remote management URL gives false.
        /// </summary>
        private static bool ServerManagementAvailable(Business.Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return !String.IsNullOrEmpty(connection.MetaInformation.ServerRemoteManagementUrl);
        }

        /// <summary>
        /// Null or empty input fails. The first connection the user may not edit shows its access
        /// message and fails the whole batch, so later connections are not checked.
        /// </summary>
        private static bool ValidateBatchEdit(Business.Connection[] connections)
        {
            if (connections.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var c in connections)
            {
                var result = SecurityManager.CanEdit(c);
                if (!result.Result)
                {
                    UIService.ShowWarningMessage(UIService.GetAccessDeniedMessage(result));
                    return false;
                }
            }

            return true;
        }
    }
}
