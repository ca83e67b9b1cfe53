/*
 * Edits one security right of either a connection or a data source settings object. A combo box
 * picks the override mode and a role list holds the users or roles it applies to. LoadPermission
 * fills the controls from the object and keeps a clone of it, and the Save methods write the combo
 * value and role list back as a permission. The handlers change the role list through a browser
 * window, the clipboard or BatchEdit. After each change SetControlStates shows or hides the role
 * controls for the current mode, and for inherited modes asks the role engine what the parent
 * grants, using the clone so the edited object stays untouched.
 */
namespace Client.Views.Connections;

public class PermissionsEditorView : BaseView
{
    /// <summary>
    /// Model column that holds the override enum value; SetDefaultLabel writes the shown text into
    /// column 0.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [UI] private readonly Label lblPermissionName = null;
    [UI] private readonly Label lblRolesUsers = null;
    [UI] private readonly Label lblDefaultValues = null;
    [UI] private readonly ComboBox cbSecurityRoleOverride = null;
    [UI] private readonly Button butBrowseUser = null;
    [UI] private readonly Button butCopy = null;
    [UI] private readonly Button butApply = null;

    [UI] private readonly ListStore securityRoleStore = null;

    private SecurityRoleRight _right;
    /// <summary>
    /// Copy made by LoadPermission(Connection). SetControlStates writes unsaved choices into it
    /// before asking for inherited access, so the caller's connection keeps its loaded values until
    /// a Save method is called.
    /// </summary>
    private Connection _clonedConnection;
    private DataSourceSettings _clonedDataSourceSettings;
    /// <summary>
    /// True only while BatchEdit runs, so that OnSecurityRoleChanged does not open the role browser
    /// because of the Allow that BatchEdit selects.
    /// </summary>
    private bool _isBatch;
    private readonly ConnectionEngine _engine = EngineCurrencyManager.CurrentUIEngine;
    private bool _isNewEntry;
    /// <summary>
    /// True while a LoadPermission call fills the controls; OnSecurityRoleChanged then only
    /// refreshes control states.
    /// </summary>
    private bool _loading;

    public bool AllowEveryone { get; set; } = true;

    public PermissionsEditorView()
    {

    }

    public bool AllowNever
    {
        get; set;
    }

    public SecurityRoleRight RoleRight
    {
        get => _right;
        set
        {
            _right = value;
            lblPermissionName.Text = LocalizationManager.GetEnumText(value);
        }
    }

    /// <summary>
    /// Selected user or role names; null until loaded or chosen, and saved as they stand.
    /// </summary>
    private string[] roles;

    /// <summary>
    /// Roles matter only in Allow or MandatoryAllow; in other modes the browse, copy and apply
    /// buttons and the role label are hidden.
    /// </summary>
    private bool AllowRoleUpdate => CurrentOverride is SecurityRoleOverride.Allow or SecurityRoleOverride.MandatoryAllow;

    private bool IsInheritedOverride => CurrentOverride is SecurityRoleOverride.Inherited or SecurityRoleOverride.MandatoryAllow;

    /// <summary>
    /// True when this editor is at the top of the inheritance chain: either data source settings
    /// are being edited, or a DataSource-type connection's data source reports no support for
    /// system settings permissions. A null data source fails the comparison with false, so that
    /// case does not count as the top.
    /// </summary>
    private bool IsTopInheritedSource => _clonedDataSourceSettings != null ||
                                         (_clonedConnection != null && (_clonedConnection.ConnectionType == ConnectionType.DataSource && ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported == false));

