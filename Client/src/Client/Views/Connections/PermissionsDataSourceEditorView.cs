/*
 * Edits one security-role permission, RoleRight, either on a connection's root or for the whole
 * data source. The combo picks an override mode. Override and OverrideOwner need a set of roles or
 * users, which are chosen in a browser window or merged in by BatchEdit and shown in a label. The
 * constructors load the stored permission from the connection root or from the data source's
 * permissions provider, and Save validates it and writes it back the same way.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;

namespace Client.Views.Connections
{
  public class PermissionsDataSourceEditorView : BaseView, ISettingPage, IEngine
  {
    [UI]
    private readonly Label lblPermissionName;
    [UI]
    private readonly Label lblRolesUsers;
    [UI]
    private readonly ComboBox cbSecurityRoleOverride;
    [UI]
    private readonly Button butBrowseUser;
    [UI]
    private readonly ListStore securityRoleStore;

    /// <summary>
    /// The right being edited; it is fixed for the view's lifetime and used for loading, saving and
    /// the caption label.
    /// </summary>
    public readonly SecurityRoleDataSourceRight RoleRight;
    private readonly Connection connection;
    private readonly bool isConnectionSettings;
    private readonly bool isRoot;

    /// <summary>
    /// Roles or users that apply when the mode is a custom override. They come from the stored
    /// permission and are replaced by the browser window or merged by BatchEdit.
    /// </summary>
    private string[] roles;

    /// <summary>
    /// The private constructor runs first; the connection fields are set afterwards, and only then
    /// is LoadPermission called, since it reads isConnectionSettings and connection.
    /// </summary>
    public PermissionsDataSourceEditorView(ConnectionEngine engine, Connection connection, SecurityRoleDataSourceRight roleRight) : this(engine, roleRight, BuilderHelper.CreateBuilder())
    {
      this.connection = connection;
      this.isConnectionSettings = true;
      this.isRoot = connection.ConnectionType == ConnectionType.Root;
      this.LoadPermission();
    }
    
    /// <summary>
    /// Data-source-wide editing: there is no connection, so isRoot stays false and SetDefaultLabel
    /// shows the default value.
    /// </summary>
    public PermissionsDataSourceEditorView(ConnectionEngine engine, SecurityRoleDataSourceRight roleRight) : this(engine, roleRight, BuilderHelper.CreateBuilder())
    {
      this.isConnectionSettings = false;
      this.LoadPermission();
    }

    private PermissionsDataSourceEditorView(ConnectionEngine engine, SecurityRoleDataSourceRight roleRight, Builder builder) : base(engine, builder.GetRawOwnedObject("PermissionsDataSourceEditorView"))
    {
      builder.Autoconnect(this);
      this.Translate();

      this.RoleRight = roleRight;
      this.lblPermissionName.Text = LocalizationService.GetEnumText(this.RoleRight) + ":";
    }
    
    private BaseConnectionDataSource DataSource => this.Engine.DataSource;

    public bool Save()
    {
      var currentOverride = this.GetCurrentOverride();

      // The two custom modes are rejected without at least one role, with a message naming the
      // right; Inherit and the other modes save with any roles.
      if ((currentOverride == SecurityRoleOverride.Override || currentOverride == SecurityRoleOverride.OverrideOwner) && this.roles.IsNullOrEmpty())
      {
        UIManager.ShowValidationMessage(MsgResources.SelectRoleOrUserForCustomSecurity + " [" + LocalizationManager.GetEnumText(this.RoleRight) + "]");
        return false;
      }

      var permission = new PermissionDataSourceSecurityRoleInfo(this.RoleRight)
      {
        Roles = this.roles,
        Override = currentOverride
      };
      
      // Connection settings only call SetPermissions on the root; the data-source path also calls
      // SavePermissions on the data source with the updated provider.
      if (this.isConnectionSettings)
      {
        this.connection.Root.SetPermissions(permission);
      }
      else
      {
        var dataSource = this.GetCurrentPermissionsProvider();
        dataSource.SetPermissions(permission);
        this.DataSource.SavePermissions(dataSource);
      }

      return true;
    }

    public void BatchEdit(string[] batchRoles)
    {
      // A null or empty batch is ignored; otherwise the first row whose column 1 is Override
      // becomes active and the batch is merged into the current roles.
      if (batchRoles.IsNullOrEmpty()) 
        return;

      if (this.securityRoleStore.GetIterFirst(out var iter))
      {
        do
        {
          if (securityRoleStore.GetValue(iter, 1) is SecurityRoleOverride item && item == SecurityRoleOverride.Override)
          {
            this.cbSecurityRoleOverride.SetActiveIter(iter);
            break;
          }
        } while (securityRoleStore.IterNext(ref iter));
      }

      this.roles = ArrayUtils.Merge(this.roles, batchRoles);
      this.RefreshRoleLabel();
    }

    private IPermissionsProvider GetCurrentPermissionsProvider()
    {
      return this.DataSource.GetPermissionsProvider();
    }

    private SecurityRoleOverride GetCurrentOverride()
    {
      return this.cbSecurityRoleOverride.GetSelectedValue<SecurityRoleOverride>(-1);
    }

    private void LoadPermission()
    {
      var permission = this.isConnectionSettings ? this.connection.Root.GetPermissions(this.RoleRight) : this.GetCurrentPermissionsProvider().GetPermissions(this.RoleRight);
      this.roles = permission.Roles;

      this.RefreshRoleLabel();
      // The list passed in holds Inherit, and the row equal to the stored Override is made active.
      this.cbSecurityRoleOverride.PopulateLocalized(value => value == permission.Override, new List<SecurityRoleOverride>(1)
      {
        SecurityRoleOverride.Inherit
      }.ToArray());
      // This runs after the combo is filled, because it rewrites the text of the first row.
      this.SetDefaultLabel();
    }

    private void RefreshRoleLabel()
    {
      this.lblRolesUsers.Text = ConnectionManager.DataSource.Context.Role.FormatRoles((this.roles.Clone() as string[]));
    }

    private void SetDefaultLabel()
    {
      string label;
      // For the root or the data source the first row reads "Default (Allowed)" or "Default
      // (Disallowed)" according to SecurityRoleManager.GetDefaultValue; for a nested connection it
      // reads "Inherited".
      if (this.isRoot || !this.isConnectionSettings)
      {
        label = SecurityRoleManager.GetDefaultValue(this.RoleRight) ? BusinessResources.SecurityRoleOverride_Allowed : BusinessResources.SecurityRoleOverride_Disallowed;
        label = $"{BusinessResources.SecurityRoleOverride_Default} ({label})";
      }
      else
      {
        label = BusinessResources.SecurityRoleOverride_Inherited;
      }

      if(this.cbSecurityRoleOverride.Model.GetIterFirst(out var iter))
        this.cbSecurityRoleOverride.Model.SetValue(iter, 0, label);
    }

    private void OnSecurityRoleChanged(object sender, System.EventArgs args)
    {
      // Only the custom modes show the roles label and the browse button.
      var visible = this.GetCurrentOverride() == SecurityRoleOverride.Override || this.GetCurrentOverride() == SecurityRoleOverride.OverrideOwner;

      this.lblRolesUsers.Visible = visible;
      this.butBrowseUser.Visible = visible;
    }

    private void OnBrowseUser(object sender, System.EventArgs args)
    {
      // The window is disposed by using. The label is refreshed even when the window is cancelled
      // and roles did not change.
      using (var win = new SecurityRoleBrowserWindow(this.DataSource?.Engine))
      {
        win.LoadUserRolesToSelection(this.roles);

        var response = (ResponseType)win.Run();
        if (response == ResponseType.Ok)
        {
          this.roles = win.Roles;
        }

        this.RefreshRoleLabel();
      }
    }
  }
}
