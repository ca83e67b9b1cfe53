/*
 * Keeps the vault (repository) state of the current connection data source and acts on it. The
 * `RepositoryID` property switches the active repository, carries offline security data to the new
 * engine and raises `RepositoryChanged`; `ChangeRepository` and `Transfer` build on it.
 * Master-password lock state is kept per repository in the static `RepositorySecurities` list,
 * which `ValidateMasterPassword`, `SetForcePrompt` and `UnlockRepository` read and update.
 * Favorite vaults live in `FavoritesRepositoriesList` and `FavoriteVaultEntities`. `LoadVaults`
 * and `LoadPamVaults` load the favorites first when they are missing, and every change is mirrored
 * into the offline engine, the local file and, when supported, roaming settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
#nullable enable
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.Drawing;
using DataSources = Daldevel.RemoteDesktopManager.Business.DataSources;
using Entities = Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RepositoryManager
    {
        #region Variables

        /// <summary>
        /// Created on first use through `RepositorySecurities`. `ValidateMasterPassword` adds an
        /// entry per repository ID and `GetRepositorySecurity` finds entries by ID; no code here
        /// removes entries.
        /// </summary>
        private static List<Entities.RepositorySecurity>? repositorySecurities;

        #endregion

        #region Properties
        /// <summary>
        /// Fallback ID returned by the `RepositoryID` getter when the data source has none.
        /// `IsDefault` and `IsCurrentRepository` also compare against it or substitute it for empty
        /// IDs.
        /// </summary>
        public static string DefaultRepositoryIDString { get; private set; } = RepositoryConsts.DefaultRepositoryIDString;

        public static string DefaultName => Properties.UIResources.lblDefault;

        public static Guid DefaultRepositoryID => RepositoryConsts.DefaultRepositoryID;

        /// <summary>
        /// When true, `ChangeRepository` returns false at once without switching anything.
        /// </summary>
        public static bool DisableRepositoryChange { get; set; } = false;

        public static Guid GlobalRepositoryID => GlobalConnectionManager.GlobalRepositoryID;

        public static bool HasMultipleRepositories => ConnectionManager.DataSource.Context.HasMultipleRepositories;

        public static bool IsCurrentDefault => IsDefault(RepositoryID);

        public static bool IsGetRepositoryNameSupported => ConnectionManager.DataSource.Security.IsGetRepositoryNameSupported;

        /// <summary>
        /// Set to true by `CheckRootMasterPassword` before validation and cleared only when
        /// validation succeeds, so it stays true after a failed or cancelled prompt.
        /// </summary>
        public static bool IsLocked { get; set; } = false;

        public static bool IsManagementSupported => IsSupported() && ConnectionManager.DataSource.Security.IsRepositoryManagementSupported;

        public static bool IsNoneRepositoryCurrent => RepositoryConsts.IsNoneRepositoryID(RepositoryID);

        /// <summary>
        /// True only while `ChangeRepository` refreshes connections; it holds whether the newly
        /// selected engine is offline and is reset in a finally block.
        /// </summary>
        public static bool KeepOfflineMode { get; set; } = false;

        public static Entities.RepositoryEntity[] Repositories => ConnectionManager.DataSource.Context.Repositories;

        public static Entities.RepositoryEntity Repository => EngineCurrencyManager.DataSourceEngine.Repository;

        public static string RepositoryID
        {
            // Returns an empty string when there is no data source, and the default ID when the
            // stored ID is null or empty. Otherwise the ID is lower-cased, so "ABC-1" is read as
            // "abc-1".
            get
            {
                var dataSource = ConnectionManager.DataSource;
                if (dataSource is null)
                    return string.Empty;

                return dataSource.RepositoryID is { Length: not 0 } repositoryId ? repositoryId.ToLowerInvariant() : DefaultRepositoryIDString;
            }
            // The order of steps matters: offline security and web server info are read before the
            // new ID is assigned, then the engine is fetched again and given that info.
            // `RepositoryChanged` fires only when the stored ID differed from the new lower-cased
            // value.
            set
            {
                var dataSource = ConnectionManager.DataSource;
                if (dataSource is null)
                    return;

                // Refuses the switch while offline if the engine cannot serve the target vault
                // offline. The warning is shown only on the main thread, so calls from worker
                // threads return silently.
                if (OfflineManager.IsOffline && !dataSource.Engine.OfflineModeAvailable(true, value))
                {
                    if (ThreadManager.IsMainThread)
                        UIManager.ShowWarningMessage(Properties.MsgResources.VaultNotAvailableOffline);

                    return;
                }

                // Lower-cased so the stored ID has the same form the getter returns and
                // `Guid.ToString()` produces.
                value = value?.ToLowerInvariant();


                var changed = dataSource.RepositoryID != value;

                // Read before `dataSource.RepositoryID` is assigned below, so these values come
                // from the engine in effect before the switch and can be copied onto the engine
                // used afterwards.
                var offlineEngine = dataSource.MetaOfflineEngine;
                var securityInfo = offlineEngine?.SecurityInfoObject;
                var webserverInfo = offlineEngine?.WebServerInfo;

                dataSource.RepositoryID = value;

                var engine = dataSource.Engine;
                if (!string.Equals(engine.Repository.IDString, value, StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("STOP");
                }

                // Offline data is carried over and saved only when the engine allows offline use.
                if (engine.AllowOffline(OfflineMode.Online, true, false))
                {
                    var offline = engine.OfflineEngine;
                    
                    if (offline is {})
                    {
                        // Preloads the cache information on the new offline engine before any
                        // security info is copied in.
                        offline.PreLoadCacheInformation();
                        if (securityInfo is {})
                        {
                            // The captured security info replaces the new offline engine's only
                            // when that engine has none or a different `OfflineHash`, so matching
                            // info is left untouched.
                            if (offline.SecurityInfoObject == null || offline.SecurityInfoObject.OfflineHash != securityInfo.OfflineHash)
                            {
                                offline.OfflineHash = securityInfo.OfflineHash;
                                offline.SecurityInfoObject = securityInfo;
                            }
                        }
                        if (webserverInfo is {})
                        {
                            offline.WebServerInfo = webserverInfo;
                        }
                    }

                    OfflineManager.Save(engine);
                }

                // Listeners receive the repository of the engine in effect after the switch as the
                // sender.
                if (changed)
                    InvokeRepositoryChanged(engine.Repository);
            }
        }

        /// <summary>
        /// Raised through `InvokeRepositoryChanged` with the repository entity as sender and empty
        /// event args.
        /// </summary>
        public static event EventHandler? RepositoryChanged;

        public static string RepositoryName => GetRepositoryName(RepositoryID);

        /// <summary>
        /// Lazily creates the backing list, so callers never get null.
        /// </summary>
        public static List<Entities.RepositorySecurity> RepositorySecurities => repositorySecurities ??= new List<Entities.RepositorySecurity>();

        private static DataSources.SecuritySubDataSource? SecurityDataSource => ConnectionManager.DataSource?.Security;

        #endregion

        #region Methods



        #region Business Unit

        #region Properties

        public static Entities.BusinessUnitEntity[] BusinessUnits => ConnectionManager.DataSource.Context.BusinessUnits;

        /// <summary>
        /// Null-safe on the data source and its security; false when either is missing.
        /// </summary>
        public static bool IsBusinessUnitSupported => ConnectionManager.DataSource?.Security is not null && ConnectionManager.DataSource.Security.IsBusinessUnitSupported;
        #endregion

        /// <summary>
        /// An empty name returns true, so it is treated as already taken. The unit whose ID equals
        /// `id` is excluded, so saving unit X under its own name "Sales" is not a clash, while
        /// another unit named "sales" is (case-insensitive).
        /// </summary>
        public static bool BusinessUnitExists(string name, string? id)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            return BusinessUnits.Any(entity => !string.Equals(entity.IDString, id, StringComparison.OrdinalIgnoreCase) && string.Equals(entity.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns false when there is no security source or the delete fails. After a delete,
        /// every repository whose `BusinessUnitID` equals the deleted ID's string form is detached
        /// and saved. `ResetCache` runs in the finally block even if something throws.
        /// </summary>
        public static bool DeleteBusinessUnit(Guid id)
        {
            var security = ConnectionManager.DataSource?.Security;
            if (security is null)
                return false;

            try
            {
                if (!security.DeleteBusinessUnit(id))
                    return false;

                foreach (var repo in security.Parent.Context.Repositories)
                {
                    // `id.ToString()` gives the lower-case hyphenated form, and the comparison
                    // here is ordinal and case-sensitive.
                    if (string.Equals(repo.BusinessUnitID, id.ToString()))
                    {
                        repo.BusinessUnitID = string.Empty;
                        SaveRepository(repo);
                    }
                }

                return true;
            }
            finally
            {
                ResetCache();
            }

        }

        /// <summary>
        /// Returns null when the business-unit cache is null or no unit has this ID.
        /// </summary>
        public static Entities.BusinessUnitEntity? FindBusinessUnit(Guid id)
        {
            var entities = ConnectionManager.DataSource.Context.BusinessUnits;
            if (entities is null)
                return null;

            return entities.FirstOrDefault(b => b.ID.Equals(id));
        }

        /// <summary>
        /// Returns an empty string when repositories or business units are unsupported, for one
        /// fixed identifier, and for the global vault. Otherwise it finds the repository in the
        /// uncloned list, parses its `BusinessUnitID` and returns the matching unit's name, or null
        /// when no unit matches.
        /// </summary>
        public static string GetBusinessUnitName(Guid? repositoryId)
        {
            if (!IsSupported() || !IsBusinessUnitSupported)
                return string.Empty;

            // A null ID is treated as `Guid.Empty` for the comparisons and lookup below.
            repositoryId ??= Guid.Empty;

            if (repositoryId.ToString() == "B9107443-6A28-4410-A13F-A8845E12431A")
                return string.Empty;

            if (repositoryId == GlobalRepositoryID)
                return string.Empty;

            var engine = EngineCurrencyManager.DataSourceEngine;

            var repository = GetAllRepositories(engine, false).FirstOrDefault(e => e.ID == repositoryId);
            // The lookup goes through `engine.Context`, so it uses the same engine the repository
            // was found in.
            if (repository is not null)
                return engine.Context.BusinessUnits.FirstOrDefault(b => b.ID.Equals(repository.BusinessUnitID.ToGuid()))?.Name;

            return string.Empty;
        }

        /// <summary>
        /// Does nothing when business units are unsupported; `force` is passed on to the context
        /// refresh.
        /// </summary>
        public static void RefreshBusinessUnits(bool force = false)
        {
            if (!IsBusinessUnitSupported)
                return;

            ConnectionManager.DataSource.Context.RefreshBusinessUnits(force);
        }

        public static void ResetBusinessUnitCache()
        {
            ConnectionManager.DataSource.Context.ClearBusinessUnitCache();
        }

        /// <summary>
        /// Returns 0, converted to `SaveDataRowResult`, when there is no security source.
        /// </summary>
        public static SaveDataRowResult SaveBusinessUnit(Entities.BusinessUnitEntity businessUnit)
        {
            var security = ConnectionManager.DataSource?.Security;
            if (security is null)
                return 0;

            return security.SaveBusinessUnit(businessUnit);
        }
        #endregion
        /// <summary>
        /// Shows the vault login prompt with the vault's name and image; an empty or null password
        /// counts as a cancel and yields false.
        /// </summary>
        private static bool ShowVaultLogin(Entities.RepositoryEntity entity, out string password)
        {
            password = UIService.ShowVaultLogin(entity.Name, entity.LargeImage);
            return !string.IsNullOrEmpty(password);
        }
        /// <summary>
        /// Private and global vault IDs are not switched by ID: they change the view mode and
        /// return false. Switching to the already active repository also returns false. Otherwise
        /// view states are saved, `RepositoryID` is set and connections are refreshed. The method
        /// returns true only if the current ID now equals the target, and a refused offline switch
        /// returns false.
        /// </summary>
        public static bool ChangeRepository(Guid repositoryID)
        {
            if (!IsSupported() || DisableRepositoryChange)
                return false;

            if (IsPrivateVault(repositoryID))
            {
                SelectPrivateVault();
                return false;
            }

            if (IsGlobalVault(repositoryID))
            {
                SelectGlobalVault();
                return false;
            }

            var previousEngine = EngineCurrencyManager.DataSourceEngine;
            // Compared case-insensitively because `Guid.ToString()` is lower case while the engine
            // ID may be stored in another case.
            if (string.Equals(previousEngine.RepositoryID, repositoryID.ToString(), StringComparison.OrdinalIgnoreCase))
                return false;

            UIManager.FrmMain?.CurrentAllConnectionViewFrame?.SaveStates(false);

            var previousID = RepositoryID;

            RepositoryID = repositoryID.ToString();

            // Fetched again after the ID is assigned, so this is the engine for the new repository
            // rather than `previousEngine`.
            var engine = EngineCurrencyManager.DataSourceEngine;

            KeepOfflineMode = engine.IsOffline;
            try
            {
                engine.UpdateIsVaultOwner();

                ActionManager.RefreshConnections(false, false, false, true, null, RemoteDesktopManager.RefreshConnectionsMode.Normal);

                // The getter lower-cases the ID and `Guid.ToString()` is lower case, so this
                // compares like with like.
                return RepositoryID == repositoryID.ToString();
            }
            finally
            {
                KeepOfflineMode = false;
            }
           
        }

        /// <summary>
        /// On failure, marks the connection manager as not ready and the data source as cancelled
        /// by the user, and leaves `IsLocked` true.
        /// </summary>
        public static void CheckRootMasterPassword(DataSources.BaseConnectionDataSource dataSource)
        {
            IsLocked = true;

            if (ValidateMasterPassword(dataSource))
            {
                IsLocked = false;
                return;
            }

            ConnectionManager.IsReady = false;
            dataSource.UserCancelled = true;
        }

        /// <summary>
        /// The finally block runs whatever the delete returns or throws. When a replacement ID is
        /// given and the deleted repository was the current one, the manager switches to the
        /// replacement, then calls `ResetCache`.
        /// </summary>
        public static bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID)
        {
            if (SecurityDataSource is null)
                return false;

            try
            {
                return SecurityDataSource.DeleteRepository(repositoryID, newRepositoryID);
            }
            finally
            {
                if (newRepositoryID.HasValue && string.Equals(ConnectionManager.DataSource.RepositoryID, repositoryID.ToString(), StringComparison.OrdinalIgnoreCase))
                    ChangeRepository(newRepositoryID.Value);

                ResetCache();
            }
        }
        /// <summary>
        /// Returns an empty array unless the connection manager is ready or offline. The `clone`
        /// flag is passed straight to the cached lookup, and the read-only lookups in this class
        /// pass false.
        /// </summary>
        public static Entities.RepositoryEntity[] GetAllRepositories(ConnectionEngine? engine = null, bool clone = true)
        {
            if (!ConnectionManager.IsReadyOrOffline())
                return Array.Empty<Entities.RepositoryEntity>();

            engine ??= EngineCurrencyManager.DataSourceEngine; // Do not use RDM.Current.DataSource (some engine request will be on the primary no what we want).

            return engine.Context.GetAllRepositoriesCached(clone);
        }

        /// <summary>
        /// Created once by `GetNoneRepository` and then reused, so every caller gets the same
        /// instance.
        /// </summary>
        private static Entities.RepositoryEntity? noRepo;
        public static Entities.RepositoryEntity GetNoneRepository()
        {
            return noRepo ??= new Entities.RepositoryEntity
            {
                Name = Properties.UIResources.lblNone,
                ID = RepositoryConsts.NoneRepositoryID
            };
        }

        /// <summary>
        /// Returns null when the user has no ID. The entity's ID is the user ID, except for hub
        /// data sources, where it is the private data source's repository ID.
        /// </summary>
        public static Entities.RepositoryEntity? GetPrivateVaultRepository(DataSources.BaseConnectionDataSource? dataSource = null)
        {
            dataSource ??= ConnectionManager.DataSource;
            if (!dataSource.Context.User.UserID.HasValue)
                return null;

            var repo = new Entities.RepositoryEntity
            {
                Name = Properties.UIResources.lblPrivateVault,
                ID = dataSource.Context.User.UserID.Value,
                RepositorySettings = { VaultType = VaultType.Personal }
            };

            if (dataSource is DataSources.HubConnectionDataSource)
                repo.ID = PrivateConnectionManager.PrivateDataSource.RepositoryID.ToGuid();

            return repo;
        }

        /// <summary>
        /// Returns an empty array when repositories are unsupported or the role ID is not found.
        /// </summary>
        public static Repository[] GetRepositoriesFromRole(string roleID)
        {
            if (!IsSupported())
                return Array.Empty<Repository>();

            var role = ConnectionManager.DataSource.Context.Role.GetRole(roleID);
            if (role == null)
                return Array.Empty<Repository>();

            return role.UserSecurity.GetRepositories();
        }

        public static Entities.RepositoryEntity[] GetRepositoriesUserCanSaveConnectionsTo()
        {
            return ConnectionManager.DataSource.GetRepositoriesUserCanSaveConnectionsTo();
        }

        /// <summary>
        /// Returns an empty string for a null engine or when the data source reports repositories
        /// as unsupported; a null `Security` is not equal to false and passes on. An empty engine
        /// repository ID is replaced by the default ID.
        /// </summary>
        public static string GetRepositoryName(ConnectionEngine engine)
        {
            if (engine is null)
                return string.Empty;

            if (engine.DataSource.Security?.IsRepositorySupported == false)
                return string.Empty;

            return GetRepositoryName(!string.IsNullOrEmpty(engine.RepositoryID) ? engine.RepositoryID.ToGuid() : DefaultRepositoryIDString.ToGuid(), engine);
        }

        /// <summary>
        /// A null string becomes `Guid.Empty`; otherwise the string is converted with `ToGuid` and
        /// the `Guid` overload does the work.
        /// </summary>
        public static string GetRepositoryName(string? repositoryId, ConnectionEngine? engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            if (!IsSupported(engine.DataSource))
                return string.Empty;

            return repositoryId is not null ? GetRepositoryName(repositoryId.ToGuid(), engine) : GetRepositoryName(Guid.Empty, engine);
        }
        /// <summary>
        /// Checks run in order: unsupported gives empty, one fixed identifier gives the
        /// private-vault label, the global ID gives the global-vault label, then the ID is looked
        /// up in the uncloned list. An unknown ID gives an empty string.
        /// </summary>
        public static string GetRepositoryName(Guid? repositoryId, ConnectionEngine? engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            if (!IsSupported(engine.DataSource))
                return string.Empty;

            repositoryId ??= Guid.Empty;

            if (string.Equals(repositoryId.ToString(), "B9107443-6A28-4410-A13F-A8845E12431A", StringComparison.OrdinalIgnoreCase))
                return Properties.UIResources.lblPrivateVault;

            if (repositoryId == GlobalRepositoryID)
                return Properties.UIResources.gbGlobalVault;

            var repository = GetAllRepositories(engine, false).FirstOrDefault(e => e.ID == repositoryId);
            
            return repository?.Name ?? string.Empty;
        }

        /// <summary>
        /// `isPrivate` takes precedence over the ID. A null ID is retried once with the empty-GUID
        /// string. Returns null when repositories are unsupported or the repository is not found.
        /// </summary>
        public static Drawing.Image? GetRepositorySmallImage(string? repositoryId, bool isPrivate = false)
        {
            if (!IsSupported())
                return null;

            if (isPrivate)
                return ImageResources.GetSvgSmallImage(SvgNames.PrivateVaultRepository);

            if (repositoryId == null)
                return GetRepositorySmallImage(Business.GuidExtensions.EmptyGuidString);

            return ConnectionManager.DataSource.Context.GetRepository(repositoryId.ToGuid())?.SmallImage;
        }

        /// <summary>
        /// Keeps a vault when its own setting allows access requests from Everyone, or when its
        /// setting is Unspecified and the data source setting is Everyone. The vault must also be
        /// absent from `Context.Repositories`. For example, an Unspecified vault under an Everyone
        /// data source is kept unless the user already has it.
        /// </summary>
        public static Entities.RepositoryEntity[] GetUnassignedAvailableRepositories(DataSources.BaseConnectionDataSource? dataSource)
        {
            dataSource ??= ConnectionManager.DataSource;

            if (!dataSource.IsVaultAccessRequestSupported)
                return Array.Empty<Entities.RepositoryEntity>();

            var dataSourceSettingIsEveryone = dataSource.Context.DataSourceSettings.VaultAllowAccessRequestRole == VaultAllowAccessRequestRole.Everyone;

            return GetAllRepositories()
                .Where(v =>
                    (v.RepositorySettings.VaultAllowAccessRequestRole == VaultAllowAccessRequestRole.Everyone || (v.RepositorySettings.VaultAllowAccessRequestRole == VaultAllowAccessRequestRole.Unspecified && dataSourceSettingIsEveryone)) &&
                    dataSource.Context.Repositories.All(r => r.ID != v.ID))
                .ToArray();
        }

        public static bool HasOnlyNoneRepository()
        {
            return ConnectionManager.DataSource.Context.HasOnlyNoneRepository();
        }

        /// <summary>
        /// Both the data source ID and the engine repository ID are compared with `!=`, which is
        /// ordinal and case-sensitive. A null or empty `repositoryId` means the default repository.
        /// </summary>
        public static bool IsCurrentRepository(string dataSourceId, string? repositoryId)
        {
            var dataSource = DataSourceManager.CurrentUIDataSource;
            var engine = dataSource.Engine;

            if (dataSource.IDString != dataSourceId)
                return false;

            if (string.IsNullOrEmpty(repositoryId))
                repositoryId = DefaultRepositoryIDString;

            if (engine.RepositoryID != repositoryId)
                return false;

            return true;
        }

        /// <summary>
        /// A null or empty ID counts as the default repository.
        /// </summary>
        public static bool IsDefault(string? repositoryId)
        {
            if (string.IsNullOrEmpty(repositoryId))
                return true;

            return string.Equals(repositoryId, DefaultRepositoryIDString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The connection must belong to the global repository and also be one of the listed global
        /// kinds (contact, custom image, macro/script tool, VPN type, shared template); anything
        /// else gives false.
        /// </summary>
        public static bool IsGlobal(Connection? connection)
        {
            if (connection is null)
                return false;

            if (!Managers.ConnectionDefinitionManager.IsGlobalRepository(connection))
                return false;

            if (ConnectionDefinitionManager.IsGlobalContact(connection))
                return true;

            if (ConnectionDefinitionManager.IsGlobalCustomImage(connection))
                return true;

            if (ConnectionDefinitionManager.IsGlobalMacroScriptTool(connection))
                return true;

            if (ConnectionDefinitionManager.IsGlobalVPNType(connection))
                return true;

            if (ConnectionDefinitionManager.IsSharedTemplateType(connection))
                return true;

            return false;
        }

        public static bool IsGlobalVault(Guid repositoryId)
        {
            return repositoryId == GlobalRepositoryID;
        }

        /// <summary>
        /// When empty GUIDs are not allowed, an unparseable ID leaves `guidId` as `Guid.Empty`, so
        /// "abc" gives false just as an all-zero GUID does.
        /// </summary>
        public static bool IsEmptyVaultIdAllowed(string id, bool isEmptyGuidAllowed)
        {
            if (isEmptyGuidAllowed)
                return true;

            Guid.TryParse(id, out var guidId);
            return guidId != Guid.Empty;
        }

        /// <summary>
        /// Hub data sources compare against their `UserVaultId`. Other data sources compare against
        /// the user ID and give false when there is none.
        /// </summary>
        public static bool IsPrivateVault(Guid repositoryId)
        {
            var dataSource = ConnectionManager.DataSource;

            if (dataSource is DataSources.HubConnectionDataSource hubDataSource)
                return hubDataSource.UserVaultId == repositoryId;

            if (!dataSource.Context.User.UserID.HasValue)
                return false;
            return repositoryId == dataSource.Context.User.UserID.Value;
        }

        public static bool IsRepositoryEmpty(Guid repositoryID)
        {
            if (SecurityDataSource is null)
                return false;

            return SecurityDataSource.IsRepositoryEmpty(repositoryID);
        }

        /// <summary>
        /// False when there is no data source or no security object, because the nullable
        /// comparison with true fails.
        /// </summary>
        public static bool IsSupported(DataSources.BaseConnectionDataSource? dataSource = null)
        {
            dataSource ??= ConnectionManager.DataSource;
            return dataSource?.Security?.IsRepositorySupported == true;
        }

        /// <summary>
        /// All four conditions must hold: ready, online engine, repositories supported and
        /// transfers supported.
        /// </summary>
        public static bool IsTransferRepositorySupported(ConnectionEngine engine)
        {
            return ConnectionManager.IsReady && !engine.IsOffline && IsSupported(engine.DataSource) && engine.DataSource.Security.IsTransferRepositorySupported;
        }

        /// <summary>
        /// Refreshes the repository list of the current data source; `force` is passed on as is.
        /// </summary>
        public static void Refresh(bool force = false)
        {
            ConnectionManager.DataSource.Context.RefreshRepositories(force);
        }

        public static bool RepositorySwitchSupported(ConnectionEngine engine)
        {
            if (!IsSupported(engine.DataSource))
                return false;

            return engine.DataSource.Security.IsRepositorySwitchSupported;
        }

        public static void ResetCache()
        {
        }

        /// <summary>
        /// Returns 0 when there is no security source; `ResetCache` runs afterwards even if the
        /// save throws.
        /// </summary>
        public static SaveDataRowResult SaveRepository(Entities.RepositoryEntity repository, Connection? template = null)
        {
            if (SecurityDataSource is null)
                return 0;

            try
            {
                return SecurityDataSource.SaveRepository(repository, template);
            }
            finally
            {
                ResetCache();
            }
        }

        /// <summary>
        /// Does nothing when the global vault is already current; otherwise switches the UI view
        /// mode.
        /// </summary>
        public static void SelectGlobalVault()
        {
            if (GlobalConnectionManager.IsCurrent)
                return;
            UIManager.ViewMode = ViewMode.Global;
        }
        /// <summary>
        /// Does nothing when the private vault is already current; otherwise switches the UI view
        /// mode.
        /// </summary>
        public static void SelectPrivateVault()
        {
            if (PrivateConnectionManager.IsCurrent)
                return;

            UIManager.ViewMode = ViewMode.Private;
        }


        /// <summary>
        /// Switches the view mode to data sources only when it is not already set.
        /// </summary>
        public static void SelectSharedVault()
        {
            if (UIManager.ViewMode == ViewMode.DataSources)
                return;

            UIManager.ViewMode = ViewMode.DataSources;
        }

        /// <summary>
        /// Only an existing, locked entry is changed. `ForcePrompt` makes `ValidateMasterPassword`
        /// show the login prompt instead of failing at once.
        /// </summary>
        public static void SetForcePrompt(DataSources.BaseConnectionDataSource? datasource = null)
        {
            var sec = GetRepositorySecurity(datasource);
            if (sec is null)
                return;

            if (!sec.Locked)
                return;

            sec.ForcePrompt = true;
        }

        /// <summary>
        /// Moves connections from one repository to another. When the data source transfers
        /// remotely, the server does the work and connections are refreshed on the UI thread.
        /// Otherwise the entries are cloned and split into groups, shortcuts and plain entries,
        /// folders are rebuilt in the destination, and each entry is saved with the new repository
        /// ID.
        /// </summary>
        public static void Transfer(RemoteDesktopManager.Business.Connection[] source, Guid sourceRepositoryID, Guid destinationRepositoryID, ConnectionEngine engine)
        {
            if (ArrayUtils.IsNullOrEmpty(source))
                return;

            var dataSource = engine.DataSource;

            if (dataSource.Security.IsTransferRepositoryRemote)
            {
                dataSource.Security.TransferConnectionsRemotely(source, sourceRepositoryID, destinationRepositoryID);
                ThreadManager.Invoke(() => ActionManager.RefreshConnections(false, false, true));
            }
            else
            {
                var groups = new List<RemoteDesktopManager.Business.Connection>();
                var shortcuts = new Dictionary<Guid, List<RemoteDesktopManager.Business.Connection>>();
                var moved = new List<RemoteDesktopManager.Business.Connection>();
                var updated = new List<RemoteDesktopManager.Business.Connection>();
                // Maps a folder path to the IDs being moved out of it; the group handling below
                // reads it to decide whether a folder becomes empty.
                var movingByFolder = new Dictionary<string, List<Guid>>();

                // Works on clones so that changes to `Group`, `Name` and `RepositoryID` do not
                // touch the caller's objects.
                source = source.Select(s => s.Clone(true, true)).ToArray();

                foreach (var s in source)
                {
                    if (s.ConnectionType == ConnectionType.Group)
                    {
                        groups.Add(s);
                        RegisterGroupAndID(movingByFolder, s, false);
                    }
                    else if (s.IsShortcut)
                    {
                        // A shortcut appears once per selected folder with the same ID, so the
                        // copies are collected per ID.
                        if (!shortcuts.TryGetValue(s.ID, out var children))
                        {
                            children = new List<RemoteDesktopManager.Business.Connection>();
                            shortcuts.Add(s.ID, children);
                        }

                        children.Add(s);
                    }
                    else
                    {
                        moved.Add(s);
                        RegisterGroupAndID(movingByFolder, s, false);
                    }
                }

                foreach (var id in shortcuts.Keys)
                {
                    var shortcut = shortcuts[id];
                    var first = shortcut.First();

                    // If every folder the shortcut lives in was selected, the whole entry moves.
                    // Otherwise it is split: the selected folders go to a clone that moves, and
                    // the rest stay on the stored original, which is saved. For example, groups
                    // A;B;C with copies selected in A and C give a moved "A;C" and a kept "B".
                    if (first.Groups.Length == shortcut.Count)
                    {
                        moved.Add(first);
                        RegisterGroupAndID(movingByFolder, first, true);
                    }
                    else
                    {

                        var oldGroups = first.Groups.ToList();
                        var newGroups = new List<string>();

                        foreach (var child in shortcut)
                        {
                            oldGroups.Remove(child.GroupMain);
                            newGroups.Add(child.GroupMain);
                        }

                        var newShortcut = first.Clone(false, true);
                        var newOld = engine.FindConnection(id);

                        // Folder lists are joined with ";", the same separator the shortcut's
                        // `Group` value uses for multiple folders.
                        newShortcut.Group = newGroups.Aggregate((p, n) => p + ";" + n);
                        newOld.Group = oldGroups.Aggregate((p, n) => p + ";" + n);

                        // A separate clone carrying only the moved folders registers the ID under
                        // each of them, so group emptiness is judged on those folders alone.
                        var cloneForLater = first.Clone(true, true);
                        cloneForLater.Group = newShortcut.Group;
                        RegisterGroupAndID(movingByFolder, cloneForLater, true);

                        moved.Add(newShortcut);
                        updated.Add(newOld);
                    }
                }

                foreach (var group in groups)
                {
                    // Children still in the source folder are listed, then every entry being moved
                    // out of this folder or any subfolder is struck off. An empty remainder moves
                    // the group itself; otherwise a clone moves and the original group stays
                    // behind.
                    var children = engine.FindConnectionsInGroup(group.GroupMain).ToList();

                    // The "\\" suffix makes "A\\B" count as inside "A" while "AB" does not.
                    foreach (var id in movingByFolder.Keys.Where(c => c == group.GroupMain || c.StartsWith(group.GroupMain + "\\", StringComparison.Ordinal)).ToArray())
                    {
                        foreach (var movedId in movingByFolder[id])
                        {
                            children.Where(c => c.ID == movedId).ToArray().ForEach(i => children.Remove(i));
                        }
                    }

                    if (children.Count == 0)
                        moved.Add(group);
                    else
                        moved.Add(group.Clone(false, true));
                }

                // Shortened shortcuts are saved in the source before anything is written to the
                // destination.
                updated.ForEach(c => engine.SaveConnection(c));

                // Groups come first, then entries by path, so "A" is handled before "A\\B". A
                // renamed parent is therefore recorded in `newPath` before its descendants are
                // processed.
                var sorted = moved.OrderBy(t => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(c => c.Group);

                // Switches the UI to the destination repository on the UI thread before the saves
                // below, which go through the `engine` passed in.
                ThreadManager.Invoke(() =>
                {
                    ChangeRepository(destinationRepositoryID);
                    UIManager.FrmMain.RefreshRepositories();
                });

                // Pairs of (old folder path, renamed path) for groups whose name `FormatCopyName`
                // changed.
                var newPath = new List<(string, string)>();

                foreach (var c in sorted)
                {
                    // Takes the first recorded rename whose old path equals this group path or is
                    // a parent of it. With no match the default tuple leaves both prefixes null.
                    var pair = newPath.FirstOrDefault(x => c.Group == x.Item1 || c.Group.StartsWith(x.Item1 + "\\", StringComparison.Ordinal));
                    var oldPrefix = pair.Item1;
                    var newPrefix = pair.Item2;

                    if (!string.IsNullOrWhiteSpace(newPrefix))
                    {
                        // `Regex.Escape` makes backslashes in the path literal, and the count of 1
                        // replaces only the leading match. With old "A\\X" and new "A\\X2",
                        // "A\\X\\Y" becomes "A\\X2\\Y".
                        var replace = new Regex(Regex.Escape(oldPrefix));
                        c.Group = replace.Replace(c.Group, newPrefix, 1);
                    }

                    // Only groups not already rewritten by a parent rename get a copy name; an
                    // unmatched group has both prefixes null, which counts as equal. When the name
                    // changes, the last path segment is replaced and the rename is recorded for
                    // descendants.
                    if (c.ConnectionType == ConnectionType.Group && oldPrefix==newPrefix)
                    {
                        var name = c.Name;
                        c.Name = ConnectionManager.FormatCopyName(c.Name, c.ConnectionType, c.ParentGroupName);
                        if (name != c.Name)
                        {
                            var oldGroup = c.Group;

                            var groupTab = GroupConnectionManager.SplitGroup(c.Group);
                            groupTab[groupTab.Length - 1] = c.Name;
                            // `Path.Combine` joins the segments with
                            // `Path.DirectorySeparatorChar`.
                            c.Group = Path.Combine(groupTab);

                            newPath.Add((oldGroup, c.Group));
                        }
                    }

                    c.RepositoryID = destinationRepositoryID.ToString();
                    
                    engine.SaveConnection(c);
                }

                // For data sources flagged `IsBrarovan`, the Rdms server cache is reset after all
                // saves.
                if (dataSource.IsBrarovan)
                    ((DataSources.RDMSConnectionDataSource)dataSource).Client.ResetServerCache(ServerCacheElement.Rdms);

                ThreadManager.Invoke(() => ActionManager.RefreshConnections(false, false, true, false, engine));
            }
        }
        /// <summary>
        /// A null entry is ignored. Unlocking also clears `ForcePrompt` and stores the given hash
        /// as the last confirmed one, which `ValidateMasterPassword` compares on later calls.
        /// </summary>
        public static void UnlockRepository(Entities.RepositorySecurity? repository, byte[] hash)
        {
            if (repository is null)
                return;

            repository.Locked = false;
            repository.ForcePrompt = false;
            repository.LastConfirmedPasswordHash = hash;
        }

        /// <summary>
        /// Returns true when the vault is not shared or no master password is enabled. A locked
        /// entry without `ForcePrompt` fails at once. A missing entry is created locked with an
        /// empty hash. A missing repository entity unlocks the entry and returns true. Otherwise
        /// the entry relocks when the stored hash changed since the last confirmation, and a locked
        /// entry then prompts.
        /// </summary>
        public static bool ValidateMasterPassword(DataSources.BaseConnectionDataSource? dataSource = null)
        {
            dataSource ??= ConnectionManager.DataSource;

            if (dataSource.VaultMode != VaultMode.Shared)
                return true;

            if (!dataSource.MasterPasswordEnabled)
                return true;

            var security = GetRepositorySecurity(dataSource);

            if (security is { Locked: true, ForcePrompt: false })
                return false;

            if (security is null)
            {
                security = new Entities.RepositorySecurity(dataSource.RepositoryID.ToGuid(), true, Array.Empty<byte>());
                RepositorySecurities.Add(security);
            }

            var entity = dataSource.Context.GetRepository(security.ID);
            if (entity is null)
            {
                security.Locked = false;
                return true;
            }

            security.ForcePrompt = false;

            // With the new entry's empty hash and a stored hash of, say, 32 bytes, the sequences
            // differ, so the entry stays locked and the user is prompted.
            if (!security.LastConfirmedPasswordHash.SequenceEqual(entity.RepositorySettings.MasterPasswordHash ?? Array.Empty<byte>()))
                security.Locked = true;

            if (!security.Locked)
                return true;

            var hash = entity.RepositorySettings.MasterPasswordHash;

            // A repository with no master-password hash unlocks without a prompt and keeps the
            // previous confirmed hash.
            if (hash is null || hash.Length == 0)
            {
                UnlockRepository(security, security.LastConfirmedPasswordHash);
                return true;
            }

            // Repeats on a wrong password; the loop ends only on success or when the user cancels
            // with an empty password.
            while (true)
            {
                if (!ShowVaultLogin(entity, out string password))
                    return false;

                // The typed password is UTF-8 encoded and verified against the stored hash; on
                // success that hash is recorded as confirmed.
                if (Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(password), hash))
                {
                    UnlockRepository(security, hash);
                    return true;
                }
            }
        }

        /// <summary>
        /// Raises `RepositoryChanged` with the repository entity as sender; nothing happens when
        /// there are no subscribers.
        /// </summary>
        internal static void InvokeRepositoryChanged(Entities.RepositoryEntity repositoryChanged)
        {
            RepositoryChanged?.Invoke(repositoryChanged, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Returns null when master passwords are disabled or when no entry exists yet for the data
        /// source's current repository ID.
        /// </summary>
        private static Entities.RepositorySecurity? GetRepositorySecurity(DataSources.BaseConnectionDataSource? datasource)
        {
            datasource ??= ConnectionManager.DataSource;

            if (!datasource.MasterPasswordEnabled)
                return null;

            var reposiotryID = datasource.RepositoryID.ToGuid();
            return RepositorySecurities.FirstOrDefault(r => r.ID == reposiotryID);

        }

        /// <summary>
        /// With `moveAll` false the ID is registered only under `GroupMain`; with true it is
        /// registered under every folder in `Groups`. The same ID may be added to a list more than
        /// once.
        /// </summary>
        private static void RegisterGroupAndID(Dictionary<string, List<Guid>> movingByFolder, RemoteDesktopManager.Business.Connection connection, bool moveAll = false)
        {
            if (!moveAll)
            {
                if (!movingByFolder.TryGetValue(connection.GroupMain, out var list))
                {
                    list = new List<Guid>();
                    movingByFolder.Add(connection.GroupMain, list);
                }
                list.Add(connection.ID);
            }
            else
            {
                foreach (var group in connection.Groups)
                {
                    if (!movingByFolder.TryGetValue(group, out var list))
                    {
                        list = new List<Guid>();
                        movingByFolder.Add(group, list);
                    }
                    list.Add(connection.ID);
                }
            }
        }

        #region Favorite Vault

        /// <summary>
        /// Null means not loaded. `LoadFavoriteRepositories` resets it to null and then fills it
        /// only when the data source is ready and online.
        /// </summary>
        public static FavoriteRepositoriesList? FavoritesRepositoriesList { get; set; }

        /// <summary>
        /// Filled by `LoadVaults` and `LoadPamVaults` with favorites first, then the other vaults.
        /// </summary>
        public static List<FavoriteVaultEntity> FavoriteVaultEntities { get; set; } = new List<FavoriteVaultEntity>();

        public static bool HasFavoriteEntity => FavoriteVaultEntities.Any(e => e.IsFavorite);
        public static bool HasNonFavoriteEntity => FavoriteVaultEntities.Any(e => !e.IsFavorite);


        /// <summary>
        /// A non-favorite with no business-unit ID appears once. A favorite appears twice: a clone
        /// in the Favorite category plus the entity itself. An entity with a business unit gains a
        /// clone in the BusinessUnit category, and a non-favorite with a business-unit ID appears
        /// only through that clone. The list is sorted by `SortPriority` descending, nulls last,
        /// then by name.
        /// </summary>
        public static FavoriteVaultEntity[] UIEntities
        {
            get
            {
                var uiEntities = new List<FavoriteVaultEntity>();

                foreach (var entity in FavoriteVaultEntities)
                {
                    if (!entity.IsFavorite)
                    {
                        if (string.IsNullOrEmpty(entity.BusinessUnitID))
                        {
                            uiEntities.Add(entity);
                            continue;
                        }
                    }
                    else
                    {
                        var favorite = entity.Clone();
                        favorite.UICategory = FavoriteVaultEntity.VaultUICategory.Favorite;

                        uiEntities.Add(favorite);
                        uiEntities.Add(entity);
                    }

                    if (entity.HasBusinessUnit)
                    {
                        var businessUnit = entity.Clone();
                        businessUnit.UICategory = FavoriteVaultEntity.VaultUICategory.BusinessUnit;
                        uiEntities.Add(businessUnit);
                    }
                }
                return uiEntities.OrderByDescending(e => e.Repository?.RepositorySettings?.SortPriority).ThenBy(i => i.Name).ToArray();
            }
        }

        /// <summary>
        /// When a list is loaded, the ID is added, copied into the offline engine and saved. The
        /// matching loaded entity is then flagged. With no list loaded, only that flag changes.
        /// </summary>
        public static void AddToFavorites(string id, DataSources.BaseConnectionDataSource dataSource)
        {
            if (string.IsNullOrEmpty(id))
                return;

            if (FavoritesRepositoriesList is not null)
            {
                FavoritesRepositoriesList.Add(id);
                dataSource.OfflineEngine!.FavoriteVaults = FavoritesRepositoriesList.FavoriteRepositories.ToArray();
                SaveFavoriteRepositories();
            }

            var entity = FavoriteVaultEntities.FirstOrDefault(e => e.IDString.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (entity is null)
                return;

            entity.IsFavorite = true;
        }

        /// <summary>
        /// When not ready or offline the list stays null. Otherwise it starts empty and is replaced
        /// by the file contents. A read failure is logged and returns early, leaving the empty list
        /// and skipping roaming. A roaming copy from the server, when returned, replaces the local
        /// one.
        /// </summary>
        public static void LoadFavoriteRepositories(DataSources.BaseConnectionDataSource? dataSource)
        {
            if (dataSource == null)
                return;

            FavoritesRepositoriesList = null;

            if (!ConnectionManager.IsReady || dataSource.IsOffline)
                return;

            FavoritesRepositoriesList = new FavoriteRepositoriesList();

            var file = FileManager.CurrentFavoriteRepositoryListFileName(dataSource);
            if (File.Exists(file))
            {
                try
                {
                    var list = SerializationManager.LoadObjectFromFile<FavoriteRepositoriesList>(file, true);
                    if (list is not null)
                    {
                        FavoritesRepositoriesList = list;
                        dataSource.OfflineEngine!.FavoriteVaults = list.FavoriteRepositories.ToArray();
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                    return;
                }
            }

            if (dataSource.SupportRoamingRepositoryFavorites && dataSource.IsLogged)
            {
                var currentRoaming = GetFavoritesRepositoriesFromServer(dataSource, FavoritesRepositoriesList);
                if (currentRoaming is not null)
                {
                    FavoritesRepositoriesList = currentRoaming;
                    dataSource.OfflineEngine!.FavoriteVaults = currentRoaming.FavoriteRepositories.ToArray();
                }
            }
        }
        /// <summary>
        /// The lists are cleared first, so null or empty input leaves nothing. The name is
        /// lower-cased and checked with an ordinal `Contains`, so only a lower-case filter can
        /// match. `IsBeginGroup` marks the first entry of the favorite section and of the other
        /// section.
        /// </summary>
        public static void LoadPamVaults(DataSources.BaseConnectionDataSource dataSource, PamTeamFolderViewModel[]? pamVaults, bool reloadFavorite = false, string? filter = null, bool showFavoriteVault = false)
        {
            FavoriteVaultEntities.Clear();
            if (ArrayUtils.IsNullOrEmpty(pamVaults))
                return;

            var favorite = new List<FavoriteVaultEntity>();
            var others = new List<FavoriteVaultEntity>();

            var isFirstFavorite = true;
            var isFirstOthers = true;

            // Favorites apply only when the caller asks to show them and the PAM source supports
            // favorite vaults.
            var isFavoriteSupported = showFavoriteVault && dataSource.Pam.IsFavoritePamVaultSupported;

            if (reloadFavorite || FavoritesRepositoriesList is null)
                LoadFavoriteRepositories(dataSource);

            foreach (var pamVault in pamVaults)
            {
                if (pamVault is null)
                    continue;

                var nameLower = (pamVault.Name ?? string.Empty).ToLowerInvariant();

                if (!string.IsNullOrEmpty(filter) && !nameLower.Contains(filter)) 
                    continue;

                var entity = new FavoriteVaultEntity(pamVault) { IsFavoriteSupported = isFavoriteSupported };
                entity.IsFavorite = isFavoriteSupported && IsFavorite(entity.IDString, dataSource);

                if (entity.IsFavorite)
                {
                    entity.IsBeginGroup = isFirstFavorite;
                    isFirstFavorite = false;
                    favorite.Add(entity);
                }
                else
                {
                    entity.IsBeginGroup = isFirstOthers;
                    isFirstOthers = false;
                    others.Add(entity);
                }
            }

            FavoriteVaultEntities.AddRange(favorite);
            FavoriteVaultEntities.AddRange(others);
        }
        /// <summary>
        /// When only the None repository exists, a single None entity with favorites disabled is
        /// shown. Offline, repositories not allowed offline are skipped. The filter matches the
        /// name or the description, ignoring case. The two sections are built and marked the same
        /// way as in `LoadPamVaults`.
        /// </summary>
        public static void LoadVaults(DataSources.BaseConnectionDataSource dataSource, Entities.RepositoryEntity[]? repositorieEntities, bool reloadFavorite = false, string? filter = null, bool showFavoriteVault = false)
        {
            FavoriteVaultEntities.Clear();
            if (ArrayUtils.IsNullOrEmpty(repositorieEntities))
                return;

            if (dataSource.Context.HasOnlyNoneRepository())
            {
                FavoriteVaultEntities.Add(new FavoriteVaultEntity(GetNoneRepository()) { IsFavoriteSupported = false });
                return;
            }

            var favorite = new List<FavoriteVaultEntity>();
            var others = new List<FavoriteVaultEntity>();

            var isFirstFavorite = true;
            var isFirstOthers = true;

            if (reloadFavorite || FavoritesRepositoriesList is null)
                LoadFavoriteRepositories(dataSource);

            foreach (var repo in repositorieEntities)
            {
                if (repo is null)
                    continue;

                if (dataSource.IsOffline && !repo.IsAllowedOffline)
                    continue;

                var nameLower = (repo.Name ?? string.Empty).ToLowerInvariant();
                var descriptionLower = (repo.Description ?? string.Empty).ToLowerInvariant();

                if (!string.IsNullOrEmpty(filter) && !nameLower.Contains(filter, StringComparison.CurrentCultureIgnoreCase) && !descriptionLower.Contains(filter, StringComparison.CurrentCultureIgnoreCase))
                    continue;

                var entity = new FavoriteVaultEntity(repo);
                entity.IsFavorite = showFavoriteVault && IsFavorite(entity.IDString, dataSource);

                if (entity.IsFavorite)
                {
                    entity.IsBeginGroup = isFirstFavorite;
                    isFirstFavorite = false;
                    favorite.Add(entity);
                }
                else
                {
                    entity.IsBeginGroup = isFirstOthers;
                    isFirstOthers = false;
                    others.Add(entity);
                }
            }

            FavoriteVaultEntities.AddRange(favorite);
            FavoriteVaultEntities.AddRange(others);
        }

        /// <summary>
        /// The same steps as `AddToFavorites`, but removing the ID and clearing the entity's flag.
        /// </summary>
        public static void RemoveFromFavorites(string id, DataSources.BaseConnectionDataSource dataSource)
        {
            if (string.IsNullOrEmpty(id))
                return;

            if (FavoritesRepositoriesList is not null)
            {
                FavoritesRepositoriesList.Remove(id);
                dataSource.OfflineEngine!.FavoriteVaults = FavoritesRepositoriesList.FavoriteRepositories.ToArray();
                SaveFavoriteRepositories();
            }

            var entity = FavoriteVaultEntities.FirstOrDefault(e => e.IDString.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (entity is null)
                return;

            entity.IsFavorite = false;
        }
        /// <summary>
        /// Creates an empty list if none is loaded. Each save gets a fresh `CacheID`, which is
        /// written to the local file and, when roaming is supported, sent with the serialized list
        /// to the user's roaming settings.
        /// </summary>
        public static void SaveFavoriteRepositories()
        {
            if (FavoritesRepositoriesList is null)
                FavoritesRepositoriesList = new FavoriteRepositoriesList();

            FavoritesRepositoriesList.CacheID = Guid.NewGuid().ToString();

            SerializationManager.SaveObjectToFile(FileManager.CurrentFavoriteRepositoryListFileName(), FavoritesRepositoriesList);

            if (!ConnectionManager.DataSource.SupportRoamingRepositoryFavorites)
                return;

            var content = SerializationManager.SaveObjectToString(FavoritesRepositoriesList);
            
            ConnectionManager.DataSource.SaveUserRoamingSettings(UserRoamingSettingType.FavoritesRepositories, FavoritesRepositoriesList.CacheID, content);
        }

        /// <summary>
        /// Sends the current `CacheID`, or a new random one when there is no list. Returns null
        /// when the server returns nothing or any step throws; the exception is logged.
        /// </summary>
        private static FavoriteRepositoriesList? GetFavoritesRepositoriesFromServer(DataSources.BaseConnectionDataSource dataSource, FavoriteRepositoriesList? current)
        {
            try
            {
                var roaming = dataSource.GetUserRoamingSettings(UserRoamingSettingType.FavoritesRepositories, current?.CacheID ?? Guid.NewGuid().ToString());
                if (!string.IsNullOrEmpty(roaming))
                    return SerializationManager.LoadObjectFromString<FavoriteRepositoriesList>(roaming);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false, true);
            }

            return null;
        }

        /// <summary>
        /// Offline, the offline engine's copy is checked; online, the loaded list. Any missing
        /// piece gives false.
        /// </summary>
        private static bool IsFavorite(string? id, DataSources.BaseConnectionDataSource? dataSource)
        {
            if (dataSource is null)
                return false;

            return dataSource.IsOffline
                ? (dataSource.OfflineEngine?.FavoriteVaults?.Contains(id)).GetValueOrDefault()
                : (FavoritesRepositoriesList?.FavoriteRepositories?.Contains(id)).GetValueOrDefault();
        }

        #endregion

        /// <summary>
        /// The access check runs first. An empty ID is looked up as `Guid.Empty`, and an
        /// unparseable ID gives false. The repository must also be in the uncloned list of the
        /// current engine.
        /// </summary>
        public static bool HasAccessToRepositoryAndExists(string repositoryID)
        {
            var engine = ConnectionManager.DataSource.Engine;
            if (!engine.Context.HasAccessToRepository(repositoryID, false))
                return false;

            Guid repositoryIDGuid;
            if (string.IsNullOrEmpty(repositoryID))
                repositoryIDGuid = Guid.Empty;
            else if (!Guid.TryParse(repositoryID, out repositoryIDGuid))
                return false;

            return GetAllRepositories(engine, false).Any(r => r.ID == repositoryIDGuid);
        }
    }
}
