/*
 * Declares an IService for UserEntity records: listing, deleting, saving, name lookup by Guid,
 * name/id pairs for a combo box, and duplicate-name checks through an ISecurityManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserService : IService
    {
        DataTable CreateUserInfoDataTable();
        bool DeleteUser(UserEntity user);
        /// <summary>
        /// useCache defaults to true, so callers must pass false explicitly to ask for uncached
        /// users.
        /// </summary>
        UserEntity[] GetAllUsers(bool useCache = true);
        string GetUserNameByUserInfoID(Guid userInfoID);
        List<KeyValuePair<string, Guid>> GetUserNamesForComboBox();
        /// <summary>
        /// Saving takes the password, custom data, group Guids and a SaveUserElement together, with
        /// editMode separating new users from existing ones.
        /// </summary>
        SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement);
        bool UserInfoDuplicateExists(string name, string existingID, ISecurityManager manager);
    }
}
