/*
 * Manages the engine's root (vault) connection and answers permission questions for the current
 * user. The root is created lazily: reading RootConnection runs EnsureRootConnectionExists, which
 * checks the data source's state and calls InitRootConnection. InitRootConnection marks the root
 * as new, so a later SaveRoot adds it instead of updating it. Assignments to the root reference
 * are made under rootConnectionLock. The two link helpers test whether one connection refers to
 * another by ID and append at most one LinkedConnectionInfo per call. The nested RoleSubEngine
 * maps each Can* query onto role rights, and CanView applies its own override and inheritance
 * rules.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Concurrent;
using Daldevel.Hub.Clients;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
    {
        /// <summary>
        /// Records linkedConnection in connectionInfoList when it refers to originalConnection by
        /// ID, compared case-insensitively. Checks run in a fixed order: user override first, then
        /// the connection's own credential, private-key, personal and host IDs, then
        /// meta-information links, then data-entry owner links and contacts, then tool credentials.
        /// The first match adds one entry and returns, so a call adds zero or one entry. Any null
        /// argument makes the call a no-op.
        /// </summary>
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        private void AddLinkedConnection(Connection originalConnection, [CanBeNull] Connection linkedConnection, List<LinkedConnectionInfo> connectionInfoList)
        {
            if (originalConnection == null || linkedConnection == null || connectionInfoList == null) return;

            // The override is read for the linked connection, the side holding the reference;
            // AddLinkedToConnection reverses this and reads the original's override.
            var connectionOverride = Context.UserOverride.GetConnectionOverride(linkedConnection);
            var originalConnectionId = originalConnection.IDString;

            // Comparing with true means only an explicit true enables the override path. An
            // override match is tagged Override origin; every later match is Direct.
            if (connectionOverride != null && connectionOverride.OverrideCredential == true)
            {

                // Either the shared credential or the personal credential of the override may
                // point at the original.
                if (originalConnectionId.AreCaseInsensitiveEquals(connectionOverride.CredentialConnectionID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(connectionOverride.PersonalCredentialConnectionID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Override));
                    return;
                }
            }

            // Direct references on the linked connection itself: credential, private key, personal
            // credential and host. Any one of them matching the original's ID is enough.
            if (originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.CredentialConnectionID) ||
                originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.PrivateKeyConnectionID) ||
                originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.PersonalConnectionID) ||
                originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.HostConnectionID))
            {
                connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                return;
            }

            // Meta-information fields are read only when HasMetaInformation is set. A match on any
            // single link ID, or on any entry of OtherContactLinkList, counts.
            if (linkedConnection.HasMetaInformation)
            {
                if (originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.MetaInformation.CompanyLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.MetaInformation.ContactLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.MetaInformation.VendorLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.MetaInformation.SiteLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.MetaInformation.TeamLinkID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }

                if (linkedConnection.MetaInformation.OtherContactLinkList.Any(contactLinkItem => originalConnectionId.AreCaseInsensitiveEquals(contactLinkItem.ContactLinkID)))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }
            }

            // Data-entry owner links and software contacts are checked the same way, guarded by
            // HasDataEntry.
            if (linkedConnection.HasDataEntry)
            {
                if (originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.DataEntry.CreditCardOwnerLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.DataEntry.InsuranceAgentNameOwnerLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.DataEntry.InsuranceCompanyOwnerLinkID) ||
                    originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.DataEntry.VehicleOwnerLinkID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }

                if (linkedConnection.DataEntry.SoftwareContacts.Any(contactLinkItem => originalConnectionId.AreCaseInsensitiveEquals(contactLinkItem.ContactID)))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }
            }

            // Tool credential IDs are the last check, so no return is needed after the add.
            if (linkedConnection.HasTools)
            {
                if (originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.Tools.CredentialConnectionID)
                    || originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.Tools.IntelAMTCredentialConnectionID)
                    || originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.Tools.IntelAMTKVMCredentialConnectionID)
                    || originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.Tools.ILOCredentials.CredentialConnectionID)
                    || originalConnectionId.AreCaseInsensitiveEquals(linkedConnection.Tools.SpiceworksCredentials.CredentialConnectionID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.Direct));
                }
            }
        }

        /// <summary>
        /// Mirror of AddLinkedConnection for the other direction: records linkedToConnection when
        /// originalConnection's own fields refer to it. The same ordered checks read
        /// originalConnection's fields and compare them with linkedToConnection's ID, and at most
        /// one entry is added.
        /// </summary>
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        private void AddLinkedToConnection(Connection originalConnection, [CanBeNull] Connection linkedToConnection, List<LinkedConnectionInfo> connectionInfoList)
        {
            if (originalConnection == null || linkedToConnection == null || connectionInfoList == null) return;

            // The override comes from originalConnection here, because it is the side holding the
            // references.
            var connectionOverride = Context.UserOverride.GetConnectionOverride(originalConnection);
            var linkedConnectionId = linkedToConnection.IDString;

            // On an override match, the entry recorded is linkedToConnection with Override origin.
            // The Direct branches below record linkedToConnection as well.
            if (connectionOverride != null && connectionOverride.OverrideCredential == true)
            {

                if (linkedConnectionId.AreCaseInsensitiveEquals(connectionOverride.CredentialConnectionID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(connectionOverride.PersonalCredentialConnectionID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Override));
                    return;
                }
            }

            // Example: suppose no override matched and originalConnection.PrivateKeyConnectionID
            // equals linkedToConnection.IDString ignoring case. One Direct entry is added, and the
            // meta, data-entry and tool checks are skipped.
            if (linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.CredentialConnectionID) ||
                linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.PrivateKeyConnectionID) ||
                linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.PersonalConnectionID) ||
                linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.HostConnectionID))
            {
                connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                return;
            }

            // Meta links, data-entry links and tool credentials follow in the same order as in
            // AddLinkedConnection, read from originalConnection.
            if (originalConnection.HasMetaInformation)
            {
                if (linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.MetaInformation.CompanyLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.MetaInformation.ContactLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.MetaInformation.VendorLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.MetaInformation.SiteLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.MetaInformation.TeamLinkID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }

                if (originalConnection.MetaInformation.OtherContactLinkList.Any(contactLinkItem => linkedConnectionId.AreCaseInsensitiveEquals(contactLinkItem.ContactLinkID)))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }
            }

            if (originalConnection.HasDataEntry)
            {
                if (linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.DataEntry.CreditCardOwnerLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.DataEntry.InsuranceAgentNameOwnerLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.DataEntry.InsuranceCompanyOwnerLinkID) ||
                    linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.DataEntry.VehicleOwnerLinkID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }

                if (originalConnection.DataEntry.SoftwareContacts.Any(contactLinkItem => linkedConnectionId.AreCaseInsensitiveEquals(contactLinkItem.ContactID)))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                    return;
                }
            }

            if (originalConnection.HasTools)
            {
                if (linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.Tools.CredentialConnectionID)
                    || linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.Tools.IntelAMTCredentialConnectionID)
                    || linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.Tools.IntelAMTKVMCredentialConnectionID)
                    || linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.Tools.ILOCredentials.CredentialConnectionID)
                    || linkedConnectionId.AreCaseInsensitiveEquals(originalConnection.Tools.SpiceworksCredentials.CredentialConnectionID))
                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedToConnection, LinkedConnectionInfoOrigin.Direct));
                }
            }
        }

        /// <summary>
        /// Reads the list count only; it does not trigger root creation.
        /// </summary>
        public bool HasConnections => InternalConnectionList.Count > 0;

        /// <summary>
        /// True when the root exists and carries a credential in any of three forms: a linked
        /// credential connection ID, a root user name or a root password. It reads the field
        /// directly, so unlike RootConnection it never creates the root; a root not yet initialized
        /// yields false.
        /// </summary>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute"), SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public bool HasCredentialRoot
        {
            get
            {
                if (rootConnection is null) return false;
                return !string.IsNullOrEmpty(rootConnection.CredentialConnectionID) ||
                       !string.IsNullOrEmpty(rootConnection.Root.UserName) ||
                       !string.IsNullOrEmpty(rootConnection.Root.Password);
            }
        }

        /// <summary>
        /// Tests the field only, without the lazy creation the RootConnection getter performs. The
        /// role checks call it before touching RootConnection.
        /// </summary>
        public bool HasRootConnection => rootConnection != null;

        /// <summary>
        /// Static, so one dictionary is shared by every engine instance. Dictionary is not
        /// thread-safe, hence the separate lock object declared next.
        /// </summary>
        private static readonly Dictionary<ConnectionEngine, OfflineMode> lastGoodKnownOfflineMode = new();
        private static readonly object lastGoodKnownOfflineModeLock = new();

        /// <summary>
        /// Reading may create the root through EnsureRootConnectionExists, and it can still return
        /// null when the data source does not allow a root yet. Writes are silently ignored when
        /// the value is unchanged, when it is a non-Vault connection, or when the engine is in
        /// global vault mode on a data source without global root support.
        /// </summary>
        public Connection RootConnection
        {
            get
            {
                EnsureRootConnectionExists();

                return rootConnection;
            }
            set
            {
                if (value == rootConnection)
                {
                    return;
                }

                // The property pattern fails for null, so null passes this check and clears the
                // root.
                if (value is { ConnectionType: not ConnectionType.Vault })
                {
                    // Root connections must be of type Vault
                    
                    return;
                }

                if (VaultMode == VaultMode.GlobalVault && !DataSource.IsGlobalVaultRootSupported)
                {
                    // Do not allow setting the global vault root connection if the data source does not support it

                    return;
                }

                // Clearing isNew means a later SaveRoot updates the assigned root through
                // SaveConnection rather than adding it as a new connection.
                isNew = false;

                lock (rootConnectionLock)
                {
                    rootConnection = value;
                }
            }
        }

        /// <summary>
        /// Creates the root on first need. It does nothing once rootConnection is set or before a
        /// data source is attached. When the data source supports dynamic root creation, every
        /// check after the global-vault guard is skipped and InitRootConnection runs directly.
        /// Otherwise a login is required, and the vault mode decides which properties are stamped
        /// on the new root.
        /// </summary>
        public void EnsureRootConnectionExists()
        {
            if (rootConnection != null) return; // Root connection already initialized
            
            var dataSource = DataSource;

            if (dataSource is null) return; // Engine was not initialized
            
            // Checks the data source's own VaultMode; the setter checks the engine's VaultMode for
            // the same rule.
            if (dataSource.VaultMode == VaultMode.GlobalVault && !dataSource.IsGlobalVaultRootSupported)
            {
                // Do not allow any global vault root connection for data sources that do not support it

                return;
            }
            
            if (!dataSource.SupportDynamicRootCreation)
            {
                if (!dataSource.IsLogged) return; // Cannot create a root without being logged in
                
                // Example: a logged-in data source in user vault mode with private root creation
                // gets a root whose RepositoryID is the engine's RepositoryID and whose IsPrivate
                // is true. Going through RootConnection here re-enters this method, which returns
                // at once because the root now exists.
                if (dataSource.SupportPrivateVaultRootCreation && dataSource.UserVaultMode)
                {
                    // This is a USER vault: create a private vault root

                    InitRootConnection();
                    RootConnection.RepositoryID = RepositoryID;
                    RootConnection.IsPrivate = true;
                    return;
                }
                else if (dataSource.VaultMode == VaultMode.GlobalVault)
                {
                    // This is a GLOBAL vault: create a global vault root
                    
                    InitRootConnection();
                    // Reaching here in global vault mode means the earlier guard passed, so the
                    // data source supports a global root. Unlike the user vault case, this root is
                    // not marked private.
                    RootConnection.RepositoryID = RepositoryID;
                    return;
                }
                else
                {
                    // No usable vault mode. On a development computer this raises a RootException;
                    // elsewhere it is only logged, and the code falls through to create a root
                    // anyway.
                    if (SystemManager.IsDevelopmentComputer)
                    {
                        throw new RootException("Root is empty!");
                    }
                    LogManager.LogDebug("Root is empty!");
                }
            }

            InitRootConnection();
        }

        /// <summary>
        /// Lists top-level entries: non-null connections with no GroupMain that are neither groups
        /// nor vaults. A NullReferenceException raised while enumerating or filtering yields an
        /// empty array instead of propagating.
        /// </summary>
        [CanBeNull]
        public Connection[] GetConnectionsAtRoot()
        {
            try
            {
                return Connections.Where(c => c != null && string.IsNullOrEmpty(c.GroupMain) && c.ConnectionType != ConnectionType.Group && c.ConnectionType != ConnectionType.Vault).ToArray();
            }
            catch (NullReferenceException)
            {
                return Array.Empty<Connection>();
            }
        }
        
        /// <summary>
        /// The null check outside the lock is repeated inside it. Two callers racing here create
        /// only one root.
        /// </summary>
        public void InitRootConnection()
        {
            if (rootConnection != null) return;
            
            lock (rootConnectionLock)
            {
                if (rootConnection != null) return;

                // Marks the root as unsaved so the first SaveRoot adds it instead of updating it.
                isNew = true;

                // Private vaults use the engine's RepositoryID as a Guid, global vaults use the
                // global repository ID, and any other mode passes null to CreateRoot.
                var repositoryID = DataSource.VaultMode switch
                {
                    VaultMode.PrivateVault => RepositoryID.ToGuid(),
                    VaultMode.GlobalVault => RepositoryManager.GlobalRepositoryID,
                    _ => (Guid?)null
                };

                rootConnection = DataSource.CreateRoot(repositoryID);
            }
        }

        /// <summary>
        /// Stores the result of connection.Copy() rather than the argument itself, and fills an
        /// empty RepositoryID with the default repository ID. A root created by InitRootConnection
        /// is added once and isNew is cleared. After that, saves go through SaveConnection, passing
        /// orignalRoot with validateModify set. All of it runs under rootConnectionLock, so a
        /// concurrent InitRootConnection or ClearRoot waits.
        /// </summary>
        public void SaveRoot(Connection connection, Connection orignalRoot = null)
        {
            lock (rootConnectionLock)
            {
                rootConnection = connection.Copy();
                if (string.IsNullOrEmpty(rootConnection.RepositoryID))
                {
                    rootConnection.RepositoryID = ConnectionDefinitionManager.DefaultRepositoryID.ToString();
                }

                if (isNew)
                {
                    ConnectionManager.AddConnection(DataSource, rootConnection, this);
                    isNew = false;
                }
                else
                {
                    ConnectionManager.SaveConnection(DataSource, rootConnection, orignalRoot, validateModify: true);
                }
            }
        }

        /// <summary>
        /// Drops the root under the lock. The next RootConnection read rebuilds it through
        /// EnsureRootConnectionExists.
        /// </summary>
        private void ClearRoot()
        {
            lock (rootConnectionLock)
            {
                rootConnection = null;
            }
        }

        public static readonly byte[] MinVersion = new byte[8];

        public partial class RoleSubEngine : BaseSubEngine
        {
            /// <summary>
            /// Wraps an engine. Every check below reads state through Engine and the inherited
            /// Context, so results follow the engine's vault mode, read-only flag and readiness.
            /// </summary>
            public RoleSubEngine([NotNull] ConnectionEngine engine) 
                : base(engine)
            {
            }

            /// <summary>
            /// Adding at the root needs an engine that is ready or offline and writable. Private
            /// vaults always allow it, and global vaults allow it only for administrators.
            /// Otherwise the user needs AllowAdd, an existing root with the Add right on it, and
            /// the ShowRoot data source right. HasRootConnection is tested before RootConnection,
            /// so the getter's lazy creation is not triggered.
            /// </summary>
            public bool CanAddInRoot =>
                Engine.IsReadyOrOffline &&
                    !Engine.IsReadOnly &&
                    Engine.VaultMode switch
                    {
                        VaultMode.PrivateVault => true,
                        VaultMode.GlobalVault => Context.IsAdministrator,
                        _ => Context.AllowAdd && Engine.HasRootConnection && HasAccess(Engine.RootConnection, SecurityRoleRight.Add)
                            && HasAccess(SecurityRoleDataSourceRight.ShowRoot)
                    };

            /// <summary>
            /// Uses the same engine gate as CanAddInRoot, but the global vault root is never
            /// editable. In other modes, the EditRoot right, an existing root and the engine's
            /// Security.EnableEdit for that root are all required.
            /// </summary>
            public bool CanEditRoot => Engine.IsReadyOrOffline && !Engine.IsReadOnly && Engine.VaultMode switch
            {
                VaultMode.PrivateVault => true,
                VaultMode.GlobalVault => false,
                _ => HasAccess(SecurityRoleDataSourceRight.EditRoot)
                     && Engine.HasRootConnection
                     && Engine.Security.EnableEdit(Engine.RootConnection)
            };

            /// <summary>
            /// Combines the Export data source right with the root-level rule in RootCanExport.
            /// </summary>
            public bool CanExport => HasAccess(SecurityRoleDataSourceRight.Export) && RootCanExport;

            public bool CanImport => HasAccess(SecurityRoleDataSourceRight.Import);

            /// <summary>
            /// Passes CanView's default of true for top-level inheritance. Testing
            /// HasRootConnection first avoids creating the root.
            /// </summary>
            public bool CanViewRootDefault => Engine.HasRootConnection && CanView(Engine.RootConnection);

            public BaseConnectionDataSource DataSource => Engine.DataSource;

            /// <summary>
            /// When this is false, CanView grants access without consulting any override.
            /// </summary>
            public bool IsSupported => DataSource.Security.IsRoleSupported && DataSource.Security.IsUserSupported;

            /// <summary>
            /// Only AzureTable data sources outside user vault mode restrict export. There, the
            /// root, if present, must grant ApiAccess; with no root, export is allowed.
            /// </summary>
            private bool RootCanExport
            {
                get
                {
                    var ds = DataSource;

                    if (ds.DataSourceType != DataSourceType.AzureTable) return true;

                    if (ds.UserVaultMode) return true;

                    return !Engine.HasRootConnection || HasAccess(Engine.RootConnection, SecurityRoleRight.ApiAccess);
                }
            }

            public bool CanAdd(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.Add);
            }

            /// <summary>
            /// Resolves the group name to its group connection and checks the Add right on that
            /// connection. The Delete and Edit group variants below resolve the group the same way.
            /// </summary>
            public bool CanAddInGroup(string group)
            {
                var gg = Engine.FindConnectionGroup(group);
                return CanAdd(gg);
            }

            public bool CanDelete(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.Delete);
            }

            public bool CanDeleteHandbook(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.DeleteHanbook);
            }

            public bool CanDeleteInGroup(string group)
            {
                var gg = Engine.FindConnectionGroup(group);
                return CanDelete(gg);
            }

            public bool CanEdit(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.Edit);
            }

            public bool CanEditAttachment(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.EditAttachment);
            }

            public bool CanEditHandbook(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.EditHanbook);
            }

            public bool CanEditInformation(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.EditInformation);
            }

            public bool CanEditInGroup(string group)
            {
                var gg = Engine.FindConnectionGroup(group);
                return CanEdit(gg);
            }

            public bool CanEditSecurity(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.EditSecurity);
            }

            public bool CanEditSessionRecordingConfiguration(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.EditSessionRecordingConfiguration);
            }

            /// <summary>
            /// Besides the Execute right, a connection that RepositoryManager.IsGlobal reports as
            /// global is always executable.
            /// </summary>
            public bool CanExecute(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.Execute) || RepositoryManager.IsGlobal(connection);
            }

            public bool CanExecute(Connection[] connections)
            {
                return HasAccess(connections, SecurityRoleRight.Execute);
            }

            public bool CanExecuteInventoryReport(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ExecuteInventoryReport);
            }

            public bool CanExecuteRemoteTools(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ExecuteRemoteTool);
            }

            /// <summary>
            /// Delegates to the array overload, so the engine-wide move permission is checked too.
            /// </summary>
            public bool CanMove(Connection connection)
            {
                return CanMove(new[] { connection });
            }

            /// <summary>
            /// The engine-level Security.CanMove check comes first and can deny regardless of
            /// per-connection MoveGroup rights.
            /// </summary>
            public bool CanMove(Connection[] connections)
            {
                if (!Engine.Security.CanMove()) return false;

                return HasAccess(connections, SecurityRoleRight.MoveGroup);
            }

            /// <summary>
            /// Unlike the other checks, view access is computed here rather than passed straight to
            /// HasAccess. A null connection is denied. Administrators or vault owners, non-default
            /// engines, and data sources without role and user support are granted. Otherwise the
            /// connection's overrides decide, and PostHasAccessCheck can still grant a view they
            /// deny. defaultRootCanView is the answer used for items whose access would come from
            /// the root.
            /// </summary>
            public bool CanView(Connection connection, bool defaultRootCanView = true)
            {
                // The master override is checked first: Read grants and Total denies outright,
                // whatever ViewOverride says. None, Inherit and any other value fall through to
                // the view-specific override.
                bool CanViewRaw()
                {
                    //Master Right
                    switch (connection.Security.RoleOverride)
                    {
                        case SecurityRoleOverride.None:
                            break;
                        case SecurityRoleOverride.Inherit:
                            break;
                        case SecurityRoleOverride.Read:
                            return true;
                        case SecurityRoleOverride.Total:
                            return false;
                    }

                    //Sub right
                    switch (connection.Security.ViewOverride)
                    {
                        case SecurityRoleOverride.None:
                            return CanViewInherited();
                        // Custom grants only when Context.Role.UserHasRole accepts ViewRoles for
                        // the current user; CustomAndInherited also accepts the inherited result.
                        case SecurityRoleOverride.Custom:
                            return Context.Role.UserHasRole(connection.Security.ViewRoles, Context.UserInfoID, Engine.Context.User.CurrentLoggedUserName, false);
                        case SecurityRoleOverride.Inherit:
                            return CanViewInherited();
                        case SecurityRoleOverride.Total:
                            return false;
                        case SecurityRoleOverride.Read:
                            return true;
                        case SecurityRoleOverride.CustomAndInherited:
                            return Context.Role.UserHasRole(connection.Security.ViewRoles, Context.UserInfoID, Engine.Context.User.CurrentLoggedUserName, false) || CanViewInherited();
                    }

                    // A ViewOverride value not listed in the switch grants view.
                    return true;
                }

                // Inheritance stops at the top level. A vault asks GetRootParentAccess for the
                // View right. A group whose GroupMain has no parent group, per
                // GroupConnectionTypeManager, and a non-group entry with an empty GroupMain both
                // return defaultRootCanView. Anything deeper returns true without looking at
                // parent groups here. Example: an entry with an empty GroupMain, ViewOverride
                // Inherit and defaultRootCanView false gets false, leaving the result to
                // PostHasAccessCheck.
                bool CanViewInherited()
                {
                    if (connection.ConnectionType == ConnectionType.Vault)
                    {
                        return GetRootParentAccess(SecurityRoleRight.View, defaultRootCanView);
                    }
                    else if (connection.ConnectionType == ConnectionType.Group)
                    {
                        if (string.IsNullOrEmpty(GroupConnectionTypeManager.GetParentGroup(connection.GroupMain)))
                        {
                            return defaultRootCanView;
                        }
                    }
                    else if (string.IsNullOrEmpty(connection.GroupMain))
                    {
                        return defaultRootCanView;
                    }
                    return true;
                }

                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (connection is null) return false;

                // These short-circuits run before any override is read, so they also bypass Total
                // overrides.
                if (Engine.IsAdminOrVaultOwner || !Engine.IsDefault) return true;

                if (!IsSupported) return true;

                // PostHasAccessCheck runs only when the override rules deny.
                return CanViewRaw() || PostHasAccessCheck(connection, SecurityRoleRight.View);
            }

            public bool CanViewAttachment(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewAttachment);
            }

            public bool CanViewConnectionHistory(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewConnectionHistory);
            }

            public bool CanViewHandbook(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewHandbook);
            }

            public bool CanViewPassword(Connection[] connections)
            {
                return HasAccess(connections, SecurityRoleRight.ViewPassword);
            }

            public bool CanViewPassword(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewPassword);
            }

            public bool CanViewPasswordHistory(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewPasswordHistory);
            }

            public bool CanViewSensitiveInformation(Connection connection)
            {
                return HasAccess(connection, SecurityRoleRight.ViewSensitiveInformation);
            }
        }
    }
}
