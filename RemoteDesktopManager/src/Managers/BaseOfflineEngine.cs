/*
 * Provides the base offline store for a ConnectionEngine. Metadata such as users, roles,
 * applications, security info, stats and dashboard layouts is exposed as properties kept as
 * serialized strings under the key constants below. Every read and write goes through
 * GetProperty/SetProperty, which check that the data source is not custom offline and that the
 * engine allows meta offline, call Initialize, then hand off to the overridable
 * DoGetProperty/DoSetProperty hooks, logging and swallowing exceptions. Getters cache the
 * deserialized object in a field, and setters store the new string and null the field so the next
 * read reloads it. Nested BeginBatch/EndBatch calls defer DoSaveBatch until the outermost
 * EndBatch, and most storage hooks here are empty virtuals for subclasses to fill.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Dashboard;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class BaseOfflineEngine : IDisposable
    {
        /// <summary>
        /// Key names passed to GetProperty/SetProperty; data already stored is found only under the
        /// same key, so changing a value hides what was saved under the old one.
        /// </summary>
        internal const string APPLICATIONS = "Applications";
        internal const string BUSINESS_UNIT = "BusinessUnit";
        internal const string DASHBOARD_INFO = "DashboardInfo";
        internal const string DATA_SOURCE_INFO = "DataSourceInfoEntity";
        internal const string DATA_SOURCE_SETTING = "DataSourceSetting";
        internal const string DATABASE_VERSION = "DatabaseVersion";
        internal const string FAVORITE_VAULT = "FavoriteVault";
        internal const string REPOSITORY = "Repository";
        internal const string ROLES = "Roles";
        internal const string SECURITY_INFO = "SecurityInfo";
        internal const string STATS_INFO = "StatsInfo";
        internal const string USER_OVERRIDES = "UserOverrides";
        internal const string USER_OVERRIDES_HASH = "UserOverridesHash";
        internal const string USER_OVERRIDES_HASH_ORIGINAL = "UserOverridesHashOriginal";
        internal const string USERS = "Users";
        internal const string USERS_LIST = "UsersList";
        internal const string WEB_SERVER_INFO = "WebServerInfo";

        /// <summary>
        /// Static, so one lock object serializes batch counting across every instance of this
        /// class.
        /// </summary>
        private static readonly object batchLock = new object();
        /// <summary>
        /// Lazily filled caches of deserialized property values; null means the next getter call
        /// reads and deserializes the stored string again.
        /// </summary>
        private UserListItem[] applications;
        /// <summary>
        /// Nesting depth of BeginBatch calls not yet matched by EndBatch; it never goes below zero.
        /// </summary>
        private int batchModeCount;
        private BusinessUnitEntity[] businessUnits;
        /// <summary>
        /// Null until DoLoadCacheID sets it or the CacheID setter assigns it; ClearEngine resets it
        /// to null.
        /// </summary>
        private Guid? cacheID;
        private DashboardWidgetOfflineInfo dashboardWidgetOfflineInfo;
        private DataSourceInfoEntity dataSourceInfo;
        private string[] favoriteVaults;
        private string offlineHash;
        private RoleEntity[] roles;
        private SecurityInfo securityInfoObject;
        private OfflineStats statsObject;
        private UserEntity[] users;
        private UserListItem[] usersList;
        private byte[] version;
        private WebServerInfo webServerInfo;

        public BaseOfflineEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        #region Properties

        public UserListItem[] Applications
        {
            // A null deserialization result is not cached, so while the key is empty or unreadable
            // every read hits the store again.
            get { return applications ?? (applications = SerializationManager.LoadObjectFromString(GetProperty(APPLICATIONS), typeof(UserListItem[])) as UserListItem[]); }
            internal set
            {
                // Null and empty arrays both clear the stored key rather than saving an empty
                // serialized array.
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    SetProperty(APPLICATIONS, null);
                }
                else
                {
                    SetProperty(APPLICATIONS, SerializationManager.SaveObjectToString(value));
                }
                // Drops the cached array so the next read deserializes what was just stored.
                applications = null;
            }
        }

        public BusinessUnitEntity[] BusinessUnits
        {
            get
            {
                return businessUnits ?? (businessUnits = (BusinessUnitEntity[])SerializationManager.LoadObjectFromString(GetProperty(BUSINESS_UNIT), typeof(BusinessUnitEntity[])));
            }
            internal set
            {
                // Unlike Applications, only null clears the key; an empty array is serialized and
                // stored.
                if (value == null)
                {
                    SetProperty(BUSINESS_UNIT, null);
                }
                else
                {
                    SetProperty(BUSINESS_UNIT, SerializationManager.SaveObjectToString(value));
                }
                businessUnits = null;
            }
        }

        public Guid CacheID
        {
            get
            {
                // Loading is retried on each read while no ID is known.
                if (cacheID == null)
                {
                    try
                    {
                        DoLoadCacheID();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);

                        // On load failure a fresh random Guid is returned without being stored, so
                        // two failing reads give two different IDs.
                        return Guid.NewGuid();
                    }
                }

                // If the load ran without error but set nothing (the base DoLoadCacheID does
                // nothing), the result is Guid.Empty.
                return (cacheID == null) ? Guid.Empty : cacheID.GetValueOrDefault();
            }
            set
            {
                cacheID = value;
            }
        }

        public DashboardWidgetOfflineInfo DashboardInfo
        {
            // Deserialized through DashboardWidgetOfflineInfo's own loader rather than
            // SerializationManager, although the setter serializes with SerializationManager.
            get { return dashboardWidgetOfflineInfo ?? (dashboardWidgetOfflineInfo = DashboardWidgetOfflineInfo.LoadObjectFromString(GetProperty(DASHBOARD_INFO))); }
            internal set
            {
                if (value == null)
                {
                    SetProperty(DASHBOARD_INFO, null);
                }
                else
                {
                    SetProperty(DASHBOARD_INFO, SerializationManager.SaveObjectToString(value));
                }
                dashboardWidgetOfflineInfo = null;
            }
        }

        public int DatabaseVersion
        {
            get
            {
                // A missing or non-numeric stored value reads as 0; a stored "12" reads as 12.
                if (!int.TryParse(GetProperty(DATABASE_VERSION), out int databaseVersion))
                {
                    return 0;
                }

                return databaseVersion;
            }
            set
            {
                SetProperty(DATABASE_VERSION, value.ToString());
            }
        }

        public DataSourceInfoEntity DataSourceInfo
        {
            get { return dataSourceInfo ?? (dataSourceInfo = SerializationManager.LoadObjectFromString<DataSourceInfoEntity>(GetProperty(DATA_SOURCE_INFO), false)); }
            // Always serializes and stores the value, then clears the cache so the next get
            // reloads it.
            internal set { SetProperty(DATA_SOURCE_INFO, SerializationManager.SaveObjectToString(value)); dataSourceInfo = null; }
        }

        /// <summary>
        /// Checks only that the offline file is on disk, not that its contents are usable.
        /// </summary>
        public virtual bool Exists => File.Exists(OfflineFileName);

        public string[] FavoriteVaults
        {
            get { return favoriteVaults ?? (favoriteVaults = (string[])SerializationManager.LoadObjectFromString(GetProperty(FAVORITE_VAULT), typeof(string[]))); }
            internal set
            {
                if (value == null)
                {
                    SetProperty(FAVORITE_VAULT, null);
                }
                else
                {
                    SetProperty(FAVORITE_VAULT, SerializationManager.SaveObjectToString(value));
                }
                favoriteVaults = null;
            }
        }

        public bool HasOfflineChanges
        {
            get
            {
                // Lets a subclass load its offline data before the change flags are read.
                EnsureLoaded();

                return HasOfflineSessionChanges || HasOfflineUserSpecificSettingsChanges;
            }
        }

        public virtual bool HasOfflineSessionChanges => false;

        public bool HasOfflineUserSpecificSettingsChanges
        {
            get
            {
                // Changes are reported when the current override hash differs from the original
                // one, ignoring case; "AB12" and "ab12" count as equal, and so do two missing
                // hashes.
                return !CompareCacheID(UserOverridesHashOriginal, UserOverridesHash);
            }
        }

        public virtual bool HasSessions => true;

        public bool IsBatchMode => batchModeCount > 0;

        public bool IsExpired
        {
            get
            {
                DateTime? expiration = GetExpiration();

                // Having no expiration counts as expired, and so does DateTime.MinValue, which
                // GetExpiration returns when reading fails; the comparison uses local time.
                return !expiration.HasValue || (expiration.Value < DateTime.Now);
            }
        }

        public bool IsLoaded { get; protected set; }

        public bool IsMeta { get; set; }

        public virtual OfflineEngineType OfflineEngineType => OfflineEngineType.None;

        /// <summary>
        /// The file name depends on IsMeta, so changing IsMeta changes what Exists and the default
        /// ConnectionString point to.
        /// </summary>
        public virtual string OfflineFileName => FileManager.GetOfflineFileName(Engine, null, IsMeta);

        public string OfflineHash
        {
            get
            {
                return offlineHash;
            }
            set
            {
                // Null or empty values are ignored, so a blank hash from SecurityInfoObject leaves
                // an earlier hash in place.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                offlineHash = value;
            }
        }

        public string OfflineUserName
        {
            get { return offlineUser; }
            set
            {
                // Null or empty names are ignored in the same way as OfflineHash.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                offlineUser = value;
            }
        }

        /// <summary>
        /// Repositories are kept in a separate XML file in the data source's offline directory,
        /// outside the property store.
        /// </summary>
        public string RepositoriesFileName => FileUtils.Combine(FileManager.GetOfflineDataDirectory(DataSource), "Repositories.xml");

        public string Repository
        {
            get { return GetProperty(REPOSITORY); }
            set { SetProperty(REPOSITORY, value); }
        }

        public RoleEntity[] Roles
        {
            get { return roles ?? (roles = SerializationManager.LoadObjectFromString(GetProperty(ROLES), typeof(RoleEntity[])) as RoleEntity[]); }
            internal set
            {
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    SetProperty(ROLES, null);
                }
                else
                {
                    SetProperty(ROLES, SerializationManager.SaveObjectToString(value));
                }
                roles = null;
            }
        }

        public string SecurityInfo
        {
            get { return GetProperty(SECURITY_INFO); }
            private set { SetProperty(SECURITY_INFO, value); }
        }

        public SecurityInfo SecurityInfoObject
        {
            get
            {
                // Deserialization is attempted only while no object is cached; after a failure the
                // next read tries again.
                if (securityInfoObject == null)
                {
                    try
                    {
                        securityInfoObject = SerializationManager.LoadObjectFromString<SecurityInfo>(SecurityInfo, false);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                        if (SystemManager.IsDevelopmentComputer)
                        {
                            // The raw stored string is written to the debug log only on
                            // development computers.
                            LogManager.LogDebug(SecurityInfo, DebugLevel.Warning, false);
                        }
                    }
                }

                // With no security info the offline user is cleared as well, so User never
                // outlives a missing security record.
                if (securityInfoObject == null)
                {
                    User = null;
                    return null;
                }

                // Each read pushes the current stored overrides into the object and copies its
                // user, user name and hash back onto this engine, so the getter has side effects
                // every time it runs.
                securityInfoObject.UserOverrideString = UserOverrides;

                User = securityInfoObject.OfflineUserEntity;
                OfflineUserName = securityInfoObject.OfflineUser;
                OfflineHash = securityInfoObject.OfflineHash;

                return securityInfoObject;
            }
            set
            {
                // A null value is replaced by an empty SecurityInfo, and SerializeForOffline is
                // set before serializing so the stored string is written in the offline form.
                securityInfoObject = value ?? new SecurityInfo();
                securityInfoObject.SerializeForOffline = true;

                SecurityInfo = SerializationManager.SaveObjectToString(securityInfoObject);
            }
        }

        public OfflineStats Stats
        {
            get
            {
                try
                {
                    // A null result without an exception is returned as null and is not cached.
                    return statsObject ?? (statsObject = SerializationManager.LoadObjectFromString<OfflineStats>(StatsInfo));
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                    if (SystemManager.IsDevelopmentComputer)
                    {
                        LogManager.LogDebug(StatsInfo, DebugLevel.Warning, false);
                    }
                }

                // On a deserialization failure a new empty OfflineStats is cached and returned in
                // place of the unreadable data; the store is not rewritten.
                return statsObject = new OfflineStats();
            }
            set
            {
                // Null becomes a new OfflineStats, so the stored string always holds an object.
                statsObject = value ?? new OfflineStats();
                StatsInfo = SerializationManager.SaveObjectToString(statsObject);
            }
        }

        public string StatsInfo
        {
            get { return GetProperty(STATS_INFO); }
            private set { SetProperty(STATS_INFO, value); }
        }

        /// <summary>
        /// Set only from SecurityInfoObject's getter; it stays null until that getter has run with
        /// stored security info.
        /// </summary>
        public virtual UserEntity User { get; private set; }

        public string UserOverrides
        {
            get { return GetProperty(USER_OVERRIDES); }
            set { SetProperty(USER_OVERRIDES, value); }
        }

        public string UserOverridesHash
        {
            get { return GetProperty(USER_OVERRIDES_HASH); }
            internal set { SetProperty(USER_OVERRIDES_HASH, value); }
        }

        public string UserOverridesHashOriginal
        {
            get { return GetProperty(USER_OVERRIDES_HASH_ORIGINAL); }
            internal set { SetProperty(USER_OVERRIDES_HASH_ORIGINAL, value); }
        }

        public UserEntity[] Users
        {
            get { return users ?? (users = SerializationManager.LoadObjectFromString(GetProperty(USERS), typeof(UserEntity[])) as UserEntity[]); }
            internal set
            {
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    SetProperty(USERS, null);
                }
                else
                {
                    SetProperty(USERS, SerializationManager.SaveObjectToString(value));
                }

                users = null;
            }
        }

        public UserListItem[] UsersList
        {
            get { return usersList ?? (usersList = SerializationManager.LoadObjectFromString(GetProperty(USERS_LIST), typeof(UserListItem[])) as UserListItem[]); }
            internal set
            {
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    SetProperty(USERS_LIST, null);
                }
                else
                {
                    SetProperty(USERS_LIST, SerializationManager.SaveObjectToString(value));
                }
                usersList = null;
            }
        }

        public byte[] Version
        {
            get
            {
                // A load is attempted while the field is null or empty; on failure the error is
                // logged and the field is returned unchanged, possibly null.
                if (ArrayUtils.IsNullOrEmpty(version))
                {
                    try
                    {
                        DoLoadVersion();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                }

                return version;
            }
            // Assigns only the in-memory field; SetVersion also updates the engine and the
            // subclass store.
            set { version = value; }
        }

        public WebServerInfo WebServerInfo
        {
            get { return webServerInfo ?? (webServerInfo = SerializationManager.LoadObjectFromString<WebServerInfo>(GetProperty(WEB_SERVER_INFO), false)); }
            set { SetProperty(WEB_SERVER_INFO, SerializationManager.SaveObjectToString(value)); webServerInfo = null; }
        }

        /// <summary>
        /// Defaults to the offline file path; subclasses may build a different connection string.
        /// </summary>
        internal virtual string ConnectionString => OfflineFileName;

        internal BaseConnectionDataSource DataSource => Engine.DataSource;

        internal ConnectionEngine Engine { get; set; }

        /// <summary>
        /// The base engine keeps no in-memory list, so GetConnection and a loaded
        /// LoadConnectionsFromOfflineFile return null here.
        /// </summary>
        protected virtual List<Connection> Connections => null;
        private string offlineUser { get; set; }
        #endregion

        #region Methods

        public virtual void AddOrUpdate(Connection connection, string originalData)
        {
        }

        public virtual void BeginBatch()
        {
            // Each BeginBatch must be paired with EndBatch, or DoSaveBatch is never reached.
            lock (batchLock)
            {
                batchModeCount += 1;
            }
        }

        public virtual void ClearEngine()
        {
            // Clears the cached version and cache ID so the next Version or CacheID read reloads
            // them through the hooks.
            version = null;
            cacheID = null;
        }

        public virtual void ClearOfflineFile(bool saveChanges, bool includeMeta = true)
        {
        }

        public virtual void Dispose()
        {
            // Gives subclasses the OfflineUnloaded hook for releasing their offline resources.
            OfflineUnloaded();
        }

        public virtual string DoGetProperty(string propertyName)
        {
            return null;
        }

        public virtual void DoInitialize(bool force = false)
        {
        }

        public virtual void DoSetProperty(string propertyName, string value)
        {
        }

        public virtual void EndBatch()
        {
            bool save = false;

            lock (batchLock)
            {
                // An EndBatch with no open batch does nothing, so an extra call neither saves nor
                // drives the count negative.
                if (batchModeCount == 0)
                {
                    return;
                }

                batchModeCount -= 1;

                // Only the outermost EndBatch saves: after Begin, Begin, End the count is 1 and
                // nothing is saved; the second End brings it to 0 and sets save.
                if (batchModeCount <= 0)
                {
                    batchModeCount = 0;
                    save = true;
                }
            }

            if (!save)
            {
                return;
            }

            // The save runs outside the lock, so DoSaveBatch is not held under batchLock.
            DoSaveBatch();
        }

        public virtual string GetDataSourceSettings() => null;

        public RepositoryEntity[] GetOfflineRepositories()
        {
            var repositoriesFileName = RepositoriesFileName;

            // A missing repositories file yields an empty array instead of null.
            if (!File.Exists(repositoriesFileName))
            {
                return Array.Empty<RepositoryEntity>();
            }


            return (RepositoryEntity[])SerializationManager.LoadObjectFromFile(repositoriesFileName, typeof(RepositoryEntity[]), true);
        }

        public string GetProperty(string propertyName)
        {
            // Custom offline data sources keep no properties here, so every key reads as null.
            if (DataSource.IsCustomOffline)
            {
                return null;
            }

            if (!Engine.AllowOffline(OfflineMode.Meta))
            {
                return null;
            }

            // Initialize returns early once the data source reports it is initialized, so calling
            // it on every read costs little after the first.
            Initialize();

            try
            {
                return DoGetProperty(propertyName);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            // Reached only when DoGetProperty threw, so callers cannot tell a failure from an
            // absent key.
            return null;
        }

        public void Initialize(bool force = false)
        {
            if (DataSource.IsCustomOffline)
            {
                return;
            }

            // Without force, initialization is skipped whenever the data source already reports it
            // done; force makes DoInitialize run again.
            if (!force && DataSource.IsOfflineInitialized)
            {
                return;
            }

            using (DebugStopwatchManager.Create("Initialize", true, ProfilerLevel.Basic, false, false, ""))
            {
                try
                {
                    // Initialization errors are logged and not rethrown, so later property calls
                    // go on against a store that may not be initialized.
                    DoInitialize(force);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                }
            }
        }

        public virtual void PerformCacheAnalysis(System.Action<string> report)
        {
        }

        public void PreLoadCacheInformation()
        {
        }

        public void PreloadRoot()
        {
            // Does nothing if the engine already has a root connection, so an existing root is
            // never replaced.
            if (Engine.HasRootConnection)
            {
                return;
            }

            // Takes the first connection of Root type from the offline file, or nothing if loading
            // returned null.
            var c = LoadConnectionsFromOfflineFile()?.FirstOrDefault(t => t.ConnectionType == ConnectionType.Root);
            if (c == null)
            {
                return;
            }

            Engine.RootConnection = c;
        }

        public virtual void ReleaseResources()
        {
        }

        public virtual void Reset()
        {
            // After this, members that reach Engine or DataSource need an engine assigned again
            // before use.
            Engine = null;
        }

        public virtual void SaveConnections()
        {
        }

        public void SaveOfflineRepositories(RepositoryEntity[] entities)
        {
            if (entities == null)
            {
                // Null is saved as an empty array, so the file is always written and later reads
                // return an empty array rather than a missing file.
                entities = Array.Empty<RepositoryEntity>();
            }

            SerializationManager.SaveObjectToFile(RepositoriesFileName, entities);
        }

        public virtual void SavePassword(string connectionString, SecureString password, bool saveMeta)
        {
        }

        public void SetProperty(string propertyName, string value)
        {
            if (DataSource.IsCustomOffline)
            {
                return;
            }

            // Writes are dropped silently when meta offline is not allowed, in the same way
            // GetProperty returns null.
            if (!Engine.AllowOffline(OfflineMode.Meta))
            {
                return;
            }

            Initialize();

            try
            {
                DoSetProperty(propertyName, value);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        public void UpdateOfflineDashboardInfo(DashboardWidgetVaultLayout vaultLayout, Guid userID)
        {
            // Nothing is stored unless offline is supported, a layout is given and the current
            // data source's dashboard supports offline editing.
            if (!OfflineManager.IsSupported || vaultLayout == null || !EngineCurrencyManager.DataSourceEngine.DataSource.Dashboard.IsOfflineEditSupported)
            {
                return;
            }

            // The caller's layout object is changed in place: it is flagged with the current
            // offline state and marked for crypted serialization.
            vaultLayout.ModifiedOffline = OfflineManager.IsOffline;
            vaultLayout.SerializationMode = SerializationMode.Crypted;
            // With no stored layouts, a new info object is built holding just this layout under
            // the given user ID, flagged modified only when currently offline.
            if (DashboardInfo?.OfflineDashboardWidgetLayout?.Layouts == null || DashboardInfo.OfflineDashboardWidgetLayout.Layouts.Length == 0)
            {
                DashboardInfo = new DashboardWidgetOfflineInfo
                {
                    OfflineDashboardWidgetLayout = new DashboardWidgetLayout()
                    {
                        ID = userID,

                        Layouts = new List<DashboardWidgetVaultLayout>
                        {
                            vaultLayout
                        }.ToArray()
                    },

                    IsModifiedOffline = OfflineManager.IsOffline
                };
            }
            else
            {
                // Layouts are matched by ID: with stored [A, B], a new B replaces index 1, while a
                // new C is appended to give [A, B, C].
                var index = DashboardInfo.OfflineDashboardWidgetLayout.Layouts.ToList().FindIndex(l => l.ID == vaultLayout.ID);
                if (index >= 0)
                {
                    DashboardInfo.OfflineDashboardWidgetLayout.Layouts[index] = vaultLayout;
                }
                else
                {
                    var temp = DashboardInfo.OfflineDashboardWidgetLayout.Layouts.ToList();
                    temp.Add(vaultLayout);
                    DashboardInfo.OfflineDashboardWidgetLayout.Layouts = temp.ToArray();
                }

                // Existing info is always flagged modified here, whether or not the engine is
                // currently offline.
                DashboardInfo.IsModifiedOffline = true;
                // Assigning the cached object to itself runs the setter, which serializes the
                // changed layouts into the store and clears the cache.
                DashboardInfo = DashboardInfo;
            }
        }

        internal static string SerializeConnection(Connection connection)
        {
            // The original mode is saved so the finally block restores it even if serialization
            // throws.
            var mode = connection.SerializationMode;
            try
            {
                if (connection.SerializationMode == SerializationMode.Clear)
                {
                    // A clear-mode connection is serialized crypted, while other modes are
                    // serialized as they are.
                    connection.SerializationMode = SerializationMode.Crypted;
                }

                return SerializationManager.SaveObjectToString(connection);
            }
            finally
            {
                connection.SerializationMode = mode;
            }
        }

        internal static string SerializeConnection(List<Connection> connections)
        {
            if (connections == null)
            {
                return null;
            }

            // Unlike the single-connection overload, every connection is switched to Crypted and
            // left that way afterwards.
            connections.ForEach(c =>
            {
                if (c.SerializationMode != SerializationMode.Crypted)
                {
                    c.SerializationMode = SerializationMode.Crypted;
                }
            });

            return SerializationManager.SaveObjectToString(connections.ToArray());
        }

        internal void Add(List<Connection> connections)
        {
            // Unlike Remove, this does not check for a null argument or a custom offline data
            // source before handing off to DoAdd.
            if (!Engine.AllowOffline(OfflineMode.Meta))
            {
                return;
            }

            Initialize();

            try
            {
                DoAdd(connections);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        internal virtual void DoAdd(List<Connection> connections)
        {
        }

        internal virtual DateTime? DoGetExpiration()
        {
            return null;
        }

        internal virtual string DoGetOriginalData(Connection connection)
        {
            return null;
        }

        internal virtual IEnumerable<Connection> DoLoadConnectionsFromOfflineFile(DebugStopwatch readFromOffline)
        {
            return new List<Connection>();
        }

        internal virtual void DoRemove(Connection connection)
        {
        }

        internal virtual void DoSetVersion(byte[] rollbackVersion)
        {
        }

        internal virtual void EnsureLoaded()
        {
        }

        internal virtual Connection GetConnection(Guid ID)
        {
            return Connections?.FirstOrDefault(c => c.ID == ID);
        }

        internal DateTime? GetExpiration()
        {
            DateTime? expiration;

            // Returns null when meta offline is not allowed, which IsExpired treats as expired.
            if (Engine.AllowOffline(OfflineMode.Meta))
            {
                try
                {
                    expiration = DoGetExpiration();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                    // A failed read becomes DateTime.MinValue, which IsExpired treats as expired.
                    expiration = DateTime.MinValue;
                }
            }
            else
            {
                return null;
            }

            return expiration;
        }

        internal virtual List<OfflineChange> GetOfflineEdits()
        {
            return new List<OfflineChange>();
        }

        internal string GetOriginalData(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // A connection created while offline has no original data to return.
            if (connection.OfflineAction == OfflineAction.New)
            {
                return null;
            }

            if (!Engine.AllowOffline(OfflineMode.Meta))
            {
                return null;
            }

            try
            {
                return DoGetOriginalData(connection);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            return null;
        }

        internal virtual void InitializeDatabase()
        {
        }

        internal IEnumerable<Connection> LoadConnectionsFromOfflineFile()
        {
            // Once loaded, the in-memory Connections list is returned instead of reading the file
            // again.
            if (IsLoaded)
            {
                return Connections;
            }

            var dataSource = DataSource;
            if (dataSource != null && dataSource.IsCustomOffline)
            {
                // Custom offline data sources load from their own file and skip the hook and
                // timing below.
                return dataSource.LoadConnectionsFromCustomOfflineFile();
            }

            using (var loadStopwatch = DebugStopwatchManager.Create("LoadConnectionsFromOfflineFile", true, ProfilerLevel.Basic, false, false, ""))
            {
                // The read is timed as a child of the overall load stopwatch.
                using (var readFromOffline = DebugStopwatchManager.Create("ReadFromOffline", loadStopwatch, false, false, ProfilerLevel.Basic))
                {
                    try
                    {
                        return DoLoadConnectionsFromOfflineFile(readFromOffline);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                }
            }

            // Reached only when DoLoadConnectionsFromOfflineFile threw; callers get null rather
            // than an empty list.
            return null;
        }

        internal virtual void OfflineUnloaded()
        {
        }

        internal void Remove(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!Engine.AllowOffline(OfflineMode.Meta))
            {
                return;
            }

            Initialize();

            try
            {
                DoRemove(connection);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        internal void RollbackChanges(IEnumerable<OfflineChange> changes)
        {
            // A null sequence is skipped; other changes are applied one by one.
            if (changes is { })
            {
                changes.ForEach(s =>
                {
                    // A copy is passed to AddOrUpdate while the offline object itself is merged
                    // into the engine.
                    var conn = s.Offline.Copy();
                    try
                    {
                        switch (conn.OfflineAction)
                        {
                            case OfflineAction.New:
                            case OfflineAction.Modified:
                                {
                                    // New and modified connections are merged back into the
                                    // engine, then written to the offline store along with their
                                    // original XML.
                                    ConnectionManager.DoMergeConnections(Engine, new[] { s.Offline });
                                    AddOrUpdate(conn, s.OriginalXml);
                                    break;
                                }
                            case OfflineAction.Removed:
                                {
                                    // Removed connections are dropped from the connection manager
                                    // by ID and the removal is recorded again in the offline
                                    // store.
                                    ConnectionManager.RemoveConnectionByID(conn.ID);
                                    AddOrUpdate(conn, s.OriginalXml);
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged for that change alone; the loop goes on with the
                        // remaining changes, and actions not listed above are ignored.
                        LogManager.LogInfo($"reapply Offline changes failed for Path\\Name \"{conn}\" - ID \"{conn.ID}\" - Action \"{conn.OfflineAction}\"");
                        LogManager.LogSilentError(ex);
                    }
                });
            }
        }

        internal void SetUserOverrides(string userOverrides, string hash, string hashOriginal)
        {
            // Storing equal hash and hashOriginal values makes
            // HasOfflineUserSpecificSettingsChanges report no changes.
            UserOverrides = userOverrides;
            UserOverridesHash = hash;
            UserOverridesHashOriginal = hashOriginal;
        }

        internal void SetVersion(byte[] rollbackVersion)
        {
            // The engine's cache version, this object's version and the subclass store are updated
            // in that order.
            Engine.ConnectionCacheVersion = rollbackVersion;
            Version = rollbackVersion;
            DoSetVersion(rollbackVersion);
        }

        internal virtual void UpdateDataSourceSettings()
        {
        }

        internal virtual void UpdateOffline(DateTime expiration)
        {
        }

        protected virtual void DoLoadCacheID()
        {
        }

        protected virtual void DoLoadVersion()
        {
        }

        protected virtual void DoSaveBatch()
        {
        }

        /// <summary>
        /// Compares override hashes ordinally and without regard to case.
        /// </summary>
        private static bool CompareCacheID(string originalId, string currentId)
        {
            return string.Equals(originalId, currentId, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
