/*
 * Lists user groups (roles) in a searchable, name-sorted tree and lets the user add, edit, assign,
 * delete and refresh them. Rows flow from the data source into userGroupsList and then into
 * storeUserGroups, which is wrapped by a filter model driven by the search text and by a sort
 * model. Each selection change recomputes button sensitivity and copies it into the canPress
 * flags. The edit, assign and delete handlers check those flags before acting. After a change, the
 * handlers refresh, which reloads the roles and reselects the previous one by ID.
 */
using Client.Helpers;
using Client.Windows.Management.Role;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Management.Role
{
    public class UserGroupsView : SecurityManagementView
    {
        /// <summary>
        /// Store columns are image, name, full name and the role entity; the sort model orders by
        /// column 1 and lookups read column 3.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 3;

        #region Widgets
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butAssign;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly TreeView tvUserGroups;
        [Builder.Object] private readonly TreeModelFilter filteredModel;
        [Builder.Object] private readonly TreeModelSort sortedModel;
        [Builder.Object] private readonly ListStore storeUserGroups;
        [Builder.Object] private readonly Menu menuUserGroups;
        #endregion

        private bool canPressEdit;
        private bool canPressDelete;
        private bool canPressAssign;

        public UserGroupsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {

        }

        private readonly List<RoleEntity> userGroupsList = new List<RoleEntity>();

        private UserGroupsView(BaseConnectionDataSource dataSource, Builder builder) : base(dataSource, builder.GetRawOwnedObject(nameof(UserGroupsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.menuUserGroups);

            TreeViewExportHelper.AddTreeViewExportMenus(this.menuUserGroups, this.tvUserGroups);

            // A row is shown when its name or its account full name contains the search text,
            // compared in lower case, and rows without a role entity are hidden. Empty search text
            // shows every role row, since any string contains the empty string.
            this.filteredModel.VisibleFunc = (model, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is RoleEntity role))
                    {
                        return false;
                    }

                    return (role.UserSecurity.Name.ToLower().Contains(this.txtSearch.Text.ToLower()))
                           || role.UserAccount.FullName.ToLower().Contains(this.txtSearch.Text.ToLower());
                };

            this.sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // The first load reads from the data source because useCache defaults to false, and
            // the first visible row is then selected so the button states start from a real
            // selection.
            RefreshUserGroups(false);
            if (this.tvUserGroups.Model.GetIterFirst(out var treeIter))
            {
                this.tvUserGroups.Selection.SelectIter(treeIter);
            }
        }

        /// <summary>
        /// List of Users Groups
        /// </summary>
        public RoleEntity[] UserGroups { get; private set; }

        #region Properties

        /// <summary>
        /// Currently, selected Users Groups
        /// </summary>
        private RoleEntity CurrentUserGroup
        {
            // Returns null when nothing is selected; the iterator belongs to the view's model, so
            // the entity is read from that model and not from storeUserGroups.
            get
            {
                if (!this.tvUserGroups.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as RoleEntity;
            }
        }

        /// <summary>
        /// Return the Currently selected User Groups 
        /// </summary>
        private string CurrentUserGroupId
        {
            get => this.CurrentUserGroup?.UserSecurity.ID.ToString();
            // Walks the view's model for the role whose security ID equals the value, ignoring
            // case, selects it and returns true to stop the walk. A null or empty value leaves the
            // selection unchanged, and a value that matches no visible row selects nothing.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                this.tvUserGroups.Model.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is RoleEntity role))
                    {
                        return false;
                    }

                    if (!string.Equals(role.UserSecurity.ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    this.tvUserGroups.Selection.SelectIter(iter);
                    return true;
                });
            }
        }

        #endregion

        #region Actions
        /// <summary>
        /// Shows an error and returns false on a failed save; otherwise logs an add or an edit and
        /// returns true. Any other result is neither logged nor reported.
        /// </summary>
        private bool ProcessSaveRole(RoleEntity userGroup, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Failed:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRole);
                    return false;
                case SaveDataRowResult.Added:
                    LogManager.LogRoleAdded(userGroup);
                    break;
                case SaveDataRowResult.Modified:
                    LogManager.LogRoleEdited(userGroup);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the Users Groups List
        /// </summary>
        /// <param name="forceRefresh"></param>
        /// <param name="useCache"></param>
        private void RefreshUserGroups(bool forceRefresh, bool useCache = false)
        {
            // Nothing is loaded when the current user lacks the modify right on roles or when the
            // web UI handles standard security management, so the list stays as it was.
            if (!this.DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Modify) ||
                DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Standard))
            {
                return;
            }

            if (forceRefresh)
            {
                // A forced refresh also resets the connection manager's cache before roles are
                // read.
                ConnectionManager.ResetCache();
            }

            // The selected ID is captured before the store is cleared, since clearing drops the
            // selection; it is reapplied after refiltering.
            Guid? currentSelection = CurrentUserGroupId.ToGuid();

            // With useCache true and forceRefresh false, the in-memory list is reused and only the
            // store is rebuilt.
            if (forceRefresh || !useCache)
            {
                this.userGroupsList.Clear();
                this.userGroupsList.AddRange(this.DataSource.Context.Role.GetAllRoles(true, false));
            }

            this.storeUserGroups.Clear();
            this.userGroupsList.ForEach(item =>
            {
                this.storeUserGroups.AppendValues(item.SmallImage.ToPixbuf(), item.UserSecurity.Name, item.UserAccount.FullName, item);
            });

            this.UserGroups = this.userGroupsList.ToArray();

            this.filteredModel.Refilter();
            // When nothing was selected, the null Guid? gives an empty string, and the setter then
            // leaves the selection alone.
            this.CurrentUserGroupId = currentSelection.ToString();
            OnRefreshNeeded();
        }
        #endregion

        #region State Management

        /// <summary>
        /// Control States Management
        /// </summary>
        private void SetControlStates()
        {
            var role = this.CurrentUserGroup;

            // Delete and edit are enabled for any selected role unless it is an administrator role
            // and the current user is not an administrator; assign also requires the entry to be
            // of type Role.
            this.butDelete.Sensitive = role != null &&
                                       (this.DataSource.Engine.Context.IsAdministrator ||
                                        !role.UserSecurity.IsAdministrator);

            this.butEdit.Sensitive = role != null &&
                                    (this.DataSource.Engine.Context.IsAdministrator ||
                                     !role.UserSecurity.IsAdministrator);

            this.butAssign.Sensitive = role != null && role.RoleType == RoleType.Role &&
                                     (this.DataSource.Engine.Context.IsAdministrator ||
                                      !role.UserSecurity.IsAdministrator);



            SetTrueStatesValues();
        }

        /// <summary>
        /// This is to avoid the state bypass
        /// </summary>
        private void SetTrueStatesValues()
        {
            // Each flag requires both sensitivity and visibility, so a hidden button blocks its
            // action even while it is sensitive.
            this.canPressDelete = this.butDelete.Sensitive && this.butDelete.Visible;
            this.canPressEdit = this.butEdit.Sensitive && this.butEdit.Visible;
            this.canPressAssign = this.butAssign.Sensitive && this.butAssign.Visible;
        }

        #endregion

        #region Events

        private void OnAdd(object sender, EventArgs args)
        {
            // An expired subscription stops the add before any entity is created.
            if (this.DataSource.IsExpired)
            {
                Kernel.UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            // The new role starts with a serialized CustomSecurity built with false and is saved
            // only when the dialog returns Ok; after the refresh, the new role's ID is selected.
            RoleEntity role = RoleEntity.Create();
            role.UserSecurity.CustomSecurity = SerializationManager.SaveObjectToString(new CustomSecurity(false));

            using (var window = new RoleInfoWindow(role, this.DataSource))
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var saveDataRowResult = this.DataSource.Security.SaveRole(role);
                this.ProcessSaveRole(role, saveDataRowResult);

                // The refresh happens whether or not ProcessSaveRole reported success.
                this.butRefresh.Click();

                this.CurrentUserGroupId = role.UserSecurity.ID.ToString();
            }
        }

        private void OnEdit(object sender, EventArgs args)
        {
            // The handler checks the canPress flag rather than the button, so a row activation
            // obeys the same rules as the Edit button.
            if (this.canPressEdit == false)
            {
                return;
            }

            var role = this.CurrentUserGroup;
            if (role is null)
            {
                return;
            }

            using (var window = new RoleInfoWindow(role, this.DataSource))
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var saveDataRowResult = this.DataSource.Security.SaveRole(role);
                this.ProcessSaveRole(role, saveDataRowResult);

                this.butRefresh.Click();
            }
        }

        private void OnAssign(object sender, EventArgs args)
        {
            if (this.canPressAssign == false)
            {
                return;
            }

            var role = this.CurrentUserGroup;
            if (role is null)
            {
                return;
            }

            // No save is made here; an Ok response only reloads the list.
            using (var window = new RoleInfoAssignWindow(role, this.DataSource))
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                this.butRefresh.Click();
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (this.canPressDelete == false)
            {
                return;
            }

            var userGroup = this.CurrentUserGroup;
            if (userGroup is null)
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRoleX, userGroup.UserSecurity.Name)) !=
                DialogResult.Yes)
            {
                return;
            }

            // The deletion is logged only when DeleteRole reports success, but the role is removed
            // from the local list and the list is reloaded in either case.
            if (this.DataSource.Security.DeleteRole(userGroup))
            {
                LogManager.LogRoleDeleted(userGroup);
            }

            this.userGroupsList.Remove(userGroup);
            // The forced reload tries to reselect the deleted role's ID, finds no row for it, and
            // so the first row is selected after it.
            RefreshUserGroups(true);

            //select first
            if (this.tvUserGroups.Model.GetIterFirst(out var treeIter))
            {
                this.tvUserGroups.Selection.SelectIter(treeIter);
            }
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshUserGroups(true);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Editing goes ahead only when a row is selected; OnEdit then checks canPressEdit as
            // well.
            if (!this.tvUserGroups.Selection.GetSelected(out var _))
            {
                return;
            }
            this.OnEdit(sender, args);
        }
        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            // Each text change reruns the visibility function over all rows.
            this.filteredModel.Refilter();
        }


        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUserGroupsButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only the right mouse button (button 3) opens the menu, and only while a role is
            // selected.
            if (args.Event.Button != 3)
            {
                return;
            }

            if (this.CurrentUserGroup == null)
            {
                return;
            }

            this.menuUserGroups.Popup();
        }
        #endregion
    }
}
