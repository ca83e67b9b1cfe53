/*
 * Provides a base grid for editing which users and groups hold one hub entry role.
 * InitializeRoleEditor must run first: it stores the user list, the group list and the role that
 * the other methods read. LoadCurrentUserOrGroupRolePermission resolves a permission's display
 * name from those lists and files it under groups or users. GrantPermissionClicked lets the user
 * pick users and roles in a browser window and rebuilds both lists from the choice. Each of these
 * ends by calling the virtual SetControlStates, which derived editors can extend beyond showing
 * the role name.
 */
using Client.Utils;
using Client.Windows;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views
{
    public class BasePermissionEditorHub : Gtk.Grid
    {
        [UI] private readonly Gtk.Label lblValue;
        [UI] private readonly Gtk.Label lblRoles;

        protected IEnumerable<Group> allGroups;
        protected UserListItem[] allUsers;

        public HubEntryRole Role { get; set; }

        public List<HubEntryPermission> CurrentRoleGroupsPermissions { get; } = new List<HubEntryPermission>();
        public List<HubEntryPermission> CurrentRoleUsersPermissions { get; set; } = new List<HubEntryPermission>();

        protected BasePermissionEditorHub(IntPtr handle) : base(handle)
        {
        }

        public void LoadCurrentUserOrGroupRolePermission(HubEntryPermission permission, bool isGroup = false)
        {
            if (isGroup)
            {
                // The name is looked up in the stored group list, so InitializeRoleEditor must
                // have run; with no matching Id the name is set to null and the permission is
                // still added.
                permission.UserOrGroupName = allGroups.FirstOrDefault(g => g.Id == permission.UserOrGroupID.ToGuid())?.Name;
                CurrentRoleGroupsPermissions.Add(permission);
            }
            else
            {
                permission.UserOrGroupName = allUsers.FirstOrDefault(u => u.ID == permission.UserOrGroupID.ToGuid())?.Name;
                CurrentRoleUsersPermissions.Add(permission);
            }

            SetControlStates();
        }

        public void InitializeRoleEditor(UserListItem[] users, IEnumerable<Group> groups, HubEntryRole role)
        {
            allUsers = users;
            allGroups = groups;
            Role = role;

            SetControlStates();
        }

        /// <summary>
        /// Only the two permission lists are emptied; Role, the user and group lists and the label
        /// keep their values.
        /// </summary>
        public virtual void Reset()
        {
            CurrentRoleGroupsPermissions.Clear();
            CurrentRoleUsersPermissions.Clear();
        }

        public virtual void SetControlStates()
        {
            lblValue.Text = Role != null ? LocalizationManager.GetUIText(Role.Name) : string.Empty;
        }

        protected HubEntryPermission GetPermissionsForRole(string userOrGroupID)
        {
            // The result starts from the role's permission through Clone and then gets the given
            // ID, so Role must be set before a grant is made.
            HubEntryPermission permission = Role.Permission.Clone();

            permission.UserOrGroupID = userOrGroupID;

            return permission;
        }

        protected virtual void GrantPermissionClicked(object sender, EventArgs args)
        {
            SecurityRoleBrowserWindow win = new SecurityRoleBrowserWindow(EngineCurrencyManager.CurrentUIEngine);
            try
            {
                // User and group IDs go in as one array, so the window opens with every current
                // holder already selected.
                win.LoadUserRolesToSelection(CurrentRoleUsersPermissions.Select(p => p.UserOrGroupID).Concat(CurrentRoleGroupsPermissions.Select(p => p.UserOrGroupID)).ToArray());

                // On cancel or close, both lists are left exactly as they were.
                if (win.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                // The old permissions are kept in a snapshot before clearing, so anyone still
                // selected gets the same permission object back and anyone deselected is dropped.
                List<HubEntryPermission> toKeep = new List<HubEntryPermission>();

                toKeep.AddRange(CurrentRoleUsersPermissions);
                toKeep.AddRange(CurrentRoleGroupsPermissions);

                CurrentRoleGroupsPermissions.Clear();
                CurrentRoleUsersPermissions.Clear();

                foreach (BaseGrantPermissionWindow.UserRoleItem userRoleItem in win.Selection)
                {
                    // Both IDs are compared in their string form; a match reuses the existing
                    // permission instead of making a new one.
                    HubEntryPermission permissions = toKeep.FirstOrDefault(p => p.UserOrGroupID.ToString() == userRoleItem.ID.ToString());

                    if (permissions == null)
                    {
                        permissions = GetPermissionsForRole(userRoleItem.ID.ToString());
                    }

                    // Selected roles go to the group list and everything else to the user list.
                    if (userRoleItem.IsRole)
                    {
                        CurrentRoleGroupsPermissions.Add(permissions);
                    }
                    else
                    {
                        CurrentRoleUsersPermissions.Add(permissions);
                    }
                }

                SetControlStates();
            }
            finally
            {
                // Disposing in finally frees the window on the cancel return as well as after a
                // grant.
                win.Dispose();
            }
        }
    }
}
