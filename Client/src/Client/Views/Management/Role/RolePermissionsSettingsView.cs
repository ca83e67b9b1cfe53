/*
 * A GTK settings page that edits one role's add, edit and delete rights and its per-group view,
 * add, edit and delete permissions. The constructor loads the role's user security and its custom
 * security object into combo boxes and a group list store, then calls SetControlStates, which runs
 * again whenever the simplified check box, a right combo or the administrator option changes. Save
 * copies the combos and the group rows back into the role and stores deny lists of group IDs as
 * custom security XML. UserGroupInfos reports the IDs of the groups the role keeps rights on.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Linq;
using Client.Utils;

namespace Client.Views.Management.Role
{
    public class RolePermissionsSettingsView : Box, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Column of each right combo's model that holds its PermissionRightValue.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Columns of storeGroups; LoadSettings appends rows as image, name, view, add, edit,
        /// delete and the GroupInfoEntity, so columns 0 and 1 are the image and the name.
        /// </summary>
        private const int MODEL_COLUMN_CAN_VIEW = 2;
        private const int MODEL_COLUMN_CAN_ADD = 3;
        private const int MODEL_COLUMN_CAN_EDIT = 4;
        private const int MODEL_COLUMN_CAN_DELETE = 5;
        private const int MODEL_COLUMN_VALUE = 6;

        [Builder.Object]
        private readonly Frame frameRights;
        [Builder.Object]
        private readonly ComboBox cbCanAdd;
        [Builder.Object]
        private readonly ComboBox cbCanEdit;
        [Builder.Object]
        private readonly ComboBox cbCanDelete;
        [Builder.Object]
        private readonly Label lblAddInRoot;
        [Builder.Object]
        private readonly ComboBox cbCanAddInRoot;
        [Builder.Object]
        private readonly ListStore storeCanAddInRoot;
        [Builder.Object]
        private readonly CheckButton chkUseSimplifiedSecurity;
        [Builder.Object]
        private readonly TreeView tvGroups;
        [Builder.Object]
        private readonly ListStore storeGroups;
        [Builder.Object]
        private readonly TreeView tvGroupsSimplified;
        [Builder.Object]
        private readonly ListStore storeGroupsSimplified;

        private readonly RoleEntity role;
        private readonly ISecurityManager manager;
        /// <summary>
        /// Group IDs passed in by the caller; they are read only in LoadGroups, to mark which
        /// groups start out visible to the role.
        /// </summary>
        private readonly Guid[] userGroupsInfos;
        /// <summary>
        /// Loaded from the role, then updated through OptionChanged; while true, the right combos
        /// are forced to Allow and the group lists are disabled.
        /// </summary>
        private bool isAdministrator;

        /// <summary>
        /// Returns true when a group belongs in the deny list being built by SaveDenyList.
        /// </summary>
        private delegate bool DenyDelegate(GroupInfoEntity entity);

        public RolePermissionsSettingsView(RoleEntity role, ISecurityManager manager, Guid[] userGroupInfos) : this(role, manager, userGroupInfos, BuilderHelper.CreateBuilder()) { }

        private RolePermissionsSettingsView(RoleEntity role, ISecurityManager manager, Guid[] userGroupInfos, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the [Builder.Object] fields, so it must run before LoadSettings
            // touches any widget.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.role = role;
            this.manager = manager;
            this.userGroupsInfos = userGroupInfos;
            this.LoadSettings();
            this.SetControlStates();

            // When the SQL data source does not allow rights propagation by role, the rights frame
            // is hidden, and Save and SetControlStates treat every right as enabled.
            this.frameRights.Visible = !this.SqlAndUnavailable;

            // The handlers are attached only after loading, so filling the combos in LoadSettings
            // does not run SetControlStates.
            this.chkUseSimplifiedSecurity.Toggled += (sender, args) => this.SetControlStates();
            this.cbCanAdd.Changed += (sender, args) => this.SetControlStates();
            this.cbCanEdit.Changed += (sender, args) => this.SetControlStates();
            this.cbCanDelete.Changed += (sender, args) => this.SetControlStates();
        }

        public Guid[] UserGroupInfos
        {
            // Reads the View, Add, Edit and Delete properties of the GroupInfoEntity in each row,
            // not the check-box columns, so toggles show up here only once Save has copied them
            // onto the entities.
            get
            {
                // Administrators report no groups at all.
                if (this.isAdministrator)
                    return Array.Empty<Guid>();

                var groups = new System.Collections.Generic.List<GroupInfoEntity>();
                this.storeGroups.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, MODEL_COLUMN_VALUE) is GroupInfoEntity groupInfo)
                        groups.Add(groupInfo);

                    return false;
                });

                // In simplified mode only View counts; otherwise a group is kept if any of its
                // four flags is set.
                if (this.chkUseSimplifiedSecurity.Active)
                    return groups.ToArray().Where(g => g.View).Select(g => g.ID).ToArray();

                return groups.ToArray().Where(g => g.View || g.Add || g.Edit || g.Delete).Select(g => g.ID).ToArray();
            }
        }

        private bool CanAdd
        {
            // True only when the combo's selected value is Allow; the setter selects the Allow row
            // for true and the Undefined row for false.
            get => this.GetPermissionRightValue(this.cbCanAdd) == PermissionRightValue.Allow;
            set => this.SetPermissionRightValue(this.cbCanAdd, value);
        }

        private bool CanEdit
        {
            get => this.GetPermissionRightValue(this.cbCanEdit) == PermissionRightValue.Allow;
            set => this.SetPermissionRightValue(this.cbCanEdit, value);
        }

        private bool CanDelete
        {
            get => this.GetPermissionRightValue(this.cbCanDelete) == PermissionRightValue.Allow;
            set => this.SetPermissionRightValue(this.cbCanDelete, value);
        }

        /// <summary>
        /// True when the combo's value is Undefined, which includes the case where no row is
        /// selected.
        /// </summary>
        private bool CanAddInRoot => this.GetPermissionRightValue(this.cbCanAddInRoot) == PermissionRightValue.Undefined;

        private bool SqlAndUnavailable => this.manager.DataSourceType == DataSourceType.DatabaseSQL && !ConnectionManager.DataSourceSettings.AllowRightsPropagationByRole;

        /// <summary>
        /// Always returns true. The custom security object is fetched once, changed in place, and
        /// written back as XML at the end.
        /// </summary>
        public bool Save()
        {
            var customSecurity = this.role.UserSecurity.GetCustomSecurityObject();

            this.role.UserSecurity.CanAdd = this.CanAdd;
            this.role.UserSecurity.CanEdit = this.CanEdit;
            this.role.UserSecurity.CanDelete = this.CanDelete;
            // Administrators never get the add-in-root denial, whatever the combo shows.
            customSecurity.DenyAddInRoot = !this.CanAddInRoot && !this.isAdministrator;

            // A right that is not Allow still counts as enabled when SqlAndUnavailable holds,
            // which keeps the deny lists from listing every visible group.
            bool sqlAndUnavailable = this.SqlAndUnavailable;
            bool enableAdd = this.CanAdd || sqlAndUnavailable;
            bool enableEdit = this.CanEdit || sqlAndUnavailable;
            bool enableDelete = this.CanDelete || sqlAndUnavailable;

            var groups = new System.Collections.Generic.List<GroupInfoEntity>();
            this.storeGroups.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is GroupInfoEntity groupInfo))
                    return false;

                // Copies the check-box state of the row onto its GroupInfoEntity before the deny
                // lists are built from those entities.
                groupInfo.View = (bool)this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_VIEW);
                groupInfo.Add = (bool)this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_ADD);
                groupInfo.Edit = (bool)this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_EDIT);
                groupInfo.Delete = (bool)this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_DELETE);

                groups.Add(groupInfo);

                return false;
            });

            // For example, with add enabled, a group with View set and Add cleared is written to
            // DenyAdd; with add not enabled, every group with View set is written.
            customSecurity.DenyAdd = this.SaveDenyList(g => !g.Add, enableAdd, groups.ToArray());
            customSecurity.DenyEdit = this.SaveDenyList(g => !g.Edit, enableEdit, groups.ToArray());
            customSecurity.DenyDelete = this.SaveDenyList(g => !g.Delete, enableDelete, groups.ToArray());

            this.role.UserSecurity.CustomSecurity = customSecurity.ToXml();

            return true;
        }

        /// <summary>
        /// Only the "isAdministrator" option with a bool value is handled; any other name or value
        /// type is ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "isAdministrator" && option is bool)
            {
                var newValue = (bool)option;

                this.isAdministrator = newValue;
                this.SetControlStates();
            }
        }

        private void LoadSettings()
        {
            var customSecurity = this.role.UserSecurity.GetCustomSecurityObject();

            // Value list passed to PopulateLocalized together with a selection predicate for the
            // three right combos.
            PermissionRightValue[] permissionRightValues =
            {
                PermissionRightValue.Inherited,
                PermissionRightValue.Deny
            };
            this.cbCanAdd.PopulateLocalized<PermissionRightValue>(value => value == PermissionRightValue.Undefined, permissionRightValues);
            this.cbCanEdit.PopulateLocalized<PermissionRightValue>(value => value == PermissionRightValue.Undefined, permissionRightValues);
            this.cbCanDelete.PopulateLocalized<PermissionRightValue>(value => value == PermissionRightValue.Undefined, permissionRightValues);
            // The predicate matches the enum member whose integer value is 1 when DenyAddInRoot is
            // set, and 0 otherwise.
            this.cbCanAddInRoot.PopulateLocalized<PermissionRightValue>(value => (int)value == (customSecurity.DenyAddInRoot ? 1 : 0),
                new []{PermissionRightValue.Inherited, PermissionRightValue.Allow});

            this.chkUseSimplifiedSecurity.Active = customSecurity.IsSimplifiedSecurity;

            // Must be set before LoadGroups, which passes it to SecurityManager.IsDenied.
            this.isAdministrator = this.role.UserSecurity.IsAdministrator;

            this.CanAdd = this.role.UserSecurity.CanAdd;
            this.CanEdit = this.role.UserSecurity.CanEdit;
            this.CanDelete = this.role.UserSecurity.CanDelete;

            // All three flags are passed as true, so the group rights come only from the deny
            // lists.
            foreach (var info in this.LoadGroups(true, true, true))
            {
                this.storeGroups.AppendValues(info.SmallImage.ToPixbuf(), info.Name, info.View, info.Add, info.Edit, info.Delete, info);
            }
        }

        /// <summary>
        /// Returns an empty array when the manager has no groups. Groups are sorted by name; groups
        /// listed in userGroupsInfos get View set and each right set when it is not denied and its
        /// flag is true. Other groups keep the flags the manager returned.
        /// </summary>
        private GroupInfoEntity[] LoadGroups(bool canAdd, bool canEdit, bool canDelete)
        {
            var groups = this.manager.GetAllGroupInfos();

            if (ArrayUtils.IsNullOrEmpty(groups))
                return Array.Empty<GroupInfoEntity>();

            groups = groups.OrderBy(g => g.Name).ToArray();

            foreach (var group in groups)
            {
                // Array.IndexOf throws on a null array, so userGroupsInfos must not be null when
                // groups exist.
                if (Array.IndexOf(this.userGroupsInfos, group.ID) > -1)
                {
                    group.View = true;

                    var customSecurity = this.role.UserSecurity.GetCustomSecurityObject();

                    group.Add = !SecurityManager.IsDenied(group.ID, this.isAdministrator, customSecurity.DenyAdd) && canAdd;
                    group.Edit = !SecurityManager.IsDenied(group.ID, this.isAdministrator, customSecurity.DenyEdit) && canEdit;
                    group.Delete = !SecurityManager.IsDenied(group.ID, this.isAdministrator, customSecurity.DenyDelete) && canDelete;
                }
            }

            return groups;
        }

        private void SetControlStates()
        {
            // Setting the combos here can raise their Changed handlers and run this method again.
            if (this.isAdministrator)
            {
                this.CanAdd = true;
                this.CanEdit = true;
                this.CanDelete = true;
            }

            this.cbCanDelete.Sensitive = !this.isAdministrator;
            this.cbCanEdit.Sensitive = !this.isAdministrator;
            this.cbCanAdd.Sensitive = !this.isAdministrator;
            // The add-in-root label and combo appear only for non-administrators whose add right
            // is Allow.
            this.lblAddInRoot.Visible = this.cbCanAddInRoot.Visible = !this.isAdministrator && this.CanAdd;

            this.tvGroups.Sensitive = !this.isAdministrator;
            this.tvGroupsSimplified.Sensitive = !this.isAdministrator;
            // Only one of the two group lists is visible at a time, chosen by the simplified check
            // box.
            this.tvGroups.Visible = !this.chkUseSimplifiedSecurity.Active;
            this.tvGroupsSimplified.Visible = this.chkUseSimplifiedSecurity.Active;

            bool sqlAndUnavailable = this.SqlAndUnavailable;
            // The cells for add, edit and delete become editable under the same condition Save
            // uses to decide whether that right is enabled.
            this.tvGroups.Columns[3].Cells[0].Sensitive = this.CanAdd || sqlAndUnavailable;
            this.tvGroups.Columns[4].Cells[0].Sensitive = this.CanEdit || sqlAndUnavailable;
            this.tvGroups.Columns[5].Cells[0].Sensitive = this.CanDelete || sqlAndUnavailable;
        }

        private string[] SaveDenyList(DenyDelegate deny, bool enabled, GroupInfoEntity[] groupInfos)
        {
            // Simplified security and an empty group list both store an empty deny list.
            if (this.chkUseSimplifiedSecurity.Active || ArrayUtils.IsNullOrEmpty(groupInfos))
                return Array.Empty<string>();

            // Groups without View are never listed, so hiding a group never also denies it a
            // right.
            return groupInfos.Where(g => g.View && (!enabled || deny(g))).Select(g => g.ID.ToString()).ToArray();
        }

        private PermissionRightValue GetPermissionRightValue(ComboBox combo)
        {
            // A combo with no selected row reads as Undefined.
            if (combo.GetActiveIter(out var iter))
            {
                return (PermissionRightValue)combo.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return PermissionRightValue.Undefined;
        }

        private void SetPermissionRightValue(ComboBox combo, bool value)
        {
            // A model that is not a ListStore leaves the selection unchanged.
            if (!(combo.Model is ListStore store))
                return;

            var permissionRightValue = value ? PermissionRightValue.Allow : PermissionRightValue.Undefined;

            // Selects the first row whose value equals the target and stops there; if no row
            // matches, the selection stays as it is.
            store.Foreach((model, path, iter) =>
            {
                if (!permissionRightValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                    return false;

                combo.SetActiveIter(iter);

                return true;
            });
        }

        /// <summary>
        /// Clearing View also clears add, edit and delete. Setting it sets all three only in
        /// simplified mode; otherwise they stay as they were.
        /// </summary>
        private void OnToggleView(object sender, ToggledArgs args)
        {
            if (!this.storeGroups.GetIterFromString(out var iter, args.Path))
                return;

            if (this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_VIEW) is bool isCanView)
            {
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_VIEW, !isCanView);

                if (isCanView)
                {
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_ADD, false);
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_EDIT, false);
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_DELETE, false);
                }
                else if (this.chkUseSimplifiedSecurity.Active)
                {
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_ADD, true);
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_EDIT, true);
                    this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_DELETE, true);
                }
            }
        }

        /// <summary>
        /// The add, edit and delete toggles flip their own column and always set View, even when
        /// the right is being cleared, so a row with any right never loses View this way.
        /// </summary>
        private void OnToggleAdd(object sender, ToggledArgs args)
        {
            if (!this.storeGroups.GetIterFromString(out var iter, args.Path))
                return;

            if (this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_ADD) is bool canAdd)
            {
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_ADD, !canAdd);
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_VIEW, true);
            }
        }

        private void OnToggleEdit(object sender, ToggledArgs args)
        {
            if (!this.storeGroups.GetIterFromString(out var iter, args.Path))
                return;

            if (this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_EDIT) is bool canEdit)
            {
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_EDIT, !canEdit);
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_VIEW, true);
            }
        }

        /// <summary>
        /// Same pattern as the add and edit toggles, applied to the delete column.
        /// </summary>
        private void OnToggleDelete(object sender, ToggledArgs args)
        {
            if (!this.storeGroups.GetIterFromString(out var iter, args.Path))
                return;

            if (this.storeGroups.GetValue(iter, MODEL_COLUMN_CAN_DELETE) is bool canDelete)
            {
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_DELETE, !canDelete);
                this.storeGroups.SetValue(iter, MODEL_COLUMN_CAN_VIEW, true);
            }
        }
    }
}
