using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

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

        private const string GeneratedDefaultPermissionSetPrefix = "DefaultPermissionSet.";

        /// <summary>
        /// The sets every data source offers before its own: viewing, and for entries that hold a
        /// password, viewing the password too. Their IDs mark them as generated, so they are never
        /// saved with the data source's sets.
        /// </summary>
        public static PermissionSet[] GenerateDefaultPermissionSets(PermissionSetType permissionSetType = PermissionSetType.AllowAll)
        {
            var view = new PermissionSet(GeneratedDefaultPermissionSetPrefix + "View") { Name = UIResources.lblView, View = true };
            if (permissionSetType == PermissionSetType.Vault)
            {
                return [view];
            }

            return [view, new PermissionSet(GeneratedDefaultPermissionSetPrefix + "ViewPassword") { Name = UIResources.lblViewPassword, View = true, ViewPassword = true }];
        }

        public static bool IsGeneratedDefaultPermissionSet(string id)
        {
            return id != null && id.StartsWith(GeneratedDefaultPermissionSetPrefix, StringComparison.Ordinal);
        }
    }
}
