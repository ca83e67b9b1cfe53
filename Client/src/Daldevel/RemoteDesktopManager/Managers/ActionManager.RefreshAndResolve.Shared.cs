// Members of ActionManager moved whole from ActionManager.ShowTools.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using Client.Windows;
using Client.Windows.DataSourceManagement;
using Client.Windows.Entities;
using Client.Windows.Forms.Wizards;
using Client.Windows.Tools;
using Core;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Forms;
using System;
using Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Client.Managers;
using Client.Mvc;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Tools;
using Client.Tools.Attributes;
using Client.Tools.DataBinding;
using Client.Tools.ScriptRunner;
using Client.Tools.ScriptRunner.Instances;
using Client.Tools.ScriptRunner.Instances.SQLInstanceSource;
using Client.Views.Dashboard;
using Client.Windows.Dialogs;
using Client.Windows.ManageVaultDriver;
using Client.Windows.TemporaryAccess;
using Daldevel.Licensing;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RemoteConsole;
using Daldevel.RemoteDesktopManager.RPCClient;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void PrepareAddConnection(IConnectionSource source, Connection connection)
        {
            if (source is null || connection is null)
            {
                return;
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = source.CurrentGroup;
            }
        }

        public static bool QuitApplication(bool saveOpenedConnections = true)
        {
            // The offline manager is closed before the re-entry guard, so it happens even when a
            // close is already running.
            OfflineManager.Close();

            // A second quit request while one is in progress is refused and returns false.
            if (IsClosing)
            {
                return false;
            }
            try
            {
                IsClosing = true;

                // Skip the quit prompt when exit confirmation is disabled or when opened connections are checked on close
                var forceClose = !OptionManager.Options.ConfirmExit || OptionManager.Options.CheckOpenedConnectionOnClose && OpenedConnectionManager.HasOpenedConnectionOnClose();
                if (forceClose)
                {
                    return ForceClose(true, true);
                }

                // ForceClose only runs when the user answers yes; the result is true only if both
                // the prompt and the close succeed.
                return UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouWantToQuit, ApplicationManager.ApplicationName)) == DialogResult.Yes && ForceClose(true, true);
            }
            finally
            {
                // The flag is reset even when ForceClose succeeds or throws, so a cancelled or
                // failed quit can be retried.
                IsClosing = false;
            }
        }

        public static void Push(System.Action action)
        {
            if (action is null)
            {
                return;
            }

            // The action list may be filled from several threads, so adds are serialized on the
            // list itself.
            lock (actions)
            {
                actions.Add(action);
            }
        }

        public static void RefreshAllVaults(bool force = false)
        {
            var dataSource = ConnectionManager.DataSource;
            // Refreshing every vault only makes sense when the auto local vault offline mode is
            // allowed for this data source.
            if (!dataSource.AllowOffline(dataSource.Engine, OfflineMode.Auto, false))
            {
                return;
            }

            if (!force && !ConnectionManager.DataSourceSettings.PromptRefreshAllVaultsOnStartup)
            {
                return;
            }

            var repositories = RepositoryManager.Repositories;
            if (ArrayUtils.IsNullOrEmpty(repositories))
            {
                return;
            }

            // With a single vault there is nothing besides the current one to refresh.
            if (repositories.Length <= 1)
            {
                return;
            }

            if (!force)
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToRefreshAllVaults))
                {
                    return;
                }
            }

            UIManager.ShowWaitProgress(MsgResources.RefreshingAllVaults);

            try
            {
                var currentRepository = RepositoryManager.Repository;

                // Switching to each other vault in turn makes it load and refresh; the current
                // vault is skipped here and reselected last.
                foreach (var repository in repositories)
                {
                    if (repository.ID == currentRepository.ID)
                    {
                        continue;
                    }

                    RepositoryManager.ChangeRepository(repository.ID);
                }

                // Switches back so the user ends on the vault they started in, even though that
                // vault is loaded again.
                RepositoryManager.ChangeRepository(currentRepository.ID);
            }
            finally
            {
                // The wait dialog is hidden even if a vault switch throws.
                UIManager.HideWaitProgress();
            }
        }

        public static void RemoveFromLocalFavorite(IConnectionSource source)
        {
            if (OfflineManager.IsOffline || EngineCurrencyManager.CurrentUIEngine.IsReadOnly)
            {
                return;
            }
            // A group selection counts as a valid source even when no single connection is
            // current.
            if (source is null || source.CurrentConnection is null && source.CurrentConnectionWithGroup is null)
            {
                return;
            }

            var favorites = FavoriteManager.GetFavorites(FavoriteView.All);
            // Confirmation is only asked in the favorites view when every favorite is selected and
            // there are more than three of them. With three or fewer, they are removed without a
            // prompt.
            if (FavoriteManager.IsCurrent && source.CurrentConnections.Length == favorites.Length && favorites.Length > 3)
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToRemoveAllYourFavorites))
                {
                    return;
                }
            }

            foreach (var connection in source.CurrentConnections)
            {
                FavoriteManager.RemoveFromFavorite(connection);
            }

            source.RefreshView(false);
            // Both the source view and the full connection view are reloaded, because a favorite
            // may be shown in both.
            UIManager.FrmMain.LoadAllConnectionView(true);
        }

        public static void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Default)
        {
            // The debug log is cleared only when the refresh targets the engine shown in the UI.
            if (engine is null || engine == EngineCurrencyManager.CurrentUIEngine)
            {
                LogManager.LogDebug("~~CLEAR~~", DebugLevel.Verbose, false);
            }

            using (DebugStopwatchManager.Create("ActionManager.RefreshConnections", level: ProfilerLevel.Additional))
            {
                if (UIManager.FrmMain is null)
                {
                    return;
                }

                var isDataSourceRefresh = mode.HasFlag(RefreshConnectionsMode.DataSource);

                // A data source refresh defaults to the data source engine; any other refresh
                // defaults to the current UI engine.
                engine ??= isDataSourceRefresh ? EngineCurrencyManager.DataSourceEngine : EngineCurrencyManager.CurrentUIEngine;
                if (engine is null)
                {
                    return;
                }

                var dataSource = engine.DataSource;
                // A cancel flag left over from an earlier operation is cleared so this refresh is
                // not cut short.
                dataSource.UserCancelled = false;

                // While offline, clearing the cache drops the offline copy, so the user must
                // confirm first.
                if (OfflineManager.IsOffline && (isDataSourceRefresh || resetCache) && !UIManager.ShowConfirmationMessage(MsgResources.YoureAboutToClearYourOfflineCacheAreYouSureYouWantToContinue))
                {
                    return;
                }

                // Offline state is captured before GoOnline below changes it; it decides whether
                // the data source list must be reloaded.
                var isOffline = dataSource.IsOffline;

                // Check if there is local modifications before switching back to online mode
                if (isDataSourceRefresh && engine.IsOffline && OfflineManager.HasOfflineChanges(engine) && !UIManager.ShowConfirmationMessage(MsgResources.YouWillLoseAllYourOfflineModificationsDoYouWantToContinue))
                {
                    return;
                }

                RepositoryManager.SetForcePrompt(dataSource);

                if (!isDataSourceRefresh && goonline)
                {
                    OfflineManager.GoOnline(dataSource);
                }

                // The cache is reset and the offline file cleared before going online, so the next
                // load comes from the source rather than from stale data.
                if (isDataSourceRefresh || resetCache)
                {
                    ConnectionManager.ResetCache(dataSource.Context);
                    OfflineManager.ClearOfflineFile(dataSource.Engine);
                    OfflineManager.GoOnline(dataSource);
                }

                if (isDataSourceRefresh)
                {
                    var globalEngine = dataSource.GlobalVaultDataSource.Engine;
                    // Clearing the cache ID and version of the global vault engine forces a full
                    // reload of its connections.
                    globalEngine.ConnectionCacheID = null;
                    globalEngine.ConnectionCacheVersion = null;
                }

                // User-dependent data is reset on a full data source refresh or when asked: the
                // vault list, and the private vault of the user.
                if (isDataSourceRefresh || resetUserInfo)
                {
                    dataSource.ResetUserCache();
                    RepositoryManager.ResetCache();
                    RepositoryManager.Refresh(false);
                    PrivateConnectionService.Refresh(dataSource.UserVaultDataSource);
                }

                if (isOffline)
                {
                    UIManager.FrmMain.RefreshDataSources();
                }

                // A repository change needs its own refresh path instead of the plain view
                // refresh.
                if (changingRepository)
                {
                    UIManager.FrmMain.RefreshViewChangeRepository(true);
                }
                else
                {
                    UIManager.FrmMain.RefreshView(true);
                }
            }
        }

        public static void RefreshDashboard()
        {
            UIManager.FrmMain?.RefreshDashboard();
        }

        public static void RenameGroup(string oldValue, string newValue, Guid ignoreID)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;

            var dataSource = engine.DataSource;
            if (dataSource is null)
            {
                return;
            }

            // Keeps connections without a group, or whose group starts with their own main group.
            // The ";" suffix makes sure a folder only matches on whole path segments.
            var connections = engine.Connections.Where(c => string.IsNullOrEmpty(c.Group) || (c.Group + ";").StartsWith(c.GroupMain + ";", StringComparison.Ordinal)).ToArray();

            // If the data source supports child or single group rename, only the folder entry is
            // renamed and saved. Otherwise every matching connection is rewritten one by one.
            if (dataSource.SupportsChildGroupRename)
            {
                var group = connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == oldValue);
                if (group != null && group.ReplaceGroup(oldValue, newValue))
                {
                    var dataSourceWrapper = DataSourceManager.FromConnection(group);
                    ConnectionManager.SaveConnection(dataSourceWrapper, group);
                    // While offline, the rename is also written to the offline copy and
                    // connections are reloaded from it, so the view reflects the new path.
                    if (OfflineManager.IsOffline)
                    {
                        OfflineManager.SaveRenameToOffline(dataSource, connections, oldValue, newValue);
                        ConnectionManager.LoadConnectionsFromOffline(dataSource.Engine, true);
                    }
                }
            }
            else if (dataSource.SupportsSingleGroupRename)
            {
                var group = connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == oldValue);
                if (group != null && group.ReplaceGroup(oldValue, newValue))
                {
                    var dataSourceWrapper = DataSourceManager.FromConnection(group);
                    ConnectionManager.SaveConnection(dataSourceWrapper, group);
                }
            }
            else
            {
                var connectionsToSave = new List<Connection>();
                foreach (var c in connections)
                {
                    // The entry with ignoreID is skipped, so the caller can exclude a connection
                    // it saves itself.
                    if (c.ID == ignoreID)
                    {
                        continue;
                    }

                    if (c.ReplaceGroup(oldValue, newValue))
                    {
                        // A clone of the connection ReplaceGroup has changed is what gets saved.
                        connectionsToSave.Add(c.Clone());
                    }
                }

                if (connectionsToSave.Count == 0)
                {
                    return;
                }

                // A single change is saved without opening a batch.
                if (connectionsToSave.Count == 1)
                {
                    ConnectionManager.SaveConnection(dataSource, connectionsToSave[0]);
                    return;
                }

                // Several saves are wrapped in one batch, and EndBatch runs even if a save throws.
                dataSource.BeginBatch();
                try
                {
                    connectionsToSave.ForEach(c => ConnectionManager.SaveConnection(dataSource, c));
                }
                finally
                {
                    dataSource.EndBatch();
                }
            }
        }

        public static string ResolvePassword(string value)
        {
            return DataSourceManager.ResolvePassword(value);
        }

        public static string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return DataSourceManager.ResolvePasswordHistory(connection, passwordHistory);
        }

        public static void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            // Passwords are not resolved when saving a document or sending to WinRDP.
            if (openConnectionParameters?.Mode is OpenConnectionMode.SaveDocument or OpenConnectionMode.SendToWinRDP)
            {
                return;
            }

            DataSourceManager.ResolvePasswords(connectionToResolve, (ConnectionEngine)null);
        }

        public static void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            DataSourceManager.ResolvePasswords(connectionToResolve, attachment);
        }

        public static string ResolveSensitive(string value)
        {
            return DataSourceManager.ResolveSensitive(value);
        }

        public static string ResolveSensitiveOrPasswordFromType(string value)
        {
            // Values that are not placeholders are resolved as passwords; only placeholders go
            // through sensitive resolution.
            if (Connection.LoadSensitivePropertyFromValue(value).Type != SensitivePropertyType.PlaceHolder)
            {
                return ResolvePassword(value);
            }

            return ResolveSensitive(value);
        }

        public static string ResolveSensitiveHistory(Connection connectionToResolve, PasswordHistory passwordHistory)
        {
            return DataSourceManager.ResolveSensitiveHistory(connectionToResolve, passwordHistory);
        }

        public static string ResolveSensitiveOrPassword(string value, bool isSensitive)
        {
            return isSensitive ? ResolveSensitive(value) : ResolvePassword(value);
        }

        public static void ResolveSensitives(Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(connectionToResolve);
        }

        /// <summary>Methode to resolve the sensitive details and the password for the list of connection passed.</summary>
        /// <param name="connections">Connections to resolved</param>
        public static void ResolveSensitivesAndPasswords(Connection[] connections, ConnectionEngine engine = null)
        {
            // The wait dialog is not hidden if a resolve throws.
            UIManager.ShowWaitProgress(MsgResources.ResolvingCredentials);

            foreach (var connection in connections)
            {
                DataSourceManager.ResolveSensitives(connection, engine);
                DataSourceManager.ResolvePasswords(connection, engine);
            }

            UIManager.HideWaitProgress();
        }

        public static void ResolveSensitivesAndPasswords(IEnumerable<Connection> connections)
        {
            ResolveSensitivesAndPasswords(connections.ToArray());
        }

        public static void ResolveSensitivesAndPasswords(Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(connectionToResolve);
            DataSourceManager.ResolvePasswords(connectionToResolve);
        }

        public static bool SelectConnection(string connectionId)
        {
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionId);
            if (connection is null)
            {
                return false;
            }

            UIManager.FrmMain.SelectConnection(connection);
            return true;
        }

        public static void SelectDataSource(Guid dataSourceId)
        {
            if (dataSourceId == Guid.Empty)
            {
                return;
            }

            UIManager.FrmMain?.SelectDataSource(dataSourceId);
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

        public static bool SwitchConnectionRepository(Connection currentConnection, bool changeViewMode = true)
        {
            if (SELROVIAConnectionManager.IsSelectedConnectionDeleted(currentConnection.ID.ToString()))
            {
                return false;
            }

            var engine = EngineCurrencyManager.FromConnection(currentConnection);

            // The vault kind decides the view: credential and private vaults get their own views,
            // while repository entries may need a vault switch.
            switch (engine.VaultMode)
            {
                case VaultMode.Credentials:
                    if (UIManager.ViewMode != ViewMode.Credential)
                    {
                        UIManager.ViewMode = ViewMode.Credential;
                    }

                    break;

                case VaultMode.Private:
                    if (UIManager.ViewMode != ViewMode.PrivateMode)
                    {
                        UIManager.ViewMode = ViewMode.PrivateMode;
                    }

                    break;

                case VaultMode.Repository:
                    if (engine.RepositoryID != RepositoryManager.RepositoryID)
                    {
                        RepositoryManager.ChangeRepository(currentConnection.RepositoryID.ToGuid());
                        UIManager.FrmMain.RefreshRepositories();
                    }

                    if (changeViewMode)
                    {
                        // These views cannot show repository entries, so the view falls back to
                        // Connections.
                        if (UIManager.ViewMode == ViewMode.Passwords || UIManager.ViewMode == ViewMode.TemporaryProtectedByPassword ||
                            UIManager.ViewMode == ViewMode.Credential     || UIManager.ViewMode == ViewMode.PrivateMode)
                        {
                            UIManager.ViewMode = ViewMode.Connections;
                        }
                    }

                    break;
            }

            UIManager.RefreshView();

            return SelectConnection(currentConnection.ID.ToString());
        }

        public static void RegisterVersion()
        {
            // SQLite data sources may always manage licenses, whatever the role rights are.
            if (EngineCurrencyManager.CurrentUIEngine.Role.HasAccess(SecurityRoleDataSourceRight.RegisterVersion) || DataSourceManager.IsSQLite)
            {
                ManageLicenses(true);
            }
            else
            {
                UIManager.ShowMessage(MsgResources.AskYourAdministratorToAssignLicense);
            }
        }

        public static void RevokeTemporaryAccess(IConnectionSource connectionSource)
        {
            // Looks up the current user's active requests for this entry. Null or empty means
            // there is nothing to revoke.
            var accessRequest = TemporaryAccessManager.GetActiveAccessRequests(connectionSource.CurrentConnection.ID, EngineCurrencyManager.EngineOrDefault(connectionSource.CurrentConnection).Context.User.UserID, true, DataSourceManager.IsHub);
            if (accessRequest is null || accessRequest.Length < 1)
            {
                return;
            }

            // Views are only refreshed when the revoke succeeds.
            if (TemporaryAccessManager.RevokeTemporaryAccess(accessRequest, EngineCurrencyManager.EngineOrDefault(connectionSource.CurrentConnection).DataSource))
            {
                ConnectionStateManager.RefreshConnectionStates();
                UIManager.FrmMain?.RefreshDashboard();
                UIManager.RefreshView();
            }
        }

        public static void SwitchToConnectionRepository(Connection currentConnection, bool changeViewMode = true)
        {
            // The vault is switched first, so the connection is present in the view before it is
            // selected.
            if (currentConnection.RepositoryID != RepositoryManager.RepositoryID)
            {
                RepositoryManager.ChangeRepository(currentConnection.RepositoryID.ToGuid());
                UIManager.FrmMain.RefreshRepositories();
            }

            // If the entry was deleted, the method stops after the vault switch and does not
            // select it.
            if (SELROVIAConnectionManager.IsSelectedConnectionDeleted(currentConnection.ID.ToString()))
            {
                return;
            }

            if ((FavoriteManager.IsCurrent || SELROVIAConnectionManager.IsCurrent) && changeViewMode)
            {
                UIManager.ViewMode = currentConnection.IsPrivate ? ViewMode.PrivateMode : ViewMode.Connections;
            }

            UIManager.RefreshView();
            SelectConnection(currentConnection.ID.ToString());
        }
    }
}
