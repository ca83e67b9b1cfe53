using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class SecurityConnection
    {
        public Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer TemporaryAccessAuthorizer { get; set; }

        public SynchronizeDocumentToOfflineMode SynchronizeDocumentToOfflineMode { get; set; }

        public SynchronizeDocumentationToOfflineMode SynchronizeDocumentationToOfflineMode { get; set; }

        public TemporaryAccessMode TemporaryAccessMode { get; set; }

        public string[] TemporaryAccessAuthorizerIDs { get; set; } = [];

        public MultipleCheckoutsMode MultipleCheckoutsMode { get; set; }

        public int MultipleCheckoutsMaximumCount { get; set; }

        public ConnectionApprovalConfirmationType ConnectionApprovalConfirmationType { get; set; }

        public ConnectionApprovalConfirmationMode ConnectionApprovalConfirmationMode { get; set; }

        public PermissionSecurityRoleInfo GetPermissions(SecurityRoleRight right)
        {
            var roleInfo = new PermissionSecurityRoleInfo(right);
            roleInfo.FromPermission(this.Permissions?.FirstOrDefault(p => p.Right == right));
            return roleInfo;
        }

        /// <summary>
        /// Replaces the permission of the info's right and keeps the others; a custom override with
        /// no roles would grant nothing, so it is stored as Default.
        /// </summary>
        public void SetPermissions(PermissionSecurityRoleInfo roleInfo)
        {
            if (roleInfo == null)
                return;

            if (roleInfo.Override == SecurityRoleOverride.Custom && Daldevel.Utils.ArrayUtils.IsNullOrEmpty(roleInfo.Roles))
                roleInfo.Override = SecurityRoleOverride.Default;

            this.Permissions = [.. (this.Permissions ?? []).Where(p => p.Right != roleInfo.Right), roleInfo.ToPermission()];
        }

        public TimeBasedUsageSettings ToTimeBasedUsageSettings() => new TimeBasedUsageSettings { TimeBasedUsageDays = this.TimeBasedUsageDays, TimeBasedUsageEndTime = this.TimeBasedUsageEndTime, TimeBasedUsageHours = this.TimeBasedUsageHours, TimeBasedUsageStartTime = this.TimeBasedUsageStartTime };
    }
}
