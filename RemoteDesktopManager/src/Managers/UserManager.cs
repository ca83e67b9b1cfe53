/*
 * Exposes user-name lookups and renaming as static calls. Lookups forward to the user context of
 * ConnectionManager's current data source; renaming goes through a security data source supplied
 * by the caller and is logged only when it succeeds.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UserManager
    {
        public static string GetUserName(string userID)
        {
            return ConnectionManager.DataSource.Context.User.GetUserName(userID);
        }

        public static string GetUserName(Guid userID)
        {
            return ConnectionManager.DataSource.Context.User.GetUserName(userID);
        }

        /// <summary>
        /// The Guid is passed on as a user-info ID, not as a user ID.
        /// </summary>
        public static string GetUserNameByUserInfoID(Guid userID)
        {
            return ConnectionManager.DataSource.Context.User.GetUserNameByUserInfoID(userID);
        }

        /// <summary>
        /// A null predicate is passed through as it is.
        /// </summary>
        public static List<KeyTextPair<Guid>> GetUserNamesForComboBox(Func<UserListItem, bool> predicate = null)
        {
            return ConnectionManager.DataSource.Context.User.GetUserNamesForComboBox(predicate);
        }

        public static bool UpdateUserName(SecuritySubDataSource security, UserEntity user)
        {
            // With no security source, nothing is updated or logged.
            if (security == null)
            {
                return false;
            }

            var result = security.UpdateUserName(user);
            // Item1 is the success flag; Item2 and Item3 go to the log unchanged.
            if (result.Item1)
            {
                LogManager.LogUserRenamed(user, result.Item2, result.Item3);

                return true;
            }

            return false;
        }
    }
}
