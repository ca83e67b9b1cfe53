using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Edits one permission: who holds a right of an entry (RoleRight) or of the data source (DataSourceRight), as an
    /// override and, for a custom override, the roles and users it lists.
    /// </summary>
    [Register("PermissionEditorView")]
    public class PermissionEditorView : BaseView
    {
        private SecurityRoleOverride securityRoleOverride;
        private string[] roles = Array.Empty<string>();
        private bool isDataSourceRight;
        private bool enabled = true;

        public PermissionEditorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PermissionEditorView(NSCoder coder) : base(coder)
        {
        }

        public SecurityRoleRight RoleRight { get; set; }

        public SecurityRoleDataSourceRight DataSourceRight { get; set; }

        public ISecurityManager Manager { get; set; }

        [Export("Enabled")]
        public bool Enabled
        {
            get => enabled;
            set
            {
                WillChangeValue(nameof(Enabled));
                enabled = value;
                DidChangeValue(nameof(Enabled));
            }
        }

        /// <summary>
        /// Whether the inherited choice is offered (an entry under a folder can inherit).
        /// </summary>
        [Export("CouldBeModeInherited")]
        public bool CouldBeModeInherited { get; set; }

        [Export("Configuration")]
        public NSObject Configuration { get; set; }

        [Export("securityRoleOverride")]
        public SecurityRoleOverride Override
        {
            get => securityRoleOverride;
            set
            {
                WillChangeValue("securityRoleOverride");
                securityRoleOverride = value;
                DidChangeValue("securityRoleOverride");
            }
        }

        /// <summary>
        /// The roles and users of a custom override.
        /// </summary>
        public string[] Roles => roles;

        /// <summary>
        /// Loads the entry's permission for RoleRight, or with dataSourceRight its root's permission for DataSourceRight.
        /// </summary>
        public void LoadPermission(Connection connection, bool dataSourceRight)
        {
            isDataSourceRight = dataSourceRight;
            if (dataSourceRight)
            {
                var permission = connection.Root.GetPermissions(DataSourceRight);
                Load(permission.Override, permission.Roles);
            }
            else
            {
                var permission = connection.Security.GetPermissions(RoleRight);
                Load(permission.Override, permission.Roles);
            }
        }

        public void LoadDataSourcePermission(IPermissionsProvider provider)
        {
            isDataSourceRight = true;
            var permission = provider.GetPermissions(DataSourceRight);
            Load(permission.Override, permission.Roles);
        }

        /// <summary>
        /// Batch editing turns the permission into a custom one holding the given roles too.
        /// </summary>
        public void BatchEdit(string[] batchRoles)
        {
            if (batchRoles == null || batchRoles.Length == 0)
            {
                return;
            }

            Override = SecurityRoleOverride.Custom;
            roles = roles.Union(batchRoles).ToArray();
        }

        /// <summary>
        /// A custom override needs at least one role or user.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (Override == SecurityRoleOverride.Custom && roles.Length == 0)
            {
                var right = isDataSourceRight ? LocalizationManager.GetEnumText(DataSourceRight) : LocalizationManager.GetEnumText(RoleRight);
                DialogHelper.ShowValidationMessage(MsgResources.SelectRoleOrUserForCustomSecurity + " [" + right + "]");
                return false;
            }

            return true;
        }

        public void SavePermission(Connection connection)
        {
            if (isDataSourceRight)
            {
                var permission = new PermissionDataSourceSecurityRoleInfo(DataSourceRight) { Override = Override, Roles = roles }.ToPermission();
                connection.Root.Permissions = (connection.Root.Permissions ?? Array.Empty<DataSourcePermission>()).Where(p => p.Right != DataSourceRight).Append(permission).ToArray();
            }
            else
            {
                var permission = new PermissionSecurityRoleInfo(RoleRight) { Override = Override, Roles = roles }.ToPermission();
                connection.Security.Permissions = connection.Security.Permissions.Where(p => p.Right != RoleRight).Append(permission).ToArray();
            }
        }

        public void SavePermission(IPermissionsProvider provider)
        {
            var permission = new PermissionDataSourceSecurityRoleInfo(DataSourceRight) { Override = Override, Roles = roles }.ToPermission();
            provider.Permissions = (provider.Permissions ?? Array.Empty<DataSourcePermission>()).Where(p => p.Right != DataSourceRight).Append(permission).ToArray();
        }

        private void Load(SecurityRoleOverride permissionOverride, string[] permissionRoles)
        {
            Override = permissionOverride;
            roles = permissionRoles ?? Array.Empty<string>();
        }
    }
}
