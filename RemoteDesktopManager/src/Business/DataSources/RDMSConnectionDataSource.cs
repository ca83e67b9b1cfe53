/*
 * Connects the application to a remote server through an RDMSWebApiClient. It logs in through
 * OAuth tokens, or through a scripting password when running under PowerShell. It caches the
 * server's public and private instance info and loads data source settings and vault entries. It
 * decrypts and deserializes entries and fetches password and sensitive values only when asked.
 * Most other operations (access requests, saves, permissions, recordings) are forwarded to the
 * client. Several calls depend on state left by an earlier one: GetDataSourceSettings(string)
 * leaves connection data that GetConnections reuses, HasSecurityChanged leaves a version that
 * HasSessionChanged uses up, and the instance-info caches fill during Login and empty on Logoff or
 * cache resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Daldevel.Analytics.EventInfos.DataSource;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Models;
using RemoteDesktopManager.Business.Shared.Models;
using Daldevel.Utils;
using System.Timers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Instances are persisted with XmlSerializer, so every public read/write property is written
    /// unless it is marked XmlIgnore. DefaultValue lets the serializer leave out values equal to
    /// the default, and ShouldSerializeOAuthRefreshToken decides per instance whether the refresh
    /// token is written.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [XmlType("RDMSConnectionDataSource")]
    public class RDMSConnectionDataSource : BaseConnectionDataSource, IRDMSConnectionDataSource
    {
        /// <summary>
        /// Prefix of the keys stored in IgnoredSystemMessageList for the license-expiration popup.
        /// FindIgnoredSystemMessageInfo adds the data source ID and the expiration date as
        /// yyyyMMdd, so each data source and date pair gets its own key.
        /// </summary>
        private const string POPUP_LICENSE_EXPIRATION = "PopupLicenseExpiration";

        #region Init related method

        /// <summary>
        /// Keep-alive timer. InitializeKeepAliveTimer gives it a 600000 ms (ten minute) interval.
        /// SetIsLogged enables it only while logged in, and DisposeKeepAliveTimer stops it and
        /// detaches the handler.
        /// </summary>
        private readonly System.Timers.Timer timerKeepAlive = new System.Timers.Timer();
        /// <summary>
        /// Client owned by this instance. Code reads it through ClientWebApi or Client, because in
        /// vault mode those return the parent data source's client instead.
        /// </summary>
        private readonly RDMSWebApiClient webApiClient;
        /// <summary>
        /// One shared sentinel returned by ServerInfo whenever no real info can be built. Its
        /// Failed flag makes EnsureServerIsSupported and ValidateUseWindowsAuthentication throw
        /// TryGoOfflineException.
        /// </summary>
        private readonly WebServerInfo failedWebServerInfo = new WebServerInfo { Failed = true };
        /// <summary>
        /// Private instance info, filled by LoadPrivateWebInstanceInfo(saveCache: true) or by a
        /// successful ServerInfo read. Logoff, ResetConnectionCache and ResetServerInfoCache set it
        /// back to null. IsSMTPConfigured and the send-feature flag in GetDataSourceSettings read
        /// it.
        /// </summary>
        private PrivateWebInstanceInfo cachedPrivateWebInstanceInfo;
        /// <summary>
        /// Once this is non-null, ServerInfo builds its result from the cached pair without asking
        /// the server. It is cleared together with the private cache.
        /// </summary>
        private PublicWebInstanceInfo cachedPublicWebInstanceInfo;
        /// <summary>
        /// Password of the last accepted login, held as a SecureString. ProcessLoginResult sets it
        /// through SetCachePassword, RefreshUserSecurityContext sends it back to the server, and
        /// ResetCredentialCache drops it.
        /// </summary>
        private SecureString cachePassword;
        /// <summary>
        /// Last full connection list received with data source settings. It is reused when a later
        /// GetData response reports IsConnectionCached instead of resending the entries.
        /// </summary>
        private ConnectionInfoEntity[] connectionDataCache;
        /// <summary>
        /// Lazily loaded by DataSourceInfo. Once non-null it is returned without another server
        /// call.
        /// </summary>
        private DataSourceInfoEntity dataSourceInfo;
        /// <summary>
        /// Entries delivered along with the settings by GetDataSourceSettings(string).
        /// GetConnections uses them for the current shared vault instead of requesting GetData
        /// again. They are set to null at the start of every settings load.
        /// </summary>
        private ConnectionInfoEntity[] dataSourceSettingsConnectionData;
        /// <summary>
        /// Replaced by a new connector on each LoginOAuth call, built on the client's current web
        /// client.
        /// </summary>
        private BRAROVANOauthConnector oauthConnector;
        /// <summary>
        /// Backing field for OAuthRefreshToken. It starts as null, so the constructor's first
        /// assignment of an empty string counts as a change.
        /// </summary>
        private string oAuthRefreshToken;
        /// <summary>
        /// Version captured from GetCacheValues in HasSecurityChanged. HasSessionChanged uses it
        /// once and then clears it, which saves a second server request.
        /// </summary>
        private byte[] lastCurrentMaxVersion;

        /// <summary>
        /// Token store handed to the web API client in the constructor, so the client and this data
        /// source read and write the same tokens. Login initializes it for a server and user pair
        /// before LoginOAuth runs.
        /// </summary>
        public BRAROVANOauthTokenStore TokenStore { get; } = new BRAROVANOauthTokenStore();

        /// <summary>
        /// The web API client must be created first, because the Timeout and
        /// ClientCertificateThumbprint setters below write through to the client. The Pam sub data
        /// source also receives this client.
        /// </summary>
        public RDMSConnectionDataSource() : base()
        {
            this.webApiClient = new RDMSWebApiClient(this.TokenStore);
            // Stored on the client, not on this object. Fifteen matches the DefaultValue on
            // Timeout, so the serializer leaves it out unless it changes.
            Timeout = 15;
            InitializeKeepAliveTimer();

            // Links the client back to this data source. Dispose sets it back to null.
            this.ClientWebApi.DataSource = this;

            // The backing field is still null here, so this assignment differs from it and
            // triggers OptionManager.SaveOptionsSensitive through the setter.
            this.OAuthRefreshToken = string.Empty;
            this.ClientCertificateThumbprint = string.Empty;
            this.SafePassword = string.Empty;
            ((RDMSPamSubDataSource)(object)this.Pam).PamClient = this.ClientWebApi;
        }

        public static string DefaultName => "Daldevel Server";

        public static string DefaultServerName => "https://127.0.0.1/brarovan";

        /// <summary>
        /// Opens the server's version-management administration page in the browser. If that fails,
        /// the error is logged silently and an error message showing the attempted URL is
        /// displayed.
        /// </summary>
        protected override void PerformVersionManagementConfigurationYesAction()
        {
            var url = string.Format($"{this.Server}/administration/data-source-settings/version-management");
            try
            {
                WebBrowserService.OpenBrowser(url);
            }
            catch(Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToOpenTheUrl + url);
            }
        }

        private static string GetResolvedIdentityName(WindowsIdentity identity, bool isOffline = false)
        {
            return identity.Name;
        }

        /// <summary>
        /// Shows the username prompt. An empty answer or a cancel sets UserCancelled, which also
        /// flags the client, and returns an empty string. Otherwise the answer goes into UserName
        /// for this session and is returned.
        /// </summary>
        private string PromptAndSaveUsername()
        {
            var username = UIService.ShowLoginUsername(UIResources.lblDataSourceUsername, ImageResources.GetSvgLargeImage(RemoteDesktopManager.Managers.SvgNames.DPS, ImagePaletteType.Colored));

            if (string.IsNullOrEmpty(username))
            {
                UserCancelled = true;
                return string.Empty;
            }

            UserName = username;

            return UserName;
        }

        #endregion

        #region Timer

        /// <summary>
        /// Stops the timer and removes the handler, so an Elapsed event already queued cannot act
        /// on a disposed data source.
        /// </summary>
        private void DisposeKeepAliveTimer()
        {
            this.timerKeepAlive.Stop();
            this.timerKeepAlive.Elapsed -= this.timerKeepAlive_Elapsed;
        }

        /// <summary>
        /// Only sets the interval and attaches the handler. The timer starts later, when
        /// SetIsLogged(true) enables it.
        /// </summary>
        private void InitializeKeepAliveTimer()
        {
            this.timerKeepAlive.Interval = 600000;
            this.timerKeepAlive.Elapsed += this.timerKeepAlive_Elapsed;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is marshalled
        /// through ThreadManager.Invoke. The check is skipped while offline or without internet.
        /// When the session is no longer live, the client logs off and the timer disables itself
        /// until the next login turns it back on.
        /// </summary>
        private void timerKeepAlive_Elapsed(object sender, ElapsedEventArgs e)
        {
            ThreadManager.Invoke(new Action(() =>
                                            {
                                                if (OfflineManager.IsOffline || !ApplicationService.IsInternetConnected)
                                                {
                                                    return;
                                                }

                                                try
                                                {
                                                    if (!this.IsLive)
                                                    {
                                                        this.Client.LogOff(true);
                                                        this.timerKeepAlive.Enabled = false;
                                                    }
                                                }
                                                catch (Exception exception)
                                                {
                                                    // Expired-session and expired-token errors are
                                                    // expected after idle periods, so only other
                                                    // failures are written to the debug log; none of
                                                    // them is rethrown.
                                                    if (!exception.Message.Contains("Invalid session provided!!!") 
                                                        && !exception.Message.Contains("Invalid token provided!!!"))
                                                    {
                                                        LogManager.LogDebug(exception);
                                                    }
                                                }
                                            }));
        }
        #endregion

        #region Property

        public override Image DashboardImageLarge => ImageResources.GetSvgLargeImage(RemoteDesktopManager.Managers.SvgNames.DPS, ImagePaletteType.Colored);

        public override Image ImageLarge => ImageResources.GetSvgLargeImage(RemoteDesktopManager.Managers.SvgNames.DPS);

        public override Image ImageSmall => ImageResources.GetSvgSmallImage(RemoteDesktopManager.Managers.SvgNames.DPS);

        public RDMSWebApiClient Client => ClientWebApi;

        /// <summary>
        /// The vault count is reported as 0 when internet access is disallowed or usage sharing is
        /// off. The user type is derived from the context flags in this order: administrator, then
        /// vault owner, then regular user.
        /// </summary>
        public override DataSourceEventInfo GetEventInfo(int numberOfConnections)
        {
            var offlineMode = !SystemManager.AllowInternetAccess || !OptionManager.Options.ShareUsageData;
            var userType = Context.IsAdministrator ? "Administrator" : (Context.IsVaultOwner ? "Vault owner" : "Regular user");
            return new DataSourceEventInfo(this.DataSourceType.ToString(), IDString, numberOfConnections, new DPSEventInfo(offlineMode ? 0 : RepositoryManager.Repositories.Length), userType);
        }

        /// <summary>
        /// Tests the connection, filters the available vaults and lets the user pick one. Returns
        /// null on a failed test or when the dialog is cancelled.
        /// </summary>
        public RepositoryEntity SelectRepository(bool onlyCurrentUser)
        {
            if (!TestConnection(out var message, out var ex))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    // A failure message is shown unless the exception is a plain user cancel. A
                    // TryGoOfflineException is still shown, and an empty message is never shown.
                    if (!(ex is UserCancelConnectionException) || ex is TryGoOfflineException)
                    {
                        UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + message);
                    }
                }
                return null;
            }

            // The vault list comes from the active data source's security sub data source in
            // ConnectionManager, not necessarily from this instance.
            var (result, _) = ConnectionManager.DataSource.Security.GetRepositories();

            // Sorts the vault whose ID is the empty Guid first and the rest by name; for example,
            // B, (empty ID) X, A becomes X, A, B. A null or empty result becomes an empty array.
            result = result.IsNullOrEmpty() ? Array.Empty<RepositoryEntity>() : result.OrderByDescending(r => r.ID == Guid.Empty).ThenBy(r => r.Name).ToArray();
            result = result.IsNullOrEmpty() ? Array.Empty<RepositoryEntity>() : result.OrderByDescending(r => r.ID == Guid.Empty).ThenBy(r => r.Name).ToArray();

            var list = new List<RepositoryEntity>();

            // For the current user, administrators see every vault. Others see vaults assigned
            // directly or through any of their roles. When the user or the user's vault list is
            // null, the list stays empty.
            if (onlyCurrentUser)
            {
                var user = Security.GetUser();
                var roles = Security.GetRoles() ?? Array.Empty<RoleEntity>();

                var roleRepos = new List<Guid>();
                roles.ToList().ForEach(x => roleRepos.AddRange(x.UserSecurity.GetRepositories().Select(rx => rx.ID).ToArray()));

                var userRepositories = user?.UserSecurity.GetRepositories();
                if (userRepositories != null)
                {
                    list.AddRange(result.Where(repository => user.UserSecurity.IsAdministrator || userRepositories.Any(r => r.ID == repository.ID) || roleRepos.Any(x => x == repository.ID)));
                }
            }
            else
            {
                list.AddRange(result);
            }

            var repo = UIService.ShowSelectRepository(list);

            return repo.Canceled ? null : repo.Repository;
        }

        /// <summary>
        /// Reloads the current user's record with the cached password and stores it in LoginInfo,
        /// but only after a successful login. On any failure it logs off while keeping saved
        /// credentials. Only a user cancel is rethrown; other errors end here.
        /// </summary>
        internal void RefreshUserSecurityContext()
        {
            using (DebugStopwatchManager.Create("RefreshUserSecurityContext"))
            {
                try
                {
                    if (LoginInfo != null && LoginInfo.Result == ServerLoginResult.Success)
                    {
                        var cachedPassword = StringUtils.SecureStringToString(this.cachePassword);

                        var user = this.Client.GetCurrentUser(cachedPassword);
                        LoginInfo.User = user;
                    }
                }
                catch (Exception exception)
                {
                    Logoff(false);
                    if (ErrorManager.IsException<UserCancelConnectionException>(exception))
                    {
                        throw;
                    }
                }
            }
        }

        #endregion

        #region Public Property

        /// <summary>
        /// Builds the description from the base text, the unexpanded user name and, when a password
        /// is stored, a fixed "password filled in" label; the password itself is never included.
        /// </summary>
        public override string Description
        {
            get
            {
                var username = GetResolvedUserName(false);

                var password = string.Empty;

                if (!string.IsNullOrEmpty(this.Password))
                {
                    password = MsgResources.PasswordFilledIn;
                }

                return string.Format(MsgResources.TeamConnectionDataSourceDescriptionFormat, base.Description, username, password);
            }
        }

        [DefaultValue(false)]
        public bool AlwaysAskUsername { get; set; }

        public override bool AllowDataSourceSettingsHistory => true;
        public override bool AllowLicenseRefreshes => false;
        public override bool AllowMaximalVersionForAdmin => false;
        public override bool AllowMinimalVersionForAdmin => false;

        /// <summary>
        /// Stored on the client rather than on this object. In vault mode ClientWebApi returns the
        /// parent's client, so reading and writing this property affects that shared client.
        /// </summary>
        [DefaultValue(ClientCertificateAuthentication.Disabled)]
        public ClientCertificateAuthentication ClientCertificateAuthentication
        {
            get => this.Client.ClientCertificateAuthentication;
            set => this.Client.ClientCertificateAuthentication = value;
        }

        [DefaultValue("")]
        public string ClientCertificateThumbprint
        {
            get => this.Client.ClientCertificateThumbprint;
            set => this.Client.ClientCertificateThumbprint = value;
        }

        /// <summary>
        /// Local UTC time while offline. Otherwise the server's time, or local UTC when the server
        /// returns none.
        /// </summary>
        public override DateTime CurrentServerUtcTime
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return DateTime.UtcNow;
                }
                return this.Client.GetServerTime() ?? DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Returns local UTC corrected by the per-data-source offset held in SystemEventsManager.
        /// On the first call the offset is stored as local minus server time; for example, local
        /// 12:00:05 against server 12:00:00 gives 5 s, so a later local 13:00:05 reads as 13:00:00.
        /// </summary>
        public override DateTime CurrentUtcTime
        {
            get
            {
                var offset = SystemEventsManager.GetTimeOffset(this.ID);

                if (offset != null)
                {
                    return DateTime.UtcNow - offset.Value;
                }

                if (OfflineManager.IsOffline)
                {
                    return DateTime.UtcNow;
                }

                // The local time is captured before the request, so the request's latency is
                // counted in the stored offset.
                var now = DateTime.UtcNow;
                var dp = this.Client.GetServerTime();
                if (!dp.HasValue)
                {
                    return DateTime.UtcNow;
                }

                SystemEventsManager.SetTimeOffset(this.ID, now - dp.Value);

                return dp.Value;
            }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Database;

        /// <summary>
        /// Returns the cached info when present. Offline, it returns the offline engine's copy.
        /// Otherwise it fetches from the server and mirrors the result into the offline engine so
        /// it is available when offline later. A failure other than a user cancel is logged and
        /// returns null, leaving the field empty so the next read tries again.
        /// </summary>
        public DataSourceInfoEntity DataSourceInfo
        {
            get
            {
                if (this.dataSourceInfo != null)
                {
                    return this.dataSourceInfo;
                }

                if (OfflineManager.IsOffline)
                {
                    return ConnectionManager.DataSource.OfflineEngine.DataSourceInfo;
                }

                if (this.Client == null)
                {
                    return this.dataSourceInfo;
                }

                try
                {
                    this.dataSourceInfo = this.Client.GetDataSourceInfo();

                    ConnectionManager.DataSource.OfflineEngine.DataSourceInfo = this.dataSourceInfo;
                }
                catch (Exception exception)
                {
                    if (ErrorManager.IsException<UserCancelConnectionException>(exception))
                    {
                        throw;
                    }
                    LogManager.LogError(exception);
                }

                return this.dataSourceInfo;
            }
        }

        public override DataSourceType DataSourceType => DataSourceType.RDMS;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Shared;

        public override VaultSyncMode DefaultVaultSyncMode => VaultSyncMode.Partial;

        public override bool IsAccessRequestReady => this.IsLogged;

        public override bool IsAccessRequestSupported => true;

        public override bool IsAdvancedDataSource => true;

        public override bool IsConfigureVersionManagementPromptSupported => true;

        public override bool IsConnectionApprovalConfirmationSupported => false;

        public override bool IsCredentialsTemporaryAccessSupported => IsSupportedSinceVersion("2023.3.0.0");

        public override bool IsCustomImageSupported => true;

        public override bool IsDefaultVaultSupported => true;

        public override bool IsWebEmbeddedSupported => IsSupportedSinceVersion("2024.2.0.0");

        public override bool IsDaldevelSendSupported => true;

        public override bool IsDuplicateFolderRemovalSupported => true;

        [XmlIgnore] public bool IsDynamicInstance { get; set; }

        /// <summary>
        /// Treated as not expired when the expiration is unknown. Otherwise the expiration is
        /// compared with local time, not UTC.
        /// </summary>
        public override bool IsExpired
        {
            get
            {
                if (DataSourceInfo?.LicenseExpiration == null)
                {
                    return false;
                }

                return DataSourceInfo.LicenseExpiration < DateTime.Now;
            }
        }

        public override bool IsGlobalVaultRootSupported =>  IsSupportedSinceVersion("2024.3.1.0");

        public override bool IsGlobalVaultSupported => IsSupportedSinceVersion("2023.1.0.0");

        /// <summary>
        /// Unlike the other version checks, this one reports false while the server version is
        /// unknown.
        /// </summary>
        public override bool IsGrantTemporaryAccessSupported => IsSupportedSinceVersion("2023.2.0.0", false);

        public override bool IsLimitedMode => ServerInfo.IsLimitedMode;

        public override bool IsOnboardingMessagesSupported => true;

        public override bool IsPrivateVaultFavoritesSupported => true;

        public override bool IsPrivateVaultMigrationSupported => false;

        /// <summary>
        /// The entry becomes read-only when this client's product version has a major-version
        /// mismatch with the server, unless the option to disable that mode is set.
        /// </summary>
        [XmlIgnore]
        public override bool IsReadOnlyFromMajorVersionMismatch => !OptionManager.Options.DisableReadOnlyModeFromMajorVersionMismatch &&
                                                                   VersionManager.IsReadOnlyFromMajorVersionMismatch(new Version(Application.ProductVersion));

        public override bool IsRootTemplatesSupported => false;

        public override bool IsSealedEntriesSupported => ServerInfo.SupportsSealedEntries;

        public override bool IsServerBackupSupported => true;

        /// <summary>
        /// False until the private instance info has been loaded and cached.
        /// </summary>
        public bool IsSMTPConfigured => this.cachedPrivateWebInstanceInfo?.EnableEmail ?? false;

        public override bool IsSynchronizerSchedulerSupported => true;

        public override bool IsSyncVaultsSupported => true;

        public override bool IsSystemSettingsPermissionsSupported => true;

        public override bool IsTwoFactorAvailable => false;

        public override bool IsTwoFactorLocked => false;

        /// <summary>
        /// Asks the server to email the two-factor validation code again.
        /// </summary>
        public void SendValidationCode() => Client.SendValidationCode();

        public override bool IsUsageProfileSupported => IsSupportedSinceVersion("2023.3.0.0");

        public override bool IsVaultAccessRequestSupported => IsSupportedSinceVersion("2023.2.0.0");

        public override bool IsWorkspaceOfflineModeSupported => true;

        [XmlIgnore]
        public bool LoggedOn => this.IsLogged;

        [XmlIgnore]
        public string LoggedUserName { get; private set; }

        [XmlIgnore]
        public RDMSLoginInfo LoginInfo { get; set; }

        public override bool MasterPasswordEnabled => true;

        public override bool MustResolveSensitiveProperties => true;

        /// <summary>
        /// Saves the sensitive options file only when the value actually changes (ordinal string
        /// comparison). Assigning the same token again does not write to disk.
        /// </summary>
        [DefaultValue("")]
        public string OAuthRefreshToken
        {
            get => this.oAuthRefreshToken;
            set
            {
                var diff = this.oAuthRefreshToken != value;
                this.oAuthRefreshToken = value;
                if (diff)
                {
                    OptionManager.SaveOptionsSensitive();
                }
            }
        }

        /// <summary>
        /// Only the encrypted SafePassword is serialized. The getter decrypts it with Key() on
        /// every read, and the setter encrypts a new value. Null and empty values are stored as an
        /// empty string rather than encrypted.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SafePassword))
                {
                    return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
                }
                return string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                    return;
                }
                this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        /// <summary>
        /// Controls ShowPopupLicenseExpiration. No suppresses the popup; IgnoreWarningAdmin
        /// suppresses it for users who are not administrators.
        /// </summary>
        [DefaultValue(PopupLicenseExpirationType.Yes)]
        public PopupLicenseExpirationType PopupLicenseExpiration { get; set; }

        /// <summary>
        /// PreAuthToken, PreAuthTokenId and PreAuthTokenExpiresOn are set together by
        /// SetPreAuthTokens, cleared together by ClearPreAuthAuthentication, and copied together by
        /// Assign and AssignAuthentication.
        /// </summary>
        public string PreAuthToken { get; set; }

        public DateTimeOffset PreAuthTokenExpiresOn { get; set; }

        public string PreAuthTokenId { get; set; }

        public override PrivateVaultConnectionType PrivateVaultConnectionTypeDefaultValue => PrivateVaultConnectionType.DPSBackup;

        /// <summary>
        /// These casts succeed because the Create*SubDataSource overrides below return the
        /// RDMS-specific sub data sources.
        /// </summary>
        public RDMSAttachmentSubDataSource RDMSAttachment => (RDMSAttachmentSubDataSource)this.Attachment;

        public RDMSLogSubDataSource RDMSLog => (RDMSLogSubDataSource)this.Log;

        public RDMSSecuritySubDataSource RDMSSecurity => (RDMSSecuritySubDataSource)this.Security;

        public override int RecommendedVaultSize => 4000;

        [DefaultValue("")]
        public string SafePassword { get; set; }

        private string server;
        public string Server
        {
            get
            {
                return this.server;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.server = string.Empty;
                    return;
                }
                this.server = value.TrimEnd('/');
            }
        }

        /// <summary>
        /// Resolves server info in a fixed order: cached pair, then the failed sentinel when no
        /// server is set, then the offline engine's copy when not ready or offline, then a live
        /// fetch. Only a live result that is not Failed is cached and copied into the offline
        /// engine.
        /// </summary>
        public WebServerInfo ServerInfo
        {
            get
            {
                if (this.cachedPublicWebInstanceInfo != null)
                {
                    // The private cache may still be null here when only public info was cached,
                    // for example after Login loaded public info before authentication.
                    // ToWebServerInfo receives it as null in that case.
                    return this.cachedPublicWebInstanceInfo?.ToWebServerInfo(this.cachedPrivateWebInstanceInfo);
                }

                if (string.IsNullOrEmpty(this.Server))
                {
                    return this.failedWebServerInfo;
                }

                // Three guards (connection manager not ready, this data source offline or going
                // offline, this data source not ready) avoid network calls and fall back to the
                // last info saved in the offline engine, or to the sentinel.
                if (!ConnectionManager.IsReadyOrOffline())
                {
                    return this.OfflineEngine.WebServerInfo ?? this.failedWebServerInfo;
                }

                if (this.IsOffline || this.Context.IsGoingOffline)
                {
                    return this.OfflineEngine.WebServerInfo ?? this.failedWebServerInfo;
                }

                if (!this.IsReady)
                {
                    return this.OfflineEngine.WebServerInfo ?? this.failedWebServerInfo;
                }

                PublicWebInstanceInfo publicWebInfo = null;
                PrivateWebInstanceInfo privateWebInfo = null;
                try
                {
                    // saveCache is false so that nothing is cached until the combined result has
                    // been checked for Failed below.
                    publicWebInfo = this.LoadPublicWebInstanceInfo(saveCache: false);
                    privateWebInfo = this.LoadPrivateWebInstanceInfo(saveCache: false);
                }
                catch
                {
                    // A fetch error falls back to the offline copy when one exists. Without one,
                    // execution continues with whatever was assigned before the exception.
                    if (this.OfflineEngine.WebServerInfo != null)
                    {
                        return this.OfflineEngine.WebServerInfo ?? this.failedWebServerInfo;
                    }
                }

                // Both parts are null when the server gave nothing, for example when no public
                // info came back and the private call was skipped because no one is logged in.
                if (publicWebInfo == null && privateWebInfo == null)
                {
                    return this.failedWebServerInfo;
                }

                var webServerInfo = publicWebInfo.ToWebServerInfo(privateWebInfo);

                if (webServerInfo.Failed)
                {
                    return webServerInfo;
                }

                // Caching happens only here, after a result that is not Failed, so a transient
                // failure is retried on the next read.
                this.cachedPublicWebInstanceInfo = publicWebInfo;
                this.cachedPrivateWebInstanceInfo = privateWebInfo;

                this.OfflineEngine.WebServerInfo = webServerInfo;
                return webServerInfo;
            }
        }

        /// <summary>
        /// Reading this may trigger the full ServerInfo resolution, including a server call.
        /// </summary>
        public string ServerVersion => this.ServerInfo.Version;

        public override bool SharedSettingsSupported => this.IsSupportedSinceVersion("2023.3.0.0");

        public override bool SupportAdministrationLicenseCount => IsSupportedSinceVersion("2023.1.0.0");

        public override bool SupportAdministrationSecurityDashboard => true;

        public override bool SupportClientLinkedAccountInjection => false;

        public override bool SupportDatabaseDiagnostic => true;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportDefaultApplicationAccess => true;

        public override bool SupportDisablingDefaultTemplateEditing => true;

        public override bool SupportDocumentationTabVisibility => true;

        public override bool SupportDynamicRootCreation => false;

        public override bool SupportEditDataSourceSettings => true;

        public override bool SupportEntryExpiringNotification => true;

        public override bool SupportHandbookPageSummaries => true;

        public override bool SupportIntelligentCaching => true;

        public override bool SupportLastUsageLogs => true;

        public override bool SupportLogOff => true;

        public override bool SupportMultiVaultSearch => true;

        public override bool SupportOfflineDocumentation => IsSupportedSinceVersion("2023.2.0.0");

        public override bool SupportOfflineMode => true;

        public override bool SupportOtherApplicationsAccess => true;

        public override bool SupportOverrideConnectionCredentialsWithPAM => true;

        /// <summary>
        /// PAM features depend on the access rights returned at login, so they all read false
        /// before login or after Logoff clears LoginInfo.
        /// </summary>
        public override bool SupportPAM => this.LoginInfo?.Access?.HasAccessPam ?? default;

        public override bool SupportPAMApproval => this.LoginInfo?.Access?.HasAccessPam ?? default;

        public override bool SupportPamCheckoutReviewers => IsSupportedSinceVersion("2023.3.0.0");

        public override bool SupportPamCheckoutSendToAllApprovers => IsSupportedSinceVersion("2023.3.0.0");

        public override bool SupportPAMDashboard => this.LoginInfo?.Access?.HasAccessPam ?? default;

        public override bool SupportPAMUsagePolicies => IsSupportedSinceVersion("2023.3.0.0");

        public override bool SupportPAMVault => this.LoginInfo?.Access?.HasAccessPam ?? default;

        /// <summary>
        /// Ping support follows the configured method; only Disabled turns it off.
        /// </summary>
        public override bool SupportPingOnline => this.PingOnlineMethod != PingOnlineMethod.Disabled;

        public override bool SupportPingOnlineVPN => true;

        public override bool SupportPrivateVaultRootCreation => false;

        public override bool SupportRecordingServer => true;

        public override bool SupportRemoteTRPRecording => true;

        public override bool SupportReportAnIssue => IsSupportedSinceVersion("2023.1.0.0");

        public override SupportRoamingSetting SupportRoamingSettings => SupportRoamingSetting.ForceToFile;

        public override bool SupportsChildGroupRename => true;

        public override bool SupportServerCacheReset => true;

        public override bool SupportsSubConnectionGroupRename => true;

        public override bool SupportTemplatePermissions => false;

        public override bool SupportTimeBasedAccess => true;

        public override bool SupportUserTimeBasedAccess => true;

        public override bool SupportVaultContentTypeInRepositorySettings => true;

        public override string SvgName => SvgNames.DPS;

        [XmlIgnore]
        public bool TestLoginMode { get; set; }

        [DefaultValue(15)]
        public int Timeout
        {
            get => this.ClientWebApi.Timeout;
            set => this.ClientWebApi.Timeout = value;
        }

        public override string TypeName => BusinessResources.DataSourceType_RDMS;

        [DefaultValue(false)]
        public bool UsePreAuthenticatedUserForBRAROVANConnection { get; set; }

        [DefaultValue(false)]
        public bool UsePreAuthenticationProxy { get; set; }

        /// <summary>
        /// The flag is also copied to the client so that client requests and ProcessLoginResult can
        /// see a cancel made from the UI.
        /// </summary>
        [XmlIgnore]
        public override bool UserCancelled
        {
            get => base.UserCancelled;
            set
            {
                this.Client.UserCanceled = value;
                base.UserCancelled = value;
            }
        }

        public string UserName { get; set; }

        [DefaultValue(false)]
        public bool UseWindowsAuthentication { get; set; }

        [DefaultValue(false)]
        public bool UseAzureADAuthentication { get; set; }

        [DefaultValue(false)]
        public bool CanShowOffline { get; set; }

        /// <summary>
        /// In vault mode with an RDMS parent, the parent's client is used, so the vault shares its
        /// session and tokens. That lookup repeats through the parent's own ClientWebApi. Otherwise
        /// this instance's own client is returned.
        /// </summary>
        protected RDMSWebApiClient ClientWebApi
        {
            get
            {
                if (this.VaultMode != VaultMode.None)
                {
                    if (this.VaultModeParentDataSource is RDMSConnectionDataSource rdms)
                    {
                        return rdms.ClientWebApi;
                    }
                }
                return this.webApiClient;
            }
        }

        /// <summary>
        /// Read from options on every access. It changes the stopwatch names and whether
        /// VerifyDecryptAndDesrializeConnections trusts batch results or decrypts each entry again.
        /// </summary>
        private static bool RunMultiThreaded => !OptionManager.Options.DisableMultiThreadLoading;
        /// <summary>
        /// Server for which the pre-authentication tokens were assigned by Assign.
        /// ResetCredentialCache keeps those tokens while this still equals the current server.
        /// </summary>
        private string PreAuthConfigCurrentServer { get; set; }

        public static DebugStopwatch GetConnectionsStopwatch()
        {
            return DebugStopwatchManager.Create("RDMS.GetConnections");
        }

        /// <summary>
        /// Materializes the sequence once and logs counts of normal and removed entries. Entries
        /// with any other cache action are in neither count.
        /// </summary>
        public static void LogGetConnections(IEnumerable<Connection> result)
        {
            var connections = result as Connection[] ?? result.ToArray();
            LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Fetched {0} sessions", connections.Count(s => s.IntelligentCacheAction == IntelligentCacheAction.Normal)), DebugLevel.Default);
            LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Fetched {0} removed sessions", connections.Count(s => s.IntelligentCacheAction == IntelligentCacheAction.Remove)), DebugLevel.Default);
        }

        /// <summary>
        /// Maps a save result to a message. Error uses an error dialog and the other listed results
        /// use warnings. Success and any unlisted result show nothing.
        /// </summary>
        public static void ShowSaveResultError(SaveResult result, string details)
        {
            switch (result)
            {
                case SaveResult.Error:
                    UIManager.ShowErrorMessage(BuildFullErrorMessage(MsgResources.UnableToSaveEntry, details));
                    break;
                case SaveResult.AccessDenied:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToSaveAccessDenied, details));
                    break;
                case SaveResult.InvalidData:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToSaveInvalidData, details));
                    break;
                case SaveResult.AlreadyExists:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToSaveAlreadyExists, details));
                    break;
                case SaveResult.MaximumReached:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToAddTheSessionYouHaveReachedTheMaximumAllowedForYourSubscription, details));
                    break;
                case SaveResult.NotFound:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToSaveNotFound, details));
                    break;
                case SaveResult.LicenseExpired:
                    UIManager.ShowWarningMessage(BuildFullErrorMessage(MsgResources.UnableToSaveLicenseExpired, details));
                    break;
            }
        }

        /// <summary>
        /// Appends details after a blank line; for example "Unable to save" and "timeout" give
        /// "Unable to save\r\n\r\ntimeout". Empty details leave the first part unchanged.
        /// </summary>
        private static string BuildFullErrorMessage(string firstPart, string details)
        {
            var fullMessage = firstPart;
            if (!string.IsNullOrEmpty(details))
            {
                fullMessage = fullMessage + "\r\n\r\n" + details;
            }
            return fullMessage;
        }

        /// <summary>
        /// Named stopwatch wrapped around building the entry wrappers in
        /// ExtractConnectionFromConnectionInfo.
        /// </summary>
        private static DebugStopwatch DataSourceSettingsStopwatch()
        {
            return DebugStopwatchManager.Create("this.dataSourceSettingsConnectionData");
        }

        private static DebugStopwatch DecryptStopwatch(DebugStopwatch parent)
        {
            return MultiThreadedStopwatch("Decrypt", parent);
        }

        private static DebugStopwatch DeserializeStopwatch(DebugStopwatch parent)
        {
            return MultiThreadedStopwatch("LoadObjectFromString", parent);
        }

        /// <summary>
        /// Looks up the "don't show again" record for a data source and expiration date. When
        /// allowEmpty is false and no record exists, every older record for the same data source
        /// (any date) is removed before a new one is added, so at most one record per data source
        /// remains.
        /// </summary>
        private static IgnoredSystemMessageInfo FindIgnoredSystemMessageInfo(string dbID, DateTime expirationDate, bool allowEmpty)
        {
            var key = POPUP_LICENSE_EXPIRATION + dbID + expirationDate.ToString("yyyyMMdd");

            foreach (var ignoredSystemMessageInfo in OptionManager.OptionExtension.IgnoredSystemMessageList.Where(ignoredSystemMessageInfo => ignoredSystemMessageInfo.DBID == key))
            {
                return ignoredSystemMessageInfo;
            }

            if (allowEmpty)
            {
                return null;
            }

            OptionManager.OptionExtension.IgnoredSystemMessageList.RemoveAll(x => x.DBID.StartsWith(POPUP_LICENSE_EXPIRATION + dbID, StringComparison.CurrentCulture));

            var msg = new IgnoredSystemMessageInfo(key);
            OptionManager.OptionExtension.IgnoredSystemMessageList.Add(msg);
            return msg;
        }

        private static DebugStopwatch ForeachStopwatch()
        {
            return DebugStopwatchManager.Create("ConnectionInfos.Foreach");
        }

        /// <summary>
        /// Walks the tree depth-first and sets each child's Parent to its containing node, so
        /// callers can navigate upward. The root's own Parent is left unchanged, and a null root
        /// does nothing.
        /// </summary>
        private static void InitializeCredentialTreeParents(EntrySummary current)
        {
            if (current == null)
            {
                return;
            }

            foreach (var child in current.Children)
            {
                child.Parent = current;
                InitializeCredentialTreeParents(child);
            }
        }

        /// <summary>
        /// Fixed key used by both the Password getter and setter. SafePassword values are decrypted
        /// with the same key they were encrypted with, so this value has to stay stable for stored
        /// passwords to remain readable.
        /// </summary>
        private static string Key()
        {
            return "{OBFUSCATION-KEY-PLACEHOLDER}";
        }

        /// <summary>
        /// Runs only in multi-threaded mode at the SlowProcess debug level. It logs entries for
        /// which the batch produced no Connection, naming the stage as "decrypt" when no decrypted
        /// Data exists and "deserialize" otherwise. The preview keeps 20 characters; a 25-character
        /// value is cut to its first 20 plus "...".
        /// </summary>
        private static void LogDecryptAndDesrializeConnections(Guid id, DatabaseConnectionInformation databaseConnectionInformation, DebugStopwatch logStopwatch)
        {
            logStopwatch.Run();
            if (RunMultiThreaded && OptionManager.Options.IsDebugLevel(DebugLevel.SlowProcess))
            {
                if (databaseConnectionInformation.Connection == null)
                {
                    var data = databaseConnectionInformation.Data;
                    if (string.IsNullOrEmpty(data))
                    {
                        data = databaseConnectionInformation.Value;
                        if (string.IsNullOrEmpty(data))
                        {
                            data = "<empty/>";
                        }
                    }

                    data = data.Length < 20 ? data : data.Substring(0, 20) + "...";
                    LogManager.LogDebug($"Connection [ID:{id}] did not multi-thread {(string.IsNullOrEmpty(databaseConnectionInformation.Data) ? "decrypt" : "deserialize")} [Data:{data}]", DebugLevel.SlowProcess);
                }
            }
            logStopwatch.Pause();
        }

        private static DebugStopwatch LogStopwatch(DebugStopwatch parent)
        {
            return MultiThreadedStopwatch("Log", parent);
        }

        private static DebugStopwatch MultiThreadedStopwatch(string name, DebugStopwatch parent)
        {
            return DebugStopwatchManager.Create(name + (RunMultiThreaded ? " - multi-threaded" : string.Empty), parent);
        }

        /// <summary>
        /// Runs only at the OpenSession profiler level. Entries in the global repository are
        /// counted apart. The rest are grouped by connection type, with Group listed first and the
        /// others in alphabetical order, and the grand total adds both counts.
        /// </summary>
        private static void ProfileLoadDetails(List<ConnectionInfoThread> connectionInfos)
        {
            if (!ProfileManager.IsProfilerLevel(ProfilerLevel.OpenSession))
            {
                return;
            }
            var globalRepositoryID = RepositoryManager.GlobalRepositoryID.ToString();
            var countGlobals = connectionInfos.Count(t => string.Equals(t.ConnectionInfo?.RepositoryID?.ToString(), globalRepositoryID, StringComparison.OrdinalIgnoreCase));
            var connectionInfosGroups = connectionInfos.Where(t => !string.Equals(t.ConnectionInfo?.RepositoryID?.ToString(), globalRepositoryID, StringComparison.OrdinalIgnoreCase))
                .GroupBy(t => t.ConnectionInfo.ConnectionType)
                .OrderBy(q => q.Key == ConnectionType.Group ? 0 : 1)
                .ThenBy(r => r.Key.ToString()).ToList();
            // Nothing is logged when there are no non-global groups and no global entries.
            if (connectionInfosGroups.Count == 0 && countGlobals <= 0)
            {
                return;
            }
            ProfileManager.LogDebug("Connection Types", ProfilerLevel.OpenSession);
            var total = 0;
            foreach (var grouping in connectionInfosGroups)
            {
                var count = grouping.Count();
                total += count;
                if (grouping.Key == ConnectionType.Group)
                {
                    // For the Group type, the ID of the first entry is added to help find it.
                    ProfileManager.LogDebug($"    {grouping.Key} : {count} [{grouping.First().ConnectionInfo.ID}]",
                     ProfilerLevel.OpenSession);
                }
                else
                {
                    ProfileManager.LogDebug($"    {grouping.Key} : {count}",
                                            ProfilerLevel.OpenSession);
                }
            }
            if (countGlobals > 0)
            {
                ProfileManager.LogDebug($"    Globals* : {countGlobals}",
                                        ProfilerLevel.OpenSession);
            }
            ProfileManager.LogDebug($"Total: {total + countGlobals}",
                                    ProfilerLevel.OpenSession);
        }

        /// <summary>
        /// Copies the entity's payload and counters into a DatabaseConnectionInformation. The
        /// repository ID falls back to the engine's when the entity has none. Object keeps a
        /// reference to the wrapper so results can be mapped back after the batch.
        /// </summary>
        private static DatabaseConnectionInformation ToDatabaseConnectionInformation(ConnectionInfoThread c, ConnectionEngine engine)
        {
            var info = new DatabaseConnectionInformation
            {
                ConnectionID = c.ConnectionInfo.ID,
                RepositoryID = c.ConnectionInfo.RepositoryID?.ToString() ?? engine.RepositoryID,
                Value = c.ConnectionInfo.Data,
                Object = c,
                AttachmentCount = c.ConnectionInfo.AttachmentCount,
                AttachmentPrivateCount = c.ConnectionInfo.AttachmentPrivateCount,
                TodoOpenCount = c.ConnectionInfo.TodoOpenCount,
                HandbookCount = c.ConnectionInfo.HandbookCount,
                IntelligentCacheAction = c.ConnectionInfo.IntelligentCacheAction
            };
            return info;
        }

        /// <summary>
        /// A null entity, empty Settings or text that does not deserialize all give default
        /// settings. AllowVirtualGroups is forced to false for this data source whatever the server
        /// sent.
        /// </summary>
        private static DataSourceSettings ToDataSourceSettings(DataSourceSettingsEntity dataSourceSettings)
        {
            if (dataSourceSettings == null)
            {
                return new DataSourceSettings();
            }

            DataSourceSettings result = null;
            if (!string.IsNullOrEmpty(dataSourceSettings.Settings))
            {
                result = SerializationManager.LoadObjectFromString<DataSourceSettings>(dataSourceSettings.Settings);
            }

            if (result == null)
            {
                result = new DataSourceSettings();
            }

            result.AllowVirtualGroups = false;

            return result;
        }

        /// <summary>
        /// Resets the pre-authentication token, its ID and its expiry (to DateTimeOffset.MinValue)
        /// together.
        /// </summary>
        private void ClearPreAuthAuthentication()
        {
            this.PreAuthToken = string.Empty;
            this.PreAuthTokenId = string.Empty;
            this.PreAuthTokenExpiresOn = DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Hash stored in the offline engine so the scripting password can be checked later while
        /// offline.
        /// </summary>
        private string CreateOfflineHash(string password)
        {
            return Managers.EncryptionManager.CreateHash(password);
        }

        /// <summary>
        /// Decrypts and deserializes all entries in one batch, then walks them in order to build
        /// the result. Removal markers without data become stub connections that carry only
        /// identity fields. Other entries go through a per-entry retry when needed and then get the
        /// entity's metadata copied onto them. Entries that still fail are skipped, so the result
        /// can be shorter than the input.
        /// </summary>
        private void DecryptAndDesrializeConnections(List<ConnectionInfoThread> connectionInfos, List<Connection> result)
        {
            ProfileLoadDetails(connectionInfos);

            using (var foreachStopwatch = ForeachStopwatch())
            using (var deserializeStopwatch = DeserializeStopwatch(foreachStopwatch))
            using (var decryptStopwatch = DecryptStopwatch(foreachStopwatch))
            using (var logStopwatch = LogStopwatch(foreachStopwatch))
            {
                var engine = Engine;
                var list = connectionInfos.Select(c => ToDatabaseConnectionInformation(c, engine)).ToList();
                DatabaseConnectionInformation.DecryptAndDeserializeData(engine, list);

                var repositoryAllowOffline = engine.AllowOffline(OfflineMode.AlwaysOffline) || engine.Repository?.IsAllowedOffline == true;
                // For vaults other than ROBO, the resolved flags are set to true, so
                // ResolvePasswords and ResolveSensitives return immediately. Only ROBO vault
                // entries fetch their sensitive values on demand.
                var needResolve = engine.Repository.RepositorySettings.VaultType != VaultType.ROBO;

                foreach (var info in list)
                {
                    var c = (ConnectionInfoThread)info.Object;
                    c.Connection = info.Connection;
                    var connectionInfoEntity = c.ConnectionInfo;
                    // Removal markers have no payload to decrypt. The stub carries enough identity
                    // for the cache to drop the entry, and its repository falls back to the
                    // default repository ID.
                    if (string.IsNullOrEmpty(info.Data) && connectionInfoEntity.IntelligentCacheAction == IntelligentCacheAction.Remove)
                    {
                        result.Add(
                            new Connection
                            {
                                ID = connectionInfoEntity.ID,
                                Name = connectionInfoEntity.Name,
                                Group = connectionInfoEntity.Group,
                                ConnectionType = connectionInfoEntity.ConnectionType,
                                IsPrivate = connectionInfoEntity.IsPrivate,
                                RepositoryID = connectionInfoEntity.RepositoryID?.ToString() ?? RepositoryManager.DefaultRepositoryIDString,
                                ParentID = connectionInfoEntity.ParentID,
                                IntelligentCacheAction = connectionInfoEntity.IntelligentCacheAction,
                                SensitiveResolved = needResolve,
                                PasswordResolved = needResolve
                            });
                    }
                    else
                    {
                        LogDecryptAndDesrializeConnections(connectionInfoEntity.ID, info, logStopwatch);
                        // Returning false means the entry could not be decrypted or deserialized
                        // even on retry, so it is left out of the result.
                        if (!this.VerifyDecryptAndDesrializeConnections(c, deserializeStopwatch, decryptStopwatch, logStopwatch))
                        {
                            continue;
                        }

                        var connection = c.Connection;
                        if (connection != null)
                        {
                            connection.ID = connectionInfoEntity.ID;

                            // The entity's name overrides the deserialized one, except for shared
                            // templates or when the entity's name is empty.
                            if (!string.IsNullOrEmpty(connectionInfoEntity.Name) && !connection.SharedTemplate)
                            {
                                connection.Name = connectionInfoEntity.Name;
                            }

                            if (!string.IsNullOrEmpty(connectionInfoEntity.Group))
                            {
                                connection.Group = connectionInfoEntity.Group;
                            }

                            connection.IntelligentCacheAction = connectionInfoEntity.IntelligentCacheAction;
                            connection.IsPrivate = connectionInfoEntity.IsPrivate;
                            // Copied as is from the entity, so it is null when the entity carries
                            // no repository.
                            connection.RepositoryID = connectionInfoEntity.RepositoryID?.ToString();
                            connection.ParentID = connectionInfoEntity.ParentID;

                            connection.SensitiveResolved = needResolve;
                            connection.PasswordResolved = needResolve;

                            result.Add(connection);
                        }
                    }
                }

                // Profiling aid. When the counts differ, it logs removal markers that did not
                // reach the result.
                if (ProfileManager.IsProfilerLevel(ProfilerLevel.OpenSession) && result.Count != connectionInfos.Count)
                {
                    connectionInfos.Where(c => c.ConnectionInfo.IntelligentCacheAction == IntelligentCacheAction.Remove && result.All(r => r.ID != c.ConnectionInfo.ID)).
                        ToArray().ForEach(m => ProfileManager.LogDebug($"Failed {m.ConnectionInfo.ID}", ProfilerLevel.OpenSession));
                }
            }
        }

        /// <summary>
        /// Throws TryGoOfflineException when server info failed. Otherwise it requires a server
        /// version of at least 4.7; for example 4.6.2 is rejected, while an empty version also gets
        /// the warning and a user-cancel exception.
        /// </summary>
        private void EnsureServerIsSupported()
        {
            if (this.ServerInfo.Failed)
            {
                throw new TryGoOfflineException(this.ServerInfo.Exception?.Message ?? MsgResources.UnableToReachServer, this.ServerInfo.Exception);
            }

            var minimalVersion = new Version(4, 7);
            if (!string.IsNullOrEmpty(this.ServerVersion) && new Version(this.ServerVersion) >= minimalVersion)
            {
                return;
            }

            UIManager.ShowWarningMessage(string.Format(MsgResources.YourDaldevelServerXIsNoLongerSupportedTheMinimalSupportedVersionIsY, ServerVersion, minimalVersion));
            throw new UserCancelConnectionException();
        }

        /// <summary>
        /// Copies the send-feature flag from the cached private instance info onto the settings; it
        /// is false when that info has not been loaded. The same instance is returned.
        /// </summary>
        private DataSourceSettings GetDataSourceSettingsFromPrivateWebInstanceInfo(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.EnableDaldevelSend = this.cachedPrivateWebInstanceInfo?.EnableDaldevelSend ?? false;

            return dataSourceSettings;
        }

        /// <summary>
        /// Follows a dot-separated path starting from the connection. A numeric token indexes into
        /// the current value when it is an IList; any other token is read as a public property by
        /// reflection. For example "A.B.2.C" reads property A, then B, then element 2 of B, then C.
        /// A null step or an unknown property throws RDMSResolveException, and a final value that
        /// is not a string returns null.
        /// </summary>
        private string GetValueFromPath(Connection connection, string propertyPath)
        {
            object pointer = connection;
            foreach (var token in propertyPath.Split('.'))
            {
                if (pointer == null)
                {
                    throw new RDMSResolveException("Failed to resolve sensitives; invalid path.");
                }

                // A numeric token on a value that is not a list falls through to the property
                // lookup, which then fails and throws.
                if (int.TryParse(token, out var index))
                {
                    if (pointer is IList list)
                    {
                        pointer = list[index];
                        continue;
                    }
                }

                var pointerProperty = pointer.GetType().GetProperty(token);
                if (pointerProperty == null)
                {
                    throw new RDMSResolveException($"Failed to resolve sensitives; property {token} not found on {pointer.GetType()}..");
                }

                pointer = pointerProperty.GetValue(pointer);
            }

            return pointer as string;
        }

        /// <summary>
        /// Needs a server and an active login. A cached value is returned without a request. A null
        /// or failed response returns null and is not cached, so the next call asks again.
        /// </summary>
        private PrivateWebInstanceInfo LoadPrivateWebInstanceInfo(bool saveCache = true)
        {
            if (string.IsNullOrEmpty(this.Server) || !this.IsLogged)
            {
                return null;
            }

            if (this.cachedPrivateWebInstanceInfo != null)
            {
                return this.cachedPrivateWebInstanceInfo;
            }

            var privateWebInfo = this.Client.GetPrivateWebInstanceInformation();
            if (privateWebInfo == null || privateWebInfo.Failed)
            {
                return null;
            }

            if (saveCache)
            {
                this.cachedPrivateWebInstanceInfo = privateWebInfo;
            }

            return privateWebInfo;
        }

        /// <summary>
        /// Needs only a server, since this info is public. The cache is returned first, and a null
        /// response is never cached.
        /// </summary>
        private PublicWebInstanceInfo LoadPublicWebInstanceInfo(bool saveCache = true)
        {
            if (string.IsNullOrEmpty(this.Server))
            {
                return null;
            }

            if (this.cachedPublicWebInstanceInfo != null)
            {
                return this.cachedPublicWebInstanceInfo;
            }

            var publicWebInfo = this.Client.GetPublicWebInstanceInformation();
            if (publicWebInfo == null)
            {
                return null;
            }

            if (saveCache)
            {
                this.cachedPublicWebInstanceInfo = publicWebInfo;
            }

            return publicWebInfo;
        }

        /// <summary>
        /// Checks the server version first, which may throw. It then logs in through a new OAuth
        /// connector, preferring a refresh token from the token store over the persisted
        /// OAuthRefreshToken. It returns LoginInfo.Result, or Unknown when there is no web client
        /// or no login info.
        /// </summary>
        private ServerLoginResult LoginOAuth(string username)
        {
            this.EnsureServerIsSupported();

            this.oauthConnector = new BRAROVANOauthConnector(Client.GetWebClient());

            if (this.oauthConnector.WebClient == null)
            {
                LogManager.LogDebug("[BRAROVAN] LoginOAuth - WebClient is null", DebugLevel.Authentication);
                return ServerLoginResult.Unknown;
            }

            var currentRefreshToken = this.OAuthRefreshToken;

            var refreshToken = this.TokenStore.GetTokens().RefreshToken;

            if (!string.IsNullOrEmpty(refreshToken))
            {
                LogManager.LogDebug("[BRAROVAN] LoginOAuth - GetRefreshToken for server: " + this.Server + " user: " + username, DebugLevel.Authentication);
                currentRefreshToken = refreshToken;
            }

            // When the connector login fails, LoginInfo keeps whatever value it had before this
            // call.
            if (this.oauthConnector.Login(currentRefreshToken, username, this.UseWindowsAuthentication))
            {
                LoginInfo = Client.GetLoginInfo();

                if (LoginInfo?.User != null && LoginInfo?.Result == ServerLoginResult.Success)
                {
                    // Must run before IsLogged is set: ProcessLoginResult returns early when
                    // already logged, which would skip caching the user name and the license
                    // popup. The password is passed as null, so the cached password is cleared.
                    ProcessLoginResult(LoginInfo.User.Display, null, false, false);
                    IsLogged = true;
                }
                else
                {
                    LogManager.LogDebug("[BRAROVAN] LoginOAuth - Login fails " + LoginInfo?.Result + ", Clear tokens", DebugLevel.Authentication);

                    // A rejected login drops the stored tokens so the next attempt does not reuse
                    // them.
                    this.TokenStore.ClearTokens();
                }
            }

            if (LoginInfo == null)
            {
                LogManager.LogDebug("[BRAROVAN] LoginOAuth - LoginInfo is null", DebugLevel.Authentication);

                return ServerLoginResult.Unknown;
            }

            if (this.OfflineEngine != null)
            {
                // Records the resolved user name so offline mode can tell who last logged in.
                this.OfflineEngine.OfflineUserName = GetResolvedUserName(isOffline: true);
            }
            else
            {
                LogManager.LogDebug("[BRAROVAN] LoginOAuth - Offline Engine is null", DebugLevel.Authentication);
            }

            return this.LoginInfo.Result;
        }

        /// <summary>
        /// Marks the data source logged out and resets the credential cache, which by default also
        /// clears tokens, before showing the error text.
        /// </summary>
        private void ProcessInvalidLogin(Exception ex)
        {
            IsLogged = false;
            ResetCredentialCache();
            UIManager.ShowErrorMessage(ex.Message);
        }

        /// <summary>
        /// Applies the server's login result. Success-like results cache the user and password,
        /// save remembered credentials, check license expiry and register a session state. Account
        /// and subscription failures reset credentials, mark the login cancelled and throw
        /// RDMSLoginException. Two results mark it cancelled without throwing. Offline throws
        /// TryGoOfflineException. Anything else throws an invalid-credentials error without marking
        /// a cancel.
        /// </summary>
        private void ProcessLoginResult(string userName, string password, bool rememberUsername, bool rememberPassword)
        {
            if (this.LoginInfo == null)
            {
                // A placeholder when no result exists yet: Success while offline and Unknown
                // otherwise. With Unknown, the default branch is taken.
                this.LoginInfo = new RDMSLoginInfo(IsOffline ? ServerLoginResult.Success : ServerLoginResult.Unknown);
            }

            if (Client.UserCanceled)
            {
                return;
            }

            if (this.IsLogged)
            {
                return;
            }

            Exception ex;
            switch (this.LoginInfo.Result)
            {
                case ServerLoginResult.Success:
                case ServerLoginResult.SuccessInGracePeriod:
                case ServerLoginResult.TwoFactorChallenge:
                case ServerLoginResult.ChangePasswordRequired:
                case ServerLoginResult.PasswordExpired:
                case ServerLoginResult.TwoFactorPending:
                    // For two-factor and password-change results the user and password are still
                    // cached, but IsLogged stays false until a later result reports Success or
                    // SuccessInGracePeriod.
                    this.IsLogged = this.LoginInfo.Result == ServerLoginResult.Success || this.LoginInfo.Result == ServerLoginResult.SuccessInGracePeriod;
                    this.LoggedUserName = userName;
                    this.SetCachePassword(password);
                    var modification = false;
                    if (rememberUsername)
                    {
                        this.UserName = userName;
                        modification = true;
                    }

                    if (rememberPassword)
                    {
                        this.Password = password;
                        modification = true;
                    }

                    // Options are saved only when a username or password was actually remembered.
                    if (modification)
                    {
                        OptionManager.SaveOptions(false);
                    }

                    if (LoginInfo.Result == ServerLoginResult.SuccessInGracePeriod)
                    {
                        UIManager.ShowMessage(MsgResources.YourRemoteDesktopManagerServerSubscriptionIsExpiredYouAreInGracePeriod);
                    }
                    else
                    {
                        // The grace-period message replaces the expiry popup. Outside grace, the
                        // popup is keyed by this data source's IDString.
                        ShowPopupLicenseExpiration(this.ServerInfo.ExpirationDate, this.IDString);
                    }

                    // Registers the logged user and cached password under this data source's ID.
                    // Logoff with resetCredentials removes it.
                    DataSourceManager.AddSessionState(new DataSourceSessionState(this.IDString, this.LoggedUserName, string.Empty, this.cachePassword));

                    break;
                case ServerLoginResult.InvalidSubscription:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.YourRemoteDesktopManagerServerSubscriptionIsExpired : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.InvalidDataSourceSubscription:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.TheCurrentDataSourceSubscriptionIsInvalid : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.UserDisabled:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.TheUserIsDisabled : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.UserIsNotApproved:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.RDMSUserIsNotApproved : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.UserIsLocked:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.TheUserIsLocked : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.TwoFactorCantConfigEmail:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.RDMSTwoFactorYouCantConfigureEmail : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                case ServerLoginResult.TwoFactorCantConfigSMS:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.RDMSTwoFactorYouCantConfigureSMS : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    throw ex;
                // This result and AccessRefused set the cancel flags and return without throwing,
                // so the caller sees the result through LoginInfo.
                case ServerLoginResult.TwoFactorActivatedNotAllowedClientSide:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.RDMSTwoFactorActivatedNotAllowedClientSide : this.LoginInfo.ErrorMessage);
                    this.Client.UserCanceled = true;
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    break;
                // The server's own error text, when present, is added after a blank line to the
                // not-responding message.
                case ServerLoginResult.Offline:
                    var offlineMessage = MsgResources.BRAROVANNotResponding;
                    if (!string.IsNullOrEmpty(this.LoginInfo.ErrorMessage))
                    {
                        offlineMessage += Environment.NewLine + Environment.NewLine + this.LoginInfo.ErrorMessage;
                    }
                    throw new TryGoOfflineException(offlineMessage);
                case ServerLoginResult.AccessRefused:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator : this.LoginInfo.ErrorMessage);
                    this.Client.UserCanceled = true;
                    this.ProcessInvalidLogin(ex);
                    this.UserCancelled = true;
                    break;
                default:
                    ex = new RDMSLoginException(string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials : this.LoginInfo.ErrorMessage);
                    this.ProcessInvalidLogin(ex);
                    throw ex;
            }
        }

        /// <summary>
        /// Treats the value as a reference to a sensitive property of another entry. It fetches
        /// that entry, decrypts it and reads the property by path. Values that are blank, not a
        /// reference, or whose source entry is not found are returned unchanged.
        /// </summary>
        private string ResolvePasswordAndSensitive(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);
            if (sensitiveProperty == null || string.IsNullOrWhiteSpace(sensitiveProperty.PropertyName))
            {
                return value;
            }

            var entry = this.Client.GetEntrySensitive(new Guid(sensitiveProperty.SourceConnectionId));
            if (entry == null)
            {
                return value;
            }

            // When extraction yields no connection, GetValueFromPath receives null and throws
            // RDMSResolveException on the first token.
            var connection = ExtractConnectionFromConnectionInfo(entry.ToSingleArray()).FirstOrDefault();
            var propertyValue = this.GetValueFromPath(connection, sensitiveProperty.PropertyName);

            return propertyValue;
        }

        /// <summary>
        /// Shows the license-expiry warning at most seven days ahead; an expiry 10 days away is
        /// skipped, one 5 days away is shown. Past dates give a negative count and still show. When
        /// the user picks "don't show again", a hash of the ID and date is stored and later
        /// compared to suppress the popup for that same date.
        /// </summary>
        private void ShowPopupLicenseExpiration(DateTime? expirationDate, string dbID)
        {
            if (this.PopupLicenseExpiration == PopupLicenseExpirationType.No || (this.PopupLicenseExpiration == PopupLicenseExpirationType.IgnoreWarningAdmin && !this.Context.IsAdministrator))
            {
                return;
            }

            if (expirationDate == null)
            {
                return;
            }

            // Both sides are reduced to dates and the cast truncates, so only whole days count.
            var expireIn = expirationDate.Value.Date - DateTime.Now.Date;
            if ((int)expireIn.TotalDays > 7)
            {
                return;
            }

            var existingMessage = FindIgnoredSystemMessageInfo(dbID, expirationDate.Value, true);

            var message = EncryptionUtils.CreateSHAHash(dbID + expirationDate.Value.ToString("yyyMMdd"));
            if (existingMessage != null && existingMessage.Message == message)
            {
                return;
            }

            if (!ShowWillExpireMessage(expireIn))
            {
                return;
            }

            // Calling with allowEmpty false replaces any older record for this data source, then
            // the hash is stored on the new or existing record.
            existingMessage = FindIgnoredSystemMessageInfo(dbID, expirationDate.Value, false);
            existingMessage.Message = message;
        }

        /// <summary>
        /// Shows the days remaining from the TimeSpan and returns whether the user ticked "don't
        /// show again".
        /// </summary>
        private static bool ShowWillExpireMessage(TimeSpan ts)
        {
            return UIService.ShowSystemMessage(string.Format(MsgResources.YourLicenseWillExpireInDays, ts.Days)).DontShowMessageAgain;
        }

        /// <summary>
        /// Returns true when Windows authentication is not in use. Otherwise it needs reachable
        /// server info, throwing TryGoOfflineException when it failed, and returns whether the
        /// server has Windows authentication enabled.
        /// </summary>
        private bool ValidateUseWindowsAuthentication()
        {
            if (!this.UseWindowsAuthentication)
            {
                return true;
            }

            var serverInfo = this.ServerInfo;
            if (serverInfo.Failed)
            {
                throw new TryGoOfflineException(serverInfo.Exception?.Message ?? MsgResources.UnableToReachServer, serverInfo.Exception);
            }

            return serverInfo.WindowsAuthenticationEnabled;
        }

        /// <summary>
        /// In multi-threaded mode, a connection already produced by the batch is accepted as is.
        /// Otherwise the entry is decrypted and deserialized alone; in single-threaded mode this is
        /// the main path for every entry. Returns false when decryption yields no data or
        /// deserialization yields null.
        /// </summary>
        private bool VerifyDecryptAndDesrializeConnections(ConnectionInfoThread connectionInfoThread, DebugStopwatch deserializeStopwatch, DebugStopwatch decryptStopwatch, DebugStopwatch logStopwatch)
        {
            if (RunMultiThreaded && connectionInfoThread.Connection != null)
            {
                return true;
            }

            // Retry results are logged only for entries the batch had failed, and only at
            // SlowProcess level.
            var log = connectionInfoThread.Connection == null && OptionManager.Options.IsDebugLevel(DebugLevel.SlowProcess);

            var connectionInformation = ToDatabaseConnectionInformation(connectionInfoThread, this.Engine);

            decryptStopwatch.Run();
            connectionInformation.DecryptData(this.Engine);
            decryptStopwatch.Pause();

            if (log)
            {
                logStopwatch.Run();
                LogManager.LogDebug($"Decrypt trying again... {(string.IsNullOrEmpty(connectionInformation.Data) ? "failed" : "worked")}", DebugLevel.SlowProcess);
                logStopwatch.Pause();
            }

            if (string.IsNullOrEmpty(connectionInformation.Data))
            {
                return false;
            }

            deserializeStopwatch.Run();
            connectionInformation.DeserializeData();
            ((ConnectionInfoThread)connectionInformation.Object).Connection = connectionInformation.Connection;
            deserializeStopwatch.Pause();

            if (log)
            {
                logStopwatch.Run();
                LogManager.LogDebug($"Deserialize trying again... {(connectionInfoThread.Connection == null ? "failed" : "worked")}", DebugLevel.SlowProcess);
                logStopwatch.Pause();
            }

            if (connectionInfoThread.Connection == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pairs the server entity with its deserialized connection during loading. Dispose here is
        /// a plain method, not IDisposable; ExtractConnectionFromConnectionInfo calls it to drop
        /// both references after the result is built.
        /// </summary>
        private class ConnectionInfoThread
        {
            public Connection Connection { get; set; }
            public ConnectionInfoEntity ConnectionInfo { get; set; }

            public void Dispose()
            {
                this.ConnectionInfo = null;
                this.Connection = null;
            }
        }

        /// <summary>
        /// Adapts a DataSourcePermissionModel to IPermissionsProvider. The getter builds a new
        /// array from the model on each read, and the setter replaces the model with one filled
        /// from the given array.
        /// </summary>
        private class PermissionProvider : IPermissionsProvider
        {
            public PermissionProvider(DataSourcePermissionModel model)
            {
                this.Model = model;
            }

            public DataSourcePermission[] Permissions
            {
                get => this.Model.ToArray();
                set
                {
                    this.Model = new DataSourcePermissionModel();
                    this.Model.FillFromPermissions(value);
                }
            }

            private DataSourcePermissionModel Model { get; set; }

            /// <summary>
            /// Uses the first permission for the right. When none exists, the override is Default
            /// and the roles are null.
            /// </summary>
            public PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right)
            {
                var permission = this.Permissions.FirstOrDefault(p => p.Right == right);
                return new PermissionDataSourceSecurityRoleInfo(right)
                {
                    Override = permission?.Override ?? SecurityRoleOverride.Default,
                    Roles = permission?.Roles
                };
            }

            /// <summary>
            /// A Custom override with no roles is changed to Default on the caller's object. Any
            /// existing entry for the same right is then replaced; for example, entries for R1 and
            /// R2 plus a new R2 give R1 and the new R2.
            /// </summary>
            public void SetPermissions(PermissionDataSourceSecurityRoleInfo roleInfo)
            {
                if (roleInfo == null)
                {
                    return;
                }

                if (roleInfo.Override == SecurityRoleOverride.Custom && roleInfo.Roles.IsEmpty())
                {
                    roleInfo.Override = SecurityRoleOverride.Default;
                }

                var permissions = new List<DataSourcePermission>();
                permissions.AddRange(this.Permissions.Where(p => p.Right != roleInfo.Right));
                permissions.Add(roleInfo.ToPermission());
                this.Permissions = permissions.ToArray();
            }
        }

        #endregion

        #region Public methods

        public override void ApproveAccessRequest(Guid id, string authorizedUsername, AccessRequestEntity accessRequest)
        {
            this.Client.ApproveAccessRequest(id, accessRequest);
        }

        public override void ApproveVaultAccessRequest(Guid id, string authorizedUserName, RepositoryAccessRequestEntity accessRequest, Server.Managers.Pam.Enums.PamRoleType pamRoleToGrant = Daldevel.Server.Managers.Pam.Enums.PamRoleType.None)
        {
            this.Client.ApproveVaultAccessRequest(id, authorizedUserName);
        }

        /// <summary>
        /// Copies the base settings, then the RDMS-specific ones: credentials, server,
        /// authentication options, timeout and tokens. A target that is not RDMS gets only the base
        /// copy.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);
            if (!(dataSource is RDMSConnectionDataSource dataconnection))
            {
                return;
            }
            // The getter decrypts and the target's setter encrypts again, so the target ends up
            // with its own SafePassword.
            dataconnection.Password = this.Password;
            dataconnection.PromptForOfflineMode = this.PromptForOfflineMode;
            dataconnection.CachingMode = this.CachingMode;
            dataconnection.VaultSyncMode = this.VaultSyncMode;
            dataconnection.UserName = this.UserName;
            dataconnection.Server = this.Server;
            dataconnection.PopupLicenseExpiration = this.PopupLicenseExpiration;

            dataconnection.UseWindowsAuthentication = this.UseWindowsAuthentication;
            dataconnection.AlwaysAskUsername = this.AlwaysAskUsername;

            dataconnection.ClientCertificateThumbprint = this.ClientCertificateThumbprint;
            dataconnection.ClientCertificateAuthentication = this.ClientCertificateAuthentication;
            dataconnection.Timeout = this.Timeout;

            // On the target this setter saves sensitive options whenever the token differs.
            dataconnection.OAuthRefreshToken = this.OAuthRefreshToken;

            dataconnection.UsePreAuthenticationProxy = this.UsePreAuthenticationProxy;
            dataconnection.UsePreAuthenticatedUserForBRAROVANConnection = this.UsePreAuthenticatedUserForBRAROVANConnection;
            dataconnection.PreAuthToken = this.PreAuthToken;
            dataconnection.PreAuthTokenId = this.PreAuthTokenId;
            dataconnection.PreAuthTokenExpiresOn = this.PreAuthTokenExpiresOn;
            // Records which server the copied pre-authentication tokens belong to, so the target's
            // ResetCredentialCache keeps them while its server matches.
            dataconnection.PreAuthConfigCurrentServer = this.server;
        }

        /// <summary>
        /// Shares this instance's login state and tokens with another instance. The token store
        /// copy uses the target's own Server and UserName and is skipped when either is empty or
        /// when there are no tokens.
        /// </summary>
        public void AssignAuthentication(RDMSConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            dataSource.IsLogged = this.IsLogged;
            dataSource.LoginInfo = this.LoginInfo;
            dataSource.LoggedUserName = this.LoggedUserName;
            dataSource.OAuthRefreshToken = this.OAuthRefreshToken;

            dataSource.SetOAuthTokenStore(this.TokenStore.GetTokens(), dataSource.Server, dataSource.UserName); 

            dataSource.PreAuthToken = this.PreAuthToken;
            dataSource.PreAuthTokenId = this.PreAuthTokenId;
            dataSource.PreAuthTokenExpiresOn = this.PreAuthTokenExpiresOn;
        }

        public override bool CanMigrateDataSource()
        {
            return true;
        }

        public override bool CanSealConnection(string connectionId)
        {
            return this.Client.CanSealConnection(connectionId);
        }

        /// <summary>
        /// Clears the persisted username, password, refresh token and pre-authentication tokens on
        /// top of what the base clears.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();
            this.Password = string.Empty;
            this.UserName = string.Empty;
            this.OAuthRefreshToken = string.Empty;
            this.ClearPreAuthAuthentication();
        }

        public override void CreateAccessRequest(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
        {
            this.Client.SaveAccessRequest(accessRequest, linkedRequests);
        }

        /// <summary>
        /// Builds a plain-text diagnostic report from the server's diagnostic response, falling
        /// back to the base report when there is none. Identity and engine details come from the
        /// active data source in ConnectionManager.
        /// </summary>
        public override string CreateDataSourceAnalysis()
        {
            var diag = this.ClientWebApi.GetServerDiagnostic();
            if (diag == null)
            {
                return base.CreateDataSourceAnalysis();
            }

            var result = new StringBuilder();
            var ds = ConnectionManager.DataSource;
            var engine = ds.Engine;

            result.AppendLine("Data source ID:   " + ds.ID);
            result.AppendLine("Server name:      " + diag.ServerName);
            result.AppendLine("Description:      " + diag.ServerDescription);
            result.AppendLine("Server version:   " + diag.ServerVersion);
            result.AppendLine("DB version:       " + diag.DBVersion);
            result.AppendLine("Data source type: " + ds.TypeName);
            result.AppendLine("Data source size: " + diag.EntriesSize.FormatByteToString());
            result.AppendLine("Data source settings size: " + diag.SettingsSize.FormatByteToString());
            result.AppendLine("User specific settings size: " + diag.UserSpecificSettingsSize.FormatByteToString());
            result.AppendLine("Connection protocol: " + diag.ConnectionProtocol);

            // Reports the engine's offline mode together with the caching mode and the offline
            // engine type.
            var offlineMode = $"{engine.GetOfflineMode()} ({this.CachingMode}, {OfflineManager.OfflineEngineType(this)})";
            result.AppendLine("Caching/Offline:              " + offlineMode);
            result.AppendLine("Allow connection states:      " + diag.AllowConnectionStates);
            result.AppendLine(string.Empty);

            result.AppendLine(string.Format("Vaults:     {0}", diag.RepositoryCount));
            // A null vault list gets a message saying the server version is probably out of date,
            // and the totals and per-vault blocks are skipped.
            if (diag.Repositories == null)
            {
                result.AppendLine(string.Empty);
                result.AppendLine("Could not get vaults information. The server version is probably out of date.");
                result.AppendLine(string.Empty);
            }
            else
            {
                result.AppendLine(string.Format("Total Entries:               {0}", diag.Repositories?.Sum(r => r.EntryCount)));
                result.AppendLine(string.Format("Total Items:                 {0}", diag.Repositories?.Sum(r => r.ItemCount)));
                result.AppendLine(string.Empty);

                diag.Repositories?.ForEach(repo =>
                {
                    result.AppendLine($" {repo.RepositoryName} - {repo.RepositoryId}");
                    // {0,5} right-aligns each count in five columns so the per-vault blocks line
                    // up.
                    result.AppendLine(string.Format("  Entries/Items:   {0,5}/{1}", repo.EntryCount, repo.ItemCount));
                    result.AppendLine(string.Format("   Sessions:       {0,5}", repo.SessionCount));
                    result.AppendLine(string.Format("   Data entries:   {0,5}", repo.DataEntryCount));
                    result.AppendLine(string.Format("   Credentials:    {0,5}", repo.CredentialCount));
                    result.AppendLine(string.Format("   Sub entries:{0,5}", repo.SubConnectionCount));
                    result.AppendLine(string.Format("   Documents:      {0,5}", repo.DocumentCount));
                    result.AppendLine(string.Format("   Contacts:       {0,5}", repo.ContactCount));

                    var subtotal = repo.SessionCount + repo.DataEntryCount + repo.CredentialCount + repo.SubConnectionCount + repo.DocumentCount + repo.ContactCount;

                    result.AppendLine(string.Format("   --> Sub total:  {0,5}", subtotal));
                    result.AppendLine(string.Empty);

                    result.AppendLine(string.Format("   Session tools:  {0,5}", repo.SessionToolCount));
                    result.AppendLine(string.Format("   Folders:        {0,5}", repo.GroupCount));

                    // Sub entries count in the subtotal but not in the total; for example counts
                    // of 10, 2, 3, 4, 1 and 0 give a subtotal of 20, and with 5 tools and 6
                    // folders the total is 20 + 5 + 6 − 4 = 27.
                    var total = subtotal + repo.SessionToolCount + repo.GroupCount - repo.SubConnectionCount;

                    result.AppendLine(string.Format("   --> Total:      {0,5}", total));
                    result.AppendLine(string.Empty);

                    result.AppendLine(string.Format("   Virtual folders:{0,5}", repo.VirtualFolderCount));
                    result.AppendLine(string.Format("   Custom images:  {0,5}", repo.CustomImageCount));
                    result.AppendLine(string.Format("   RTF notes:      {0,5}", repo.RTFNoteCount));
                    result.AppendLine(string.Empty);
                });
            }

            // The client's cache version is a byte array, shown as hex.
            result.AppendLine(string.Format("Connection client version:  0x{0}", engine.ConnectionCacheVersion.ToHex()));
            result.AppendLine("Connection server version:  " + diag.ConnectionServerVersion);
            result.AppendLine("Connection history version: " + diag.ConnectionHistoryVersion);
            return result.ToString();
        }

        public override void CreateVaultAccessRequest(RepositoryAccessRequestEntity accessRequest)
        {
            this.Client.CreateVaultAccessRequest(accessRequest);
        }

        public override bool DeleteConnection(Connection connection)
        {
            return this.Client.DeleteConnection(connection);
        }

        public override void DeletePasswordTemplate(PasswordConfiguration template)
        {
            this.Client.DeletePasswordConfiguration(template);
            ConnectionManager.RefreshDataSourceSettings();
        }

        public override void DenyAccessRequest(Guid id, string authorizedUserName, AccessRequestEntity accessRequest)
        {
            this.Client.DenyAccessRequest(id, accessRequest);
        }

        public override void DenyVaultAccessRequest(Guid id, string authorizedUserName, RepositoryAccessRequestEntity accessRequest)
        {
            this.Client.DenyVaultAccessRequest(id, authorizedUserName);
        }

        public override void DaldevelSendSendMessage(DaldevelSendMessage message)
        {
            this.Client.DaldevelSendSendMessage(message);
        }

        /// <summary>
        /// Stops the keep-alive timer and unlinks the client from this data source after the base
        /// cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.DisposeKeepAliveTimer();
            this.ClientWebApi.DataSource = null;
        }

        public ValueTuple<byte[], string> DownloadRecording(Guid recordingID)
        {
            return this.Client.DownloadRecording(recordingID);
        }

        /// <summary>
        /// Wraps each entity, decrypts and deserializes them, then clears the wrappers. A null
        /// input gives an empty array, and entries that fail are left out of the result.
        /// </summary>
        public Connection[] ExtractConnectionFromConnectionInfo(ConnectionInfoEntity[] connectionInfos)
        {
            List<ConnectionInfoThread> connectionInfoThreads;
            if (connectionInfos != null)
            {
                using (DataSourceSettingsStopwatch())
                {
                    connectionInfoThreads = connectionInfos.Select(c => new ConnectionInfoThread { ConnectionInfo = c }).ToList();
                }
            }
            else
            {
                return Array.Empty<Connection>();
            }
            var result = new List<Connection>();

            this.DecryptAndDesrializeConnections(connectionInfoThreads, result);

            connectionInfoThreads.ForEach(c => c.Dispose());

            return result.ToArray();
        }

        /// <summary>
        /// Skipped offline or without a repository. Sets the handbook page count and splits
        /// attachments into public and private, where private is the total minus public. Any
        /// exception is ignored, so counts set before the failure stay as they are.
        /// </summary>
        public override void FetchBadges(Connection connection)
        {
            if (this.IsOffline)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.RepositoryID))
            {
                return;
            }

            try
            {
                var attachments = this.Attachment.GetAttachments(connection).ToArray();
                var handbookPages = this.Handbook.GetHandbookPages(connection);
                connection.Stats.HandbookCount = handbookPages?.Length ?? 0;
                connection.Stats.AttachmentCount = attachments.Count(a => !a.IsPrivate);
                connection.Stats.AttachmentPrivateCount = attachments.Length - connection.Stats.AttachmentCount;

            }
            catch
            {
            }
        }

        public override AccessRequestEntity GetAccessRequest(Guid id)
        {
            return this.Client.GetAccessRequest(id);
        }

        public override AccessRequestEntity[] GetAccessRequests()
        {
            return this.Client.GetAccessRequests();
        }

        /// <summary>
        /// Empty string when the server returns no cache values for the repository.
        /// </summary>
        public override string GetConnectionCacheID(string repositoryID)
        {
            var cacheValue = this.Client.GetCacheValues(repositoryID);
            if (cacheValue == null)
            {
                return string.Empty;
            }
            return cacheValue.ConnectionCacheID;
        }

        /// <summary>
        /// The None repository gets a single synthetic root. For the current shared vault, entries
        /// delivered with the settings are used without another request. Otherwise GetData is
        /// called with the engine's cache ID and version, and the engine is updated to the version
        /// and cache ID returned.
        /// </summary>
        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            using var foreachStopwatch = GetConnectionsStopwatch();
            if (RepositoryConsts.IsNoneRepositoryID(RepositoryID))
            {
                return new [] { RootConnectionManager.CreateNoneRootConnection() };
            }

            if (engine == null)
            {
                engine = this.Engine;
            }

            Connection[] result = Array.Empty<Connection>();

            // dataSourceSettingsConnectionData is filled only by GetDataSourceSettings(string), so
            // it has to run first for this path to avoid a request.
            if (engine.IsCurrentSharedVault(dataSource: null) && !dataSourceSettingsConnectionData.IsNullOrEmpty())
            {
                result = ExtractConnectionFromConnectionInfo(dataSourceSettingsConnectionData);
            }
            else
            {
                var data = this.Client.GetData(engine.ConnectionCacheID, engine.ConnectionCacheVersion, engine.RepositoryID);
                if (data != null)
                {
                    result = ExtractConnectionFromConnectionInfo(data.Connections);
                    engine.ConnectionCacheVersion = data.Version;
                    engine.ConnectionCacheID = data.CacheID;
                }
            }

            LogGetConnections(result);

            return result;
        }

        public override Connection[] GetConnectionsWithMultiVaultFilter(Guid[] repositoryIDs, MultiVaultSearchItemParameters searchParameters)
        {
            var entries = this.Client.GetConnectionsWithMultiVaultFilter(repositoryIDs, searchParameters);
            var connections = this.ExtractConnectionFromConnectionInfo(entries);

            return connections;
        }

        public override ConnectionType[] GetConnectionTypes(Guid[] repositoryIDs)
        {
            return this.Client.GetConnectionTypes(repositoryIDs);
        }

        public CredentialEntryDetails GetCredentialEntryDetails(Guid connectionId)
        {
            return this.Client.GetCredentialEntryDetails(connectionId);
        }

        public EntrySummary GetCredentialTree(Guid repositoryId)
        {
            var result = this.Client.GetCredentialsTree(repositoryId);
            InitializeCredentialTreeParents(result);
            return result;
        }

        public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            return this.Client.GetDataSourceSettingHistories();
        }

        public override string GetDataSourceSettingHistoryData(int historyID)
        {
            return this.Client.GetDataSourceSettingHistoryData(historyID);
        }

        /// <summary>
        /// Offline, returns settings loaded from the offline store. Online, when the engine's
        /// cached vault is no longer among the accessible ones, switches to the accessible vault
        /// with the smallest name before loading that vault's settings.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            var engine = this.Engine;

            if (this.IsOffline)
            {
                ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);
                return engine.DataSourceSettings;
            }

            var repositoryID = engine.RepositoryID;

            if (this.DataSourceType == DataSourceType.RDMS)
            {
                var vaults = this.Security?.GetRepositories().repositories ?? Array.Empty<RepositoryEntity>();

                // check if cached repository does not exist
                if (!vaults.Any(repo => string.Equals(repo.ID.ToString(), repositoryID, StringComparison.OrdinalIgnoreCase)))
                {
                    // With no accessible vaults MinBy gives null, the parse fails, and no switch
                    // happens; the null ID is then passed on.
                    repositoryID = vaults.MinBy(r => r.Name)?.IDString;

                    if (Guid.TryParse(repositoryID, out var id))
                    {
                        RepositoryManager.ChangeRepository(id);
                    }
                }
            }

            var dataSourceSettings = this.GetDataSourceSettings(repositoryID);

            // Adds EnableDaldevelSend from the cached private info, which is false when that info
            // has not been loaded.
            return GetDataSourceSettingsFromPrivateWebInstanceInfo(dataSourceSettings);
        }

        /// <summary>
        /// Loads the settings and, when included, the vault's entries for a repository. It updates
        /// the engine's cache ID and version and repository, and stores the entries for
        /// GetConnections. It throws a user cancel when Windows authentication is required but
        /// disabled on the server or when the user cancelled, and TryGoOfflineException when
        /// nothing comes back.
        /// </summary>
        public DataSourceSettings GetDataSourceSettings(string repositoryID)
        {
            if (!this.ValidateUseWindowsAuthentication())
            {
                UIManager.ShowErrorMessage(MsgResources.SSOAuthenticationIsDisabled);
                throw new UserCancelConnectionException();
            }

            // Cleared before the request so that an early return or exception cannot leave entries
            // from another vault for GetConnections.
            this.dataSourceSettingsConnectionData = null;

            var engine = this.Engine;

            var data = this.Client.GetData(engine.ConnectionCacheID, engine.ConnectionCacheVersion, repositoryID);

            if (this.Client.UserCanceled)
            {
                throw new UserCancelConnectionException();
            }

            if (data == null)
            {
                throw new TryGoOfflineException("Could not obtain data source settings. The server might not be responding.");
            }

            // A settings-only response leaves the engine cache and the stored entries untouched.
            if (!data.IncludeConnections)
            {
                return ToDataSourceSettings(data);
            }

            engine.ConnectionCacheID = data.CacheID;
            engine.ConnectionCacheVersion = data.Version;

            if (data.Repository == null)
            {
                if (RepositoryConsts.IsNoneRepositoryID(RepositoryID))
                {
                    engine.SetRepository(RepositoryManager.GetNoneRepository());

                }
                else if (string.IsNullOrEmpty(data.RepositoryID) || data.RepositoryID == "nil")
                {
                    this.RepositoryID = RepositoryConsts.DefaultRepositoryIDString;
                    engine.SetRepository(this.Security.GetRepository(this.RepositoryID));
                }
                else
                {
                    this.RepositoryID = data.RepositoryID;
                    engine.SetRepository(this.Security.GetRepository(this.RepositoryID));
                }
            }
            else
            {
                this.RepositoryID = data.Repository.IDString;
                engine.SetRepository(data.Repository);
            }

            // The server marks the entries as unchanged since the last full load, so the
            // previously stored list is reused.
            if (data.IsConnectionCached)
            {
                this.dataSourceSettingsConnectionData = this.connectionDataCache;
            }
            else
            {
                this.dataSourceSettingsConnectionData = data.Connections;
                this.connectionDataCache = data.Connections;
            }

            return ToDataSourceSettings(data);
        }

        public override DataSourceSettings GetEditDataSourceSettings()
        {
            return this.Client.GetEditDataSourceSettings();
        }

        public override string GetErrorMessageInformation()
        {
            return $"Server version: {this.ServerVersion}\r\nService type: WebApi\r\n";
        }

        public override IPermissionsProvider GetPermissionsProvider()
        {
            return new PermissionProvider(this.Client.GetDataSourcePermissions());
        }

        public ValueTuple<string, RecordingSessionType> GetRecordingUrl(Guid recordingID)
        {
            return this.Client.GetRecordingUrl(recordingID);
        }


        /// <summary>
        /// Windows authentication with an authenticated identity gives the account name. Otherwise
        /// the logged-in user name wins, then the stored UserName, raw or with variables expanded.
        /// </summary>
        public string GetResolvedUserName(bool expandVariable = true, bool isOffline = false)
        {
            if (this.UseWindowsAuthentication)
            {
                var identity = WindowsIdentity.GetCurrent();
                if (identity.IsAuthenticated)
                {
                    return GetResolvedIdentityName(identity, isOffline);
                }
            }

            if (!string.IsNullOrEmpty(this.LoggedUserName))
            {
                return this.LoggedUserName;
            }

            if (!expandVariable)
            {
                return this.UserName;
            }

            return VariableManager.ExpandVariables(this.UserName);
        }

        public override byte[][] GetServerVersions()
        {
            return this.Client.GetServerVersions();
        }

        public override RepositoryEntity[] GetUnassignedAvailableRepositories()
        {
            return this.Client.GetUnassignedAvailableRepositories();
        }

        public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.Client.GetUserRoamingSettings(settingType, cacheId)?.Setting;
        }

        public override RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid userID)
        {

            return this.Client.GetUsersPendingVaultAccessRequests(userID);
        }

        public EntrySummary GetUserVaultCredentialTree()
        {
            var result = this.Client.GetUserVaultCredentialsTree();
            InitializeCredentialTreeParents(result);
            return result;
        }

        public override RepositoryAccessRequestEntity GetVaultAccessRequest(System.Guid id)
        {
            return this.Client.GetVaultAccessRequest(id);
        }

        public override RepositoryAccessRequestEntity[] GetVaultAccessRequests()
        {
            return this.Client.GetVaultAccessRequests();
        }

        public override bool GrantTemporaryAccess(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
        {
            return this.Client.GrantTemporaryAccess(accessRequest, linkedRequests);
        }

        /// <summary>
        /// Returns true when the engine's cache no longer matches the server. An engine without a
        /// cache ID first takes over the offline cache's ID and version; a missing, empty or
        /// expired offline cache counts as changed. The server version read here is kept for
        /// HasSessionChanged.
        /// </summary>
        public override bool HasSecurityChanged(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = this.Engine;
            }

            if (string.IsNullOrEmpty(engine.ConnectionCacheID))
            {
                var offlineEngine = engine.OfflineEngine;
                if (offlineEngine == null)
                {
                    return true;
                }
                if (offlineEngine.CacheID == Guid.Empty)
                {
                    return true;
                }
                if (offlineEngine.IsExpired)
                {
                    return true;
                }
                engine.ConnectionCacheID = offlineEngine.CacheID.ToString();
                engine.ConnectionCacheVersion = offlineEngine.Version;
            }

            var cacheValue = this.Client.GetCacheValues(engine.RepositoryID);
            if (cacheValue == null)
            {
                return true;
            }

            lastCurrentMaxVersion = cacheValue.Version;

            // Cache IDs are compared case-insensitively. A different ID means the entries have to
            // be reloaded.
            if (!string.Equals(engine.ConnectionCacheID, cacheValue.ConnectionCacheID, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // With the same cache ID, a reload is still reported when the engine has no root
            // connection, except for user vaults.
            return !engine.HasRootConnection && engine.DataSource.VaultMode != VaultMode.UserVault;
        }

        /// <summary>
        /// Always reports a change when intelligent caching is off. Otherwise it uses the version
        /// kept by HasSecurityChanged once, or asks the server, and compares it with the engine's
        /// version.
        /// </summary>
        public override bool HasSessionChanged(ConnectionEngine engine)
        {
            if (!this.IsIntelligentCachingEnabled)
            {
                return true;
            }

            if (engine == null)
            {
                engine = this.Engine;
            }

            // this is done after HasSecurityChanged, and we usually use the same values from the response.
            var maxVersion = this.lastCurrentMaxVersion ?? this.Client.GetMaxSessionVersion(engine.RepositoryID);
            this.lastCurrentMaxVersion = null;
            return !engine.VersionEqual(maxVersion);
        }

        public bool IsPasswordProtected(Guid repositoryId)
        {
            return this.Client.IsPasswordProtected(repositoryId);
        }

        /// <summary>
        /// Compares four-part versions; for example server 2023.2.5.0 against 2023.3.0.0 gives
        /// false. While the server version is unknown it returns defaultValue.
        /// </summary>
        public bool IsSupportedSinceVersion(string version, bool defaultValue = true)
        {
            if (string.IsNullOrEmpty(this.ServerVersion))
            {
                return defaultValue;
            }
            return new Version(this.ServerVersion) >= new Version(version);
        }

        public override void LockAccessRequest(System.Guid id)
        {
            this.Client.LockAccessRequest(id);
        }

        public override void LockVaultAccessRequest(System.Guid id)
        {
            // Sends the current user's ID along with the request ID.
            this.Client.LockVaultAccessRequest(id, Context.User.UserEntity.ID);
        }

        public override void Login()
        {
            Login(useCredentials: true);
        }

        /// <summary>
        /// Public instance info is loaded and cached first, even before authentication. Under
        /// PowerShell with an application password, it logs in with the scripting tenant. Otherwise
        /// it needs Windows authentication to be allowed when used, a thread that may prompt, and a
        /// username (prompted for unless AlwaysAskUsername), then logs in through OAuth. Private
        /// info is loaded after success.
        /// </summary>
        public ServerLoginResult Login(bool useCredentials)
        {
            this.LoadPublicWebInstanceInfo(saveCache: true);

            if (PowerShellManager.IsPowerShell && !string.IsNullOrEmpty(this.ScriptingApplicationPassword))
            {
                if (this.IsLogged)
                {
                    this.LoadPrivateWebInstanceInfo(true);
                    return ServerLoginResult.Success;
                }
                var loginParameter = new LoginParameters
                {
                    Version = ApplicationManager.Version,
                    Client = "Scripting",
                    Platform = ApplicationManager.Descriptor.ClientPlatform.ToString(),
                    Password = this.ScriptingApplicationPassword
                };
                this.LoginInfo = this.Client.Login(this.ScriptingTenantID, loginParameter);

                // The offline hash and user name are stored before the result is processed, so
                // offline checks have them even when the result is a failure.
                this.OfflineEngine.OfflineHash = this.CreateOfflineHash(this.ScriptingApplicationPassword);
                this.OfflineEngine.OfflineUserName = GetResolvedUserName(isOffline:true);

                // rememberPassword is true, so the application password is saved into Password and
                // the options are written.
                this.ProcessLoginResult(ScriptingTenantID, ScriptingApplicationPassword, false, true);

                if (LoginInfo.Result == ServerLoginResult.Success)
                {
                    LoadPrivateWebInstanceInfo(true);
                }

                return LoginInfo.Result;
            }

            if (!this.ValidateUseWindowsAuthentication())
            {
                UIManager.ShowErrorMessage(MsgResources.SSOAuthenticationIsDisabled);
                this.UserCancelled = true;
                return ServerLoginResult.Unknown;
            }

            if (this.IsLogged)
            {
                LoadPrivateWebInstanceInfo(true);
                return ServerLoginResult.Success;
            }

            if (!ThreadManager.CanPromptFromCurrentThread)
            {
                throw new UserCancelConnectionException("Login from current thread is not allowed.");
            }

            //Login Step
            var username = GetResolvedUserName(expandVariable: true);

            // With AlwaysAskUsername the prompt is skipped here, so username may stay empty.
            if (string.IsNullOrEmpty(username) && !this.AlwaysAskUsername)
            {
                username = this.PromptAndSaveUsername();
                if (string.IsNullOrEmpty(username))
                {
                    return ServerLoginResult.Unknown;
                }
            }

            // Tokens are stored per server and user. With no username, the data source's ID is
            // used as the user part instead.
            TokenStore.Initialize(this.Server, string.IsNullOrEmpty(username) ? this.IDString : username);

            var serverLoginResult = this.LoginOAuth(username);

            if (serverLoginResult == ServerLoginResult.Success)
            {
                this.LoadPrivateWebInstanceInfo(true);
            }

            return serverLoginResult;
        }

        /// <summary>
        /// Always ends the client session, drops the server info caches and the login state, and
        /// resets the engine's user. With resetCredentials it also removes the session state,
        /// notifies the authentication manager, resets the credential cache and clears the
        /// pre-authentication tokens.
        /// </summary>
        public override void Logoff(bool resetCredentials = true, bool clearAuthContext = true)
        {
            LogManager.LogDebug("BRAROVAN Client Logoff url: " + this.Server + " user: " + this.LoggedUserName, DebugLevel.Authentication);

            this.Client.LogOff(clearAuthContext);

            this.cachedPublicWebInstanceInfo = null;
            this.cachedPrivateWebInstanceInfo = null;
            this.IsLogged = false;
            this.Client.ResetWebClient();
            this.LoginInfo = null;
            this.Engine.ResetUser();

            if (!resetCredentials)
            {
                return;
            }

            DataSourceManager.RemoveSessionState(this.IDString);
            DataSourceAuthenticationManager.Logoff(this);
            this.ResetCredentialCache(clearAuthContext);
            this.ClearPreAuthAuthentication();
        }

        /// <summary>
        /// After the base migration, AlwaysOnline is turned into FallbackToOnline.
        /// </summary>
        public override void Migrate()
        {
            base.Migrate();
            if (this.OfflineMode == OfflineMode.AlwaysOnline)
            {
                this.OfflineMode = OfflineMode.FallbackToOnline;
            }
        }

        /// <summary>
        /// Decides whether the offline cache must be rebuilt after editing, compared with the
        /// original settings. An already-dirty flag is kept, and only an RDMS original is compared.
        /// The flag is cleared only when password, server, username and Windows authentication all
        /// pass the comparisons and AlwaysAskUsername is off.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);

            if (this.IsOfflineCacheDirty)
            {
                return;
            }

            if (!(original is RDMSConnectionDataSource dataSource))
            {
                return;
            }

            this.IsOfflineCacheDirty = true;

            if (OriginalCompare(dataSource.SafePassword, this.SafePassword))
            {
                return;
            }

            if (OriginalCompare(dataSource.Server, this.Server))
            {
                return;
            }

            if (OriginalCompare(dataSource.UserName, this.UserName))
            {
                return;
            }

            if (dataSource.UseWindowsAuthentication != this.UseWindowsAuthentication)
            {
                return;
            }

            if (this.AlwaysAskUsername)
            {
                return;
            }

            this.IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// A custom host and port take priority over the server URL. With no server it returns
        /// false. With the ping method Disabled and no forced ping it reports online without
        /// pinging. Any exception is logged silently and returns false.
        /// </summary>
        public override bool PingOnline(bool forcePing = false)
        {
            try
            {
                if (!string.IsNullOrEmpty(this.PingCustomHost))
                {
                    return PingManager.IsOnline(new IsOnlineParameter(this.PingCustomHost, this.PingCustomPort));
                }
                if (string.IsNullOrEmpty(this.Server))
                {
                    return false;
                }
                return (this.PingOnlineMethod == PingOnlineMethod.Disabled && !forcePing) || PingManager.IsUrlOnline(this.Server);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            return false;
        }

        public override void RemoveDuplicateFolders()
        {
            // Each duplicate folder found by the diagnostic analysis is deleted on the server one
            // at a time.
            DiagnosticManager.AnalyseDuplicateGroups().ForEach(x => this.Client.DeleteConnection(x));
        }

        public override void ReportAnIssue(Issue issue, Connection connection)
        {
            this.Client.ReportAnIssue(issue);
        }

        /// <summary>
        /// Also drops the cached server instance info, so the next ServerInfo read asks the server
        /// again.
        /// </summary>
        public override void ResetConnectionCache(ConnectionEngine engine = null)
        {
            base.ResetConnectionCache(engine);
            this.cachedPublicWebInstanceInfo = null;
            this.cachedPrivateWebInstanceInfo = null;
        }

        /// <summary>
        /// Always forgets the logged user name and cached password. With clearAuthContext it also
        /// clears the stored tokens and the persisted refresh token, which writes the sensitive
        /// options when it changes. Pre-authentication tokens are cleared only when they were not
        /// assigned for the current server.
        /// </summary>
        public override void ResetCredentialCache(bool clearAuthContext = true)
        {
            this.LoggedUserName = null;
            this.cachePassword = null;

            if (!clearAuthContext)
            {
                return;
            }

            LogManager.LogDebug("[BRAROVAN] ResetCredentialCache Clear refreshToken for url: " + this.Server + " user: " + this.UserName, DebugLevel.Authentication);
            this.TokenStore.ClearTokens();
            this.OAuthRefreshToken = string.Empty;

            if (this.PreAuthConfigCurrentServer != this.server)
            {
                this.ClearPreAuthAuthentication();
            }
        }

        public override void ResetServerInfoCache()
        {
            this.cachedPublicWebInstanceInfo = null;
            this.cachedPrivateWebInstanceInfo = null;
        }

        /// <summary>
        /// The user's security is refreshed before the base cache reset; this refresh may log off
        /// without resetting credentials when it fails.
        /// </summary>
        public override void ResetUserCache()
        {
            this.RefreshUserSecurityContext();
            base.ResetUserCache();
        }

        public override string ResolvePassword(string password)
        {
            return this.ResolvePasswordAndSensitive(password);
        }

        /// <summary>
        /// Fills the entry's password properties from a freshly fetched sensitive copy. The
        /// resolved flag is set before any work, so a declined unseal prompt, a failed fetch or an
        /// offline skip still leaves the entry marked resolved.
        /// </summary>
        public override void ResolvePasswords(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.PasswordResolved)
            {
                return;
            }

            connection.PasswordResolved = true;

            if (OfflineManager.IsOffline && connection.SealState != SealState.SealedAndUnlocked)
            {
                return;
            }

            // A sealed entry needs confirmation, because unsealing notifies the administrators.
            // Declining throws a user-cancel exception.
            if (connection.SealState == SealState.SealedAndUnlocked)
            {
                if (UIManager.ShowYesNoWarningMessage(String.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, connection.Name)) == DialogResult.Yes)
                {
                    this.UnsealConnection(connection);
                }
                else
                {
                    throw new UserCancelConnectionException();
                }
            }

            var entry = this.Client.GetEntrySensitive(connection.ID);
            if (entry == null)
            {
                return;
            }

            var refreshedConnection = ExtractConnectionFromConnectionInfo(entry.ToSingleArray()).FirstOrDefault();
            if (refreshedConnection == null)
            {
                return;
            }

            // Each password instance with a property path is read from the refreshed copy through
            // GetValueFromPath and written back, which throws RDMSResolveException when a path
            // cannot be followed.
            foreach (var sensitivePropertyInstance in Connection.GetPasswordInstances(connection).Where(i => !string.IsNullOrEmpty(i.Property.PropertyName)).ToList())
            {
                var sensitiveValue = this.GetValueFromPath(refreshedConnection, sensitivePropertyInstance.Property.PropertyName);
                sensitivePropertyInstance.SetValue(sensitiveValue);
            }
        }

        public override string ResolveSensitive(string sensitiveValue)
        {
            return this.ResolvePasswordAndSensitive(sensitiveValue);
        }

        /// <summary>
        /// Same flow as ResolvePasswords, but for sensitive properties, with its own resolved flag.
        /// </summary>
        public override void ResolveSensitives(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.SensitiveResolved)
            {
                return;
            }

            connection.SensitiveResolved = true;

            if (OfflineManager.IsOffline && connection.SealState != SealState.SealedAndUnlocked)
            {
                connection.SensitiveResolved = true;
                return;
            }

            if (connection.SealState == SealState.SealedAndUnlocked)
            {
                if (UIManager.ShowYesNoWarningMessage(String.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, connection.Name)) == DialogResult.Yes)
                {
                    this.UnsealConnection(connection);
                }
                else
                {
                    throw new UserCancelConnectionException();
                }
            }

            var entry = this.Client.GetEntrySensitive(connection.ID);
            if (entry == null)
            {
                return;
            }

            var refreshedConnection = ExtractConnectionFromConnectionInfo(entry.ToSingleArray()).FirstOrDefault();
            if (refreshedConnection == null)
            {
                return;
            }

            foreach (var sensitivePropertyInstance in Connection.GetSensitiveInstances(connection).Where(i => !string.IsNullOrEmpty(i.Property.PropertyName)).ToList())
            {
                var sensitiveValue = this.GetValueFromPath(refreshedConnection, sensitivePropertyInstance.Property.PropertyName);
                sensitivePropertyInstance.SetValue(sensitiveValue);
            }
        }

        /// <summary>
        /// Converts the connection using the engine's current security provider. A null result
        /// returns null. A failed save shows its error, and the return value is the server's Exists
        /// flag rather than the success state.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("RDMS.SaveConnection"))
            {
                var result = this.Client.SaveConnection(RDMSBusinessHelper.ToConnectionInfoEntity(this, connection, Engine.SecurityProvider.Current));

                if (result == null)
                {
                    return null;
                }

                if (result.Result != SaveResult.Success)
                {
                    ShowSaveResultError(result.Result, result.ErrorMessage);
                }

                return result.Exists;
            }
        }

        public override void SaveConnectionOverrides(string content)
        {
            // The override is keyed by the current user's ID, or by the empty Guid when there is
            // none.
            var overridesEntity = new ConnectionOverrideInfoEntity { Data = content, ID = this.Context.User.UserID.GetValueOrDefault() };
            this.Client.SaveConnectionOverride(overridesEntity);
        }

        /// <summary>
        /// Saves all entries in one request. A failure shows its error and returns false.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            var result = this.Client.SaveConnections(RDMSBusinessHelper.ToConnectionInfos(this, connections, Engine.SecurityProvider.Current));

            if (result.Result != SaveResult.Success)
            {
                ShowSaveResultError(result.Result, result.ErrorMessage);
            }

            return result.Result == SaveResult.Success;
        }

        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            this.Client.SaveDataSourceSettings(dataSourceSettings.ToDataSourceSettingsEntity());
        }

        /// <summary>
        /// A new template gets the ID assigned by the server. Settings are refreshed so the change
        /// shows, and the template's ID is returned.
        /// </summary>
        public override string SavePasswordTemplate(PasswordConfiguration passwordConfiguration, bool add)
        {
            if (add)
            {
                passwordConfiguration.ID = this.Client.CreatePasswordTemplate(passwordConfiguration);
            }
            else
            {
                this.Client.UpdatePasswordConfiguration(passwordConfiguration);
            }
            ConnectionManager.RefreshDataSourceSettings();
            return passwordConfiguration.ID;
        }

        /// <summary>
        /// Rebuilds a model from the provider's current permissions before sending it.
        /// </summary>
        public override void SavePermissions(IPermissionsProvider permissionsProvider)
        {
            var model = new DataSourcePermissionModel();
            model.FillFromPermissions(permissionsProvider.Permissions);
            this.Client.SavePermissions(model);
        }

        /// <summary>
        /// A null result counts as failure without a message. Other failures show their error.
        /// </summary>
        public override bool SaveSharedSettings(UserProfileEntity userProfileEntity)
        {
            var result = this.Client.SaveSharedSettings(userProfileEntity.SharedSettingEntities);
            if (result == null)
            {
                return false;
            }
            if (result.Result != SaveResult.Success)
            {
                ShowSaveResultError(result.Result, result.ErrorMessage);
            }

            return result.Result == SaveResult.Success;
        }

        public override bool SaveUsageProfile(UsageProfile usageProfile)
        {
            var result = this.Client.SaveUsageProfile(usageProfile);
            if (result == null)
            {
                return false;
            }
            if (result.Result != SaveResult.Success)
            {
                ShowSaveResultError(result.Result, result.ErrorMessage);
            }

            return result.Result == SaveResult.Success;
        }

        /// <summary>
        /// Nothing is saved while offline; GetUserRoamingSettings likewise returns null offline.
        /// </summary>
        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            var userRoamingSettingModel = new UserRoamingSettingModel
            {
                CacheID = cacheId,
                SettingType = settingType,
                Setting = data
            };
            this.Client.SaveUserRoamingSetting(userRoamingSettingModel);
        }

        /// <summary>
        /// Replaces the cached password that RefreshUserSecurityContext sends to the server and
        /// that ProcessLoginResult registers in the session state.
        /// </summary>
        public void SetCachePassword(string newPassword)
        {
            this.cachePassword = newPassword.ToSecureString();
        }

        public override string GetOAuthToken()
        {
            return this.TokenStore.GetTokens()?.AccessToken;
        }

        /// <summary>
        /// Incomplete input is ignored. Initialize must run before SetTokens because it selects the
        /// server and user the tokens are stored under.
        /// </summary>
        public void SetOAuthTokenStore(OAuthTokens oAuthTokens, string oAuthServer, string oAuthUsername)
        {
            if (oAuthTokens == null || string.IsNullOrEmpty(oAuthServer) || string.IsNullOrEmpty(oAuthUsername))
            {
                return;
            }

            this.TokenStore.Initialize(oAuthServer, oAuthUsername);

            this.TokenStore.SetTokens(oAuthTokens); 
        }

        public void SetPreAuthTokens(string token, string tokenId, DateTimeOffset expiresOn)
        {
            this.PreAuthToken = token;
            this.PreAuthTokenId = tokenId;
            this.PreAuthTokenExpiresOn = expiresOn;
        }

        /// <summary>
        /// XmlSerializer's ShouldSerialize convention: the refresh token is not written to disk
        /// when AlwaysAskUsername is on.
        /// </summary>
        public bool ShouldSerializeOAuthRefreshToken()
        {
            return !this.AlwaysAskUsername;
        }

        /// <summary>
        /// Runs inside a GoOfflineDisabler scope and reports success when LoggedOn is true after
        /// touching the proxy. A client-side cancel gives an empty message with a cancel exception.
        /// A login exception gives the generic failure message; any other exception gives its own
        /// message. TestLoginMode is set to true here and not reset.
        /// </summary>
        public bool TestConnection(out string message, out Exception ex)
        {
            using (new GoOfflineDisabler())
            {
                try
                {
                    this.TestLoginMode = true;

                    this.Client.TouchProxy();

                    if (LoggedOn)
                    {
                        message = MsgResources.ConnectionSuccessful;
                        ex = null;
                        return true;
                    }

                    if (this.Client.UserCanceled)
                    {
                        message = string.Empty;
                        ex = new UserCancelConnectionException();
                        return false;
                    }

                    message = MsgResources.ConnectionFailed;

                    ex = null;
                    return false;
                }
                catch (RDMSLoginException exception)
                {
                    message = MsgResources.ConnectionFailed;
                    ex = exception;
                    return false;
                }
                catch (Exception exception)
                {
                    message = exception.Message;
                    ex = exception;
                    return false;
                }
            }
        }

        public override void UnlockAccessRequest(System.Guid id)
        {
            this.Client.UnlockAccessRequest(id);
        }

        public override void UnlockVaultAccessRequest(System.Guid id)
        {
            this.Client.UnlockVaultAccessRequest(id);
        }

        /// <summary>
        /// Refused offline with a warning. On success the entry is marked SealedAndUnsealed and the
        /// view is refreshed so the state shows.
        /// </summary>
        public override bool UnsealConnection(Connection connection)
        {
            if (OfflineManager.IsOffline)
            {
                UIManager.ShowWarningMessage(MsgResources.CannotUnsealEntryWhenOffline);
                return false;
            }

            var result = this.Client.UnsealConnection(connection);
            if (result)
            {
                connection.SealState = SealState.SealedAndUnsealed;
                UIManager.RefreshView();
            }

            return result;
        }

        public override void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
        {
            this.Client.UpdateAccessRequestStatus(id, status);
        }

        public override void UpdateVaultAccessRequestStatus(Guid id, RepositoryAccessRequestEntity request)
        {
            this.Client.UpdateVaultAccessRequestStatus(id, request.Status);
        }

        /// <summary>
        /// These factory overrides supply the RDMS-specific sub data sources. The RDMSAttachment,
        /// RDMSLog and RDMSSecurity casts, and the Pam cast in the constructor, depend on these
        /// exact types.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new RDMSAttachmentSubDataSource();
        }

        protected override CustomImageSubDataSource CreateCustomImageSubDataSource()
        {
            return new RDMSCustomImageSubDataSource();
        }

        protected override DashboardSubDataSource CreateDashboardSubDataSource()
        {
            return new RDMSDashboardSubDataSource();
        }

        protected override DaldevelGatewaySubDataSource CreateDaldevelGatewaySubDataSource()
        {
            return new RDMSDaldevelGatewaySubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new RDMSHandbookSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new RDMSInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new RDMSLogSubDataSource();
        }

        protected override MessageSubDataSource CreateMessageSubDataSource()
        {
            return new RDMSMessageSubDataSource();
        }

        protected override OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new RDMSOfflineSubDataSource();
        }

        protected override PamSubDataSource CreatePamSubDataSource()
        {
            return new RDMSPamSubDataSource();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new RDMSPasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new RDMSSecuritySubDataSource();
        }

        protected override StateSubDataSource CreateStateSubDataSource()
        {
            return new RDMSStateSubDataSource();
        }

        protected override TemplateSubDataSource CreateTemplateSubDataSource()
        {
            return new RDMSTemplateSubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new RDMSTodoSubDataSource();
        }

        /// <summary>
        /// The keep-alive timer runs only while logged in, so login starts the periodic session
        /// check and logout stops it.
        /// </summary>
        protected override void SetIsLogged(bool value)
        {
            base.SetIsLogged(value);
            this.timerKeepAlive.Enabled = value;
        }

        #endregion
    }
}
