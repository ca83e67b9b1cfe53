/*
 * Gathers user-facing actions: refreshing connections, renaming groups, resolving passwords and
 * sensitive values, resetting saved credentials, revoking temporary access, switching repository
 * and view mode before selecting a connection, and opening windows such as backup history, search,
 * the profiler and the handbook. Most methods pass the engine through
 * EngineCurrencyManager.AssertNotNull by reference, which can reassign it, then hand the real work
 * to a dedicated manager or data source. UI work is usually gated on UIManager.FrmMain and
 * finishes by refreshing the view. Selection depends on order: the repository and view mode are
 * switched first, then the view is refreshed, and only then is the connection looked up and
 * selected by ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using System.Windows.Forms;
using DevoCommon;
using Daldevel.Cloud.ApiWrapper.Model;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Controller;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ConnectionHandlers;
using Daldevel.RemoteDesktopManager.Business.ConnectionInformation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Tabs;
using Daldevel.RemoteDesktopManager.ClippingPathInterop.Structs;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.ClippingPathInterop;
using Daldevel.RemoteDesktopManager.Cloud;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Core;
using Daldevel.RemoteDesktopManager.DataSource.UpdateLogs;
using Daldevel.RemoteDesktopManager.Handbook;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Integrations;
using Daldevel.RemoteDesktopManager.KubernetesClient.Models;
using Daldevel.RemoteDesktopManager.Managers.Sso;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.SessionHosting;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RemoteDesktopManager.Web;
using Daldevel.Utils;
using Client.Forms.Connections;
using Client.Utils;
using Client.Views;
using Client.Views.Dashboard;
using Client.Views.Embedded;
using Client.Views.MainMenu;
using Client.Windows;
using Client.Windows.CommanderForm.Goto;
using Client.Windows.ConnectionSettings;
using Client.Windows.Credential.Azure;
using Client.Windows.Credential.Folders;
using Client.Windows.Handbook;
using Client.Windows.Kubernetes;
using Client.Windows.Login;
using Client.Windows.Password;
using Client.Windows.Search;
using Client.Windows.Select;
using Client.Windows.Settings;
using Client.Windows.TemporaryAccess;
using Client.Windows.VaultAccessRequest;
using Client.Windows.Web;
using Daldevel.RemoteDesktopManager.CynoNor;
using Client.Dialogs.ConnectionLinks;
using Client.Forms.AddressScan;
using Client.Windows.Dashboard.Cloud;
using Client.Avalonia.CommandsExtensions;
using Client.Views.ConnectionList;
using Client.Windows.Access;
using Client.Windows.Download;
using Client.Windows.Edits;
using Client.Windows.Kubernetes.ContainerTools;
using Client.Windows.Kubernetes.Logs.Pods;
using Client.Windows.Planner;
using Client.Windows.PropertyGridView;
using Client.Windows.VaultAccessRequest.VaultAccessWindow;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;
using Client.Views.Widget.Cloud;
using Client.Avalonia;
using Client.Avalonia.Infrastructure.CommandsExtensions;
using Daldevel.RemoteDesktopManager.CynoNor.Converter;
using Client.Utils.Product;
using Daldevel.PasswordHub.Requests;
using System.Diagnostics;
using Daldevel.RdmDataSourceRepository;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        ///     Refreshes the connections.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="resetCache">if set to <c>true</c> [reset cache]</param>
        /// <param name="resetUserInfo">if set to <c>true</c> [reset user information]</param>
        /// <param name="goOnline"></param>
        /// <param name="changingRepository"></param>
        /// <param name="mode"></param>
        public static void RefreshConnections(ConnectionEngine engine, bool resetCache = false, bool resetUserInfo = false, bool goOnline = true, bool changingRepository = false, RefreshConnectionsMode mode = RefreshConnectionsMode.None)
        {
            // The engine is passed by reference and may be reassigned here. The debug log is
            // cleared only when the result is null or is the current UI engine, so refreshing a
            // background engine leaves the log intact.
            EngineCurrencyManager.AssertNotNull(ref engine);

            if(engine == null || engine == EngineCurrencyManager.CurrentUIEngine)
            {
                LogManager.LogDebug("~~CLEAR~~", DebugLevel.Debug); // clear the debug
            }

            // The stopwatch scope wraps the whole refresh, including every early return below.
            using (DebugStopwatchManager.Create("ActionManager.RefreshConnections"))
            {
                // Without a main form there is no view to refresh, so the method returns before
                // any data source state is touched.
                if (UIManager.FrmMain == null)
                    return;

                // The mode is tested as a bit flag, so ForceRefresh still counts when combined
                // with other flags; for example, mode = ForceRefresh plus any other bit gives
                // forceRefresh = true.
                bool forceRefresh = (mode & RefreshConnectionsMode.ForceRefresh) != 0;

                // This is a second pass through the engine check, and the null guard below still
                // applies afterwards.
                EngineCurrencyManager.AssertNotNull(ref engine);

                if (engine == null)
                    return;

                var dataSource = engine.DataSource;

                // Clears the cancel flag on the data source before this refresh starts.
                dataSource.UserCancelled = false;

                // A forced refresh or a cache reset on an offline engine deletes the offline file
                // further down, so the user must confirm first. Declining returns with nothing
                // changed.
                if (engine.IsOffline && (forceRefresh || resetCache) && !UIManager.ShowConfirmationMessage(MsgResources.YoureAboutToClearYourOfflineCacheAreYouSureYouWantToContinue))
                    return;

                // The offline state is captured before the GoOnline calls below can change it, so
                // the data source list can still be refreshed at the end when this refresh started
                // offline.
                bool wasOffline = dataSource.IsOffline;

                // A forced refresh with pending offline changes needs a second confirmation, so
                // that case can ask two questions in a row.
                if (forceRefresh && engine.IsOffline && engine.HasOfflineChanges)
                {
                    if (!UIManager.ShowConfirmationMessage(MsgResources.YouWillLoseAllYourOfflineModificationsDoYouWantToContinue))
                        return;
                }

                RepositoryManager.SetForcePrompt(engine);

                // The non-short-circuit & gives the same result as && here. A forced refresh skips
                // this call because it goes online only after the cache is cleared below. goOnline
                // = false suppresses only this call, not the one in the reset path.
                if (!forceRefresh & goOnline)
                    OfflineManager.GoOnline(engine);

                if (forceRefresh || resetCache)
                {
                    // The cache and the offline file are cleared before GoOnline, so the engine
                    // comes back online with nothing cached.
                    ConnectionManager.ResetCache(dataSource.Context);
                    OfflineManager.ClearOfflineFile(engine);
                    OfflineManager.GoOnline(engine);
                }

                if (forceRefresh)
                {
                    // Only a forced refresh clears the cache ID and version on the global engine;
                    // resetCache alone keeps them.
                    var globalEngine = engine.GlobalEngine;
                    globalEngine.ConnectionCacheID = null;
                    globalEngine.ConnectionCacheVersion = null;
                }

                // A user-info reset clears both the data source user cache and the context user
                // cache, reloads the repositories and refreshes the private connections.
                if (forceRefresh || resetUserInfo)
                {
                    dataSource.ResetUserCache();
                    dataSource.Context.User.ResetCache();
                    engine.Context.RefreshRepositories(false);

                    Daldevel.RemoteDesktopManager.Kernel.PrivateConnectionService.Refresh(engine);
                }

                // Uses the state captured before going online: a data source that was offline gets
                // its list refreshed.
                if (wasOffline)
                    UIManager.FrmMain.RefreshDataSources();

                // The repository-change variant of the view refresh is used only when the caller
                // says the repository is changing. Both variants are passed true.
                if (changingRepository)
                    UIManager.FrmMain.RefreshViewChangeRepository(true);
                else
                    UIManager.FrmMain.RefreshView(true);
            }
        }

        /// <summary>
        ///     Refresh the dashboard
        /// </summary>
        public static void RefreshDashboard()
        {
            // With no main form there is no dashboard, so the call is ignored.
            if (UIManager.FrmMain == null)
                return;

            UIManager.FrmMain.RefreshDashboard();
        }

        public static void RegisterVersion(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Users with the Edit right open license management, and so does anyone on a SQLite
            // data source regardless of role. Everyone else only sees a message asking for an
            // administrator.
            if (engine.Role.HasAccess(SecurityRoleDataSourceRight.Edit) || DataSourceManager.IsSQLite)
            {
                ManageLicenses(engine, true);
            }
            else
            {
                UIManager.ShowMessage(MsgResources.AskYourAdministratorToAssignLicense);
            }
        }

        /// <summary>
        ///     Renames the group.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="ignoreID">Object id to exclude from the modification</param>
        public static void RenameGroup(ConnectionEngine engine, string oldValue, string newValue, Guid ignoreID)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var dataSource = engine.DataSource;

            if (dataSource == null)
                return;

            // Picks connections that have no group, or whose Group followed by ";" starts with
            // GroupMain followed by ";". The appended separator keeps GroupMain "Web" from
            // matching Group "WebApps", since "WebApps;" does not start with "Web;". The
            // comparison is ordinal and case-sensitive, and this one filtered array feeds all
            // three rename strategies below.
            var connections = engine.Connections.Where(c => String.IsNullOrEmpty(c.Group) || (String.Concat(c.Group, ";").StartsWith(String.Concat(c.GroupMain, ";"), StringComparison.Ordinal))).ToArray();

            // The strategy depends on what the data source supports, checked in this order:
            // child-group rename, then single-group rename, then a rename of each connection.
            if (dataSource.SupportsChildGroupRename)
            {
                // Only a Group entry whose Group equals oldValue exactly is renamed. If there is
                // no such entry, nothing changes.
                var connection = connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == oldValue);

                if (connection == null)
                    return;

                // ReplaceGroup reports whether the group value changed, and a save happens only
                // when it did.
                if (connection.ReplaceGroup(oldValue, newValue))
                {
                    ConnectionManager.SaveConnection(engine, connection);

                    // While offline, the rename is also written to the offline store for the whole
                    // filtered set, and the connections are then reloaded from that store.
                    if (engine.IsOffline)
                    {
                        OfflineManager.SaveRenameToOffline(engine, connections, oldValue, newValue);
                        ConnectionManager.LoadConnectionsFromOffline(engine, true);
                    }
                }
            }
            else if (dataSource.SupportsSingleGroupRename)
            {
                // Same lookup as the child-group case, but there is no offline follow-up.
                var connection = connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == oldValue);

                if (connection == null)
                    return;

                if (connection.ReplaceGroup(oldValue, newValue))
                {
                    ConnectionManager.SaveConnection(engine, connection);
                }
            }
            else
            {
                // Fallback: every filtered connection except ignoreID has its group replaced, and
                // only the changed ones are cloned (Clone(true)) and saved. The clones are saved,
                // not the originals.
                var connectionToSave = new List<Connection>();

                foreach (var connection in connections)
                {
                    if (connection.ID != ignoreID)
                    {
                        if (connection.ReplaceGroup(oldValue, newValue))
                        {
                            connectionToSave.Add(connection.Clone(true));
                        }
                    }
                }

                // No changes means nothing is saved. A single change is saved without a batch.
                // Several changes are saved inside BeginBatch/EndBatch, and the finally block
                // closes the batch even if one of the saves throws.
                switch (connectionToSave.Count)
                {
                    case 0:
                        return;
                    case 1:
                        ConnectionManager.SaveConnection(dataSource, connectionToSave[0]);
                        break;
                    default:
                        dataSource.BeginBatch(engine);
                        try
                        {
                            connectionToSave.ForEach(c => ConnectionManager.SaveConnection(dataSource, c));
                        }
                        finally
                        {
                            dataSource.EndBatch(engine);
                        }
                        break;
                }
            }
        }

        /// <summary>
        ///     Resolves the password.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string ResolvePassword(ConnectionEngine engine, string value)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // The data source of the checked engine does the actual resolution.
            return engine.DataSource.ResolvePassword(value);
        }

        public static string ResolvePasswordHistory(ConnectionEngine engine, Connection connection, PasswordHistory passwordHistory)
        {
            return DataSourceManager.ResolvePasswordHistory(engine, connection, passwordHistory);
        }

        /// <summary>
        /// Resolves the passwords
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionToResolve">The connection to resolve.</param>
        /// <param name="openConnectionParameters">The OpenConnection parameter</param>
        public static void ResolvePasswords(ConnectionEngine engine, Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            // In SelectPassword and SelectUsernameAndPassword modes, resolution is skipped. Null
            // parameters always lead to resolution.
            if (openConnectionParameters != null)
                if (openConnectionParameters.Mode == OpenConnectionMode.SelectPassword || openConnectionParameters.Mode == OpenConnectionMode.SelectUsernameAndPassword)
                    return;

            DataSourceManager.ResolvePasswords(engine, connectionToResolve);
        }

        /// <summary>
        /// Resolves the passwords
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionToResolve">The connection to resolve.</param>
        /// <param name="attachment">The attachment</param>
        public static void ResolvePasswords(ConnectionEngine engine, Connection connectionToResolve, AttachmentItem attachment)
        {
            DataSourceManager.ResolvePasswords(engine, connectionToResolve, attachment);
        }

        public static void RevokeTemporaryAccess(ConnectionEngine engine, IConnectionSource connectionSource)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            Connection target;

            // With the root selected, the engine's root connection is the target. Otherwise it is
            // the current connection together with its group.
            if (!connectionSource.IsConnectionRootSelected)
            {
                target = connectionSource.CurrentConnectionWithGroup;
            }
            else
            {
                target = engine?.RootConnection;
            }

            if (target == null)
                return;

            // Looks up the active requests on the target for the current user. The user ID is null
            // when the context has no user.
            AccessRequestEntity[] activeRequests = TemporaryAccessManager.GetActiveAccessRequests(engine, target.ID, engine.DataSource.Context.User?.UserID, true, engine.DataSource.IsHub, true);
            
            // With no active request there is nothing to revoke and nothing to refresh.
            if (activeRequests == null || activeRequests.Length < 1)
                return;

            // A failed or declined revoke stops here, before any state or view refresh.
            if (!TemporaryAccessManager.RevokeTemporaryAccess(engine, activeRequests))
                return;

            // Connection states are refreshed first, then the dashboard and the view pick up the
            // new access state.
            ConnectionStateManager.RefreshConnectionStates(engine);

            UIManager.FrmMain?.RefreshDashboard();
            
            UIManager.RefreshView();
        }

        public static void ResetAllSavedCredentials(ConnectionEngine engine, IConnectionSource source)
        {
            // The two reset actions share the same prepare-and-validate steps. The confirmation
            // question is asked only after validation passes, and answering No leaves every
            // connection unchanged.
            var connectionsToLoad = PrepareBatchEdit(engine, false, source);

            if (!ValidateBatchEdit(engine, connectionsToLoad))
                return;

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmResetAllCredential))
            {
                // BatchEdit applies the lambda to each prepared connection.
                BatchEdit(engine, connectionsToLoad, aConnection => aConnection.ClearCredential(), source);
            }
        }

        public static void ResetAllSavedPasswords(ConnectionEngine engine, IConnectionSource source)
        {
            var connectionsToLoad = PrepareBatchEdit(engine, false, source);

            if(!ValidateBatchEdit(engine,connectionsToLoad))
                return;

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmResetPassword))
            {
                BatchEdit(engine, connectionsToLoad, aConnection => aConnection.ClearPassword(), source);
            }
        }

        /// <summary>
        ///     Resolves the sensitive.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string ResolveSensitive(ConnectionEngine engine, string value)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            return engine.DataSource.ResolveSensitive(value);
        }

        /// <summary>
        ///     Resolves the sensitive or password.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		public static string ResolveSensitiveOrPasswordFromType(ConnectionEngine engine, string value)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // The value is parsed to read its sensitive-property type. Any type other than
            // Sensitive goes to password resolution. Both branches pass the engine through
            // AssertNotNull again.
            return Connection.LoadSensitivePropertyFromValue(value).Type != SensitivePropertyType.Sensitive
                ? ResolvePassword(engine, value) 
                : ResolveSensitive(engine, value);
        }

        /// <summary>
        /// Resolves the password
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionToResolve">The connection to resolve.</param>
        /// <param name="passwordHistory">The PasswordHistory to resolve.</param>
        /// <returns></returns>
        public static string ResolveSensitiveHistory(ConnectionEngine engine, Connection connectionToResolve, PasswordHistory passwordHistory)
        {
            return DataSourceManager.ResolveSensitiveHistory(engine, connectionToResolve, passwordHistory);
        }

        public static string ResolveSensitiveOrPassword(ConnectionEngine engine, string value, bool isSensitive)
        {
            // Unlike the type-based overload, this one lets the caller pick the path with a flag
            // instead of parsing the value.
            return isSensitive ? ResolveSensitive(engine, value) : ResolvePassword(engine, value);
        }

        /// <summary>
        /// Resolves the sensitive
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionToResolve">The connection to resolve.</param>
        public static void ResolveSensitives(ConnectionEngine engine, Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(engine, connectionToResolve);
        }

        /// <summary>
        ///     Resolves the sensitives and passwords.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connections">The connections.</param>
        public static void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection[] connections)
        {
            // The wait indicator stays up for the whole array. Each connection has its sensitive
            // values resolved before its passwords, the same order as the single-connection
            // overload.
            UIManager.ShowWaitProgress(MsgResources.ResolvingCredentials);

            foreach (var connection in connections)
            {
                DataSourceManager.ResolveSensitives(engine, connection);
                DataSourceManager.ResolvePasswords(engine, connection);
            }

            UIManager.HideWaitProgress();
        }

        /// <summary>
        /// Resolves the sensitives and passwords.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionToResolve">The connection to resolve.</param>
        public static void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(engine, connectionToResolve);
            DataSourceManager.ResolvePasswords(engine, connectionToResolve);
        }

        /// <summary>
        /// Saves the as administration dashboard over view.
        /// </summary>
        public static void SaveAsRootDashboardOverView()
        {
            // The dashboard instance only acts as a gate; the save itself is a static call. This
            // variant requires the root to be selected.
            if (EmbeddedViewManager.Dashboard?.IsRootSelected == true)
            {
                DashboardSecondaryView.SaveAsRootDashboardOverView();
            }
        }

        /// <summary>
        /// Saves the as administration dashboard over view.
        /// </summary>
        public static void SaveAsAdministrationDashboardOverView()
        {
            // Does nothing when no dashboard view exists.
            EmbeddedViewManager.Dashboard?.SaveAsAdministrationDashboardOverView();
        }

        /// <summary>
        /// Saves the as root dashboard overview.
        /// </summary>
        public static void SaveAsRootPamDashboardOverview()
        {
            // Same static save as the root overview, but gated only on a dashboard existing, not
            // on the root being selected.
            if (EmbeddedViewManager.Dashboard != null)
            {
                DashboardSecondaryView.SaveAsRootDashboardOverView();
            }
        }

        /// <summary>
        ///     Sign out Daldevel account.
        /// </summary>
        public static void SignOutRDMOAccount()
        {
            // Control states are updated after logout so that the UI reflects the signed-out
            // state.
            CloudManager.Logout(true);
            UIManager.FrmMain.SetControlStates();
        }

        /// <summary>
        /// Select the specified connection.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="connectionId">Connection id to select</param>
        /// <returns>True if the connection as been found and selected.</returns>
        public static bool SelectConnection(ConnectionEngine engine, string connectionId)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Looks the ID up in the given engine only. If it is not found, the method returns
            // false without touching the UI.
            var connectionToSelect = engine.FindConnection(connectionId);

            if (connectionToSelect == null)
                return false;

            UIManager.FrmMain.SelectConnection(connectionToSelect);

            return true;
        }

        public static void SelectDataSource(Guid dataSourceId)
        {
            // An empty ID and a missing main form are both ignored.
            if (dataSourceId == Guid.Empty)
                return;

            if (UIManager.FrmMain == null)
                return;

            UIManager.FrmMain.SelectDataSource(dataSourceId);
        }

        /// <summary>
        ///     Shows the access request list.
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="status">The request status.</param>
        public static void ShowAccessRequestList(ConnectionEngine engine, AccessRequestStatus status)
        {
            // The dialog is disposed as soon as Run returns.
            using (var dlg = new ViewTemporaryAccessRequestsWindow(engine, status))
            {
                dlg.Run();
            }
        }

        /// <summary>
        /// Shows the diagnostic.
        /// </summary>
        /// <param name="engine">Engine</param>
        public static void ShowDiagnostic(ConnectionEngine engine)
        {
            // ShowSingleton builds the view model with the factory, and Reload runs on every call,
            // so a view that is already open is shown with fresh data.
            var view = ViewLocator.ShowSingleton(() => new SystemDiagnosticViewModel(engine));

            view.ViewModel.Reload();
            view.Show();
        }

        /// <summary>
        /// Shows the network scan.
        /// </summary>
        public static void ShowNetworkScan()
        {
            EmbeddedViewManager.FocusNetworkScanView();
        }

        /// <summary>
        /// Shows the profiler.
        /// </summary>
        public static void ShowProfiler()
        {
            // An existing profiler window is brought forward. Any other non-null viewer blocks
            // opening a new one. Only when no viewer exists is a window created, registered with
            // ProfileManager, cleared and shown.
            if (ProfileManager.Viewer is ProfilingViewerWindow window)
            {
                window.Present();
                return;
            }

            if (ProfileManager.Viewer != null)
                return;
            
            window = new ProfilingViewerWindow();
            ProfileManager.Viewer = window;

            window.ClearAll();
            window.Show();
        }


        /// <summary>
        /// Shown Handbook Documentation for engine
        /// </summary>
        public static void ShowHandbookSearch(ConnectionEngine engine)
        {
            // Focus is tried on the existing window first. A new window replaces the reference
            // when none exists or the old one did not take focus.
            UIManager.FrmHandbookSearch?.GrabFocus();
            //recreate the window if it is missing or did not take the focus
            if (UIManager.FrmHandbookSearch is null || !UIManager.FrmHandbookSearch.IsFocus)
            {
                UIManager.FrmHandbookSearch = new HandbookSearchWindow(engine);
                UIManager.FrmHandbookSearch.ShowAll();
            }
        }

        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }


        public static void SelectAndOpen(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (source?.CurrentConnection == null)
                return;

            // The selection is remembered because switching repositories can change what the
            // source has selected.
            var currentConnection = source.CurrentConnection;

            // Select the connection in the correct engine
            SwitchToConnectionRepository(engine, source.CurrentConnection);

            // If the switch cleared the selection or landed on a different connection ID, nothing
            // is opened, so the wrong connection is never launched.
            if (source?.CurrentConnection == null)
                return;
            if (source.CurrentConnection.ID != currentConnection.ID)
                return;

            // Whether a group is selected is passed along to OpenConnections.
            OpenConnections(engine, OpenConnectionMode.Normal, source, source.IsGroupSelected);
        }

        public static void ShowForum()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteForum, TrackingManager.CampaignHelp);
        }

        public static void ShowHelp()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteHelp, TrackingManager.CampaignHelp);
        }

        public static void ShowHome()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteHome, TrackingManager.CampaignHelp);
        }

        public static void SwitchToConnectionRepository(ConnectionEngine engine, Connection currentConnection, bool changeViewMode = true)
        {
            if (currentConnection == null)
                return;
            EngineCurrencyManager.AssertNotNull(ref engine);

            // In Vault mode, the deleted check runs only when the engine's repository is the
            // current one. In every other mode it always runs. A deleted connection stops the
            // switch.
            if (engine.VaultMode == VaultMode.Vault)
            {
                if (engine.RepositoryID == RepositoryManager.RepositoryID
                    && SELROVIAConnectionManager.IsSelectedConnectionDeleted(engine, currentConnection.IDString))
                {
                    return;
                }
            }
            else if (SELROVIAConnectionManager.IsSelectedConnectionDeleted(engine, currentConnection.IDString))
            {
                return;
            }

            // Each vault mode forces a matching view mode. DataSource and Macro switch only when
            // not already active.
            switch (engine.VaultMode)
            {
                case VaultMode.DataSource:
                {
                    if (UIManager.ViewMode != ViewMode.DataSource)
                        UIManager.ViewMode = ViewMode.DataSource;
                    
                    break;
                }
                case VaultMode.Macro:
                {
                    if (UIManager.ViewMode != ViewMode.Macro)
                        UIManager.ViewMode = ViewMode.Macro;
                    
                    break;
                }
                case VaultMode.Vault:
                {
                    // When the engine belongs to a repository other than the current one, the
                    // repository is changed to the engine's own repository ID and the repository
                    // list is refreshed.
                    if (engine.RepositoryID != RepositoryManager.RepositoryID)
                    {
                        // Empty the selection
                        RepositoryManager.ChangeRepository(engine, engine.RepositoryID.ToGuid());

                        UIManager.FrmMain.RefreshRepositories();
                    }

                    if (changeViewMode)
                    {
                        // Credential, Database, DataSource and Macro views cannot show vault
                        // entries, so they fall back to Normal when changeViewMode is true.
                        if (UIManager.ViewMode == ViewMode.Credential || 
                            UIManager.ViewMode == ViewMode.Database || 
                            UIManager.ViewMode == ViewMode.DataSource || 
                            UIManager.ViewMode == ViewMode.Macro)
                        {
                            UIManager.ViewMode = ViewMode.Normal;
                        }
                    }
                    
                    break;
                }
            }

            // The view is refreshed before the selection so that the connection can be found in
            // the rebuilt view. The result of the selection is ignored here.
            UIManager.RefreshView();

            SelectConnection(engine, currentConnection.ID.ToString());
        }

        public static bool SwitchConnectionRepository(ConnectionEngine engine, Connection currentConnection, bool changeViewMode = true)
        {
            // Unlike SwitchToConnectionRepository, this variant has no null or engine check, runs
            // the deleted check in every mode, changes to the connection's own repository ID, and
            // returns whether the selection succeeded.
            if (SELROVIAConnectionManager.IsSelectedConnectionDeleted(engine, currentConnection.ID.ToString()))
                return false;
         
            switch (engine.VaultMode)
            {
                case VaultMode.DataSource:
                {
                    if (UIManager.ViewMode != ViewMode.DataSource) 
                        UIManager.ViewMode = ViewMode.DataSource;
                    
                    break;
                }
                case VaultMode.Macro:
                {
                    if (UIManager.ViewMode != ViewMode.Macro) 
                        UIManager.ViewMode = ViewMode.Macro;
                    
                    break;
                }
                case VaultMode.Vault:
                {
                    // The comparison uses the engine's repository, but the change targets the
                    // repository ID stored on the connection.
                    if (engine.RepositoryID != RepositoryManager.RepositoryID)
                    {
                        // Empty the selection
                        RepositoryManager.ChangeRepository(engine, currentConnection.RepositoryID.ToGuid());

                        UIManager.FrmMain.RefreshRepositories();
                    }

                    if (changeViewMode)
                    {
                        if (UIManager.ViewMode == ViewMode.Credential || 
                            UIManager.ViewMode == ViewMode.Database || 
                            UIManager.ViewMode == ViewMode.DataSource || 
                            UIManager.ViewMode == ViewMode.Macro)
                        {
                            UIManager.ViewMode = ViewMode.Normal;
                        }
                    }
                    
                    break;
                }
            }

            UIManager.RefreshView();

            return SelectConnection(engine, currentConnection.ID.ToString());
        }

        public static RepositoryEntity SelectRepository(ConnectionEngine engine, RepositoryEntity current, RepositoryEntity[] vaultData, bool showVaultAccessRequest = false, bool showFavorite = false, Predicate<RepositoryEntity> filter = null)
        {
            using (SelectRepositoryWindow dlg = new SelectRepositoryWindow(engine, vaultData, current, showVaultAccessRequest, showFavorite))
            {
                // Only OK returns the repository of the chosen favorite entry; any other response
                // returns null.
                return dlg.Run() == DialogCommandResponse.OK ? dlg.FavoriteVaultEntity.Repository : null;
            }
        }


        /// <summary>
        ///     Sign in Daldevel account.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="forceLucidPrompt"></param>
        /// <returns>True if logged in successfully</returns>
        public static bool SignInRDMOAccount(ConnectionEngine engine, bool forceLucidPrompt = false)
        {
            // The result is read after the login attempt, so a cancelled or failed login returns
            // false.
            CloudManager.Login(engine, forceLucidPrompt);
            UIManager.FrmMain.SetControlStates();

            return CloudManager.IsLogged;
        }

        /// <summary>
        /// Shows the advanced search.
        /// </summary>
        /// <param name="engine">Engine</param>
        public static void ShowAdvancedSearch(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // One search window is created lazily and reused. LoadEngine runs on every call so
            // that the window searches the engine that was passed in.
            if (UIManager.AdvancedSearchWindow == null)
                UIManager.AdvancedSearchWindow = new AdvancedSearchWindow();

            UIManager.AdvancedSearchWindow.LoadEngine(engine);
            UIManager.AdvancedSearchWindow.Present();
            UIManager.AdvancedSearchWindow.GrabFocus();
        }
        
        
        // Backup commands
        public static void DoBackupMigration(BaseConnectionDataSource currentDataSource, BaseConnectionDataSource newDataSourceSettings)
        {
            // Disable backup migration in Client 
        }

        public static void ShowBackupHistory(ConnectionEngine engine, BackupHistoryWindow.BackupHistoryMode mode = BackupHistoryWindow.BackupHistoryMode.Manage)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // The window is shown only after the data source passes the readiness check.
            if (!BackupManager.EnsureDataSourceReady(engine.DataSource))
                return;

            // When no backup is configured, the configuration view opens after the message. The
            // check is then repeated, and the method continues only if the user completed the
            // configuration.
            if (!BackupManager.IsDataSourceConfigured(engine.DataSource))
            {
                UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
                ViewBackupConfiguration(engine.DataSource);

                // Check config
                if (!BackupManager.IsDataSourceConfigured(engine.DataSource))
                    return;
            }

            BackupHistory selectedBackup;

            using (BackupHistoryWindow dlg = new BackupHistoryWindow(engine, mode))
            {
                dlg.LoadBackupHistory(true);

                // Any response other than OK ends the flow without restoring.
                if (dlg.Run() != DialogCommandResponse.OK)
                    return;

                // In Migrate mode, confirming the window ends the flow; only the other modes
                // continue on to the restore wizard.
                if (mode == BackupHistoryWindow.BackupHistoryMode.Migrate)
                    return;

                // Only the first selected backup is restored.
                selectedBackup = dlg.SelectedBackupHistory[0];
            }

            if (selectedBackup == null) return;

            // The view is refreshed only when the restore wizard is confirmed.
            using (var restoreWizard = new BackupRestoreWizardWindow(selectedBackup))
            {
                if (restoreWizard.Run() == DialogCommandResponse.OK)
                {
                    UIManager.RefreshView();
                }
            }
        }

        public static void ShowBackupRestoreWizard(ConnectionEngine engine)
        {
            // Restore mode goes through the same readiness and configuration checks as the full
            // history.
            ShowBackupHistory(engine, BackupHistoryWindow.BackupHistoryMode.Restore);
        }

        /// <summary>
        /// Shows the create / edit on offline dialog.
        /// </summary>
        /// <param name="engine">The source engine of the connection editor.</param>
        /// <param name="parameters">Parameters to use in the dialog.</param>
        /// <returns></returns>
        public static DialogResult ShowConnectionEditor(ConnectionEngine engine, ConnectionEditorParameters parameters)
        {
            // Accept from the editor maps to OK, and every other response maps to Cancel. The
            // editor is disposed once it closes.
            using (var frmConnection = ConnectionEditorManager.GetEditor(engine, parameters))
            {
                return frmConnection.Run() == DialogCommandResponse.Accept ? DialogResult.OK : DialogResult.Cancel;
            }
        }
    }
}
