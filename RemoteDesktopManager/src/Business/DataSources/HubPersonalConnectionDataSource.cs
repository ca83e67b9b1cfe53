/*
 * Connects the application to a personal Hub account as a read-only data source whose connections,
 * passwords, sensitive values, favorites and licenses are read and written through the legacy data
 * source manager, keyed by this instance's ID. The logged-in state is simply whether a data key
 * exists for that ID, so Login runs web authentication only when no key is present, and the
 * resolve methods fetch that same key to decrypt values. Server API failures go through
 * HandleApiException: a 401 logs off, a 5xx offers to go offline or cancels, and other codes show
 * an error before the caller falls back to a default. Several operations return early while
 * offline. The Create methods supply the Hub-specific sub data sources to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class HubPersonalConnectionDataSource : BaseConnectionDataSource, ICloudDataSource, IHubPersonalLegacyApiExceptionHandler
    {
        /// <summary>
        /// The personal Hub's address; the environment variable RDM_HUB_PERSONAL_URL, where a run sets it, points it elsewhere.
        /// </summary>
        public static string DefaultServer => Environment.GetEnvironmentVariable("RDM_HUB_PERSONAL_URL") ?? "https://hub-server.example";

        /// <summary>
        /// Backing store for Server; null or empty means "use DefaultServer".
        /// </summary>
        private string server;

        public HubPersonalConnectionDataSource()
        {
            // The authenticator gets this instance, which also implements the API exception
            // handler interface. Building it in the parameterless constructor means instances
            // created by XmlSerializer get one too, since the property itself is excluded from
            // serialization.
            WebAuthentication = new HubPersonalLegacyWebAuthentication(this);
        }

        public override bool AllowCustomImageDefaultValue => true;

        public override bool AllowMinimalVersionForAdmin => false;

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Local;

        public override DataSourceType DataSourceType => DataSourceType.HubPersonalLegacy;

        public override DataSourceUsage DataSourceUsage => default;

        public override bool ForceSecureFieldsWhenAvailable => true;

        public string HubContextJson { get; set; }

        public override bool IsConfigureVersionManagementPromptSupported => true;

        public override bool IsCustomImageSupported => false;

        public bool IsDataSourceInstanceMigratedToNewVersion { get; set; }

        public override bool IsDeprecated => DaldevelHubPersonalLegacyManager.SupportMigrationToNewHubPersonal;


        public override bool IsEnterpriseDataSource => LicenseManager.IsDataSourceLicensed(this);


        public override bool IsIntelligentCachingEnabled => true;

        /// <summary>
        /// Ordinal and case-sensitive, so a server address ending in ".COM" or "/" counts as
        /// non-production.
        /// </summary>
        public bool IsProd => Server.EndsWith(".com", StringComparison.Ordinal);

        public override bool IsReadOnly => true;


        [XmlIgnore]
        public override bool IsReadOnlyFromMajorVersionMismatch => false;

        public string LucidEncryptionContextJson { get; set; }

        public override bool MustFetchBadges => true;

        public override bool MustResolveSensitiveProperties => true;

        public bool RequiresCloudAuthentication => false;

        /// <summary>
        /// Reading never yields null or empty: an unset or empty value falls back to DefaultServer,
        /// which itself falls back to a literal. Because serializers read through the getter, an
        /// unset server is written out as the current default address.
        /// </summary>
        public string Server { get => string.IsNullOrEmpty(server) ? DefaultServer : server; set => server = value; }
        public override bool SupportDatabaseAccountSettings => false;

        public override bool SupportEmbeddedCredentials => false;

        public override bool SupportLogOff => true;

        public override bool SupportMasterKey => false;

        public override bool SupportOfflineDocumentation => false;

        public override bool SupportOfflineMode => true;

        public override bool SupportReports => false;

        public override SupportRoamingSetting SupportRoamingSettings => SupportRoamingSetting.Preferences | SupportRoamingSetting.Favorites;

        public override bool SupportSubConnectionMigration => true;


        public override string SvgName => SvgNames.HubPersonalDeprecated;

        public override string TypeName => StaticResources.HubPersonal + " " + UIResources.lblLegacy;

        public string UserName { get; set; }

        [XmlIgnore]
        public HubPersonalLegacyWebAuthentication WebAuthentication { get; private set; }
        protected override OfflineMode OfflineModeOverride => OfflineMode.FullAccess;

        public override SaveDataRowResult AddOrUpdateLicense(DataSourceLicense license)
        {
            // Licenses are stored on the root connection, so without one there is nowhere to keep
            // them.
            if (!Engine.HasRootConnection)
            {
                return SaveDataRowResult.Fail;
            }
            var connection = Engine.RootConnection;
            // Snapshot taken before any change so the root's license array can be restored if the
            // save fails or throws.
            var initialLicenses = connection.Root.Licenses.ToList();
            var licenses = new List<DataSourceLicense>();

            // An existing license with the same ID is removed first and re-added only when it has
            // a Serial. Updating ID 7 with Serial "X" replaces it; updating ID 7 with an empty
            // Serial deletes it and still reports Update.
            var isExistingLicense = initialLicenses.Any(l => l.ID == license.ID);
            if (isExistingLicense)
            {
                licenses = initialLicenses.Where(l => l.ID != license.ID).ToList();
            }
            if (!string.IsNullOrEmpty(license.Serial))
            {
                licenses.Add(license);
            }
            connection.Root.Licenses = licenses.ToArray();
            try
            {
                // SaveConnection returns a nullable bool, so null (no connection) and false
                // (offline or API error) both count as failure here.
                if (SaveConnection(connection, null) == true)
                {
                    return isExistingLicense ? SaveDataRowResult.Update : SaveDataRowResult.New;
                }
                // Rolls the in-memory root back so it keeps matching what the server still holds.
                connection.Root.Licenses = initialLicenses.ToArray();
                return SaveDataRowResult.Fail;
            }
            catch (Exception)
            {
                connection.Root.Licenses = initialLicenses.ToArray();
                return SaveDataRowResult.Fail;
            }
        }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            base.Assign(dataSource);

            // Only the shared base settings are handled for other data source types; the
            // Hub-specific fields below are written only when the argument is also a Hub personal
            // source.
            if (dataSource is not HubPersonalConnectionDataSource hubDataSource)
            {
                return;
            }

            hubDataSource.UserName = UserName;
            hubDataSource.Server = Server;
            hubDataSource.LucidEncryptionContextJson = LucidEncryptionContextJson;
            hubDataSource.HubContextJson = HubContextJson;
        }

        public override bool DeleteConnection(Connection connection)
        {
            if (IsOffline)
            {
                return false;
            }
            if (connection == null)
            {
                return false;
            }

            // Deletion is done server-side by data source ID and connection ID; the manager's
            // result is returned as-is.
            return DaldevelHubPersonalLegacyDataSourceManager.SafeDelete(ID, connection.ID);
        }

        public override void FetchBadges(Connection connection)
        {
            if (IsOffline)
            {
                return;
            }

            try
            {
                // Attachments are split by privacy: with 5 attachments of which 2 are private,
                // AttachmentCount becomes 3 and AttachmentPrivateCount becomes 5 - 3 = 2.
                var attachments = Attachment.GetAttachments(connection);
                var handbookPages = Handbook.GetHandbookPages(connection);
                connection.Stats.AttachmentCount = attachments.Count(a => !a.IsPrivate);
                connection.Stats.AttachmentPrivateCount = attachments.Count() - connection.Stats.AttachmentCount;
                // A null page array counts as zero handbook pages.
                connection.Stats.HandbookCount = handbookPages?.Length ?? 0;
            }
            catch
            {
            }
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = Engine;
            }
            // Login may go offline or throw UserCancelConnectionException, which propagates to the
            // caller.
            if (!IsLogged)
            {
                Login();
            }

            try
            {
                ProfileManager.LogDebug("Hub Personal Data Source - Getting connections", ProfilerLevel.Debug);
                // The engine's list is cleared before the fetch, so after an API error it stays
                // empty and the method returns null.
                engine.InternalConnectionList.Clear();
                var result = DaldevelHubPersonalLegacyDataSourceManager.GetConnections(ID);
                return result;
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            // A second check after Login is needed because Login can return without a data key,
            // for example after the user goes offline.
            if (!IsLogged)
            {
                Login();
                if (!IsLogged)
                {
                    throw new UserCancelConnectionException();
                }
            }

            if (IsOffline)
            {
                return OfflineManager.GetDataSourceSettings(Engine);
            }

            try
            {
                // The result is discarded; the call only lets API errors such as an expired
                // session reach HandleApiException before the settings are built.
                DaldevelHubPersonalLegacyDataSourceManager.GetUserSettings(ID);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }

            ServerInformation serverInformation = null;

            try
            {
                serverInformation = DaldevelHubPersonalLegacyDataSourceManager.GetServerInformation(ID);
            }
            catch (HubPersonalApiException e)
            {
                // A 404 is tolerated, meaning no server information is available, so
                // RDMMinimalVersion stays null and no minimum version applies.
                if (e.StatusCode != 404)
                {
                    HandleApiException(e);
                }
            }

            var allowOfflineMode = false;

            var result = new DataSourceSettings()
            {
                DBID = WebAuthentication.AuthenticatedUserId,
                AllowShortcuts = false,
                AllowOfflineMode = allowOfflineMode,
                AllowOfflineCaching = true,
                AllowSubConnection = DefaultBoolean.True,
                AllowAttachments = true,
                CheckMinimalVersion = true,
                RDMMinimalVersion = serverInformation?.MinRDMVersion

            };

            if (!string.IsNullOrEmpty(result.RDMMinimalVersion))
            {
                if (Version.TryParse(result.RDMMinimalVersion, out var minVersion))
                {
                    var minVersionMacLinux = $"{minVersion.Major}.{minVersion.Minor}.0.0";
                    result.RDMMinimalVersionMac = minVersionMacLinux;
                    result.RDMMinimalVersionLinux = minVersionMacLinux;
                }
            }

            return result;
        }
        public override DataSourceLicense[] GetLicenses()
        {
            if (!Engine.HasRootConnection)
            {
                // Returns an empty array rather than null so callers can enumerate without checks.
                return Array.Empty<DataSourceLicense>();
            }
            return Engine.RootConnection.Root.Licenses;
        }
        public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
        {
            if (IsOffline)
            {
                return null;
            }

            // Only favorites are fetched from the server; every other setting type, including
            // preferences, returns null.
            switch (settingType)
            {
                case UserRoamingSettingType.Favorites:
                    return DaldevelHubPersonalLegacyDataSourceManager.GetFavoritesAsXMLString(ID);
            }

            return null;
        }

        public void HandleApiException(HubPersonalApiException e)
        {
            // Logs off without resetting stored credentials but clears the auth context; since
            // logged-in state depends on the data key, the next call that checks IsLogged triggers
            // a fresh login.
            if (e.StatusCode == 401)
            {
                Logoff(false, true);
            }
            else if (e.StatusCode >= 500)
            {
                // Server-side errors let the user switch the engine to offline mode. Declining
                // throws UserCancelConnectionException wrapping the API error, which aborts the
                // caller's operation instead of letting it fall back.
                var canGoOffLine = UIManager.ShowGoOfflinePrompt(this, e, e.Message, true, false);
                if (canGoOffLine)
                {
                    OfflineManager.GoOffline(Engine, true);
                }
                else
                {
                    throw new UserCancelConnectionException(e);
                }
            }
            else
            {
                // Other codes, such as 403 or 404, only show a message and return, so callers
                // continue with their fallback value.
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, e.Message));
            }
        }


        public override void Login()
        {
            if (IsLogged)
            {
                return;
            }

            if (IsOffline)
            {
                return;
            }

            try
            {
                WebAuthentication.Login();
            }
            catch (Exception ex)
            {
                // A user cancel is rethrown unchanged so it is not turned into a go-offline
                // prompt.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }

                // Any other login failure, for example a network error, gets the same go-offline
                // choice as a server error in HandleApiException.
                var canGoOffLine = UIManager.ShowGoOfflinePrompt(this, ex, ex.Message, true, false);
                if (canGoOffLine)
                {
                    OfflineManager.GoOffline(Engine, true);
                }
                else
                {
                    throw new UserCancelConnectionException(ex);
                }
            }
        }

        public override void Logoff(bool resetCredentials = true, bool clearAuthContext = true)
        {
            base.Logoff(resetCredentials, clearAuthContext);
            // The base logoff runs first, then the web session is ended.
            WebAuthentication.Logoff();
        }

        /// <summary>
        /// Decrypts a stored password with this source's data key. On an API error the error is
        /// handled and the still-encrypted input is returned; other exceptions propagate.
        /// </summary>
        public override string ResolvePassword(string password)
        {
            try
            {
                var key = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(ID);
                return DaldevelHubPersonalLegacyManager.ResolvePassword(password, key);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return password;
            }
        }

        public override string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ResolveSensitiveOrPassword(connection, passwordHistory);
        }

        /// <summary>
        /// Errors while resolving attachment passwords are swallowed so an attachment can still
        /// open unresolved.
        /// </summary>
        public override void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.ResolvePasswords(ID, connection, attachmentItem);
            }
            catch
            {
            }
        }

        public override void ResolvePasswords(Connection connection)
        {
            // The connection is dereferenced here, outside the try, so a null connection throws
            // NullReferenceException.
            ProfileManager.LogDebug($"Hub Personal Data Source - Resolving password for connection {connection.Name}", ProfilerLevel.Debug);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.ResolvePasswords(ID, connection);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }

        public override string ResolveSensitive(string sensitiveValue)
        {
            return ResolveSensitiveOrPassword(sensitiveValue);
        }

        public override string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ResolveSensitiveOrPassword(connection, passwordHistory);
        }

        /// <summary>
        /// Same decryption as ResolvePassword, but every exception is swallowed without
        /// HandleApiException, so no logoff or prompt occurs and the input comes back unchanged.
        /// </summary>
        public string ResolveSensitiveOrPassword(string value)
        {
            ProfileManager.LogDebug("Hub Personal Data Source - Resolving sensitive for connection"
                , ProfilerLevel.Debug);
            try
            {
                var key = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(ID);
                return DaldevelHubPersonalLegacyManager.ResolvePassword(value, key);
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Resolves the history entry's stored password with the data key. On any failure the
        /// stored value is returned as-is; the connection argument is not read.
        /// </summary>
        public string ResolveSensitiveOrPassword(Connection connection, PasswordHistory passwordHistory)
        {
            try
            {
                var key = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(ID);
                return DaldevelHubPersonalLegacyManager.ResolveSensitiveOrPassword(key, passwordHistory.Password);
            }
            catch
            {
                return passwordHistory.Password;
            }
        }

        public override void ResolveSensitives(Connection connection)
        {
            ProfileManager.LogDebug($"Hub Personal Data Source - Resolving sensitives for connection {connection.Name}", ProfilerLevel.Debug);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.ResolveSensitives(ID, connection);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }

        public override bool? RestoreConnections(Connection[] connections)
        {
            // Saves the array through the same manager call as SaveConnections and passes its
            // nullable result straight through.
            return DaldevelHubPersonalLegacyDataSourceManager.SaveConnections(ID, connections);
        }


        /// <summary>
        /// Returns false offline or on API error, and null for a null connection, so callers can
        /// tell "nothing to save" apart from failure.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            if (IsOffline)
            {
                return false;
            }
            if (connection == null)
            {
                return null;
            }

            ProfileManager.LogDebug($"Hub Data Source - Saving connection {connection.Name}", ProfilerLevel.Debug);

            try
            {
                return DaldevelHubPersonalLegacyDataSourceManager.SaveConnection(ID, connection);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public override bool SaveConnections(Connection[] connections)
        {
            try
            {
                var result = DaldevelHubPersonalLegacyDataSourceManager.SaveConnections(ID, connections);
                // Only an explicit true counts as success; a null result from the manager becomes
                // false.
                return result == true;
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            if (IsOffline)
            {
                return;
            }

            // Only favorites are stored server-side; data for other setting types is silently
            // dropped.
            switch (settingType)
            {
                case UserRoamingSettingType.Favorites:
                    DaldevelHubPersonalLegacyDataSourceManager.SaveFavorites(ID, cacheId, data);
                    break;
            }
        }

        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize convention: returning false keeps
        /// AutoRefreshInterval out of the serialized data source.
        /// </summary>
        public override bool ShouldSerializeAutoRefreshInterval()
        {
            return false;
        }

        /// <summary>
        /// The base class's factory hooks; each one returns a new Hub legacy implementation of that
        /// sub data source.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new HubPersonalLegacyAttachmentSubDataSource();
        }

        protected override DashboardSubDataSource CreateDashboardSubDataSource()
        {
            return new HubPersonalLegacyDashboardSubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HubPersonalLegacyHandbookSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new HubPersonalLegacyLogSubDataSource();
        }

        protected override SELROVIASubDataSource CreateSELROVIASubDataSource()
        {
            return new HubPersonalLegacySELROVIASubDataSource();
        }

        protected override OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new HubPersonalLegacyOfflineSubDataSource();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new HubPersonalLegacyPasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new HubPersonalLegacySecuritySubDataSource();
        }

        /// <summary>
        /// Logged-in means a data key is held for this ID. The same key is fetched by the resolve
        /// methods, so Login and the resolve calls depend on it together.
        /// </summary>
        protected override bool GetIsLogged()
        {
            return DaldevelHubPersonalLegacyDataSourceManager.HasDataKey(ID);
        }
    }
}
