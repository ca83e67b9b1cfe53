/*
 * Runs a modal picker that moves users and user groups between an available list and a selected
 * list. Each side is kept twice: as a SortableBindingList of UserRoleItem objects and as a GTK
 * ListStore behind a tree view, and AddToList/AddToSelectedList write both together so they stay
 * row for row in step. The available store is shown through a filter model that reads a visibility
 * column, wrapped in a sort model ordered by name. FilterRoles recomputes that column from the
 * search text and the type combo. Activating a row moves an item to the other side, and callers
 * read the outcome through Roles, RolesIDs or Selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows
{
    public class SecurityRoleBrowserWindow : BaseModalDialog
    {
        /// <summary>
        /// Column of the type combo's model that holds the PermissionFilterType value read by
        /// CurrentType.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Store columns: 1 is the display name and the sort key, 4 holds the UserRoleItem object,
        /// and 5 is the visibility flag, which only storeRoles rows receive.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 4;
        private const int MODEL_VISIBLE_COLUMN_ID = 5;

        [UI] private readonly Label lblTitle;
        [UI] private readonly Entry txtSearch;
        [UI] private readonly TreeView tvRolesList;
        [UI] private readonly TreeView tvSelectedRolesList;
        [UI] private readonly TreeModelFilter filteredModel;
        [UI] private readonly ListStore storeRoles;
        [UI] private readonly ListStore storeSelectedRoles;
        [UI] private readonly Label lblType;
        [UI] private readonly ComboBox cbType;
        /// <summary>
        /// Wraps filteredModel, so iterators from tvRolesList must be converted twice to reach a
        /// storeRoles row.
        /// </summary>
        private readonly TreeModelSort sortedModel;
        private readonly TreeModelSort selectedSortedModel;

        /// <summary>
        /// Mirrors storeRoles; selectedRolesList below mirrors storeSelectedRoles.
        /// </summary>
        private readonly SortableBindingList<BaseGrantPermissionWindow.UserRoleItem> rolesList = new SortableBindingList<BaseGrantPermissionWindow.UserRoleItem>();
        private readonly SortableBindingList<BaseGrantPermissionWindow.UserRoleItem> selectedRolesList = new SortableBindingList<BaseGrantPermissionWindow.UserRoleItem>();

        private BaseConnectionDataSource dataSource { get; } = ConnectionManager.DataSource;

        public SecurityRoleBrowserWindow(ConnectionEngine engine, List<Guid> excluded = null, List<Guid> selected = null)
            : this(engine, excluded, selected, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Order matters: FillLists fills the binding lists first, the views then get their sort
        /// models, and only after that are the stores loaded from the lists.
        /// </summary>
        private SecurityRoleBrowserWindow(ConnectionEngine engine, List<Guid> excluded, List<Guid> selected, Builder builder) : base(builder.GetRawOwnedObject("SecurityRoleBrowserWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            FillLists(engine, excluded, selected);

            // The visibility column is set on the builder's filter model before the tree view's
            // model is replaced by the sort model that wraps filteredModel.
            if (tvRolesList.Model is TreeModelFilter treeModelFilter)
            {
                treeModelFilter.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            }
           
            sortedModel = new TreeModelSort(filteredModel);
            tvRolesList.Model = sortedModel;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);
            
            selectedSortedModel = new TreeModelSort(storeSelectedRoles);
            tvSelectedRolesList.Model = selectedSortedModel;
            selectedSortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // ToArray takes a snapshot because LoadList clears rolesList before re-adding the
            // items; passing the live list would leave both empty.
            LoadList(rolesList.ToArray());
            LoadSelectedList(selectedRolesList.ToArray());

            var items = Engine.DataSource.Context.User.GetApplications(true)?.ToArray() ?? Array.Empty<UserListItem>();

            // The predicate marks All as the initial value; the third argument holds Applications
            // only when the user has no applications, and is empty otherwise.
            WidgetUtils.PopulateLocalized(cbType, value => value == PermissionFilterType.All, items.Length == 0 ? new[] { PermissionFilterType.Applications } : Array.Empty<PermissionFilterType>());
        }

        public bool IsHubReportAnIssue { get; set; }
        public bool IsHubSendSecureMessage { get; set; }

        public string Header
        {
            set => lblTitle.Text = value;
        }

        private bool hideUserGroups;

        /// <summary>
        /// Hiding groups also hides the type combo and forces CurrentType to Ugs, so after the
        /// refilter only items that are neither roles nor applications stay visible.
        /// </summary>
        public bool HideUserGroups
        {
            get => hideUserGroups;
            set
            {
                hideUserGroups = value;
                lblType.Visible = cbType.Visible = !value;
                FilterRoles();
            }
        }

        /// <summary>
        /// Roles yields group names for roles and NameID for users; RolesIDs yields the GUIDs of
        /// the same selected items.
        /// </summary>
        public string[] Roles => GetUserRolesFromSelection(selectedRolesList);
        public string[] RolesIDs => GetUserRolesIDsFromSelection(selectedRolesList);
        public SortableBindingList<BaseGrantPermissionWindow.UserRoleItem> Selection => selectedRolesList;

        /// <summary>
        /// HideUserGroups takes precedence over the combo; with no active combo entry the filter
        /// falls back to All.
        /// </summary>
        private PermissionFilterType CurrentType
        {
            get
            {
                if (HideUserGroups)
                {
                    return PermissionFilterType.Ugs;
                }

                if (cbType.GetActiveIter(out var iter))
                {
                    return (PermissionFilterType) cbType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return PermissionFilterType.All;
            }
        }

        /// <summary>
        /// LoadList(null) empties the available side first; the selected side is left untouched.
        /// The first branch adds only administrators, the second adds every user, and the default
        /// adds hub groups followed by hub users, fetching either from HubManager when the caller
        /// passes null.
        /// </summary>
        public void LoadHubRoles(IEnumerable<Daldevel.Hub.Clients.Group> groups = null, UserListItem[] allUsers = null)
        {
            LoadList(null);
            if (IsHubReportAnIssue)
            {
                ConnectionManager.DataSource.Security.GetUsers().Where(u => u.UserSecurity.IsAdministrator).Select(u => new BaseGrantPermissionWindow.UserRoleItem(u)).ToArray().ForEach(AddToList);
            }
            else if (IsHubSendSecureMessage)
            {
                ConnectionManager.DataSource.Security.GetUsers().Select(u => new BaseGrantPermissionWindow.UserRoleItem(u)).ToArray().ForEach(AddToList);
            }
            else
            {
                groups ??= HubManager.GetGroupsForEntryPermissions(dataSource);
                allUsers ??= HubManager.GetUsersForEntryPermissions(dataSource);

                groups.Select(g => new BaseGrantPermissionWindow.UserRoleItem(g)).ForEach(AddToList);
                allUsers.Select(user => new BaseGrantPermissionWindow.UserRoleItem(user, false)).ForEach(AddToList);
            }
        }

        /// <summary>
        /// Each value is matched by GUID or NameID, and values with no match on the available side
        /// are ignored. Both stores are rebuilt afterwards from snapshots because the moves changed
        /// only the binding lists. The rebuilt rows are all marked visible and FilterRoles is not
        /// called here.
        /// </summary>
        public void LoadUserRolesToSelection(string[] values)
        {
            foreach (string v in values)
            {
                BaseGrantPermissionWindow.UserRoleItem role = FindUserRoleFromList(v);

                if (role != null)
                {
                    rolesList.Remove(role);
                    selectedRolesList.Add(role);
                }
            }

            LoadList(rolesList.ToArray());
            LoadSelectedList(selectedRolesList.ToArray());
        }

        /// <summary>
        /// The row is appended with visibility true, so it shows until the next FilterRoles pass.
        /// </summary>
        private void AddToList(BaseGrantPermissionWindow.UserRoleItem item)
        {
            rolesList.Add(item);
            storeRoles.AppendValues(item.Image, item.Name, item.IsRole ? UIResources.lblUserGroup : UIResources.lblUser, item.Description, item, true);
        }

        /// <summary>
        /// Selected rows have no visibility value because that store is shown only through a sort
        /// model.
        /// </summary>
        private void AddToSelectedList(BaseGrantPermissionWindow.UserRoleItem item)
        {
            selectedRolesList.Add(item);
            storeSelectedRoles.AppendValues(item.Image, item.Name, item.IsRole ? UIResources.lblUserGroup : UIResources.lblUser, item.Description, item);
        }

        private void LoadList(BaseGrantPermissionWindow.UserRoleItem[] userListItems)
        {
            if (rolesList == null)
            {
                return;
            }

            // Store and list are cleared together to keep them aligned; a null argument leaves the
            // available side empty.
            storeRoles.Clear();
            rolesList.Clear();

            userListItems?.ForEach(AddToList);
        }

        private void LoadSelectedList(BaseGrantPermissionWindow.UserRoleItem[] userSelectedListItems)
        {
            if (storeSelectedRoles == null)
            {
                return;
            }

            storeSelectedRoles.Clear();
            selectedRolesList.Clear();

            userSelectedListItems?.ForEach(AddToSelectedList);
        }

        /// <summary>
        /// Rewrites the visibility column for every row. The search is a case-insensitive substring
        /// test on name, type name and description, and empty text matches every row. For example,
        /// search "adm" with type Roles keeps a group named "Admins" visible and hides a user named
        /// "admin".
        /// </summary>
        private void FilterRoles()
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                var item = (BaseGrantPermissionWindow.UserRoleItem) model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                bool fromSearch = (item.Name ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || (item.TypeName ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) || (item.Description ?? string.Empty).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);

                bool fromType = CurrentType == PermissionFilterType.All ||
                                (item.IsRole && CurrentType == PermissionFilterType.Roles) ||
                                (item.IsApplication && CurrentType == PermissionFilterType.Applications) ||
                                (!item.IsRole && !item.IsApplication && CurrentType == PermissionFilterType.Ugs);

                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, fromSearch && fromType);

                // Returning false keeps Foreach walking the remaining rows.
                return false;
            });
        }

        private void OnClose(object sender, EventArgs args)
        {
            // Persists the chosen filter type in the options so it can be reused later.
            OptionManager.OptionExtension.PermissionFilterType = CurrentType;
        }

        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterRoles();
        }

        private void OnTypeChanged(object sender, EventArgs args)
        {
            FilterRoles();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // The selected iterator belongs to the sort model; it is converted sort → filter →
            // store to remove the underlying storeRoles row, while the item itself is read through
            // the sort model.
            if (tvRolesList.Selection.GetSelected(out var model, out var sortIter))
            {
                var modelIter = filteredModel.ConvertIterToChildIter(sortedModel.ConvertIterToChildIter(sortIter));
                var role = (BaseGrantPermissionWindow.UserRoleItem) model.GetValue(sortIter, MODEL_ITEM_COLUMN_ID);

                storeRoles.Remove(ref modelIter);
                rolesList.Remove(role);
                AddToSelectedList(role);
            }
        }

        private void OnSelectedRowActivated(object sender, RowActivatedArgs args)
        {
            if (tvSelectedRolesList.Selection.GetSelected(out var model, out var sortIter))
            {
                // One conversion suffices here because the selected view has no filter layer.
                var iter = selectedSortedModel.ConvertIterToChildIter(sortIter);
                var role = (BaseGrantPermissionWindow.UserRoleItem) model.GetValue(sortIter, MODEL_ITEM_COLUMN_ID);
                
                storeSelectedRoles.Remove(ref iter);
                selectedRolesList.Remove(role);
                AddToList(role);
            }
            // The returned item was appended as visible, so the search and type filter are
            // reapplied to it.
            FilterRoles();
        }

        private void FillLists(ConnectionEngine engine, List<Guid> excluded, List<Guid> selected)
        {
            // In hub mode LoadHubRoles writes both list and store directly; the constructor's
            // LoadList then rebuilds the store from that list.
            if (DataSourceManager.IsHub)
            {
                LoadHubRoles();
                return;
            }

            RoleEntity[] allRoles;
            IEnumerable<UserListItem> userList;

            if (engine != null)
            {
                allRoles = engine.Context.Role.GetAllRoles(true);
                userList = engine.Context.User.GetUsersList(true)?.ToArray();
            }
            else
            {
                allRoles = EngineCurrencyManager.CurrentUIEngine.Context.Role.GetAllRoles(true);
                userList = EngineCurrencyManager.CurrentUIEngine.Context.User.GetUsersList(true)?.ToArray();
            }

            // Null results become empty arrays, so the loops below simply add nothing.
            allRoles ??= Array.Empty<RoleEntity>();
            userList ??= Array.Empty<UserListItem>();

            foreach (RoleEntity role in allRoles)
            {
                // Excluded IDs are dropped entirely, and IDs in selected start on the selected
                // side instead of the available side.
                if (excluded != null && excluded.Contains(role.ID))
                {
                    continue;
                }

                var localList = selected != null && selected.Contains(role.ID) ? selectedRolesList : rolesList;

                localList.Add(
                    new BaseGrantPermissionWindow.UserRoleItem()
                    {
                        Name = role.UserSecurity.Name,
                        ID = role.ID,
                        IsRole = true,
                        Description = role.UserAccount.FullName
                    });
            }

            foreach (UserListItem user in userList)
            {
                if (excluded != null && excluded.Contains(user.ID))
                {
                    continue;
                }

                var localList = selected != null && selected.Contains(user.ID) ? selectedRolesList : rolesList;

                localList.Add(
                    new BaseGrantPermissionWindow.UserRoleItem()
                    {
                        Name = user.Name,
                        ID = user.ID,
                        IsRole = false,
                        Description = user.FullName,
                        Email = user.Email,
                        GravatarEmail = user.GravatarEmail
                    });
            }
        }

        private BaseGrantPermissionWindow.UserRoleItem FindUserRoleFromList(string nameOrId)
        {
            // A string that parses as a GUID is compared to ID; anything else is compared to
            // NameID. Only the available list is searched.
            var isGuid = Guid.TryParse(nameOrId, out var guid);
            var name = nameOrId;

            return rolesList.FirstOrDefault(x => isGuid ? x.ID == guid : x.NameID == name);
        }

        private string[] GetUserRolesIDsFromSelection(SortableBindingList<BaseGrantPermissionWindow.UserRoleItem> selection)
        {
            static string ToRoleIDString(BaseGrantPermissionWindow.UserRoleItem role) => role.ID.ToString();

            return selection.Select(ToRoleIDString).ToArray();
        }

        private string[] GetUserRolesFromSelection(SortableBindingList<BaseGrantPermissionWindow.UserRoleItem> selection)
        {
            // Returns an empty array at once when nothing is selected.
            if (selection.Count == 0)
            {
                return new string[0];
            }

            List<string> usersList = new List<string>();

            foreach (BaseGrantPermissionWindow.UserRoleItem u in selection)
            {
                if (u.IsRole)
                {
                    usersList.Add(u.Name);
                }
                else
                {
                    usersList.Add(u.NameID);
                }
            }

            return usersList.ToArray();
        }
    }
}
