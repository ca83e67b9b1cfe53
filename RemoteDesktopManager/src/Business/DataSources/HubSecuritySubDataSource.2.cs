/*
 * Answers security queries for a parent connection data source by calling
 * DaldevelHubDataSourceManager with the parent's ID. Most methods first check the parent's login
 * and offline state, and some also check whether it is a personal hub, returning an empty, null or
 * error fallback before any call is made. Most hub failures are caught, passed to HandleException
 * and turned into the same kind of fallback value, so callers see no exception. The capability
 * flags turn most features off when the parent is a personal hub. The parent source is the only
 * state shared by all members.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class HubSecuritySubDataSource : SecuritySubDataSource
{
    /// <summary>
    /// Most capability flags return the negation of ParentIsHubPersonal; licenses and users are
    /// reported supported for every hub kind.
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
    /// Null when Parent is not a HubConnectionDataSource, so ParentIsHubPersonal is then false and
    /// the flags report features as supported.
    /// </summary>
    private HubConnectionDataSource DataSource => Parent as HubConnectionDataSource;

    private bool ParentIsHubPersonal => DataSource?.IsHubPersonal == true;

    public override string GetConnectionOverrides()
    {
        if (!Parent.IsLogged)
        {
            return string.Empty;
        }

        // Joins the parent's current connection overrides into one string through
        // ConnectionOverrideSaver.
        return ConnectionOverrideSaver.ToStringObfuscated(Parent.ConnectionOverride.GetConnectionOverrides().ToList());
    }
    
    public override string GetConnectionOverridesHash()
    {
        // A fresh random GUID per call, so two consecutive hashes never compare equal.
        return Guid.NewGuid().ToString();
    }
    public override string[] GetConnectionTemporaryAccessAuthorizers(Connection connection, Connection[] linkedConnections)
    {
        // Returns an empty array without contacting the hub when logged out or offline; a caught
        // failure gives the same result.
        if (!Parent.IsLogged || Parent.IsOffline)
        {
            return [];
        }

        try
        {
            return DaldevelHubDataSourceManager.GetTempAccessAuthorizersForEntry(Parent.ID, connection.RepositoryID.ToGuid(), connection, linkedConnections);
        }
        catch (Exception e)
        {
            HandleException(e);
            return [];
        }
    }

    public DataSourceUserSettings GetCurrentUserDataSourceSettings()
    {
        // Null here and on a caught failure, so callers cannot tell "not logged in" from "request
        // failed".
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
        // Personal hubs, offline or logged-out parents get an empty list with no request made.
        if (Parent.IsOffline || !Parent.IsLogged || ParentIsHubPersonal)
        {
            return [];
        }

        try
        {
            return DaldevelHubDataSourceManager.GetEntryRoles(Parent.ID);
        }
        catch (Exception e)
        {
            HandleException(e);
            return [];
        }
    }

    public override List<HubVaultRole> GetHubVaultRoles()
    {
        if (!Parent.IsLogged || Parent.IsOffline || ParentIsHubPersonal)
        {
            return [];
        }

        try
        {
            return DaldevelHubDataSourceManager.GetVaultRoles(Parent.ID);
        }
        catch (Exception e)
        {
            HandleException(e);
            return [];
        }
    }

    /// <summary>
    /// includeDefault is not read here, and cacheID is always null.
    /// </summary>
    public override (RepositoryEntity[] repositories, string cacheID) GetRepositories(bool includeDefault = false)
    {
        if (!Parent.IsLogged)
        {
            return (Parent.MetaOfflineEngine.GetOfflineRepositories(), null);
        }

        try
        {
            return (DaldevelHubDataSourceManager.GetActiveSharedVaults(Parent.ID), null);
        }
        catch (Exception e)
        {
            HandleException(e);
            return (null, null);
        }
    }

    public override RepositoryEntity GetRepository(string repositoryID)
    {
        if (ParentIsHubPersonal)
        {
            return null;
        }

        // Looks in RepositoryManager.Repositories first, matching on the Guid form of the ID, and
        // only queries the hub when no local entry matches.
        var repoId = repositoryID.ToGuid();
        var repo = RepositoryManager.Repositories.FirstOrDefault(r => r.ID == repoId);
        if (repo != null)
        {
            return repo;
        }

        try
        {
            return DaldevelHubDataSourceManager.GetRepository(Parent.ID, repoId);
        }
        catch (Exception e)
        {
            switch (e)
            {
                // Forbidden and not-found answers count as "no such vault" and return null without
                // reaching HandleException; other errors are reported first.
                case ApiException ex when ex.IsForbidden() || ex.IsNotFound():
                    return null;
                default:
                    HandleException(e);
                    return null;
            }
        }
    }

    public override RoleEntity[] GetRolesSummaries()
    {
        if (ParentIsHubPersonal)
        {
            return [];
        }

        try
        {
            // Yields one RoleEntity per hub group, each built by the parameterless constructor, so
            // only the count reflects the hub data.
            return DaldevelHubDataSourceManager.GetGroups(Parent.ID).Select(_ => new RoleEntity()).ToArray();
        }
        catch (Exception e)
        {
            HandleException(e);
            return [];
        }
    }

    public override UserEntity GetUser(bool refreshUser = false)
    {
        // Offline mode answers from the offline engine's stored user entity without any login
        // attempt.
        if (Parent.IsOffline)
        {
            return Parent.OfflineEngine.SecurityInfoObject.OfflineUserEntity;
        }
        
        if (!Parent.IsLogged)
        {
            // Triggers an interactive login; if the parent is still not logged in afterwards the
            // call aborts with UserCancelConnectionException.
            Parent.Login();
            
            if (!Parent.IsLogged)
            {
                throw new UserCancelConnectionException();
            }
        }

        try
        {
            return DaldevelHubDataSourceManager.GetCurrentUser(Parent.ID, refreshUser);
        }
        catch (Exception)
        {
            // Any failure of the hub call falls back to the offline user entity and is not passed
            // to HandleException.
            return Parent.OfflineEngine.SecurityInfoObject.OfflineUserEntity;
        }

    }

    public override UserEntity[] GetUsers()
    {
        if (!Parent.IsLogged)
        {
            return null;
        }

        try
        {
            return DaldevelHubDataSourceManager.GetUsersWithoutAppUsers(Parent.ID).ToArray();
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return null;
        }
    }

    /// <summary>
    /// Needs an online, logged-in parent; the vault is read from the manager's cache using the
    /// parent's current RepositoryID.
    /// </summary>
    public IEnumerable<UserListItem> GetUsersForEntryPermissions()
    {
        if (!Parent.IsLogged || Parent.IsOffline)
        {
            return [];
        }

        try
        {
            var vault = DaldevelHubDataSourceManager.GetVaultFromCache(Parent.ID, Parent.RepositoryID.ToGuid());
            var systemSettings = DaldevelHubDataSourceManager.GetSystemSettings(DataSource);

            // Keeps administrators and users listed in either this vault's permissions or the
            // system vault permissions. Keys are compared as the ID's string form. The Where and
            // Select run before this method returns.
            return DaldevelHubDataSourceManager.GetAllUsers(Parent.ID)
                .Where(u =>
                    u.UserSecurity.IsAdministrator ||
                    vault.VaultPermissions.Users.ContainsKey(u.ID.ToString()) ||
                    systemSettings.SystemVaultPermissions.Users.ContainsKey(u.ID.ToString())
                )
                .Select(u => UserListItem.Create(u))
                .ToList();
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return [];
        }
    }

    public override UserEntity[] GetUsersForGrantTemporaryAccess()
    {
        // Returns null rather than an empty array when logged out, offline or on failure.
        if (!Parent.IsLogged || Parent.IsOffline)
        {
            return null;
        }

        try
        {
            return DaldevelHubDataSourceManager.GetUsersWithViewVaultPermissionFromVaultAndSettingsPermissions(DataSource).ToArray();
        }
        catch (Exception e)
        {
            HandleException(e);
            return null;
        }
    }
    
    public override string GetWebUIUrl(SecurityManagementOpenMode mode)
    {
        if (DataSource == null)
        {
            return null;
        }

        var host = DataSource.HubHost;
        // Adds a slash only when HubHost lacks one, so host "h" and host "h/" both yield
        // "h/administration/vaults" for the Repositories mode.
        host += DataSource.HubHost.EndsWith('/') ? string.Empty : "/";

        host = $"{host}administration/";
        
        switch (mode)
        {
            case SecurityManagementOpenMode.Repositories:
                return $"{host}vaults";
            case SecurityManagementOpenMode.Users:
                return $"{host}users";
            case SecurityManagementOpenMode.Roles:
                // Roles maps to the groups page and Settings to the licenses page; unlisted modes
                // return null.
                return $"{host}groups";
            case SecurityManagementOpenMode.Settings:
                return $"{host}licenses";
            default:
                return null;
        }
    }

    public override SaveDataRowResult SaveRepository(RepositoryEntity vault, Connection template = null)
    {
        if (!Parent.IsLogged || Parent.IsOffline)
        {
            // Logged-out or offline parents get Error without a request; a false result from the
            // manager also becomes Error.
            return SaveDataRowResult.Error;
        }

        // Logged before the try, so the attempt is recorded even when the save later fails.
        ProfileManager.LogDebug($"Hub Data Source - Saving vault {vault.Name}");
        try
        {
            return DaldevelHubDataSourceManager.SaveRepository(Parent.ID, vault) ?
                SaveDataRowResult.Saved :
                SaveDataRowResult.Error;
        }
        catch (Exception e)
        {
            HandleException(e);
            return SaveDataRowResult.Error;
        }
    }

    public override void SaveUserSettings()
    {
        if (Parent.IsOffline)
        {
            return;
        }

        if (!Parent.IsLogged)
        {
            // Execution continues whether or not this login succeeds; the next check then decides
            // whether settings are sent.
            Parent.Login();
        }

        if (!Parent.SupportDatabaseAccountSettings)
        {
            return;
        }

        try
        {
            // Sends the user settings held by Context.CustomSecurity for the parent's account.
            DaldevelHubDataSourceManager.SaveUserAccountSettings(Parent.ID, Context.CustomSecurity.UserSettings);
        }
        catch (Exception e)
        {
            HandleException(e);
        }
    }

    public override void TransferConnectionsRemotely(Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
    {
        // Only offline mode is checked here; login state is not checked before the transfer
        // request.
        if (Parent.IsOffline)
        {
            return;
        }

        try
        {
            DaldevelHubDataSourceManager.TransferConnectionsRemotely(Parent.ID, connectionsToTransfer, sourceRepositoryID, destinationRepositoryID);
        }
        catch (Exception e)
        {
            HandleException(e);
        }
    }

    private void HandleException(Exception e)
    {
        // Exceptions reach a handler only when Parent implements IHubExceptionHandler; otherwise
        // they are dropped and the caller just receives its fallback value.
        if (Parent is IHubExceptionHandler handler)
        {
            handler.HandleException(e);
        }
    }
}
