using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The users of the current data source, through its user context, as UserManager's other members reach it.
    /// </summary>
    internal static class UserManagerCurrentDataSource
    {
        extension(UserManager)
        {
            public static bool DeleteUser(UserEntity user) => ConnectionManager.DataSource.Context.User.DeleteUser(user);

            public static UserEntity[] GetAllUsers(bool useCache = true) => ConnectionManager.DataSource.Context.User.GetAllUsers(useCache);

            public static LicenseAssignmentEntity[] GetLicenseUsers(string serial) => ConnectionManager.DataSource.Context.User.GetLicenseUsers(serial);

            public static IEnumerable<UserListItem> GetUsersList(bool useCache = true) => ConnectionManager.DataSource.Context.User.GetUsersList(useCache);

            public static Guid[] GetUsersWithSubscription(bool useCache = true) => ConnectionManager.DataSource.Context.User.GetUsersWithSubscription(useCache);

            public static SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, SaveUserElement saveElement) =>
                ConnectionManager.DataSource.Context.User.SaveUser(user, editMode, password, customData, saveElement);
        }
    }
}
