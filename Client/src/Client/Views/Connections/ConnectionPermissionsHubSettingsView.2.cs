/*
 * Edits a connection's Hub entry permissions by creating one editor panel per Hub entry role plus
 * one custom editor, and writes their combined result back on save. The constructor stores the UI
 * engine's data source before calling LoadOptions, which needs it to fetch users, groups and
 * roles. LoadOptions builds the editors and then hands each existing user or group permission to
 * the editor matching its RoleId. SaveInConnection collects every editor's user and group
 * permissions, merges repeats per user or group id, and replaces the target connection's
 * permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections
{
    public class ConnectionPermissionsHubSettingsView : BaseConnectionSettingsView
    {
        [Builder.ObjectAttribute] private readonly TreeView tvCustomPermissionsUsers;
        [Builder.ObjectAttribute] private readonly ListStore storeCustomPermissionsUsers;
        [Builder.ObjectAttribute] private readonly Box boxPermissions;
        private UserListItem[] users;
        private IEnumerable<Group> groups;
        private List<HubEntryRole> roles;

        /// <summary>
        /// Keyed by role Id, with Guid.Empty taken by the custom editor; Dictionary.Add throws if
        /// two roles share an Id or a role uses Guid.Empty.
        /// </summary>
        private readonly Dictionary<Guid, BasePermissionEditorHub> editors = new Dictionary<Guid, BasePermissionEditorHub>();
        private BaseConnectionDataSource datasource;

        public ConnectionPermissionsHubSettingsView(Connection connection, ConnectionEditMethod connectionEditMethod, bool isNew)
            : base(connection, ConnectionEditMode.Normal)
        {
            datasource = EngineCurrencyManager.CurrentUIEngine.DataSource;
            LoadOptions();
        }

        /// <summary>
        /// Sanitize list of permissions grouped by groups.
        ///
        /// Hub permission system is designed to merge all permissions per Role and per user/group.
        /// We must sanitize the duplicated permissions from the list.
        /// </summary>
        /// <param name="groupsPermissions">List of group permissions</param>
        /// <returns>The merged groups permissions. 1 permission max per Group</returns>
        private HubEntryPermission[] RemoveDuplicatedGroupPermissions(List<HubEntryPermission> groupsPermissions)
        {
            // ToList snapshots the repeated ids before the loop body removes from and adds to the
            // same list.
            foreach (var groupId in groupsPermissions
                .GroupBy(u => u.UserOrGroupID)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList())
            {
                // This query is lazy and runs again over the current list each time it is
                // enumerated, so it must be consumed before the RemoveAll below.
                var duplicatedUserPermissions = groupsPermissions.Where(u => u.UserOrGroupID == groupId);
                var firstPermission = duplicatedUserPermissions.FirstOrDefault();
                // The first entry is also in this sequence, so it is merged with itself as well as
                // with the other repeats.
                foreach (var permission in duplicatedUserPermissions)
                {
                    firstPermission.Merge(permission);
                }

                // Every entry for this id is removed, the merged one included, and the merged
                // object is appended again. For ids A, B, A the result is B, then the merged A, so
                // merged entries move to the end.
                groupsPermissions.RemoveAll(p => p.UserOrGroupID == groupId);
                groupsPermissions.Add(firstPermission);
            }

            return groupsPermissions.ToArray();
        }

        /// <summary>
        /// Sanitize list of permissions grouped by users.
        /// 
        /// Hub permission system is designed to merge all permissions per Role and per user/group.
        /// We must sanitize the duplicated permissions from the list.
        /// </summary>
        /// <param name="usersPermissions">List of user permissions</param>
        /// <returns>The merged users permissions. 1 permission max per User</returns>
        private HubEntryPermission[] RemoveDuplicatedUserPermissions(List<HubEntryPermission> usersPermissions)
        {
            // Same algorithm as the group variant, applied here to the user permission list.
            foreach (var userId in usersPermissions
                .GroupBy(u => u.UserOrGroupID)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList())
            {
                var duplicatedUserPermissions = usersPermissions.Where(u => u.UserOrGroupID == userId);
                var firstPermission = duplicatedUserPermissions.FirstOrDefault();
                foreach (var permission in duplicatedUserPermissions)
                {
                    firstPermission.Merge(permission);
                }

                usersPermissions.RemoveAll(p => p.UserOrGroupID == userId);
                usersPermissions.Add(firstPermission);
            }

            return usersPermissions.ToArray();
        }

        private void LoadOptions()
        {
            users = HubManager.GetUsersForEntryPermissions(datasource);
            groups = HubManager.GetGroupsForEntryPermissions(datasource);
            roles = EngineCurrencyManager.CurrentUIEngine.DataSource.Security.GetHubEntryRoles();

            InitializeListEditors();

            // Users are loaded with false and groups with true. A stored permission whose RoleId
            // matches no editor is silently skipped.
            foreach (var userOrGroupRolePermission in Connection.Hub.HubEntryPermissions.Users)
                if (editors.TryGetValue(userOrGroupRolePermission.RoleId, out var editor))
                    editor.LoadCurrentUserOrGroupRolePermission(userOrGroupRolePermission, false);

            foreach (var userOrGroupRolePermission in Connection.Hub.HubEntryPermissions.Groups)
                if (editors.TryGetValue(userOrGroupRolePermission.RoleId, out var editor))
                    editor.LoadCurrentUserOrGroupRolePermission(userOrGroupRolePermission, true);
        }

        private void InitializeListEditors()
        {
            foreach (var role in roles)
            {
                var editor = new PermissionEditorHubView();
                boxPermissions.Add(editor);
                // A fresh Guid gives each editor widget a distinct name.
                editor.Name = "frePermissionEditorHub" + Guid.NewGuid().ToString();
                editor.InitializeRoleEditor(users, groups, role);

                editors.Add(role.Id, editor);
            }

            //Add custom permission editor for users and groups
            var customEditor = new PermissionEditorHubCustom();
            // The custom editor gets a role built here, not fetched, with an empty Id and a new
            // empty permission.
            customEditor.InitializeRoleEditor(users, groups,
                new HubEntryRole() { Id = Guid.Empty, Name = "lblPermissionRoleCustoms", Permission = new HubEntryPermission() });
            boxPermissions.Add(customEditor);
            // The Guid.Empty key lets stored permissions with an empty RoleId reach the custom
            // editor in LoadOptions.
            editors.Add(Guid.Empty, customEditor);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Outside a Hub data source, nothing is changed and false is returned.
            if (!DataSourceManager.IsHub)
                return false;

            var newPermissions = new HubEntryPermissions();

            var newUsersPermissions = new List<HubEntryPermission>();
            var newGroupsPermissions = new List<HubEntryPermission>();
            // Every editor contributes, so the same user or group can appear once per role editor;
            // the merge steps below reduce these to one entry per id.
            foreach (var editor in editors.Values)
            {
                newUsersPermissions.AddRange(editor.CurrentRoleUsersPermissions);
                newGroupsPermissions.AddRange(editor.CurrentRoleGroupsPermissions);
            }

            // For example, user U granted through two roles gives two entries that become one
            // merged entry here.
            newPermissions.Users = RemoveDuplicatedUserPermissions(newUsersPermissions);
            newPermissions.Groups = RemoveDuplicatedGroupPermissions(newGroupsPermissions);

            // The permissions of the connectionToSave argument are replaced.
            connectionToSave.Hub.HubEntryPermissions = newPermissions;
            return true;
        }
    }
}
