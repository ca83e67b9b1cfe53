/*
 * Exposes a hub-backed security layer for a parent data source: it turns capability flags on or
 * off depending on whether the parent is a personal hub, and passes user, vault, role and
 * permission queries to DaldevelHubDataSourceManager, keyed by Parent.ID. Almost every method
 * first checks the parent's login and offline state and returns an empty or null result without
 * calling the hub when those checks fail. Hub exceptions go through HandleException, which
 * forwards them to the parent only if it implements IHubExceptionHandler, and the method then
 * returns a neutral fallback such as an empty list, null or DidntSave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubSecuritySubDataSource : SecuritySubDataSource
    {
        /// <summary>
        /// Every flag here except licenses and users turns off for a personal hub, and on for any
        /// other parent, including one that is not a HubConnectionDataSource.
        /// </summary>
        public override bool IsConnectionUserOverrideSupported => !ParentIsHubPersonal;
        public override bool IsCustomRoleSupported => !ParentIsHubPersonal;
        public override bool IsLicensesSupported => true;
        public override bool IsMultiVaultImportSupported => !ParentIsHubPersonal;
        public override bool IsPrivateVaultDatabaseSupported => !ParentIsHubPersonal;
        public override bool IsPrivateVaultSupported => !ParentIsHubPersonal;
        public override bool IsRepositoryAccessServerSide => !ParentIsHubPersonal;
        public override bool IsRepositorySupported => !ParentIsHubPersonal;
        public override bool IsRepositorySwitchSupported => !ParentIsHubPersonal;
        public override bool IsSupported => !ParentIsHubPersonal;
        public override bool IsTransferRepositoryRemote => !ParentIsHubPersonal;
        public override bool IsTransferRepositorySupported => !ParentIsHubPersonal;
        public override bool IsUserSupported => true;

        /// <summary>
        /// This is null when the parent is some other data source type.
        /// </summary>
        private HubConnectionDataSource? DataSource => Parent as HubConnectionDataSource;
        /// <summary>
        /// A null DataSource counts as not personal, so a non-hub parent enables every flag gated
        /// on this property.
        /// </summary>
        private bool ParentIsHubPersonal => DataSource?.IsHubPersonal ?? false;

        public override string GetConnectionOverrides()
        {
            // The console caller checks for ?.JsonConnectionOverrides != null && hasOverrides so we return empty string instead of null.
            if (!Parent.IsLogged)
            {
                return string.Empty;
            }

            // The overrides are collected into a list and then serialized to a string by
            // ConnectionOverrideSaver.
            return ConnectionOverrideSaver.ToStringObfuscated(Parent.ConnectionOverride.GetConnectionOverrides().ToList());
        }

        public override string GetConnectionOverridesHash()
        {
            // Each call makes a new random GUID, so two consecutive hashes differ even when the
            // overrides have not changed.
            return System.Guid.NewGuid().ToString();
        }

        public override string[] GetConnectionTemporaryAccessAuthorizers(Connection connection, Connection[]? linkedConnections)
        {
            // If the parent is logged out or offline, the method returns an empty array and sends
            // no hub request.
            if (!Parent.IsLogged || Parent.IsOffline)
            {
                return Array.Empty<string>();
            }

            try
            {
                // The vault ID comes from the connection's own RepositoryID, not from the parent's
                // current repository.
                return DaldevelHubDataSourceManager.GetTempAccessAuthorizersForEntry(Parent.ID, connection.RepositoryID.ToGuid(), connection, linkedConnections);
            }
            catch (Exception e)
            {
                // An error is reported and then turns into an empty authorizer list, the same
                // result as being offline.
                HandleException(e);
                return Array.Empty<string>();
            }
        }

        public DataSourceUserSettings? GetCurrentUserDataSourceSettings()
        {
            // Only the login state is checked here; there is no offline guard before the hub call.
            if (!Parent.IsLogged)
            {
                return null;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetCurrentUserAccountsSettings(Parent.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        public override List<HubEntryRole> GetHubEntryRoles()
        {
            // A personal hub has no entry roles, so the method returns an empty list without a
            // request.
            if (Parent.IsOffline || !Parent.IsLogged || ParentIsHubPersonal)
            {   
                return new List<HubEntryRole>();
            }

            try
            {
                return DaldevelHubDataSourceManager.GetEntryRoles(Parent.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return new List<HubEntryRole>();
            }
        }

        public override List<HubVaultRole> GetHubVaultRoles()
        {
            if (!Parent.IsLogged || Parent.IsOffline || ParentIsHubPersonal)
            {
                return new List<HubVaultRole>();
            }

            try
            {
                return DaldevelHubDataSourceManager.GetVaultRoles(Parent.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return new List<HubVaultRole>();
            }
        }

        public override (RepositoryEntity[]? repositories, string? impersonationMessage) GetRepositories(bool includeDefault = false)
        {
            // When not logged in, repositories come from the offline metadata engine instead of
            // the hub; every path in this method returns a null impersonation message.
            if (!Parent.IsLogged)
            {
                return (Parent.MetaOfflineEngine.GetOfflineRepositories(), null);
            }

            try
            {
                var vaultDtos = DaldevelHubDataSourceManager.GetActiveSharedVaults(Parent.ID);
                return (vaultDtos, null);
            }
            catch (Exception e)
            {
                HandleException(e);
                // A failed hub call gives a null array, which callers can tell apart from a
                // successful result.
                return (null, null);
            }
        }

        public override RepositoryEntity? GetRepository(string? repositoryID)
        {
            if (ParentIsHubPersonal)
            {
                return null;
            }

            // The cached RepositoryManager list is checked first, so a vault that is already known
            // returns without a hub request.
            var repoId = repositoryID.ToGuid();

            RepositoryEntity? repo = RepositoryManager.Repositories.FirstOrDefault(r => r.ID == repoId);

            if (repo != null)
            {
                return repo;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetRepository(Parent.ID, repoId);
            }
            catch (Exception e) when (e is Daldevel.Hub.Clients.ApiException apiException && (apiException.IsForbidden() || apiException.IsNotFound()))
            {
                // Return a null VaultDto when the user doesn't have the permission to access the repository
                return null;
            }
            catch (Exception e)
            {
                // Other failures are reported and also return null, so the return value alone does
                // not show whether the vault is missing, forbidden or the call failed.
                HandleException(e);
                return null;
            }
        }

        public override RoleEntity[]? GetRolesSummaries()
        {
            if (ParentIsHubPersonal)
            {
                // A personal hub gets an empty array with no request.
                return Array.Empty<RoleEntity>();
            }

            try
            {
                // The hub returns some number of groups, and the array holds one RoleEntity for
                // each group.
                return DaldevelHubDataSourceManager.GetGroups(Parent.ID).Select(_ => new RoleEntity()).ToArray(); ;
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<RoleEntity>();
            }
        }

        public override UserEntity GetUser(bool refreshUser = false)
        {
            if (Parent.IsOffline)
            {
                // In offline mode the cached offline user is returned, and no login is attempted.
                return Parent.OfflineEngine.SecurityInfoObject.OfflineUserEntity;
            }

            if (!Parent.IsLogged)
            {
                // The method tries to log in once; if the parent is still not logged in
                // afterwards, it treats this as a user cancel and throws.
                Parent.Login();

                if (!Parent.IsLogged)
                {
                    throw new UserCancelConnectionException();
                }
            }

            try
            {
                // The refreshUser flag is passed to the manager unchanged.
                var dto = DaldevelHubDataSourceManager.GetCurrentUser(Parent.ID, refreshUser);

                return dto;
            }
            catch (Exception)
            {
                // Any hub failure falls back to the offline user, and this exception is not passed
                // to HandleException.
                return Parent.OfflineEngine.SecurityInfoObject.OfflineUserEntity;
            }
            
        }

        public override UserEntity[]? GetUsers()
        {
            if (!Parent.IsLogged)
            {
                return null;
            }

            try
            {
                // A null result means either not logged in or a failed call; a successful call
                // always gives an array.
                return DaldevelHubDataSourceManager.GetUsersWithoutAppUsers(Parent.ID).ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        public Dictionary<Guid, UserListItem> GetUsersForEntryPermissions(IDictionary<Guid, Group>? groups = null)
        {
            if (!Parent.IsLogged || Parent.IsOffline)
            {
                return new Dictionary<Guid, UserListItem>();
            }

            try
            {
                // The (Guid) cast throws if the parent's RepositoryID converts to null; the catch
                // below then returns an empty dictionary.
                return DaldevelHubDataSourceManager.GetUserListItemsForEntryPermissions(Parent.ID, (Guid)Parent.RepositoryID.ToGuid(), groups);
            }
            catch (Exception e)
            {
                HandleException(e);
                return new Dictionary<Guid, UserListItem>();
            }
        }

        public override UserEntity[]? GetUsersForGrantTemporaryAccess()
        {
            if (!Parent.IsLogged || Parent.IsOffline)
            {
                // Null here stands for both logged out and offline; an empty array would mean that
                // no users qualified.
                return null;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetUsersWithViewVaultPermissionFromVaultAndSettingsPermissions(DataSource!).ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        public override string? GetWebUIUrl(SecurityManagementOpenMode mode)
        {
            // The cast result is stored in a local so the null check and the later reads use the
            // same value.
            var dataSource = DataSource;

            if (dataSource is null)
            {
                return null;
            }

            var url = dataSource.HubHost!;
            // A separator is added only when the host lacks a trailing slash, so both "h" and "h/"
            // become "h/administration/".
            url += dataSource.HubHost!.EndsWith('/') ? string.Empty : "/";
            url += "administration/";

            // Any mode not listed gives null, the same as a parent that is not a hub connection
            // data source.
            return mode switch
            {
                SecurityManagementOpenMode.Users => url + "users",
                SecurityManagementOpenMode.Vaults => url + "vaults",
                SecurityManagementOpenMode.Groups => url + "groups",
                SecurityManagementOpenMode.Licences => url + "licenses",
                _ => null
            };
        }

        public override SaveDataRowResult SaveRepository(RepositoryEntity vault, Connection? template = null)
        {
            if (!Parent.IsLogged || Parent.IsOffline)
            {
                return SaveDataRowResult.DidntSave;
            }

            // The debug line is written only after the login and offline guard has passed.
            ProfileManager.LogDebug($"Hub Data Source - Saving vault { vault.Name }", ProfilerLevel.Verbose);

            try
            {
                // The manager's boolean result maps to Saved or DidntSave; an exception also gives
                // DidntSave.
                return DaldevelHubDataSourceManager.SaveRepository(Parent.ID, vault) ? SaveDataRowResult.Saved : SaveDataRowResult.DidntSave;
            }
            catch (Exception e)
            {
                HandleException(e);
                return SaveDataRowResult.DidntSave;
            }
        }

        public override void SaveUserSettings()
        {
            // In offline mode the method returns quietly and does not try to log in.
            if (Parent.IsOffline)
            {
                return;
            }

            if (!Parent.IsLogged)
            {
                // A login is attempted here, but its outcome is not checked before the
                // settings-support check below.
                Parent.Login();
            }

            if (!Parent.SupportDatabaseAccountSettings)
            {
                return;
            }

            try
            {
                // The settings written are the ones held in Context.CustomSecurity; any failure is
                // reported and the method still returns normally.
                DaldevelHubDataSourceManager.SaveUserAccountSettings(Parent.ID!, Context.CustomSecurity!.UserSettings);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void TransferConnectionsRemotely(Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
        {
            // Offline mode makes the transfer a no-op with no error, and nothing here checks the
            // login state.
            if (Parent.IsOffline)
            {
                return;
            }

            try
            {
                DaldevelHubDataSourceManager.TransferConnectionsRemotely(Parent.ID!, connectionsToTransfer, sourceRepositoryID, destinationRepositoryID);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        private void HandleException(Exception e)
        {
            // If the parent does not implement IHubExceptionHandler, nothing is reported, and
            // callers see only the fallback value.
            if (Parent is IHubExceptionHandler exceptionHandler)
            {
                exceptionHandler.HandleException(e);
            }
        }
    }
}
