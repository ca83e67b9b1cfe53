using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Finds the permission set an access request was granted with.
    /// </summary>
    public static class PermissionSetManager
    {
        /// <summary>
        /// The data source's set with this ID; when none matches, the set the request carries.
        /// </summary>
        public static PermissionSet Get(string id, DataSourceSettings settings, PermissionSet requestPermissionSet)
        {
            var found = string.IsNullOrEmpty(id) ? null : settings?.PermissionSets?.FirstOrDefault(s => string.Equals(s?.ID, id, StringComparison.OrdinalIgnoreCase));
            return found ?? requestPermissionSet;
        }
    }
}
