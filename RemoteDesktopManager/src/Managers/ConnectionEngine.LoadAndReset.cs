/*
 * Keeps the connection engine's filtered views of its loaded connections, its capability flags and
 * its security and reset state. Most list properties filter InternalConnectionList.List and, if
 * anything throws, log at debug level and return an empty array. The Support* flags all start from
 * SupportSecurity, which needs a data source that is not offline and supports security.
 * LoadSecurity fills the shared Context with the logged user's roles and rights, or hands the work
 * to the parent data source's engine. Reset and ClearGlobalCaches empty the lists and caches, and
 * for a non-global engine the global caches are cleared on the global vault's engine instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
    {
        /// <summary>
        /// Keeps non-shared connections whose connection type and document type are both Template;
        /// a connection with only one of the two set to Template is left out.
        /// </summary>
        public Connection[] Phonebooks
        {
            get
            {
                // ToArray runs inside the try, so an exception raised lazily by the Where
                // predicate while it enumerates is also caught, and the caller gets an empty array
                // rather than a partial one.
                try
                {
                    return InternalConnectionList.List
                    .Where(connection => connection.SharedTemplate == false && (connection.ConnectionType == ConnectionType.Template &&
                        connection.Document.DocumentType == DocumentConnectionType.Template)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Reads the counter without a lock; IncrementQueueCount and DecrementQueueCount change it
        /// through Interlocked.
        /// </summary>
        public int QueueCount => queueCount;

        public Connection[] QuickScriptSupportedOnly
        {
            get
            {
                try
                {
                    // The predicate is passed as a method group, so every connection in the list
                    // goes to SessionToolTypeManager.IsQuickScriptSupported unchanged.
                    return InternalConnectionList.List.Where(SessionToolTypeManager.IsQuickScriptSupported).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public RepositoryEntity Repository { get; private set; }

        public string RepositoryID { get; init; }

        public Connection[] ScriptDashboardItems
        {
            get
            {
                try
                {
                    // Shared templates are excluded before the dashboard check is made.
                    var connections = InternalConnectionList.List.Where(c => c.SharedTemplate == false && SessionToolManager.IsScriptDashboardItems(c)).ToArray();
                    return connections;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public SecurityProviderEngine SecurityProvider { get; private set; }

        public Connection[] Sessions
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(c => ConnectionDefinitionManager.IsSessionType(c)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] SessionTools
        {
            get
            {
                try
                {
                    // The property pattern matches only a non-null Tool connection that is not a
                    // shared template; a null entry in the list simply fails the pattern.
                    return InternalConnectionList.List.Where(connection => connection is { ConnectionType: ConnectionType.Tool, SharedTemplate: false }).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] SSHKeys
        {
            get
            {
                try
                {
                    // Filters ConnectionWithSubConnections instead of InternalConnectionList.List,
                    // keeping non-shared credential entries whose credential type is SSHKey.
                    return ConnectionWithSubConnections.Where(connection => 
                        connection.SharedTemplate == false && 
                        connection.ConnectionType == ConnectionType.CredentialEntry && 
                        connection.Credentials.CredentialType == CredentialResolverConnectionType.SSHKey).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public ConnectionEngineStats Stats
        {
            get
            {
                // The stats object is created once per engine and its counts are recomputed on
                // every read, so callers share one instance that later reads update.
                stats ??= new(this);
                stats.SetCounts();
                return stats;
            }
        }

        public bool SupportBusinessUnits
        {
            get
            {
                // Security support is checked first; business units also need the data source to
                // be ready or offline and its security layer to support them.
                if (SupportSecurity == false)
                {
                    return false;
                }

                var dataSource = DataSource;
                return dataSource.IsReadyOrOffline && dataSource.Security.IsBusinessUnitSupported;
            }
        }

        public bool SupportDataSourceSettings
        {
            get
            {
                if (SupportSecurity == false)
                {
                    return false;
                }

                var dataSource = DataSource;
                return dataSource is { IsDataSourceSettingsSupported: true };
            }
        }

        public bool SupportRepository
        {
            get
            {
                if (SupportSecurity == false)
                {
                    return false;
                }
                var dataSource = DataSource;
                // Besides security support, the data source must be ready or offline and its
                // security layer must support repositories.
                return dataSource is { IsReadyOrOffline: true, Security.IsRepositorySupported: true };
            }
        }

        public bool SupportSecurity
        {
            get
            {
                var dataSource = DataSource;
                // This is the base gate for the other Support* flags: an offline data source or
                // one whose security layer reports no support turns them all off.
                return dataSource.IsOffline == false && dataSource.Security.IsSupported;
            }
        }

        public bool SupportUsers
        {
            get
            {
                var dataSource = DataSource;

                if (SupportSecurity == false)
                {
                    return false;
                }
                return dataSource is { Security.IsUserSupported: true };
            }
        }

        public Connection[] Sync
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(c => ConnectionDefinitionManager.IsSyncType(c)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Templates
        {
            get
            {
                // Non-global engines return the templates of the global vault data source's
                // engine, so only the global engine fills and keeps the templates cache.
                if (DataSource.VaultMode != VaultMode.Global)
                {
                    return DataSource.GlobalVaultDataSource.Engine.Templates;
                }
                // The filtered array is cached until ClearTemplateCache or ClearGlobalCaches sets
                // templates back to null.
                return templates ??= ConnectionsAll.Where(ConnectionDefinitionManager.IsSharedTemplateType).ToArray();
            }
        }

        public ConnectionEngine UserVaultEngine
        {
            get
            {
                // A private-vault engine is its own user vault; other engines look up the private
                // vault ID on the data source and return null when there is none.
                if (VaultMode == VaultMode.Private)
                {
                    return this;
                }

                var id = DataSource.GetPrivateVaultID();
                if (id.HasValue == false)
                {
                    return null;
                }

                return EngineCurrencyManager.Engine(DataSource, id.Value);
            }
        }

        public bool UserVaultMode => VaultMode == VaultMode.Private;

        public VaultMode VaultMode => DataSource.VaultMode;

        public bool? VersionManagementPromptResult { get; set; }

        public Connection[] VPNs
        {
            get
            {
                try
                {
                    // A global-vault engine returns GlobalVPNs instead of filtering its list;
                    // other engines filter their own connections by VPN type.
                    if (DataSource.VaultMode == VaultMode.Global)
                    {
                        return GlobalVPNs;
                    }
                    return InternalConnectionList.List.Where(c => ConnectionDefinitionManager.IsVPNType(c)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }
        }
        /// <summary>
        /// Without a repository this is false.
        /// </summary>
        internal bool HasRepositorySecurityProvider => Repository?.HasSecurityProvider ?? false;

        internal bool IsLoaded { get; set; }

        /// <summary>
        /// True while the engine's entries are being loaded from its data source.
        /// </summary>
        public bool Loading { get; internal set; }

        internal Connection NullGroupConnection { get; private set; }

        public void ClearTemplateCache()
        {
            // This engine's cache is dropped first, whatever its vault mode.
            templates = null;

            // The global-vault engine's cache is cleared as well, whether or not the data source
            // supports a global vault, because non-global engines read their templates from it.
            var engine = DataSource?.GlobalVaultDataSource?.Engine;

            if (engine != null)
            {
                engine.templates = null;
            }
        }

        public bool ConnectionIDExists(Guid id)
        { 
            return DataSource.ConnectionIDExists(id);
        }

        public void DecrementQueueCount()
        {
            // Interlocked keeps increments and decrements from several threads from being lost.
            Interlocked.Decrement(ref queueCount);
        }

        public string GetConnectionCacheID()
        {
            return DataSource.GetConnectionCacheID(RepositoryID);
        }

        public void IncrementQueueCount()
        {
            Interlocked.Increment(ref queueCount);
        }

        /// <summary>
        /// A standard vault is a background vault when repositories are supported and its
        /// repository differs from the one currently selected on the data source. Private and
        /// global vaults never are.
        /// </summary>
        public bool IsBackgroundVault(BaseConnectionDataSource dataSource = null)
        {
            if (VaultMode != VaultMode.Standard)
            {
                return false;
            }

            dataSource ??= DataSource;

            if (dataSource.Security.IsRepositorySupported == false)
            {
                return false;
            }

            // The comparison ignores case, so "ABC" and "abc" are the same repository; a null
            // data-source ID differs from any non-null engine ID, making the vault a background
            // one.
            return string.Equals(RepositoryID, dataSource.RepositoryID, StringComparison.OrdinalIgnoreCase) == false;
        }

        public bool IsConnectionTypeSupported(Connection connection)
        {
            return IsGlobal == false || GlobalConnectionManager.IsConnectionTypeSupported(connection);
        }

        public bool IsCurrentSharedVault(BaseConnectionDataSource dataSource = null)
        {
            if (VaultMode != VaultMode.Standard)
            {
                return false;
            }

            dataSource ??= DataSource;

            // With repositories unsupported, every standard-mode engine counts as the current
            // shared vault.
            if (dataSource.Security.IsRepositorySupported == false)
            {
                return true;
            }

            // A null or empty selected repository is treated as GuidExtensions.EmptyGuidString, so
            // an engine whose RepositoryID is that string matches when nothing is selected; the
            // match ignores case.
            var repositoryID = string.IsNullOrEmpty(dataSource.RepositoryID) ? GuidExtensions.EmptyGuidString : dataSource.RepositoryID;
            return string.Equals(RepositoryID, repositoryID, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsExcludedType(DocumentTypeDescriptor descriptor)
        {
            return ItemTypeManager.IsExcludedType(descriptor, this);
        }

        public bool LoadSecurity()
        {
            var dataSource = DataSource;
            // Empty security goes in first, so every early return below leaves Context with no
            // roles and full add, delete and edit rights.
            if (DefaultVaultMode)
            {
                LoadEmptySecurity();

                var security = dataSource.Security;
                // Without an advanced data source or a security object there is nothing to load,
                // and the call succeeds with the empty security.
                if (dataSource.IsAdvancedDataSource == false || security == null)
                {
                    LogManager.LogDebug("No security management found");
                    return true;
                }

                if (security.IsSupported == false)
                {
                    // When the security layer reports no support, the data source still has to
                    // authenticate; a failed authentication returns false, otherwise the empty
                    // security stays.
                    if (DataSourceAuthenticationManager.Authenticate(dataSource) == false)
                    {
                        return false;
                    }
                    LogManager.LogDebug("SecurityDataSource.IsSupported is False, exiting " + security.GetType());
                    return true;
                }

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Loading user info " + security.CurrentLoggedUserName));

                // Authentication is validated before the user record is read.
                if (dataSource.ValidateAuthentication() == false)
                {
                    return false;
                }

                var user = security.GetUser();
                // A missing user ends the load with UserCancelConnectionException unless the
                // security layer supports loading user-not-found security.
                if (user == null && security.SupportLoadUserNotFoundSecurity == false)
                {
                    throw new UserCancelConnectionException();
                }

                if (user == null && security.SupportLoadUserNotFoundSecurity)
                {
                    // LoadUserNotFoundSecurity gets one chance to make the user exist, then
                    // GetUser is called again; if that method returns false the load returns
                    // false.
                    if (LoadUserNotFoundSecurity(security))
                    {
                        user = security.GetUser();
                    }
                    else
                    {
                        return false;
                    }
                }

                // Catches the case where the second GetUser call still finds no user.
                if (user == null)
                {
                    throw new UserCancelConnectionException();
                }

                // Roles are injected only for non-administrators and only when custom roles are
                // supported.
                if (user.UserSecurity.IsAdministrator == false && security.IsCustomRoleSupported)
                {
                    Context.User.InjectRoles(user, Context.Role.GetAllRoles(true, false));
                }

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage("user.UserSecurity.IsAdministrator: " + user.UserSecurity.IsAdministrator));

                Context.IsChangePasswordAllowed = user.UserAccount.IsChangePasswordAllowed;
                // UpdateIsVaultOwner below reads Context.User.UserEntity, so the user must be set
                // here before that call.
                Context.User.UserEntity = user;

                Context.User.LoadCustomSecurityFromUser(security, user);

                if (DataSourceAuthenticationManager.Authenticate(dataSource) == false)
                {
                    return false;
                }

                // Current roles combine the user's own roles with the names of the custom roles
                // from Context.CustomSecurity.
                Context.Role.CurrentRoles = ArrayUtils.Concat(user.Roles, Context.Role.GetRoleNames(Context.CustomSecurity.CustomRoles));
                Context.UserRepositoryInfos = user.UserSecurity.GetRepositories();
                Context.RefreshRepositories();
                // Vault ownership is updated after the user and roles are in place and before the
                // Allow* flags, which give full rights to a user who lacks CanAdd, CanDelete or
                // CanEdit when IsAdminOrVaultOwner holds.
                UpdateIsVaultOwner();
                Context.AllowAdd = user.UserSecurity.CanAdd || IsAdminOrVaultOwner;
                Context.AllowDelete = user.UserSecurity.CanDelete || IsAdminOrVaultOwner;
                Context.AllowEdit = user.UserSecurity.CanEdit || IsAdminOrVaultOwner;

                // If the login worked but the datasource requires it, we can't wait until the data is loaded
                // to prompt for MFA, so we have to do it at the spot:
                if (dataSource.Security.IsTwoFactorServerSideSupported == false && Context.DataSourceSettings.ForceDataSourceTwoFactor && dataSource.HasTwoFactorConfigured == false)
                {
                    // Refusing the two-factor prompt cancels the connection; after the edit
                    // dialog, a data source that still has no two-factor setup also cancels it.
                    if (SecurityManager.Prompt2FARequired() == false)
                    {
                        throw new UserCancelConnectionException();
                    }

                    ActionManager.EditDataSourceMFA(dataSource);
                    if (dataSource.HasTwoFactorConfigured == false)
                    {
                        throw new UserCancelConnectionException();
                    }
                }
            }
            else
            {
                // Outside the default vault mode, security belongs to the parent data source: if
                // it is already logged in this succeeds without reloading, otherwise its engine's
                // LoadSecurity runs.
                return dataSource.VaultModeParentDataSource.IsLogged || dataSource.VaultModeParentDataSource.Engine.LoadSecurity();
            }

            return true;
        }

        public void Reset(bool clearRoot = true)
        {
            // With clearRoot the stopwatch name gets the " - ClearRoot" suffix and its output is
            // forced.
            string extraString = clearRoot ? " - ClearRoot" : string.Empty;

            using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("Engine.Clear" + extraString))
            {
                stopwatch.ForceOutput = clearRoot;
                // Connections, groups and virtual groups are emptied and the PAM providers and
                // global caches dropped before the optional root clear.
                InternalConnectionList.Clear();
                GroupsDictionary.Clear();
                VirtualGroupsDictionary.Clear();
                globalPAMProviders = null;
                ClearGlobalCaches();

                if (clearRoot)
                {
                    ClearRoot();
                }
            }
        }

        public void ResetCache()
        {
            // After this, VersionEqual matches only a version equal to MinVersion, and the cache
            // ID is empty.
            ConnectionCacheID = string.Empty;
            ConnectionCacheVersion = MinVersion;
            Security?.ResetCache();
        }

        public void ResetNameFormatted()
        {
            // Null entries in the list are skipped by the conditional call.
            InternalConnectionList.List.ForEach(c => c?.ResetNameFormatted());
        }

        public void ResetSecurity()
        {
            SecurityProvider.Reset();
        }

        public void ResetUser()
        {
            Context.User.UserEntity = null;
        }

        public void ResetUserSecurityContextAndCaches()
        {
            ResetCache();

            // The engine's own cache is always reset, but Context's cache only for the current
            // shared vault, so private, global and background engines leave it untouched.
            if (IsCurrentSharedVault() == false)
            {
                return;
            }

            Context.ResetCache();
        }

        public void SaveConnection(Connection connection, Connection original = null)
        {
            ConnectionManager.SaveConnection(DataSource, connection, original);
        }

        public void SetConnectionsPrivateVaultModeIfRequired()
        {
            // Only a private-vault engine changes anything here.
            if (UserVaultMode == false)
            {
                return;
            }

            foreach (var connection in InternalConnectionList.List)
            {
                // Every top-level connection takes this engine's repository ID and is marked
                // private.
                connection.RepositoryID = RepositoryID;
                connection.IsPrivate = true;
                
                // Only direct children are marked private here; deeper descendants are not visited
                // by this loop.
                connection.Children?.Where(c => !c.IsPrivate).ForEach(c => c.IsPrivate = true);
            }
        }

        public void SetRepository(RepositoryEntity entity)
        {
            if (entity == null)
            {
                // A null entity leaves the current repository and security provider unchanged.
                return;
            }

            if (Repository?.ID != entity.ID)
            {
                Console.WriteLine("FAIL");
            }

            if (string.Equals(RepositoryID, entity.ID.ToString(), StringComparison.OrdinalIgnoreCase) == false)
            {
                Console.WriteLine("FAIL");
            }

            // The security provider is reset after every assignment, including when the same
            // repository is set again.
            Repository = entity;
            SecurityProvider.Reset();
        }

        public override string ToString()
        {
            // With a repository named "Main" the result reads "Engine for [ds] - Repository:
            // [Main] - ID: [id]"; with no name the repository part is left out.
            var repositoryInfo = Repository?.Name;

            if (string.IsNullOrEmpty(repositoryInfo) == false)
            {
                repositoryInfo = " - Repository: [" + repositoryInfo + "]";
            }
            return $"Engine for [{DataSource}]{repositoryInfo} - ID: [{RepositoryID}]";
        }

        public bool VersionEqual(byte[] version)
        {
            // Equal means the same length and the same bytes in the same order.
            return ConnectionCacheVersion.SequenceEqual(version);
        }

        internal void SetDataSource(BaseConnectionDataSource dataSource)
        {
            // Holding the data source through a WeakReference means the engine does not keep it
            // alive.
            weakDataSource = new WeakReference<BaseConnectionDataSource>(dataSource);
        }

        internal void UpdateIsVaultOwner()
        {
            // When the data source does not support vault owners, ownership is cleared rather than
            // left as it was.
            if (DataSource.IsVaultOwnerSupported == false)
            {
                Context.IsVaultOwner = false;
                return;
            }

            var user = Context.User.UserEntity;
            var vaultOwnerIDs = Repository?.RepositorySettings?.VaultOwnerUsersAndRolesIDs;
            // The user is an owner if the repository's owner list contains the user's ID as a
            // string or names a role the user holds; with no repository settings or no list, the
            // user is not an owner.
            Context.IsVaultOwner = vaultOwnerIDs is not null &&
                                   ((user != null && vaultOwnerIDs.Contains(user.ID.ToString())) ||
                                   Context.Role.UserHasRole(vaultOwnerIDs, Context.UserInfoID, Context.User.CurrentLoggedUserName));
        }

        private static Connection[] ToFilteredArray(Connection[] result)
        {
            // Drops null entries and items whose intelligent cache action is Ignore.
            return result.Where(c => c != null && c.IntelligentCacheAction != IntelligentCacheAction.Ignore).ToArray();
        }

        private void ClearGlobalCaches()
        {
            var dataSource = DataSource;
            // A non-global engine forwards the clear to the global vault's engine and returns,
            // leaving its own cache fields untouched.
            if (dataSource is { VaultMode: not VaultMode.Global })
            {
                dataSource.GlobalVaultDataSource.Engine.ClearGlobalCaches();
                return;
            }

            // A null data source counts as supporting a global vault here, so templates are
            // cleared; only a global-mode data source without global vault support keeps them.
            if (dataSource?.IsGlobalVaultSupported ?? true)
            {
                templates = null;
            }
            globalCustomImages = null;
            globalContacts = null;
            globalMacroScriptTools = null;
            globalVPNs = null;
        }

        private bool CreateDynamicUser(string userName, bool isSysDBA, bool isDBOwner)
        {
            var security = DataSource.Security;
            // When dynamic users are unsupported there is nothing to create, and the call reports
            // success.
            if (security.IsCreateDynamicUserSupported == false)
            {
                return true;
            }
            try
            {
                var entity = UserEntity.Create();
                entity.UserSecurity.Name = userName;
                entity.UserSecurity.IsEnabled = true;
                entity.UserSecurity.ServerUserType = security.DynamicUserServerType;
                // The first user template found is applied; without one, the user is an
                // administrator when isSysDBA or isDBOwner is set.
                var template = security.GetUserTemplates().FirstOrDefault();

                CustomSecurity customSecurity;
                if (template != null)
                {
                    Context.User.ApplyTemplate(entity, template);
                    customSecurity = entity.UserSecurity.GetCustomSecurityObject();
                }
                else
                {
                    entity.UserSecurity.IsAdministrator = isSysDBA || isDBOwner;
                    customSecurity = new(entity.UserSecurity.IsAdministrator);
                }

                // SQL user management is always disabled for these users, whichever branch built
                // the custom security.
                customSecurity.DisableSqlUserManagement = true;
                customSecurity.IntegratedSecurity = security.CreateDynamicUserIntegratedSecurity;

                var parameters = new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(false, true);
                entity.UserSecurity.CustomSecurity = SerializationManager.SaveObjectToString(customSecurity);

                Context.User.AutoAssignLicensesToUser(entity);

                var result = security.SaveUser(entity, false, null, parameters, SaveUserElement.All);

                // NothingSaved returns false and skips the audit entry.
                if (result == SaveDataRowResult.NothingSaved)
                {
                    return false;
                }

                // With both flags set, the audit text says only "[SYSDBA]"; with neither, the tag
                // is empty.
                string types = string.Empty;
                if (isSysDBA)
                {
                    types = "[SYSDBA]";
                }
                else if (isDBOwner)
                {
                    types = "[DBOWNER]";
                }

                DataSource.Log.LogAdministrationAudit(new(DataSource.IDString, ConnectionLogMessage.Create, userName, "User created automatically " + types));

                return true;
            }
            catch (Exception ex)
            {
                // Any exception during creation is logged and reported as a failed creation.
                LogManager.LogDebug(ex);
                return false;
            }
        }

        private void EnsureConnectionCacheIsLoaded(BaseConnectionDataSource dataSource)
        {
            try
            {
                // Nothing is refreshed once the engine is loaded, or when the data source is null
                // or not ready.
                if (IsLoaded || dataSource == null || dataSource.IsReady == false)
                {
                    return;
                }

                // Only private and global vaults are refreshed here; other vault modes fall
                // through with no action.
                switch (dataSource.VaultMode)
                {
                    case VaultMode.Private:
                        PrivateConnectionManager.Refresh(dataSource);
                        break;
                    case VaultMode.Global:
                        if (dataSource.IsGlobalVaultSupported)
                        {
                            GlobalConnectionManager.Refresh(dataSource);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        private Connection[] FilterConnections(Connection[] connections)
        {
            // Global engines hide shared templates and global custom images, which are kept in
            // their own caches; other engines pass the array through unchanged.
            if (VaultMode != VaultMode.Global)
            {
                return connections;
            }
            return connections.Where(c => ConnectionDefinitionManager.IsSharedTemplateType(c) == false && ConnectionDefinitionManager.IsGlobalCustomImage(c) == false).ToArray();
        }

        private Connection[] GetConnectionsAll(bool allowSort = true)
        {
            var dataSource = DataSource;
            EnsureConnectionCacheIsLoaded(dataSource);

            // Sorting is skipped while the data source is in a batch; a null data source does not
            // match the pattern, so the list is still sorted.
            if (allowSort && dataSource is not { IsInBatch: true })
            {
                InternalConnectionList.Sort();
            }

            // Null entries are removed from the list itself before the array is taken, so later
            // reads see the cleaned list.
            InternalConnectionList.RemoveAll(c => c == null);

            return InternalConnectionList.ToArray();
        }

        private Connection[] GetContacts(ContactConnectionType contactConnectionType)
        {
            try
            {
                // Keeps contact connections whose meta information has the requested contact type.
                return this.InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsContactType(connection) && connection.MetaInformation.ContactType == contactConnectionType).ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return Array.Empty<Connection>();
            }
        }

        private Connection[] InjectGlobalGroups(List<Connection> connections)
        {
            // Groups are appended to the caller's list, which is changed in place before it is
            // copied to an array.
            connections.AddRange(Groups);
            return connections.ToArray();
        }

        private void LoadEmptySecurity()
        {
            Context.Role.CurrentRoles = Array.Empty<string>();
            Context.AllowAdd = true;
            Context.AllowDelete = true;
            Context.AllowEdit = true;
            // The user counts as vault owner only when the data source has no security object or
            // its security is not supported.
            Context.IsVaultOwner = !(DataSource.Security?.IsSupported ?? false);
            Context.CustomSecurity = new CustomSecurity(true);
            // The user gets access to a single repository with the empty GUID.
            Context.UserRepositoryInfos = new[] { new Repository(Guid.Empty) };
        }
    }
}
