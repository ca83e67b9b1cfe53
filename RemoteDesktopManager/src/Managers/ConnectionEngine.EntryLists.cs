/*
 * Exposes the engine's derived views over its entry list: the data source it belongs to,
 * vault-role engines, filtered arrays of entries, and read-only, ready and offline state. The data
 * source is resolved lazily through a weak reference and is the root of most other members.
 * Global-vault lists are delegated to the global vault data source's engine when this engine is
 * not global. On the global engine they are filtered from ConnectionsAll once and kept in fields.
 * Most list getters filter InternalConnectionList.List or ConnectionWithSubConnections, log any
 * exception at debug level and return an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Newtonsoft.Json;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Hub.Clients;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
    {
        /// <summary>
        /// Tries the weak reference first. On a miss it looks for a registered data source whose ID
        /// equals DataSourceID, then for a hub data source whose UserVaultId equals it, and hands a
        /// match to SetDataSource. If neither matches, the result is null. IsOffline, OfflineMode
        /// and IsConnectionStateManagerSupported check for that null.
        /// </summary>
        public BaseConnectionDataSource DataSource
        {
            get
            {
                if (!this.weakDataSource.TryGetTarget(out var dataSource))
                {
                    // The user-vault lookup runs only when no data source has this ID, so an ID
                    // match always takes precedence.
                    dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.ID == this.DataSourceID) ??
                                 DataSourceManager.DataSources.OfType<HubConnectionDataSource>().FirstOrDefault(d => d.UserVaultId == this.DataSourceID); // try to find the user vault of the user
                    if (dataSource != null)
                    {
                        this.SetDataSource(dataSource);
                    }
                }

                return dataSource;
            }
        }

        /// <summary>
        /// Reads DataSource without a null check, so it needs a resolvable data source.
        /// </summary>
        public ConnectionDataSourceDestination DataSourceDestination => this.DataSource.UserVaultMode ? ConnectionDataSourceDestination.UserVaultMode : ConnectionDataSourceDestination.DataSource;

        public Guid DataSourceID { get; private set; } = Guid.Empty;

        public DataSourceSettings DataSourceSettings => this.Context.DataSourceSettings;

        /// <summary>
        /// Returns this engine when it is in default vault mode. Otherwise it returns the engine of
        /// the data source's vault-mode parent when there is one, falling back to the data source's
        /// own engine.
        /// </summary>
        public ConnectionEngine DefaultEngine
        {
            get
            {
                if (this.DefaultVaultMode)
                {
                    return this;
                }

                var dataSource = this.DataSource;
                return dataSource.VaultModeParentDataSource != null ? dataSource.VaultModeParentDataSource.Engine : dataSource.Engine;
            }
        }

        public bool DefaultVaultMode => this.VaultMode == VaultMode.Default;

        /// <summary>
        /// Same shape as most list getters here: filter the entry list, and on any exception log at
        /// debug level and return an empty array instead of throwing.
        /// </summary>
        public Connection[] Documents
        {
            get
            {
                try
                {
                    return this.InternalConnectionList.List
                        .Where(connection => ConnectionDefinitionManager.IsDocumentType(connection)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Collects the sessions that other entries reuse as their VPN through an existing-session
        /// ID. Only non-template, non-VPN entries with a VPN mode other than None are considered.
        /// </summary>
        public Connection[] ExistingSessionAsVPNs
        {
            get
            {
                var list = new List<Connection>();

                foreach (var connection in this.InternalConnectionList.List)
                {
                    if (!connection.SharedTemplate && connection.ConnectionType != ConnectionType.VPN && connection.VPN.Mode != VPNMode.None && !string.IsNullOrEmpty(connection.VPN.ExistingSessionID))
                    {
                        // An ID that resolves to no entry is skipped.
                        var existingSession = this.FindConnection(connection.VPN.ExistingSessionID);

                        // Deduplicates by reference. For example, if entries A and B both point at
                        // session X, the result is just [X].
                        if (existingSession != null && list.IndexOf(existingSession) < 0)
                        {
                            list.Add(existingSession);
                        }
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Returns empty when PrivateConnectionManager.IsCurrent and either the settings disallow
        /// the global vault inside the user vault or policy disables it. The same gate guards the
        /// other global VPN, contact and macro lists.
        /// </summary>
        public Connection[] GlobalContacts
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }

                // A non-global engine forwards to the global vault's engine, which re-runs the
                // gate against its own settings. The global engine filters ConnectionsAll on the
                // first read, stores the array in globalContacts and returns it on later reads.
                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalContacts
                    : this.globalContacts ??= this.ConnectionsAll.Where(ConnectionDefinitionManager.IsGlobalContact).ToArray();
            }
        }

        /// <summary>
        /// Not cached. Each read copies GlobalContacts into a new list and passes it to
        /// InjectGlobalGroups.
        /// </summary>
        public Connection[] GlobalContactsWithGroups
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }
                

                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalContactsWithGroups
                    : this.InjectGlobalGroups(this.GlobalContacts.ToList());
            }
        }

        /// <summary>
        /// Same delegate-or-cache pattern as GlobalContacts, but with no user-vault gate.
        /// </summary>
        public Connection[] GlobalCustomImages
        {
            get
            {
                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalCustomImages
                    : this.globalCustomImages ??= this.ConnectionsAll.Where(ConnectionDefinitionManager.IsGlobalCustomImage).ToArray();
            }
        }

        /// <summary>
        /// Tests this engine's VaultMode, unlike the list getters, which test the data source's
        /// VaultMode. A non-global engine is looked up through EngineCurrencyManager with the
        /// global repository ID.
        /// </summary>
        public ConnectionEngine GlobalEngine
        {
            get
            {
                return this.VaultMode == VaultMode.Global ? this : EngineCurrencyManager.Engine(this.DataSource, RepositoryManager.GlobalRepositoryID);
            }
        }

        /// <summary>
        /// Narrows GlobalMacroScriptTools, which applies the same gate again and supplies the
        /// cached or delegated array.
        /// </summary>
        public Connection[] GlobalMacroOrScriptOnly
        {
            get
            {
                try
                {
                    if (PrivateConnectionManager.IsCurrent
                        && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                    {
                        return Array.Empty<Connection>();
                    }
                    return this.GlobalMacroScriptTools
                        .Where(SessionToolManager.IsMacroOrScriptOnly).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public Connection[] GlobalMacros
        {
            get
            {
                try
                {
                    if (PrivateConnectionManager.IsCurrent
                        && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                    {
                        return Array.Empty<Connection>();
                    }
                    
                    return this.GlobalMacroScriptTools
                        .Where(SessionToolManager.IsMacro).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Base set for GlobalMacros and GlobalMacroOrScriptOnly. On the global engine it is
        /// filtered once into globalMacroScriptTools.
        /// </summary>
        public Connection[] GlobalMacroScriptTools
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }

                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalMacroScriptTools
                    : this.globalMacroScriptTools ??= this.ConnectionsAll.Where(ConnectionDefinitionManager.IsGlobalMacroScriptTool).ToArray();
            }
        }

        public Connection[] GlobalMacroScriptToolsWithGroups
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }
                

                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalMacroScriptToolsWithGroups
                    : this.InjectGlobalGroups(this.GlobalMacroScriptTools.ToList());
            }
        }

        /// <summary>
        /// No vault-mode delegation; the providers come from the data source's Pam object. If that
        /// call throws, nothing is stored and an empty array is returned, so the next read tries
        /// again.
        /// </summary>
        public Connection[] GlobalPamProviders
        {
            get
            {
                try
                {
                    return this.globalPAMProviders ??= DataSource.Pam.GetGlobalPamProviders();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Tuples compare by value, so two providers with the same PAM type and identity template
        /// ID produce a single pair.
        /// </summary>
        public (PamConnectionType Type, string? IdentityTemplateID)[] GlobalPamProviderTypes
        {
            get
            {
                return this.GlobalPamProviders.Select(x => (x.PAMProvider.PamType, x.PAMProvider.AnyIdentityTemplateID)).Distinct().ToArray();
            }
        }

        public bool GlobalVaultMode => this.VaultMode == VaultMode.Global;

        /// <summary>
        /// Same delegate-or-cache pattern, caching into globalVPNs on the global engine.
        /// </summary>
        public Connection[] GlobalVPNs
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }

                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalVPNs
                    : this.globalVPNs ??= this.ConnectionsAll.Where(ConnectionDefinitionManager.IsGlobalVPNType).ToArray();
            }
        }

        /// <summary>
        /// Like GlobalContactsWithGroups, it rebuilds on every read from a copy of GlobalVPNs.
        /// </summary>
        public Connection[] GlobalVPNsWithGroups
        {
            get
            {
                if (PrivateConnectionManager.IsCurrent
                    && (!this.DataSourceSettings.AllowGlobalVaultInUserVault || PolicyManager.Policy.DisableGlobalVaultInUserVault))
                {
                    return Array.Empty<Connection>();
                }

                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.GlobalVPNsWithGroups
                    : this.InjectGlobalGroups(this.GlobalVPNs.ToList());
            }
        }

        public Connection[] Groups
        {
            get
            {
                try
                {
                    return this.InternalConnectionList.List
                        .Where(connection => ConnectionDefinitionManager.IsGroupType(connection)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Group entries keyed by string. The dictionary is the one held by InternalConnectionList,
        /// not a copy built here.
        /// </summary>
        public Dictionary<string, Connection> GroupsCached => this.InternalConnectionList.GroupsCached;

        /// <summary>
        /// Delegates to the global vault engine. On the global engine it scans ConnectionsAll for
        /// any shared template on each read, with no caching.
        /// </summary>
        public bool HasTemplates
        {
            get
            {
                return this.DataSource.VaultMode != VaultMode.Global
                    ? this.DataSource.GlobalVaultDataSource.Engine.HasTemplates
                    : this.ConnectionsAll.Any(ConnectionDefinitionManager.IsSharedTemplateType);
            }
        }

        /// <summary>
        /// Draws from ConnectionWithSubConnections, so host sub-entries are included. Shared
        /// templates are excluded.
        /// </summary>
        public Connection[] Hosts
        {
            get
            {
                try
                {
                    return this.ConnectionWithSubConnections.Where(connection => !connection.SharedTemplate && connection.ConnectionType == ConnectionType.Host).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public bool IsAdminOrVaultOwner => this.IsVaultOwner || this.Context.IsAdministrator;

        /// <summary>
        /// All four conditions must hold. A null data source, unsupported state tracking, settings
        /// that disallow connection states, or a user-vault engine each yield false.
        /// </summary>
        public bool IsConnectionStateManagerSupported
        {
            get
            {
                var dataSource = DataSource;
                return dataSource != null && dataSource.State.IsSupported && dataSource.Context.DataSourceSettings.AllowConnectionStates && !this.IsPrivate;
            }
        }

        public bool IsDataSourceSettingsLoaded => this.DataSource.IsDataSourceSettingsLoaded;

        public bool IsDefault => this.DataSource.VaultMode == VaultMode.Default;

        public bool IsGlobal => this.DataSource.VaultMode == VaultMode.Global;

        public bool IsNoneRepository => RepositoryConsts.IsNoneRepositoryID(this.RepositoryID);

        /// <summary>
        /// A null data source makes this false, so an unresolved engine counts as online.
        /// </summary>
        public bool IsOffline => this.DataSource?.IsOffline == true;

        /// <summary>
        /// For example, offline with AllowOfflineEdit set gives true; online gives true whatever
        /// AllowOfflineEdit is.
        /// </summary>
        public bool IsOnlineOrWritableOffline => !this.IsOffline || this.AllowOfflineEdit;

        public bool IsPrivate => this.UserVaultMode;

        /// <summary>
        /// Conditions are checked in order and the first true one wins: data source read-only,
        /// major-version mismatch, then offline without offline edit.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (this.DataSource.IsReadOnly)
                {
                    return true;
                }

                // The version-mismatch lock applies only when the settings choose ReadOnly for
                // mismatches, the data source reports that mismatch, and this is not a development
                // computer.
                if (this.DataSourceSettings.MajorVersionMismatchMode == MajorVersionMismatchMode.ReadOnly 
                    && this.DataSource.IsReadOnlyFromMajorVersionMismatch && !SystemManager.IsDevelopmentComputer)
                {
                    return true;
                }

                if (!this.IsOnlineOrWritableOffline)
                {
                    return true;
                }

                return this.UserVaultMode && this.DataSource.IsReadOnly;
            }
        }

        /// <summary>
        /// Requires the data source to be ready or offline and a real repository, except that a
        /// private engine may sit on the none repository. RegistrationManager then has the final
        /// say.
        /// </summary>
        public bool IsReadyOrOffline
        {
            get
            {
                if (!this.DataSource.IsReadyOrOffline)
                {
                    return false;
                }

                if (this.IsNoneRepository && !this.IsPrivate)
                {
                    return false;
                }

                return RegistrationManager.IsReady(this);
            }
        }

        /// <summary>
        /// Settable flag that, together with Context.IsAdministrator, drives IsAdminOrVaultOwner.
        /// </summary>
        public bool IsVaultOwner { get; set; } = false;

        public Connection[] ITAssets
        {
            get
            {
                try
                {
                    // Keeps non-template data entries whose data entry has the Server or Computer
                    // type, including sub-entries.
                    return this.ConnectionWithSubConnections.Where(connection => !connection.SharedTemplate && connection.ConnectionType == ConnectionType.DataEntry && (connection.DataEntry.HasType(global::Daldevel.RemoteDesktopManager.DataEntryConnectionType.Server) || connection.DataEntry.HasType(global::Daldevel.RemoteDesktopManager.DataEntryConnectionType.Computer))).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Null-conditional, so this is null when DataSourceSettings is null.
        /// </summary>
        public DataSourceLicense[] Licenses => this.DataSourceSettings?.Licenses;

        /// <summary>
        /// On a global data source it returns the global list, which carries the user-vault gate.
        /// Otherwise it filters this engine's own list and skips shared templates.
        /// </summary>
        public Connection[] MacroOrScriptOnly
        {
            get
            {
                try
                {
                    if (this.DataSource.VaultMode == VaultMode.Global)
                    {
                        return this.GlobalMacroOrScriptOnly;
                    }

                    return this.InternalConnectionList.List
                        .Where(
                            connection => !connection.SharedTemplate && SessionToolManager.IsMacroOrScriptOnly(connection))
                        .ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public Connection[] Macros
        {
            get
            {
                try
                {
                    if (this.DataSource.VaultMode == VaultMode.Global)
                    {
                        return this.GlobalMacros;
                    }

                    return this.InternalConnectionList.List
                        .Where(connection => !connection.SharedTemplate && SessionToolManager.IsMacro(connection))
                        .ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public Connection[] MacroScriptTools
        {
            get
            {
                try
                {
                    if (this.DataSource.VaultMode == VaultMode.Global)
                    {
                        return this.GlobalMacroScriptTools;
                    }

                    return this.InternalConnectionList.List
                        .Where(
                            connection => !connection.SharedTemplate && SessionToolManager.IsMacroScriptTool(connection))
                        .ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Unlike most filters here, shared templates are not excluded.
        /// </summary>
        public Connection[] NativeApplicationLogins
        {
            get
            {
                try
                {
                    return this.InternalConnectionList.List
                        .Where(connection => connection.ConnectionType == ConnectionType.NativeApplication).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }
    
    /// <summary>
    /// Asked of OfflineManager on every read rather than kept by the engine.
    /// </summary>
    public BaseOfflineEngine OfflineEngine => OfflineManager.GetOfflineEngine(this);

        /// <summary>
        /// Combines several OfflineMode terms with bitwise AND, so the result keeps only what every
        /// term allows. Each term is a mode or a choice between Full and Disabled.
        /// </summary>
        public OfflineMode OfflineMode
        {
            get
            {
                var result = OfflineMode.Disabled;

                var dataSource = this.DataSource;
                // An unresolved data source gives Disabled.
                if (dataSource == null)
                {
                    return result;
                }

                // The first term is the policy mode AND the data source's own mode AND Full or
                // Disabled, depending on whether the data source supports offline mode.
                var dataSourceOfflineMode = PolicyManager.Policy.OfflineMode
                                            & dataSource!.OfflineMode
                                            & (dataSource.SupportOfflineMode ? OfflineMode.Full : OfflineMode.Disabled);
                // Before the data source is ready, the repository, settings and custom security
                // terms are not consulted.
                if (!dataSource.IsReady)
                {
                    return dataSourceOfflineMode;
                }

                // A missing repository counts the same as one not allowed offline.
                var repositoryOfflineMode = (this.Repository?.IsAllowedOffline == true ? OfflineMode.Full : OfflineMode.Disabled);

                // When DisableAllowOfflineCheck is set, the settings term becomes Full and stops
                // restricting the result.
                var datasourceOfflineMode = (int) dataSourceOfflineMode 
                                       & (int)repositoryOfflineMode
                                       & (dataSource.DisableAllowOfflineCheck ? (int ) OfflineMode.Full : (int)this.DataSourceSettings.OfflineMode);

                // Full when the offline check is disabled or the data source lacks security
                // support. Otherwise it uses the custom security's mode, or Disabled if there is
                // no custom security. For example, with DisableAllowOfflineCheck set, only the
                // policy, data source, support and repository terms limit the result.
                var customSecurityOfflineMode = dataSource.DisableAllowOfflineCheck || !this.DataSource.IsSecuritySupported
                    ? OfflineMode.Full : this.Context.CustomSecurity?.OfflineMode ?? OfflineMode.Disabled;

                var legacyAllowOffline = datasourceOfflineMode & (int) customSecurityOfflineMode;

                return (OfflineMode) legacyAllowOffline;
            }
        }

        public Connection[] OTPCredentials
        {
            get
            {
                try
                {
                    // Keeps non-template credential entries, including sub-entries, that are
                    // one-time-password credentials, default credentials with a non-empty OTP key,
                    // inherited credentials for which OtpHelper.UsesOTP holds, or any credential
                    // allowing OTP retrieval.
                    return this.ConnectionWithSubConnections
                        .Where(connection => !connection.SharedTemplate &&
                                             connection.ConnectionType == ConnectionType.Credential &&
                                             (connection.Credentials.CredentialType == CredentialResolverConnectionType.OneTimePassword ||
                                              (!string.IsNullOrEmpty(connection.Credentials.OTPKey) &&
                                                  connection.Credentials.CredentialType == CredentialResolverConnectionType.Default) ||
                                              (connection.Credentials.CredentialType == CredentialResolverConnectionType.Inherit &&
                                                  Business.OtpHelper.UsesOTP(connection)) ||
                                              connection.Credentials.AllowOTPRetrieval)).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public Connection[] PamProviders
        {
            get
            {
                try
                {
                    // Local PAM provider entries, including sub-entries and excluding shared
                    // templates. GlobalPamProviders comes instead from the data source's Pam
                    // object.
                    return this.ConnectionWithSubConnections
                        .Where(connection => !connection.SharedTemplate && connection.ConnectionType == ConnectionType.PAMConnection).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                return Array.Empty<Connection>();
            }
        }

        public (PamConnectionType Type, string? IdentityTemplateID)[] PamProviderTypes
        {
            get
            {
                // Deduplicates by value like GlobalPamProviderTypes, but over this engine's own
                // providers.
                return this.PamProviders.Select(x => (x.PAMProvider.PamType, x.PAMProvider.AnyIdentityTemplateID)).Distinct().ToArray();
            }
        }

        /// <summary>
        /// Parent lookup keyed by Guid, served from the cache held by InternalConnectionList.
        /// </summary>
        public Dictionary<Guid, Connection> ParentsLegacy => this.InternalConnectionList.ParentsLegacyCached;
    }
}
