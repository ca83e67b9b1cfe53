using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The security administration of the current data source that CurrentDataSourceSecurityManager hands on to:
    /// its security sub data source, its licences and the security service's state.
    /// </summary>
    internal static class SecurityManagerCurrentDataSource
    {
        extension(SecurityManager)
        {
            public static bool IsDataSourceExpired => ConnectionManager.DataSource.IsExpired;

            public static bool IsEntryExpiringNotificationSupported => ConnectionManager.DataSource.SupportEntryExpiringNotification;

            /// <summary>
            /// No data source of the first commit resets a user's password (SecuritySubDataSource.ResetPassword refuses).
            /// </summary>
            public static bool IsResetPasswordAllowed => false;

            public static bool IsUserProfileJobTitleSupported => SecurityManager.SecurityDataSource.IsUserProfileJobTitleSupported;

            /// <summary>
            /// Whether the current data source has security management (users, roles, passwords).
            /// </summary>
            public static bool HasSecurityManagement() => SecurityManager.SecurityDataSource.IsSupported;

            /// <summary>
            /// No data source of the first commit says that its users have a licence type to choose.
            /// </summary>
            public static bool IsUserLicenceTypeModeSupported => false;

            public static bool DeleteLicense(DataSourceLicense license) => ConnectionManager.DataSource.DeleteLicense(license);

            public static bool FixSqlLogin(UserEntity user) => SecurityManager.SecurityDataSource.FixSqlLogin(user);

            public static RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId) => SecurityManager.SecurityDataSource.GetRepositoryRoles(repositoryId);

            public static RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId) => SecurityManager.SecurityDataSource.GetRepositoryUsers(repositoryId);

            public static RoleAssignment[] GetRoleAssignments(Guid roleId) => SecurityManager.SecurityDataSource.GetRoleAssignments(roleId);

            public static string[] GetUsersLocked() => SecurityManager.GetUsersLocked(ConnectionManager.DataSource);

            public static SaveDataRowResult SaveLicense(DataSourceLicense license) => ConnectionManager.DataSource.AddOrUpdateLicense(license);

            public static ServerUserType[] SupportedServerUserTypes() => SecurityManager.SecurityDataSource.SupportedServerUserTypes();

            public static SaveDataRowResult UnlockUsers(string[] users) => SecurityManager.SecurityDataSource.UnlockUsers(users);

            public static void UpdateBusinessUnitRepositories(BusinessUnitEntity businessUnit, RepositoryEntity[] repositories) => SecurityManager.SecurityDataSource.UpdateBusinessUnitRepositories(businessUnit, repositories);

            public static void UpdateLicenseUsers(string serial, LicenseAssignmentEntity[] itemList) => SecurityManager.SecurityDataSource.UpdateLicenseUsers(serial, itemList);

            public static void UpdateRepositoryRoles(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList) => SecurityManager.SecurityDataSource.UpdateRepositoryRoles(repositoryId, itemList);

            public static void UpdateRepositoryUsers(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList) => SecurityManager.SecurityDataSource.UpdateRepositoryUsers(repositoryId, itemList);

            public static void UpdateRoleUsers(Guid roleId, IEnumerable<RoleAssignment> itemList) => SecurityManager.SecurityDataSource.UpdateRoleUsers(roleId, itemList?.ToArray());

            /// <summary>
            /// The rename of a user (logged on success), as UserManager makes it.
            /// </summary>
            public static bool UpdateUserName(UserEntity user) => UserManager.UpdateUserName(SecurityManager.SecurityDataSource, user);

            public static bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew) => SecurityManager.SecurityDataSource.ValidateUserName(userName, isWindowsAuthentication, isNew);
        }
    }
}
