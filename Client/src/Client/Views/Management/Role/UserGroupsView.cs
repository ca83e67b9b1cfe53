/*
 * Lists user groups (roles) with search, name sorting and a context menu, and drives add, edit,
 * assign and delete through dialogs and the data source's security API. Rows live in
 * storeUserGroups: filteredModel hides rows that fail the search predicate, and sortedModel orders
 * them by name. RefreshUserGroups rebuilds the store from a cached role list and restores the
 * previous selection by ID. Selection changes recompute button sensitivity and the canPress flags,
 * which the edit, assign and delete handlers check before acting.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils.EventArgClasses;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Tools;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using GLib;
using Gtk;
using Daldevel.Utils;
using Client.Windows.Management.Role;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.SecurityManagementViewHelpers;
using Daldevel.Drawing;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Management.Role
{
    public class UserGroupsView : SecurityManagementView
    {
        /// <summary>
        /// Column indices in storeUserGroups, matching the append order in RefreshUserGroups:
        /// pixbuf, name, full name, entity. Column 1 is also the sort key.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 3;

        [UI] private readonly Entry txtSearch = null;
        [UI] private readonly Button butEdit = null;
        [UI] private readonly Button butAssign = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butRefresh = null;
        [UI] private readonly TreeView tvUserGroups = null;
        [UI] private readonly TreeModelFilter filteredModel = null;
        [UI] private readonly TreeModelSort sortedModel = null;
        [UI] private readonly ListStore storeUserGroups = null;
        [UI] private readonly Menu menuUserGroups = null;
        /// <summary>
        /// Set by SetControlStates: each is true only when its button is both sensitive and
        /// visible. Handlers reached without a click, such as row activation calling OnEdit,
        /// therefore still respect the button's state.
        /// </summary>
        private bool canPressEdit;
        private bool canPressDelete;
        private bool canPressAssign;

        public UserGroupsView(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Cached roles. RefreshUserGroups reloads this list from the data source unless useCache
        /// is true and forceRefresh is false.
        /// </summary>
        private readonly List<RoleEntity> userGroupsList = new List<RoleEntity>();

        private UserGroupsView(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(UserGroupsView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.Translate(menuUserGroups);
            TreeViewExportHelper.AddTreeViewExportMenus(menuUserGroups, tvUserGroups);
            // Case-insensitive substring match of the search text against the role name or the
            // account full name. An empty search matches every role, and rows without a RoleEntity
            // are hidden.
            this.filteredModel.VisibleFunc = (model, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is RoleEntity userGroup))
                {
                    return false;
                }

                return (userGroup.UserSecurity.Name.ToLower().Contains(this.txtSearch.Text.ToLower()) || userGroup.UserAccount.FullName.ToLower().Contains(this.txtSearch.Text.ToLower()));
            };
            this.sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);
            // Loads roles from the data source without resetting the connection cache, then
            // selects the first row of the view's model if there is one.
            this.RefreshUserGroups(false, false);

            if (tvUserGroups.Model.GetIterFirst(out var iter))
            {
                tvUserGroups.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Array copy of the last loaded role list, replaced on each completed refresh.
        /// </summary>
        public RoleEntity[] UserGroups { get; private set; }

        private RoleEntity CurrentUserGroup
        {
            get
            {
                if (!tvUserGroups.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as RoleEntity;
            }
        }

        private string CurrentUserGroupId
        {
            get => CurrentUserGroup?.UserSecurity.ID.ToString();
            // Selects the first row whose role ID equals the value, ignoring case; returning true
            // stops Foreach at that row. A null or empty value leaves the selection unchanged.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }

                tvUserGroups.Model.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is RoleEntity userGroup))
                    {
                        return false;
                    }

                    if (!String.Equals(userGroup.UserSecurity.ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    tvUserGroups.Selection.SelectIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// Error shows a message and returns false, while Added and Updated are logged. Any other
        /// result returns true without logging.
        /// </summary>
        private bool ProcessSaveRole(RoleEntity userGroup, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Error:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRole);
                    return false;
                case SaveDataRowResult.Added:
                    LogManager.LogRoleAdded(Engine, userGroup);
                    break;
                case SaveDataRowResult.Updated:
                    LogManager.LogRoleEdited(Engine, userGroup);
                    break;
            }

            return true;
        }

        private void RefreshUserGroups(bool forceRefresh, bool useCache = false)
        {
            // Does nothing without view rights or when the web UI handles user groups, so the
            // store keeps its previous rows.
            if (!DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.View) || DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.UserGroups))
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache(this.Engine.Context);
            }

            // The selected ID is read before the store is cleared, because clearing drops the
            // selection. It is reapplied after the refilter.
            var currentSelectedID = CurrentUserGroupId.ToGuid();
            // For example, RefreshUserGroups(true) resets the connection cache and reloads, while
            // (false, true) rebuilds the rows from the cached list without querying.
            if (forceRefresh || !useCache)
            {
                this.userGroupsList.Clear();
                this.userGroupsList.AddRange(this.DataSource.Context.Role.GetAllRoles(true));
            }

            storeUserGroups.Clear();

            this.userGroupsList.ForEach(item =>
            {
                storeUserGroups.AppendValues(new object[]
                    {
                        item.SmallImage.ToPixbuf(),
                        item.UserSecurity.Name,
                        item.UserAccount.FullName,
                        item,
                    });
            });
            this.UserGroups = this.userGroupsList.ToArray();
            this.filteredModel.Refilter();

            CurrentUserGroupId = currentSelectedID.ToString();

            // Called after every completed refresh, including rebuilds from the cache.
            OnRefreshNeeded();
        }
        
        private void SetControlStates()
        {
            RoleEntity userGroup = CurrentUserGroup;
            // Delete and edit are enabled for a selected role unless it is an administrator role
            // and the current user is not an administrator. Assign also requires an individual
            // user role.
            this.butDelete.Sensitive = userGroup != null && (this.DataSource.Engine.Context.IsAdministrator || !userGroup.UserSecurity.IsAdministrator);
            this.butEdit.Sensitive = userGroup != null && (this.DataSource.Engine.Context.IsAdministrator || !userGroup.UserSecurity.IsAdministrator);
            this.butAssign.Sensitive = userGroup != null && userGroup.RoleType == RoleType.IndividualUserRole && (this.DataSource.Engine.Context.IsAdministrator || !userGroup.UserSecurity.IsAdministrator);
            
            SetTrueStatesValues();
        }

        private void SetTrueStatesValues()
        {
            canPressDelete = ( butDelete.Sensitive && butDelete.Visible);
            canPressEdit = (butEdit.Sensitive && butEdit.Visible);
            canPressAssign = (butAssign.Sensitive && butAssign.Visible);
        }

        private void OnAdd(object sender, System.EventArgs args)
        {
            if (this.DataSource.IsExpired)
            {
                UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            // A new role starts with a serialized CustomSecurity created with false before the
            // dialog edits it.
            var userGroup = RoleEntity.Create();
            userGroup.UserSecurity.CustomSecurity = SerializationManager.SaveObjectToString(new CustomSecurity(false));

            using var newUserGroupForm = new RoleInfoWindow(userGroup, this.DataSource);
            if (newUserGroupForm.Run() != (int)Gtk.ResponseType.Ok)
            {
                return;
            }

            // Saving happens only after an OK response; the refresh and reselection below run
            // whatever the save result.
            SaveDataRowResult result = this.DataSource.Security.SaveRole(userGroup);
            this.ProcessSaveRole(userGroup, result);

            // Click emits the refresh button's clicked signal, so the list is rebuilt through its
            // handler before the new role is selected by ID.
            butRefresh.Click();
            CurrentUserGroupId = userGroup.UserSecurity.ID.ToString();
        }

        private void OnEdit(object sender, System.EventArgs args)
        {
            if (this.canPressEdit)
            {
                if (!(this.CurrentUserGroup is RoleEntity userGroup))
                {
                    return;
                }

                using var newUserGroupForm = new RoleInfoWindow(userGroup, this.DataSource);
                if (newUserGroupForm.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                SaveDataRowResult result = this.DataSource.Security.SaveRole(userGroup);
                this.ProcessSaveRole(userGroup, result);

                butRefresh.Click();
            }
        }

        private void OnAssign(object sender, System.EventArgs args)
        {
            if (this.canPressAssign)
            {
                if (!(this.CurrentUserGroup is RoleEntity userGroup))
                {
                    return;
                }

                using var newUserGroupForm = new RoleInfoAssignWindow(userGroup, this.DataSource);
                if (newUserGroupForm.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                butRefresh.Click();
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (this.canPressDelete)
            {
                if (!(this.CurrentUserGroup is RoleEntity userGroup))
                {
                    return;
                }

                // Any answer but Yes cancels. The role is removed from the cached list even when
                // DeleteRole returns false, and only a successful delete is logged.
                if (UIService.ShowYesNoQuestionMessage((string.Format(MsgResources.DoYouReallyWantToDeleteTheRoleX, userGroup.UserSecurity.Name))) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }

                if (this.DataSource.Security.DeleteRole(userGroup))
                {
                    LogManager.LogRoleDeleted(this.Engine, userGroup);
                }

                this.userGroupsList.Remove(userGroup);

                // forceRefresh reloads the list from the data source. The first row is then
                // selected, because the deleted role's row no longer exists.
                this.RefreshUserGroups(true);

                if (tvUserGroups.Model.GetIterFirst(out var iter))
                {
                    tvUserGroups.Selection.SelectIter(iter);
                }
            }
        }

        private void OnRefresh(object sender, System.EventArgs args)
        {
            this.RefreshUserGroups(true);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activation proceeds only when a row is selected, and OnEdit still checks
            // canPressEdit.
            if (!this.tvUserGroups.Selection.GetSelected(out var iter))
            {
                return;
            }

            this.OnEdit(sender, args);
        }

        private void OnFilterTextChanged(object sender, System.EventArgs args)
        {
            this.filteredModel.Refilter();
        }

        private void OnSelectionChanged(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnUserGroupsButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only the right mouse button (button 3) opens the menu, and only while a role is
            // selected.
            if (args.Event.Button != 3)
            {
                return;
            }

            if (this.CurrentUserGroup is null)
            {
                return;
            }

            this.menuUserGroups.Popup();
        }
    }
}
