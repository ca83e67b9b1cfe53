using System.Data;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The security group links (UserGroupInfo) of the current data source, for the security administration.
    /// </summary>
    internal static class SecurityManagerUserGroupInfos
    {
        extension(SecurityManager)
        {
            public static DataTable GetUserGroupInfosForAdministration() => SecurityManager.SecurityDataSource.GetUserGroupInfosForAdministration();
        }
    }
}
