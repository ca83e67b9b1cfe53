/*
 * Decides whether a connection's user name, URL or serial may be copied, and carries out the copy
 * by first passing the connection through DoRefreshBeforeCopyFromEntry and then dispatching on its
 * connection type to type-specific helpers. It also switches repositories, changes the master key
 * or user password, and starts update checks. Check-in and check-out work through
 * ConnectionStateManager and the data source State object. After state changes they refresh the
 * shared connection states and the UI views. Legacy sub-connections are replaced by their parent
 * before any state change, because the check-out state is recorded on the parent.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.IPC;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Forms.Helpers;
using Daldevel.RemoteDesktopManager.Managers.ProgramListManager;
using Dropbox.Api.Files;
using Dropbox.Api.Sharing;
using System.Linq.Expressions;
using Daldevel.RemoteDesktopManager.Business.Tokens;
using Daldevel.RemoteDesktopManager.IPC.Objects;
using System.Threading;
using Client.Entities;
using static Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Microsoft.Win32;
using Client.Accessibility;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using Daldevel.RemoteDesktopManager.RPC;
using static Daldevel.RemoteDesktopManager.Managers.EmbeddedViewManager;
using static Daldevel.RemoteDesktopManager.ConnectionType;
using Daldevel.RemoteDesktopManager.Managers.MacrosTokenManager;
using Client.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Rejects null or external-repository connections and unsupported types. An Entry
        /// connection must be of the software kind, have a non-empty serial and pass the
        /// sensitive-information right. Any other type needs only that right. CopySerial calls this
        /// after refreshing the connection.
        /// </summary>
        public static bool CanCopySerial(Connection currentConnection, ConnectionEngine engine)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
                return false;

            if (!ConnectionTypeService.IsSupported(currentConnection))
                return false;

            // All three entry conditions must hold. For example, a software entry with an empty
            // serial returns false even for a role that can view sensitive information.
            if (currentConnection.ConnectionType == ConnectionType.Entry)
            {
                var dataEntry = currentConnection.DataEntry;

                return dataEntry.HasType(DataEntryConnectionType.Software) &&
                       !string.IsNullOrEmpty(dataEntry.SoftwareSerial) &&
                       engine.Role.CanViewSensitiveInformation(currentConnection);
            }

            return engine.Role.CanViewSensitiveInformation(currentConnection);
        }

        public static bool CanCopyUrl(Connection currentConnection)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
                return false;

            if (!ConnectionTypeService.IsSupported(currentConnection))
                return false;

            // Executable, meta password and macro group connections are excluded. Every other
            // supported type is allowed with no permission check here; CopyUrl adds a status check
            // afterwards.
            if (currentConnection.ConnectionType == ConnectionType.Executable ||
                currentConnection.ConnectionType == ConnectionType.MetaPassword ||
                currentConnection.ConnectionType == ConnectionType.MacroGroup)
                return false;

            return true;
        }

        public static bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine)
        {
            // A connection whose credential connection ID equals this fixed value is rejected
            // outright, before any type or permission test.
            if (currentConnection == null || 
                currentConnection.IsExternalRepository ||
                currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                return false;

            // Only an unsupported type that is also a credential type is rejected here. An
            // unsupported non-credential type continues to the checks below.
            if (!ConnectionTypeService.IsSupported(currentConnection) && 
                ConnectionDefinitionManager.IsCredentialType(currentConnection))
                return false;

            CredentialResolverConnectionTypeDescriptor credentialResolverDescriptor = CredentialTypeManager.Find(currentConnection);
            // When a credential resolver descriptor exists for the connection, its
            // SupportCopyCredentials flag can veto copying. When there is no descriptor, nothing
            // is vetoed.
            if (credentialResolverDescriptor != null && !credentialResolverDescriptor.SupportCopyCredentials)
                return false;

            if (currentConnection.ConnectionType == ConnectionType.Entry)
            {
                var dataEntry = currentConnection.DataEntry;

                // Entry kinds are tested in order: web browser needs a web user name, credential
                // needs a user name, email needs an email. An entry with several kinds is judged
                // only by the first kind that matches.
                if (dataEntry.HasType(DataEntryConnectionType.WebBrowser))
                    return !string.IsNullOrEmpty(dataEntry.WebUserName);

                if (dataEntry.HasType(DataEntryConnectionType.Credential))
                    return !string.IsNullOrEmpty(dataEntry.UserName);

                if (dataEntry.HasType(DataEntryConnectionType.EmailMessage))
                    return !string.IsNullOrEmpty(dataEntry.Email);

                return (currentConnection.ConnectionType == ConnectionType.Aurus || 
                       currentConnection.ConnectionType == ConnectionType.WebBrowser || 
                       currentConnection.ConnectionType == ConnectionType.Executable ||
                       currentConnection.ConnectionType == ConnectionType.Credential) &&
                       (engine.Security.CanEdit(currentConnection).Result || 
                        engine.Security.CanViewPassword(currentConnection, false, false));
            }

            // Non-entry connections that pass the earlier filters are allowed whether or not a
            // user name is actually set.
            return true;
        }

        public static bool CanUseCustomSensitiveFields(Connection currentConnection)
        {
            // Uses the execute right of the connection's own engine, or the default engine when
            // EngineOrDefault resolves none.
            return EngineOrDefault(currentConnection).Role.CanExecute(currentConnection);
        }

        public static void ChangeCurrentRepository(ConnectionEngine engine)
        {
            // Nothing happens while data source and repository changes are globally disabled.
            if (DataSourceManager.DisableDataSourceAndRepositoryChanging)
                return;

            var context = engine.DefaultEngine.Context;

            // The picker lists the repositories of the default engine's context and starts from
            // the current repository. A null result, meaning nothing was chosen, leaves the
            // repository unchanged.
            var selectedRepo = SelectRepository(engine.DefaultEngine.Repository, context.Repositories, true, false, engine.DefaultEngine);

            if (selectedRepo != null)
            {
                RepositoryManager.ChangeRepository(selectedRepo.ID);
            }
        }
        public static bool ChangeMasterKey()
        {
            // Only XML-based data sources have a master key. For any other data source, and when
            // the dialog is not accepted, the method returns false.
            if (!(ConnectionManager.DataSource is Business.DataSources.BaseXmlConnectionDataSource ds))
                return false;

            using var window = new ChangeMasterKeyWindow();

            var response = window.Run();
            // Both Ok and Reject responses apply the new key; only other responses abort.
            if (response == (int)ResponseType.Ok || response == (int)ResponseType.Reject)
            {
                // The previous key is held in OldMasterKey only for the duration of SaveConnection
                // and cleared right after it returns, so the save can see both the old and the new
                // key.
                ds.OldMasterKey = ds.MasterKey;
                ds.MasterKey = window.MasterKey.ToSecureString();

                // When the data source does not prompt for the master key password, the new key is
                // also stored as that password in plain string form.
                if (!ds.PromptForMasterKeyPassword)
                {
                    ds.MasterKeyPassword = ds.MasterKey.FromSecureString();
                }

                ds.SaveConnection(null, null);
                ds.OldMasterKey = null;

                // Options are saved after the data source, and only then is true returned.
                OptionManager.SaveOptions(false);
                return true;
            }

            return false;
        }

        public static void ChangePassword()
        {
            var dataSource = ConnectionManager.DataSource;

            // Only advanced data sources that allow password changes open the dialog. The third
            // argument is true when the current user's server user type is None.
            if (!dataSource.IsAdvancedDataSource || !dataSource.Security.IsChangePasswordAllowed)
                return;

            UIManager.ShowChangePassword(ConnectionManager.DataSource.Security, null, ConnectionManager.DataSource.Context.User.UserEntity.UserSecurity.ServerUserType == ServerUserType.None, true);
        }

        public static void ChangeSavedCredential(IConnectionSource source)
        {

        }

        public static void ChangeSavedHostName(IConnectionSource source)
        {

        }

        public static bool CheckTypeSupported(ConnectionType connectionType)
        {
            // Returns false only when the subscription is expired and the expired-subscription
            // message returns false. An active subscription always yields true.
            if (ConnectionManager.DataSource.IsExpired && !UIManager.ShowExpiredSubscriptionMessage())
            {
                return false;
            }

            return true;
        }

        public static void CheckForUpdate(bool redirect)
        {
            if (redirect)
            {
                // Any exception from opening the download page is swallowed, so a failure to
                // launch the browser never reaches the caller.
                try
                {
                    TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload, TrackingManager.CampaignCheckUpdate);
                }
                catch { }
            }
            else
            {
                // Holding Control shows the latest version information instead of starting the
                // asynchronous update check.
                if (UIService.ControlPressed)
                {
                    UpdateManager.ShowLatestVersionInfo();
                }
                else
                {
                    UpdateManager.CheckForUpdateAsync(false, false);
                }
            }
        }

        public static void CheckIn(IConnectionSource source)
        {
            if (source == null)
                return;

            // return if connection state manager is not supported by the current vault
            if (!ConnectionStateManager.IsSupported())
                return;

            // do nothing if no connection is selected
            if (source.CurrentConnections.Length == 0)
                return;

            bool isAtLeastOneCheckedIn = false;

            // make the check-in
            foreach (Connection connection in source.CurrentConnections)
            {
                // A connection qualifies if the current user checked it out. It also qualifies if
                // the role has CheckInAndBypass, but only when exactly one connection is selected,
                // so bypass never applies to a multi-selection.
                if (ConnectionStateManager.IsCheckOutFromCurrentUser(connection) || (EngineOrDefault(connection).Role.HasAccess(SecurityRoleDataSourceRight.CheckInAndBypass) && source.CurrentConnections.Length == 1))
                {
                    Connection realConnection = connection;

                    // A legacy sub-connection keeps its state on the parent, so the parent is
                    // checked in and logged in its place.
                    if (connection.IsChildLegacy)
                    {
                        realConnection = connection.ParentLegacy;
                    }

                    if (ConnectionManager.DataSource.State.CheckIn(realConnection.ID))
                    {
                        LogManager.LogConnectionCheckedIn(realConnection, EngineOrDefault(connection));

                        // Only a single-connection check-in is added to SELROVIAConnectionManager.
                        if (source.CurrentConnections.Length == 1)
                        {
                            SELROVIAConnectionManager.Add(realConnection);
                        }
                    }

                    // The flag is set whenever a connection qualifies, even when State.CheckIn
                    // returned false, so the refresh below still runs.
                    isAtLeastOneCheckedIn = true;
                }
            }

            // inform other users the connection is now available
            if (isAtLeastOneCheckedIn)
            {
                // States and the view are refreshed once after the loop rather than once per
                // connection.
                ConnectionStateManager.RefreshConnectionStates();
                UIManager.RefreshView();
            }
        }

        public static void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null)
        {
            if (connection == null)
                return;

            // With no engine given, the current UI engine is used. That engine decides support and
            // ownership, and it receives the log entry.
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            // return if connection state manager is not supported by the current vault
            if (!engine.IsConnectionStateManagerSupported)
                return;

            bool verifyOpenedSession = true;
            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            // An automatic check-in is skipped while the parent or any of its sub-connections is
            // still opened; a manual check-in skips this test. For example, with two
            // sub-connections open, leaving one of them still open keeps the parent checked out.
            if (isAutomaticCheckIn)
            {
                verifyOpenedSession = !OpenedConnectionManager.HasOpenedSubConnection(connection) && !OpenedConnectionManager.IsOpened(connection);
            }

            // make the check-in
            bool isAtLeastOneCheckedIn = false;
            // Unlike the selection overload, the bypass right here does not depend on how many
            // connections are involved.
            if ((ConnectionStateManager.IsCheckOutFromCurrentUser(connection, engine) || EngineOrDefault(connection).Role.HasAccess(SecurityRoleDataSourceRight.CheckInAndBypass)) && verifyOpenedSession)
            {
                // The state change goes through the connection's own engine data source, while
                // logging and refreshing use the given engine.
                EngineOrDefault(connection).DataSource.State.CheckIn(connection.ID);
                LogManager.LogConnectionCheckedIn(connection, engine);
                isAtLeastOneCheckedIn = true;
            }

            // inform other users the connection is now available
            if (isAtLeastOneCheckedIn)
            {
                ConnectionStateManager.RefreshConnectionStates(engine);
                // When FrmMain is null the dashboard refresh is skipped, but the view is still
                // refreshed.
                UIManager.FrmMain?.RefreshDashboard();
                UIManager.RefreshView();
            }
        }

        public static void CheckInAutomatically(Connection connection, ConnectionEngine engine = null)
        {
            if(connection == null)
                return;

            if(engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            Connection connectionToCheckForCheckIn = connection;
            if (connectionToCheckForCheckIn.IsChildLegacy)
            {
                connectionToCheckForCheckIn = connectionToCheckForCheckIn.ParentLegacy;
            }

            // Three conditions must hold: the state list has a CheckOut record for the
            // connection's ID (the parent's ID for a sub-connection), automatic check-out is on
            // for the original connection, and the connection belongs to the engine's data source.
            if (ConnectionStateManager.ConnectionStateInformations != null &&
                
                // current connection is checked out
                ConnectionStateManager.ConnectionStateInformations.Where(c => c.ConnectionID == connectionToCheckForCheckIn.ID).Where(d => d.State == ConnectionStateType.CheckOut).ToArray().Length > 0 &&

                // automatic check-out is activated
                ConnectionStateManager.IsAutomaticCheckOut(connection) &&

                // the connection checked out is opened on the current engine/datasource
                engine.DataSource.ID == connection.DataSourceID)
            {
                // The original connection is passed on; CheckIn itself swaps in the parent and
                // runs the opened-session test.
                CheckIn(connection, true, engine);
            }

            // if credential entry is checked out and AutomaticCheckOut is activated, check it in automatically
            Connection credential = CredentialTypeManager.GetInheritedCredentialConnection(connection, null, false);
            // The inherited credential connection is handled separately. It is considered only
            // when automatic check-out is on for it and it lives in the engine's data source.
            if (credential != null && ConnectionStateManager.IsAutomaticCheckOut(credential) && engine.DataSource.ID == credential.DataSourceID)
            {
                bool connectionCheckIn = true;

                // If any other open connection, with a different ID, resolves to the same
                // credential, the credential stays checked out. For example, while B is open,
                // running this for A, which shares B's credential, leaves that credential checked
                // out.
                foreach (OpenedConnection openedConnection in OpenedConnectionManager.OpenedConnections)
                {
                    Connection connectionOpened = engine.FindConnection(openedConnection.ConnectionID);

                    if (connectionOpened != null)
                    {
                        Connection connectionOpenedCredential = CredentialTypeManager.GetInheritedCredentialConnection(connectionOpened, null, false);

                        // the credential connection is used by more than the
                        // connection we just closed. don't check it in
                        if (connectionOpenedCredential != null && connectionOpenedCredential == credential && openedConnection.ConnectionID != connection.ID)
                        {
                            connectionCheckIn = false;
                        }
                    }
                }

                if (connectionCheckIn)
                {
                    // Only the user who checked the credential out, or an admin or vault owner,
                    // triggers its check-in.
                    if (ConnectionStateManager.IsCheckOutFromCurrentUser(credential) || engine.IsAdminOrVaultOwner)
                    {
                        CheckIn(credential, true, engine);
                    }
                }
            }
        }

        public static void CheckOut(IConnectionSource source, ConnectionEngine engine)
        {
            if (source == null)
                return;

            // return if connection state manager is not supported by the current vault
            if (!engine.IsConnectionStateManagerSupported)
                return;

            var connections = new List<Connection>();
            foreach (var selectedConnection in source.CurrentConnections)
            {
                // The selection is filtered to non-null connections that the default engine can
                // find. If none remain, nothing is checked out, but the refresh at the end still
                // runs.
                if (selectedConnection != null && engine.DefaultEngine.FindConnection(selectedConnection.ID) != null)
                {
                    connections.Add(selectedConnection);
                }
            }

            if (connections.Count > 0)
            {
                // If any selected connection is a legacy sub-connection, the user must confirm,
                // because its parent and siblings are checked out too. Declining aborts the whole
                // batch without a refresh.
                if (connections.Where(c => c.IsChildLegacy).Count() > 0)
                {
                    if (!UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue))
                        return;
                }

                // A single prompt covers the whole batch. If any one connection requires a
                // comment, the comment and expiration entered are applied to all of them.
                bool commentRequired = false;
                foreach (var connection in connections)
                {
                    if (ConnectionStateManager.IsCheckOutCommentRequired(connection, engine))
                    {
                        commentRequired = true;
                        break;
                    }
                }

                DateTime? expirationDateTime = null;
                string comment = string.Empty;

                // check if comment is required
                if (commentRequired)
                {
                    // The prompt is built for source.CurrentConnection, even when several
                    // connections are selected.
                    using var frm = new CheckOutSettingsPromptWindow(engine, source.CurrentConnection, true);
                    
                    // user cancelled the operation
                    if (frm.Run() != (int)ResponseType.Ok)
                        return;

                    // An ExpirationMinutes value of zero or less means no expiration; for example,
                    // 30 gives UtcNow plus 30 minutes. The auto check-in expiration applies only
                    // when no prompt was shown; otherwise the expiration stays null.
                    if (frm.ExpirationMinutes > 0)
                    {
                        expirationDateTime = DateTime.UtcNow.AddMinutes(frm.ExpirationMinutes);
                    }

                    comment = frm.Comment;
                }
                else if (engine.DataSourceSettings.IsAutoCheckIn)
                {
                    expirationDateTime = DateTime.UtcNow.AddMinutes(engine.DataSourceSettings.AutoCheckInAfter);
                }

                foreach (var connection in connections)
                {
                    Connection connectionChecking = connection;
                    if (connection.IsChildLegacy)
                    {
                        connectionChecking = connection.ParentLegacy;
                    }

                    // connection can be checked out
                    if (ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connectionChecking) && !ConnectionStateManager.IsNotSupportedCheckOut(connectionChecking, engine))
                    {
                        // Connections already checked out are skipped silently. Selecting a child
                        // together with its parent therefore checks the parent out only once.
                        if (engine.DataSource.State.GetCheckOut(connectionChecking.ID.ToString(), true) == null)
                        {
                            AnalyticsManager.AddFeatureEvent(FeatureType.ConnectionCheckout);
                            engine.DataSource.State.CheckOut(connectionChecking, comment, expirationDateTime);
                            LogManager.LogConnectionCheckedOut(connectionChecking, comment, expirationDateTime, engine);

                            // Only a single-connection check-out is added to
                            // SELROVIAConnectionManager.
                            if (connections.Count == 1)
                            {
                                SELROVIAConnectionManager.Add(connectionChecking);
                            }
                        }
                    }
                }
            }

            // inform other users of the new connection states
            ConnectionStateManager.RefreshConnectionStates();
            // The states and view refresh run even when nothing was checked out.
            UIManager.RefreshView();
        }

        public static void CheckOut(Connection connection, ConnectionEngine engine)
        {
            // Unlike the batch overload, this one can throw UserCancelConnectionException, so a
            // caller in the middle of another operation can abort it. A connection that is
            // missing, unsupported or of a disallowed type returns silently.
            if (connection == null)
                return;
            if (DataSourceEngine.FindConnection(connection.ID) == null)
                return;

            // return if connection state manager is not supported by the current vault
            if (!ConnectionStateManager.IsSupported())
                return;

            if (!ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connection) || ConnectionStateManager.IsNotSupportedCheckOut(connection, engine))
                return;

            // connection is invalid
            if (!ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connection) || ConnectionStateManager.IsNotSupportedCheckOut(connection, engine))
                return;

            if (connection.IsChildLegacy)
            {
                // Declining the sub-connection warning throws instead of returning, so the
                // caller's operation stops.
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue))
                    throw new UserCancelConnectionException();

                connection = connection.ParentLegacy;
            }

            // The existing state is looked up by the parent's ID. The comment prompt appears only
            // when there is no existing check-out and a comment is required; in every other case
            // the auto check-in expiration, if enabled, is used.
            ConnectionStateInformationDetail state = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString(), true);

            string comment = string.Empty;
            DateTime? expirationDateTime = null;

            // connection wasn't checked out and a comment is required, prompt the user
            if (state == null && ConnectionStateManager.IsCheckOutCommentRequired(connection, engine))
            {
                using var checkOutPrompt = new CheckOutSettingsPromptWindow(engine, connection, true);
                
                // user cancelled the operation
                if (checkOutPrompt.Run() != (int)ResponseType.Ok)
                {
                    // Cancelling throws only when check-out is required for the connection.
                    // Otherwise the method returns without checking out, and the caller continues.
                    if (ConnectionStateManager.IsCheckOutRequired(connection, engine))
                        throw new UserCancelConnectionException();

                    return;
                }
                
                if (checkOutPrompt.ExpirationMinutes > 0)
                {
                    expirationDateTime = DateTime.UtcNow.AddMinutes(checkOutPrompt.ExpirationMinutes);
                }

                comment = checkOutPrompt.Comment;
            }
            else if (ConnectionManager.DataSourceSettings.IsAutoCheckIn)
            {
                expirationDateTime = DateTime.UtcNow.AddMinutes(ConnectionManager.DataSourceSettings.AutoCheckInAfter);
            }

            // From here on the code uses ConnectionManager.DataSource and its settings, not
            // engine.DataSource.
            AnalyticsManager.AddFeatureEvent(FeatureType.ConnectionCheckout);
            ConnectionManager.DataSource.State.CheckOut(connection, comment, expirationDateTime);
            LogManager.LogConnectionCheckedOut(connection, comment, expirationDateTime, EngineOrDefault(connection));
            SELROVIAConnectionManager.Add(connection);
            
            // inform other users the connection is now checked out
            ConnectionStateManager.RefreshConnectionStates();
            UIManager.FrmMain.RefreshDashboard();
            UIManager.RefreshView();
        }

        public static void ClearApplicationPasswordState()
        {
            // Both stored account values are cleared in memory and the main form's control states
            // are updated; this method does not save the options.
            OptionManager.Options.DaldevelAccountUsername = null;
            OptionManager.Options.DaldevelAccountApplicationPassword = null;

            UIManager.FrmMain.SetControlStates();
        }

        public static void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource, Action<string> report = null)
        {
            // The message shown is chosen by ClearCache's boolean result. The report callback is
            // passed through unchanged.
            UIManager.ShowMessage(OfflineManager.ClearCache(baseConnectionDataSource, report) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared);
        }

        public static void CollapseAll(ITreeConnectionSource owner)
        {
            // A null owner does nothing.
            owner?.CollapseAll();
        }

        public static void CollapseAllInCurrentTreeView()
        {
            CollapseAll(UIManager.CurrentTreeConnectionSource);
        }

        public static bool CopyDomain(Connection connection, ConnectionEngine engine)
        {
            // Each copy method first passes the connection through DoRefreshBeforeCopyFromEntry
            // and then works only on the connection it returns.
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            if (connection.ConnectionType == ConnectionType.Entry)
            {
                return CopyDataEntryDomain(connection, engine);
            }

            return CopyConnectionDomain(connection, engine);
        }

        public static bool CopyPassword(Connection connection)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            // Entry, Aurus and Executable connections share the entry password path; every other
            // type uses the connection password path. No permission check is made here, unlike
            // CopyUserNameAndPassword.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Entry:
                case ConnectionType.Aurus:
                case ConnectionType.Executable:
                    return DoCopyEntryPassword(connection);
                default:
                    return CopyConnectionPassword(connection);
            }
        }

        public static void CopySerial(Connection connection)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            // The permission check runs on the refreshed connection. Only Entry connections
            // actually copy a serial.
            if (!CanCopySerial(connection, EngineOrDefault(connection)))
                return;

            if (connection.ConnectionType == ConnectionType.Entry)
            {
                DoCopyEntrySerial(connection);
                return;
            }

            return;
        }

        public static void CopyUrl(Connection connection)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            if (!CanCopyUrl(connection))
                return;

            if (!ConnectionTypeService.IsSupported(connection))
                return;

            // The status check can stop the copy. The tooltip appears only when the clipboard copy
            // reports success.
            if (!ConnectionStatusUIManager.ProcessStatus(connection))
                return;

            if (ClipboardManager.Copy(ConnectionManager.ExtractUrl(connection, true), false, true))
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UrlWasCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
        }

        public static bool CopyUserName(Connection connection, OpenSessionComment prompt = null)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);
            if (connection.ConnectionType == ConnectionType.Entry)
            {
                // The optional prompt is forwarded to whichever helper handles the connection
                // type.
                return CopyDataEntryUserName(connection, prompt);
            }

            return CopyConnectionUserName(connection, prompt);
        }

        public static bool CopyUserNameAndPassword(Connection connection, ConnectionEngine engine, bool needBothPermissions = false)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            bool userNameCanCopy = CanCopyUserName(connection, engine);
            bool passwordCanCopy = CanCopyPassword(connection, engine);
            // Each value's permission is checked on its own. With only the user name allowed, the
            // user name alone is copied and true is returned; if needBothPermissions is set, false
            // is returned instead. When neither is allowed, the result is false.
            if ((!userNameCanCopy && !passwordCanCopy) || (needBothPermissions && (!userNameCanCopy || !passwordCanCopy)))
                return false;

            if (!userNameCanCopy)
            {
                CopyPassword(connection);
                return true;
            }
            if (!passwordCanCopy)
            {
                CopyUserName(connection);
                return true;
            }

            // With both values allowed, Aurus and Executable use the entry helper and Entry uses
            // the data entry helper, a different grouping from CopyPassword; all other types use
            // the connection helper.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Aurus:
                case ConnectionType.Executable:
                    return CopyEntryUserNameAndPassword(connection);
                case ConnectionType.Entry:
                    return CopyDataEntryUserNameAndPassword(connection);
                default:
                    return CopyConnectionUserNamePassword(connection);
            }
        }
    }
}
