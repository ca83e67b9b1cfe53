using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class TemplateConnection
    {
        [DefaultValue("")]
        public string EntryName { get; set; } = string.Empty;

        public bool KeepTemplateNameOnUse { get; set; }

        public bool KeepTemplateHostOnQuickConnect { get; set; }

        public double ExpirationDays { get; set; }

        public int ExpirationMonths { get; set; }

        public TemplateExpirationMode ExpirationMode { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string Description { get; set; }
        public TemplatePortSource PortSource { get; set; }
        public bool UseCredentialsFromTemplate { get; set; }

        public void Reset() => ResetTemplate();

        /// <summary>
        /// The fields an entry made from this template must fill before it is saved
        /// (TemplateManager.VerifyMandatoryProperty).
        /// </summary>
        public MandatoryPropertyEntity[] MandatoryProperties { get; set; } = Array.Empty<MandatoryPropertyEntity>();

        /// <summary>
        /// The permissions on the template itself, one per right, as the template page's permission editors set them.
        /// </summary>
        public ConnectionPermission[] Permissions { get; set; } = Array.Empty<ConnectionPermission>();

        public PermissionSecurityRoleInfo GetPermissions(SecurityRoleRight right)
        {
            var roleInfo = new PermissionSecurityRoleInfo(right);
            roleInfo.FromPermission(this.Permissions?.FirstOrDefault(p => p.Right == right));
            return roleInfo;
        }

        /// <summary>
        /// Replaces the permission of the info's right and keeps the others; a custom override with
        /// no roles is stored as Default.
        /// </summary>
        public void SetPermissions(PermissionSecurityRoleInfo roleInfo)
        {
            if (roleInfo == null)
                return;

            if (roleInfo.Override == SecurityRoleOverride.Custom && Daldevel.Utils.ArrayUtils.IsNullOrEmpty(roleInfo.Roles))
                roleInfo.Override = SecurityRoleOverride.Default;

            this.Permissions = [.. (this.Permissions ?? []).Where(p => p.Right != roleInfo.Right), roleInfo.ToPermission()];
        }
    }
}
