/*
 * Looks up the groups and users available for entry permissions on a hub data source. When no data
 * source is passed it uses the current one, and it returns empty results for any other kind of
 * data source.
 */
using System;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HubManager
    {
        public static string GetGroupName(BaseConnectionDataSource dataSource, Guid groupId)
        {
            // Returns an empty string when the data source is not a hub or has no group with that
            // ID.
            return GetGroupsForEntryPermissions(dataSource).FirstOrDefault(g => g.Id == groupId)?.Name ?? string.Empty;
        }
    
        public static Group[] GetGroupsForEntryPermissions(BaseConnectionDataSource dataSource)
        {
            return (dataSource ?? ConnectionManager.DataSource) is HubConnectionDataSource hubDataSource ? hubDataSource.GetGroupsForEntryPermissions() : Array.Empty<Group>();
        }

        public static UserListItem[] GetUsersForEntryPermissions(BaseConnectionDataSource dataSource)
        {
            dataSource ??= ConnectionManager.DataSource;
            // Users are listed only when the connection manager is ready and the data source's
            // security is hub security that supports users; every other case yields an empty
            // array.
            if (dataSource == null || !dataSource.Security.IsUserSupported || !ConnectionManager.IsReady || dataSource.Security is not HubSecuritySubDataSource security)
            {
                return Array.Empty<UserListItem>();
            }

            return security.GetUsersForEntryPermissions().ToArray();
        }
    }
}
