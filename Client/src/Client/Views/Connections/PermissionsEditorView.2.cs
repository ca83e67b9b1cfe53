/*
 * Edits one security-role permission, chosen by RoleRight, for either a data source's vault
 * settings or a connection. LoadPermission clones the target, reads its permission into the roles
 * field and fills the override combo. The user then changes the override, or edits roles through
 * the role browser, a clipboard paste or a BatchEdit merge. SavePermissionFromControls writes
 * roles and the current override back as a new PermissionSecurityRoleInfo. SetControlStates
 * recomputes visibility after each change. The loading and isBatch flags keep
 * OnSecurityRoleChanged from opening the role browser on its own.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections;

using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

public class PermissionsEditorView : Grid
{
    /// <summary>
    /// Column of the override combo model that holds the SecurityRoleOverride value; column 0 holds
    /// the display text that SetDefaultLabel rewrites.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;
    
    [UI] private readonly Label lblPermissionName;
    [UI] private readonly Label lblRolesUsers;
    [UI] private readonly Label lblDefaultValues;
    [UI] private readonly ComboBox cbSecurityRoleOverride;
    [UI] private readonly Button butBrowseUser;
    [UI] private readonly Button butCopy;
    [UI] private readonly Button butApply;
    [UI] private readonly ListStore securityRoleStore;

    private readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
    private SecurityRoleRight right;
    /// <summary>
    /// Set by the matching LoadPermission overload; SetControlStates writes pending choices into
    /// this clone, not into the caller's connection, to compute the inherited summary.
    /// </summary>
    private Connection clonedConnection;
    /// <summary>
    /// Set by the DataSourceSettings overload of LoadPermission; while non-null,
    /// IsTopInheritedSource is true.
    /// </summary>
    private DataSourceSettings clonedDataSourceSettings;
    private bool isBatch;
    private bool isNewEntry;
    /// <summary>
    /// True while LoadPermission fills the combo, so the change handler only refreshes states and
    /// does not open the role browser.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Current role and user list; it stays null until a permission is loaded or roles are picked,
    /// browsed or pasted.
    /// </summary>
    private string[] roles;

    public PermissionsEditorView() : this(BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// LoadPermission offers Disallowed only when this is false, so set it before loading.
    /// </summary>
    public bool AllowEveryone { get; set; } = true;

    private PermissionsEditorView(Builder builder) : base(builder.GetRawOwnedObject("PermissionsEditorView"))
    {
        builder.Autoconnect(this);

        this.Translate();
    }

    /// <summary>
    /// LoadPermission offers Never only when this is false, so set it before loading.
    /// </summary>
    public bool AllowNever { get; set; }

    public SecurityRoleRight RoleRight
    {
        get => right;
        set
        {
            right = value;
            lblPermissionName.Text = LocalizationManager.GetEnumText(value);
        }
    }

    /// <summary>
    /// Role lists only apply to Custom and Allowed; for every other override the role controls are
    /// hidden.
    /// </summary>
    private bool AllowRoleUpdate => CurrentOverride is SecurityRoleOverride.Custom or SecurityRoleOverride.Allowed;

    /// <summary>
    /// True for data source settings, or for a group connection when a data source exists and
    /// reports no system-settings permission support; with no data source, the null-conditional
    /// yields null, `!null` stays null and `?? false` makes the condition false.
    /// </summary>
    private bool IsTopInheritedSource
    {
        get
        {
            if (clonedDataSourceSettings is not null)
            {
                return true;
            }

            if (clonedConnection is not null && (clonedConnection.ConnectionType == ConnectionType.Group && (!ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false)))
            {
                return true;
            }

            return false;
        }
    }

    private SecurityRoleOverride CurrentOverride
    {
        get
        {
            // this is a no op call but force gtk to provide an accurate state before checking gtk state
            cbSecurityRoleOverride.GetSelectedValue<SecurityRoleOverride>();

            if (cbSecurityRoleOverride.GetActiveIter(out TreeIter iter))
            {
                // Reads the value column of the active row; with no active row the getter falls
                // back to Inherited.
                return (SecurityRoleOverride)cbSecurityRoleOverride.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return SecurityRoleOverride.Inherited;
        }
    }

    /// <summary>
    /// Writes the current roles field and the combo's override into the vault permissions; null
    /// settings are ignored.
    /// </summary>
    public void SavePermissionFromControls(DataSourceSettings dataSourceSettings)
    {
        if (dataSourceSettings is null)
        {
            return;
        }
        
        dataSourceSettings.SetVaultPermissions(new PermissionSecurityRoleInfo(RoleRight)
        {
            Roles = roles,
            Override = CurrentOverride,
        });
    }

    /// <summary>
    /// Same as the settings overload but stores into the connection's security permissions;
    /// SetControlStates also calls it on the cloned connection.
    /// </summary>
    public void SavePermissionFromControls(Connection connection)
    {
        if (connection is null)
        {
            return;
        }
        
        connection.Security.SetPermissions(new PermissionSecurityRoleInfo(RoleRight)
        {
            Roles = roles,
            Override = CurrentOverride,
        });
    }

    /// <summary>
    /// Forces the Custom override and merges batchRoles into the existing roles; null or empty
    /// input changes nothing. isBatch, reset in finally even on failure, keeps the change handler
    /// from opening the role browser.
    /// </summary>
    public void BatchEdit(string[] batchRoles)
    {
        if (batchRoles.IsNullOrEmpty())
        {
            return;
        }

        isBatch = true;

        try
        {
            cbSecurityRoleOverride.SetValue(SecurityRoleOverride.Custom);
            roles = ArrayUtils.Merge(roles, batchRoles);
            RefreshRoleLabel();
            SetControlStates();
        }
        finally
        {
            isBatch = false;
        }
    }

    /// <summary>
    /// RoleRight must be set first, since both the label and the lookup use it. With AllowEveryone
    /// true and AllowNever false, the combo offers Default, Allowed and Never. If no permission
    /// exists for the right, it returns before populating the combo, leaving roles unchanged.
    /// </summary>
    public void LoadPermission(DataSourceSettings dataSourceSettings, bool isNewEntryValue)
    {
        loading = true;
        isNewEntry = isNewEntryValue;
        
        try
        {
            List<SecurityRoleOverride> overrides = [SecurityRoleOverride.Default, SecurityRoleOverride.Allowed];

            if (!AllowEveryone)
            {
                overrides.Add(SecurityRoleOverride.Disallowed);
            }

            if (!AllowNever)
            {
                overrides.Add(SecurityRoleOverride.Never);
            }

            clonedDataSourceSettings = dataSourceSettings.Clone();
            lblPermissionName.Text = LocalizationManager.GetEnumText(RoleRight);

            // We always want to get the top parent permissions since it will be used as the ground truth
            PermissionSecurityRoleInfo permission = dataSourceSettings.GetVaultPermissions(RoleRight);

            if (permission is null)
            {
                return;
            }

            roles = permission.Roles;

            RefreshRoleLabel();
            // The predicate preselects the entry equal to the stored override.
            cbSecurityRoleOverride.PopulateLocalized(value => value == permission.Override, overrides.ToArray());
            // Runs after population because it rewrites the first row's text.
            SetDefaultLabel();
            SetControlStates();
        }
        finally
        {
            loading = false;
        }
    }

    public void LoadPermission(Connection connection, bool isNewEntryValue)
    {
        loading = true;
        isNewEntry = isNewEntryValue;
        
        try
        {
            List<SecurityRoleOverride> overrides = [SecurityRoleOverride.Default, SecurityRoleOverride.Allowed];

            if (!AllowEveryone)
            {
                overrides.Add(SecurityRoleOverride.Disallowed);
            }

            if (!AllowNever)
            {
                overrides.Add(SecurityRoleOverride.Never);
            }

            // The clone lets SetControlStates compute the inherited summary without touching the
            // caller's connection.
            clonedConnection = connection.Clone(true, false);
            lblPermissionName.Text = LocalizationService.GetEnumText(RoleRight) + ":";

            // We always want to get the top parent permissions since it will be used as the ground truth
            PermissionSecurityRoleInfo permission = connection.Security.GetPermissions(RoleRight);

            if (permission is null)
            {
                return;
            }

            roles = permission.Roles;

            RefreshRoleLabel();
            cbSecurityRoleOverride.PopulateLocalized(value => value == permission.Override, overrides.ToArray());
            SetDefaultLabel();
            SetControlStates();
        }
        finally
        {
            loading = false;
        }
    }

    private void RefreshRoleLabel()
    {
        // Formats a copy so the formatter cannot reorder or alter the stored array. A null list is
        // formatted as no roles.
        lblRolesUsers.Text = engine.Context.Role.FormatRoles(roles?.Clone() as string[]);
    }

    /// <summary>
    /// Relabels the first combo row (Default). At the top of the inheritance chain it shows the
    /// Default text followed by the right's built-in default in parentheses, Allowed when
    /// GetDefaultValue is true and Disallowed otherwise. Elsewhere it shows the Inherited text.
    /// </summary>
    private void SetDefaultLabel()
    {
        string text;
        
        if (IsTopInheritedSource)
        {
            text = SecurityRoleManager.GetDefaultValue(RoleRight) ? BusinessResources.SecurityRoleOverride_Allowed : BusinessResources.SecurityRoleOverride_Disallowed;
            text = BusinessResources.SecurityRoleOverride_Default + " (" + text + ")";
        }
        else
        {
            text = BusinessResources.SecurityRoleOverride_Inherited;
        }
        
        // Assumes the combo already has rows, so it is only called after PopulateLocalized.
        cbSecurityRoleOverride.Model.GetIterFirst(out TreeIter iter);
        cbSecurityRoleOverride.Model.SetValue(iter, 0, text);
    }

    /// <summary>
    /// Browse, apply and the roles label follow AllowRoleUpdate; copy also needs at least one role.
    /// The inherited summary shows only for an Inherited override below the top source and needs a
    /// loaded connection.
    /// </summary>
    private void SetControlStates()
    {
        SecurityRoleOverride role = CurrentOverride;

        butBrowseUser.Visible = AllowRoleUpdate;
        lblDefaultValues.Visible = role == SecurityRoleOverride.Inherited && !IsTopInheritedSource;

        if (role == SecurityRoleOverride.Inherited && !IsTopInheritedSource && clonedConnection is not null)
        {
            if (clonedConnection is not null)
            {
                // First we want to save the resulting roles
                SavePermissionFromControls(clonedConnection);
            }

            // Summary text fills the label and its Parent value becomes the tooltip.
            InheritedRoleInfo summary = engine.Role.GetInheritedAccessInfo(clonedConnection, RoleRight, isNewEntry); 
            string text = summary.Text;
        
            lblDefaultValues.Text = text;
            lblDefaultValues.TooltipText = summary.Parent;
        }
        else
        {
            lblDefaultValues.Text = string.Empty;
            lblDefaultValues.TooltipText = string.Empty;
        }
        
        butCopy.Visible = AllowRoleUpdate && !roles.IsNullOrEmpty();
        butApply.Visible = AllowRoleUpdate;
        lblRolesUsers.Visible = AllowRoleUpdate;
    }

    /// <summary>
    /// Always refreshes states, but during loading stops there. When the user picks Custom or
    /// Allowed while no roles exist and no batch edit is running, it clicks Browse so a role list
    /// is chosen right away.
    /// </summary>
    private void OnSecurityRoleChanged(object sender, EventArgs args)
    {
        SetControlStates();

        if (loading)
        {
            return;
        }
        
        if (AllowRoleUpdate && roles.IsNullOrEmpty() && !isBatch)
        {
            butBrowseUser.Click();
        }
    }

    /// <summary>
    /// Preselects the current roles in the browser; only an OK response replaces roles, so
    /// cancelling keeps them. The label and states are refreshed either way.
    /// </summary>
    private void OnBrowseUser(object sender, EventArgs args)
    {
        using (SecurityRoleBrowserWindow window = new(engine, null, null))
        {
            window.LoadUserRolesToSelection(roles);
        
            if (window.Run() == (int)ResponseType.Ok)
            {
                roles = window.Roles;
            }
        }

        RefreshRoleLabel();
        SetControlStates();
    }

    /// <summary>
    /// Pastes a tab-separated role list, the same format OnCopy writes; for example "a\tb" becomes
    /// ["a", "b"]. Empty or incompatible clipboard text shows an error and leaves roles unchanged.
    /// </summary>
    private void OnApply(object sender, EventArgs args)
    {
        string text = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);

        if (string.IsNullOrEmpty(text) || !ClipboardManager.IsContentUserRole(text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheClipboardContentIsNotCompatible);
            return;
        }

        roles = text.Split('\t');
        RefreshRoleLabel();
        SetControlStates();
    }

    /// <summary>
    /// Copies the roles joined by tabs so OnApply can read them back; a null list copies nothing,
    /// an empty one copies an empty string.
    /// </summary>
    private void OnCopy(object sender, EventArgs args)
    {
        if (roles is null)
        {
            return;
        }

        ClipboardManager.SetText(string.Join("\t", roles), ClipboardManager.Selection.Clipboard);
    }
}
