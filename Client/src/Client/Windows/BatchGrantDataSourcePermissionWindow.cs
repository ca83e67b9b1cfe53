/*
 * Dialog for granting a set of data-source rights to several users, roles or applications at once.
 * Candidates sit in storeRoles, shown through filteredModel (which hides rows whose visibility
 * column is false) and a name-sorted TreeModelSort. Activating a row moves its item to the sorted
 * selected list and back, keeping the inherited RolesList and SelectedRolesList in step with their
 * stores. Each right check button is mapped to its enum value, and Rights gathers the active ones.
 * OK is enabled only while at least one item is selected and at least one right is checked.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.Utils;

namespace Client.Windows
{
    public class BatchGrantDataSourcePermissionWindow : BaseGrantPermissionWindow
    {
        /// <summary>
        /// Column of the cbType model that holds the PermissionFilterType value read by
        /// CurrentType.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Store layout shared by both lists: 0 image, 1 name, 2 type name, 3 description, 4 the
        /// UserRoleItem itself; only storeRoles has column 5, the visibility flag the filter reads.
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

        [UI] private readonly CheckButton chkImport = null;
        [UI] private readonly CheckButton chkExport = null;
        [UI] private readonly CheckButton chkAddInRoot = null;
        [UI] private readonly CheckButton chkRoot = null;
        [UI] private readonly CheckButton chkViewRecordings = null;
        [UI] private readonly CheckButton chkViewLogs = null;
        [UI] private readonly CheckButton chkReport = null;
        [UI] private readonly CheckButton chkViewDeleted = null;
        [UI] private readonly CheckButton chkViewServerLogs = null;
        [UI] private readonly CheckButton chkViewAdministrationLogs = null;
        [UI] private readonly CheckButton chkAllowCheckinOverride = null;
        [UI] private readonly CheckButton chkFlagAsClosed = null;
        [UI] private readonly CheckButton chkConsoleManagementTools = null;
        [UI] private readonly CheckButton chkMacroScriptTools = null;
        [UI] private readonly CheckButton chkMacroScriptToolsEntry = null;
        [UI] private readonly CheckButton chkRemoteTools = null;
        [UI] private readonly CheckButton chkWebManagementTools = null;
        [UI] private readonly CheckButton chkTemplate = null;
        [UI] private readonly CheckButton chkPasswordTemplate = null;
        [UI] private readonly CheckButton chkUser = null;
        [UI] private readonly CheckButton chkSecurityGroup = null;
        [UI] private readonly CheckButton chkVault = null;
        [UI] private readonly CheckButton chkRole = null;
        [UI] private readonly CheckButton chkLicense = null;
        [UI] private readonly CheckButton chkDataSourceSettings = null;

        [UI] private readonly ComboBox cbType = null;

        [UI] private readonly Button butOk = null;

        /// <summary>
        /// Maps each right check button to the right it grants; GetRights scans only this map, so a
        /// button not registered here never contributes a right.
        /// </summary>
        private readonly Dictionary<CheckButton, SecurityRoleDataSourceRight> checkButtons = new Dictionary<CheckButton, SecurityRoleDataSourceRight> { };

        /// <summary>
        /// Sorted view over filteredModel, which in turn sits over storeRoles; iterators from
        /// tvRolesList must be converted through both layers before touching storeRoles.
        /// </summary>
        private readonly TreeModelSort sortedModel;

        private readonly TreeModelSort selectedSortedModel;

        public BatchGrantDataSourcePermissionWindow(ConnectionEngine engine, List<Guid> excluded = null) : this(engine, excluded, BuilderHelper.CreateBuilder()) { }
        /// <summary>
        /// The base receives the raw window object from the builder; Autoconnect then binds the
        /// [UI] fields and handlers, which must happen before any field below is used.
        /// </summary>
        private BatchGrantDataSourcePermissionWindow(ConnectionEngine engine, List<Guid> excluded, Builder builder) : base(engine, false, builder.GetRawOwnedObject(nameof(BatchGrantDataSourcePermissionWindow)))
        {
            builder.Autoconnect(this);

            this.Translate();

            // Starts disabled because nothing is selected yet; OnCheckButton and both
            // row-activation handlers recompute it.
            butOk.Sensitive = false;

            //User rights
            RegisterCheckButton(chkImport, SecurityRoleDataSourceRight.Import);
            RegisterCheckButton(chkExport, SecurityRoleDataSourceRight.Export);
            RegisterCheckButton(chkAddInRoot, SecurityRoleDataSourceRight.AddInRoot);
            RegisterCheckButton(chkRoot, SecurityRoleDataSourceRight.Root);
            RegisterCheckButton(chkViewRecordings, SecurityRoleDataSourceRight.ViewRecordings);
            RegisterCheckButton(chkViewLogs, SecurityRoleDataSourceRight.ViewLogs);
            RegisterCheckButton(chkReport, SecurityRoleDataSourceRight.Reporting);
            RegisterCheckButton(chkViewDeleted, SecurityRoleDataSourceRight.ViewDeleted);
            RegisterCheckButton(chkViewServerLogs, SecurityRoleDataSourceRight.ViewServerLogs);
            RegisterCheckButton(chkViewAdministrationLogs, SecurityRoleDataSourceRight.ViewAdminLogs);
            RegisterCheckButton(chkAllowCheckinOverride, SecurityRoleDataSourceRight.EntryCheckOutOverride);
            RegisterCheckButton(chkFlagAsClosed, SecurityRoleDataSourceRight.EntryForceCheckIn);
            
            RegisterCheckButton(chkConsoleManagementTools, SecurityRoleDataSourceRight.ConsoleManagementTools);
            RegisterCheckButton(chkMacroScriptTools, SecurityRoleDataSourceRight.MacroScriptManagementTools);
            RegisterCheckButton(chkMacroScriptToolsEntry, SecurityRoleDataSourceRight.MacroScriptManagement);
            RegisterCheckButton(chkRemoteTools, SecurityRoleDataSourceRight.RemoteManagementTools);
            RegisterCheckButton(chkWebManagementTools, SecurityRoleDataSourceRight.WebManagementTools);
            
            RegisterCheckButton(chkTemplate, SecurityRoleDataSourceRight.NewFromTemplate);
            RegisterCheckButton(chkPasswordTemplate, SecurityRoleDataSourceRight.TemplatePassword);

            RegisterCheckButton(chkUser, SecurityRoleDataSourceRight.User);
            RegisterCheckButton(chkSecurityGroup, SecurityRoleDataSourceRight.SecurityGroup);
            RegisterCheckButton(chkVault, SecurityRoleDataSourceRight.Vault);
            RegisterCheckButton(chkRole, SecurityRoleDataSourceRight.Role);
            RegisterCheckButton(chkLicense, SecurityRoleDataSourceRight.License);
            RegisterCheckButton(chkDataSourceSettings, SecurityRoleDataSourceRight.DataSourceSettings);

            FillLists(RolesList);

            // The visibility column is set only when the view's builder model is a filter; the
            // sort layer is then wrapped around filteredModel and replaces the view's model.
            if (tvRolesList.Model is TreeModelFilter filter)
            {
                filter.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            }

            sortedModel = new TreeModelSort(filteredModel);
            tvRolesList.Model = sortedModel;

            // Sorting lives on the sort layers, so the stores keep insertion order while the views
            // show rows ordered by name.
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            selectedSortedModel = new TreeModelSort(storeSelectedRoles);
            tvSelectedRolesList.Model = selectedSortedModel;

            selectedSortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // ToArray snapshots each list first, because LoadList and LoadSelectedList clear that
            // same list before re-adding from the array; passing the list itself would leave it
            // empty.
            LoadList(RolesList.ToArray());
            LoadSelectedList(SelectedRolesList.ToArray());

            //PermissionFilterType
            var applications = Engine.DataSource.Context.User.GetApplications(true)?.ToArray() ?? Array.Empty<UserListItem>();
            cbType.PopulateLocalized(item => item == PermissionFilterType.Both, applications.Length == 0 ? new[] { PermissionFilterType.Application } : Array.Empty<PermissionFilterType>());
        }

        /// <summary>
        /// Recomputed from the check buttons on every read.
        /// </summary>
        public SecurityRoleDataSourceRight[] Rights => GetRights();

        private PermissionFilterType CurrentType
        {
            get
            {
                // With no active entry the filter behaves as Both, so no row is hidden by type.
                if (cbType.GetActiveIter(out var iter))
                {
                    return (PermissionFilterType) cbType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionFilterType.Both;
            }
        }

        private void AddToList(UserRoleItem item)
        {
            RolesList.Add(item);
            // New rows start visible, so a filter already in effect only applies to them after
            // FilterUserRoles runs again.
            storeRoles.AppendValues(item.Image, item.Name, item.TypeName, item.Description, item, true);
        }

        private void AddToSelectedList(UserRoleItem item)
        {
            SelectedRolesList.Add(item);
            // Selected rows carry no visibility column, as that list is never filtered.
            storeSelectedRoles.AppendValues(item.Image, item.Name, item.TypeName, item.Description, item);
        }

        private void LoadList(UserRoleItem[] userListItems)
        {
            // An array of null just leaves both lists empty after clearing.
            if (RolesList == null)
                return;

            storeRoles.Clear();
            RolesList.Clear();
            userListItems?.ForEach(AddToList);
        }

        private void LoadSelectedList(UserRoleItem[] userSelectedListItems)
        {
            if (storeSelectedRoles == null)
                return;

            storeSelectedRoles.Clear();
            SelectedRolesList.Clear();
            userSelectedListItems?.ForEach(AddToSelectedList);
        }

        /// <summary>
        /// Recomputes the visibility flag of every row in storeRoles, which filteredModel reads;
        /// returning false from the callback keeps the iteration going over all rows.
        /// </summary>
        protected override void FilterUserRoles()
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                var value = (UserRoleItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                // Both shows every item; Role and Application show only matching items; an item
                // that is neither is treated as a user and shows only under User. Example: with
                // User selected, an item whose IsRole is true returns false.
                bool DoShowItemType()
                {
                    if (CurrentType != PermissionFilterType.Both)
                    {
                        if (!(value.IsRole && CurrentType == PermissionFilterType.Role))
                        {
                            if (!(value.IsApplication && CurrentType == PermissionFilterType.Application))
                            {
                                if (!value.IsRole && !value.IsApplication)
                                {
                                    return CurrentType == PermissionFilterType.User;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }

                var doShowItemType = DoShowItemType();
                // Case-insensitive substring match on name, type name or description; an empty
                // search text matches every row, leaving only the type test.
                var doShowItemName = value.Name.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || value.TypeName.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || value.Description.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);
                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, doShowItemName && doShowItemType);
                return false;
            });
        }

        private void OnFilterTextChanged(object sender, EventArgs args) => FilterUserRoles();
        private void OnTypeChanged(object sender, EventArgs args) => FilterUserRoles();

        private void OnCheckButton(object sender, EventArgs args)
        {
            // Same rule as the row handlers: OK needs at least one selected item and at least one
            // checked right.
            butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Works on the current selection rather than args.Path; model here is the sorted view.
            if (tvRolesList.Selection.GetSelected(out var model, out var iter))
            {
                // Sorted iterator to filter iterator to store iterator, since rows can only be
                // removed from storeRoles itself.
                var storeListIter = filteredModel.ConvertIterToChildIter(sortedModel.ConvertIterToChildIter(iter));
                // The item is read while iter is still valid, before the row is removed; 4 is
                // MODEL_ITEM_COLUMN_ID.
                var item = (UserRoleItem)model.GetValue(iter, 4);

                storeRoles.Remove(ref storeListIter);

                RolesList.Remove(item);

                AddToSelectedList(item);
            }
            butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
        }

        private void OnSelectedRowActivated(object sender, RowActivatedArgs args)
        {
            if (tvSelectedRolesList.Selection.GetSelected(out var model, out var iter))
            {
                // Only one layer here: the selected view sorts storeSelectedRoles directly.
                var storeListIter = selectedSortedModel.ConvertIterToChildIter(iter);
                var item = (UserRoleItem)model.GetValue(iter, 4);

                storeSelectedRoles.Remove(ref storeListIter);

                SelectedRolesList.Remove(item);

                AddToList(item);
            }
            // Reapplies the search and type filter, so the item returned to storeRoles (appended
            // as visible) is hidden if it does not match.
            FilterUserRoles();
            butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
        }

        private SecurityRoleDataSourceRight[] GetRights()
        {
            // Empty when no box is checked, which keeps OK disabled.
            var rights = new List<SecurityRoleDataSourceRight>();

            foreach (var chkPair in checkButtons)
            {
                if (chkPair.Key.Active)
                {
                    rights.Add(chkPair.Value);
                }
            }

            return rights.ToArray();
        }

        private void RegisterCheckButton(CheckButton chkButton, SecurityRoleDataSourceRight right)
        {
            // The label comes from the localized enum text, replacing whatever the builder file
            // set; Dictionary.Add throws if the same button is registered twice.
            chkButton.Label = LocalizationManager.GetEnumText(right);
            checkButtons.Add(chkButton, right);
        }
    }
}
