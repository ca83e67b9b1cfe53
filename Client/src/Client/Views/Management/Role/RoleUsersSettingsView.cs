/*
 * Lists every assignment returned by GetRoleAssignments for one role in a check-box list and sends
 * the membership choices back in Save. Each row of storeRoles holds, in order, the membership
 * flag, image, name, full name, an administrator icon and the RoleAssignment object itself, so
 * only columns 0 and 5 are read back. The select-all, unselect-all and single-toggle handlers
 * change only column 0 and leave rows flagged as administrator untouched. Save copies column 0
 * into each object's IsMember and passes the whole list, members and non-members alike, to
 * UpdateRoleUsers.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Action = System.Action;

namespace Client.Views.Management.Role
{
    public class RoleUsersSettingsView : BaseView, ISettingPage
    {
        /// <summary>
        /// These indexes must match the order of the values given to AppendValues in LoadSettings.
        /// </summary>
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;

        // Common
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;

        [Builder.Object] private readonly TreeView tvRoles;
        [Builder.Object] private readonly ListStore storeRoles;

        private readonly RoleEntity role;
        private readonly BaseConnectionDataSource dataSource;

        public RoleUsersSettingsView(RoleEntity role, BaseConnectionDataSource dataSource) : this(role, dataSource, BuilderHelper.CreateBuilder(Helpers.MethodHelper.GetThisFilePath())) { }

        private RoleUsersSettingsView(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("RoleUsersSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.role = role;
            this.dataSource = dataSource;

            this.LoadSettings();
        }

        public bool Save()
        {
            var roles = new System.Collections.Generic.List<RoleAssignment>();

            // Returning false from the callback keeps Foreach walking the list; returning true
            // would stop it at that row.
            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleAssignment;

                                        if (value is null)
                                        {
                                            return false;
                                        }

                                        // IsMember is overwritten on the stored object, so the
                                        // array passed to UpdateRoleUsers reflects the current
                                        // check state of every row, not just the checked ones.
                                        value.IsMember = (bool)this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                                        roles.Add(value);
                                        return false;
                                    });

            // Set roles
            this.dataSource.Security.UpdateRoleUsers(this.role.ID, roles.ToArray());
            return true;
        }

        private void LoadSettings()
        {
            foreach (var roleAssignment in this.dataSource.Security.GetRoleAssignments(this.role.ID))
            {
                // The administrator column gets the success icon for administrator assignments and
                // null otherwise, which leaves that cell empty.
                this.storeRoles.AppendValues(
                                             roleAssignment.IsMember,
                                             roleAssignment.Image.ToPixbuf(),
                                             roleAssignment.Name,
                                             roleAssignment.FullName,
                                             roleAssignment.IsAdministrator ? ImageResources.GetSvgSmallImage(SvgNames.Success).ToPixbuf() : null,
                                             roleAssignment);
            }
        }

        /// <summary>
        /// Rows flagged as administrator are skipped, so their check state stays as loaded even
        /// after select all.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleAssignment;

                                        if (value is null || value.IsAdministrator)
                                        {
                                            return false;
                                        }

                                        model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);
                                        return false;
                                    });
        }

        /// <summary>
        /// Administrator rows are skipped here too, so unselect all cannot remove them.
        /// </summary>
        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleAssignment;

                                        if (value is null || value.IsAdministrator)
                                        {
                                            return false;
                                        }

                                        model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);
                                        return false;
                                    });
        }

        /// <summary>
        /// Turns the toggled cell's path string back into a row. The handler returns quietly if the
        /// path, the flag or the stored object cannot be read, and administrator rows cannot be
        /// flipped, which matches the bulk handlers.
        /// </summary>
        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            if (!this.storeRoles.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            if (this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is not bool enabled)
            {
                return;
            }

            if (this.storeRoles.GetValue(iter, MODEL_COLUMN_VALUE) is not RoleAssignment value)
            {
                return;
            }

            if (value.IsAdministrator)
            {
                return;
            }

            // The new value is the inverse of the stored flag, so a checked row becomes unchecked;
            // the cell shows the change by reading the model.
            this.storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !enabled);
        }
    }
}
