/*
 * Edits one security permission of a data source, given by RoleRight: an override choice plus a
 * list of roles or users. One constructor targets a connection's Root and the other a data
 * source's permissions provider. Both go through the private constructor, which builds the UI and
 * labels the permission, and then LoadPermission fills the roles array and the combo. The roles
 * field is shared state: LoadPermission, BatchEdit and OnBrowseUser replace or extend it, and Save
 * and the label read it.
 */
using System;
using Client.BaseElements;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Builder = Gtk.Builder;
using UI = Client.Utils.UIAttribute;

namespace Client.Views.Connections;

public class PermissionsDataSourceEditorView : Grid, ISettingPage
{
    [UI] private readonly Label lblPermissionName = null;
    [UI] private readonly Label lblRolesUsers = null;
    [UI] private readonly ComboBox cbSecurityRoleOverride = null;
    [UI] private readonly Button butBrowseUser = null;
    [UI] private readonly ListStore securityRoleStore = null;

    /// <summary>
    /// The right this page reads and writes, fixed at construction.
    /// </summary>
    public readonly SecurityRoleDataSourceRight RoleRight;
    private readonly Connection connection;
    private readonly BaseConnectionDataSource dataSource;
    private readonly bool isConnectionSettings;
    private readonly bool isRoot;
    private string[] roles;

    public PermissionsDataSourceEditorView(Connection connection, SecurityRoleDataSourceRight roleRight) : this(roleRight, BuilderHelper.CreateBuilder())
    {
        this.connection = connection;
        this.isConnectionSettings = true;
        // isRoot is set only here. The data-source constructor leaves it false, and
        // SetDefaultLabel covers that case through isConnectionSettings instead.
        this.isRoot = connection.ConnectionType == ConnectionType.Root;

        LoadPermission();
    }

    public PermissionsDataSourceEditorView(BaseConnectionDataSource dataSource, SecurityRoleDataSourceRight roleRight) : this(roleRight, BuilderHelper.CreateBuilder())
    {
        this.dataSource = dataSource;
        this.isConnectionSettings = false;

        LoadPermission();
    }

    private PermissionsDataSourceEditorView(SecurityRoleDataSourceRight roleRight, Builder builder) : base(builder.GetRawOwnedObject(nameof(PermissionsDataSourceEditorView)))
    {
        builder.Autoconnect(this);
        this.Translate();

        this.RoleRight = roleRight;

        this.lblPermissionName.Text = LocalizationService.GetEnumText(RoleRight) + ":";
    }

    public bool Save()
    {
        var o = GetCurrentOverride();

        // Custom with no roles is rejected: a validation message naming the right is shown and
        // false is returned without writing anything. Any other override is saved even with an
        // empty role list.
        if (o != SecurityRoleOverride.Custom || !this.roles.IsNullOrEmpty())
        {
            var info = new PermissionDataSourceSecurityRoleInfo(RoleRight) { Roles = this.roles, Override = o };

            // In connection mode the info is only set on Root. In data-source mode a provider is
            // fetched, updated and then passed to SavePermissions.
            if (this.isConnectionSettings)
            {
                this.connection.Root.SetPermissions(info);
            }
            else
            {
                var p = GetCurrentPermissionsProvider();
                p.SetPermissions(info);
                dataSource.SavePermissions(p);
            }
        }
        else
        {
            UIManager.ShowValidationMessage(MsgResources.SelectRoleOrUserForCustomSecurity + " [" + LocalizationManager.GetEnumText(RoleRight) + "]");
            return false;
        }

        return true;
    }

    public void BatchEdit(string[] batchRoles)
    {
        // A null or empty batch changes nothing, not even the override.
        if (batchRoles.IsNullOrEmpty())
            return;

        // This looks for the row whose value in column 1 is Custom and selects it. If there is no
        // such row, the override stays as it was, but the roles are still merged.
        if (securityRoleStore.GetIterFirst(out TreeIter iter))
        {
            do
            {
                var o = (SecurityRoleOverride)securityRoleStore.GetValue(iter, 1);
                if (o is SecurityRoleOverride.Custom)
                {
                    cbSecurityRoleOverride.SetActiveIter(iter);
                    break;
                }
            } while (securityRoleStore.IterNext(ref iter));
        }

        // Batch roles are merged into the current ones rather than replacing them.
        roles = ArrayUtils.Merge(roles, batchRoles);
        RefreshRoleLabel();
    }

    private IPermissionsProvider GetCurrentPermissionsProvider()
    {
        return dataSource.GetPermissionsProvider();
    }

    private SecurityRoleOverride GetCurrentOverride()
    {
        return this.cbSecurityRoleOverride.GetSelectedValue<SecurityRoleOverride>();
    }
    
    private void LoadPermission()
    {
        var info = isConnectionSettings
            ? this.connection.Root.GetPermissions(RoleRight)
            : GetCurrentPermissionsProvider().GetPermissions(RoleRight);

        this.roles = info.Roles;
        RefreshRoleLabel();

        // SetDefaultLabel must follow the population step, because it rewrites the first row's
        // text.
        this.cbSecurityRoleOverride.PopulateLocalized((value) => value == info.Override, SecurityRoleOverride.Everyone, SecurityRoleOverride.Disallowed);
        SetDefaultLabel();
    }

    private void RefreshRoleLabel()
    {
        // A clone is passed, so FormatRoles works on a copy and not on the field's array.
        lblRolesUsers.Text = ConnectionManager.DataSource.Context.Role.FormatRoles(this.roles.Clone() as string[]);
    }

    private void SetDefaultLabel()
    {
        string permissionDefaultValue;
        // For a root connection or a data source, the first row reads "Default (Allowed)" or
        // "Default (Disallowed)", from the default value of this right. For other connections it
        // reads "Inherited".
        if (this.isRoot || !this.isConnectionSettings)
        {
            permissionDefaultValue = SecurityRoleManager.GetDefaultValue(RoleRight) ? BusinessResources.SecurityRoleOverride_Allowed : BusinessResources.SecurityRoleOverride_Disallowed;
            permissionDefaultValue = BusinessResources.SecurityRoleOverride_Default + " (" + permissionDefaultValue + ")";
        }
        else
        {
            permissionDefaultValue = BusinessResources.SecurityRoleOverride_Inherited;
        }

        if (this.cbSecurityRoleOverride.Model.GetIterFirst(out TreeIter iter))
            this.cbSecurityRoleOverride.Model.SetValue(iter, 0, permissionDefaultValue);
    }

    void OnSecurityRoleChanged(object sender, EventArgs args)
    {
        // The roles label and the browse button are shown only while Custom is selected.
        lblRolesUsers.Visible = butBrowseUser.Visible = GetCurrentOverride() == SecurityRoleOverride.Custom;
    }

    void OnBrowseUser(object sender, EventArgs args)
    {
        // In connection mode dataSource is null, so the window receives a null engine. The roles
        // are replaced only on Accept, but the label is refreshed either way, and the using block
        // disposes the window.
        using (var w = new SecurityRoleBrowserWindow(dataSource?.Engine))
        {
            w.LoadUserRolesToSelection(this.roles);

            if (w.Run() == (int)WindowResponse.Accept)
                this.roles = w.Roles;

            RefreshRoleLabel();
        }
    }
}
