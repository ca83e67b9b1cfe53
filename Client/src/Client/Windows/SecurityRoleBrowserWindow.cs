/*
 * Dialog that moves users, roles and applications between an available list and a selected list,
 * with filtering by search text and by type. Each list has a ListStore for display, paired with
 * the RolesList or SelectedRolesList collection, and each add or remove updates both. The
 * available store sits under a TreeModelFilter, driven by a boolean column, and then under a
 * TreeModelSort by name; the selected store has only a sort. Activating a row moves its item to
 * the other list, and FilterUserRoles recomputes the visibility column from the search text and
 * the chosen type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows
{
    public class SecurityRoleBrowserWindow : BaseGrantPermissionWindow
    {
        const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Store columns are 0 image, 1 name, 2 type or permission text, 3 description, 4 the
        /// UserRoleItem and 5 the visibility flag, which only the available store has.
        /// </summary>
        const int MODEL_NAME_COLUMN_ID = 1;
        const int MODEL_ITEM_COLUMN_ID = 4;
        const int MODEL_VISIBLE_COLUMN_ID = 5;

        [UI] readonly Label         lblTitle = null;
        [UI] readonly Entry         txtSearch = null;
        [UI] readonly TreeView      tvRolesList = null;
        [UI] readonly TreeView      tvSelectedRolesList = null;
        [UI] readonly TreeModelFilter   filteredModel = null;
        [UI] readonly ListStore     storeRoles = null;
        [UI] readonly ListStore     storeSelectedRoles = null;
        [UI] readonly Label         lblType = null;
        [UI] readonly ComboBox      cbType = null;

        readonly TreeModelSort sortedModel;
        readonly TreeModelSort selectedSortedModel;
        /// <summary>
        /// Picks the third column's text: the item's permission display text when true, its type
        /// name otherwise.
        /// </summary>
        readonly bool showUserOrRolePermissionLevel;

        bool hideUserGroups;

        public SecurityRoleBrowserWindow(ConnectionEngine engine, bool showUserOrRolePermissionLevel = false) : this(engine, showUserOrRolePermissionLevel, BuilderHelper.CreateBuilder()) { }

        SecurityRoleBrowserWindow(ConnectionEngine engine, bool showUserOrRolePermissionLevel, Builder builder) : base(engine, showUserOrRolePermissionLevel, builder.GetRawOwnedObject("SecurityRoleBrowserWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            this.showUserOrRolePermissionLevel = showUserOrRolePermissionLevel;

            // Because LoadList copies its argument before clearing RolesList, passing RolesList
            // itself later rebuilds the store from it instead of emptying it.
            FillLists(RolesList);

            if (tvRolesList.Model is TreeModelFilter treeFilter)
            {
                // The filter hides rows whose column 5 is false.
                treeFilter.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            }

            // The sort wraps the filter, so an iter from the view must be converted through both
            // layers to reach storeRoles, as OnRowActivated does.
            sortedModel = new TreeModelSort(filteredModel);
            tvRolesList.Model = sortedModel;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            selectedSortedModel = new TreeModelSort(storeSelectedRoles);
            tvSelectedRolesList.Model = selectedSortedModel;
            selectedSortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            LoadList(RolesList);
            LoadSelectedList(SelectedRolesList);

            var userApplicationList = Engine.DataSource.Context.User.GetApplications(true) ?? [];
            var applications = userApplicationList.ToArray();
            // All is selected at first, and Application is excluded from the choices when the user
            // has no applications.
            cbType.PopulateLocalized((PermissionFilterType value) => value == PermissionFilterType.All, applications.Length == 0 ? [PermissionFilterType.Application] : []);
        }


        public string Header  { set => lblTitle.Text = value; }
        public string[] RolesIDs => GetUserRolesIDsFromSelection(SelectedRolesList);
        public List<UserRoleItem> Selection => SelectedRolesList;
        PermissionFilterType CurrentType
        {
            get
            {
                if (cbType.GetActiveIter(out var iter))
                {
                    return (PermissionFilterType)cbType.Model.GetValue(iter, 1);
                }

                return PermissionFilterType.All;
            }
        }

        void AddToList(UserRoleItem item)
        {
            RolesList.Add(item);
            // New rows start visible (true), and FilterUserRoles may hide them later.
            storeRoles.AppendValues(item.Image, item.Name, showUserOrRolePermissionLevel ? item.UserRoleItemRightDisplayText : item.TypeName, item.Description, item, true);
        }

        void AddToSelectedList(UserRoleItem item)
        {
            SelectedRolesList.Add(item);
            // The selected store has no visibility column, so only five values are appended.
            storeSelectedRoles.AppendValues(item.Image, item.Name, showUserOrRolePermissionLevel ? item.UserRoleItemRightDisplayText : item.TypeName, item.Description, item);
        }

        void LoadList(IEnumerable<UserRoleItem> userListItems)
        {
            var items = userListItems?.ToList();
            storeRoles.Clear();
            RolesList.Clear();

            if (items != null)
            {
                items.ForEach(AddToList);
            }
        }

        void LoadSelectedList(IEnumerable<UserRoleItem> userSelectedListItems)
        {
            // Returns early when the selected store was not bound from the builder.
            if (storeSelectedRoles == null)
            {
                return;
            }

            var items = userSelectedListItems?.ToList();
            storeSelectedRoles.Clear();
            SelectedRolesList.Clear();

            if (items != null)
            {
                items.ForEach(AddToSelectedList);
            }
        }

        protected override void FilterUserRoles()
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is not UserRoleItem role)
                {
                    return false;
                }

                // A row passes the type check when All is chosen or its kind matches; anything
                // that is neither a role nor an application counts as a user.
                var typeOk = CurrentType == PermissionFilterType.All ||
                               (role.IsRole && CurrentType == PermissionFilterType.Role) ||
                               (role.IsApplication && CurrentType == PermissionFilterType.Application) ||
                               (!role.IsRole && !role.IsApplication && CurrentType == PermissionFilterType.User);

                // Case-insensitive substring match on name, type name or description, with null
                // fields treated as empty, so an empty search text matches every row.
                var searchOk = ((role.Name ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) ||
                               (role.TypeName ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) ||
                               (role.Description ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase)) ? true : false;

                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, searchOk && typeOk);

                // Returning false lets Foreach continue over every row.
                return false;
            });
        }

        void OnClose(object sender, EventArgs args)
        {
            // Stores the current type filter in the options when the window closes.
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.PermissionFilterType = CurrentType;
        }

        void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterUserRoles();
        }

        void OnTypeChanged(object sender, EventArgs args)
        {
            FilterUserRoles();
        }

        void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (tvRolesList.Selection.GetSelected(out var model, out var iter))
            {
                // Converts the sorted view iter to a filter iter and then to a storeRoles iter,
                // since removal must act on the underlying store.
                var filteredIter = filteredModel.ConvertIterToChildIter(sortedModel.ConvertIterToChildIter(iter));

                // The item is read from the view model before the removal invalidates the iters;
                // column 4 holds the UserRoleItem.
                var item = (UserRoleItem)model.GetValue(iter, 4);
                storeRoles.Remove(ref filteredIter);
                RolesList.Remove(item);
                AddToSelectedList(item);
            }
        }

        void OnSelectedRowActivated(object sender, RowActivatedArgs args)
        {
            if (tvSelectedRolesList.Selection.GetSelected(out var model, out var iter))
            {
                // One conversion is enough here because the selected list has no filter layer.
                var filteredIter = selectedSortedModel.ConvertIterToChildIter(iter);

                var item = (UserRoleItem)model.GetValue(iter, 4);
                storeSelectedRoles.Remove(ref filteredIter);
                SelectedRolesList.Remove(item);
                AddToList(item);
            }

            // Re-filters so the item returned to the available list follows the current search
            // text and type.
            FilterUserRoles();
        }
    }
}
