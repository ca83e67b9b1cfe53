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

        private const string GeneratedDefaultPermissionSetPrefix = "DefaultPermissionSet.";

        /// <summary>
        /// The set offered beside the data source's own ones: for the kind given, every right. Its ID
        /// marks it as generated, so it is never saved with the data source's sets.
        /// </summary>
        public static PermissionSet[] GenerateDefaultPermissionSets(PermissionSetType type = PermissionSetType.AllowAll)
        {
            return
            [
                new PermissionSet(GeneratedDefaultPermissionSetPrefix + type)
                {
                    Name = type.ToString(),
                    View = true, Add = true, Edit = true, Delete = true, Execute = true, Attachment = true, EditAttachment = true,
                    Handbook = true, EditHandbook = true, DeleteHandbook = true, ConnectionHistory = true, ViewPassword = true,
                    ViewSensitiveInformation = true, ReadLogs = true, ForceCheckin = true, ResetPassword = true, Checkout = true,
                    Move = true, EditSecurity = true, PasswordHistory = true, EditInformation = true, RemoteTools = true,
                    Inventory = true, ApproveCheckoutRequest = true, EditSessionRecordingConfiguration = true,
                    EditVPNSSHGatewayConfiguration = true,
                },
            ];
        }

        public static bool IsGeneratedDefaultPermissionSet(string id)
        {
            return id != null && id.StartsWith(GeneratedDefaultPermissionSetPrefix, StringComparison.Ordinal);
        }
    }
}
