using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Data;
using System.Linq;
using Daldevel.Utils;

// ReSharper disable PossibleMultipleEnumeration

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GroupInfoManager
    {
        private const string TABLE_NAME = "Table";

        public static string[] GroupInfoRole { get; internal set; }

        /// <summary>
        /// This cache is reset when the connection datasource changed through the <see cref="ResetCache"/> method
        /// </summary>
        private static GroupInfoEntity[] getGroupInfosByUserCache;

        /// <summary>
        /// This cache is reset when the connection datasource changed through the <see cref="ResetCache"/> method
        /// </summary>
        private static string getGroupInfosByUserCacheID;

        /// <summary>
        /// This cache is reset when the connection datasource changed through the <see cref="ResetCache"/> method
        /// </summary>
        private static GroupInfoEntity[] getGroupInfosCache;

        /// <summary>
        /// This cache is reset when the connection datasource changed through the <see cref="ResetCache"/> method
        /// </summary>
        private static string getGroupInfosCacheID;

        /// <summary>
        /// Null when no connection data source is set. Every caller checks for this before use.
        /// </summary>
        private static SecuritySubDataSource SecurityDataSource
        {
            get
            {
                if (ConnectionManager.DataSource == null)
                {
                    return null;
                }

                return ConnectionManager.DataSource.Security;
            }
        }

        public static DataTable CreateGroupInfoDataTable()
        {
            return new DataTable(TABLE_NAME)
            {
                Columns =
                {
                    { "ID", typeof(Guid) },
                    { "Description", typeof(string) },
                    { "Name", typeof(string) },
                }
            };
        }
        public static bool DeleteGroupInfo(Guid groupInfoID)
        {
            if (SecurityDataSource == null)
            {
                return false;
            }

            return SecurityDataSource.DeleteGroupInfo(groupInfoID);
        }

        /// <summary>
        /// This method should not be used to return all groups for a user. This should be used mainly when we need to retrieved all the group infos with all other manager (group, data source, jump host). For example, when saving we need to update this list of groups in all data source, so we need to retrieve all group infos.
        /// To retrieved filtered groups <seealso cref="GroupInfoManager.GetGroupInfos(System.Guid,bool)"/>
        /// </summary>
        /// <returns></returns>
        public static GroupInfoEntity[] GetAllGroupInfos()
        {
            // Any exception is logged at debug level and reported as null, the same as "no data".
            try
            {
                if (SecurityDataSource == null
                    || !SecurityDataSource.IsSupported)
                {
                    return null;
                }

                // An empty ConnectionCacheID disables cache hits, so every online call fetches
                // again.
                if (getGroupInfosCache != null && !string.IsNullOrEmpty(ConnectionManager.DataSource.Engine.ConnectionCacheID) && getGroupInfosCacheID == ConnectionManager.DataSource.Engine.ConnectionCacheID)
                {
                    // Callers get clones, so changes they make never reach the cached entities.
                    return getGroupInfosCache.Select(t => t.Clone() as GroupInfoEntity).ToArray();
                }

                // Offline, the cache is returned whatever its ID. It may hold groups loaded by
                // SetSecurityInfo rather than fetched from this connection.
                if (OfflineManager.IsOffline)
                {
                    if (getGroupInfosCache == null)
                    {
                        return null;
                    }

                    return getGroupInfosCache.Select(t => t.Clone() as GroupInfoEntity).ToArray();
                }

                if (!SecurityDataSource.Parent.IsReady)
                {
                    return null;
                }

                getGroupInfosCache = SecurityDataSource.GetGroupInfos();
                // A null result also discards any earlier cache. The old ID is kept, but the null
                // cache stops it from matching.
                if (getGroupInfosCache == null)
                {
                    return null;
                }

                getGroupInfosCacheID = ConnectionManager.DataSource.Engine.ConnectionCacheID;

                return getGroupInfosCache.Select(t => t.Clone() as GroupInfoEntity).ToArray();
            }
            catch (Exception e) { LogManager.LogDebug(e); return null; }

        }

        /// <summary>
        /// Get HUB groups available or an empty array if nothing or logged on a Daldevel Server
        /// </summary>
        /// <returns></returns>
        public static GroupInfoEntity[] GetHubGroupsForEntryPermissions()
        {
            // Any data source other than a hub connection gives an empty array, never null.
            if (ConnectionManager.DataSource is HubConnectionDataSource hubDS)
            {
                return hubDS.GetGroupsForEntryPermissions().Select(g => new GroupInfoEntity { ID = g.Id, Name = g.Name }).ToArray();
            }

            return Array.Empty<GroupInfoEntity>();
        }

        public static string GetHubGroupName(Guid groupId)
        {
            var group = GetHubGroupsForEntryPermissions().FirstOrDefault(g => g.ID == groupId);
            if (group != null)
            {
                return group.Name;
            }

            // An unknown group ID gives an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Retrieve only everything group that need to be reflected visually on a data source.
        /// To retrieved all groups <seealso cref="GroupInfoManager.GetAllGroupInfos"/>
        /// </summary>
        /// <param name="userInfoID"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        public static GroupInfoEntity[] GetGroupInfos(Guid userInfoID, bool useCache = true)
        {
            if (SecurityDataSource == null
                || !SecurityDataSource.IsSupported)
            {
                return null;
            }

            // Another user's groups, or an explicit useCache of false, go straight to the data
            // source. This skips both the role filter and the per-user cache.
            if (SecurityManager.UserInfoID != userInfoID || useCache == false)
            {
                return SecurityDataSource.GetGroupInfos(userInfoID);
            }

            // For the current non-administrator user, a role list takes precedence over the data
            // source. An empty role list yields no groups, and this branch returns an empty array,
            // never null.
            if (GroupInfoRole != null && SecurityManager.UserInfoID == userInfoID && SecurityManager.IsAdministrator == false)
            {
                if (GroupInfoRole.Length == 0)
                {
                    return Array.Empty<GroupInfoEntity>();
                }

                var all = GetAllGroupInfos();
                if (all == null)
                {
                    return Array.Empty<GroupInfoEntity>();
                }

                // Role entries are strings, so each group ID is matched by text through Exists.
                return all.Where(g => Exists(GroupInfoRole, g.ID)).ToArray();
            }

            if (getGroupInfosByUserCache != null && !string.IsNullOrEmpty(ConnectionManager.DataSource.Engine.ConnectionCacheID) && getGroupInfosByUserCacheID == ConnectionManager.DataSource.Engine.ConnectionCacheID)
            {
                return getGroupInfosByUserCache.Select(t => t.Clone() as GroupInfoEntity).ToArray();
            }

            getGroupInfosByUserCache = SecurityDataSource.GetGroupInfos(userInfoID);
            getGroupInfosByUserCacheID = ConnectionManager.DataSource.Engine.ConnectionCacheID;

            return getGroupInfosByUserCache.Select(t => t.Clone() as GroupInfoEntity).ToArray();
        }

        public static Guid[] GetOfflineUserGroupInfos()
        {
            if (SecurityDataSource == null || !SecurityDataSource.IsSupported)
            {
                return Array.Empty<Guid>();
            }

            if (GroupInfoRole == null || GroupInfoRole.Length == 0)
            {
                return Array.Empty<Guid>();
            }

            // Role entries that are not valid GUID strings are silently dropped.
            return GroupInfoRole.Where(g => g.IsGuid()).Select(g => new Guid(g)).ToArray();
        }
        /// <summary>
        /// Validate if the given group info exists in the state
        /// </summary>
        /// <param name="groupInfo"></param>
        /// <returns></returns>
        public static bool GroupInfoExists(GroupInfoEntity groupInfo)
        {
            if (groupInfo == null)
            {
                return false;
            }

            var all = GetAllGroupInfos();
            // A null result, whether unsupported, offline with no cache, or an error, counts as
            // "does not exist".
            if (all.IsNullOrEmpty())
            {
                return false;
            }

            return all.Any(g => g.ID == groupInfo.ID);
        }

        public static SaveDataRowResult SaveGroupInfo(GroupInfoEntity groupInfo)
        {
            if (SecurityDataSource == null)
            {
                // With no data source, saving reports SaveUnsupported and deleting returns false.
                // Neither throws.
                return SaveDataRowResult.SaveUnsupported;
            }

            return SecurityDataSource.SaveGroupInfo(groupInfo);
        }

        /// <summary>
        /// Validate if a group with the same name is already present in the given manager
        /// </summary>
        /// <param name="name"></param>
        /// <param name="existingID"></param>
        /// <param name="manager"> Global GroupInfoManager or state specific one</param>
        /// <returns></returns>
        public static bool DuplicateExists(string name, Guid existingID, ISecurityManager manager)
        {
            if (manager == null)
            {
                return false;
            }

            var all = manager.GetAllGroupInfos();
            if (all.IsNullOrEmpty())
            {
                return false;
            }

            // The group being edited is excluded by its ID, so keeping its own name is not a
            // duplicate. Names compare case-insensitively under the invariant culture.
            return all.Any(g => g.ID != existingID && string.Equals(g.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public static void ResetCache()
        {
            getGroupInfosByUserCache = null;
            getGroupInfosByUserCacheID = null;
            getGroupInfosCache = null;
            getGroupInfosCacheID = null;
        }

        public static void SetSecurityInfo(SecurityInfo securityInfo)
        {
            // securityInfo must not be null.
            GroupInfoRole = securityInfo.GroupInfos;
            getGroupInfosCache = securityInfo.AllGroupInfos;
            // The cache ID is cleared on purpose. The cache-hit check in GetAllGroupInfos never
            // matches a null ID against a non-empty ConnectionCacheID, so these preloaded groups
            // are only served while offline. Online, a fresh fetch replaces them.
            getGroupInfosCacheID = null;
        }

        private static bool Exists(string[] groupInfos, Guid groupId)
        {
            // Guid.Empty never matches, even if the role list contains its text.
            if (groupId == Guid.Empty)
            {
                return false;
            }

            if (groupInfos.IsNullOrEmpty())
            {
                return false;
            }

            var guid = groupId.ToString();
            // The comparison ignores case, so upper-case role strings still match the lower-case
            // text that Guid.ToString produces.
            return groupInfos.Any(id => string.Equals(id, guid, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
