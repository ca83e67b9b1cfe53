/*
 * Declares the security operations of a data source. The many bool properties report which
 * features the current data source supports or which limits it has hit. The methods read, save,
 * delete and update users, roles, repositories, business units, licenses, security groups and
 * two-factor settings. Save methods return a SaveDataRowResult, while deletes and most
 * single-purpose changes return a bool. A separate Log method exists for each add, edit and delete
 * of most entity kinds.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Models;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface ISecurityManager
    {
        bool CanUserSaveAzureADUser { get; }

        DataSourceType DataSourceType { get; }

        TwoFactorAuthenticationType DefaultTwoFactorAuthentication { get; }

        bool IsActiveDirectoryRoleSupported { get; }

        bool IsApplicationAccessSupported { get; }

        bool IsBusinessUnitSupported { get; }

        bool IsContainedDatabaseUserSupported { get; }

        bool IsCreateDatabaseLoginSupported { get; }

        bool IsCustomRoleSupported { get; }

        bool IsDataSourceExpired { get; }

        bool IsDisableSqlUserManagementSupported { get; }

        bool IsDisableUserSupported { get; }

        bool IsEntryExpiringNotificationSupported { get; }

        bool IsFixSqlLoginSupported { get; }

        bool IsGetRepositoryNameSupported { get; }

        bool IsJobTitleSupported { get; }

        bool IsLicensesSupported { get; }

        /// <summary>
        /// The data source keeps the legacy security (security groups) in force.
        /// </summary>
        bool UseLegacySecurity { get; }

        bool IsLinkedAccountSupported { get; }

        bool IsMaximumUserReached { get; }

        bool IsRepositoryManagementSupported { get; }

        bool IsRepositorySecurityProviderSupported { get; }

        bool IsRepositorySupported { get; }

        bool IsResetPasswordAllowed { get; }

        bool IsRoleSupported { get; }

        bool IsSecurityHistorySupported { get; }

        bool IsSQLPermissionsForUserSupported { get; }

        bool IsSQLWindowsAuthenticationSupported { get; }

        bool IsTlsOptionSupported { get; }

        bool IsTwoFactorSupported { get; }

        bool IsUnlockUsersSupported { get; }

        bool IsUserEmailInviteSupported { get; }

        bool IsUserEmailRequired { get; }

        bool IsUserLicenceTypeModeSupported { get; }

        bool IsUserMustChangePasswordAtNextLogonSupported { get; }

        bool IsUserProfilePhoneNumbersSupported { get; }

        bool IsUserProfileSupported { get; }

        bool IsUserRenameSupported { get; }

        bool IsUserSupported { get; }

        bool IsWindowsAuthenticationSupported { get; }

        bool DeleteBusinessUnit(Guid id);

        bool DeleteLicense(DataSourceLicense license);

        /// <summary>
        /// newRepositoryID is nullable, so a repository can be deleted without naming a second one.
        /// </summary>
        bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID);

        bool DeleteRole(RoleEntity role);

        bool DeleteUser(UserEntity user);

        bool DeleteGroupInfo(Guid groupInfoID);

        bool FixSqlLogin(UserEntity user);

        GroupInfoEntity[] GetAllGroupInfos();

        RepositoryEntity[] GetAllRepositories();

        DataSourceLicense[] GetLicenses();

        /// <summary>
        /// By default no domain check is asked for and full role information is requested.
        /// </summary>
        RoleEntity[] GetAllRoles(bool checkWithDomain = false, bool getAllRoleInformation = true);

        /// <summary>
        /// useCache defaults to true here, as it does in GetUsersList and GetUsersWithSubscription.
        /// </summary>
        UserEntity[] GetAllUsers(bool useCache = true);

        BusinessUnitEntity[] GetBusinessUnits();

        /// <summary>
        /// Assignments are looked up by license serial, the same key that UpdateLicenseUsers takes.
        /// </summary>
        LicenseAssignmentEntity[] GetLicenseUsers(string serial);

        RepositoryEntity[] GetMyRepositories();

        /// <summary>
        /// GetRepositoryRoles and GetRepositoryUsers pair with UpdateRepositoryRoles and
        /// UpdateRepositoryUsers, which take the same repository ID and item type.
        /// </summary>
        RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId);

        RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId);

        /// <summary>
        /// Reads what UpdateRoleUsers writes for the same role ID.
        /// </summary>
        RoleAssignment[] GetRoleAssignments(Guid roleId);

        SQLPermissionEntity GetSQLPermissionsForUser(string username);

        TwoFactorInfo GetTwoFactorInfo(Guid userInfoID);

        /// <summary>
        /// Unlike GetAllUsers, this returns a lazy IEnumerable, so results may be produced only
        /// when enumerated.
        /// </summary>
        IEnumerable<UserListItem> GetUsersList(bool useCache = true);

        /// <summary>
        /// Returns user names as strings, the same form UnlockUsers takes.
        /// </summary>
        string[] GetUsersLocked();

        Guid[] GetUsersWithSubscription(bool useCache = true);

        UserInfoTemplate[] GetUserTemplates();

        bool IsRepositoryEmpty(Guid repositoryID);

        /// <summary>
        /// Log methods return nothing, so a caller cannot tell from the result whether the entry
        /// was recorded.
        /// </summary>
        void LogBusinessUnitAdded(BusinessUnitEntity businessUnit);

        void LogBusinessUnitDeleted(BusinessUnitEntity businessUnit);

        void LogBusinessUnitEdited(BusinessUnitEntity businessUnit);

        void LogLicenseAdded(DataSourceLicense license);

        void LogLicenseDeleted(DataSourceLicense license);

        void LogLicenseEdited(DataSourceLicense license);

        void LogRepositoryAdded(RepositoryEntity repository);

        void LogRepositoryDeleted(RepositoryEntity repository);

        void LogRepositoryEdited(RepositoryEntity repository);

        void LogRoleAdded(RoleEntity role);

        void LogRoleDeleted(RoleEntity role);

        void LogRoleEdited(RoleEntity role);

        /// <summary>
        /// details is optional and defaults to null; it is the only Log method with extra text.
        /// </summary>
        void LogUserAdded(UserEntity user, string details = null);

        void LogUserDeleted(UserEntity user);

        void LogUserEdited(UserEntity user);

        void LogGroupAdded(GroupInfoEntity groupInfo);

        void LogGroupDeleted(GroupInfoEntity groupInfo);

        void LogGroupEdited(GroupInfoEntity groupInfo);

        bool ResetMFA(UserEntity user);

        bool ResetPassword(UserEntity user, string newPassword);

        SaveDataRowResult SaveBusinessUnit(BusinessUnitEntity businessUnit);

        SaveDataRowResult SaveGroupInfo(GroupInfoEntity groupInfo);

        SaveDataRowResult SaveLicense(DataSourceLicense license);

        /// <summary>
        /// template is optional and defaults to null.
        /// </summary>
        SaveDataRowResult SaveRepository(RepositoryEntity repository, Connection template = null);

        /// <summary>
        /// The overload taking userGroupInfos also saves the role's security groups; this one does
        /// not take a group list.
        /// </summary>
        SaveDataRowResult SaveRole(RoleEntity role, SaveRoleElement saveElement);

        bool SaveTwoFactorInfo(Guid userInfoID, TwoFactorInfo info);

        /// <summary>
        /// The overload with userGroupInfos saves the user's security groups after the user; this
        /// one takes no group list.
        /// </summary>
        SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, SaveUserElement saveElement);

        /// <summary>
        /// Saves the user, then its security groups (the groups it has a right on).
        /// </summary>
        SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement);

        /// <summary>
        /// Saves the role, then its security groups (the groups it has a right on).
        /// </summary>
        SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos, SaveRoleElement saveElement);

        /// <summary>
        /// Every user's rights on the security group.
        /// </summary>
        IEnumerable<SecurityGroupAssignment> GetSecurityGroupAssignments(Guid groupInfoID);

        /// <summary>
        /// Stores the users' rights on the security group; administrators keep every right.
        /// </summary>
        void UpdateSecurityGroupUsers(Guid groupInfoID, IEnumerable<SecurityGroupAssignment> assignments);

        /// <summary>
        /// Identifies the user by a string, while GetTwoFactorInfo and SaveTwoFactorInfo use a Guid
        /// userInfoID.
        /// </summary>
        void SetResetTwoFactor(string userID, bool resetTwoFactor);

        ServerUserType[] SupportedServerUserTypes();

        /// <summary>
        /// Takes the same string array that GetUsersLocked returns, so its output can be passed
        /// straight in.
        /// </summary>
        SaveDataRowResult UnlockUsers(string[] users);

        /// <summary>
        /// Takes arrays, while the repository and role Update methods take IEnumerable.
        /// </summary>
        void UpdateBusinessUnitRepositories(BusinessUnitEntity businessUnit, RepositoryEntity[] repositories);

        void UpdateLicenseUsers(string serial, LicenseAssignmentEntity[] itemList);

        void UpdateRepositoryRoles(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList);

        void UpdateRepositoryUsers(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList);

        void UpdateRoleUsers(Guid roleId, IEnumerable<RoleAssignment> itemList);

        bool UpdateUserName(UserEntity user);

        /// <summary>
        /// The result can depend on whether the name is for Windows authentication and on whether
        /// the user is new.
        /// </summary>
        bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew);
    }
}
