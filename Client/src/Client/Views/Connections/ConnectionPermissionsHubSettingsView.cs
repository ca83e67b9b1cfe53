/*
 * Builds a connection's hub permission settings page, with one permission editor per hub entry
 * role plus one for custom permissions, all stacked in a shared box. On construction it fetches
 * users, groups and roles from the current UI engine's data source, builds the editors, then hands
 * each of the connection's stored user and group permissions to the editor for its role. On save
 * it gathers the permissions from every editor, merges entries that share a user or group id, and
 * writes the result to the connection being saved.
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

namespace Client.Views.Connections;

public class ConnectionPermissionsHubSettingsView : BaseConnectionSettingsView
{
    [Builder.Object]
    private readonly TreeView tvCustomPermissionsUsers;

    [Builder.Object]
    private readonly ListStore storeCustomPermissionsUsers;

    [Builder.Object]
    private readonly Box boxPermissions;
    
    private UserListItem[] users;
    private IEnumerable<Group> groups;
    private List<HubEntryRole> roles;
    private BaseConnectionDataSource datasource;

    /// <summary>
    /// Keyed by role id, with Guid.Empty for the custom editor; loading uses it to send each stored
    /// permission to the editor for its role.
    /// </summary>
    private readonly Dictionary<Guid, BasePermissionEditorHub> editors = new();

    public ConnectionPermissionsHubSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod, bool isNew) :
        base(engine,
            connection, ConnectionEditMode.FullEdit)
    {
        datasource = EngineCurrencyManager.CurrentUIEngine.DataSource;
        LoadOptions();
    }

    /// <summary>
    /// Same merge as RemoveDuplicatedUserPermissions, applied to the group list.
    /// </summary>
    private HubEntryPermission[] RemoveDuplicatedGroupPermissions(List<HubEntryPermission> groupsPermissions)
    {
        //Handling duplicated groups in the permission list (the first one will always take precedence, others will be merged):
        List<string> duplicateGroupIds = groupsPermissions.GroupBy(u => u.UserOrGroupID)
            .Where(g => g.Count() > 1)
            .Select(g => g.Key)
            .ToList();

        foreach (string groupId in duplicateGroupIds)
        {
            // Get the first HubEntryPermission with the duplicated group id
            IEnumerable<HubEntryPermission> p = groupsPermissions.Where(u => u.UserOrGroupID == groupId);
            HubEntryPermission firstPermission = p.FirstOrDefault();

            // Merge the rest into the first one

            foreach (HubEntryPermission? item in p) firstPermission.Merge(item);

            // Remove all permissions with this group id

            groupsPermissions.RemoveAll(p => p.UserOrGroupID == groupId);

            // The merged entry is appended at the end, so it loses its original position; for [A,
            // B, A] the result is [B, A], where A holds both A entries.
            groupsPermissions.Add(firstPermission);
        }

        return groupsPermissions.ToArray();
    }

    /// <summary>
    /// Returns an array with one entry per user id; an empty list gives an empty array.
    /// </summary>
    private HubEntryPermission[] RemoveDuplicatedUserPermissions(List<HubEntryPermission> usersPermissions)
    {
        //Handling duplicated users in the permission list (the first one will always take precedence, others will be merged):
        List<string> duplicateUserIds = usersPermissions.GroupBy(u => u.UserOrGroupID)
            .Where(g => g.Count() > 1)
            .Select(g => g.Key)
            .ToList();

        foreach (string userId in duplicateUserIds)
        {
            // Get the first HubEntryPermission with the duplicated user id
            IEnumerable<HubEntryPermission> p = usersPermissions.Where(u => u.UserOrGroupID == userId);
            HubEntryPermission firstPermission = p.FirstOrDefault();

            // Merge the rest into the first one

            foreach (HubEntryPermission? item in p) firstPermission.Merge(item);

            // Remove all permissions with this user id

            usersPermissions.RemoveAll(p => p.UserOrGroupID == userId);

            usersPermissions.Add(firstPermission);
        }

        return usersPermissions.ToArray();
    }

    /// <summary>
    /// Editors have to exist before the stored permissions are loaded, because loading looks each
    /// one up in the editor map.
    /// </summary>
    private void LoadOptions()
    {
        groups = HubManager.GetGroupsForEntryPermissions(datasource);
        users = HubManager.GetUsersForEntryPermissions(datasource);

        roles = EngineCurrencyManager.CurrentUIEngine.DataSource.Security.GetHubEntryRoles();
        InitializeListEditors();
        // A permission whose RoleId matches no editor is skipped silently, so it is absent from
        // what SaveInConnection later writes.
        foreach (HubEntryPermission userPermission in Connection.Hub.HubEntryPermissions.Users)
            if (editors.TryGetValue(userPermission.RoleId, out BasePermissionEditorHub roleEditor))
                roleEditor.LoadCurrentUserOrGroupRolePermission(userPermission, false);
        foreach (HubEntryPermission userPermission in Connection.Hub.HubEntryPermissions.Groups)
            if (editors.TryGetValue(userPermission.RoleId, out BasePermissionEditorHub roleEditor))
                roleEditor.LoadCurrentUserOrGroupRolePermission(userPermission, true);
    }

    private void InitializeListEditors()
    {
        foreach (HubEntryRole role in roles)
        {
            PermissionEditorHubView permissionEditor = new();
            boxPermissions.Add(permissionEditor);
            // A new Guid in the widget name keeps each editor's name unique, even when two roles
            // have the same name.
            permissionEditor.Name = $"frePermissionEditorHub{Guid.NewGuid().ToString()}";
            permissionEditor.InitializeRoleEditor(users, groups, role);
            // Dictionary.Add throws on a repeated key, so role ids must be distinct and none may
            // be Guid.Empty, which the custom editor takes.
            editors.Add(role.Id, permissionEditor);
        }

        PermissionEditorHubCustom customRoleEditor = new();
        // The custom editor uses a placeholder role with an empty id, so stored permissions whose
        // RoleId is Guid.Empty are loaded into it.
        customRoleEditor.InitializeRoleEditor(users, groups, new()
        {
            Id = Guid.Empty,
            Name = "lblPermissionRoleCustoms",
            Permission = new HubEntryPermission()
        });
        boxPermissions.Add(customRoleEditor);
        editors.Add(Guid.Empty, customRoleEditor);
    }

    #region BaseConnectionSettingsView override

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // If the data source is not a hub, the connection is left untouched and false is returned.
        if (!DataSourceManager.IsHub) return false;

        HubEntryPermissions hubEntryPermissions = new();
        List<HubEntryPermission> listUsersPermissions = new();
        List<HubEntryPermission> listGroupsPermissions = new();

        // A user or group can come back from more than one editor, which is why the lists are
        // merged by id below.
        foreach (BasePermissionEditorHub editor in editors.Values)
        {
            listUsersPermissions.AddRange(editor.CurrentRoleUsersPermissions);
            listGroupsPermissions.AddRange(editor.CurrentRoleGroupsPermissions);
        }

        hubEntryPermissions.Users = RemoveDuplicatedUserPermissions(listUsersPermissions);
        hubEntryPermissions.Groups = RemoveDuplicatedGroupPermissions(listGroupsPermissions);

        // Replaces the connection's whole permission set, so any entry not held by an editor is
        // dropped.
        connectionToSave.Hub.HubEntryPermissions = hubEntryPermissions;

        return true;
    }

    #endregion
}
