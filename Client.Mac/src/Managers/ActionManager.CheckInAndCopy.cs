/*
 * Implements the user actions for checking connections in and out, changing an XML data source's
 * master key, cloning entries, closing all sessions and copying credential fields to the
 * clipboard, all as static methods of the partial ActionManager. Most methods start with guard
 * checks (null input, permissions, whether check-out or the connection type is supported) and
 * return quietly when one fails. Check-in and check-out always act on the parent when given a
 * sub-connection, write through DataSourceService or ConnectionManager state, log the change, then
 * refresh the connection states, the offline toolbar icon and the connection view. The copy
 * methods choose a direct or an inherited credential helper based on the connection type.
 */
using System;
using System.Security;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using Daldevel.Utils;
using Client;
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;
using Core.Logging;
using Daldevel;
using Core.Graphics;
using System.Threading;
using Frameworks;
using Daldevel.Net.Wayk.Native;
using Core.Desktop;
using System.Linq.Expressions;
using Security;
using Daldevel.Desktop.Wayk.GUI.iOS;
using Daldevel.RemoteDesktopManager.Business.Role;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Services.HostServices;
using Daldevel.RemoteDesktopManager.ActionManagers;
using Daldevel.RemoteDesktopManager.Business.ConnectionTypes;
using Daldevel.Proxy;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.DaldevelOnlineDrive;
using Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebSecretServer;
using Tidy;
using Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebDelineaSecretServerOAuth.ViewController;
using Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebSecretServerOAuth.ViewController;
using Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.DaldevelServer.V3.ViewController;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.ViewModels;
using Diagnostics = System.Diagnostics;
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Changes the master key of the current data source when it is a
        /// BaseXmlConnectionDataSource, and returns false for any other data source type or when
        /// the user cancels the sheet.
        /// </summary>
        public static bool ChangeMasterKey()
        {
            BaseXmlConnectionDataSource baseXmlDs = ConnectionManager.DataSource as BaseXmlConnectionDataSource;
            if (baseXmlDs == null) return false;

            var viewController = new XmlDataSourceChangeMasterKeyViewController();

            // Any result other than Cancel is treated as confirmation.
            if (DialogHelper.RunSheetForController(viewController) != DialogResult.Cancel)
            {
                // The previous key is kept in OldMasterKey only while SaveConnection(null) runs
                // and is cleared right after it, so the save is the one step that sees both the
                // old and the new key.
                baseXmlDs.OldMasterKey = baseXmlDs.MasterKey;

                baseXmlDs.MasterKey = viewController.MasterKey.ToSecureString();

                // When the user is not prompted for the master key password, the new key is also
                // stored as a plain string in MasterKeyPassword.
                if (!baseXmlDs.PromptForMasterKeyPassword)
                {
                    baseXmlDs.MasterKeyPassword = baseXmlDs.MasterKey.FromSecureString();
                }

                baseXmlDs.SaveConnection(null);

                baseXmlDs.OldMasterKey = null;

                // Options are saved and control states refreshed only after the data source has
                // been saved with the new key.
                OptionManager.SaveOptions(false);

                Program.MainForm.SetControlStates();

                return true;
            }

            return false;
        }

        /// <summary>
        /// With redirect set, opens the download page tagged with the update-check campaign and
        /// ignores any exception from opening it; otherwise starts the asynchronous update check
        /// instead.
        /// </summary>
        public static void CheckForUpdate(bool redirect)
        {
            if (redirect)
            {
                try
                {
                    TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload, TrackingManager.CampaignCheckUpdate);
                }
                catch { }
            }
            else
            {
                UpdateService.CheckForUpdateAsync(false, false);
            }
        }

        /// <summary>
        /// Checks in every selected connection of the source that qualifies, and refreshes the UI
        /// only when at least one check-in took place.
        /// </summary>
        public static void CheckIn(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported())
            {
                return;
            }

            bool check = false;

            // With an empty selection the loop is skipped, check stays false, and nothing is
            // refreshed.
            if (source.CurrentConnections.Length != 0)
            {
                foreach (Connection connection in source.CurrentConnections)
                {
                    // Given the parentheses, a connection qualifies when the current user checked
                    // it out, or when the user has the DataSourceAdmin right and exactly one
                    // connection is selected; with two selected connections an admin can only
                    // check in their own check-outs.
                    if (!(ConnectionStateManager.IsCheckOutFromCurrentUser(connection) || (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.DataSourceAdmin)) && source.CurrentConnections.Length == 1))
                    {
                        continue;
                    }

                    Connection connectionToCheckIn = connection;
                    if (connection.IsChild)
                    {
                        // Must check-in the parent
                        connectionToCheckIn = connection.Parent;
                    }

                    // Check-in goes through DataSourceService.DataSource.State, keyed by the
                    // parent ID when the selected item is a sub-connection.
                    bool b = DataSourceService.DataSource.State.CheckIn(connectionToCheckIn.ID);

                    LogManager.LogConnectionCheckedIn(connectionToCheckIn, connectionToCheckIn.EngineOrDefault());
                    check = true;
                }
            }

            if (check)
            {
                ConnectionStateManager.RefreshConnectionStates();
                Program.MainForm.RefreshOfflineToolBarIcon();
                Program.ConnectionView.Refresh();
            }
        }

        /// <summary>
        /// Checks in one connection, or its parent when it is a sub-connection; unlike the source
        /// overload, the override here is SecurityManager.IsAdministrator rather than the
        /// DataSourceAdmin role right.
        /// </summary>
        public static void CheckIn(Connection connection, bool isAutomaticCheckIn)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported())
            {
                return;
            }

            bool check = true;
            // Must check-in the parent
            if (connection.IsChild) connection = connection.Parent;

            // An automatic check-in is skipped while the parent itself or any of its
            // sub-connections is still open; a manual call (isAutomaticCheckIn false) leaves check
            // true.
            if (isAutomaticCheckIn)
            {
                bool hasOpenedSubConnection = OpenedConnectionManager.HasOpenedSubConnection(connection);
                bool isOpened = OpenedConnectionManager.IsOpened(connection);

                check = !hasOpenedSubConnection && !isOpened;
            }

            bool isCheckedIn = false;

            if ((ConnectionStateManager.IsCheckOutFromCurrentUser(connection) || SecurityManager.IsAdministrator) && check)
            {
                DataSourceService.DataSource.State.CheckIn(connection.ID);
                LogManager.LogConnectionCheckedIn(connection, connection.EngineOrDefault());
                isCheckedIn = true;
            }

            // The UI is refreshed only when the state call was made.
            if (isCheckedIn)
            {
                ConnectionStateManager.RefreshConnectionStates();
                Program.MainForm.RefreshOfflineToolBarIcon();
                Program.ConnectionView.Refresh();
            }
        }

        //Check-in automatically
        public static void CheckInAutomaticallyOnClose(Connection connection)
        {
            // Handles the check-ins that closing a connection can trigger: first the connection's
            // own (parent) check-out, then the check-out of the credential entry it inherits from.
            if (connection == null)
            {
                return;
            }

            //Last sub-connection check-in
            Connection parentConnection = connection;
            // State entries are keyed by the parent ID, so the lookup below uses the parent even
            // though the automatic-check-out test uses the connection as passed.
            if (parentConnection.IsChild)
            {
                parentConnection = parentConnection.Parent;
            }

            if (ConnectionStateManager.ConnectionStateInformations != null)
            {
                // The test passes when any state entry exists for the parent ID, whatever its
                // CheckedOut value is; the Select does not filter.
                if (ConnectionStateManager.ConnectionStateInformations.Where(c => c.ConnectionID == parentConnection.ID).Select(c => c.CheckedOut).ToArray().Length > 0)
                {
                    //Check out should be check in
                    if (ConnectionStateManager.IsAutomaticCheckOut(connection))
                    {
                        //do not check-in if it's another datasource!
                        if (DataSourceService.DataSource.ID == connection.DataSourceID)
                        {
                            // The automatic overload still refuses the check-in while the parent
                            // or any of its sub-connections remains open.
                            CheckIn(connection, true);
                        }
                    }
                }
            }
            //Check connecction credential type!
            Connection credentialConnection = CredentialTypeManager.GetInheritedCredentialConnection(connection);
            // Connections with no inherited credential entry stop here.
            if (credentialConnection != null)
            {
                //Major managing use case == credential check out + multiple termianl service connection
                if (ConnectionStateManager.IsAutomaticCheckOut(credentialConnection))
                {
                    //do not check-in if it's another datasource!
                    if (DataSourceService.DataSource.ID == credentialConnection.DataSourceID)
                    {
                        // Starts true and is cleared when another open connection still relies on
                        // the same credential entry.
                        bool needToCheckIn = true;

                        //Make sure all inherit connection are closed!
                        foreach (var item in OpenedConnectionManager.OpenedConnections)
                        {
                            // Each open session is resolved to its connection in the current
                            // engine; sessions that cannot be found are ignored.
                            var connectionItem = EngineCurrencyManager.DataSourceEngine.FindConnection(item.ConnectionID, null);

                            if (connectionItem != null)
                            {
                                var credentialConnectionItem = CredentialTypeManager.GetInheritedCredentialConnection(connectionItem);

                                if (credentialConnectionItem != null)
                                {
                                    if (credentialConnectionItem == credentialConnection)
                                    {
                                        // The closing connection may still be listed as open, so
                                        // its own ID is excluded. Example: sessions A and B both
                                        // inherit credential C; closing A while B is open finds B
                                        // resolving to C with a different ID, so C stays checked
                                        // out until B closes too.
                                        if (item.ConnectionID != connection.ID)
                                        {
                                            needToCheckIn = false;
                                        }
                                    }
                                }
                            }
                        }

                        if (needToCheckIn)
                        {
                            // The check-out owner or an administrator is required before the
                            // credential entry is checked in; CheckIn then applies its own
                            // open-connection test to the credential entry.
                            if (ConnectionStateManager.IsCheckOutFromCurrentUser(credentialConnection) || SecurityManager.IsAdministrator)
                            {
                                CheckIn(credentialConnection, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks out every selected connection the user can view, asking once for a comment and
        /// timeout that are then shared by all of them.
        /// </summary>
        public static void CheckOut(IConnectionSource source)
        {
            //Nothing to do if no data source
            if (source == null)
            {
                return;
            }

            //Do nothing if not supported
            if (!ConnectionStateManager.IsSupported())
            {
                return;
            }

            var connections = source.CurrentConnections;
            var currentConnection = source.CurrentConnection;

            List<Connection> connectionsView = new List<Connection>();

            foreach (var connection in source.CurrentConnections)
            {
                // The second CanView argument is true only when a root connection exists and the
                // user can view it.
                if (SecurityRoleManager.CanView(connection, RootConnectionManager.HasRootConnection && SecurityRoleManager.CanView(RootConnectionManager.RootConnection, true) ? true : false))
                {
                    connectionsView.Add(connection);
                }
            }


            // When no selected connection is viewable, the block is skipped but the refresh calls
            // at the end still run.
            if (connectionsView.Count > 0)
            {
                List<Connection> cstView = connectionsView.Where(c => c.IsChild).ToList();
                //Check if child connection
                if (cstView.Count > 0)
                {
                    // One sub-connection in the selection is enough to show the warning, and
                    // answering anything but Yes cancels the whole check-out with no refresh.
                    if (MessageBoxService.Show(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                //Check if any connection require

                bool commentRequired = false;
                // The prompt is needed as soon as one connection requires a comment, so the scan
                // stops at the first match.
                foreach (var item in connectionsView)
                {
                    if (ConnectionStateManager.IsCheckOutCommentRequired(item, item.EngineOrDefault()))
                    {
                        commentRequired = true;
                        break;
                    }
                }

                DateTime? timeout = null;
                string comment = string.Empty;

                if (commentRequired)
                {
                    // The prompt is built for the source's current connection only, even when
                    // several are selected; if that connection cannot be viewed, a message is
                    // shown and the check-out continues with an empty comment and no timeout.
                    if (SecurityRoleManager.CanView(currentConnection, RootConnectionManager.HasRootConnection && SecurityRoleManager.CanView(RootConnectionManager.RootConnection, true) ? true : false))
                    {
                        var promptView = new PromptCheckOutSettingsViewController(currentConnection);
                        // Closing the prompt with anything but OK cancels every check-out.
                        if (promptView.ShowDialog(null) != DialogResult.OK)
                        {
                            return;
                        }

                        // The timeout is in minutes and turned into an absolute UTC time; for
                        // example 30 gives now plus 30 minutes, while 0 or less leaves timeout
                        // null.
                        if (promptView.Timeout > 0)
                        {
                            timeout = DateTime.UtcNow.AddMinutes(promptView.Timeout);
                        }

                        comment = promptView.Comment;
                    }
                    else
                    {
                        MessageBoxService.Show(MsgResources.YouDontHaveTheRightInUserSecurity);
                    }
                    
                }

                //Check-out each connection
                foreach (Connection connection in connectionsView)
                {
                    Connection conToCheckOut = connection;

                    // Sub-connections are replaced by their parent, so two children of one parent
                    // lead to the same parent being tested twice; the existing-check-out test
                    // below skips the second.
                    if (connection.IsChild)
                    {
                        // Must check-out the parent
                        conToCheckOut = connection.Parent;
                    }

                    if (ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(conToCheckOut))
                    {
                        if (!ConnectionStateManager.IsNotSupportedCheckOut(conToCheckOut, conToCheckOut.EngineOrDefault()))
                        {
                            // A parent that already has a check-out entry is left untouched and is
                            // not logged again.
                            if (ConnectionManager.DataSource.State.GetCheckOut(conToCheckOut.ID.ToString(), true) != null)
                            {
                                continue;
                            }
                            bool b = ConnectionManager.DataSource.State.CheckOut(conToCheckOut, comment, timeout);

                            LogManager.LogConnectionCheckedOut(conToCheckOut, comment, timeout, conToCheckOut.EngineOrDefault());

                            // Only a single-connection check-out adds the entry to
                            // SELROVIAConnectionManager.
                            if (connectionsView.Count == 1)
                            {
                                SELROVIAConnectionManager.Add(conToCheckOut);
                            }
                        }
                    }
                }
            }

            ConnectionStateManager.RefreshConnectionStates();
            Program.MainForm.RefreshOfflineToolBarIcon();
            Program.ConnectionView.Refresh();
        }

        /// <summary>
        /// Checks out one connection, or its parent for a sub-connection, prompting for a comment
        /// only when none is on record yet.
        /// </summary>
        public static void CheckOut(Connection connection)
        {
            if (connection == null)
            {
                return;
            }                      

            // The second CanView argument is true only when a root connection exists and is itself
            // viewable.
            if (!SecurityRoleManager.CanView(connection, RootConnectionManager.HasRootConnection && SecurityRoleManager.CanView(RootConnectionManager.RootConnection, true) ? true : false))
            {
              //Cannot see the connection, cannot check out it!
                return;
            }                

            //Do nothing if not supported
            if (!ConnectionStateManager.IsSupported())
            {
                return;
            }

            if (!ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connection) || ConnectionStateManager.IsNotSupportedCheckOut(connection, connection.EngineOrDefault()))
            {
                return;
            }


            // Declining the sub-connection warning throws UserCancelConnectionException instead of
            // returning, so callers see the cancellation rather than a silent no-op.
            if (connection.IsChild)
            {
                // Must check-out the parent
                if (MessageBoxService.Show(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    throw new UserCancelConnectionException();
                }
                connection = connection.Parent;
            }

            // When a check-out already exists, the prompt is skipped and CheckOut is still called
            // below with an empty comment and no timeout.
            ConnectionStateInformationDetail checkOut = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString(), true);

            string comment = string.Empty;
            DateTime? timeout = null;

            if (checkOut == null)
            {
                if (ConnectionStateManager.IsCheckOutCommentRequired(connection, connection.EngineOrDefault()))
                {
                    var promptView = new PromptCheckOutSettingsViewController(connection);
                    if (promptView.ShowDialog(null) != DialogResult.OK)
                    {
                        // Cancelling the comment prompt is an error only when check-out is
                        // required for this connection; otherwise the method returns without
                        // checking out.
                        if (ConnectionStateManager.IsCheckOutRequired(connection, connection.EngineOrDefault()))
                        {
                            throw new UserCancelConnectionException();
                        }
                        return;
                    }

                    // Minutes become an absolute UTC time, for example 15 gives now plus 15
                    // minutes; 0 keeps timeout null.
                    if (promptView.Timeout > 0)
                    {
                        timeout = DateTime.UtcNow.AddMinutes(promptView.Timeout);
                    }

                    comment = promptView.Comment;
                }
            }

            bool b = ConnectionManager.DataSource.State.CheckOut(connection, comment, timeout);

            LogManager.LogConnectionCheckedOut(connection, comment, timeout, connection.EngineOrDefault());

            // The refresh runs after every check-out call, unlike the source overload, which
            // refreshes even when nothing was checked out.
            ConnectionStateManager.RefreshConnectionStates();
            Program.MainForm.RefreshOfflineToolBarIcon();

            Program.ConnectionView.Refresh();
        }

        /// <summary>
        /// Returns true unless the current data source is expired, in which case the result of the
        /// expired-data-source form decides.
        /// </summary>
        public static bool CheckTypeSupported(ConnectionType connectionType)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                return ExpiredDataSourceConnectionTypeForm.Show();
            }

            return true;
        }

        /// <summary>
        /// Clears the offline cache of the given data source, forwards the optional progress
        /// callback, and tells the user whether it worked.
        /// </summary>
        public static void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource, Action<string> report = null)
        {
            MessageBoxService.Show(OfflineManager.ClearCache(baseConnectionDataSource, report) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared);
        }

        /// <summary>
        /// Duplicates the current entry, groups included; sub-connections are cloned and added
        /// silently, while top-level entries open in the editor and are saved only on OK.
        /// </summary>
        public static void Clone(IConnectionSource connectionSource)
        {
            if (connectionSource == null)
            {
                return;
            }

            Connection connection = connectionSource.CurrentConnectionWithGroup;
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            // Edit rights on the source entry are required, and the refusal reason is shown to the
            // user.
            CanSaveResult saveResult = SecurityManager.CanEdit(connection);
            if (!saveResult.Result)
            {
                MessageBoxService.Show(saveResult);
                return;
            }

            // A sub-connection is cloned without children and attached to the same parent at once,
            // with no editor and no rename.
            if (connection.IsChild)
            {
                Connection cloneConnection = ConnectionManager.CloneConnection(connection, false);
                cloneConnection.CreationSource = string.Empty;
                bool b = AddSubConnection(cloneConnection.Parent, cloneConnection, true);
                connectionSource.RefreshView(false);
                connectionSource.SelectConnection(cloneConnection);
            }
            else
            {
                bool cloneSubConnections = false;
                // The user is asked about duplicating sub-connections only when the entry has any;
                // otherwise none are cloned.
                if (connection.Children.Length > 0)
                {
                    cloneSubConnections = MessageBoxService.Show(MsgResources.DoYouWantToDuplicateTheSubConnections, true) == DialogResult.Yes;
                }

                Connection cloneConnection = ConnectionManager.CloneConnection(connection, cloneSubConnections);
                cloneConnection.CreationSource = string.Empty;

                //keep the current group config and set the parent as the current group.
                if (cloneConnection.ConnectionType == ConnectionType.Group)
                {
                    if (!string.IsNullOrEmpty(cloneConnection.Group))
                    {
                        var splitGroup = cloneConnection.Group.Split('\\').ToList();
                        splitGroup.RemoveAt(splitGroup.Count - 1);
                        cloneConnection.Group = splitGroup.Count == 0 ? string.Empty : splitGroup.Aggregate((x, y) => (String.Format("{0}\\{1}", x, y)));
                    }
                }              

                // The label is changed so the copy can be told apart from the original.
                cloneConnection.Name = ConnectionManager.FormatDuplicateConnectionLabel(cloneConnection.Name);

                var connectionView = ViewControllerFactories.ConnectionView.CreateController(cloneConnection);

                var connectionHostView = new ConnectionHostViewController(connectionView, cloneConnection, ConnectionOverrideMode.ReferenceData);
                try
                {
                    connectionHostView.ShowSidebar = true;
                    if (DialogHelper.RunSheetForController(connectionHostView) != DialogResult.OK)
                    {
                        return;
                    }
                    // The clone is only added to the data source after the editor returns OK;
                    // cancelling discards it.
                    ConnectionManager.AddConnection(ConnectionManager.DataSource, cloneConnection);

                    if (OfflineManager.IsOffline)
                    {
                        // While offline, the new entry is merged into the offline changes.
                        OfflineManager.MergeOfflineChanges();
                    }

                    connectionSource.RefreshView(false);
                    Kernel.UIService.FrmMain.LoadAllConnectionView(true);

                    connectionSource.SelectConnection(cloneConnection);
                }
                finally
                {
                    // Both controllers are released on every path, including cancel and
                    // exceptions.
                    connectionHostView.Release();
                    connectionView.Release();
                }
            }
        }

        /// <summary>
        /// Closes or logs off every opened connection in the array, with the action taken from the
        /// caller, a prompt, or the saved option; null or empty input does nothing.
        /// </summary>
        public static void CloseAllCurrentConnections(Connection[] currentConnections, CloseAllConnectionAction action = CloseAllConnectionAction.Default)
        {
            if (ArrayUtils.IsNullOrEmpty(currentConnections))
            {
                return;
            }

            // Records whether the caller explicitly asked for log off, which later decides what
            // happens to connections that cannot log off.
            bool isLogOffPrevious = action == CloseAllConnectionAction.LogOff;

            CloseAllConnectionAction defaultActionResolved = OptionManager.Options.CloseAllConnectionAction;

            // askForAction is true when the saved option is a concrete action (not Ask) and the
            // caller did not request log off; in that case the saved option replaces the action
            // for each connection in the loop.
            bool askForAction = !isLogOffPrevious && defaultActionResolved != CloseAllConnectionAction.Ask;

            // The prompt is shown only when the caller passed Default and the saved option is Ask:
            // Yes means close, No means log off, and any other answer cancels.
            if (action == CloseAllConnectionAction.Default && !askForAction)
            {
                DialogResult result = MessageBoxService.ShowForProduct(ApplicationService.Descriptor.ApplicationLarge, MsgResources.DoYouWantToDisconnectOrLogOffAllSessions, UIResources.butDisconnectAll, UIResources.butLogOffAll, UIResources.butCancel);
                if (result == DialogResult.Yes)
                {
                    action = CloseAllConnectionAction.Close;
                }
                else if (result == DialogResult.No)
                {
                    action = CloseAllConnectionAction.LogOff;
                }
                else
                {
                    return;
                }
            }

            if (action == CloseAllConnectionAction.Default && !askForAction)
            {
                return;
            }

            foreach (Connection connection in currentConnections)
            {
                // Marcoss connections are handled whether or not OpenedConnectionManager reports
                // them as opened.
                if (connection.ConnectionType == ConnectionType.Marcoss || OpenedConnectionManager.IsOpened(connection))
                {
                    if (askForAction)
                    {
                        action = defaultActionResolved;
                    }

                    // Example: the caller passes Close and the saved option is Ask, so
                    // askForAction is false, no prompt appears, and each opened connection is
                    // closed.
                    if (action == CloseAllConnectionAction.Close)
                    {
                        ConnectionManager.CloseConnection(connection);
                    }
                    else if (action == CloseAllConnectionAction.LogOff)
                    {
                        // Connection types without log-off support are closed instead, except when
                        // the caller itself requested log off, in which case they are left open.
                        if (ConnectionTypeService.SupportLogOff(connection.ConnectionType, connection.ConnectionSubType))
                        {
                            LogOffManager.LogOffConnection(connection);
                        }
                        else if (!isLogOffPrevious)
                        {                            
                            ConnectionManager.CloseConnection(connection);                            
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Collapses every node of the tree source; a null owner is ignored.
        /// </summary>
        public static void CollapseAll(ITreeConnectionSource owner)
        {
            if (owner == null)
            {
                return;
            }

            owner.CollapseAll();
        }

        /// <summary>
        /// Copies the connection string to the clipboard after the permission, type and status
        /// checks pass, and records that it was viewed.
        /// </summary>
        public static void CopyConnectionString(Connection connection)
        {
            if (!CanCopyConnectionString(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!ConnectionTypeService.SupportConnectionString(connection))
            {
                return;
            }

            // The session comment is taken before the status check, so a comment the user enters
            // here is the one recorded with the copy.
            OpenSessionComment sessionComment = ConnectionManager.GetMessagePasswordViewed(connection);

            // ProcessStatus can stop the copy depending on the connection's status.
            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            // The string goes through the secure clipboard copy; the copy is recorded and the
            // tooltip shown only when the copy succeeds.
            if (ClipboardManager.CopySecure(ConnectionManager.ExtractConnectionString(connection, true, connection.EngineOrDefault())))
            {
                DataEntryConnectionTypeService.TouchCopyConnectionString(connection, sessionComment, connection.EngineOrDefault());

                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.ConnectionStringWasCopiedInTheClipboard, ImageResources.RibbonCopyConnectionStringLarge);
            }
        }

        /// <summary>
        /// Credential entries copy their own domain; every other type goes through the helper that
        /// resolves inherited credentials.
        /// </summary>
        public static void CopyDomain(Connection connection)
        {
            if (!CanCopyDomain(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CopyCredentialDomain(connection);
            }
            else
            {
                CopyCredentialDomainWithInherit(connection);
            }
        }

        /// <summary>
        /// Asks an embedded ARD view to fetch the remote clipboard; connections without an embedded
        /// container, or whose view is not IARDView, are ignored.
        /// </summary>
        public static void CopyFromARDDistantMachine(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            IEmbeddedContainerView container = Services.UIService.GetEmbeddedContainerFromConnection(connection);
            if (container != null)
            {
                IARDView ardView = container.EmbeddedView as IARDView;
                if (ardView != null)
                {
                    ardView.RequestDistantClipboard();
                }
            }
        }

        /// <summary>
        /// Group, IndependentCredentialWithHistory and Credential entries hold their own password
        /// and use the direct helper; all other types resolve the password through inherited
        /// credentials.
        /// </summary>
        public static void CopyPassword(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            ConnectionType ct = connection.ConnectionType;
            if (ct == ConnectionType.Group || ct == ConnectionType.IndependentCredentialWithHistory || ct == ConnectionType.Credential)
            {
                CopyPasswordCredentialHelp(connection);
            }
            else
            {
                CopyPasswordCredentialHelpWithInherit(connection);
            }
        }

        /// <summary>
        /// Only Credential entries have a serial to copy; other types pass the checks and then do
        /// nothing.
        /// </summary>
        public static void CopySerial(Connection connection)
        {
            if (!CanCopySerial(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CopyCredentialSerial(connection);
            }
        }

        /// <summary>
        /// Unlike the connection string, the URL goes through the plain clipboard copy and no view
        /// is recorded.
        /// </summary>
        public static void CopyUrl(Connection connection)
        {
            if (!CanCopyUrl(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (ClipboardManager.Copy(ConnectionManager.ExtractUrl(connection, true)))
            {
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UrlWasCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
            }
        }

        /// <summary>
        /// The optional prompt is passed through to the helpers; Credential entries use the direct
        /// helper, all others the inheriting one.
        /// </summary>
        public static void CopyUserName(Connection connection, OpenSessionComment prompt = null)
        {
            if (!CanCopyUserName(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CopyUsernameCredentialHelp(connection, prompt);
            }
            else
            {
                CopyUserNameCredentialHelpWithInherit(connection, prompt);
            }
        }

        /// <summary>
        /// Proceeds when the user may copy either the user name or the password, leaving the
        /// helpers to deal with the part that is not allowed.
        /// </summary>
        public static void CopyUserNameAndPassword(Connection connection)
        {
            if (!CanCopyUserName(connection) && !CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            ConnectionType ct = connection.ConnectionType;

            // Unlike CopyPassword, Credential entries use the independent-credential helper here,
            // while Group and IndependentCredentialWithHistory share another.
            if (ct == ConnectionType.Group || ct == ConnectionType.IndependentCredentialWithHistory)
            {
                CopyUserNameAndPasswordCredentialHelp(connection);
            }
            else if (ct == ConnectionType.Credential)
            {
                CopyUserNameAndPasswordIndependentCredential(connection);
            }
            else
            {
                CopyUsernameAndPasswordCredentialHelpWithInherit(connection);
            }
        }

        /// <summary>
        /// Opens the account-creation page whose address comes from the translation table.
        /// </summary>
        public static void CreateRDMOAccount()
        {
            TrackingManager.OpenUrl(Translate.ValueMac(121840));
        }

        /// <summary>
        /// Deleting the remote file applies only to DaldevelOnlineDrive data sources; any other
        /// type shows the could-not-clear message.
        /// </summary>
        public static void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            if (!(baseConnectionDataSource is DaldevelOnlineDriveConnectionDataSource ondDs))
            {
                MessageBoxService.Show(MsgResources.TheOfflineCacheCouldNotBeCleared);
            }
            else
            {
               
                MessageBoxService.Show(DeleteOnlineDriveRemoteFile(ondDs.FullFileName) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared);
                // The stored file date is reset after the delete attempt whether it succeeded or
                // not.
                ondDs.ResetFileDateTime();
            }
        }

        /// <summary>
        /// Delegates the diagnosis of the given data source's offline cache to OfflineManager.
        /// </summary>
        public static void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            bool result =  OfflineManager.DiagnoseOfflineCache(baseConnectionDataSource);
        }

        /// <summary>
        /// Starts a refresh of all vaults only when online, when the data source manager is ready,
        /// and when the data source's security supports prompting for this on startup.
        /// </summary>
        public static void DoPromptRefreshAllVaults()
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            if (!DataSourceManager.IsReady)
            {
                return;
            }

            if (!ConnectionManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported)
            {
                return;
            }

            // The refresh is sent to the main thread through ThreadManager.Invoke.
            ThreadManager.Invoke(() =>
            {
                RefreshAllVaults();
            });
        }
    }
}
