/*
 * Loads a data source's entries into a ConnectionEngine and keeps the shared IsReady flag in step
 * with that load. LoadConnectionsFromDataSource runs the sequence: two-factor unlock,
 * initialization, database upgrade, a first policy pass, registration, security loading, a second
 * policy pass, user overrides, access and repository checks, then fetching and merging connections
 * and saving the offline state. The other methods handle policy validation, settings loading,
 * offline fallback, override reloading, global vault loading and profiler logging. Many steps
 * abort by returning early or by throwing UserCancelConnectionException. The engine is passed by
 * ref because a repository change replaces it, and callers must continue with the new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Daldevel.Business;
using Daldevel.Clipboard;
using Daldevel.ClipboardAutoSaver;
using Daldevel.Host;
using Daldevel.Image;
using Daldevel.Logging.Formatters;
using Daldevel.Logging.Targets;
using Daldevel.Managers.VpnManagers;
using Daldevel.Microsoft;
using Daldevel.Network.Managers;
using Daldevel.Network.ScreenCapture;
using Daldevel.Network.Utils;
using Daldevel.NetworkManagement;
using Daldevel.NetworkManagement.Business.VPN;
using Daldevel.NetworkManagement.Managers.WebBrowserManager;
using Daldevel.Process;
using Daldevel.Protocols;
using Daldevel.PushShortcuts;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.AppInfos;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.BrowserExtension;
using Daldevel.RemoteDesktopManager.Business.Colors;
using Daldevel.RemoteDesktopManager.Business.Common;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Dropbox;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Generic;
using Daldevel.RemoteDesktopManager.Business.OneDrive;
using Daldevel.RemoteDesktopManager.Business.Plugins;
using Daldevel.RemoteDesktopManager.Business.RemoteManagement.Rdp;
using Daldevel.RemoteDesktopManager.Business.RemoteManagement.URLs;
using Daldevel.RemoteDesktopManager.Business.RemoteManagement.Vmrc;
using Daldevel.RemoteDesktopManager.Business.RemoteManagement.WakeOnLAN;
using Daldevel.RemoteDesktopManager.Business.SelectionEngines;
using Daldevel.RemoteDesktopManager.Business.SelectionEngines.Entries;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Helpers.Clipboards;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Protocols;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RemoteDesktopManager.UpdateHandle;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Wrappers;
using Daldevel.Security;
using Daldevel.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using EntryScript = Daldevel.RemoteDesktopManager.Business.SelectionEngines.Entries.EntryScript;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        #region Private Methods

        /// <summary>
        /// Engine is reassigned when the data source's repository changes, so the caller's
        /// reference follows it. hasChanged chooses a full settings reload and reprocessing over
        /// the cached settings, and it also decides whether connections are fetched at all.
        /// </summary>
        internal static void LoadConnectionsFromDataSource(ref ConnectionEngine engine, bool hasChanged)
        {
            // A null engine or a missing data source leaves everything untouched, including
            // IsReady.
            if(engine?.DataSource == null)
                return;

            using (DebugStopwatchManager.Create("LoadConnectionsFromDataSource"))
            {
                var dataSource = engine.DataSource;

                // This flag limits IsReady toggling, the database upgrade and security loading to
                // the current shared vault. IsReady is cleared here and set back only on the
                // repository auto-switch path, after a successful fetch, or in the no-change
                // branch.
                bool isCurrentShared = engine.IsCurrentSharedVault(dataSource);

                if (isCurrentShared)
                    IsReady = false;

                // The legacy two-factor unlock applies only to data sources that offer two-factor
                // but lack the newer security support. A failed or refused unlock stops the load.
                if (dataSource.IsTwoFactorAvailable &&
                    !dataSource.IsSecuritySupported)
                    if(!LockManager.EnsureDataSourceUnlockedTwoFactorLegacy(dataSource))
                        return;

                if(!dataSource.Initialize())
                    return;

                if(isCurrentShared && !DataSourceManager.UpgradeDatabase(engine))
                    return;

#region part 1
                // A false result means settings processing failed or the engine was swapped for
                // its offline engine, so nothing more is loaded into this engine.
                if (!ValidatePoliciesPart1(engine, hasChanged))
                    return;

                // A user change is consumed once here by clearing the flag, so the serial is taken
                // from the user only on the first load after that change.
                if (!RegistrationManager.IsReady() && SecurityManager.HasEditableUserChanged)
                {
                    RegistrationManager.TrySetSerialFromUser(engine);
                    SecurityManager.HasEditableUserChanged = false;
                }

                RegistrationManager.TrySetSerial(engine);

                // The registration check needs a logged-in, already upgraded data source. On a hub
                // it also needs the data source currency engine itself, so other hub engines do
                // not trigger it again.
                if (!RegistrationManager.IsReady() &&
                    dataSource.IsLogged && 
                    !(dataSource.Upgrader?.IsUpgradeRequired ?? false) &&
                    ((DataSourceManager.IsHub &&  engine == EngineCurrencyManager.DataSourceEngine) || !DataSourceManager.IsHub))
                    CheckRegistration();
#endregion
                
                // Security is loaded only for the current shared vault, after settings and
                // registration. A failure becomes an exception whose message names the logged
                // user.
                if (isCurrentShared && !engine.LoadSecurity())
                {
                    throw new UserSecurityConnectionException(string.Format(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials + "\r\n\r\n{0}", UIResources.lblUserName + ": " + dataSource.Security.CurrentLoggedUserName));
                }

#region part 2
                // The second pass runs after security is loaded because it depends on the loaded
                // user context.
                if (!ValidatePoliciesPart2(engine, hasChanged))
                    return; //DataSource changed so loop
#endregion

                // Overrides are loaded after security and settings, so the access check below sees
                // the final user rights.
                dataSource.LoadUserOverrides();
                
                LoadConnectionsFromDataSourceLogMessages(engine);

                // Without full access the method returns without throwing. UserAlreadyLostAccess
                // suppresses the message once, and is then cleared so that a later load shows it
                // again.
                if (!engine.Context.User.UserHasAccess(UserHasAccessMode.FullAccess))
                {
                    //The currency is no longer valid when the owner DataSource is in offline, but may still have access when exited offline.
                    if (!engine.Context.UserAlreadyLostAccess && !dataSource.IsGoingOnline)
                        UIManager.ShowMessage(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);

                    engine.Context.UserAlreadyLostAccess = false;

                    return; //We don't want to break the connection
                }

                // When the engine sits on the none repository but a real one exists, the first
                // real repository by name is chosen (for example "Beta" and "Alpha" gives
                // "Alpha"). It is switched to immediately, and this load then continues.
                if (RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID))
                {
                    if (engine.Context.Repositories.Any(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)))
                    {
                        RepositoryEntity repositoryEntity = engine.Context.Repositories.Where(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)).OrderBy(r => r.Name).First();

                        //Need to reload because we need to calculate security for user vault using the repo
                        ChangeDataSourceRepository(dataSource.ID, repositoryEntity.ID);
                    }
                }

                ContextSubDataSource ctxt = engine.Context;

                // Repository access is checked only for Normal vault mode. Two outcomes follow:
                // falling back to the none repository and reloading in place, or scheduling a
                // switch and cancelling.
                if(dataSource.VaultMode == VaultMode.Normal && !ctxt.HasAccessToRepository(engine.RepositoryID, dataSource.Security.IsRepositorySupported))
                {
                    var repos = ctxt.Repositories;
                    if (repos.IsNullOrEmpty() || repos.Length == 1 && RepositoryConsts.IsNoneRepositoryID(repos[0].ID))
                    {
                        //We don't have access to any repo due to missing mapping
                        dataSource.RepositoryID = RepositoryConsts.NoneRepositoryID.ToString();
                        // The data source now hands out the engine for the none repository.
                        // Setting hasChanged forces the full connection fetch below for that
                        // engine.
                        engine = dataSource.Engine;
                        hasChanged = true;
                    }
                    else
                    {
                        // IsReady is restored before the cancel exception, so the current engine
                        // stays usable if the user cancels.
                        if (isCurrentShared)
                            IsReady = true; //This will allow to continue with the current engine when the user will cancel the connection
                        
                        //Auto switch repo
                        RepositoryEntity repositoryEntity = repos.Where(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)).OrderBy(r => r.Name).First();

                        // The IDs are copied into locals so the deferred delegate does not read
                        // the engine, which may have changed by the time it runs.
                        var repoID = repositoryEntity.ID;
                        var dataSourceId = engine.DataSourceID;

                        // The repository ID is set on the data source right away. The persisted
                        // options, the repository manager and the UI are updated by the pushed
                        // ChangeDataSourceRepository call.
                        engine.DataSource.RepositoryID = repositoryEntity.IDString;
                        // Unlike the none-repository case above, the switch is queued through
                        // ThreadManager instead of being called inline.
                        ThreadManager.Push(delegate
                        {
                            ChangeDataSourceRepository(dataSourceId, repoID);
                        }, 100);

                        // Throwing aborts this load so that the queued repository switch performs
                        // the reload instead.
                        throw new UserCancelConnectionException();
                    }
                }

                    if (hasChanged) //Is false if the datasource is not in offline mode and DB is over its storage capacity
                {
                    Connection[] connectionList;
                    using (DebugStopwatchManager.Create("GetConnections"))
                    {
                        // GetConnections can change the data source's repository. Comparing the ID
                        // before and after detects this, and the engine is then swapped for the
                        // one bound to the new repository.
                        string repoID = dataSource.RepositoryID;
                        connectionList = dataSource.GetConnections(engine);
                        if (repoID != dataSource.RepositoryID)
                        {
                            engine = dataSource.Engine;
                        }

                        // PAM descriptors are reloaded only for identity-template vaults on data
                        // sources that support any-identity templates.
                        if (dataSource.PamAnyIdentityTemplate.IsSupported && engine.Repository.RepositorySettings.VaultContentType == VaultContentType.IdentityTemplate)
                        {
                            PamProviderTypeManager.ReloadDescriptors();
                        }

                        engine.SetConnectionsPrivateVaultModeIfRequired();

                        if (dataSource.VaultMode == VaultMode.Normal)
                        {
                            // XML data sources are marked ready, and the master key is handled
                            // only once per data source through HasPromptedForMasterKey.
                            if (dataSource is BaseXmlConnectionDataSource xmlDataSource)
                            {
                                xmlDataSource.IsReady = true;

                                if (!xmlDataSource.HasPromptedForMasterKey && xmlDataSource.SupportMasterKey)
                                {
                                    // With no stored master key, the user is prompted only if
                                    // prompting is enabled and no password is set; the dialog
                                    // result becomes the prompted flag. With a stored key, the
                                    // password is taken from it and the flag is set directly.
                                    if (xmlDataSource.MasterKey.IsNullOrEmpty())
                                    {
                                        if (xmlDataSource.PromptForMasterKeyPassword && string.IsNullOrWhiteSpace(xmlDataSource.MasterKeyPassword))
                                            dataSource.HasPromptedForMasterKey = ActionManager.ChangeMasterKey();
                                    }
                                    else
                                    {
                                        xmlDataSource.MasterKeyPassword = xmlDataSource.MasterKey.FromSecureString();
                                        dataSource.HasPromptedForMasterKey = true;
                                    }

                                    // The stored copy in the sensitive options is replaced by this
                                    // instance, so the master key state just set is what the
                                    // options hold.
                                    var selectedDataSource = OptionManager.OptionSensitive.DataSources.FirstOrDefault(d => Guid.Equals(d.ID, dataSource.ID));
                                    OptionManager.OptionSensitive.RemoveDataSource(selectedDataSource);
                                    OptionManager.OptionSensitive.AddOrUpdateDataSource(xmlDataSource);
                                }
                            }
                        }

                        // A null list returns before IsReady is restored, before the merge and
                        // before OfflineManager.Save.
                        if (connectionList == null)
                        {
                            LogManager.LogDebug(MsgResources.UnableToRetrieveEntries);
                            return;
                        }

                        // Only a RootSession entry whose OfflineAction is set replaces the
                        // engine's root connection. Otherwise the existing root connection is
                        // kept.
                        var rootConnection = connectionList.FirstOrDefault(c => c.ConnectionType == ConnectionType.RootSession && c.OfflineAction != OfflineAction.Unset);

                        if (rootConnection != null)
                        {
                            engine.RootConnection = rootConnection;
                        }
                    }

                    if (isCurrentShared)
                        IsReady = true;

                    // The logged user name is recorded only when the offline engine has none yet,
                    // so an existing offline user name is kept.
                    if (engine.OfflineEngine.OfflineUserName.IsNullOrEmpty())
                        engine.OfflineEngine.OfflineUserName = dataSource.Security.CurrentLoggedUserName;

                    // Cached formatted names are reset after the merge because the set of entries
                    // may have changed.
                    MergeConnections(engine, dataSource, connectionList);
                    engine.ResetNameFormatted();
                }
                else
                {
                    // Without changes no connections are fetched, and IsReady is set for any
                    // engine, whether or not it is the current shared vault.
                    IsReady = true;
                }
                // The offline state is saved on every path that did not return or throw earlier.
                OfflineManager.Save(engine);
            }

            // The data source is looked up by ID in the sensitive options rather than through an
            // engine reference, so the call still works after the engine was replaced; an unknown
            // ID does nothing. The new repository is persisted, made current, shown in the main
            // form, and then a forced full reload of that data source's engine runs.
            static void ChangeDataSourceRepository(Guid dataSourceID, Guid repoID)
            {
                BaseConnectionDataSource ds = OptionManager.OptionSensitive.DataSources.FirstOrDefault(d => d.ID == dataSourceID);
                if (ds == null)
                    return;

                ds.RepositoryID = repoID.ToString();
                OptionManager.SaveOptionsSensitive();
                RepositoryManager.ChangeRepository(repoID);
                UIManager.FrmMain.RefreshRepositories();
                ActionManager.RefreshConnections(
                    thumbnailGeneration: false,
                    onlyQuickAccess: false,
                    forceRefresh: true,
                    forceReload: true,
                    engine: ds.Engine,
                    refreshConnectionMode: RefreshConnectionsMode.Normal
                );
            }
        }

        /// <summary>
        /// Cache diagnostics are written only when intelligent caching is on and the profiler is at
        /// the CacheDebug level. The dataSource argument defaults to the engine's own data source.
        /// </summary>
        internal static void LogConnectionCacheInfo(ConnectionEngine engine, BaseConnectionDataSource dataSource = null)
        {
            if (engine == null)
                return;

            dataSource = dataSource ?? engine.DataSource;
            if (dataSource == null)
                return;

            if (!dataSource.IsIntelligentCachingEnabled)
                return;

            if (!ProfileManager.IsProfilerLevel(ProfilerLevel.CacheDebug))
                return;

            // The cache version byte array is written as hex with a 0x prefix.
            ProfileManager.LogDebug($"Version: 0x{engine.ConnectionCacheVersion.ByteArrayToHexString()}", ProfilerLevel.CacheDebug);
            ProfileManager.LogDebug($"CacheID: {engine.ConnectionCacheID}", ProfilerLevel.CacheDebug);
        }

        /// <summary>
        /// Builds a one-line label for the load. For the UI engine on repository "Main" it reads
        /// "UI - [TypeName : DataSource] - [Main] - OfflineMode - Bit". The UI prefix, the
        /// repository part and the bit part are each left out when not applicable, and "[Null]" is
        /// returned when there is no data source.
        /// </summary>
        private static string GetLoadConnectionsDetailText(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource == null)
                return "[Null]";

            string uiPrefixText = engine == EngineCurrencyManager.CurrentUIEngine ? "UI - " : string.Empty;
            string bitText = SystemManager.RunningArchitectureBit.IsNullOrEmpty() ? string.Empty : " - " + SystemManager.RunningArchitectureBit;

            string offlineText = engine.GetOfflineMode().ToString();
            string repoText = string.IsNullOrEmpty(engine.Repository?.Name) ? string.Empty : " - [" + engine.Repository?.Name + "]";

            return $@"{uiPrefixText}[{dataSource.TypeName} : {dataSource}]{repoText} - {offlineText}{bitText}";
        }

        /// <summary>
        /// An unreachable data source always ends the current load with
        /// UserCancelConnectionException. Before that, it may switch to offline mode automatically
        /// (AutoGoOffline) or after the user answers yes, and only when the engine offers offline
        /// mode.
        /// </summary>
        private static void GoOfflineIfDataSourceIsNotAvailable(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource == null)
                return;

            if(!DataSourceManager.IsDataSourceOnline(dataSource))
            {
                if (engine.OfflineModeAvailable() &&
                    (dataSource.AutoGoOffline || UIManager.ShowYesNoQuestionMessage(MsgResources.TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode) == DialogResult.Yes))
                {
                    dataSource.HasVerifiedPromptForOfflineMode = true; //To prevent prompting over and over in LoadConnections

                    OfflineManager.GoOffline(engine, true);

                    // IsReady is set only when the switch to offline actually took effect.
                    if (OfflineManager.IsOffline)
                    {
                        IsReady = true;
                    }
                }
                else
                {
                    UIManager.ShowErrorMessage(MsgResources.TheDataSourceIsOffline);
                }

                throw new UserCancelConnectionException();
            }

            // A reachable data source can still cancel the load when the offline-mode prompt check
            // asks for it.
            if(CheckPromptForOfflineMode(engine))
                throw new UserCancelConnectionException();
        }

        /// <summary>
        /// Returns whether this data source counts as the loaded one. For a hub with a user vault,
        /// the user vault ID is compared. For a hub private data source, the parent ID is compared.
        /// Otherwise the data source's own ID is compared, which also covers a hub whose user vault
        /// is null or does not match.
        /// </summary>
        private static bool IsLoadedDataSource(BaseConnectionDataSource dataSource)
        {
            switch (dataSource)
            {
                case null:
                    return false;
                case HubConnectionDataSource hubDs when hubDs.UserVaultDataSource != null && LoadedDataSourceID.Equals(hubDs.UserVaultDataSource.ID):
                case HubPrivateConnectionDataSource ds when LoadedDataSourceID.Equals(ds.Parent.ID):
                    return true;
                default:
                    return LoadedDataSourceID == dataSource.ID;
            }
        }

        /// <summary>
        /// Returns true only when overrides were actually reloaded, which happens only for the
        /// current shared vault and only when they changed.
        /// </summary>
        private static bool LoadConnectionOverrides(BaseConnectionDataSource dataSource, ConnectionEngine engine)
        {
            if (dataSource == null || engine == null)
                return false;

            if (!engine.IsCurrentSharedVault(dataSource))
                return false;
            
            using (DebugStopwatchManager.Create("Load connection overrides"))
            {
                using (var sw = DebugStopwatchManager.Create("Has changes"))
                {
                    if (!HasConnectionOverridesChanged(dataSource))
                        return false;
                }

                using (var sw = DebugStopwatchManager.Create("Reload"))
                {
                    // After the override string is replaced, every connection's override mode is
                    // reset so it is recomputed from the new overrides. Null list entries are
                    // skipped.
                    dataSource.Context.UserOverride.ConnectionUserOverridesSaverString = dataSource.Security.GetConnectionOverrides();
                    dataSource.Engine.InternalConnectionList.List.ForEach(c => { c?.ResetOverrideMode(); });
                    return true;
                }
            }
        }

        /// <summary>
        /// Writes the chain of sources that decide the offline mode, in order: effective mode,
        /// offline manager details, group policy, data source settings, user settings, data source
        /// configuration and vault. It does this only at the OfflineMode profiler level and for
        /// data sources that support offline mode.
        /// </summary>
        private static void LoadConnectionsFromDataSourceLogMessages(ConnectionEngine engine)
        {
            if (!BusinessManager.OptionService.IsProfilerLevel(ProfilerLevel.OfflineMode))
                return;

            BaseConnectionDataSource dataSource = engine?.DataSource;

            if (dataSource == null)
            {
                ProfileManager.LogDebug("> dataSource : null", ProfilerLevel.OfflineMode);
                return;
            }

            if (!dataSource.SupportOfflineMode)
                return;

            string str;

            ProfileManager.LogDebug($"> {UIResources.lblOfflineMode} : {engine.GetOfflineMode()}", ProfilerLevel.OfflineMode);

            OfflineManager.OfflineModeLogMessages(engine);

            ProfileManager.LogDebug($"> {UIResources.lblGroupPolicySettings} : {PolicyManager.Policy.OfflineMode}", ProfilerLevel.OfflineMode);
            ProfileManager.LogDebug($"> {UIResources.lblDataSourceSettings} : {engine.DataSourceSettings?.OfflineMode}", ProfilerLevel.OfflineMode);
            ProfileManager.LogDebug($"> {UIResources.lblUserSettings} : {dataSource.Context.CustomSecurity.OfflineMode}", ProfilerLevel.OfflineMode);

            // For Local or UseCache the caching mode is more telling, so it is shown instead of
            // the offline mode itself.
            str = dataSource.OfflineMode == OfflineMode.Local || dataSource.OfflineMode == OfflineMode.UseCache ? dataSource.CachingMode.GetEnumText() : dataSource.OfflineMode.GetEnumText();
            ProfileManager.LogDebug($"> {UIResources.lblDataSourceConfig} : {str}", ProfilerLevel.OfflineMode);

            // A missing repository is reported as allowing offline use.
            str = engine.Repository == null || engine.Repository.IsAllowedOffline ? UIResources.lblAllowOffline : BusinessResources.OfflineMode_Disabled;
            ProfileManager.LogDebug($"> {UIResources.lblVault} : {str}", ProfilerLevel.OfflineMode);
        }

        /// <summary>
        /// Engine must be non-null. Its data source is read without a check, and the offline lines
        /// are written only at the OfflineMode profiler level.
        /// </summary>
        private static void LoadConnectionsLogDebug(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine.DataSource;

            if (ProfileManager.IsProfilerLevel(ProfilerLevel.OfflineMode))
            {
                ProfileManager.LogDebug($@"Offline Mode : {engine.GetOfflineMode()}", ProfilerLevel.OfflineMode);
                ProfileManager.LogDebug($@"Caching Mode : {dataSource.CachingMode}", ProfilerLevel.OfflineMode);
                ProfileManager.LogDebug($@"Caching Type : {dataSource.SessionCachingType}", ProfilerLevel.OfflineMode);
            }

            LogConnectionCacheInfo(engine, dataSource);
        }

        /// <summary>
        /// Engine.DataSource is used without a null check. Settings are saved offline before
        /// policies are applied, and a policy rejection cancels the whole load by exception instead
        /// of returning false.
        /// </summary>
        private static void LoadDataSourceSettingsFromDataSource(ConnectionEngine engine)
        {
            if (engine == null)
                return;

            using (DebugStopwatchManager.Create("LoadDataSourceSettings"))
            {
                engine.DataSource.LoadDataSourceSettings();
                OfflineManager.Save(engine);

                if (!DataSourceManager.ApplyPolicies(engine.DataSourceSettings, true))
                {
                    throw new UserCancelConnectionException();
                }
            }
        }

        /// <summary>
        /// Applies only to the current shared vault of a data source that supports a global vault.
        /// The global engine is filled from offline data first and then loaded live, which may
        /// replace it.
        /// </summary>
        private static void LoadGlobal(ConnectionEngine engine, BaseConnectionDataSource dataSource)
        {
            if (!dataSource.IsGlobalVaultSupported)
                return;

            if (!engine.IsCurrentSharedVault(dataSource))
                return;

            var globalEngine = dataSource.GlobalVaultDataSource.Engine;

            LoadConnectionsFromOffline(globalEngine, false);
            LoadConnections(ref globalEngine);
        }

        /// <summary>
        /// Passing null to InvokeRepositoryChanged forces the management folder to reload. The root
        /// master password is checked only when a real repository is selected.
        /// </summary>
        private static void LoadRepositoryAndValidatePassword(ConnectionEngine engine)
        {
            if (!engine.IsCurrentSharedVault(engine.DataSource))
                return;

            RepositoryManager.InvokeRepositoryChanged(null); //Force a reload of the management folder
            UIManager.FrmMain?.RefreshRepositories();

            if (!RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID))
                RepositoryManager.CheckRootMasterPassword(engine.DataSource);
        }

        /// <summary>
        /// Intelligent caching merges the fetched list into the existing entries; otherwise the
        /// list replaces them. The stopwatch label names the path and the mode, for example
        /// "DoMergeConnections - &lt;offline mode&gt;".
        /// </summary>
        private static void MergeConnections(ConnectionEngine engine, BaseConnectionDataSource datasource, Connection[] connectionList)
        {
            bool isMerge = datasource.IsIntelligentCachingEnabled;
            string doString = isMerge ? "Merge" : "Set";
            using (DebugStopwatchManager.Create($"Do{doString}Connections - {engine.GetOfflineMode()}"))
            {
                if (isMerge)
                {
                    DoMergeConnections(engine, connectionList, true);
                }
                else
                {
                    DoSetConnections(engine, connectionList);
                }
            }
        }

        /// <summary>
        /// Non-Normal vault modes share their parent's cache ID and skip settings work. With
        /// changes, settings are fully loaded and processed. Without changes, they are loaded only
        /// if not yet loaded, and policies are applied with false. A policy rejection throws
        /// instead of returning false.
        /// </summary>
        private static bool ValidatePoliciesPart1(ConnectionEngine engine, bool hasChanged)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;

            if(dataSource == null)
                return false;

            if (dataSource.VaultMode != VaultMode.Normal)
            {
                engine.ConnectionCacheID = dataSource.VaultModeParentDataSource.Engine.ConnectionCacheID;
                return true;
            }

            if (hasChanged)
            {
                LoadDataSourceSettingsFromDataSource(engine);
                // Loading settings can switch the engine to offline mode. The load then stops
                // here, since the offline engine now stands in for this one.
                if (OfflineManager.IsOffline) //Verifying if the engine was updated with the offline engine
                    return false;

                if (!ProcessDataSourceSettingsPart1(engine, true))
                    return false;
            }
            else
            {
                using (DebugStopwatchManager.Create("LoadDataSourceSettings - NoChange"))
                {
                    if (!engine.Context.IsDataSourceSettingsLoaded)
                    {
                        dataSource.LoadDataSourceSettings();
                    }
                }

                if (!DataSourceManager.ApplyPolicies(engine.DataSourceSettings, false))
                {
                    throw new UserCancelConnectionException();
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors the first pass for non-Normal vault modes. Without changes it succeeds at once,
        /// and it stops when the engine has gone offline or the second settings step fails.
        /// </summary>
        private static bool ValidatePoliciesPart2(ConnectionEngine engine, bool hasChanged)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;
            if(dataSource == null)
                return false;
            
            if (dataSource.VaultMode != VaultMode.Normal)
            {
                engine.ConnectionCacheID = dataSource.VaultModeParentDataSource.Engine.ConnectionCacheID;
                return  true;
            }

            if (!hasChanged)
                return true;

            if (OfflineManager.IsOffline) //Verifying if the engine was updated with the offline engine
                return false;

            if (!ProcessDataSourceSettingsPart2(engine, true))
                return false;

            return true;
        }

        /// <summary>
        /// Acts only when the VPN has an existing session ID. The proxy for that session is
        /// injected into the connection, and the credentials from the VPN credential connection are
        /// prepared with the Vault destination. It returns true on both paths.
        /// </summary>
        public static bool PrepareProxyTunnelVPN(Connection connection, BaseConnectionDataSource dataSource)
        {
            if(!connection.VPN.ExistingSessionID.IsNullOrEmpty())
            {
                var substitutionCredentialsConnectionID = connection.VPN.VPNCredentialConnectionID;
                WebBrowserManager.InjectProxy(connection, connection.VPN.ExistingSessionID);
                CredentialTypeManager.PrepareCredentials(
                    connection, 
                    substitutionCredentialsConnectionID,                     
                    CredentialRepositoryDestination.Vault);
            }

            return true;
        }

        #endregion PrepareProxyTunnelVPN
    }
}
