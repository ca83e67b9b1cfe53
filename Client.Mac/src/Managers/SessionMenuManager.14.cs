/*
 * Handles session-menu actions for connections: detaching terminal consoles into their own window,
 * finishing a delayed connection launch when a timer fires, deleting entries, shortcuts and to-do
 * items after asking the user, attaching a connection file to an entry, saving the current data
 * source, and applying batch edits. Most actions first check their input and may ask the user
 * through DialogHelper alerts. They then hand the real change to ConnectionManager or a data
 * source and call RefreshView(false) on the main window's source so the tree shows the result. The
 * batch methods walk a connection list, and only DeleteConnectionBatchEdit reports progress.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Core;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Tasks;
using Daldevel.RemoteDesktopManager.TaskWindows;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System.Linq;
using System.Threading;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tasks.UserViews.File;
using Daldevel.RemoteDesktopManager.TaskWindows.UserViews.Folder;
using Daldevel.RemoteDesktopManager.Utils.Mac;
using Daldevel.Utils.Mac;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Returns true only for terminal-style types (SSH shell, Telnet, Mosh, Serial, terminal
        /// service protocol) that either already have a detached console entry or have an embedded
        /// terminal. In both cases every embedded tab is detached from Macterm before
        /// OpenDetachedConsole runs. Any other type, or a terminal connection with neither, returns
        /// false and changes nothing.
        /// </summary>
        public bool ShowConsoleDetached(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.SSHShell || connection.ConnectionType == ConnectionType.Telnet || connection.ConnectionType == ConnectionType.Mosh || connection.ConnectionType == ConnectionType.Serial || connection.ConnectionType == ConnectionType.ProtocolTerminalService)
            {
                // This branch is taken when Terminal's detached list holds an item whose
                // Connection matches this one under ==, even if Macterm is also set.
                if (Terminal.Instance.DetachedConnections.Any(item => item.Connection == connection))
                {
                    foreach (TabViewItemFixed tabItem in connection.Macterm.AllEmbeddedTab)
                    {
                        connection.Macterm.DetachEmbeddedTab(tabItem);
                    }
                    TerminalDetachedConsoleViewController detachedConsoleController = Terminal.Instance.OpenDetachedConsole(connection);

                    Console.WriteLine(connection.DetachedWindow);

                    return true;
                }
                else if (connection.Macterm != null)
                {
                    foreach (TabViewItemFixed tabItem in connection.Macterm.AllEmbeddedTab)
                    {
                        connection.Macterm.DetachEmbeddedTab(tabItem);
                    }
                    TerminalDetachedConsoleViewController detachedConsoleController = Terminal.Instance.OpenDetachedConsole(connection);

                    Console.WriteLine(connection.DetachedWindow);

                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Closes the detached console through Terminal first, then closes every embedded tab. A
        /// null Macterm skips only the second step.
        /// </summary>
        public void CloseAllDetachedTerminalConsole(Connection connection)
        {
            Terminal.Instance.CloseDetachedConsole(connection);
            connection.Macterm?.CloseAllEmbeddedTab();
        }

        /// <summary>
        /// Runs when a TimeOutTimer elapses and opens a connection whose serialized form is carried
        /// in the timer's Tag as a JSON string. The timer is stopped first so it does not fire
        /// again. The rest is posted to the main thread because System.Timers events arrive on a
        /// pool thread and this work touches the UI.
        /// </summary>
        public void ComponentTimeOutTimer_EventHandler(object sender, ElapsedEventArgs e)
        {
            (sender as TimeOutTimer)?.Stop();

            Terminal.Instance.InvokeOnMainThread(delegate
            {
                // A new Connection is built from the deserialized one through the constructor that
                // takes a Connection, and IsSharee is cleared on it.
                Connection connection = new Connection(Newtonsoft.Json.JsonConvert.DeserializeObject<Connection>(((sender as TimeOutTimer).Tag as string)))
                {
                    IsSharee = false
                };
                // If CheckConfig fails nothing else happens. Otherwise the entry is stamped with
                // the current UTC time, marked open and saved as last opened, and
                // AssistantionConfig is cleared.
                if (connection.CheckConfig())
                {
                    connection.LastUsedUtc = DateTime.UtcNow;

                    connection.IsOpen = true;
                    connection.SaveLastOpen();
                    connection.AssistantionConfig = null;
                    // With a callback, the entry is shown in the main tab unless it came from the
                    // command line. The callback's Value is invoked only when IsValueCreated is
                    // already true, so a value not yet created is never built here. This path does
                    // not refresh the view.
                    if (connection.CallBack != null)
                    {
                        if (!connection.FromCommandLine)
                        {
                            MainTab.LunchConnection(connection);
                        }

                        if (connection.CallBack.IsValueCreated)
                        {
                            connection.CallBack.Value();
                        }
                    }
                    else
                    {
                        // Without a callback, shortcut launches always go to the main tab. Other
                        // launches go there only while the terminal is in the main tab and the
                        // entry is not hidden from the tree view. The view is refreshed in every
                        // case.
                        if (connection.FromShortcut)
                        {
                            MainTab.LunchConnection(connection);
                        }
                        else if (Terminal.Instance.IsInMainTab && !connection.DoNotDisplayInTreeView)
                        {
                            MainTab.LunchConnection(connection);
                        }

                        Source.RefreshView(false);
                    }
                }
            });
        }

        #region Delete connection

        /// <summary>
        /// Deletes one entry after confirmation. It returns at once when the data source has an
        /// open session, is read-only, has an invalid cache, or the connection is null.
        /// </summary>
        public static void DeleteConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (dataSource.IsSessionOpen || dataSource.IsReadOnly || !dataSource.IsCacheValid || connection == null)
            {
                return;
            }

            // An entry in more than one group gets a three-button alert that names the group
            // count, for example 3. Cancel stops. No removes only the shortcut and returns. Any
            // other answer falls through to the full delete below.
            if (connection.Groups.Length > 1)
            {
                string msg = string.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, connection.Name, connection.Groups.Length);
                var answer = DialogHelper.RunAlert(NSAlertStyle.Informational, msg, SharedResources.Cancel, CoreResources.DeleteSelection, SharedResources.DeleteAllEntries);
                if (answer == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
                else if (answer == System.Windows.Forms.DialogResult.No)
                {
                    ConnectionManager.DeleteConnectionShortcut(dataSource, connection);
                    return;
                }
            }
            else
            {
                // A single-group entry gets a yes/no confirmation, and false means the user
                // declined.
                var answer = DialogHelper.DesktopMessageBox(CoreResources.DeleteConnection, SharedResources.Delete, NSAlertStyle.Critical, NSAlertButtonStyle.Yes, NSAlertButtonStyle.No);

                if (!answer)
                {
                    return;
                }
            }

            // An open entry is closed before it is deleted.
            if (connection.IsOpen)
            {
                ConnectionManager.Close(connection);
            }

            // When the parent is a SecretPasswordEntry, that parent is saved as a private vault
            // entry through its own data source before the delete.
            if (connection.Parent is SecretPasswordEntry)
            {
                var tmp = ((SecretPasswordEntry)connection.Parent);
                SecurityManager.SavePrivateVaultEntry(tmp.DataSource, tmp);
            }

            // The view refreshes only when ConnectionManager reports that the delete succeeded.
            if (ConnectionManager.DeleteConnection(dataSource, connection, ConnectionDataSourceDestination.Default))
            {
                MainAppDelegate.SharedWindow.Source.RefreshView(false);
            }
        }

        /// <summary>
        /// Deletes several entries against ConnectionManager.DataSource rather than a source from
        /// the caller, and asks for no general confirmation. A null sequence does nothing. The
        /// delete call sits left of || so it always runs, and refresh becomes true if any delete
        /// succeeded, giving one refresh at the end.
        /// </summary>
        public static void DeleteConnections(IEnumerable<Connection> connections)
        {
            if (connections == null)
            {
                return;
            }
            bool refresh = false;

            foreach (var connection in connections)
            {
                // A child whose parent is a top-level entry in a different folder is treated as a
                // shortcut. Answer No deletes the whole entry, Yes removes only the shortcut, and
                // any other answer skips it.
                if ((connection.Parent != null && connection.Parent.IsTopParent() && connection.Parent.Folder != connection.Folder))
                {
                    // Path and Name are joined with a backslash for the message. For example, Path
                    // Servers and Name Web show as Servers\Web.
                    string msg = string.Format(MsgResources.TheEntryXHasShortcutsInsideAnotherGroupDoYouWantToRemoveTheShortcutOrTheFullEntry, connection.Path + "\\" + connection.Name);

                    var result = DialogHelper.RunAlert(NSAlertStyle.Critical, msg, CoreResources.DeleteShortcut, CoreResources.DeleteEntry, SharedResources.Cancel);

                    if (result == System.Windows.Forms.DialogResult.No)
                    {
                        refresh = ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default) || refresh;
                    }

                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        refresh = ConnectionManager.DeleteConnectionShortcut(ConnectionManager.DataSource, connection) || refresh;
                    }
                }
                else
                {
                    refresh = ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default) || refresh;
                }

            }
            if (refresh)
            {
                MainAppDelegate.SharedWindow.Source.RefreshView(false);
            }
        }

        #endregion

        /// <summary>
        /// Runs as a progress task over the array and reports the count after each entry it
        /// handles. Entries that SecurityManager.CanDelete refuses are skipped with continue and do
        /// not advance the count. For example, with 5 entries and 1 refused, the last value
        /// reported is 4.
        /// </summary>
        public static void DeleteConnectionBatchEdit(Core.IProgressWaitable iProgressWaitable, Connection[] connections)
        {
            Thread.Sleep(500);

            int count = 0;
            foreach (Connection connection in connections)
            {
                CanSaveResult canSave = SecurityManager.CanDelete(connection);
                if (!canSave.Result)
                {
                    continue;
                }

                // A child entry is removed from its parent and the parent is saved, so a child
                // never goes through DeleteConnection.
                if (connection.Parent != null)
                {
                    Connection parent = connection.Parent;
                    parent.RemoveChild(connection);
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, parent, null, ConnectionDataSourceDestination.Default, true);
                }
                else if (connection.Groups.Length > 1)
                {
                    // Multi-group entries get the same three-way alert as DeleteConnection, shown
                    // from inside the batch task for each such entry.
                    string msg = string.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, connection.Name, connection.Groups.Length);
                    var answer = DialogHelper.RunAlert(NSAlertStyle.Informational, msg, SharedResources.Cancel, CoreResources.DeleteSelection, SharedResources.DeleteAllEntries);
                    // Here No means removing only the shortcut and Cancel deletes nothing, but
                    // progress still advances. Any other answer means a full delete.
                    if (answer != System.Windows.Forms.DialogResult.Cancel && answer != System.Windows.Forms.DialogResult.No)
                    {
                        var status = ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default);
                    }
                    if (answer == System.Windows.Forms.DialogResult.No)
                    {
                        var status = ConnectionManager.DeleteConnectionShortcut(ConnectionManager.DataSource, connection);
                    }
                }
                else
                {
                    ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default);
                }
                // count is incremented before the call, so the first handled entry reports 1.
                iProgressWaitable.SetProgress(++count);
            }
        }

        #region delete todo

        /// <summary>
        /// Deletes a to-do only if the main window's data source still lists it. For a to-do tied
        /// to a connection, any open to-do view for that connection is closed, both among the
        /// container views and among the top window's embedded tabs.
        /// </summary>
        public static void DeleteTodo(TodoEntity todo)
        {
            bool isFound = MainAppDelegate.SharedWindow.Source.DataSource.GetItems<TodoEntity>().Contains(todo);
            if (isFound)
            {
                if (todo.ConnectionID != null)
                {
                    IFormConnectionContainer showControler = MainAppDelegate.GetAllContainerView().FirstOrDefault(containerView => containerView.EmbeddedView is EmbeddedTodoViewController && containerView.EmbeddedView.Connection != null && containerView.EmbeddedView.Connection.ID == todo.ConnectionID);
                    if (showControler != null)
                    {
                        showControler.CloseFunction();
                    }

                    var containerController = ConnectionManager.TopWindowManager.GetAllEmbeddedContainerView().FirstOrDefault(containerView => containerView.EmbeddedView is EmbeddedTodoViewController && containerView.EmbeddedView.Connection != null && containerView.EmbeddedView.Connection.ID == todo.ConnectionID);
                    if (containerController != null)
                    {
                        ConnectionManager.TopWindowManager.CloseEmbeddedTab(containerController);
                    }

                    // List items for that connection whose default display state is not Embedded
                    // have their assistance display switched to External.
                    foreach (ListViewItem listViewItem in MainAppDelegate.SharedWindow.Source.ItemList)
                    {
                        if (listViewItem.Connection?.ID == todo.ConnectionID && listViewItem.Connection?.DefaultDisplayState != DisplayState.Embedded)
                        {
                            listViewItem.Connection.AssistanceDisplayState = DisplayState.External;
                        }
                    }
                }

                // The row is deleted and saved with ClearAfterUpdate, and only then is the view
                // refreshed.
                todo.DataSource.DeleteRow(todo);
                todo.DataSource.SaveChanges(DataSourceUpdateMode.ClearAfterUpdate);
                MainAppDelegate.SharedWindow.Source.RefreshView(false);
            }
        }

        #endregion

        /// <summary>
        /// Handles only terminal service protocol entries. The console-session flag is set and
        /// dependencies are loaded from the core data source before TryConnectToConnection, so both
        /// are in place when the connect attempt starts.
        /// </summary>
        public static void ConnectToTerminalServiceWithConsoleMode(Connection aConnection)
        {
            if (aConnection == null || aConnection.ConnectionType != ConnectionType.ProtocolTerminalService) {
                return;
            }
            aConnection.PTSUseConsoleSession = true;
            aConnection.LoadDependencies(Core.DataSource.DataSource);
            ConnectionManager.TryConnectToConnection(aConnection);
        }

        /// <summary>
        /// A meta-connection is not opened. Its ID becomes the tree's root path instead. Every
        /// other type connects through ConnectionsModel. item.Connection must be non-null.
        /// </summary>
        public static void ConnectToConnectionListItem(ConnectionListItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.Connection.ConnectionType == ConnectionType.MetaConnection)
            {

                MainAppDelegate.SharedWindow.Source.SetRootPath(item.Connection.ID);

            }
            else
            {

                ConnectionsModel.ConnectToConnection(item.Connection);
            }

        }

        /// <summary>
        /// Lets the user pick a connection file and attaches the first chosen path to
        /// currentConnection through UpdateDocument. The panel opens in the active group's folder
        /// when one is known. Playlist mode allows the same extensions plus the playlist file type.
        /// </summary>
        public static void OpenConnectionFile(bool isPlaylist, Connection currentConnection, ConnectionManager connectionManager)
        {
            if (currentConnection == null)
            {
                return;
            }
            var openFile = new NSOpenPanel();

            openFile.CanChooseDirectories = false;
            openFile.CanChooseFiles = true;
            openFile.ResolvesAliases = true;
            string currentFolder = GetCurrentFolder();

            if (!string.IsNullOrEmpty(currentFolder))
            {
                openFile.DirectoryUrl = NSUrl.FromFilename(currentFolder);
            }

            if (isPlaylist)
            {
                openFile.AllowedFileTypes = new[] { ConnectionConstants.GetTextExtensionName(TextConnectionType.RDM), ConnectionConstants.GetTextExtensionName(TextConnectionType.RDP), ConnectionConstants.GetTextExtensionName(TextConnectionType.RDP_File), ConnectionConstants.GetTextExtensionName(TextConnectionType.Playlist_File), ConnectionConstants.GetTextExtensionName(TextConnectionType.ICA), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File2), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File3), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice2), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice3), ConnectionConstants.GetTextExtensionName(TextConnectionType.Anydesk), ConnectionConstants.GetTextExtensionName(TextConnectionType.VV), ConnectionConstants.GetTextExtensionName(TextConnectionType.VMware) };
            }
            else
            {
                openFile.AllowedFileTypes = new[] { ConnectionConstants.GetTextExtensionName(TextConnectionType.RDM), ConnectionConstants.GetTextExtensionName(TextConnectionType.RDP), ConnectionConstants.GetTextExtensionName(TextConnectionType.RDP_File), ConnectionConstants.GetTextExtensionName(TextConnectionType.ICA), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File2), ConnectionConstants.GetTextExtensionName(TextConnectionType.VNC_File3), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice2), ConnectionConstants.GetTextExtensionName(TextConnectionType.Spice3), ConnectionConstants.GetTextExtensionName(TextConnectionType.Anydesk), ConnectionConstants.GetTextExtensionName(TextConnectionType.VV), ConnectionConstants.GetTextExtensionName(TextConnectionType.VMware) };
            }
            // RunModal returns 1 when the user confirms, and any other result leaves everything
            // unchanged. Only fileNames[0] is used, even if several paths come back.
            if (openFile.RunModal() == 1)
            {
                string[] fileNames = openFile.Urls.Select(z => z.Path).ToArray();

                if (fileNames.Length == 0)
                {
                    return;
                }

                ConnectionManager.UpdateDocument(currentConnection, fileNames[0]);

                MainAppDelegate.SharedWindow.Source.RefreshView(false);
            }
        }

        /// <summary>
        /// Returns the active group's folder, or an empty string if reading the chain throws, for
        /// example when ActiveGroup is null. The caller treats an empty string as having no
        /// starting directory.
        /// </summary>
        private static string GetCurrentFolder()
        {
            try
            {
                return MainAppDelegate.SharedWindow.Source.ActiveGroup.Folder;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Saves the data source behind the current-session menu item. It stops when there is no
        /// such item. If the local master password check fails, it shows an error and does not
        /// save. The success message appears only when UpdateDataSource returns true.
        /// </summary>
        public void SaveCurrentSession()
        {
            var dataSource = MainAppDelegate.SharedWindow.Controller.Menu.GetMenuItemFromContext(DataSourceMenuItemContext.CurrentSession);

            if (dataSource == null)
            {
                return;
            }

            //Manage local passkey
            if (!SecurityManager.ValidateLocalMasterPassword())
            {
                DialogHelper.ShowError(MsgResources.AboutToSaveButNoPassKey + Environment.NewLine + MsgResources.GoToPreferenceOrDisableEncryptionOfPasswordsAndPassphrases);
                return;
            }

            var output = ConnectionManager.UpdateDataSource(dataSource.DataSource);

            if (output)
            {
                DialogHelper.ShowMessage(MsgResources.DataSourceSaved);
            }
        }

        /// <summary>
        /// Sets each selected connection's Host to the new name, then writes the earlier HostPort
        /// back only when it was positive. For example, a port of 3389 is restored, while 0 is not
        /// written back. The method itself makes no save call.
        /// </summary>
        public static void BatchEditChangeAllHostNameAtOnce(IProgressWaitable progressWaitable, BatchEditChangeHostNameViewController controller)
        {
            foreach (var connection in controller.connections)
            {
                var old = connection.HostPort;

                connection.Host = controller.HostName;

                if (old > 0)
                {
                    connection.HostPort = old;
                }
            }
        }

        /// <summary>
        /// Applies the new user name, password and domain to each connection, then copies the
        /// credential link settings. Data entries keep these settings on DataEntry rather than on
        /// the connection itself.
        /// </summary>
        public static void BatchEditChangeAllCredentialsUserNameAtOnce(IProgressWaitable progressWaitable, BatchEditChangeCredentialViewController controller)
        {
            foreach (Connection connection in controller.connections)
            {
                var result = connection.SetCredentials(controller.UserName, controller.Password, controller.Domain);

                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    connection.DataEntry.CredentialConnectionID = controller.CredentialConnectionID;
                    connection.DataEntry.CredentialConnectionGroup = controller.CredentialConnectionGroup;
                    connection.DataEntry.CredentialDynamicValue = controller.CredentialDynamicValue;
                    connection.DataEntry.CredentialDynamicDescription = controller.CredentialDynamicDescription;
                    connection.DataEntry.PrivateVaultSearchString = controller.CredentialPrivateVaultSearchString;
                    // In this branch the ID written to DataEntry is replaced with the dynamic
                    // connection ID when the connection's CredentialDynamicValue is non-empty.
                    if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                    {
                        connection.DataEntry.CredentialConnectionID = controller.CredentialDynamicConnectionID;
                    }
                }
                else
                {
                    connection.CredentialConnectionID = controller.CredentialConnectionID;
                    connection.CredentialConnectionGroup = controller.CredentialConnectionGroup;
                    connection.CredentialDynamicValue = controller.CredentialDynamicValue;
                    connection.CredentialDynamicDescription = controller.CredentialDynamicDescription;
                    connection.CredentialPrivateVaultSearchString = controller.CredentialPrivateVaultSearchString;
                    // The dynamic connection ID overwrites the ID copied just above, so these
                    // assignments must stay in this order.
                    if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                    {
                        connection.CredentialConnectionID = controller.CredentialDynamicConnectionID;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every connection in the controller's list the chosen security group. The method
        /// itself makes no save call.
        /// </summary>
        public static void BatchEditChangeAllSecurityGroupAtOnce(IProgressWaitable progressWaitable, BatchEditSecurityGroupViewController controller)
        {
            foreach (var aConnection in controller.connections)
            {
                aConnection.SecurityGroup = controller.SecurityGroup;
            }
        }
    }
}
