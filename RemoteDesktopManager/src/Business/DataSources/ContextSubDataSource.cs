/*
 * Keeps one data source's session context: cached vault (repository) and business-unit lists,
 * permission gates, and four nested contexts for security providers, per-user connection
 * overrides, users and roles. Each nested context derives from BaseSubContext and reaches the
 * owning data source through Context.Parent and its Security sub data source. Most lists are
 * cached next to a cache ID. A lookup returns the cached copy when the stored ID still matches the
 * current one, and refetches otherwise. Offline or not-ready states read from, and successful
 * fetches write to, the parent's offline engines. RefreshRepositories and RefreshBusinessUnits
 * fill the Repositories and BusinessUnits properties, and user-override edits serialize the
 * in-memory list back through SaveConnectionUserOverrides unless a batch is open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.Utils;
using System.Security.Cryptography;
using System.IO;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Owned by a data source through Parent. The nested contexts created in the constructor share
    /// this instance, so a cache cleared here is seen by all of them.
    /// </summary>
    public class ContextSubDataSource : BaseSubDataSource
    {
        /// <summary>
        /// Raw add/delete/edit flags. The public AllowAdd, AllowDelete and AllowEdit getters pass
        /// them through Allow, so a stored true can still read false when the parent is neither
        /// ready nor offline, or is read only.
        /// </summary>
        private bool allowAdd = false;

        private bool allowDelete = false;

        private bool allowEdit = false;

        /// <summary>
        /// Full vault list last returned by security, including the entry whose ID is Guid.Empty.
        /// RefreshRepositories filters it into `repositories`, and GetRepositoriesFromCache copies
        /// from it.
        /// </summary>
        private RepositoryEntity[] allRepositories = null;

        /// <summary>
        /// Cache ID stored with businessUnits. Null means no valid stamp, so the next
        /// GetBusinessUnitCached skips the cache comparison and refetches.
        /// </summary>
        private string businessUnitCacheID;

        /// <summary>
        /// Holds the last (repositories, cache ID) pair from Parent.Security.GetRepositories.
        /// GetAllRepositoriesCached reads through it by handing GetValue the fetch delegate, so the
        /// remote call happens inside this cache rather than directly.
        /// </summary>
        private readonly TimedCache<(RepositoryEntity[], string)> getRepositoriesTimeCache = new TimedCache<(RepositoryEntity[], string)>(100, false);

        /// <summary>
        /// Appended to entries in stored role lists to mark applications and users, while plain
        /// role entries carry no suffix. For example, a user "jdoe" is stored as "jdoe|u" and an
        /// application "App" as "App|a" (see FormatRolesForStorage).
        /// </summary>
        public const string ApplicationSuffix = "|a";
        public const string UserSuffix = "|u";

        /// <summary>
        /// Business units last loaded by GetBusinessUnitCached or the Refresh methods. It may be
        /// null before the first load, which the BusinessUnits property hides behind an empty
        /// array.
        /// </summary>
        private BusinessUnitEntity[] businessUnits;

        private DataSourceSettings dataSourceSettings = null;

        /// <summary>
        /// Filtered vault list built by RefreshRepositories. It holds only vaults the user may
        /// access, sorted with the Guid.Empty entry first, or just the none repository when nothing
        /// is left.
        /// </summary>
        private RepositoryEntity[] repositories = null;

        /// <summary>
        /// Cache ID stored with allRepositories. ClearRepositoriesCache nulls it to force the next
        /// GetAllRepositoriesCached to refetch.
        /// </summary>
        private string repositoryCacheID;

        /// <summary>
        /// Local fallback settings object, created on first read of UserSettings when
        /// CustomSecurity supplies none.
        /// </summary>
        private DataSourceUserSettings userSettings;

        // This ensures we remember if we ever got a successful load
        // NOT persistent after closing RDM
        public bool IsFirstLoad { get; set; } = true;

        /// <summary>
        /// Index 0 represents the none Repository.
        /// </summary>
        public Repository[] UserRepositoryInfos { get; set; } = new Repository[] { new Repository(Guid.Empty) };

        /// <summary>
        /// Each nested context receives this instance, so all of them reach the same Parent data
        /// source and share its caches.
        /// </summary>
        public ContextSubDataSource()
        {
            Role = new RoleContext(this);
            SecurityProvider = new SecurityProviderContext(this);
            User = new UserContext(this);
            UserOverride = new UserOverrideContext(this);
        }

        public SecurityProviderContext SecurityProvider { get; set; }

        public UserOverrideContext UserOverride { get; init; }

        public UserContext User { get; init; }

        public RoleContext Role { get; init; }

        /// <summary>
        /// Reads false whenever Allow refuses, regardless of the stored flag.
        /// </summary>
        public bool AllowAdd
        {
            get { return Allow(allowAdd); }
            set { allowAdd = value; }
        }

        public bool AllowDelete
        {
            get { return Allow(allowDelete); }
            set { allowDelete = value; }
        }

        public bool AllowEdit
        {
            get { return Allow(allowEdit); }
            set { allowEdit = value; }
        }

        /// <summary>
        /// Both gates must allow offline mode. If CustomSecurity is null, the lifted `!null` is
        /// null and `?? false` makes the test false, so the result falls through to the data source
        /// settings instead of returning false.
        /// </summary>
        public bool AllowOfflineMode
        {
            get
            {
                if (!this.CustomSecurity?.AllowOfflineMode ?? false)
                    return false;

                return this.DataSourceSettings?.AllowOfflineMode ?? false;
            }
        }

        /// <summary>
        /// Never null, so callers can enumerate without checks before the first refresh.
        /// </summary>
        public BusinessUnitEntity[] BusinessUnits => businessUnits ?? Array.Empty<BusinessUnitEntity>();

        public bool CanViewInformations => true;

        public CustomSecurity CustomSecurity { get; set; }

        [XmlIgnore]
        public DataSourceSettings DataSourceSettings
        {
            // Never null: returns the shared EmptyDataSourceSettings until settings are assigned.
            // IsDataSourceSettingsLoaded tells the two apart.
            get { return dataSourceSettings ?? DataSourceSettings.EmptyDataSourceSettings; }
            set { dataSourceSettings = value; }
        }

        /// <summary>
        /// Counts the filtered list, which can include the Guid.Empty entry at index 0. One real
        /// vault plus that entry therefore already counts as multiple.
        /// </summary>
        public bool HasMultipleRepositories => repositories != null && repositories.Length > 1;

        /// <summary>
        /// True only when the data source supports security and the loaded user entity is flagged
        /// administrator. A missing user reads false.
        /// </summary>
        public bool IsAdministrator => Parent?.Security?.IsSupported is true && (User.UserEntity?.UserSecurity?.IsAdministrator ?? false);

        public bool IsChangePasswordAllowed { get; set; } = false;

        public bool IsDataSourceSettingsLoaded => dataSourceSettings != null;

        public bool IsGoingOffline { get; set; } = false;

        public bool IsVaultOwner { get; set; } = false;

        /// <summary>The data source keeps a user vault (its private vault) for the user.</summary>
        public bool IsUserVaultSupported => Parent?.Security?.IsUserVaultSupported is true;

        /// <summary>The vault's name, read through the data source's security; empty where it can't tell.</summary>
        public string GetRepositoryName(Guid repositoryID)
            => Parent?.Security is { IsGetRepositoryNameSupported: true } security ? security.GetRepositoryName(repositoryID) : string.Empty;

        /// <summary>
        /// Null when the current settings carry no license list. Callers such as
        /// AutoAssignLicensesToUser query it directly.
        /// </summary>
        public DataSourceLicense[] Licenses => DataSourceSettings?.Licenses;

        public RepositoryEntity[] Repositories => repositories ?? Array.Empty<RepositoryEntity>();

        /// <summary>
        /// Policy checks come first, so a policy can hide passwords even when the data source
        /// settings allow revealing them. The settings flag is only consulted when no earlier rule
        /// disabled it.
        /// </summary>
        public bool RevealPasswordDisabled
        {
            get
            {
                if (PolicyManager.Policy.ForceHidePasswordForAdministrators)
                    return true;
                if (PolicyManager.Policy.DisableRevealPassword)
                    return true;

                if (Parent.DisableRevealPassword)
                    return true;

                return !DataSourceSettings.AllowRevealPassword;
            }
        }


        public bool UserAlreadyLostAccess { get; set; } = false;

        public string UserInfoID => User.UserID?.ToString() ?? string.Empty;

        /// <summary>
        /// When security is supported, the custom-security settings win. Otherwise, or when they
        /// are null, a local DataSourceUserSettings is created once and reused, so the getter never
        /// returns null.
        /// </summary>
        public DataSourceUserSettings UserSettings
        {
            get
            {
                if (this.Parent.Security.IsSupported)
                    return CustomSecurity?.UserSettings ?? userSettings ?? (userSettings = new DataSourceUserSettings());
                else
                    return userSettings ?? (userSettings = new DataSourceUserSettings());
            }
        }

        /// <summary>
        /// Non-advanced data sources always allow it. Advanced ones allow it when settings are
        /// unsupported, or when the settings allow send-key passwords and the password variable is
        /// not disabled.
        /// </summary>
        public bool AllowSendKeyPassword
        {
            get
            {
                if (!Parent.IsAdvancedDataSource)
                    return true;

                return !Parent.IsDataSourceSettingsSupported ||
                       (DataSourceSettings.AllowSendKeyPassword && !DataSourceSettings.DisablePasswordVariable);
            }
        }

        /// <summary>
        /// Only the ID is cleared and the cached array is kept. GetBusinessUnitCached requires a
        /// non-null ID before it compares, so the next call refetches.
        /// </summary>
        public void ClearBusinessUnitCache()
        {
            this.businessUnitCacheID = null;
        }

        /// <summary>
        /// Same pattern as ClearBusinessUnitCache: the null ID makes GetAllRepositoriesCached skip
        /// its cache check and fetch again.
        /// </summary>
        public void ClearRepositoriesCache()
        {
            repositoryCacheID = null;
        }

        /// <summary>
        /// The order of checks is: no vault support returns empty; offline or going online returns
        /// the offline snapshot; a stored ID equal to security's current cache ID returns the
        /// cache; not ready returns the snapshot; otherwise it fetches through the timed cache and
        /// stores the new list and ID. With clone true, callers get copies they can modify without
        /// touching allRepositories.
        /// </summary>
        public RepositoryEntity[] GetAllRepositoriesCached(bool clone)
        {
            if (this.Parent.Security?.IsRepositorySupported != true)
                return Array.Empty<RepositoryEntity>();

            if (OfflineManager.IsOffline || Parent.IsGoingOnline)
                return Parent.MetaOfflineEngine.GetOfflineRepositories();

            // Keeps the cache ID fetched during the comparison, so the fallback below can reuse it
            // instead of asking security a second time.
            string cacheId = null;

            if (repositoryCacheID != null && allRepositories is not null)
            {
                cacheId = Parent.Security.GetCacheID(CacheName.Repositories);

                if (string.Equals(repositoryCacheID, cacheId, StringComparison.OrdinalIgnoreCase))
                    return GetRepositoriesFromCache(true, clone);
            }

            if (!Parent.IsReady || OfflineManager.IsOffline)
                return Parent.MetaOfflineEngine.GetOfflineRepositories();

            // Item1 is the vault array and Item2 an optional cache ID. Either may be null.
            var results = getRepositoriesTimeCache.GetValue(() => Parent.Security.GetRepositories(true));

            this.allRepositories = results.Item1;
            // Prefers the ID returned with the data, then the one read during the comparison, then
            // a fresh read. The stored ID is therefore usually set even when the fetch returned no
            // ID.
            this.repositoryCacheID = results.Item2 ?? cacheId ?? Parent.Security.GetCacheID(CacheName.Repositories);

            // A null list returns empty, but the ID stored above still matches next time, so
            // GetRepositoriesFromCache then handles the null allRepositories.
            if (this.allRepositories == null)
                return Array.Empty<RepositoryEntity>();

            return GetRepositoriesFromCache(true, clone);
        }

        /// <summary>
        /// Mirrors GetAllRepositoriesCached for business units, but calls security directly without
        /// the timed cache and falls back to OfflineEngine rather than MetaOfflineEngine.
        /// </summary>
        public BusinessUnitEntity[] GetBusinessUnitCached(bool clone)
        {
            if (!(Parent.Security?.IsBusinessUnitSupported ?? false))
                return Array.Empty<BusinessUnitEntity>();

            if (OfflineManager.IsOffline || Parent.IsGoingOnline)
                return Parent.OfflineEngine.BusinessUnits;

            string cacheId = null;

            if (businessUnitCacheID != null && businessUnits != null)
            {
                cacheId = Parent.Security.GetCacheID(CacheName.BusinessUnits);

                if (string.Equals(businessUnitCacheID, cacheId, StringComparison.OrdinalIgnoreCase))
                    return GetBusinessUnitsFromCache(clone);
            }

            if (!Parent.IsReady)
                return Parent.OfflineEngine.BusinessUnits;

            // Item1 is the business-unit array and Item2 an optional cache ID, combined with the
            // same fallback chain as for vaults.
            var results = Parent.Security.GetBusinessUnits();

            businessUnits = results.Item1;
            businessUnitCacheID = results.Item2 ?? cacheId ?? Parent.Security.GetCacheID(CacheName.BusinessUnits);

            if (businessUnits != null)
                return GetBusinessUnitsFromCache(clone);

            return Array.Empty<BusinessUnitEntity>();
        }

        /// <summary>
        /// Returns null when security is unsupported, and the shared none repository for the none
        /// ID. Otherwise it searches the uncloned full list and clones only the match, which avoids
        /// cloning the whole list for one lookup.
        /// </summary>
        public RepositoryEntity GetRepository(Guid? repositoryID)
        {
            if (!this.Parent.Security.IsSupported)
                return null;

            if (RepositoryConsts.IsNoneRepositoryID(repositoryID))
                return RepositoryManager.GetNoneRepository();

            // A null ID that was not the none ID is searched as Guid.Empty, which matches the
            // default entry kept in allRepositories.
            repositoryID ??= Guid.Empty;

            return GetAllRepositoriesCached(false).FirstOrDefault(e => e.ID == repositoryID)?.Clone();
        }

        /// <summary>
        /// An empty ID means the parent's current vault. Users and roles assigned to it are fetched
        /// separately and combined with Merge into one array.
        /// </summary>
        public RepositoryAssignmentEntity[] GetRepositoryUserRoles(string repositoryId)
        {
            if (string.IsNullOrEmpty(repositoryId))
                repositoryId = this.Parent.RepositoryID;

            return Parent.Security.GetRepositoryUsers(repositoryId.ToGuid()).Merge(Parent.Security.GetRepositoryRoles(repositoryId.ToGuid()));
        }

        /// <summary>
        /// An empty ID stands for Guid.Empty, and a non-empty string that is not a GUID is refused
        /// at once. For example, "abc" returns false, while "" goes on to the checks as Guid.Empty.
        /// </summary>
        public bool HasAccessToRepository(string repositoryID, bool andExists = false)
        {
            Guid repositoryIDGuid;

            if (string.IsNullOrEmpty(repositoryID))
            {
                repositoryIDGuid = Guid.Empty;
            }
            else if (!Guid.TryParse(repositoryID, out repositoryIDGuid))
            {
                return false;
            }

            // Grants in this order: server-side access control, no vault support, administrators
            // and the none repository. Only then does it require the ID to appear in
            // UserRepositoryInfos.
            bool hasAccess()
            {
                if (Parent.Security.IsRepositoryAccessServerSide)
                    return true;

                if (!this.Parent.Security.IsRepositorySupported || IsAdministrator || RepositoryConsts.IsNoneRepositoryID(repositoryID))
                    return true;

                return this.UserRepositoryInfos?.Any(r => r.ID == repositoryIDGuid) ?? false;
            }

            var result = hasAccess();

            // With andExists, access alone is not enough: the vault must also be in the uncloned
            // full list from GetAllRepositoriesCached.
            if (andExists)
                return result && GetAllRepositoriesCached(false).Any(r => r.ID == repositoryIDGuid);
            else
                return result;
        }

        /// <summary>
        /// True when the filtered list is just the none repository, which is what
        /// RefreshRepositories leaves when nothing else survives filtering.
        /// </summary>
        public bool HasOnlyNoneRepository()
        {
            return this.Repositories.Length == 1 && RepositoryConsts.IsNoneRepositoryID(this.Repositories[0].ID);
        }

        /// <summary>
        /// Offline, it copies the business units from the offline engine and never calls security.
        /// Online, it loads through GetBusinessUnitCached and writes the result back to the offline
        /// engine, so the next offline session sees it.
        /// </summary>
        public void RefreshBusinessUnits(bool force = false)
        {
            if (OfflineManager.IsOffline)
            {
                this.businessUnits = this.Parent.OfflineEngine.BusinessUnits ?? Array.Empty<BusinessUnitEntity>();
                return;
            }

            // Clears the cache ID on Parent.Context so the lookup below cannot reuse stale units.
            if (force)
                Parent.Context.ClearBusinessUnitCache();

            BusinessUnitEntity[] allBusinessUnits = null;

            try
            {
                // Errors are only logged. allBusinessUnits then stays null and becomes an empty
                // array, which is also what gets written to the offline engine.
                allBusinessUnits = GetBusinessUnitCached(true);
            }
            catch (Exception ex)
            {
                // Whatever the error we don't display it since this method only load  datasource objects cache.
                // Sometime this error is because the data source get proxy info and we are not connected yet
                // so it fail and we don't want to but the user except after connecting for it to fail
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }

            this.businessUnits = allBusinessUnits ?? Array.Empty<BusinessUnitEntity>();
            this.Parent.OfflineEngine.BusinessUnits = this.businessUnits;
        }

        /// <summary>
        /// Rebuilds both the filtered vault list and businessUnits. It must run before
        /// Repositories, HasMultipleRepositories or HasOnlyNoneRepository reflect server data.
        /// </summary>
        public void RefreshRepositories(bool force = false)
        {

            // Without vault support, both lists become empty arrays. Note that this leaves
            // Repositories empty rather than holding the none repository.
            if (!this.Parent.Security.IsRepositorySupported)
            {
                repositories = Array.Empty<RepositoryEntity>();
                businessUnits = Array.Empty<BusinessUnitEntity>();
                return;
            }

            RepositoryEntity[] allGotRepositories = null;
            BusinessUnitEntity[] allGotBusinessUnits = null;

            try
            {
                var meta = this.Parent.MetaOfflineEngine;

                // A user cancellation or a not-ready parent is treated like offline: the last
                // saved snapshot is used instead of calling security.
                if (OfflineManager.IsOffline || !Parent.IsReady || Parent.UserCancelled)
                {
                    allGotRepositories = meta.GetOfflineRepositories();
                    allGotBusinessUnits = meta.BusinessUnits;
                }
                else
                {
                    if (force)
                    {
                        ClearRepositoriesCache();
                        ClearBusinessUnitCache();
                    }

                    allGotRepositories = GetAllRepositoriesCached(true);
                    allGotBusinessUnits = GetBusinessUnitCached(true);

                    // Saves the fresh lists as the offline snapshot, so a later offline start or
                    // failed connection can fall back to them.
                    meta.SaveOfflineRepositories(allGotRepositories);
                    meta.BusinessUnits = allGotBusinessUnits;
                }
            }
            catch (Exception ex)
            {
                // Whatever the error we don't display it since this method only load repositories objects cache.
                // Sometime this error is because the data source get proxy info and we are not connected yet
                // so it fail and we don't want to but the user except after connecting for it to fail
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }

            // With no vaults at all, the list becomes just the none repository and business units
            // are cleared. An exception above also lands here, because the list stays null.
            if (allGotRepositories == null || ArrayUtils.IsNullOrEmpty(allGotRepositories))
            {
                this.repositories = new RepositoryEntity[] { RepositoryManager.GetNoneRepository() };
                this.businessUnits = Array.Empty<BusinessUnitEntity>();
                return;
            }

            // OrderByDescending on a bool puts true first, so the Guid.Empty entry comes first and
            // the rest follow by name. For example, {Zeta, Default(Empty), Alpha} becomes Default,
            // Alpha, Zeta.
            var tmpAllowedRepositoriesInfosList = allGotRepositories.OrderByDescending(r => r.ID == Guid.Empty).ThenBy(r => r.Name).ToList();

            // Iterates from the end so that removing an item does not shift the indexes still to
            // be visited.
            for (var i = tmpAllowedRepositoriesInfosList.Count - 1; i >= 0; i--)
            {
                var repo = tmpAllowedRepositoriesInfosList[i];

                // Each vault goes through HasAccessToRepository without andExists, so only access
                // is checked here, not existence.
                if (!HasAccessToRepository(repo.IDString))
                    tmpAllowedRepositoriesInfosList.Remove(repo);
            }

            // If every vault was filtered out, the list falls back to the none repository and
            // business units are dropped, the same as the empty case above.
            if (ArrayUtils.IsNullOrEmpty(tmpAllowedRepositoriesInfosList))
            {
                this.repositories = new RepositoryEntity[] { RepositoryManager.GetNoneRepository() };
                this.businessUnits = Array.Empty<BusinessUnitEntity>();
            }
            else
            {
                this.repositories = tmpAllowedRepositoriesInfosList.ToArray();
                this.businessUnits = allGotBusinessUnits;
            }
        }

        /// <summary>
        /// Compares the string form of the IDs ignoring case, so an upper-case GUID string matches
        /// a lower-case one.
        /// </summary>
        public bool RepositoryExists(string repositoryId)
        {
            return GetAllRepositoriesCached(false).Any(r => r.IDString.Equals(repositoryId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// An empty name returns true, so it counts as taken. The vault whose ID equals
        /// repositoryId is skipped, so renaming a vault to its own current name is not a clash. For
        /// example, name "Prod" with the ID of vault "Prod" returns false.
        /// </summary>
        public bool RepositoryNameExists(string name, string repositoryId)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            return GetAllRepositoriesCached(false).Any(r => !r.IDString.Equals(repositoryId, StringComparison.OrdinalIgnoreCase) && (string.Compare(r.Name, name, StringComparison.OrdinalIgnoreCase) == 0));
        }

        public void ResetCache()
        {
        }

        /// <summary>
        /// With clone, each unit is cloned so callers cannot alter the cached objects. Either way a
        /// new array is returned. It assumes businessUnits is not null, which the callers check
        /// first.
        /// </summary>
        internal BusinessUnitEntity[] GetBusinessUnitsFromCache(bool clone) =>
            (!clone ? this.businessUnits : this.businessUnits.Select(r => (BusinessUnitEntity)r.Clone())).ToArray();

        /// <summary>
        /// Fills allRepositories from the offline snapshot when nothing is cached and the parent is
        /// offline. An empty or null list returns an empty array.
        /// </summary>
        internal RepositoryEntity[] GetRepositoriesFromCache(bool includeDefault, bool clone)
        {
            if (this.allRepositories == null && this.Parent.IsOffline)
                this.allRepositories = this.Parent.MetaOfflineEngine.GetOfflineRepositories();

            if (ArrayUtils.IsNullOrEmpty(this.allRepositories))
                return Array.Empty<RepositoryEntity>();

            var cachedResult = this.allRepositories.Select(r => clone ? (RepositoryEntity)r.Clone() : r);

            // With includeDefault false, the Guid.Empty entry is dropped. Every call in this file
            // passes true.
            return !includeDefault ? cachedResult.Where(r => r.ID != Guid.Empty).ToArray() : cachedResult.ToArray();
        }

        /// <summary>
        /// A parent that is neither ready nor offline refuses everything. In user-vault mode the
        /// stored flag is ignored and only read-only state counts. Otherwise both the flag and
        /// write access are required.
        /// </summary>
        private bool Allow(bool condition)
        {
            var dataSource = this.Parent;

            if (!dataSource.IsReady && !dataSource.IsOffline)
                return false;

            if (dataSource.UserVaultMode)
                return !dataSource.IsReadOnly;

            return condition && !dataSource.IsReadOnly;
        }

        /// <summary>
        /// Lazily builds two security providers: DataSource from the data source settings, and User
        /// for the user's private vault. Each is created once under its own lock and reused until
        /// Reset.
        /// </summary>
        public class SecurityProviderContext : BaseSubContext
        {
            /// <summary>
            /// Separate locks let the data-source provider and the user provider initialize at the
            /// same time without waiting on each other.
            /// </summary>
            private readonly object dataSourceLock = new object();

            private readonly object userLock = new object();
            private ISecurityProvider dataSource;

            private ISecurityProvider user;

            public SecurityProviderContext(ContextSubDataSource context) : base(context)
            {
            }

            public ISecurityProvider DataSource => InternalInitializeDataSource();

            public ISecurityProvider User => InternalInitializeUser();

            private static string PrivateVaultDefaultProviderName => SharedPasswordSecurityProvider.ProviderName;

            /// <summary>
            /// Derived from the lower-cased current user ID string, which is empty when no user
            /// entity is loaded.
            /// </summary>
            private string PrivateVaultDefaultPassphrase => Context.UserInfoID.ToLower();

            /// <summary>
            /// Clears only the data-source provider, so the next DataSource read rebuilds it from
            /// current settings. The user provider is kept.
            /// </summary>
            public void Reset()
            {
                lock (dataSourceLock)
                {
                    dataSource = null;
                }
            }

            /// <summary>
            /// A null provider resolves through the User property. For a shared-password provider
            /// it sets the source name and, only when no passphrase exists, a prepared default one.
            /// If a passphrase is already present it returns before Initialize, so an
            /// already-prepared provider is not initialized again.
            /// </summary>
            private void InitializeUser(ISecurityProvider provider = null)
            {
                provider ??= User;

                if (provider is SharedPasswordSecurityProvider spsp)
                {
                    spsp.SourceName = UIResources.gbUserVault;

                    if (spsp.Passphrase is not null)
                        return;

                    spsp.Passphrase = SharedPasswordSecurityProvider.PreparePassphrase(PrivateVaultDefaultPassphrase).ToSecureString();
                }

                // Uses the provider settings from the global DataSourceManager.UserSettings, which
                // InitializeUserSecurityProviderSettings fills before this runs.
                provider.Initialize(base.DataSource, DataSourceManager.UserSettings.SecurityProviderSettings);
            }

            /// <summary>
            /// Makes sure the user settings hold private-vault provider settings. In order it
            /// tries: existing settings, then (online, with a known user) the settings stored in
            /// the user's custom security on the server, then a default shared-password
            /// configuration. Whichever source is used is saved through
            /// DataSourceManager.SaveUserSettings.
            /// </summary>
            private void InitializeUserSecurityProviderSettings()
            {
                var security = base.DataSource.Security;

                if (!security.IsPrivateVaultSecurityProviderSupported)
                    return;

                var settings = this.Context.UserSettings?.SecurityProviderSettings;

                if (!string.IsNullOrWhiteSpace(settings))
                    return;

                if (!base.DataSource.IsOffline)
                {
                    if (this.Context.User.UserID.HasValue && security.IsSupported)
                    {
                        // We discovered that it's possible for a user to have empty serialized security provider settings (both web and console datasettings).
                        // To cope with this trying with custom security defined in RDM datasource 
                        LogManager.LogInfo($"[RDMW-16366] - UserID [{this.Context.User.UserID.Value}], security provider settings are empty, reloading custom security from data source");

                        // Fetches the user again from security, because the locally held settings
                        // are empty.
                        var userEntity = security.GetUser(this.Context.User.UserID.Value);

                        settings = userEntity?.UserSecurity?.GetCustomSecurityObject()?.UserSettings?.SecurityProviderSettings;

                        if (!string.IsNullOrWhiteSpace(settings))
                        {
                            // Found settings are loaded into the context's custom security and
                            // saved, and the method returns without writing the default
                            // configuration.
                            this.Context.User.LoadCustomSecurityFromUser(security, userEntity);
                            DataSourceManager.SaveUserSettings(base.DataSource.Engine);
                            return;
                        };
                    }
                }

                // Last resort: a shared-password configuration built from the default passphrase,
                // with the provider name set to match, so InternalInitializeUser finds that
                // provider.
                settings = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration(PrivateVaultDefaultPassphrase));

                DataSourceManager.UserSettings.SecurityProviderSettings = settings;
                DataSourceManager.UserSettings.SecurityProviderName = PrivateVaultDefaultProviderName;

                DataSourceManager.SaveUserSettings(base.DataSource.Engine);
            }

            /// <summary>
            /// Check-and-create happens inside the lock, so concurrent readers get the same
            /// instance and Initialize runs once per instance.
            /// </summary>
            private ISecurityProvider InternalInitializeDataSource()
            {
                lock (dataSourceLock)
                {
                    if (dataSource is not null)
                        return dataSource;

                    dataSource = SecurityProviderManager.FindSecurityProvider(Context.DataSourceSettings.SecurityProviderName, true);
                    dataSource.Initialize(base.DataSource, Context.DataSourceSettings.SecurityProviderSettings);

                    return dataSource;
                }
            }

            /// <summary>
            /// Without private-vault support, the user provider is the no-security provider. With
            /// it, the settings are prepared first and then the shared-password provider is looked
            /// up, so the settings exist before InitializeUser reads them.
            /// </summary>
            private ISecurityProvider InternalInitializeUser()
            {
                lock (userLock)
                {
                    if (user is not null)
                        return user;

                    if (!base.DataSource.Security.IsPrivateVaultSecurityProviderSupported)
                    {
                        user = SecurityProviderManager.FindSecurityProvider(NoSecurityProvider.ProviderName, false);
                    }
                    else
                    {
                        InitializeUserSecurityProviderSettings();
                        user = SecurityProviderManager.FindSecurityProvider(PrivateVaultDefaultProviderName, true);
                    }

                    InitializeUser(user);
                    return user;
                }
            }
        }

        /// <summary>
        /// Holds the current user's per-connection overrides in memory, converts them to and from
        /// the saved string form, and writes changes back through SaveConnectionUserOverrides.
        /// BeginBatch and EndBatch delay that write.
        /// </summary>
        public class UserOverrideContext : BaseSubContext
        {
            /// <summary>
            /// The live list of user overrides. Other classes reach it directly as well as through
            /// the methods here.
            /// </summary>
            internal readonly List<BaseConnectionOverride> connectionUserOverrides = new List<BaseConnectionOverride>();
            /// <summary>
            /// Static, so it is shared by every instance. The migration below runs at most once per
            /// data source ID for the life of the process.
            /// </summary>
            private static readonly List<Guid> migratedDatasources = new List<Guid>();
            /// <summary>
            /// Overrides read from the legacy string, kept apart so the migration can copy or merge
            /// them.
            /// </summary>
            private readonly List<BaseConnectionOverride> connectionUserOverridesLegacy = new List<BaseConnectionOverride>();
            /// <summary>
            /// Nesting depth of open batches. Saving happens only when it returns to zero.
            /// </summary>
            private int isInBatchCount = 0;

            /// <summary>
            /// MergeHash of the last loaded current string and OverridesHash of the legacy string.
            /// The migration prompts only when they differ.
            /// </summary>
            private int lastMergedHash = 0;
            private int legacyHash = 0;

            public UserOverrideContext(ContextSubDataSource context) : base(context)
            {
            }

            /// <summary>
            /// Returns a copy, so callers cannot change the live list through it.
            /// </summary>
            public BaseConnectionOverride[] ConnectionUserOverrides => connectionUserOverrides.ToArray();

            public string ConnectionUserOverridesSaverString
            {
                get
                {
                    if (connectionUserOverrides.Count == 0)
                        return null;

                    if (DataSource is DatabaseConnectionDataSource db)
                        return ConnectionOverrideSaver.ToStringEncrypted(connectionUserOverrides, db.Context.User.UserEntity.ID, db.Context.SecurityProvider.User, db, legacyHash);

                    return ConnectionOverrideSaver.ToStringObfuscated(connectionUserOverrides);
                }

                // The incoming string is first stored in the offline store and the security cache,
                // and only then parsed into the list. An empty value clears the list after being
                // stored.
                set
                {
                    OfflineManager.SetUserOverrides(this.DataSource.Engine, value);

                    this.DataSource.Security.SetCachedUserOverrides(value);

                    if (string.IsNullOrEmpty(value))
                    {
                        connectionUserOverrides.Clear();
                        return;
                    }

                    ConnectionOverrideSaver saver = null;

                    // Database sources decrypt with the user provider first. If the provider or
                    // user ID is missing, saver stays null and nothing is filled. A decryption
                    // failure returns early and leaves the current list as it is.
                    if (DataSource is DatabaseConnectionDataSource)
                    {
                        var userId = DataSource.Context.User.UserID;

                        try
                        {
                            var securityProvider = DataSource?.Context?.SecurityProvider?.User;

                            if (securityProvider is not null && userId is not null)
                                saver = ConnectionOverrideSaver.FromEncryptedString(securityProvider.Decrypt(this.DataSource, userId.Value, value), userId.Value, securityProvider, DataSource);
                        }
                        catch
                        {
                            // came from an old ENCRYPTED value
                            return;
                        }
                    }
                    else
                    {
                        saver = ConnectionOverrideSaver.FromObfuscatedString(value);
                    }

                    // MergeHash is remembered so MigrateUserOverrideToSensitive can compare it
                    // with legacyHash. It is 0 when nothing was parsed.
                    saver?.Fill(connectionUserOverrides);

                    // let's store here the data we got from because we might need to merge them later
                    lastMergedHash = saver?.MergeHash ?? 0;
                }
            }

            public string ConnectionUserOverridesSaverStringLegacy
            {
                set
                {
                    if (string.IsNullOrEmpty(value))
                        return;

                    var saver = ConnectionOverrideSaver.FromObfuscatedString(value);

                    saver.Fill(connectionUserOverridesLegacy);
                    legacyHash = saver.OverridesHash;
                }
            }

            public bool IsInBatch => isInBatchCount > 0;

            private UserContext User => Context.User;

            /// <summary>
            /// Stamps the override with the current user and time, then stores it in one of three
            /// ways: offline overrides go to the local store; individually saved data sources
            /// replace the stored record directly; otherwise the previous entry for the connection
            /// is removed from the list, a non-empty override is added, and the whole list is
            /// saved.
            /// </summary>
            public void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode)
            {
                if (connection == null)
                    return;

                if (connectionOverride == null)
                    return;

                // Captured before the audit fields below are written. It is passed to
                // DoRemoveConnectionOverride in the shared-list path.
                var isPerfectEmpty = connectionOverride.IsEmpty;

                GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

                connectionOverride.ModifiedBy = Context.User.CurrentLoggedUserName;
                connectionOverride.ModifiedDateTime = DateTime.UtcNow;

                // Only an empty string counts as new here, not null, and then both the creator and
                // the creation time are set.
                if (connectionOverride.CreatedBy == string.Empty)
                {
                    connectionOverride.CreatedBy = User.CurrentLoggedUserName;
                    connectionOverride.CreationDateTime = DateTime.UtcNow;
                }

                if (overrideMode == OverrideMode.OfflineOverride)
                {
                    ConnectionOverrideManager.AddConnectionLocalOverride(DataSource, connection, connectionOverride, overrideMode);
                    return;
                }

                // Every override is tied to the connection and vault, and any previous one is
                // removed first. An empty override is removed from the store instead of added, and
                // no whole-list save follows in this path.
                if (this.DataSource.ConnectionOverride.AreSavedIndividually)
                {
                    connectionOverride.ConnectionID = connection.ID;
                    connectionOverride.RepositoryID = connection.RepositoryID;
                    ConnectionOverrideManager.DoRemoveConnectionOverride(DataSource, connection.ID, connection.RepositoryID.ToGuid(), connectionUserOverrides, overrideMode, false);

                    if (connectionOverride.IsEmpty)
                    {
                        DataSource.ConnectionOverride.RemoveConnectionOverride(connectionOverride);
                        return;
                    }

                    DataSource.ConnectionOverride.AddConnectionOverride(connectionOverride);
                    connectionUserOverrides.Add(connectionOverride);
                    return;
                }

                // Shared-list path: the old entry is removed, and only a non-empty override is
                // re-added. An empty one therefore clears the connection's override.
                ConnectionOverrideManager.DoRemoveConnectionOverride(DataSource, connection.ID, connection.RepositoryID.ToGuid(), connectionUserOverrides, overrideMode, isPerfectEmpty);

                if (!connectionOverride.IsEmpty)
                {
                    connectionOverride.ConnectionID = connection.ID;
                    connectionOverride.RepositoryID = connection.RepositoryID;
                    connectionUserOverrides.Add(connectionOverride);

                    LogManager.LogConnectionEditedUserSpecificSettings(connection);
                }

                // Does nothing while a batch is open. EndBatch saves once at the end.
                SaveConnectionUserOverrides();
            }

            /// <summary>
            /// Adds to the list without saving or stamping. The caller is responsible for
            /// persisting it.
            /// </summary>
            public void AddToCache(BaseConnectionOverride connectionOverride)
            {
                connectionUserOverrides.Add(connectionOverride);
            }

            public void BeginBatch()
            {
                isInBatchCount++;
            }

            /// <summary>
            /// Saves and refreshes the UI only when the outermost batch closes. For example, Begin,
            /// Begin, End leaves the count at 1 with no save, and the next End saves once.
            /// </summary>
            public void EndBatch(ConnectionEngine engine = null, Connection[] connections = null)
            {
                isInBatchCount--;

                if (!IsInBatch)
                {
                    SaveConnectionUserOverrides();

                    ConnectionOverrideManager.RefreshDashboardAndMainForm(connections, engine);
                }
            }

            /// <summary>
            /// Finds the first user override and the first local override for the connection. On
            /// IsHub data sources it skips entries that belong to another vault. The mode then
            /// picks which one to return. Modes without a case, or Auto when neither setting
            /// allows, return null, and exceptions are logged and also yield null.
            /// </summary>
            public BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode = OverrideMode.User)
            {
                if (connection == null)
                    return null;

                try
                {
                    BaseConnectionOverride connectionOverride = null;
                    BaseConnectionOverride localOverride = null;

                    // Iterates a copy, so the list can change on another path during the scan
                    // without breaking enumeration.
                    foreach (var userOverride in connectionUserOverrides.ToArray())
                    {
                        if (userOverride == null)
                            continue;

                        if (this.DataSource.IsHub && !string.IsNullOrEmpty(userOverride.RepositoryID) &&
                            !string.Equals(userOverride.RepositoryID, connection.RepositoryID, StringComparison.OrdinalIgnoreCase))
                            continue;

                        if (userOverride.ConnectionID == connection.ID)
                        {
                            connectionOverride = userOverride;
                            break;
                        }
                    }

                    foreach (var localSingleOverride in ConnectionOverrideManager.ConnectionLocalOverrides)
                    {
                        if (localSingleOverride == null)
                            continue;

                        if (this.DataSource.IsHub && !string.IsNullOrEmpty(localSingleOverride.RepositoryID) &&
                            !string.Equals(localSingleOverride.RepositoryID, connection.RepositoryID, StringComparison.OrdinalIgnoreCase))
                            continue;

                        if (localSingleOverride.ConnectionID == connection.ID)
                        {
                            localOverride = localSingleOverride;
                            break;
                        }
                    }

                    switch (mode)
                    {
                        case OverrideMode.UserOverride:
                            return connectionOverride;
                        case OverrideMode.OfflineOverride:
                            return localOverride;
                        // Auto prefers the user override when user-specific settings are allowed.
                        // Otherwise it returns the local override when local settings are allowed,
                        // which may itself be null.
                        case OverrideMode.Auto:
                            if (connectionOverride != null && Context.DataSourceSettings.AllowUserSpecificSettings)
                                return connectionOverride;

                            if (Context.DataSourceSettings.AllowLocalSpecificSettings)
                                return localOverride;

                            break;
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                return null;
            }

            /// <summary>
            /// Reports which kinds of override exist for the connection: Both, User, Local or None.
            /// While scanning, it also removes empty user overrides from the live list.
            /// </summary>
            public ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
            {
                BaseConnectionOverride connectionOverride = null;
                BaseConnectionOverride localOverride = null;

                // Scans a copy, because empty entries are removed from the live list inside the
                // loop.
                var temp = this.connectionUserOverrides.ToList();

                foreach (var userOverride in temp)
                {
                    if (userOverride.IsEmpty)
                    {
                        connectionUserOverrides.Remove(userOverride);
                    }
                    else if (userOverride.ConnectionID == connection.ID)
                    {
                        // On IsHub data sources an ID match from another vault is skipped with
                        // continue, so the scan goes on to later entries.
                        if (this.DataSource.IsHub && !string.IsNullOrEmpty(userOverride.RepositoryID) && !string.Equals(userOverride.RepositoryID, connection.RepositoryID, StringComparison.OrdinalIgnoreCase))
                            continue;

                        connectionOverride = userOverride;
                        break;
                    }
                }

                foreach (var localSingleOverride in ConnectionOverrideManager.ConnectionLocalOverrides)
                {
                    if (localSingleOverride.ConnectionID == connection.ID)
                    {
                        if (this.DataSource.IsHub && !string.IsNullOrEmpty(localSingleOverride.RepositoryID) && !string.Equals(localSingleOverride.RepositoryID, connection.RepositoryID, StringComparison.OrdinalIgnoreCase))
                            continue;

                        localOverride = localSingleOverride;
                        break;
                    }
                }

                if (connectionOverride != null && localOverride != null)
                    return ConnectionSettingOverrideMode.Both;

                if (connectionOverride != null)
                    return ConnectionSettingOverrideMode.User;

                if (localOverride != null)
                    return ConnectionSettingOverrideMode.Local;

                return ConnectionSettingOverrideMode.None;
            }

            /// <summary>
            /// Decrypts the given string with the security user ID, merges its overrides into the
            /// live list, and logs an edit for each merged connection. It then re-encrypts the list
            /// and stores it offline and, when non-empty, in the security cache. Security.UserID
            /// must parse as a GUID, since new Guid throws otherwise.
            /// </summary>
            public void MergeConnectionUserOverridesSaverString(string value)
            {
                if (string.IsNullOrEmpty(value))
                    return;

                var userId = new Guid(DataSource.Security.UserID);
                var saver = ConnectionOverrideSaver.FromEncryptedString(value, userId, DataSource.Context.SecurityProvider.User, DataSource);

                saver.Merge(connectionUserOverrides);

                foreach (var item in saver.Overrides)
                {
                    var connectionOverride = item.ToConnectionOverride();

                    if (connectionOverride == null)
                        continue;

                    Connection con = this.DataSource.Engine.FindConnection(connectionOverride.ConnectionID);

                    // Connections not found in the engine are still logged, by ID.
                    if (con != null)
                        LogManager.LogConnectionEditedUserSpecificSettings(con);
                    else
                        LogManager.LogConnectionEditedUserSpecificSettings(connectionOverride.ConnectionID);
                }

                value = ConnectionOverrideSaver.ToStringEncrypted(connectionUserOverrides, userId, DataSource.Context.SecurityProvider.User, DataSource, legacyHash);

                OfflineManager.SetUserOverrides(DataSource.Engine, value);

                if (!string.IsNullOrEmpty(value))
                    this.DataSource.Security.SetCachedUserOverrides(value);
            }

            /// <summary>
            /// Runs once per data source ID per process, and only for database connection data
            /// sources whose user account has legacy overrides. If the safe store is empty, the
            /// legacy overrides are copied over. If both exist and their hashes differ, policy or
            /// the user chooses whether to merge, delete the legacy copy, or both.
            /// </summary>
            public void MigrateUserOverrideToSensitive()
            {
                if (migratedDatasources.Contains(this.DataSource.ID))
                    return;

                migratedDatasources.Add(this.DataSource.ID);

                if (this.DataSource is not DatabaseConnectionDataSource db)
                    return;

                UserAccountEntity account = (UserAccountEntity)this.DataSource.Security.GetUser(false)?.UserAccount;

                if (account is null)
                    return;

                if (!string.IsNullOrWhiteSpace(account.ConnectionOverridesLegacy))
                {
                    if (string.IsNullOrWhiteSpace(account.ConnectionOverridesSafe))
                    {
                        // The legacy entries become the current list. Whether the legacy copy is
                        // then deleted depends on policy, the data source setting, or the user
                        // answering Yes, but the copy is saved in every case.
                        connectionUserOverrides.AddRange(connectionUserOverridesLegacy);

                        if (PolicyManager.Policy.ForceUserSpecificSettingsMigration ||
                                ((Context.DataSourceSettings?.ForceUserSpecificSettingsMigration ?? false) ||
                                    UIManager.ShowYesNoWarningMessage(MsgResources.UserSpecificSettingsWereMigratedToANewerFormat) == System.Windows.Forms.DialogResult.Yes))
                        {
                            DeleteConnectionUserOverridesLegacy();
                        }

                        SaveConnectionUserOverrides();
                    }
                    else
                    {
                        // Equal hashes mean the legacy content was already merged, so nothing is
                        // done.
                        if (legacyHash != lastMergedHash)
                        {
                            if (PolicyManager.Policy.ForceUserSpecificSettingsMigration || db.Engine?.DataSourceSettings?.ForceUserSpecificSettingsMigration == true)
                            {
                                MergeConnectionUserOverridesSaverString(account.ConnectionOverridesLegacy);
                                DeleteConnectionUserOverridesLegacy();
                            }
                            else
                            {
                                // 0 merges and deletes the legacy copy, 1 merges only, 2 deletes
                                // only, and any other value does neither. The list is saved
                                // afterwards in every case.
                                switch (Managers.ConnectionOverrideManager.PromptForMergeAction())
                                {
                                    case 0:
                                        MergeConnectionUserOverridesSaverString(account.ConnectionOverridesLegacy);
                                        DeleteConnectionUserOverridesLegacy();
                                        break;
                                    case 1:
                                        MergeConnectionUserOverridesSaverString(account.ConnectionOverridesLegacy);
                                        break;
                                    case 2:
                                        DeleteConnectionUserOverridesLegacy();
                                        break;

                                    default:
                                        break;
                                }
                            }
                            SaveConnectionUserOverrides();
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the user override for the connection from the list. When overrides are saved
            /// individually, the removed record is also deleted from the store. The list is then
            /// saved.
            /// </summary>
            public void RemoveUserOverride(Connection currentConnection)
            {
                var connectionOverrideSubDataSource = this.DataSource.ConnectionOverride;

                var savedOverride = ConnectionOverrideManager.DoRemoveConnectionOverride(DataSource, currentConnection.ID, currentConnection.RepositoryID.ToGuid(), connectionUserOverrides, OverrideMode.UserOverride, !connectionOverrideSubDataSource.AreSavedIndividually);

                if (savedOverride is not null && connectionOverrideSubDataSource.AreSavedIndividually)
                    connectionOverrideSubDataSource.RemoveConnectionOverride(savedOverride);

                SaveConnectionUserOverrides();
            }

            /// <summary>
            /// Skipped while batching. Online, the serialized string is sent to the data source.
            /// The offline store is updated both online and offline, so the offline copy follows
            /// every save.
            /// </summary>
            public void SaveConnectionUserOverrides()
            {
                if (DataSource == null || IsInBatch)
                    return;

                var content = ConnectionUserOverridesSaverString;

                if (!DataSource.IsOffline)
                {
                    DataSource.SaveConnectionOverrides(content);
                }
                
                OfflineManager.SetUserOverrides(DataSource.Engine, content);
            }

            /// <summary>
            /// Replaces the whole list. Null or empty input clears it, and the result is saved
            /// immediately.
            /// </summary>
            public void SetUserConnectionOverrides(BaseConnectionOverride[] userOverrides)
            {
                connectionUserOverrides.Clear();

                if (!ArrayUtils.IsNullOrEmpty(userOverrides))
                    connectionUserOverrides.AddRange(userOverrides);

                SaveConnectionUserOverrides();
            }

            /// <summary>
            /// Clears the legacy copy on the server by saving null. Offline it does nothing, so the
            /// legacy data remains.
            /// </summary>
            private void DeleteConnectionUserOverridesLegacy()
            {
                if (DataSource == null)
                    return;

                if (!DataSource.IsOffline)
                {
                    // delete the old version
                    DataSource.SaveConnectionOverridesLegacy(null);
                }
            }
        }

        /// <summary>
        /// Resolves the current user and caches user, user-list, application and subscription
        /// lists. Each cache is paired with the engine's ConnectionCacheID at fetch time and is
        /// reused only while that ID is non-empty and unchanged.
        /// </summary>
        public class UserContext : BaseSubContext
        {
            private Daldevel.RemoteDesktopManager.Business.Models.UserListItem[] getApplicationsCache;

            private string getApplicationsCacheID;

            private Daldevel.RemoteDesktopManager.Business.Entities.UserEntity[] getUsersCache;

            private string getUsersCacheID;

            private IEnumerable<Daldevel.RemoteDesktopManager.Business.Models.UserListItem> getUsersListCache;

            private string getUsersListCacheID;

            private System.Guid[] getUsersWithSubscriptionCache;

            private string getUsersWithSubscriptionCacheID;

            /// <summary>
            /// Current user entity, cached after the first online load until replaced through the
            /// setter.
            /// </summary>
            private Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user = null;

            public UserContext(ContextSubDataSource context) : base(context)
            {
            }

            /// <summary>
            /// Offline, the stored offline user name wins when set. A not-ready data source gives
            /// an empty string. The three listed data source types supply their own UserName, and
            /// everything else asks security.
            /// </summary>
            public string CurrentLoggedUserName
            {
                get
                {
                    var dataSource = DataSource;

                    if (dataSource.IsOffline && !string.IsNullOrEmpty(dataSource.OfflineEngine.OfflineUserName))
                        return dataSource.OfflineEngine.OfflineUserName;

                    if (!dataSource.IsReady)
                        return string.Empty;

                    return dataSource switch
                    {
                        DaldevelOnlineDriveConnectionDataSource rddoDataSource => rddoDataSource.UserName,
                        HubConnectionDataSource rddsHubDataSource => rddsHubDataSource.UserName,
                        HubPersonalConnectionDataSource rddsHubDataSource => rddsHubDataSource.UserName,

                        _ => dataSource.Security.CurrentLoggedUserName
                    };
                }
            }

            /// <summary>
            /// Returns the cached entity first, even when offline. Offline without a cached user it
            /// returns the offline engine's user without caching it. A not-ready data source gives
            /// null. Otherwise the first online load is cached.
            /// </summary>
            public UserEntity UserEntity
            {
                get
                {
                    if (user != null)
                        return user;

                    var dataSource = DataSource;

                    if (dataSource.IsOffline)
                        return dataSource.OfflineEngine.User;

                    if (!dataSource.IsReady)
                        return null;

                    return user ?? (user = GetCurrentLoggedInUserNotCached());
                }
                set
                {
                    user = value;
                }
            }

            public Guid? UserID => UserEntity?.ID;

            /// <summary>
            /// Applies a template's type, custom security, user-vault flag, usage profile and
            /// default vaults to the entity. Null arguments do nothing.
            /// </summary>
            public void ApplyTemplate(UserEntity userEntity, UserInfoTemplate template)
            {
                if (userEntity == null || template == null)
                    return;

                // The template's custom security is cloned, so the changes below do not alter the
                // template.
                var customSecurity = template.CustomSecurity?.Clone() ?? new CustomSecurity();

                // A plain user gets add, edit, delete and move rights. An administrator only gets
                // the administrator flag. Any other type gets no extra rights.
                switch (template.UserType)
                {
                    case UserType.User:
                        userEntity.UserSecurity.CanAdd = true;
                        userEntity.UserSecurity.CanDelete = true;
                        userEntity.UserSecurity.CanEdit = true;
                        customSecurity.CanMove = true;
                        break;
                    case UserType.Administrator:
                        userEntity.UserSecurity.IsAdministrator = true;
                        break;
                }

                userEntity.UserSecurity.CustomSecurity = customSecurity.ToXml();

                userEntity.UserSecurity.HasUserVaultAccess = template.HasUserVaultAccess;
                userEntity.UserProfile.UsageProfile = template.UsageProfile;

                // A null vault list returns after everything else is written, so the entity's
                // vaults stay as they were.
                if (template.UserDefaultVaultIDs == null)
                    return;

                var repositories = Context.Repositories;
                var userRepositories = new List<RepositoryEntity>();

                // Only IDs found in Context.Repositories are added. Unknown IDs are dropped, and
                // an ID listed twice in the template is added twice.
                foreach (var defaultVaultID in template.UserDefaultVaultIDs)
                {
                    userRepositories.AddRange(repositories.Where(r => r.ID == defaultVaultID));
                }

                userEntity.UserSecurity.SaveRepositories(userRepositories.ToArray());
            }

            /// <summary>
            /// Picks licenses that are valid, not expired subscriptions, flagged auto-assigned, and
            /// either unlimited or with a free seat. For example, a 5-seat license with 5 active
            /// users is skipped. An expired license that is not a subscription still qualifies.
            /// </summary>
            public void AutoAssignLicensesToUser(UserEntity userEntity)
            {
                if (!Security.IsLicensesSupported)
                    return;

                var autoAssignedLicenses = (from l in Context.Licenses where l.IsValid && (!l.IsExpired || !l.IsSubscription) where l.IsAutoAssigned where l.IsUnlimited || l.Count > l.GetActiveUserCount() select new UserSerial(l.Serial)).ToArray();

                if (!ArrayUtils.IsNullOrEmpty(autoAssignedLicenses))
                    userEntity.UserSecurity.SaveSerials(autoAssignedLicenses, false);
            }

            public bool DeleteUser(UserEntity userEntity) => Security.DeleteUser(userEntity);

            /// <summary>
            /// For example, with Windows user "winuser" and vault user "vaultuser", the combined
            /// type gives "winuser (vaultuser)". Unknown types fall back to the Windows user name.
            /// </summary>
            public string FormatConnectionLogUser(ConnectionLogUserType userType)
            {
                return userType switch
                {
                    ConnectionLogUserType.WindowsUser => SecurityManager.CurrentWindowsUserName,
                    ConnectionLogUserType.VaultUser => this.CurrentLoggedUserName,
                    ConnectionLogUserType.WindowsUser_and_VaultUser => $"{SecurityManager.CurrentWindowsUserName} ({this.CurrentLoggedUserName})",
                    
                    _ => SecurityManager.CurrentWindowsUserName
                };
            }

            public List<string> GetAllUserNames()
            {
                return this.GetUsersList()
                    .Select(u => u.Name)
                    .ToList();
            }

            /// <summary>
            /// Without user support, or when neither the data source nor ConnectionManager is
            /// ready, it returns empty. Offline it returns the offline copy. Otherwise it fills the
            /// user, user-list and application caches together and writes all three to the offline
            /// store. A cached hit returns a shallow array copy.
            /// </summary>
            public UserEntity[] GetAllUsers(bool useCache = true)
            {
                var dataSource = this.DataSource;
                var engine = dataSource.Engine;
                var security = dataSource.Security;

                if (!security.IsUserSupported)
                    return Array.Empty<UserEntity>();

                if (!dataSource.IsReady && !ConnectionManager.IsReady)
                    return Array.Empty<UserEntity>();

                if (engine.IsOffline)
                    return GetOfflineUsers();

                // Bypassing the cache still refreshes all three caches and their IDs, so later
                // cached calls see this fetch.
                if (!useCache)
                {
                    var result = security.GetUsers();
                    var temp = result.Select(u => UserListItem.Create(u)).ToArray();
                    var apps = security.GetApplications();

                    getUsersCache = result;
                    getUsersListCache = temp;
                    getApplicationsCache = apps;
                    getUsersCacheID = engine.ConnectionCacheID;
                    getUsersListCacheID = engine.ConnectionCacheID;
                    getApplicationsCacheID = engine.ConnectionCacheID;

                    SetOfflineUsers(result);
                    SetOfflineUsersList(temp);
                    SetOfflineApplications(apps);

                    return result;
                }

                if (getUsersCache != null && !string.IsNullOrEmpty(engine.ConnectionCacheID) && getUsersCacheID == engine.ConnectionCacheID)
                    return (UserEntity[])getUsersCache.Clone();

                getUsersCache = security.GetUsers();
                getUsersListCache = getUsersCache?.Select(u => UserListItem.Create(u)).ToArray();
                getApplicationsCache = security.GetApplications();

                SetOfflineUsers(getUsersCache);
                SetOfflineUsersList(getUsersListCache);
                SetOfflineApplications(getApplicationsCache);

                // A null fetch returns empty and leaves the IDs unchanged. The null cache forces a
                // refetch next time anyway.
                if (getUsersCache == null)
                    return Array.Empty<UserEntity>();

                getUsersCacheID = engine.ConnectionCacheID;
                getUsersListCacheID = engine.ConnectionCacheID;
                getApplicationsCacheID = engine.ConnectionCacheID;

                return (UserEntity[])getUsersCache.Clone();
            }

            /// <summary>
            /// Same pattern as GetAllUsers, but for applications only, and without checking user
            /// support first.
            /// </summary>
            public UserListItem[] GetApplications(bool useCache = true)
            {
                var dataSource = this.DataSource;
                var engine = dataSource.Engine;
                var security = dataSource.Security;

                if (!dataSource.IsReady && !ConnectionManager.IsReady)
                    return Array.Empty<UserListItem>();

                if (engine.IsOffline)
                    return GetOfflineApplications();

                if (!useCache)
                {
                    var result = security.GetApplications();

                    getApplicationsCache = result;
                    SetOfflineApplications(result);
                    return result;
                }

                if (getApplicationsCache != null && !string.IsNullOrEmpty(engine.ConnectionCacheID) && getApplicationsCacheID == engine.ConnectionCacheID)
                    return (UserListItem[])getApplicationsCache.Clone();

                getApplicationsCache = security.GetApplications();
                SetOfflineApplications(getApplicationsCache);

                if (getApplicationsCache is null)
                    return Array.Empty<UserListItem>();

                getApplicationsCacheID = engine.ConnectionCacheID;

                return (UserListItem[])getApplicationsCache.Clone();
            }

            /// <summary>
            /// Offline or not ready, it returns the offline engine's user. Otherwise it loads the
            /// user from security and, for non-administrators on data sources with custom roles,
            /// merges in the role grants through InjectRoles.
            /// </summary>
            public UserEntity GetCurrentLoggedInUserNotCached()
            {
                if (DataSource.IsOffline)
                    return DataSource.OfflineEngine.User;

                if (!DataSource.IsReady)
                    return DataSource.OfflineEngine.User;

                var userEntity = DataSource.Security.GetUser();

                if (userEntity is null)
                    return null;

                if (userEntity.UserSecurity.IsAdministrator)
                    return userEntity;

                if (DataSource.Security.IsCustomRoleSupported)
                {
                    InjectRoles(userEntity, Context.Role.GetAllRoles());
                    return userEntity;
                }

                return userEntity;
            }

            /// <summary>
            /// For each user, builds a license-assignment row for the serial: whether the user
            /// holds it, and whether another of the user's serials resolves to a non-expired
            /// license of the same product.
            /// </summary>
            public LicenseAssignmentEntity[] GetLicenseUsers(string serial)
            {
                var allUsers = GetAllUsers() ?? Array.Empty<UserEntity>();
                var datasourceLicense = Context.Licenses?.FirstOrDefault(x => x.Serial.Equals(serial, StringComparison.OrdinalIgnoreCase));

                return allUsers.Select(u =>
                {
                    var userSerials = u.UserSecurity.GetSerials();

                    var otherLicenses = userSerials.Select(userial =>
                    {
                        try

                        {
                            if (string.Compare(serial, userial.Serial, StringComparison.OrdinalIgnoreCase) == 0)
                                return null;
                            else
                                return datasourceLicense?.License;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }).Where(l => l is not null && !l.IsExpired).ToList();

                    // A product value of 0, or no matching license, falls back to the running
                    // application's product.
                    var licenseProductName = datasourceLicense?.License?.ProductName ?? 0;

                    if (licenseProductName == 0)
                        licenseProductName = ApplicationManager.Descriptor.Product;

                    return new LicenseAssignmentEntity
                    {
                        Serial = serial,
                        UserId = u.UserSecurity.ID,
                        Name = u.UserSecurity.Name,
                        Description = u.UserAccount.FullName,
                        IsAdministrator = u.UserSecurity.IsAdministrator,
                        IsMember = userSerials.Any(x => x.Serial == serial),
                        HasActiveLicenseForSameProduct = otherLicenses.Any(l => l.ProductName == licenseProductName),
                        LinkedUserId = u.UserSecurity.LinkedAccountID,
                        IsPrimaryLinkedAccountID = u.UserSecurity.IsPrimaryLinkedAccountID,
                        SmallImage = u.SmallImage
                    };
                }).ToArray();
            }

            /// <summary>
            /// Searches the cached user list, returning null when no ID matches.
            /// </summary>
            public UserListItem GetUser(Guid userID) => GetUsersList().FirstOrDefault(x => x.ID == userID);

            /// <summary>
            /// Any match count other than exactly one is logged and returns null.
            /// </summary>
            public Guid? GetUserInfoIDByUserName(string username)
            {
                var vals = GetUsersList().Where(u => u.Name == username).ToArray();

                if (vals.Length == 1)
                    return vals.First().ID;

                LogManager.LogSilentError("Got multiple users when there should have only been one", true);

                return null;
            }

            public string GetUserName(string userID)
            {
                if (string.IsNullOrEmpty(userID))
                    return string.Empty;

                return GetUserName(userID.ToGuid());
            }

            /// <summary>
            /// Prefers the full name, falling back to the login name. Unknown or null IDs give an
            /// empty string.
            /// </summary>
            public string GetUserName(Guid? userID)
            {
                if (userID == null)
                    return string.Empty;

                var user = GetUsersList().FirstOrDefault(x => x.ID == userID);

                if (user is null)
                    return string.Empty;

                return string.IsNullOrEmpty(user.FullName) ? user.Name : user.FullName;
            }

            public string GetUserNameByUserInfoID(Guid userID) => GetUsersList().FirstOrDefault(u => u.ID == userID)?.Name;

            /// <summary>
            /// Unresolved IDs or names are dropped, so the result can be shorter than the input.
            /// </summary>
            public string[] GetUserNames(string[] userIDs) => ResolveUsers(userIDs).Where(x => !string.IsNullOrEmpty(x.Item2)).Select(x => x.Item2).ToArray();

            /// <summary>
            /// Offline it returns an empty list. Items are ordered by the GUID key, not by name.
            /// </summary>
            public List<KeyTextPair<Guid>> GetUserNamesForComboBox(Func<UserListItem, bool> predicate = null)
            {
                if (OfflineManager.IsOffline)
                    return new List<KeyTextPair<Guid>>();

                var users = GetUsersList();

                if (predicate != null)
                    users = users.Where(predicate);

                return users.Select(u => new KeyTextPair<Guid>(u.ID, u.Name)).OrderBy(kv => kv.Key).ToList();
            }

            /// <summary>
            /// Without user support or readiness it returns empty. Offline it returns the offline
            /// copy. The uncached path may return null when security returns null, while the cached
            /// path turns null into an empty array.
            /// </summary>
            public IEnumerable<UserListItem> GetUsersList(bool useCache = true)
            {
                var dataSource = this.DataSource;
                var engine = dataSource.Engine;
                var security = dataSource.Security;

                if (!security.IsUserSupported || !dataSource.IsReady)
                    return Array.Empty<UserListItem>();

                if (engine.IsOffline)
                    return GetOfflineUsersList();

                if (!useCache)
                {
                    var result = dataSource.Security.GetUsersList()?.ToArray();

                    getUsersListCache = result;
                    getUsersListCacheID = engine.ConnectionCacheID;
                    SetOfflineUsersList(result);
                    return result;
                }

                if (getUsersListCache != null && !string.IsNullOrEmpty(engine.ConnectionCacheID) && getUsersListCacheID == engine.ConnectionCacheID)
                    return getUsersListCache;

                getUsersListCache = security.GetUsersList()?.ToArray();
                SetOfflineUsersList(getUsersListCache);

                if (getUsersListCache == null)
                    return Array.Empty<UserListItem>();

                getUsersListCacheID = engine.ConnectionCacheID;

                return getUsersListCache;
            }

            /// <summary>
            /// Not stored offline. When not ready it returns empty instead of an offline copy.
            /// Cached hits return a copy.
            /// </summary>
            public Guid[] GetUsersWithSubscription(bool useCache = true)
            {
                var dataSource = this.DataSource;
                var security = dataSource.Security;

                if (!security.IsUserSupported || !dataSource.IsReady)
                    return Array.Empty<Guid>();

                if (!useCache)
                {
                    return security.GetUsersWithSubscription();
                }

                if (getUsersWithSubscriptionCache != null && !string.IsNullOrEmpty(dataSource.Engine.ConnectionCacheID) && getUsersWithSubscriptionCacheID == dataSource.Engine.ConnectionCacheID)
                    return (Guid[])getUsersWithSubscriptionCache.Clone();

                getUsersWithSubscriptionCache = security.GetUsersWithSubscription();

                if (getUsersWithSubscriptionCache == null)
                    return Array.Empty<Guid>();

                getUsersWithSubscriptionCacheID = dataSource.Engine.ConnectionCacheID;

                return (Guid[])getUsersWithSubscriptionCache.Clone();
            }

            /// <summary>
            /// Clearing an ID is enough to force a refetch, because each cache is reused only while
            /// its ID equals a non-empty ConnectionCacheID. That is why the subscription array
            /// itself can stay.
            /// </summary>
            public void ResetCache()
            {
                getUsersCache = null;
                getUsersCacheID = null;
                getUsersWithSubscriptionCacheID = null;
                getUsersListCache = null;
                getUsersListCacheID = null;
                getApplicationsCache = null;
                getApplicationsCacheID = null;
            }

            /// <summary>
            /// Each input yields an (ID, name) pair. A non-GUID is treated as a name, giving (found
            /// ID or null, input). A GUID gives (input, application full name or null). For
            /// example, "App" with no match becomes (null, "App").
            /// </summary>
            public (string, string)[] ResolveApplications(string[] userNameOrIds)
            {
                if (ArrayUtils.IsNullOrEmpty(userNameOrIds))
                    return Array.Empty<(string, string)>();

                var applications = this.GetApplications();

                Daldevel.RemoteDesktopManager.Business.Models.UserListItem getApplicationById(string id) => applications.FirstOrDefault(x =>x.ID.ToString() == id);
                Daldevel.RemoteDesktopManager.Business.Models.UserListItem getApplicationByName(string name) => applications.FirstOrDefault(x =>x.Name == name);

                if (applications != null)
                {
                    return userNameOrIds.Select(nameOrId =>
                    {
                        if (!nameOrId.IsGuid())
                            return (getApplicationByName(nameOrId)?.ID.ToString(), nameOrId);
                        else
                            return (nameOrId, getApplicationById(nameOrId)?.FullName);
                    }).ToArray();
                }

                return Array.Empty<(string, string)>();
            }

            /// <summary>
            /// Resolves each input as a user, and with includeApplications also as an application.
            /// The user pairs come first, followed by one application pair per input. For example,
            /// ["alice"] gives [("aliceId","alice"), (null,"alice")] when no application is named
            /// "alice".
            /// </summary>
            public (string, string)[] ResolveUsers(string[] userNameOrIds, bool includeApplications = true)
            {
                if (ArrayUtils.IsNullOrEmpty(userNameOrIds))
                    return Array.Empty<(string, string)>();

                var users = GetAllUsers();

                Daldevel.RemoteDesktopManager.Business.Entities.UserEntity getUserById(string id) => users.FirstOrDefault(x => x.ID.ToString() == id);
                Daldevel.RemoteDesktopManager.Business.Entities.UserEntity getUserByName(string name) => users.FirstOrDefault(x =>x.UserSecurity.Name == name);

                if (includeApplications)
                {
                    var applications = GetApplications();

                    Daldevel.RemoteDesktopManager.Business.Models.UserListItem getApplicationById(string id) => applications.FirstOrDefault(x =>x.ID.ToString() == id);
                    Daldevel.RemoteDesktopManager.Business.Models.UserListItem getApplicationByName(string name) => applications.FirstOrDefault(x =>x.Name == name);

                    if (applications != null)
                    {
                        return userNameOrIds.Select(nameOrId =>
                        {
                            if (!nameOrId.IsGuid())
                                return (getUserByName(nameOrId)?.UserSecurity.ID.ToString(), nameOrId);
                            else
                                return (nameOrId, getUserById(nameOrId)?.UserSecurity.Name);
                        }).Concat(userNameOrIds.Select(nameOrId =>
                        {
                            if (!nameOrId.IsGuid())
                                return (getApplicationByName(nameOrId)?.ID.ToString(), nameOrId);
                            else
                                return (nameOrId, getApplicationById(nameOrId)?.FullName);
                        })).ToArray();
                    }
                }

                return userNameOrIds.Select(nameOrId =>
                {
                    if (!nameOrId.IsGuid())
                        return (getUserByName(nameOrId)?.UserSecurity.ID.ToString(), nameOrId);
                    else
                        return (nameOrId, getUserById(nameOrId)?.UserSecurity.Name);
                }).ToArray();
            }

            public SaveDataRowResult SaveUser(UserEntity userEntity, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, SaveUserElement saveElement) => Security.SaveUser(userEntity, editMode, password, customData, saveElement);

            /// <summary>
            /// Determine if the user has access to a part of the datasource.
            /// </summary>
            /// <param name="hasAccessMode">What needs to be checked.</param>
            /// <returns>True if the user has access</returns>
            public bool UserHasAccess(UserHasAccessMode hasAccessMode = UserHasAccessMode.RDM)
            {
                // No loaded user, or no security block, grants access.
                var userEntity = UserEntity;

                if (userEntity?.UserSecurity == null)
                    return true;

                if (DataSource.SupportUserTimeBasedAccess)
                {
                    if (!SecurityManager.VerifyUserTimeBasedAccess(userEntity))
                    {
                        return false;
                    }
                }

                // Reached only when the time-based check passed or is not supported, so the timer
                // starts each time access is evaluated past that point.
                SecurityManager.TimeBasedAccessTimer.Start();

                switch (hasAccessMode)
                {
                    case UserHasAccessMode.RDM:
                        // Outside PowerShell only HasAccessRDM counts. Inside PowerShell,
                        // scripting access alone is also enough.
                        return userEntity.UserSecurity.HasAccessRDM || (PowerShellManager.IsPowerShell &&
                                                                        userEntity.UserSecurity.HasAccessScripting);
                    case UserHasAccessMode.Web:
                        return userEntity.UserSecurity.HasAccessWeb;
                    case UserHasAccessMode.WebLogin:
                        return userEntity.UserSecurity.HasAccessWebLogin;

                    case UserHasAccessMode.Launcher:
                        return userEntity.UserSecurity.HasAccessLauncher;
                    default:
                        return true;
                }
            }

            /// <summary>
            /// Empty name or ID returns false. It fetches a fresh list, bypassing the cache, and
            /// compares names ignoring case in the current culture while skipping the user being
            /// edited. existingID must parse as a GUID.
            /// </summary>
            public bool UserInfoDuplicateExists(string name, string existingID)
            {
                if (string.IsNullOrEmpty(name))
                    return false;

                if (string.IsNullOrEmpty(existingID))
                    return false;

                var userInfos = GetUsersList(false);

                if (userInfos == null)
                    return false;

                return userInfos.Any(d => d.ID != new Guid(existingID) && string.Equals(d.Name, name, StringComparison.CurrentCultureIgnoreCase));
            }

            /// <summary>
            /// Loop trough all roles and inject what we got in userEntity.
            /// </summary>
            /// <param name="userEntity">The user to modify.</param>
            /// <param name="roles">The roles to apply to the user.</param>
            internal void InjectRoles(UserEntity userEntity, RoleEntity[] roles)
            {
                // A null security block gives true through `?? true`, so such users are skipped
                // just like administrators.
                if (userEntity.UserSecurity?.IsAdministrator ?? true)
                    return;

                if (ArrayUtils.IsNullOrEmpty(roles))
                    return;

                var customSecurity = userEntity.UserSecurity.GetCustomSecurityObject();

                // First we have to convert all roles GUID to upper case because the ignore case adds a performance overhead. We get 1926ms with ignore
                // case and only 55ms for the ToUpper solution.

                string[] userRoles = (userEntity.Roles ?? customSecurity.CustomRoles ?? Array.Empty<string>())
                    .Select(t => t?.ToUpperInvariant()).ToArray();

                // The user's own vaults come first, so when a role adds the same vault ID,
                // DistinctBy at the end keeps the user's entry.
                Repository[] userAccessRepositories = userEntity.UserSecurity.GetRepositories();
                var userAccessRepositoriesList = userAccessRepositories?.ToList();

                if (userAccessRepositoriesList == null)
                    return;

                foreach (var role in roles)
                {
                    if (role?.UserSecurity != null)
                    {
                        // A role matches when the user's upper-cased role list holds either its
                        // upper-cased ID or its upper-cased, domain-trimmed name.
                        var name = role.UserSecurity.Name.ToUpperInvariant();
                        name = DomainManager.TrimDomain(name);

                        if (userRoles.Exists(role.UserSecurity.ID.ToString().ToUpperInvariant()) || userRoles.Exists(name))
                        {
                            // We only care about the role properties if the role is NOT disabled.
                            if (role.UserSecurity.IsEnabled)
                            {
                                // An administrator role turns the user into an administrator with
                                // every right and access flag, not only add, edit and delete.
                                if (role.UserSecurity.IsAdministrator)
                                {
                                    userEntity.UserSecurity.IsAdministrator = true;
                                    userEntity.UserSecurity.CanDelete = true;
                                    userEntity.UserSecurity.CanEdit = true;
                                    userEntity.UserSecurity.CanAdd = true;
                                    userEntity.UserSecurity.HasAccessRDM = true;
                                    userEntity.UserSecurity.HasAccessWeb = true;
                                    userEntity.UserSecurity.HasAccessWebLogin = true;
                                    userEntity.UserSecurity.HasAccessLauncher = true;

                                    customSecurity.SetAsAdministrator();
                                } else
                                {
                                    // Rights are OR-ed, so a right granted by any enabled matching
                                    // role stays granted.
                                    userEntity.UserSecurity.CanAdd |= role.UserSecurity.CanAdd;
                                    userEntity.UserSecurity.CanEdit |= role.UserSecurity.CanEdit;
                                    userEntity.UserSecurity.CanDelete |= role.UserSecurity.CanDelete;
                                }

                                // For custom security, we need to allow security overwrite of the parent role.
                                // at the lowest offline mode
                                var securityOfflineMode = role.UserSecurity.GetCustomSecurityObject().OfflineMode;

                                // Keeps the largest OfflineMode value found. For example, user 1
                                // and role 2 give 2, and a later role with 1 leaves it at 2.
                                if (securityOfflineMode > customSecurity.OfflineMode)
                                    customSecurity.OfflineMode = securityOfflineMode;

                                userAccessRepositoriesList.AddRange(role.UserSecurity.GetRepositories());
                            }
                        }
                    }
                }
                // The merged custom security and deduplicated vault list are written back onto the
                // entity, which is the only output of this method.
                userEntity.UserSecurity.CustomSecurity = customSecurity.ToXml();
                userEntity.UserSecurity.SaveRepositories(userAccessRepositoriesList.DistinctBy(r=> r.ID).ToArray());
            }

            /// <summary>
            /// On data sources with database account settings and a hub security layer, only the
            /// user settings are replaced, on the existing Context.CustomSecurity. Otherwise the
            /// user's custom-security XML, when present, replaces Context.CustomSecurity entirely.
            /// </summary>
            internal void LoadCustomSecurityFromUser(SecuritySubDataSource securitySubDataSource, UserEntity userEntity)
            {
                if (securitySubDataSource.Parent.SupportDatabaseAccountSettings)
                {
                    if (securitySubDataSource is HubSecuritySubDataSource hb)
                    {
                        this.Context.CustomSecurity.UserSettings = hb.GetCurrentUserDataSourceSettings();
                        return;
                    }
                }

                var customSecurity = userEntity?.UserSecurity?.CustomSecurity;

                if (string.IsNullOrWhiteSpace(customSecurity))
                    return;

                this.Context.CustomSecurity = SerializationManager.LoadObjectFromString<CustomSecurity>(customSecurity);
            }

            /// <summary>
            /// Returns empty when offline use at Limited level is not allowed. Otherwise it returns
            /// a shallow array copy by default.
            /// </summary>
            private UserListItem[] GetOfflineApplications(bool clone = true)
            {
                if (!DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    return Array.Empty<UserListItem>();

                var result = DataSource.Engine.OfflineEngine.Applications;

                return !clone ? result : (UserListItem[])result.Clone();
            }

            private UserEntity[] GetOfflineUsers(bool clone = true)
            {
                if (!DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    return Array.Empty<UserEntity>();

                var result = DataSource.Engine.OfflineEngine.Users;

                return !clone ? result : (UserEntity[])result.Clone();
            }

            private UserListItem[] GetOfflineUsersList(bool clone = true)
            {
                if (!DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    return Array.Empty<UserListItem>();

                var result = DataSource.Engine.OfflineEngine.UsersList;

                return !clone ? result : (UserListItem[])result.Clone();
            }

            /// <summary>
            /// Silently skips the write when offline use at Limited level is not allowed. The same
            /// applies to the two setters below.
            /// </summary>
            private void SetOfflineApplications(UserListItem[] applications)
            {
                if (DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    DataSource.Engine.OfflineEngine.Applications = applications;
            }

            private void SetOfflineUsers(UserEntity[] users)
            {
                if (DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    DataSource.Engine.OfflineEngine.Users = users;
            }

            private void SetOfflineUsersList(IEnumerable<UserListItem> usersList)
            {
                if (DataSource.AllowOffline(null, OfflineMode.Limited, true))
                    DataSource.Engine.OfflineEngine.UsersList = usersList?.ToArray();
            }
        }

        /// <summary>
        /// Caches full role records and lighter role summaries, converts role, user and application
        /// lists between stored and display forms, and checks role membership.
        /// </summary>
        public class RoleContext : BaseSubContext
        {
            private string[] currentRoles;

            private RoleEntity[] getRolesCache;

            private string getRolesCacheID;
            private RoleEntity[] getRolesSummariesCache;

            /// <summary>
            /// rolesCacheStopWatch lets full roles be reused for 500 ms when the engine has no
            /// cache ID. recentCacheTimer lets summaries be reused for 5 seconds when
            /// useRecentCache is set.
            /// </summary>
            private readonly Stopwatch recentCacheTimer = new Stopwatch();
            private readonly Stopwatch rolesCacheStopWatch = new Stopwatch();
            /// <summary>
            /// Prevents a cache filled for one data source from being returned for another.
            /// </summary>
            private Guid cachedDataSourceID = Guid.Empty;

            public RoleContext(ContextSubDataSource context) : base(context)
            {
            }

            public string[] CurrentRoles
            {
                get
                {
                    return currentRoles ?? Array.Empty<string>();
                }

                set
                {
                    currentRoles = value ?? Array.Empty<string>();
                }
            }

            public bool DeleteRole(RoleEntity role) => Security?.DeleteRole(role) is true ? true : false;

            /// <summary>
            /// existingID must parse as a GUID. Names match ignoring case, and the role being
            /// edited is skipped.
            /// </summary>
            public bool DuplicateExists(string name, string existingID)
            {
                return GetAllRoles().Any(d => d.UserSecurity.ID != new Guid(existingID) && d.UserSecurity.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// An empty list gives a prompt text that depends on role support. Otherwise it gives
            /// the display names joined with ", ".
            /// </summary>
            public string FormatRoles(string[] roles)
            {
                if (ArrayUtils.IsNullOrEmpty(roles))
                {
                    if (!DataSource.Security.IsRoleSupported)
                        return MsgResources.SelectUsers;

                    return MsgResources.SelectRolesOrUsers;
                }

                return StringUtils.Concat(FormatRolesForUI(roles), ", ");
            }

            /// <summary>
            /// Stores names, not IDs, tagged by kind. For example, role "Admins" stays "Admins",
            /// user "jdoe" becomes "jdoe|u" and application "App" becomes "App|a". Duplicates are
            /// removed after tagging.
            /// </summary>
            public string[] FormatRolesForStorage(string[] roles)
            {
                return FormatRolesAsArray(roles).Select(x => x.Name + (x.IsApplication ? ApplicationSuffix : x.IsRole ? string.Empty : UserSuffix)).Distinct().ToArray();
            }

            public string[] FormatRolesForUI(string[] roles)
            {
                return FormatRolesAsArray(roles).Select(x => x.Name).Distinct().ToArray();
            }

            public string[] GetAllRoleNames() => this.GetAllRoles().Select(r => r.UserSecurity.Name).ToArray();

            /// <summary>
            /// Offline it returns the offline roles, and without security support an empty array.
            /// Full roles and summaries are cached separately but share getRolesCacheID and
            /// cachedDataSourceID, which are set after either fetch. Full roles are also written to
            /// the offline store, while summaries are not.
            /// </summary>
            public RoleEntity[] GetAllRoles(bool getAllRoleInformation = true, bool useRecentCache = false)
            {
                var dataSource = this.DataSource;
                var engine = dataSource.Engine;

                if (dataSource.IsOffline)
                    return GetOfflineRoles(engine);

                if (!Security.IsSupported)
                    return Array.Empty<RoleEntity>();

                RoleEntity[] result;

                if (getAllRoleInformation)
                {
                    if (getRolesCache != null && cachedDataSourceID == dataSource.ID)
                    {
                        // Reused either when there is no cache ID and the last fetch is under 500
                        // ms old, or when the cache ID is unchanged. For example, with an empty ID
                        // a second call 200 ms later reuses the cache, and one at 600 ms
                        // refetches.
                        if ((string.IsNullOrEmpty(engine.ConnectionCacheID) && rolesCacheStopWatch.IsRunning && rolesCacheStopWatch.ElapsedMilliseconds < 500)
                            || (!string.IsNullOrEmpty(engine.ConnectionCacheID) && getRolesCacheID == engine.ConnectionCacheID))
                            return (RoleEntity[])getRolesCache.Clone();
                    }

                    getRolesCache = Security.GetRoles();
                    rolesCacheStopWatch.Restart();
                    SetOfflineRoles(engine, getRolesCache);

                    if (getRolesCache == null)
                        return Array.Empty<RoleEntity>();

                    result = (RoleEntity[])getRolesCache.Clone();
                }
                else
                {
                    if (getRolesSummariesCache != null && cachedDataSourceID == dataSource.ID)
                    {
                        if (!string.IsNullOrEmpty(engine.ConnectionCacheID) && getRolesCacheID == engine.ConnectionCacheID)
                        {
                            return (RoleEntity[])getRolesSummariesCache.Clone();
                        }

                        // With useRecentCache, summaries under 5 seconds old are reused. An
                        // expired or stopped timer restarts before the fetch, so the 5 seconds
                        // count from this refetch.
                        if (useRecentCache)
                        {
                            if (recentCacheTimer.IsRunning && recentCacheTimer.Elapsed < TimeSpan.FromSeconds(5))
                            {
                                return (RoleEntity[])getRolesSummariesCache.Clone();
                            }

                            recentCacheTimer.Restart();
                        }
                    }

                    getRolesSummariesCache = Security.GetRolesSummaries();

                    if (getRolesSummariesCache == null)
                        return Array.Empty<RoleEntity>();

                    result = (RoleEntity[])getRolesSummariesCache.Clone();
                }

                getRolesCacheID = engine.ConnectionCacheID;
                cachedDataSourceID = dataSource.ID;

                return result;
            }

            /// <summary>
            /// An empty ID gives null. A non-empty ID must parse as a GUID, since FindRoleByID
            /// constructs one.
            /// </summary>
            public RoleEntity GetRole(string roleID, bool getAllRoleInformation = true, bool useRecentCache = false)
            {
                if (string.IsNullOrEmpty(roleID))
                    return null;

                var roles = GetAllRoles(getAllRoleInformation, useRecentCache);

                return FindRoleByID(roleID, roles);
            }

            public string GetRoleName(string roleID)
            {
                if (string.IsNullOrEmpty(roleID))
                    return string.Empty;

                var roles = GetAllRoles();
                var role = FindRoleByID(roleID, roles);

                return role?.UserSecurity.Name;
            }

            public string[] GetRoleNames(string[] roleIDs) => ResolveRoles(roleIDs).Where(x => !string.IsNullOrEmpty(x.Item2))
                    .Select(x => x.Item2).ToArray();

            /// <summary>
            /// Reset internal data caches.
            /// </summary>
            public void ResetCache()
            {
                getRolesCache = null;
                getRolesCacheID = null;
                getRolesSummariesCache = null;
            }

            /// <summary>
            /// Uses role summaries with the 5-second recent cache. IDs match ignoring case, while
            /// names must match exactly. The pairs have the same shape as ResolveUsers.
            /// </summary>
            public (string, string)[] ResolveRoles(string[] roleNameOrIds)
            {
                if (ArrayUtils.IsNullOrEmpty(roleNameOrIds))
                    return Array.Empty<(string, string)>();

                var roles = GetAllRoles(false, true);

                Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity getRoleById(string id) => roles.FirstOrDefault(x => string.Equals(x.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));

                Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity getRoleByName(string name) => roles.FirstOrDefault(x => x.UserSecurity.Name == name);

                return roleNameOrIds.Select(nameOrId =>
                {
                    if (!nameOrId.IsGuid())
                        return (getRoleByName(nameOrId)?.UserSecurity.ID.ToString(), nameOrId);
                    else
                        return (nameOrId, getRoleById(nameOrId)?.UserSecurity.Name);
                }).ToArray();
            }

            /// <summary>
            /// Matches by name only, ignoring case in the current culture, so a renamed copy with a
            /// new ID still counts as existing.
            /// </summary>
            public bool RoleExists(RoleEntity role)
            {
                if (role is null)
                    return false;

                return GetAllRoles()
                    .Any(r => r.UserSecurity.Name.Equals(role.UserSecurity.Name, StringComparison.CurrentCultureIgnoreCase));
            }

            public SaveDataRowResult SaveRole(RoleEntity role, SaveRoleElement saveElement)
            {
                if (Security is null)
                    return SaveDataRowResult.InvalidSecuritySubDataSource;

                return Security.SaveRole(role, saveElement);
            }

            /// <summary>
            /// Returns true when an entry, stripped of "|u", equals the user name ignoring case, or
            /// equals the user ID, or is among the current roles. With useRoleIDs, the
            /// custom-security roles also count. For example, "jdoe|u" with userName "JDOE"
            /// matches.
            /// </summary>
            public bool UserHasRole(string[] roles, string userInfoID, string userName, bool useRoleIDs = false)
            {
                foreach (var role in roles)
                {
                    // Role might be a pure string depending on how we updated custom security. If the string is stored like
                    // user1Id|u then we need to split it otherwise we get only the id.
                    if (string.Compare(role.Split(new[] { UserSuffix }, StringSplitOptions.None)[0], userName, StringComparison.OrdinalIgnoreCase) == 0)
                        return true;

                    if (useRoleIDs)
                    {
                        if (role == userInfoID || Context.CustomSecurity.CustomRoles.Contains(role))
                            return true;
                    }

                    if (role == userInfoID || CurrentRoles.Contains(role))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// new Guid throws on a non-GUID string, so callers pass only GUIDs or empty values,
            /// which they filter first.
            /// </summary>
            private static RoleEntity FindRoleByID(string customRoleId, RoleEntity[] roles)
            {
                var id = new Guid(customRoleId);
                return roles.FirstOrDefault(r => r.UserSecurity.ID == id);
            }

            /// <summary>
            /// Splits a mixed list into roles, users and applications. GUIDs and entries without
            /// "|u" are tried as roles. GUIDs and "|u" entries are tried as users, and GUIDs and
            /// "|a" entries as applications, both skipping anything already resolved as a role.
            /// Unresolved entries are dropped. The result lists roles, then users, then
            /// applications, each sorted by name.
            /// </summary>
            private RoleFormatResult[] FormatRolesAsArray(string[] roles)
            {
                var roleids = roles.Where(IsPotientialRole)
                    .Distinct()
                    .ToArray();

                var getRoles = ResolveRoles(roleids).Where(x => !string.IsNullOrEmpty(x.Item1) && !string.IsNullOrEmpty(x.Item2));

                var rolenames = getRoles
                    .Select(RoleFormatResult.CreateRole)
                    .OrderBy(x => x.Name).ToArray();

                var usersToResolve = roles.Where(IsPotientialUser)
                    .Select(RemoveUserSuffix)
                    .Where(x => rolenames.Any(r => r.ID == x || r.Name == x) == false)
                    .ToArray();

                var users = Context.User.ResolveUsers(usersToResolve, false);

                var usernames = users.Where(x => !string.IsNullOrEmpty(x.Item1) && !string.IsNullOrEmpty(x.Item2)).Select(RoleFormatResult.CreateUser).OrderBy(x => x.Name).ToArray();

                var applicationsToResolve = roles.Where(IsPotientiaApplication)
                    .Where(x => rolenames.Any(r => r.ID == x || r.Name == x) == false)
                    .ToArray();

                var application = Context.User.ResolveApplications(applicationsToResolve);

                var applications = application.Where(x => !string.IsNullOrEmpty(x.Item1) && !string.IsNullOrEmpty(x.Item2)).Select(RoleFormatResult.CreateApplication).OrderBy(x => x.Name).ToArray();

                // An entry ending in "|a" also passes this test, so application entries are tried
                // as roles first.
                bool IsPotientialRole(string value) => value.IsGuid() || !value.EndsWith(UserSuffix, StringComparison.Ordinal);

                bool IsPotientialUser(string value) => value.IsGuid() || value.EndsWith(UserSuffix, StringComparison.Ordinal);

                bool IsPotientiaApplication(string value) => value.IsGuid() || value.EndsWith(ApplicationSuffix, StringComparison.Ordinal);

                string RemoveUserSuffix(string value)
                {
                    return value.Split(new[] { UserSuffix }, StringSplitOptions.None)[0];
                }

                return rolenames.Concat(usernames).Concat(applications).ToArray();
            }

            /// <summary>
            /// A null engine, or offline use not allowed at Limited level, gives empty. Otherwise
            /// it returns a shallow copy by default.
            /// </summary>
            private static RoleEntity[] GetOfflineRoles(ConnectionEngine engine, bool clone = true)
            {
                if (engine is null)
                    return Array.Empty<RoleEntity>();

                if (!engine.DataSource.AllowOffline(engine, OfflineMode.Limited, false))
                    return Array.Empty<RoleEntity>();

                if (clone)
                    return (RoleEntity[])engine.OfflineEngine.Roles.Clone();

                return engine.OfflineEngine.Roles;
            }

            private static void SetOfflineRoles(ConnectionEngine engine, RoleEntity[] roles)
            {
                if (engine.DataSource.AllowOffline(engine, OfflineMode.Limited, false))
                    engine.OfflineEngine.Roles = roles;
            }

            /// <summary>
            /// One resolved entry with its kind. FormatRolesForStorage reads IsApplication and
            /// IsRole to choose the suffix.
            /// </summary>
            internal class RoleFormatResult
            {
                public string ID
                {
                    get;
                    set;
                }

                public bool IsApplication
                {
                    get;
                    set;
                }

                public bool IsRole
                {
                    get;
                    set;
                }

                public string Name
                {
                    get;
                    set;
                }

                public static RoleFormatResult CreateRole((string, string) value) => new()
                {
                    ID = value.Item1,
                    Name = value.Item2,
                    IsRole = true,
                    IsApplication = false
                };

                public static RoleFormatResult CreateUser((string, string) value) => new()
                {
                    ID = value.Item1,
                    Name = value.Item2,
                    IsRole = false,
                    IsApplication = false
                };

                /// <summary>
                /// Strips "|a" from the name, so display and storage start from the bare
                /// application name.
                /// </summary>
                public static RoleFormatResult CreateApplication((string, string) value) => new()
                {
                    ID = value.Item1,
                    Name = value.Item2.Replace(ApplicationSuffix, string.Empty),
                    IsRole = false,
                    IsApplication = true
                };
            }
        }

        /// <summary>
        /// Gives each nested context shorthand access to the owning context, its parent data source
        /// and that source's security layer.
        /// </summary>
        public class BaseSubContext
        {
            public BaseSubContext(ContextSubDataSource context)
            {
                Context = context;
            }

            protected ContextSubDataSource Context { get; init; }

            /// <summary>
            /// Read through Context on every access, so it follows any change to the owning
            /// context's Parent.
            /// </summary>
            protected BaseConnectionDataSource DataSource => this.Context.Parent;

            protected SecuritySubDataSource Security => this.DataSource.Security;
        }
    }
}
