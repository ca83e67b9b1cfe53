/*
 * Lets the user pick users, roles and applications and the rights to grant them in one batch.
 * Rights come either from ticking check boxes one by one or from choosing a permission set that
 * fills those boxes. Each item is kept both in a base-class list (RolesList or SelectedRolesList)
 * and in a matching ListStore. The available store sits under the builder's filter model, which is
 * wrapped in a sort model for display. Activating a row moves the item between the two lists,
 * while the search text and the type combo rewrite each available row's visible flag. Every change
 * ends in SetControlStates, which decides whether OK is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Entities;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using Builder = Gtk.Builder;

namespace Client.Windows;

public class BatchGrantPermissionWindow : BaseGrantPermissionWindow
{
    /// <summary>
    /// Column holding the value in the combo models: the enum value in the PopulateLocalized
    /// combos, and the PermissionSet object in storePermissionSets, whose rows are appended as name
    /// then set.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;
    /// <summary>
    /// These indexes follow the order AddToList appends: image 0, name 1, type name 2, description
    /// 3, item 4, visible flag 5. The selected store gets the same first five columns and no
    /// visible flag.
    /// </summary>
    private const int MODEL_NAME_COLUMN_ID = 1;
    private const int MODEL_ITEM_COLUMN_ID = 4;
    private const int MODEL_VISIBLE_COLUMN_ID = 5;

    [UI] private readonly Entry txtSearch = null;
    [UI] private readonly TreeView tvRolesList = null;
    [UI] private readonly TreeView tvSelectedRolesList = null;

    [UI] private readonly TreeModelFilter filteredModel = null;
    [UI] private readonly ListStore storeRoles = null;
    [UI] private readonly ListStore storeSelectedRoles = null;

    [UI] private readonly CheckButton chkSelectAll = null;
    [UI] private readonly CheckButton chkView = null;
    [UI] private readonly CheckButton chkAdd = null;
    [UI] private readonly CheckButton chkEdit = null;
    [UI] private readonly CheckButton chkDelete = null;
    [UI] private readonly CheckButton chkMove = null;
    [UI] private readonly CheckButton chkViewPassword = null;
    [UI] private readonly CheckButton chkViewSensitiveInformation = null;
    [UI] private readonly CheckButton chkExecute = null;
    [UI] private readonly CheckButton chkEditSecurity = null;
    [UI] private readonly CheckButton chkConnectionHistory = null;
    [UI] private readonly CheckButton chkPasswordHistory = null;
    [UI] private readonly CheckButton chkAttachment = null;
    [UI] private readonly CheckButton chkEditAttachment = null;
    [UI] private readonly CheckButton chkHandbook = null;
    [UI] private readonly CheckButton chkEditHandbook = null;
    [UI] private readonly CheckButton chkDeleteHandbook = null;
    [UI] private readonly CheckButton chkEditInformation = null;
    [UI] private readonly CheckButton chkRemoteTools = null;
    [UI] private readonly CheckButton chkInventory = null;
    [UI] private readonly ComboBox cbType = null;
    [UI] private readonly Button butOk = null;

    [UI] private readonly Grid gridPermissions = null;
    [UI] private readonly ComboBox cbGrantType = null;
    [UI] private readonly ListStore storeGrantType = null;
    [UI] private readonly ComboBox cbPermissionSets = null;
    [UI] private readonly ListStore storePermissionSets = null;

    [UI] private readonly Frame frmPermissionSets = null;
    [UI] private readonly Image imgWarningViewPassword = null;
    [UI] private readonly Image imgWarningViewSensitive = null;

    /// <summary>
    /// Sort models over the filtered available list and over the selected store; tree view
    /// iterators belong to them and must be converted back before a store row can be removed.
    /// </summary>
    private readonly TreeModelSort sortedModel;
    private readonly TreeModelSort selectedSortedModel;

    /// <summary>
    /// Maps each right check box to its right; filled by RegisterCheckButton and walked by
    /// GetRights and SetAllPermissions.
    /// </summary>
    private readonly Dictionary<CheckButton, SecurityRoleRight> checkButtons = new();

    /// <summary>
    /// Whether the current user may grant View password and View sensitive information. When false,
    /// those boxes are disabled, left out of Rights and flagged with a warning icon if a permission
    /// set ticks them.
    /// </summary>
    private readonly bool hasViewPassword = false;
    private readonly bool hasViewSensitive = false;

    /// <summary>
    /// Creates a fresh builder so the private constructor can load the window and its widgets from
    /// it.
    /// </summary>
    public BatchGrantPermissionWindow(BaseConnectionDataSource dataSource, bool hasViewPassword, bool hasViewSensitive) : this(
        dataSource, hasViewPassword, hasViewSensitive,
        BuilderHelper.CreateBuilder()) { }
        
    private BatchGrantPermissionWindow(BaseConnectionDataSource dataSource, bool hasViewPassword, bool hasViewSensitive,
        Builder builder) : base(dataSource, builder.GetRawOwnedObject("BatchGrantPermissionWindow"))
    {
        // Autoconnect fills the [UI] fields and wires the handlers, so it must run before any
        // widget is touched below.
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.hasViewPassword = hasViewPassword;
        this.hasViewSensitive = hasViewSensitive;

        // OK starts disabled; SetControlStates at the end recomputes it once the lists and combos
        // are loaded.
        butOk.Sensitive = false;

        // Registration must come before SetControlStates, because Rights reads the checkButtons
        // map; it also sets each box's localized label.
        RegisterCheckButton(chkView, SecurityRoleRight.View);
        RegisterCheckButton(chkAdd, SecurityRoleRight.Add);
        RegisterCheckButton(chkEdit, SecurityRoleRight.Edit);
        RegisterCheckButton(chkDelete, SecurityRoleRight.Delete);
        RegisterCheckButton(chkMove, SecurityRoleRight.Move);
        RegisterCheckButton(chkViewPassword, SecurityRoleRight.ViewPassword);
        RegisterCheckButton(chkViewSensitiveInformation, SecurityRoleRight.ViewSensitiveInformation);
        RegisterCheckButton(chkExecute, SecurityRoleRight.Execute);
        RegisterCheckButton(chkEditSecurity, SecurityRoleRight.EditSecurity);
        RegisterCheckButton(chkConnectionHistory, SecurityRoleRight.ConnectionHistory);
        RegisterCheckButton(chkPasswordHistory, SecurityRoleRight.PasswordHistory);
        RegisterCheckButton(chkAttachment, SecurityRoleRight.Attachment);
        RegisterCheckButton(chkEditAttachment, SecurityRoleRight.EditAttachment);
        RegisterCheckButton(chkHandbook, SecurityRoleRight.Handbook);
        RegisterCheckButton(chkEditHandbook, SecurityRoleRight.EditHandbook);
        RegisterCheckButton(chkDeleteHandbook, SecurityRoleRight.DeleteHandbook);
        RegisterCheckButton(chkEditInformation, SecurityRoleRight.EditInformation);
        RegisterCheckButton(chkRemoteTools, SecurityRoleRight.RemoteTools);
        RegisterCheckButton(chkInventory, SecurityRoleRight.Inventory);

        FillLists(RolesList);

        // Rows whose column 5 is false are hidden by the filter.
        if (tvRolesList.Model is TreeModelFilter filter)
        {
            filter.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
        }
            
        // The tree view now shows the sort model instead of the filter, so its iterators need two
        // conversions to reach storeRoles, as OnRowActivated does.
        sortedModel = new TreeModelSort(filteredModel);
        tvRolesList.Model = sortedModel;
        sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);
            
        selectedSortedModel = new TreeModelSort(storeSelectedRoles);
        tvSelectedRolesList.Model = selectedSortedModel;
        selectedSortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

        // ToArray copies the lists first: LoadList and LoadSelectedList clear the very lists they
        // are given before re-adding each item, so passing the lists themselves would leave them
        // empty.
        LoadList(RolesList.ToArray());
        LoadSelectedList(SelectedRolesList.ToArray());

        // A null result from GetApplications counts as no applications.
        UserListItem[] existingApps = Engine.DataSource.Context.User.GetApplications(true)?.ToArray() ?? Array.Empty<UserListItem>();

        // The lambda marks All as the initial choice; Applications goes into the second array only
        // when there are no applications.
        cbType.PopulateLocalized<PermissionFilterType>(value => value == PermissionFilterType.All,
            existingApps.Length == 0 ? new[] { PermissionFilterType.Applications } : Array.Empty<PermissionFilterType>());

        cbGrantType.PopulateLocalized<GrantPermissionType>(value => value == GrantPermissionType.Granular);  

        // Built-in sets come first, then the data source's own; either source may be null and then
        // adds nothing.
        List<PermissionSet> permissionSets = new();
        permissionSets.AddRange(PermissionSetManager.GenerateDefaultPermissionSets() ?? Array.Empty<PermissionSet>());
        permissionSets.AddRange(ConnectionManager.DataSourceSettings?.PermissionSets ?? Array.Empty<PermissionSet>());

        foreach (PermissionSet permissionSet in permissionSets)
        {
            this.storePermissionSets.AppendValues(permissionSet.Name, permissionSet);
        }
            
        // Both warning images share the same small failure icon.
        imgWarningViewSensitive.Pixbuf = imgWarningViewPassword.Pixbuf = (Gdk.Pixbuf)ImageResources.StatusFailSmall;
            
        SetControlStates();
    }

    /// <summary>
    /// Recomputed from the check boxes on every read.
    /// </summary>
    public SecurityRoleRight[] Rights => GetRights();

    /// <summary>
    /// Falls back to All when no entry is active.
    /// </summary>
    private PermissionFilterType CurrentType
    {
        get
        {
            if (cbType.GetActiveIter(out TreeIter iter))
            {
                return (PermissionFilterType)cbType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return PermissionFilterType.All;
        }
    }

    /// <summary>
    /// Falls back to Granular when no entry is active.
    /// </summary>
    private GrantPermissionType CurrentGrantType
    {
        get
        {
            if (cbGrantType.GetActiveIter(out TreeIter iter))
            {
                return (GrantPermissionType)cbGrantType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return GrantPermissionType.Granular;
        }
    }

    /// <summary>
    /// Reads the PermissionSet object from column 1 of storePermissionSets; null when no set is
    /// chosen, which keeps OK disabled in permission set mode.
    /// </summary>
    private PermissionSet CurrentPermissionSet
    {
        get
        {
            if (cbPermissionSets.GetActiveIter(out TreeIter iter))
            {
                return (PermissionSet)storePermissionSets.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return default;
        }
    }

    /// <summary>
    /// Keeps RolesList and storeRoles in step. The trailing true makes the new row visible until
    /// FilterRoles next runs, which is why OnSelectedRowActivated refilters after calling this.
    /// </summary>
    private void AddToList(UserRoleItem item)
    {
        RolesList.Add(item);
        this.storeRoles.AppendValues(item.Image, item.Name, item.TypeName, item.Description, item, true);
    }

    private void AddToSelectedList(UserRoleItem item)
    {
        SelectedRolesList.Add(item);
        this.storeSelectedRoles.AppendValues(item.Image, item.Name, item.TypeName, item.Description, item);
    }

    /// <summary>
    /// Replaces the available items with the given array; does nothing if RolesList is null, and a
    /// null array leaves both emptied.
    /// </summary>
    private void LoadList(UserRoleItem[] userListItems)
    {
        if (RolesList == null)
        {
            return;
        }

        this.storeRoles.Clear();
        RolesList.Clear();
            
        userListItems?.ForEach(AddToList);
    }

    /// <summary>
    /// Same as LoadList for the selected side, but the guard checks the store rather than the list.
    /// </summary>
    private void LoadSelectedList(UserRoleItem[] userSelectedListItems)
    {
        if (this.storeSelectedRoles == null)
        {
            return;
        }

        this.storeSelectedRoles.Clear();
        SelectedRolesList.Clear();

        userSelectedListItems?.ForEach(AddToSelectedList);
    }
        
    /// <summary>The base class asks for the refresh under this name.</summary>
    protected override void FilterUserRoles() => FilterRoles();

    /// <summary>
    /// Walks storeRoles itself rather than the filter, so hidden rows are re-evaluated too; a row
    /// stays visible only when it passes both the type test and the search test. An empty search
    /// box matches every row, since Contains with an empty string is true, and a null name, type
    /// name or description counts as empty. Example: with type Roles and search "adm", a role named
    /// Admins shows and a user named Admin is hidden.
    /// </summary>
    private void FilterRoles()
    {
        this.storeRoles.Foreach((model, path, iter) =>
        {
            UserRoleItem item = (UserRoleItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

            // Users are items that are neither a role nor an application.
            bool filterIgnoreCase = CurrentType == PermissionFilterType.All || 
                                    item.IsRole && CurrentType == PermissionFilterType.Roles || 
                                    item.IsApplication && CurrentType == PermissionFilterType.Applications || 
                                    (!item.IsRole && !item.IsApplication && CurrentType == PermissionFilterType.Users);
            bool searchIgnoreCase = (item.Name ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || 
                                    (item.TypeName ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || 
                                    (item.Description ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);
                
            model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, searchIgnoreCase && filterIgnoreCase);
                
            // Returning false keeps Foreach going over every row.
            return false;
        });
    }

    /// <summary>
    /// Recomputes enabled and visible states from the grant type, the selection and the boxes.
    /// Example: two items selected in granular mode with no box ticked leaves OK disabled; ticking
    /// View enables it. In permission set mode OK needs a chosen set instead.
    /// </summary>
    private void SetControlStates()
    {
        gridPermissions.Sensitive = CurrentGrantType == GrantPermissionType.Granular;
        frmPermissionSets.Visible = CurrentGrantType == GrantPermissionType.PermissionSet;
            
        butOk.Sensitive = SelectedRolesList.Count > 0 && ((CurrentGrantType == GrantPermissionType.Granular && Rights.Length > 0) || (CurrentGrantType == GrantPermissionType.PermissionSet && CurrentPermissionSet != default));
        chkViewPassword.Sensitive = hasViewPassword && CurrentGrantType == GrantPermissionType.Granular;
        chkViewSensitiveInformation.Sensitive = hasViewSensitive && CurrentGrantType == GrantPermissionType.Granular;
        chkSelectAll.Visible = CurrentGrantType == GrantPermissionType.Granular;
        
        // A warning shows when a box the user may not grant is ticked anyway, as a permission set
        // can do.
        imgWarningViewPassword.Visible = chkViewPassword.Active && !hasViewPassword;
        imgWarningViewSensitive.Visible = chkViewSensitiveInformation.Active && !hasViewSensitive;
    }

    private void OnFilterTextChanged(object sender, EventArgs args)
    {
        FilterRoles();
    }
        
    private void OnTypeChanged(object sender, EventArgs args)
    {
        FilterRoles();
    }

    private void OnCheckButton(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Moves the selected available item to the selected list. The selection's iterator belongs to
    /// the sort model, so it is converted through the sort model and then the filter to reach
    /// storeRoles; the item is read before its row is removed.
    /// </summary>
    private void OnRowActivated(object sender, RowActivatedArgs args)
    {
        if (tvRolesList.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
        {
            TreeIter storeIter = filteredModel.ConvertIterToChildIter(sortedModel.ConvertIterToChildIter(iter));
                
            UserRoleItem item = (UserRoleItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

            this.storeRoles.Remove(ref storeIter);
            RolesList.Remove(item);
                
            AddToSelectedList(item);
        }

        SetControlStates();
    }

    /// <summary>
    /// Moves an item back to the available list. The selected view sorts storeSelectedRoles
    /// directly, so one conversion is enough. AddToList appends the row as visible, so FilterRoles
    /// then reapplies the current search and type.
    /// </summary>
    private void OnSelectedRowActivated(object sender, RowActivatedArgs args)
    {
        if (tvSelectedRolesList.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
        {
            TreeIter storeIter = selectedSortedModel.ConvertIterToChildIter(iter);
                
            UserRoleItem item = (UserRoleItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                
            this.storeSelectedRoles.Remove(ref storeIter);
            SelectedRolesList.Remove(item);
                
            AddToList(item);
        }
            
        FilterRoles();
        SetControlStates();
    }

    /// <summary>
    /// Collects the rights of ticked boxes, dropping View password and View sensitive information
    /// when the user may not grant them, even if a permission set ticked them.
    /// </summary>
    private SecurityRoleRight[] GetRights()
    {
        List<SecurityRoleRight> rights = new();
        foreach(KeyValuePair<CheckButton, SecurityRoleRight> right in checkButtons)
        {
            if (!right.Key.Active) 
                continue;
                
            if (right.Value == SecurityRoleRight.ViewPassword && !hasViewPassword)
                continue;
            
            if (right.Value == SecurityRoleRight.ViewSensitiveInformation && !hasViewSensitive)
                continue;
            
            rights.Add(right.Value);
        }

        return rights.ToArray();
    }

    /// <summary>
    /// Switching grant type clears every box so rights from one mode do not carry into the other.
    /// </summary>
    private void OnGrantTypeChanged(object sender, EventArgs args)
    {
        SetAllPermissions(false);
            
        cbPermissionSets.SetActiveIter(TreeIter.Zero);
        SetControlStates();
    }

    private void OnPermissionSetChanged(object sender, EventArgs args)
    {
        // When no set is chosen CurrentPermissionSet is null and the boxes are left as they are.
        if (CurrentPermissionSet == null)
        {
            SetControlStates();
            return;
        }

        // Copies every flag of the set into its box, restricted ones included; GetRights still
        // drops those, and SetControlStates shows their warning icons.
        chkView.Active = CurrentPermissionSet.View;
        chkAdd.Active = CurrentPermissionSet.Add;
        chkEdit.Active = CurrentPermissionSet.Edit;
        chkDelete.Active = CurrentPermissionSet.Delete;
        chkMove.Active = CurrentPermissionSet.Move;
        chkViewPassword.Active = CurrentPermissionSet.ViewPassword;
        chkViewSensitiveInformation.Active = CurrentPermissionSet.ViewSensitiveInformation;
        chkExecute.Active = CurrentPermissionSet.Execute;
        chkEditSecurity.Active = CurrentPermissionSet.EditSecurity;
        chkConnectionHistory.Active = CurrentPermissionSet.ConnectionHistory;
        chkPasswordHistory.Active = CurrentPermissionSet.PasswordHistory;
        chkAttachment.Active = CurrentPermissionSet.Attachment;
        chkEditAttachment.Active = CurrentPermissionSet.EditAttachment;
        chkHandbook.Active = CurrentPermissionSet.Handbook;
        chkEditHandbook.Active = CurrentPermissionSet.EditHandbook;
        chkDeleteHandbook.Active = CurrentPermissionSet.DeleteHandbook;
        chkEditInformation.Active = CurrentPermissionSet.EditInformation;
        chkRemoteTools.Active = CurrentPermissionSet.RemoteTools;
        chkInventory.Active = CurrentPermissionSet.Inventory;
            
        SetControlStates();
    }

    /// <summary>
    /// Dictionary.Add throws if the same box is registered twice.
    /// </summary>
    private void RegisterCheckButton(CheckButton chkButton, SecurityRoleRight right)
    {
        chkButton.Label = LocalizationManager.GetEnumText(right);
        this.checkButtons.Add(chkButton, right);
    }

    /// <summary>
    /// Ticks or clears every box, except that View password and View sensitive information are
    /// forced off when the user may not grant them, whatever enabled is.
    /// </summary>
    private void SetAllPermissions(bool enabled)
    {
        foreach (KeyValuePair<CheckButton, SecurityRoleRight> checkButton in this.checkButtons)
        {
            if (checkButton.Value == SecurityRoleRight.ViewPassword && !this.hasViewPassword)
            {
                checkButton.Key.Active = false;
            }
            else if (checkButton.Value == SecurityRoleRight.ViewSensitiveInformation && !this.hasViewSensitive)
            {
                checkButton.Key.Active = false;
            }
            else
            {
                checkButton.Key.Active = enabled;
            }
        }
    }

    /// <summary>
    /// In permission set mode, a set holding rights the user may not grant asks for confirmation.
    /// Any answer but Yes keeps the dialog open; Yes unticks those boxes before closing.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        if (CurrentGrantType == GrantPermissionType.PermissionSet)
        {
            if ((!this.hasViewPassword && chkViewPassword.Active) || (!this.hasViewSensitive && chkViewSensitiveInformation.Active))
            {
                if (UIManager.ShowYesNoWarningMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.YourPermissionSetXContainsPermissionsWhichYouArentAllowedToModifyContinue, CurrentPermissionSet.Name)) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
                    
                chkViewPassword.Active = chkViewPassword.Active && this.hasViewPassword;
                chkViewSensitiveInformation.Active = chkViewSensitiveInformation.Active && this.hasViewSensitive;
            }
        }
            
        // The window is hidden before the OK response is sent.
        Hide();
        Respond(ResponseType.Ok);
    }

    /// <summary>
    /// Ticks or clears all boxes at once; this box is only visible in granular mode.
    /// </summary>
    private void OnSelectAllToggled(object sender, EventArgs args)
    {
        SetAllPermissions(chkSelectAll.Active);
    }
}