    /// <summary>
    /// Reads the enum from column 1 of the active row; with no active row it falls back to
    /// Inherited.
    /// </summary>
    private SecurityRoleOverride CurrentOverride
    {
        get
        {
            cbSecurityRoleOverride.GetSelectedValue<SecurityRoleOverride>(-1);

            if (cbSecurityRoleOverride.GetActiveIter(out var iter))
            {
                return (SecurityRoleOverride)cbSecurityRoleOverride.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return SecurityRoleOverride.Inherited;
        }
    }

    /// <summary>
    /// Writes the current override and roles into the settings' vault permissions; a null argument
    /// is ignored.
    /// </summary>
    public void SavePermissionFromControls(DataSourceSettings dataSourceSettings)
    {
        if (dataSourceSettings == null)
        {
            return;
        }
        
        var permission = new PermissionSecurityRoleInfo(RoleRight)
        {
            Roles = roles
        };

        permission.Override = CurrentOverride;
        
        dataSourceSettings.SetVaultPermissions(permission);
    }
    
    /// <summary>
    /// Same as the settings overload but targets the connection's Security; SetControlStates also
    /// calls it on the cloned connection.
    /// </summary>
    public void SavePermissionFromControls(Connection connection)
    {
        if (connection == null)
        {
            return;
        }
        
        var permission = new PermissionSecurityRoleInfo(RoleRight)
        {
            Roles = roles
        };

        permission.Override = CurrentOverride;
        
        connection.Security.SetPermissions(permission);
    }

    /// <summary>
    /// Selects Allow and merges the given roles into the current list, then refreshes the label and
    /// states. Null or empty input changes nothing.
    /// </summary>
    public void BatchEdit(string[] batchRoles)
    {
        if (batchRoles.IsNullOrEmpty())
        {
            return;
        }
        
        _isBatch = true;

        try
        {
            cbSecurityRoleOverride.SelectValue(SecurityRoleOverride.Allow);
            roles = roles.Merge(batchRoles);
            RefreshRoleLabel();
            SetControlStates();
        }
        finally
        {
            _isBatch = false;
        }
    }

    /// <summary>
    /// Fills the controls from the settings. The list starts with Disallow and gains Everyone when
    /// AllowEveryone is false and Never when AllowNever is false; it is then passed to
    /// PopulateLocalized with a predicate matching the saved override. If the settings hold no
    /// permission for RoleRight, it returns after setting the name label and leaves the combo and
    /// role label unfilled.
    /// </summary>
    public void LoadPermission(DataSourceSettings dataSourceSettings, bool isNewEntryValue)
    {
        _loading = true;
        _isNewEntry = isNewEntryValue;

        try
        {
            var allowedValues = new List<SecurityRoleOverride> { SecurityRoleOverride.Disallow };
            
            if (!AllowEveryone)
            {
                allowedValues.Add(SecurityRoleOverride.Everyone);
            }

            if (!AllowNever)
            {
                allowedValues.Add(SecurityRoleOverride.Never);
            }
            
            // Having a clone here makes IsTopInheritedSource true for this editor.
            _clonedDataSourceSettings = dataSourceSettings.Clone();
            
            lblPermissionName.Text = LocalizationManager.GetEnumText(RoleRight);
            
            var permission = dataSourceSettings.GetVaultPermissions(RoleRight);

            if (permission == null)
            {
                return;
            }

            roles = permission.Roles;
            RefreshRoleLabel();
            
            // Must run before SetDefaultLabel, which rewrites the first row's text and needs that
            // row to exist.
            cbSecurityRoleOverride.PopulateLocalized(value => value == permission.Override, allowedValues.ToArray());
            
            SetDefaultLabel();
            SetControlStates();
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Connection counterpart of the settings overload: the name label gets a trailing colon, and
    /// the method returns early in the same way when no permission exists.
    /// </summary>
    public void LoadPermission(Connection connection, bool isNewEntryValue)
    {
        _loading = true;
        _isNewEntry = isNewEntryValue;
        
        try
        {
            var allowedValues = new List<SecurityRoleOverride> { SecurityRoleOverride.Disallow };
            
            if (!AllowEveryone)
            {
                allowedValues.Add(SecurityRoleOverride.Everyone);
            }

            if (!AllowNever)
            {
                allowedValues.Add(SecurityRoleOverride.Never);
            }
            
            _clonedConnection = connection.Clone();
            lblPermissionName.Text = RemoteDesktopManager.Kernel.LocalizationService.GetEnumText(RoleRight) + ":";

            var permission = connection.Security.GetPermissions(RoleRight);

            if (permission == null)
            {
                return;
            }

            roles = permission.Roles;
            RefreshRoleLabel();

            cbSecurityRoleOverride.PopulateLocalized(value => value == permission.Override, allowedValues.ToArray());

            SetDefaultLabel();
            SetControlStates();
        }
        finally
        {
            _loading = false;
        }
    }

    private void RefreshRoleLabel()
    {
        // Formats a copy of the roles, or an empty array when there are none.
        lblRolesUsers.Text = _engine.Context.Role.FormatRoles((roles?.Clone() as string[]) ?? new string[0]); 
    }

    /// <summary>
    /// Rewrites the first combo row's text. At the top of the chain it becomes the default caption
    /// followed by the allowed or disallowed caption in parentheses, taken from the right's
    /// built-in default. Below the top it becomes the inherited caption.
    /// </summary>
    private void SetDefaultLabel()
    {
        string message;

        if (IsTopInheritedSource)
        {
            message = SecurityRoleManager.GetDefaultValue(RoleRight) 
                ? BusinessResources.SecurityRoleOverride_Allowed 
                : BusinessResources.SecurityRoleOverride_Disallowed;
                
            message = BusinessResources.SecurityRoleOverride_Default + " (" + message + ")";
        }
        else
        {
            message = BusinessResources.SecurityRoleOverride_Inherited;
        }

        cbSecurityRoleOverride.Model.GetIterFirst(out var firstIter);
        cbSecurityRoleOverride.Model.SetValue(firstIter, 0, message);
    }

    /// <summary>
    /// Shows the inherited-value label only for an inherited mode below the top. For that label it
    /// saves the current choice into the cloned connection and asks the role engine for the
    /// inherited access; the tooltip puts the parent on a "From" line above the message. When
    /// editing settings there is no clone, so the label is cleared. Copy also requires a non-empty
    /// role list.
    /// </summary>
    private void SetControlStates()
    {
        butBrowseUser.Visible = AllowRoleUpdate;
        lblDefaultValues.Visible = IsInheritedOverride && !IsTopInheritedSource;

        if (IsInheritedOverride && !IsTopInheritedSource && _clonedConnection != null)
        {
            if (_clonedConnection != null)
            {
                SavePermissionFromControls(_clonedConnection);
            }

            var info = ConnectionManager.DataSource.Engine.Role.GetInheritedAccessInfo(_clonedConnection, RoleRight, _isNewEntry);
            var message = info.Text;

            var toolTip = new StringBuilder();
            toolTip.AppendLine(UIResources.lblFrom + ": " + info.Parent);
            toolTip.Append(message);

            lblDefaultValues.Text = message;
            lblDefaultValues.TooltipText = toolTip.ToString();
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
    /// Control states refresh on every change, but during loading nothing else happens. Afterwards,
    /// picking a mode that needs roles while none are set opens the role browser at once, except
    /// during BatchEdit.
    /// </summary>
    private void OnSecurityRoleChanged(object sender, EventArgs args)
    {
        SetControlStates();

        if (_loading)
        {
            return;
        }
        
        if (AllowRoleUpdate && roles.IsNullOrEmpty() && !_isBatch)
        {
            butBrowseUser.Click();
        }
    }

    /// <summary>
    /// Opens the role browser preloaded with the current roles. Roles are replaced only on OK, and
    /// the window is disposed even if Run throws; the label and states refresh in every case.
    /// </summary>
    private void OnBrowseUser(object sender, EventArgs args)
    {
        var securityRoleBrowserWindow = new SecurityRoleBrowserWindow(_engine);

        securityRoleBrowserWindow.LoadUserRolesToSelection(roles);

        try
        {
            var response = securityRoleBrowserWindow.Run();

            if ((ResponseType) response == ResponseType.Ok)
            {
                roles = securityRoleBrowserWindow.Roles;
            }
        }
        finally
        {
            securityRoleBrowserWindow.Dispose();
        }

        RefreshRoleLabel();

        SetControlStates();
    }

    /// <summary>
    /// Pastes roles written by OnCopy as tab-separated names, so "A\tB" becomes {A, B}. Empty or
    /// unrecognized content shows an error and leaves the roles unchanged.
    /// </summary>
    private void OnApply(object sender, EventArgs args)
    {
        var content = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);

        if (string.IsNullOrEmpty(content) || !ClipboardManager.IsContentUserRole(content))
        {
            UIManager.ShowErrorMessage(MsgResources.TheClipboardContentIsNotCompatible);
            return;
        }

        roles = content.Split('\t');
        RefreshRoleLabel();
        SetControlStates();
    }

    /// <summary>
    /// Copies the roles joined by tabs, the format OnApply reads; does nothing when roles is null.
    /// </summary>
    private void OnCopy(object sender, EventArgs args)
    {
        if (roles == null)
        {
            return;
        }

        ClipboardManager.SetText(string.Join("\t", roles), ClipboardManager.Selection.Clipboard);
    }
}
