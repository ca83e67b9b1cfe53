/*
 * Turns user commands from the main window into checked operations: opening, duplicating and
 * reconnecting sessions, preparing batch edits, creating data sources, managing favorites,
 * licences and vaults, and quitting. Most session paths share one order: resolve the engine,
 * disable control-state updates, refresh the selected connections, check execute or view-password
 * rights, fall back to temporary access, and then run collapse, open and minimize around
 * DoOpenConnection. Shared state in the class includes the IsClosing flag, which QuitApplication
 * uses to refuse a second run while one is in progress, and the locked actions collection filled
 * by Push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Controls.Navigation;
using Client.Interfaces;
using Client.Properties;
using Client.Services;
using Client.Styles;
using Client.Support;
using Client.Views;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.Export;
using Client.Windows.Messages;
using Daldevel.Licensing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Credentials;
using Daldevel.RemoteDesktopManager.Business.Credentials.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.VaultProviderSettings;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UI;
using Daldevel.Utils;
using Timer = System.Windows.Forms.Timer;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static Connection[] GetSSHGateways()
        {
            // Gateways are drawn from the current UI engine, so the result depends on which vault
            // is active when this is called.
            var engine = EngineCurrencyManager.CurrentUIEngine;
            Connection[] sshGateways;

            // && binds tighter than ||, so this reads IsGlobal || (IsPrivate &&
            // !AllowGlobalVaultInUserVault); only a non-global vault that may see the global vault
            // takes the else branch.
            if (engine.IsGlobal || engine.IsPrivate && !engine.DataSourceSettings.AllowGlobalVaultInUserVault)
            {
                sshGateways = engine.FindConnections(ConnectionContent.Gateways).Where(connection => connection.VPN.Application == VPNApplication.SSHGateway).ToArray();
            }
            else
            {
                // The global engine's VPN entries are appended before filtering, so both sources
                // are narrowed to entries whose VPN application is SSHGateway.
                sshGateways = engine.FindConnections(ConnectionContent.Gateways).Concat(EngineCurrencyManager.GlobalEngine.GlobalVPNs).Where(connection => connection.VPN.Application == VPNApplication.SSHGateway).ToArray();
            }

            return sshGateways;
        }

        public static void ManageLicenses(ConnectionEngine engine, bool licensesOnly = false, string licenseID = null)
        {
            // The security window opens on the licence activation tab; LicenseID is passed through
            // as given, and null is allowed.
            SecurityManagementOpenParameters parameter = new SecurityManagementOpenParameters(SecurityManagementOpenMode.OpenLicenseActivationTab)
            {
                LicenseID = licenseID
            };

            // With licensesOnly, the activation tab becomes the only available mode instead of
            // just the first one shown.
            if (licensesOnly) {
                parameter.AvailableModes = new[] { SecurityManagementOpenMode.OpenLicenseActivationTab };
            }

            ShowSecurityManagement(engine, parameter);
        }

        public static BaseConnectionDataSource NewDataSource(Func<BaseConnectionDataSource, bool> filter = null)
        {
            // A null filter keeps every registered data source type, because the null-conditional
            // call yields null and ?? turns it into true.
            using (var frm = new AddDataSourceWindow(DataSourceTypeManager.DataSourceTypes.Where(ds => filter?.Invoke(ds) ?? true).ToArray()))
            {
                // Cancelling the type picker returns null before anything is created.
                if (frm.Run() != (int)Gtk.ResponseType.Accept)
                {
                    return null;
                }

                // The selected entry is cloned so the shared type list is not changed by the ID
                // and settings assigned below.
                var dataSource = frm.SelectedDataSource.Clone();
                
                dataSource.ID = Guid.NewGuid();

                if (dataSource.DefaultSettingsRequired)
                {
                    dataSource.SetDefaultSettings();
                }

                // The new data source is returned only when the settings window ends with Ok;
                // otherwise null is returned and the clone is discarded, so nothing is kept on
                // cancel.
                using (var dsWindow = new DataSourceWindow(dataSource))
                {
                    return dsWindow.Run() == (int)Gtk.ResponseType.Ok ? dataSource : null;
                }
            }
        }
        public static void OpenDocumentation(ConnectionEngine engine, Connection connection)
        {
            // A null connection does nothing; otherwise the connection's handbook is shown as an
            // embedded view.
            if (connection == null) { return; }

            var embeddableView = new EmbeddedHandbookView(connection); 
            EmbeddedViewManager.Open(engine, connection, embeddableView);
        }

        public static ConnectionResult OpenConnections(ConnectionEngine engine, OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false, bool noJump = false)
        {
            // Selection-based opening: the source's selection is refreshed, filtered for offline
            // use and rights, and then opened. It returns null when nothing is left to open or the
            // user cancels temporary access, and the result of ShowUnableToExecute when rights are
            // refused.
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Control-state updates stay disabled until the using block ends, on every return path
            // inside it.
            using (new SetControlStatesDisabler())
            {
                if (source?.CurrentConnection == null)
                {
                    return null;
                }

                // When jumps are not wanted and the selection is a jump entry, the connections are
                // rewritten by ApplyJumpHost with a null host and wrapped in a
                // VirtualConnectionSource, so every later step reads the rewritten set.
                if (noJump && source.CurrentConnection.IsJump)
                {
                    var connections = source.CurrentConnections;
                    connections = JumpManager.ApplyJumpHost(null, connections);
                    if (connections.IsNullOrEmpty())
                    {
                        return null;
                    }

                    source = new VirtualConnectionSource(connections);
                }

                Connection[] currentConnections = source.CurrentConnections;
                // Each connection is refreshed for the open mode; connections whose refresh
                // returns null are dropped.
                currentConnections = currentConnections.Select(c => DoRefreshConnection(engine, source, c, openConnectionMode)).Where(c => (c != null)).ToArray();

                // Nulls were already removed, so FirstOrDefault is null only when the array is
                // empty.
                if (currentConnections.FirstOrDefault() == null) { return null; }

                // Offline, documents that cannot be opened from the offline cache are removed, and
                // the user sees one error however many were removed.
                if (engine.IsOffline)
                {
                    var validated = currentConnections.ToList();
                    var changes = false;
                    // The loop walks backwards so removals do not shift entries that are still to
                    // be checked.
                    for (var i = validated.Count - 1; i >= 0; --i)
                    {
                        var connection = validated[i];
                        if (!OfflineManager.CanOpenDocumentInOfflineMode(engine, connection))
                        {
                            validated.Remove(connection);
                            changes = true;
                        }
                    }

                    if (changes)
                    {
                        UIManager.ShowErrorMessage(MsgResources.OneOrMoreSelectedDocumentsAreNotSynchronizedToOfflineAndWillNotBeOpened);
                    }

                    currentConnections = validated.ToArray();
                }

                if (currentConnections == null || currentConnections.Length < 1)
                {
                    return null;
                }

                // Duplicate mode skips this rights check; any other mode needs execute rights on
                // the whole set or temporary access.
                if (openConnectionMode != OpenConnectionMode.Duplicate && !engine.Role.CanExecute(currentConnections))
                {
                    if (currentConnections.Length == 1)
                    {
                        // A single connection goes through the interactive temporary-access check,
                        // which can end as Failed or Cancelled.
                        var result = TemporaryAccessManager.ValidateTemporaryAccess(engine, currentConnections[0], SecurityRoleRight.ExecuteSession, true, true, DataSourceManager.IsHub);

                        if (result == TemporaryAccessResult.Failed)
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                        if (result == TemporaryAccessResult.Cancelled)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // For several connections the cache is refreshed once, and each connection
                        // is then checked without prompting; one failure refuses the whole set.
                        TemporaryAccessManager.RefreshCache(engine);
                        if (!currentConnections.All(c => TemporaryAccessManager.ValidateTemporaryAccess(engine, c, SecurityRoleRight.ExecuteSession, false, false, false) == TemporaryAccessResult.Success))
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                    }

                }

                // The selected connection is kept before CheckOpenedConnections can change the
                // array, so collapse and minimize act on the connection the user picked.
                var tempCurrentConnection = source.CurrentConnection;
                // CheckOpenedConnections runs with the checkOpenedConnection flag and the open
                // mode, and its result replaces the set that is opened.
                currentConnections = CheckOpenedConnections(engine, checkOpenedConnection, openConnectionMode, currentConnections);

                CheckCollapseOnOpen(tempCurrentConnection);

                var result1 = DoOpenConnection(engine, source, currentConnections, new OpenConnectionParameter(openConnectionMode));

                CheckMinimizeOnOpen(tempCurrentConnection, openConnectionMode);

                return result1;
            }

        }

        public static ConnectionResult OpenConnections(ConnectionEngine engine, Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false)
        {
            // Explicit-array overload: it does not refresh or filter for offline use like the
            // selection overload. Execute-process entries need view-password rights and all other
            // entries need execute rights.
            EngineCurrencyManager.AssertNotNull(ref engine);

            using (new SetControlStatesDisabler())
            {
                if (currentConnections.IsNullOrEmpty())
                {
                    return null;
                }

                Connection connection = currentConnections[0];

                // Connections are split by type: ExecuteProcess entries are checked for
                // view-password rights, all others for execute rights. An empty group counts as
                // allowed.
                var connections = currentConnections.Where(c => c.ConnectionType != ConnectionType.ExecuteProcess).ToArray();
                var credentialMacroConnections = currentConnections.Where(c => c.ConnectionType == ConnectionType.ExecuteProcess).ToArray();

                var executionAllowed = connections.IsNullOrEmpty() || engine.Role.CanExecute(connections);
                var currentCredentialsAllowed = credentialMacroConnections.IsNullOrEmpty() || engine.Role.CanViewPassword(credentialMacroConnections);
            
                if (!executionAllowed || !currentCredentialsAllowed)
                {
                    // With several connections the cache is refreshed once, and each entry must
                    // pass a non-prompting temporary-access check for its own right.
                    if (currentConnections.Length != 1)
                    {
                        TemporaryAccessManager.RefreshCache(engine);

                        if (connections.Any(c => TemporaryAccessManager.ValidateTemporaryAccess(engine, c, SecurityRoleRight.ExecuteSession, false, false, false) != TemporaryAccessResult.Success)
                            || credentialMacroConnections.Any(c => TemporaryAccessManager.ValidateTemporaryAccess(engine, c, SecurityRoleRight.ViewPassword, false, false, false) != TemporaryAccessResult.Success))
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                    }
                    else
                    {
                        // The single-connection check is skipped only for an ExecuteProcess entry
                        // using RDMCredentials whose user may view its password or execute it;
                        // every other refused case asks for temporary access.
                        if (connection.ConnectionType != ConnectionType.ExecuteProcess || connection.Credentials.CredentialType != CredentialResolverConnectionType.RDMCredentials || (!currentCredentialsAllowed && !engine.Role.CanExecute(connection)))
                        {
                            // Credential-type entries are checked for ViewPassword and all others
                            // for ExecuteSession.
                            var rightToVerify = ConnectionDefinitionManager.IsCredentialType(connection)
                                ? SecurityRoleRight.ViewPassword
                                : SecurityRoleRight.ExecuteSession;
                            var result = TemporaryAccessManager.ValidateTemporaryAccess(engine, connection, rightToVerify);

                            if (result == TemporaryAccessResult.Failed)
                            {
                                return ShowUnableToExecute(currentConnections);
                            }
                            
                            if (result == TemporaryAccessResult.Cancelled)
                            {
                                // Cancelling the temporary-access prompt returns null without
                                // showing the unable-to-execute message.
                                return null;
                            }
                        }
                    }
                }

                currentConnections = CheckOpenedConnections(engine, checkOpenedConnection, openConnectionMode, currentConnections);

                // Exceptions from opening are only logged here, and the method then returns null;
                // the single-connection overload also shows the message to the user.
                try
                {
                    CheckCollapseOnOpen(connection);

                    var result1 = DoOpenConnection(engine, source, currentConnections, new OpenConnectionParameter(openConnectionMode));

                    CheckMinimizeOnOpen(connection, openConnectionMode);

                    return result1;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return null;
            }
        }

        public static ConnectionResult OpenConnection(ConnectionEngine engine, Connection currentConnection, OpenConnectionParameter openConnectionParameter = null)
        {
            // Opens one connection from the main form, refreshing it first and checking execute
            // rights with the interactive temporary-access prompt.
            EngineCurrencyManager.AssertNotNull(ref engine);

            // A missing parameter becomes a default OpenConnectionParameter, so Mode can be read
            // below.
            if (openConnectionParameter == null) {
                openConnectionParameter = new OpenConnectionParameter();
            }

            // The refresh runs before control states are disabled; a null result is handled inside
            // the block.
            currentConnection = DoRefreshConnection(engine, null, currentConnection, openConnectionParameter.Mode);

            using (new SetControlStatesDisabler())
            {
                if (currentConnection == null) { return null; }
                
                if (!engine.Role.CanExecute(currentConnection))
                {
                    var result = TemporaryAccessManager.ValidateTemporaryAccess(engine, currentConnection, SecurityRoleRight.ExecuteSession);

                    if (result == TemporaryAccessResult.Failed)
                    {
                        return ShowUnableToExecute(currentConnection);
                    }
                    if (result == TemporaryAccessResult.Cancelled)
                    {
                        return null;
                    }
                }

                // Duplicating opens a copy set to the alternate host, so the stored connection is
                // left unchanged.
                if (openConnectionParameter.Mode == OpenConnectionMode.Duplicate)
                {
                    currentConnection = currentConnection.Copy();
                    currentConnection.AlternateHostMode = AlternateHostMode.Alternate;

                    // The mode is reset to Default before opening, so the copy opens as a normal
                    // session and the minimize check sees Default, not Duplicate.
                    openConnectionParameter.Mode = OpenConnectionMode.Default;

                    CheckCollapseOnOpen(currentConnection);

                    var result = DoOpenConnection(engine, UIManager.FrmMain, new[] { currentConnection }, openConnectionParameter);

                    CheckMinimizeOnOpen(currentConnection, openConnectionParameter.Mode);

                    return result;
                }
                else
                {
                    // Outside duplicate mode an exception is logged, its message is shown, and
                    // null is returned.
                    try
                    {
                        CheckCollapseOnOpen(currentConnection);

                        var result = DoOpenConnection(engine, UIManager.FrmMain, new[] { currentConnection }, openConnectionParameter);

                        CheckMinimizeOnOpen(currentConnection, openConnectionParameter.Mode);

                        return result;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                        UIManager.ShowErrorMessage(ex.Message);
                    }

                    return null;
                }
            }
        }

        public static void ParentConnections(ConnectionEngine engine, Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            // Moves each connection under the parent by copying the parent's group and setting
            // ParentID to the parent's ID text. The credential and VPN settings are changed first
            // when their flags are set.
            EngineCurrencyManager.AssertNotNull(ref engine);

            foreach (Connection connection in connections)
            {
                //a parent cannot be a child
                if (engine.HasSubConnections(connection))
                {
                    // Connections that have sub-connections of their own are skipped and keep
                    // their group and parent.
                    continue;
                }

                if (useParentCredentials)
                {
                    // This fixed ID string is assigned to every connection that takes this branch.
                    connection.CredentialConnectionID = "E2CC9029-CA3A-4308-BA54-16D5029BC8ED";
                }

                if (useInheritedVPN)
                {
                    // The whole VPN setting is replaced by a new object in InheritGroup mode, so
                    // any earlier VPN settings on the connection are dropped.
                    connection.VPN = new VPNConnection { Mode = VPNMode.InheritGroup };
                }

                connection.Group = parent.Group;
                connection.ParentID = parent.ID.ToString();
            }
        }

        public static void PrepareAddConnection(IConnectionSource source, Connection connection)
        {
            // Only an empty or null group is filled from the source's current group; a group that
            // is already set is kept.
            if (source == null || connection == null) { return; }
            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = source.CurrentGroup;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or no selected type supports batch edit, and an
        /// empty array when the refresh yields nothing or validation fails. Otherwise it returns
        /// batch-edit clones.
        /// </summary>
        public static Connection[] PrepareBatchEdit(ConnectionEngine engine, bool checkSupport, IConnectionSource source, bool useSelection = false, bool batchEditInformation = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            Connection[] connections = source.CurrentConnections;
            if (connections.IsNullOrEmpty())
            { return null; }

            var connectionList = ConnectionManager.RefreshConnections(engine, connections);
            Connection[] refreshedConnections = connectionList.Connections;

            if (refreshedConnections.IsNullOrEmpty())
            { return Array.Empty<Connection>(); }

            // CanViewRootDefault is read once and passed to every CanView call, which removes
            // connections the role may not view.
            var canViewRootDefault = engine.Role.CanViewRootDefault;
            var refreshedConnectionList = refreshedConnections
                .Where(connection => engine.Role.CanView(connection, canViewRootDefault)).ToList();

            // Clones are made with batchEdit: true, so edits are made on copies rather than on the
            // refreshed connections.
            refreshedConnections = refreshedConnectionList.Select(c => c.Clone(batchEdit: true)).ToArray();

            if (!checkSupport)
            {
                // Without checkSupport, the viewable clones are returned with no type or
                // validation checks.
                return refreshedConnections;
            }

            refreshedConnectionList.Clear();

            // Only connection types and subtypes that support batch edit stay; if none do, the
            // user is told and null is returned.
            refreshedConnectionList = refreshedConnections.Where(connection => ConnectionTypeManager.SupportBatchEdit(engine, connection.ConnectionType, connection.ConnectionSubType)).ToList();
            if (refreshedConnectionList.Count == 0)
            {
                UIManager.ShowMessage(MsgResources.BatchEditIsNotSupportedForAnySelectedTypeOfSession);
                return null;
            }

            var connectionToSend = refreshedConnectionList.ToArray();

            // batchEditInformation chooses which validation runs; either failure returns an empty
            // array.
            if (batchEditInformation)
            {
                if (!ValidateBatchEditInformation(engine, connectionToSend))
                {
                    return Array.Empty<Connection>();
                }
            }
            else
            {
                if (!ValidateBatchEdit(engine, connectionToSend))
                {
                    return Array.Empty<Connection>();
                }
            }

            return connectionToSend;
        }

        public static bool QuitApplication(bool saveOpenedConnections = true)
        {
            // IsClosing blocks a second quit while one is running and returns false for it.
            if (IsClosing) { return false; }
            try
            {
                IsClosing = true;
                if (OptionManager.Options.ConfirmExit)
                {
                    // The confirmation is shown only when opened sessions are not being checked on
                    // close, or there are none to report.
                    if (!OptionManager.Options.CheckOpenedConnectionOnClose || !OpenedConnectionManager.HasOpenedConnectionOnClose())
                    {
                        using (var message = new DontAskAgainActionsMessageDialog(ImageResources.GetSvgLargeImage(SvgNames.Help), string.Format(MsgResources.DoYouWantToQuit, ApplicationManager.ApplicationName), false, UIResources.lblYes, UIResources.lblNo))
                        {

                            // Any dialog result other than 0 cancels the quit; a confirmed quit
                            // with the box checked turns ConfirmExit off for later exits.
                            if (message.Run() != 0) { return false; }

                            OptionManager.Options.ConfirmExit = !message.DontAskAgainChecked;
                        }
                    }
                }

                // OfflineManager.Close runs whether ForceClose returns or throws, and the outer
                // finally always clears IsClosing so a later quit can run.
                try
                {
                    return ForceClose(true, saveOpenedConnections);
                }
                finally
                {
                    OfflineManager.Close();
                }
            }
            finally
            {
                IsClosing = false;
            }
        }

        public static void Push(Action action)
        {
            if (action == null) { return; }
            // The actions collection is locked so that adds from different threads do not
            // interleave; null actions are dropped before the lock.
            lock (actions)
            {
                actions.Add(action);
            }
        }

        public static void RepositoriesManagement(ConnectionEngine engine)
        {
            // The security window opens on the repository management tab.
            ShowSecurityManagement(
                engine,
                new SecurityManagementOpenParameters(SecurityManagementOpenMode.OpenRepositoryManagementTab));
        }

        public static void RefreshAllVaults(ConnectionEngine engine, bool force = false)
        {
            // Nothing happens when the engine's offline mode does not allow the global view.
            if (!engine.AllowOffline(OfflineMode.GlobalView)) { return; }

            // Without force, the refresh runs only when the data source setting asks for it on
            // startup, and the user must also confirm it below.
            if (!force && !ConnectionManager.DataSourceSettings.PromptRefreshAllVaultsOnStartup) { return; }

            UIManager.ShowWaitProgress(MsgResources.RefreshingAllVaults);

            try
            {
                var repositories = RepositoryManager.Repositories;
                if (repositories.IsNullOrEmpty()) { return; }
                // A single vault has nothing else to refresh, so fewer than two vaults returns at
                // once; the progress display is still hidden by the finally.
                if (repositories.Length <= 1) { return; }
                if (!force && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToRefreshAllVaults)) { return; }

                var loadedRepository = RepositoryManager.Repository;
                // Each other vault is loaded in turn by changing to it, and the vault that was
                // loaded at the start is then restored.
                foreach (var repository in repositories)
                {
                    if (repository.ID == loadedRepository.ID)
                    { continue; }
                    RepositoryManager.ChangeRepository(engine, repository.ID);
                }
                RepositoryManager.ChangeRepository(engine, loadedRepository.ID);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }


        public static void RemoveFromLocalFavorite(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Offline or read-only engines cannot change favorites.
            if (engine.IsOffline || engine.IsReadOnly) {  return; }

            // && binds tighter than ||, so this returns when the source is null or when it has
            // neither a current connection nor a current connection with group.
            if (source == null || source.CurrentConnection == null && source.CurrentConnectionWithGroup == null) { return; }

            var favorites = FavoriteManager.GetFavorites(engine, FavoriteView.All);
            // Confirmation is asked only in the favorites view when the selection count equals the
            // full favorites count and exceeds three; for example, selecting all 4 of 4 favorites
            // prompts, and all 3 of 3 does not.
            if (FavoriteManager.IsCurrent && source.CurrentConnections.Length == favorites.Length && favorites.Length > 3)
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToRemoveAllYourFavorites))
                { return; }
            }

            foreach (var connection in source.CurrentConnections)
            {
                FavoriteManager.RemoveFromFavorite(connection);
            }

            // After removal both the source view and the main form's all-connections view are
            // reloaded so they no longer show the removed favorites.
            source.RefreshView(false);
            ((IMainForm)UIManager.FrmMain).LoadAllConnectionView(true);
        }

        public static void Reconnect(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (connection == null) { return; }

            // Control-state updates are disabled here and re-enabled in the finally on every path,
            // including the early returns.
            UIManager.DisableSetControlStates();

            try
            {
                //Try with EmbeddedView first
                IEmbeddedView embeddableView = EmbeddedViewManager.GetEmbeddedView(connection);

                if (embeddableView != null)
                {
                    ConnectionTypeDescriptor descriptor = ConnectionTypeService.Find(engine, connection);

                    ReconnectMode reconnectMode = connection.ReconnectMode;

                    // DefaultSettings falls back to the RDP reconnect mode from the application
                    // options.
                    if (reconnectMode == ReconnectMode.DefaultSettings)
                    {
                        reconnectMode = OptionManager.Options.RDPReconnectMode;
                    }

                    // An in-place reconnect of the embedded view needs a descriptor that supports
                    // it, a mode other than Close, and no forced full reconnect; otherwise the
                    // session is closed and opened again.
                    if (descriptor != null && descriptor.SupportReconnectEmbedded && reconnectMode != ReconnectMode.Close && !ForceFullReconnect(connection))
                    {
                        embeddableView.Reconnect();
                        return;
                    }
                }
            
                // If the connection may not be closed, nothing happens and it is not reopened.
                if (!ConnectionManager.CanCloseConnection(engine, connection)) { return; }

                ConnectionManager.CloseConnection(engine, connection);
                // The session is closed, the code waits 500 milliseconds, and then opens it again
                // with default parameters.
                UIManager.Sleep(500);
                OpenConnection(engine, connection);
            }
            finally
            {
                UIManager.EnableSetControlStates();
            }
        }
    }
}
