/*
 * Summarises the current role's hub permissions as a single label of user and group names, and
 * opens a dialog for the role's own permission. SetControlStates fills lblRoles from
 * GetUsersAndGroupsNames and disables the label when the text is empty. Each name comes from the
 * entry's UserOrGroupName or, if that is blank, from the user and group dictionaries; a resolved
 * name is stored back on the permission. The text is cut off with an ellipsis once it passes 75
 * characters.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared.ViewModels;
using Daldevel.Utils;
using Gtk;
using System;
using System.Linq;

namespace Client.Views
{
    public class PermissionEditorHubView : BasePermissionEditorHub
    {
        [UI] readonly Label lblValue = null;
        [UI] readonly Label lblRoles = null;
        [UI] readonly LinkButton btnRoles = null;
        [UI] readonly Button butInfo = null;
        [UI] readonly Button butGrantPermission = null;

        [UI] readonly TreeStore store = null;

        private UserListItem[] users;

        public PermissionEditorHubView() : this(BuilderHelper.CreateBuilder())
        {
        }

        PermissionEditorHubView(Builder builder) : base(builder.GetRawOwnedObject("PermissionEditorHubView"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public override void SetControlStates()
        {
            base.SetControlStates();
            lblRoles.Text = this.GetUsersAndGroupsNames();
            lblRoles.Sensitive = !string.IsNullOrEmpty(lblRoles.Text);
        }

        private void InfoClicked(object sender, EventArgs args)
        {
            // The title joins the localized role name with the permissions label; the role's own
            // Permission is passed with the flag set to true.
            var parentWindow = new Client.Windows.Permissions.GrantCustomHubPermissionsWindow(this.Role.Permission, true) { Title = $"{LocalizationManager.GetUIText(this.Role.Name, false)} {UIResources.lblPermissions}" };
            parentWindow.Run();
            parentWindow.Dispose();
        }

        private string GetUsersAndGroupsNames()
        {
            var permissionNames = string.Empty;

            // Group entries are listed first, then user entries.
            foreach (var permission in this.CurrentRoleGroupsPermissions.Concat(this.CurrentRoleUsersPermissions))
            {
                // The length is checked before each name is added, so the text can run past 75 by
                // one name. For example, 70 characters plus "Administrators; " gives 86, and the
                // next entry returns that text followed by "...". The ellipsis appears only while
                // entries remain.
                if (permissionNames.Length > 75)
                {
                    if (permissionNames.Substring(permissionNames.Length - 3).Equals("..."))
                    {
                        return permissionNames;
                    }

                    return $"{permissionNames}...";
                }

                if (!string.IsNullOrEmpty(permission.UserOrGroupName))
                {
                    permissionNames += $"{permission.UserOrGroupName}; ";
                    continue;
                }

                // With no match, FirstOrDefault yields a default pair whose Value is null.
                var user = this.allUsers.FirstOrDefault(u => u.Key == permission.UserOrGroupID.ToGuid()).Value;
                if (user != null)
                {
                    // Storing the name on the permission lets later calls take the shortcut above.
                    permission.UserOrGroupName = user.Name;
                    permissionNames += $"{permission.UserOrGroupName}; ";
                    continue;
                }

                // An ID found in neither dictionary adds nothing to the label.
                var group = this.allGroups.FirstOrDefault(g => g.Key == permission.UserOrGroupID.ToGuid()).Value;
                if (group != null)
                {
                    permission.UserOrGroupName = group.Name;
                    permissionNames += $"{permission.UserOrGroupName}; ";
                }
            }

            // Untruncated text ends with "; ". No entries gives an empty string, which disables
            // the label.
            return permissionNames;
        }
    }
}
