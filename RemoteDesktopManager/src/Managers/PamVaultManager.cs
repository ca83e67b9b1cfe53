/*
 * Runs the privileged account (PAM) vault actions of the main window and builds its vault
 * dashboard. Each account action turns a Connection into an account view model through the current
 * engine's Pam sub data source. It then checks checkout state, does its work through
 * PamCheckoutManager, Kernel.UIService or the clipboard, and ends with RefreshUI. The team folder
 * list is loaded lazily from the server and cached in static state, along with the selected
 * CurrentTeamFolder. GenerateRootDashboardOverview reads that selection to query checkouts,
 * account counts and logs, and renders them to HTML with a Handlebars template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.RemoteDesktopManager.Properties;
using HandlebarsDotNet;
using Newtonsoft.Json;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// All state is static, so every window and caller shares the same team folder cache and
    /// current folder.
    /// </summary>
    public static class PamVaultManager
    {
        #region Private members

        /// <summary>
        /// Backing store for Connections; the getter turns a null store into an empty array, so
        /// readers of the property never get null.
        /// </summary>
        private static Connection[] connections;

        /// <summary>
        /// Null means the folders have not been loaded yet. After GetPamVaultsFromServer runs, this
        /// holds either an empty array or the sorted folder list.
        /// </summary>
        private static PamTeamFolderViewModel[] teamFolders;

        #endregion

        #region Properties

        public static Connection[] Connections { get => connections ?? Array.Empty<Connection>(); set => connections = value; }

        /// <summary>
        /// Set by ChangeTeamFolder and by GetPamVaultsFromServer. Dashboard queries use its Id and
        /// skip all server calls when it or its Id is null.
        /// </summary>
        public static PamTeamFolderViewModel CurrentTeamFolder { get; set; }

        public static bool IsCurrent => UIManager.ViewMode == ViewMode.PamVault;

        /// <summary>
        /// True only when all three hold: the data source supports the vault, it is ready, and the
        /// application is not offline.
        /// </summary>
        public static bool IsSupported => ConnectionManager.DataSource.SupportPAMVault &&
                                          ConnectionManager.DataSource.IsReady && !OfflineManager.IsOffline;

        public static PamTeamFolderViewModel[] TeamFolders
        {
            get
            {
                // The first read triggers the server load, which also picks CurrentTeamFolder.
                // Later reads return the cache until GetPamVaultsFromServer is called again
                // directly.
                if (teamFolders is null)
                {
                    GetPamVaultsFromServer();
                }

                return teamFolders;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Does nothing for a null connection or one with no matching account. The result of the
        /// approval process is not checked, and the UI is refreshed either way.
        /// </summary>
        public static void Approve(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            // Each action builds a fresh PamCheckoutManager over the current engine's Pam sub data
            // source; no manager is kept between calls.
            var checkoutManager = new PamCheckoutManager(EngineCurrencyManager.DataSourceEngine.DataSource.Pam);

            checkoutManager.StartApprovalProcess(account);

            RefreshUI(account);
        }

        public static void CancelRequest(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var checkoutManager = new PamCheckoutManager(EngineCurrencyManager.DataSourceEngine.DataSource.Pam);

            checkoutManager.CancelRequest(account);

            RefreshUI(account);
        }

        public static void ChangeTeamFolder(PamTeamFolderViewModel teamFolder)
        {
            // Runs before CurrentTeamFolder changes, so whatever it saves is read while the
            // previous folder is still current.
            Kernel.UIService.SavePamStates();
            CurrentTeamFolder = teamFolder;
            UIManager.FrmMain.RefreshPamConnectionView();
        }

        public static void CheckIn(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var checkoutManager = new PamCheckoutManager(EngineCurrencyManager.DataSourceEngine.DataSource.Pam);

            checkoutManager.CheckIn(account);

            RefreshUI(account);
        }

        public static void CheckOut(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            // Unlike the other actions, the user ID here is read through the sub data source's
            // Parent context rather than engine.Context.
            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);

            checkoutManager.StartCheckoutProcess(account, pamSubDatasource.Parent.Context.User.UserID, engine.DataSourceSettings);

            RefreshUI(account);
        }

        /// <summary>
        /// Returns null when the connection's engine has no Pam sub data source, or when the check
        /// throws; the exception is logged. The wait indicator is hidden in the finally block
        /// whatever happens.
        /// </summary>
        public static PamHeartbeatResult CheckSynchronizationStatus(Connection connection)
        {
            PamHeartbeatResult result = null;
            try
            {
                UIManager.ShowWaitProgress(MsgResources.CheckingSynchronizationStatus);

                // Uses the engine that owns this connection (EngineOrDefault) rather than the
                // current data source engine used by the account actions.
                var dataSource = EngineCurrencyManager.EngineOrDefault(connection).DataSource;

                result = dataSource.Pam?.CheckPamCredentialSynchronizationStatus(connection);
            }
            catch (Exception ex) { LogManager.LogError(ex); }
            finally { UIManager.HideWaitProgress(); }

            return result;
        }

        /// <summary>
        /// Opens a session with the vault account's credentials, in three steps. First, a checkout
        /// gate must pass. Then the user picks a session to use as a template. Finally, a clone of
        /// that session receives the account's credentials and is opened.
        /// </summary>
        public static void Connect(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);
            Connection newConnection;

            // When IsBRAROVAN is set, a checkout is started on the spot, and the method goes on
            // only if its NextAction is CreateConnectionAndOpenEntry. The property pattern fails
            // for a null result as well as for any other action.
            if (pamSubDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                // Otherwise the user must already hold an active checkout of this account among
                // the account's cached checkouts.
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not { } pamCheckout)
                {
                    return;
                }

                // The checkout is fetched again from the server, so the expiry test below uses the
                // server's start time and duration rather than the cached copy.
                var checkoutFromServer = pamSubDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                // Expiry is the start time plus Duration minutes, compared with local
                // DateTime.Now. For example, a start of 10:00 with Duration 30 ends at 10:30, so
                // at 10:31 the method returns. A missing start time becomes DateTime.MinValue,
                // which makes the checkout count as expired.
                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            // Returns when the user picks no session (SelectSessionGlobal returned null).
            if (!TrySelectConnection(out newConnection))
            {
                return;
            }

            // The credentials below are written to a clone, not to the session the user picked.
            var connectionClone = newConnection.Clone();

            string userName;
            string domain;
            string password;

            // With ShouldGetCredentials, the user name and domain come from the brokering
            // credential fetched by account Id. The password is then fetched by that credential's
            // own ID and read out of its SecureString.
            if (pamSubDatasource.ShouldGetCredentials)
            {
                var pamCredential = pamSubDatasource.GetPamCredentialsForBrokeringById(account.Id?.ToString());
                userName = pamCredential.Username;
                domain = pamCredential.Domain;
                password = pamSubDatasource.GetPamPassword(pamCredential.ID.ToString()).FromSecureString();
            }
            else
            {
                var pamConnection = connection.PAM;
                userName = pamConnection.Username;
                // A null or empty domain on the connection is normalized to string.Empty before it
                // is applied.
                domain = string.IsNullOrEmpty(pamConnection.Domain) ? string.Empty : pamConnection.Domain;
                // Without server credentials, the stored PAM password is passed through
                // ActionManager.ResolvePassword before use.
                password = ActionManager.ResolvePassword(pamConnection.Password);
            }

            // The credential is cleared before the three setters run, so the clone carries only
            // the values chosen above.
            connectionClone.ClearCredential();
            connectionClone.SetUserName(userName);
            connectionClone.SetDomain(domain);
            connectionClone.SetPassword(password);

            // Opened with IgnorePAMV3ConflictCheckout, since the checkout gate above has already
            // run for this account.
            ConnectionManager.OpenConnection(connectionClone, new OpenConnectionParameter(OpenConnectionMode.IgnorePAMV3ConflictCheckout));
            RefreshUI(account);
        }

        /// <summary>
        /// Copies a freshly generated one-time code to the clipboard after the same checkout gate
        /// that Connect uses.
        /// </summary>
        public static void CopyOTP(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);

            if (pamSubDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not {} pamCheckout)
                {
                    return;
                }

                var checkoutFromServer = pamSubDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            // A missing account Id is sent as Guid.Empty.
            var otpInfo = pamSubDatasource.GetOTPInfo(account.Id ?? Guid.Empty);
            var otpResult = OtpHelper.Generate(otpInfo.OTPInfo);
            var value = otpResult.Code;
            // An empty generated code shows an error and returns without refreshing the UI.
            if (string.IsNullOrEmpty(value))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMOTP);
                return;
            }

            // The tray notice appears only when ClipboardManager.Copy reports success; the UI is
            // refreshed in both cases.
            if (ClipboardManager.Copy(value))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.Clipboard, ImagePaletteType.Negative));
            }

            RefreshUI(account);
        }

        /// <summary>
        /// Same gate as CopyOTP, but a null connection is rejected up front. The conversion to an
        /// account goes straight through the sub data source instead of the private
        /// ToPamAccountViewModel helper.
        /// </summary>
        public static void CopyPassword(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);

            if (pamSubDatasource.ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            if (pamSubDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not { } pamCheckout)
                {
                    return;
                }

                var checkoutFromServer = pamSubDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            string password;

            if (pamSubDatasource.ShouldGetCredentials)
            {
                // Here the server password is fetched by the account Id itself, not by a brokering
                // credential ID as in Connect.
                password = pamSubDatasource.GetPamPassword(account.Id?.ToString()).FromSecureString();
            }
            else
            {
                password = ActionManager.ResolvePassword(connection.PAM.Password);
            }

            // A missing password shows an error and skips both the copy and the refresh.
            if (string.IsNullOrEmpty(password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
                return;
            }

            // The tray notice follows regardless of the bool returned by Copy.
            ClipboardManager.Copy(password);
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                MsgResources.PasswordWasCopiedInTheClipboard,
                ImageResources.GetSvgLargeImage(SvgNames.Clipboard, ImagePaletteType.Negative));

            RefreshUI(account);
        }

        public static void CopyUsername(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            // Shortcut: a user name already stored on the connection's PAM settings is copied at
            // once. That path skips the checkout gate and RefreshUI.
            if (connection.HasPAM && !string.IsNullOrEmpty(connection.PAM.Username))
            {
                ClipboardManager.Copy(connection.PAM.Username);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                    MsgResources.UserNameWasCopiedInTheClipboard,
                    ImageResources.GetSvgLargeImage(SvgNames.Clipboard, ImagePaletteType.Negative));
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);

            if (pamSubDatasource.ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            if (pamSubDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not { } pamCheckout)
                {
                    return;
                }

                var checkoutFromServer = pamSubDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            // Only reached when the connection has no stored user name; the value then comes from
            // the account view model once the gate has passed.
            var userName = account.Username;

            if (string.IsNullOrEmpty(userName))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.ThereWasAnErrorObtainingThePAMComponentX, UIResources.lblUserName));
                return;
            }

            ClipboardManager.Copy(userName);
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                MsgResources.UserNameWasCopiedInTheClipboard,
                ImageResources.GetSvgLargeImage(SvgNames.Clipboard, ImagePaletteType.Negative));

            RefreshUI(account);
        }

        /// <summary>
        /// Returns a complete HTML page for the vault dashboard. When the guard below fails, the
        /// page still renders with a title and refresh and save actions, but no cards. In that case
        /// checkouts stay empty and the count and logs stay null.
        /// </summary>
        public static string GenerateRootDashboardOverview()
        {
            int? passwordAccountsCount = default;
            PamCheckout[] pamCheckouts = Array.Empty<PamCheckout>();
            LogsWithCount vaultLogs = default;

            var dsb = ConnectionManager.DataSource;

            // All server queries need PAM support, a ready and online data source, a ready
            // connection manager, and a current team folder with an Id.
            if (PAMManager.IsSupported() && dsb.IsReady && !dsb.IsOffline && ConnectionManager.IsReady && CurrentTeamFolder?.Id != null)
            {
                // A null result is replaced by an empty array so the length test in
                // GenerateEntriesCards still works.
                pamCheckouts = dsb.Pam.GetActivePendingPamCheckouts() ?? Array.Empty<PamCheckout>();

                if (dsb.Pam.CanGetPamConnections)
                {
                    var connections = dsb.Pam.GetPamConnections(CurrentTeamFolder.Id);
                    // Counts the folder's connections, leaving out the two SSH PAM types. For
                    // example, 5 connections of which 2 are SSH types give a count of 3.
                    passwordAccountsCount = connections.Count(pa => pa.PAM.PamType is not (PamConnectionType.UsernameSshKey or PamConnectionType.UsernameSshPassword));

                    if (DataSourceManager.IsHub)
                    {
                        foreach (var pamCheckout in pamCheckouts)
                        {
                            // On a hub, each checkout gets the permissions of the connection whose
                            // ID matches its CredentialID, or null when none matches.
                            pamCheckout.ResolvedPermissions = connections.FirstOrDefault(p => p.ID == pamCheckout.CredentialID)?.PAM.Permissions;
                        }
                    }
                }
                else
                {
                    var parameters = new PamAccountQueryParameters { VaultId = CurrentTeamFolder.Id, PageNumber = 1 };

                    // A null result leaves the count null, which suppresses the accounts card.
                    passwordAccountsCount = dsb.Pam.GetAllPrivilegedAccounts(parameters)?.Count;
                }

                if (!DataSourceManager.IsHub)
                {
                    // Outside a hub, the 10 most recent log rows of the current folder are
                    // requested for the recent activity card.
                    vaultLogs = dsb.Pam.GetPamLogs(new LogQueryParams { PamVaultId = CurrentTeamFolder.Id, RowCount = 10 });
                }
            }

            var provider = GetProviderName();
            // For example, a folder named Finance gives the title "Dashboard - Finance", assuming
            // that is the localized label. With no folder, the plain label is used.
            var dashboardTitle = string.IsNullOrEmpty(provider) ? UIResources.lblDashboard : $@"{UIResources.lblDashboard} - {provider}";

            var entry = new DashboardModel
            {
                DashboardTitle = dashboardTitle,
                RefreshDashboard = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dashboard, NavigationInternalManager.PamVault),
                RefreshSVGData = ImageResources.GetSvgRaw(SvgNames.Refresh),
                SaveAs = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.SaveDashboard, NavigationInternalManager.PamVault),
                SaveAsSVGData = ImageResources.GetSvgRaw(SvgNames.Save),
                InfoCards = GenerateInfoCards(passwordAccountsCount).ToArray(),
                EntriesCards = GenerateEntriesCards(pamCheckouts, vaultLogs).ToArray()
            };

            // The dark Visual Studio theme picks the black stylesheet; every other theme uses the
            // default one.
            string css = ThemeManager.Theme == WindowsUITheme.VisualStudioDark ? ReportManager.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css") : ReportManager.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css");
            string cssText = $"<style>\n{css}\n</style>";

            // The thread culture is set to invariant while the template renders, so values it
            // formats do not depend on user settings. It is restored after rendering.
            var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            // A separate Handlebars environment is built on every call. The CSS, language, font
            // and helpers are registered before Compile so the compiled template can use them.
            var handlebars = Handlebars.Create();

            HtmlAssetManager.RegisterExternalCss(handlebars, "cssText", cssText);
            HtmlAssetManager.RegisterLanguage(handlebars);
            HtmlAssetManager.RegisterExternalFont(handlebars, "fontText", HtmlAssetManager.GetOpenSansCssFont());

            HandlebarsHelper.RegisterHelpers(handlebars);

            var template = handlebars.Compile(ReportManager.GetResourceContent(ReportManager.DashboardTemplate));
            StringBuilder result = new StringBuilder();
            result.Append(template(entry));

            System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;

            return result.ToString();
        }

        /// <summary>
        /// Loads every team folder in pages of 1000 and rebuilds the cache and the current
        /// selection.
        /// </summary>
        public static void GetPamVaultsFromServer()
        {
            var parameters = new PamTeamFolderQueryParameters { PageNumber = 1, PageSize = 1000 };

            var vaults = EngineCurrencyManager.DataSourceEngine.DataSource.Pam?.GetTeamFolders(parameters);

            // No data or a zero total clears the cache to an empty array and drops the current
            // folder.
            if (vaults?.Data is null || vaults.TotalCount < 1)
            {
                teamFolders = Array.Empty<PamTeamFolderViewModel>();
                CurrentTeamFolder = null;
                return;
            }

            var data = vaults.Data.ToList();

            // Fetches further pages until the collected count reaches TotalCount. For example, a
            // total of 2500 needs pages 1 to 3, collecting 1000, 2000 and then 2500 items. A null
            // or empty page stops the loop early, so a total that never arrives cannot loop
            // forever.
            while (vaults.TotalCount > data.Count)
            {
                parameters.PageNumber++;
                var nextVaults = EngineCurrencyManager.DataSourceEngine.DataSource.Pam?.GetTeamFolders(parameters);
                if (nextVaults?.Data is null || nextVaults.TotalCount < 1 || !nextVaults.Data.Any())
                {
                    break;
                }

                data.AddRange(nextVaults.Data);
            }

            // Folders whose Id is Guid.Empty sort first, because true orders before false when
            // descending. All others follow by name.
            teamFolders = data.OrderByDescending(r => r.Id == Guid.Empty).ThenBy(r => r.Name).ToArray();

            // The previous selection is kept if a folder with its Id is still present; otherwise
            // the first folder of the sorted list is chosen.
            CurrentTeamFolder = CurrentTeamFolder is not null && teamFolders.Count(v => v.Id == CurrentTeamFolder.Id) > 0
                ? CurrentTeamFolder
                : teamFolders[0];
        }

        /// <summary>
        /// The order of the checks matters. Missing heartbeat support wins even for a null
        /// connection. A null connection then gives NotConfigured. A macro command account without
        /// a CredentialTest command is rejected before the switch, which would otherwise report its
        /// heartbeat result.
        /// </summary>
        public static PamSyncStatus GetSyncStatus(Connection connection, ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            if (!engine.DataSource.Pam.IsHeartbeatSupported)
            {
                return PamSyncStatus.NotSupported;
            }

            if (connection == null)
            {
                return PamSyncStatus.NotConfigured;
            }

            if (connection.PAM.PamType == PamConnectionType.ProxyMacroCommand && !connection.PAM.EnabledTemplateCommandType.Contains(PamScriptCommandType.CredentialTest))
            {
                return PamSyncStatus.NotSupported;
            }

            switch (connection.PAM.PamType)
            {
                // For these account types, the last heartbeat result decides between InSync and
                // FailedToSync.
                case PamConnectionType.Active_Directory:
                case PamConnectionType.Google_Account:
                case PamConnectionType.Okta_Account:
                case PamConnectionType.AzureAD_Account:
                case PamConnectionType.OnePassword_Account:
                case PamConnectionType.ProxyMacroCommand:
                {
                    return connection.PAM.LastHeartbeatSuccessful ? PamSyncStatus.InSync : PamSyncStatus.FailedToSync;
                }

                case PamConnectionType.GenericAccount:
                case PamConnectionType.SshKey:
                    {
                        return PamSyncStatus.NotSupported;
                    }

                // Any PAM type not listed above counts as NotConfigured.
                default: return PamSyncStatus.NotConfigured;
            }
        }

        public static void GrantCheckOut(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not {} account)
            {
                return;
            }

            GrantCheckOut(account);
        }

        /// <summary>
        /// Unlike the other callers, this passes true as a fourth argument to StartCheckoutProcess.
        /// Its result is not checked before the refresh.
        /// </summary>
        public static void GrantCheckOut(IPamAccountViewModel account)
        {
            if (account is null)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var checkoutManager = new PamCheckoutManager(engine.DataSource.Pam);

            checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings, true);

            RefreshUI(account);
        }

        /// <summary>
        /// Refreshes the account first, then connection states, the dashboard, the view and the
        /// tree. The main form and tree view are skipped when null.
        /// </summary>
        public static void RefreshUI(IPamAccountViewModel account)
        {
            RefreshAccount(account);
            ConnectionStateManager.RefreshConnectionStates();
            UIManager.FrmMain?.RefreshDashboard();
            UIManager.RefreshView();
            UIManager.CurrentTreeView?.Refresh();
        }

        /// <summary>
        /// Returns (false, null) when the reset throws. That includes a connection whose engine has
        /// no Pam sub data source, since Pam is not null-checked here; the exception is logged.
        /// </summary>
        public static (bool IsSuccess, string Message) ResetPassword(Connection connection)
        {
            (bool IsSuccess, string Message) result = (false, null);
            try
            {
                UIManager.ShowWaitProgress(MsgResources.ResettingThePassword);

                var dataSource = EngineCurrencyManager.EngineOrDefault(connection).DataSource;

                result = dataSource.Pam.ResetPamCredentialPassword(connection);
            }
            catch (Exception ex) { LogManager.LogError(ex); }
            finally { UIManager.HideWaitProgress(); }

            return result;
        }

        /// <summary>
        /// Always starts a checkout, with no IsBRAROVAN branch, and checks the account Id first.
        /// Only SSH key accounts then open a viewer (the certificate view); other types just
        /// refresh.
        /// </summary>
        public static void ViewDocument(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            if (engine == null)
            {
                return;
            }

            var pamSubDatasource = engine.DataSource.Pam;

            if (!account.Id.HasValue)
            {
                return;
            }

            var checkout = new PamCheckoutManager(pamSubDatasource).StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings);
            if (checkout == null || checkout.NextAction != PamEntryAction.CreateConnectionAndOpenEntry)
            {
                return;
            }

            if (connection.PAM.PamType == PamConnectionType.SshKey)
            {
                ViewCertificate(pamSubDatasource, account);
            }

            RefreshUI(account);
        }

        /// <summary>
        /// Same checkout gate as Connect; the overload below then shows the code window.
        /// </summary>
        public static void ViewOTP(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamSubDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamSubDatasource);

            if (pamSubDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not { } pamCheckout)
                {
                    return;
                }

                var checkoutFromServer = pamSubDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            ViewOTP(connection, pamSubDatasource, account);
            RefreshUI(account);
        }

        /// <summary>
        /// Same checkout gate as Connect, then opens a window with the credentials and any OTP
        /// settings.
        /// </summary>
        public static void ViewPassword(Connection connection)
        {
            if (ToPamAccountViewModel(connection) is not { } account)
            {
                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamDatasource = engine.DataSource.Pam;
            var checkoutManager = new PamCheckoutManager(pamDatasource);

            if (pamDatasource.IsBRAROVAN)
            {
                if (checkoutManager.StartCheckoutProcess(account, engine.Context.User.UserID, engine.DataSourceSettings) is not { NextAction: PamEntryAction.CreateConnectionAndOpenEntry })
                {
                    return;
                }
            }
            else
            {
                if (checkoutManager.GetActiveCheckoutByMe(account.Checkouts) is not { } pamCheckout)
                {
                    return;
                }

                var checkoutFromServer = pamDatasource.GetPamCheckoutById(pamCheckout.ID, pamCheckout.VaultId);

                if (checkoutFromServer.CheckoutDateTime.GetValueOrDefault().AddMinutes(checkoutFromServer.Duration) < DateTime.Now)
                {
                    return;
                }
            }

            string username;
            string password;

            if (pamDatasource.ShouldGetCredentials)
            {
                username = account.Username;
                password = pamDatasource.GetPamPassword(account.Id?.ToString()).FromSecureString();
            }
            else
            {
                // Without server credentials, the stored PAM password is used as it stands, with
                // no ActionManager.ResolvePassword step.
                username = connection.PAM.Username;
                password = connection.PAM.Password;
            }

            // An empty password stops here with an error, before any OTP data is fetched.
            if (string.IsNullOrEmpty(password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
                return;
            }

            var credentialInfo = new CredentialInfo()
            {
                UserName = username,
                Password = password,
            };

            // OTP fields are filled only for accounts with OTP configured. Code size and hash
            // algorithm are converted by OtpHelper into the int and string forms CredentialInfo
            // holds.
            if (account.IsOtpConfigured)
            {
                var otpInfo = pamDatasource.GetOTPInfo(account.Id ?? Guid.Empty);
                credentialInfo.OTPKey = otpInfo.OTPInfo.Key;
                credentialInfo.OTPAccountName = otpInfo.OTPInfo.QRCodeAccountName;
                credentialInfo.OTPApplicationName = otpInfo.OTPInfo.QRCodeApplicationName;
                credentialInfo.OTPCodeSize = OtpHelper.GetIntFromOTPCodeSize(otpInfo.OTPInfo.CodeSize);
                credentialInfo.OTPHashAlgorithm = OtpHelper.GetStringFromOTPHashAlgorithm(otpInfo.OTPInfo.HashAlgorithm);
                credentialInfo.OTPTimeStep = otpInfo.OTPInfo.TimeStep;
            }

            ViewPassword(connection, credentialInfo);
            RefreshUI(account);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A lazy iterator that yields at most two cards: checkouts first, then recent activity.
        /// The caller's ToArray runs it.
        /// </summary>
        private static IEnumerable<DashboardEntryCard> GenerateEntriesCards(PamCheckout[] pamCheckouts, LogsWithCount logs)
        {
            if (pamCheckouts is { Length: > 0 })
            {
                yield return GeneratePamCheckOutCard(pamCheckouts);
            }

            // Skipped on a hub and when there are no log entries.
            if (!DataSourceManager.IsHub && logs?.LogEntries != null && logs.LogEntries.Any())
            {
                yield return GeneratePamRecentActivityCard(logs);
            }
        }

        /// <summary>
        /// A null or zero count yields no card, since the lifted comparison with 0 is false for
        /// null.
        /// </summary>
        private static IEnumerable<DashboardInfoCard> GenerateInfoCards(int? accountsCount)
        {
            var color = ImagePaletteManager.ToHexColor(Color.FromArgb(31, 133, 235));

            if (accountsCount > 0)
            {
                yield return new DashboardInfoCard
                {
                    Title = UIResources.gbAccounts,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.PrivilegedAccount, color, ""),
                    Color = color,
                    Count = accountsCount.Value,
                };
            }
        }

        private static DashboardEntryCard GeneratePamCheckOutCard(PamCheckout[] pamCheckouts)
        {
            var pamCheckOutCard = new DashboardWidgetPAMCheckoutsListDescriptor();

            return pamCheckOutCard.GenerateList(new DashboardWidgetData
            {
                PAMCheckOuts = pamCheckouts
            });
        }

        /// <summary>
        /// Builds one item per log entry. A missing credential gives a null title, and a missing
        /// message type gives an empty status name. Otherwise the type is cast to
        /// ConnectionLogMessage for its text.
        /// </summary>
        private static DashboardEntryCard GeneratePamRecentActivityCard(LogsWithCount logs)
        {
            var items = new List<DashboardEntryItem>();

            foreach (var logEntry in logs.LogEntries)
            {
                items.Add(new DashboardEntryItem
                {
                    Title = logEntry.Credential?.Name,
                    Status = new DashboardEntryItemStatus
                    {
                        Name = logEntry.MessageType.HasValue ? ((ConnectionLogMessage)logEntry.MessageType.Value).GetEnumText() : string.Empty,
                        Date = HtmlExportManager.GetRowValueDate(logEntry.DateTime),
                        DateAgo = HtmlExportManager.GetRowValueDateAgo(logEntry.DateTime),
                        SVGData = ImageResources.GetSvgRaw(SvgNames.Log),
                        ByLabel = UIResources.lblBy,
                        ByUser = logEntry.Username
                    }
                });
            }

            return new DashboardEntryCard { Title = UIResources.lblRecentActivities, Items = items.ToArray() };
        }

        /// <summary>
        /// Returns null for a null connection; otherwise asks the current data source engine, not
        /// the connection's own engine, to map it.
        /// </summary>
        private static IPamAccountViewModel ToPamAccountViewModel(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var pamDatasource = engine.DataSource.Pam;

            return pamDatasource.ToPamAccountViewModel(connection);
        }

        /// <summary>
        /// Needs an account with an Id. A null certificate from the server shows an error instead
        /// of the view.
        /// </summary>
        public static void ViewCertificate(PamSubDataSource datasource, IPamAccountViewModel account)
        {
            if (account is not { Id: not null })
            {
                return;
            }

            var cert = datasource.GetPamCertificate(account.Id.Value);
            if (cert == null)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMCertificate);
                return;
            }

            Kernel.UIService.ShowViewPamCertificate(account, cert);
        }

        /// <summary>
        /// Runs no checkout check itself; the public ViewOTP(Connection) overload runs the gate
        /// before calling it. A missing Id is sent as Guid.Empty.
        /// </summary>
        public static void ViewOTP(Connection connection, PamSubDataSource dataSource, IPamAccountViewModel account)
        {
            var otpInfo = dataSource.GetOTPInfo(account.Id ?? Guid.Empty);
            Kernel.UIService.ShowViewPamOTPPassword(connection, otpInfo.OTPInfo);
        }

        private static void ViewPassword(Connection connection, CredentialInfo credentialInfo)
        {
            Kernel.UIService.ShowViewPamPassword(connection, credentialInfo);
        }

        private static string GetProviderName()
        {
            // Empty when no team folder is selected, which makes the dashboard title drop its
            // suffix.
            return CurrentTeamFolder?.Name ?? string.Empty;
        }

        private static void RefreshAccount(IPamAccountViewModel account)
        {
            Kernel.UIService.RefreshPamVaultAccount(account);
        }

        private static bool TrySelectConnection(out Connection connection)
        {
            // Null when the user picks no session, which makes this return false.
            connection = Kernel.UIService.SelectSessionGlobal();

            return connection != null;
        }

        #endregion
    }
}
