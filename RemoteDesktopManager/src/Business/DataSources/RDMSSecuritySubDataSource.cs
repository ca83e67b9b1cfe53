/*
 * Provides the security and administration operations for a server-backed data source. Most
 * operations pass the request to the parent data source's Client and turn its SaveResult into a
 * bool or a SaveDataRowResult. Many capability flags are fixed constants; the others are computed
 * from the parent's ServerInfo, its LoginInfo or the offline state. Two pieces of state last
 * across calls: a five-second cache of the server's supported user types, and a flag that stops
 * asking the server for the overrides hash after the first failure.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class RDMSSecuritySubDataSource : SecuritySubDataSource
{
    public override bool IsLicensesSupported => true;
    public override string ConnectionProtocol
    {
        get
        {
            Uri.TryCreate(DataSource.Server, UriKind.Absolute, out var result);
            return result?.Scheme.ToUpper() ?? string.Empty;
        }
    }
    public override string CurrentLoggedUserName
    {
        get
        {
            RDMSConnectionDataSource dataSource = DataSource;
            // In vault mode, when a parent data source exists and supports security, the name
            // comes from the parent's security object; otherwise it is this data source's own
            // logged user name.
            if (dataSource.VaultMode != VaultMode.None && dataSource.VaultModeParentDataSource != null && dataSource.VaultModeParentDataSource.IsSecuritySupported)
            {
                return dataSource.VaultModeParentDataSource.Security.CurrentLoggedUserName;
            }
            return dataSource.LoggedUserName;
        }
    }
    public override bool IsActiveDirectoryRoleSupported
    {
        get
        {
            if (DataSource?.ServerInfo != null)
            {
                // True only when the server lists domain-user authentication among its methods;
                // without ServerInfo the answer is false.
                return DataSource.ServerInfo.AuthenticationsDetails.Any((AuthenticationDetails x) => x.Type == ServerUserType.DomainUser);
            }
            return false;
        }
    }
    public override bool IsAdministratorChangePasswordAllowed
    {
        get
        {
            // Allowed when the server supports database users or local users. Each read goes
            // through the SupportedServerUserTypes cache, so repeated checks within five seconds
            // reuse one server answer.
            ServerUserType[] supportedTypes = SupportedServerUserTypes();
            if (!supportedTypes.Contains(ServerUserType.DatabaseUser))
            {
                return supportedTypes.Contains(ServerUserType.LocalUser);
            }
            return true;
        }
    }
    public override bool IsAllowShortcutSupported => true;
    public override bool IsConnectionUserOverrideSupported => true;
    public override bool IsContentEncryptionSupported => true;
    public override bool IsCreateDatabaseLoginSupported => true;
    public override bool IsCustomRoleSupported => true;
    public override bool IsCustomUserPasswordPolicySupported => true;
    public override bool IsDatabaseAdministrator
    {
        get
        {
            // Offline, the user is never reported as an administrator; online, the owner flag of
            // the logged-in user decides, and a null user gives false.
            if (OfflineManager.IsOffline)
            {
                return false;
            }
            return GetUser()?.UserAccount.IsOwner ?? false;
        }
    }
    public override bool IsDefaultTagsSupported => true;
    public override bool IsDisableUserSupported => true;
    public override bool IsEditMyAccountInfoSupported => true;
    public override bool IsGetRepositoryNameSupported => true;
    public override bool IsHasAccessSupported => true;
    public override bool IsInstalledAddOnsSupported => true;
    public override bool IsMultiVaultImportSupported => true;
    public override bool IsOfflinePasswordValidationSupported => true;
    public override bool IsOfflineTwoFactorSupported => false;
    public override bool IsPasswordPwnedUsageRequiredSupported => true;
    public override bool IsPrivateVaultDatabaseSupported
    {
        get
        {
            // The private vault counts as available when offline; online, it is available only
            // once a login has produced LoginInfo.
            if (!OfflineManager.IsOffline)
            {
                return DataSource.LoginInfo != null;
            }
            return true;
        }
    }
    public override bool IsRepositoryAccessServerSide => true;
    public override bool IsRepositoryNotificationSupported => true;
    public override bool IsRepositorySupported => true;
    public override bool IsRepositorySwitchSupported => true;
    public override bool IsSecurityHistorySupported => true;
    public override bool IsSecurityProviderSupported => false;
    public override bool IsSupported => true;
    public override bool IsSystemAdministrator
    {
        get
        {
            // Same test as IsDatabaseAdministrator: offline gives false; online, the current
            // user's owner flag decides.
            if (OfflineManager.IsOffline)
            {
                return false;
            }
            return GetUser()?.UserAccount.IsOwner ?? false;
        }
    }
    public override bool IsTransferRepositorySupported => true;
    public override bool IsTwoFactorServerSideSupported => true;
    public override bool IsUnlockUsersSupported => true;
    public override bool IsUserAccountSupported => IsUserProfileSupported;
    public override bool IsUserEmailInviteSupported => true;
    public override bool IsUserGroupsURLSupported => true;
    public override bool IsUserMustChangePasswordAtNextLogonSupported => true;
    public override bool IsUserProfileJobTitleSupported => true;
    public override bool IsUserProfileSupported => true;
    public override bool IsUserRenameSupported => true;
    public override bool IsUserRoleSupported => true;
    public override bool IsUserTemplateSupported => true;
    public override bool IsWindowsAuthenticationSupported => true;
    public override string OfflinePasswordValidationWarning => UIResources.lblPromptForCredentialsOfflineWarningDPS;
    public override bool SupportLoadUserNotFoundSecurity => false;
    /// <summary>
    /// Starts true and is set false by the first exception from the server in
    /// GetConnectionOverridesHash. From then on, this instance uses the base implementation without
    /// asking the server again.
    /// </summary>
    private bool tryGetConnectionOverridesHash = true;

    /// <summary>
    /// The parent cast with "as", so it is null when the parent is any other data source type.
    /// </summary>
    protected RDMSConnectionDataSource DataSource => base.Parent as RDMSConnectionDataSource;

    /// <summary>
    /// A null or empty name fails silently. A name containing a backslash fails with an error
    /// message only for a new user without integrated security. For example, "CORP\\jdoe" with
    /// integratedSecurity false and isNew true returns false, while the same name when editing an
    /// existing user passes.
    /// </summary>
    public new static bool Validate(string userName, bool integratedSecurity, bool isNew)
    {
        if (string.IsNullOrEmpty(userName))
        {
            return false;
        }
        if (!integratedSecurity && userName.Contains('\\') && isNew)
        {
            UIManager.ShowErrorMessage(MsgResources.TheUserNameIsInvalidUseTheWindowsAuthentication);
            return false;
        }
        return true;
    }

    public override void DeleteLicenseFromUsers(DataSourceLicense license)
    {
    }

    /// <summary>
    /// The administrator's change of another user's password (IsAdministratorChangePasswordAllowed), on the server.
    /// </summary>
    public bool ChangePassword(Guid userID, string newPassword)
    {
        // Blocks on the server call; any result other than Success, including a specific error,
        // becomes false.
        return DataSource.Client.ChangeUserPassword(userID, newPassword).Result == SaveResult.Success;
    }

    public override bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
    {
        return DataSource.Client.DeleteRepository(repositoryId, newRepositoryID).Result == SaveResult.Success;
    }

    public override bool DeleteRole(RoleEntity role)
    {
        // The role is deleted on the server by the ID of its UserAccount.
        return DataSource.Client.DeleteRoleInfo(role.UserAccount.ID).Result == SaveResult.Success;
    }

    public override UserListItem[] GetApplications()
    {
        return DataSource.Client.GetApplications();
    }

    public override string GetConnectionOverridesHash()
    {
        if (!tryGetConnectionOverridesHash)
        {
            return base.GetConnectionOverridesHash();
        }
        try
        {
            // Any exception here switches this instance to the base hash for all later calls, so a
            // server without this call is tried only once.
            return DataSource.Client.GetConnectionOverridesHash();
        }
        catch
        {
            tryGetConnectionOverridesHash = false;
            return base.GetConnectionOverridesHash();
        }
    }

    public override DataSourceLicense[] GetDataSourceLicenses()
    {
        return DataSource.Client.GetDataSourceLicenses();
    }

    public override (RepositoryEntity[], string) GetRepositories(bool includeDefault = false)
    {
        RepositoryEntity[] repositories = DataSource.Client.GetRepositories();
        // Unless includeDefault is set, the default repository is filtered out by ID. The second
        // tuple element is always null here.
        if (!includeDefault)
        {
            return (repositories.Where((RepositoryEntity r) => r.ID != ConnectionDefinitionManager.DefaultRepositoryID).ToArray(), (string)null);
        }
        return (repositories, (string)null);
    }

    public override RepositoryEntity GetRepository(string repositoryID)
    {
        // A repositoryID that is not GUID text returns null without contacting the server.
        if (!repositoryID.IsGuid())
        {
            return null;
        }
        return DataSource.Client.GetRepository(new Guid(repositoryID));
    }

    public override RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId, RoleEntity[] roles = null)
    {
        return DataSource.Client.GetRepositoryRoles(repositoryId);
    }

    public override RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId, UserEntity[] users = null)
    {
        return DataSource.Client.GetRepositoryUsers(repositoryId);
    }

    public override RoleEntity[] GetRoles()
    {
        return DataSource.Client.GetRoles();
    }

    public override RoleEntity[] GetRolesSummaries()
    {
        RoleBaseReference[] summaries = DataSource.Client.GetRoleSummaries();
        // A null reply is treated as no roles, so the method returns an empty array instead of
        // failing in Select.
        if (summaries == null)
        {
            summaries = Array.Empty<RoleBaseReference>();
        }
        // Each summary becomes a RoleEntity with only the ID, name and administrator flag filled
        // in, and the description is stored in UserAccount.FullName.
        return summaries.Select(delegate (RoleBaseReference basicRef)
        {
            RoleEntity role = RoleEntity.Create();
            role.UserSecurity.ID = basicRef.Id;
            role.UserSecurity.Name = basicRef.Name;
            role.UserSecurity.IsAdministrator = basicRef.IsAdministrator;
            role.UserAccount.FullName = basicRef.Description;
            return role;
        }).ToArray();
    }

    public override UserEntity GetUser(bool refreshUser = false)
    {
        if (DataSource == null)
        {
            return null;
        }
        // Offline, the user cached in the context is returned as is. Online without a login,
        // TouchProxy is tried first: a false reply, or an exception that is logged silently, gives
        // null.
        if (DataSource.Engine.IsOffline)
        {
            return DataSource.Context.User.UserEntity;
        }
        if (DataSource.LoginInfo == null)
        {
            try
            {
                if (!DataSource.Client.TouchProxy())
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }
        // Returns a clone, not the LoginInfo instance itself, and gives null if there is still no
        // login or user.
        return (UserEntity)(DataSource.LoginInfo?.User?.Clone());
    }

    public override UserEntity GetUser(Guid userId)
    {
        return DataSource.Client.GetUser(userId);
    }

    public override int GetUserCount()
    {
        // Counts the context's user list; a null list gives 0.
        return DataSource.Context.User.GetUsersList()?.Count() ?? 0;
    }

    public override UserEntity[] GetUsers()
    {
        // Only a PowerShell session with an administrator context asks the server for full user
        // entities. Every other caller gets entities converted from the lighter GetUsersList
        // items.
        if (PowerShellManager.IsPowerShell && base.Context.IsAdministrator)
        {
            return DataSource.Client.GetUsers();
        }
        return (from u in GetUsersList().OrEmpty()
                select u.ToEntity()).ToArray();
    }

    public override IEnumerable<UserListItem> GetUsersList()
    {
        return DataSource.Client.GetUsersList();
    }

    public override Guid[] GetUsersWithSubscription()
    {
        return DataSource.Client.GetUsersWithSubscription();
    }

    public override string GetWebUIUrl(SecurityManagementOpenMode mode)
    {
        if (!(base.Parent is RDMSConnectionDataSource rDMSConnectionDataSource))
        {
            return null;
        }
        // Built from the parent's Server address; a null or empty address, or a parent of another
        // type, gives null.
        string url = rDMSConnectionDataSource.Server;
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }
        url += (url.EndsWith('/') ? string.Empty : "/");
        url += "administration/";
        return mode switch
        {
            SecurityManagementOpenMode.User => url + "vaults", 
            SecurityManagementOpenMode.Security => url + "users", 
            SecurityManagementOpenMode.Role => url + (IsUserGroupsURLSupported ? "user-groups" : "roles"), 
            SecurityManagementOpenMode.License => url + "licenses", 
            SecurityManagementOpenMode.ServerSetting => url + "server-settings/general-settings", 
            _ => null, 
        };
    }

    public override void ResetServerCache(ServerCacheElement cacheElement)
    {
        DataSource.Client.ResetServerCache(cacheElement);
    }

    public override SaveDataRowResult SaveRepository(RepositoryEntity repository, Connection template = null)
    {
        // The name check runs against ConnectionManager's current data source context before
        // anything is sent. A clash shows an error and fails without a server call.
        if (ConnectionManager.DataSource.Context.RepositoryNameExists(repository.Name, repository.IDString))
        {
            UIManager.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists);
            return SaveDataRowResult.Failed;
        }
        // Read before saving, because after a successful save the repository exists, and Added
        // could no longer be told apart from Updated.
        bool existedBefore = ConnectionManager.DataSource.Context.RepositoryExists(repository.IDString);
        if (DataSource.Client.SaveRepository(repository).Result != SaveResult.Success)
        {
            return SaveDataRowResult.Failed;
        }
        if (!existedBefore)
        {
            return SaveDataRowResult.Added;
        }
        return SaveDataRowResult.Updated;
    }

    public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, SaveUserElement saveElement)
    {
        BaseResultEntity baseResultEntity = DataSource.Client.SaveUser(user, saveElement);
        if (baseResultEntity.Result == SaveResult.Success)
        {
            // Added or Updated is chosen from editMode, not from anything the server returns.
            if (!editMode)
            {
                return SaveDataRowResult.Added;
            }
            return SaveDataRowResult.Updated;
        }
        // A duplicate login email shows its own error and returns Failed.
        if (baseResultEntity.Result == SaveResult.DuplicateLoginEmail)
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail);
            return SaveDataRowResult.Failed;
        }
        // Any other failure shows the generic error, with the result entity converted to string as
        // its detail.
        UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheUser, (string)baseResultEntity);
        return SaveDataRowResult.Failed;
    }

    public override void SaveUserSettings()
    {
        // Sends the user settings value currently held in the context's CustomSecurity.
        DataSource.Client.SaveUserSettings(DataSource.Context.CustomSecurity.UserSettingsValue);
    }

    public override void SetCachedUserOverrides(string value)
    {
        // Changes only the cached logged-in user and makes no server call; without a login, the
        // value is dropped.
        if (DataSource != null && DataSource.LoginInfo != null && DataSource.LoginInfo.User != null)
        {
            DataSource.LoginInfo.User.UserAccount.ConnectionOverrides = value;
        }
    }

    /// <summary>
    /// Together with the timestamp, this holds the last server answer. A null answer is never
    /// served from the cache, so it is fetched again on the next call.
    /// </summary>
    private ServerUserType[] cachedSupportedServerUserTypes;
    private DateTime cacheSupportedServerUserTypesTimeStamp;

    public override ServerUserType[] SupportedServerUserTypes()
    {
        if (cachedSupportedServerUserTypes != null)
        {
            // An answer younger than 5000 ms is reused. For example, fetched at t=0 s, reused at
            // t=3 s, fetched again at t=6 s, which also resets the timestamp.
            if ((DateTime.UtcNow - cacheSupportedServerUserTypesTimeStamp).TotalMilliseconds < 5000.0)
            {
                return cachedSupportedServerUserTypes;
            }
        }
        cachedSupportedServerUserTypes = DataSource.Client.SupportedServerUserTypes();
        cacheSupportedServerUserTypesTimeStamp = DateTime.UtcNow;
        return cachedSupportedServerUserTypes;
    }

    public override bool UpdateLicenseUsers(string serial, IEnumerable<LicenseAssignmentEntity> licenseAssigment, UserEntity[] allUsers = null)
    {
        return true;
    }

    public override void UpdateRepositoryRoles(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> roleAssignment, RoleEntity[] roles = null)
    {
        // The assignments are materialized into an array and sent to the server in one call.
        DataSource.Client.SaveRepositoryRoles(repositoryId, roleAssignment.ToArray());
    }

    public override void UpdateRepositoryUsers(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> userAssignment, UserEntity[] users = null)
    {
        DataSource.Client.SaveRepositoryUsers(repositoryId, userAssignment.ToArray());
    }

    public override bool ValidateOfflinePassword(SecurityInfo securityInfo)
    {
        try
        {
            // If the settings cannot be loaded, validation fails instead of throwing.
            DataSource.LoadDataSourceSettings();
        }
        catch (Exception)
        {
            return false;
        }
        switch (DataSource.Engine.DataSourceSettings.PromptForOfflinePassword)
        {
            case PromptForOfflinePassword.No:
                // With no offline password prompt configured, offline use is accepted without any
                // check.
                return true;
            case PromptForOfflinePassword.Yes:
                LogManager.LogDebug("ValidateOfflinePassword - Logoff datasource", DebugLevel.Information);
                // The data source is marked online and logged off before the login with
                // credentials, so the user must pass a real server login.
                base.Parent.IsOffline = false;
                ConnectionManager.Logoff();
                try
                {
                    if (DataSource.Login(useCredentials: true) == ServerLoginResult.Valid)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // A plain user cancel is swallowed and falls through to false. Any other
                    // exception, or a go-offline request, goes to ErrorManager and is rethrown if
                    // it is not handled.
                    if (!e.IsException<UserCancelConnectionException>() || e.IsException<TryGoOfflineException>())
                    {
                        if (!ErrorManager.HandleError(e))
                        {
                            throw;
                        }
                    }
                }
                // Reached on an invalid login or a handled exception: the tree shows "not
                // connected" and validation fails.
                UIManager.SetCurrentConnectionTreeLabel(UIResources.lblNotConnected);
                return false;
            default:
                return false;
        }
    }

    public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
    {
        return RDMSSecuritySubDataSource.Validate(userName, integratedSecurity, isNew);
    }
}
