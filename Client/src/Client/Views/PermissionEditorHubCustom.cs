/*
 * Lists the current role's per-user and per-group hub permissions in a tree and lets the user edit
 * one by activating its row. SetControlStates rebuilds the rows from CurrentRoleUsersPermissions
 * and then CurrentRoleGroupsPermissions. Activating a row opens a custom permission dialog. On OK,
 * the matching entry is replaced in whichever list holds it, and RefreshData redraws the tree.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared.ViewModels;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views
{
    public class PermissionEditorHubCustom : BasePermissionEditorHub
    {
        [UI] readonly TreeView tvRoles = null;
        [UI] readonly TreeStore storeRoles = null;

        public PermissionEditorHubCustom() : this(BuilderHelper.CreateBuilder())
        {
        }

        readonly List<HubEntryPermission> list = new List<HubEntryPermission>();

        /// <summary>
        /// Wraps the builder object named PermissionEditorHubCustom; Autoconnect fills the [UI]
        /// fields, which stay null until it runs.
        /// </summary>
        PermissionEditorHubCustom(Builder builder) : base(builder.GetRawOwnedObject("PermissionEditorHubCustom"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // Cleared first so that each call rebuilds the rows instead of appending duplicates.
            storeRoles.Clear();

            foreach (var userPermission in this.CurrentRoleUsersPermissions)
            {
                // On a miss, user stays null and the row falls back to the GUID text as its
                // display name.
                this.allUsers.TryGetValue(userPermission.UserOrGroupID.ToGuid(), out var user);
                // Each row holds the display name and the permission object itself.
                storeRoles.AppendValues(user?.Name ?? userPermission.UserOrGroupID.ToGuid().ToString(), userPermission);
            }

            foreach (var groupPermission in this.CurrentRoleGroupsPermissions)
            {
                this.allGroups.TryGetValue(groupPermission.UserOrGroupID.ToGuid(), out var group);
                storeRoles.AppendValues(group?.Name ?? groupPermission.UserOrGroupID.ToGuid().ToString(), groupPermission);
            }
        }

        void RefreshData()
        {
            this.list.Clear();
            this.list.AddRange(this.CurrentRoleUsersPermissions);
            this.list.AddRange(this.CurrentRoleGroupsPermissions);
            this.SetControlStates();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            var selectedPerm = tvRoles.GetSelectedValue<HubEntryPermission>();
            using (var dialog = new Client.Windows.Permissions.GrantCustomHubPermissionsWindow(selectedPerm, false) { Title = UIResources.gbApplyCustomPermissions })
            {
                if (dialog.Run() == (int)ResponseType.Ok)
                {
                    // A result of -1 means the entry is not a user permission, so it is looked up
                    // among the group permissions instead.
                    var customPermissionIndex = this.CurrentRoleUsersPermissions.IndexOf(selectedPerm);
                    if (customPermissionIndex == -1)
                    {
                        customPermissionIndex = this.CurrentRoleGroupsPermissions.IndexOf(selectedPerm);
                        // Replaced at the same index, so the entry keeps its position in the list
                        // and in the rebuilt tree.
                        this.CurrentRoleGroupsPermissions[customPermissionIndex] = dialog.SetCustomEntryPermission();
                        this.RefreshData();
                    }
                    else
                    {
                        this.CurrentRoleUsersPermissions[customPermissionIndex] = dialog.SetCustomEntryPermission();
                        this.RefreshData();
                    }
                }
            }
        }
    }
}
