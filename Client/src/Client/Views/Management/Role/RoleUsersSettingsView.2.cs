/*
 * Lists the role's user assignments as checkable rows and writes the whole list back through the
 * data source's security on Save. LoadSettings fills the store once from GetRoleAssignments. The
 * select-all, unselect-all and toggle handlers then change only the membership column and leave
 * rows of administrator users as loaded. Save copies that column into the RoleAssignment object
 * kept in each row and sends all of them together.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Interfaces;
using static Daldevel.RemoteDesktopManager.Services.Extensions;

namespace Client.Views.Management.Role    
{
    public class RoleUsersSettingsView : Grid, ISettingPage    
    {
        /// <summary>
        /// Column 0 holds the membership checkbox and column 5 the RoleAssignment object; the
        /// columns between hold the image, name, full name and administrator icon appended in
        /// LoadSettings.
        /// </summary>
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;
#pragma warning disable CS0169
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;
        [Builder.Object] private readonly TreeView tvRoles;
        [Builder.Object] private readonly ListStore storeRoles;
#pragma warning restore CS0169

        private readonly BaseConnectionDataSource dataSource;
        private readonly RoleEntity role;

        public RoleUsersSettingsView(RoleEntity role, BaseConnectionDataSource dataSource) : this(role, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private RoleUsersSettingsView(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(RoleUsersSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.role = role;
            this.dataSource = dataSource;

            LoadSettings();
        }

        public bool Save()
        {
            var roles = new System.Collections.Generic.List<RoleAssignment>();
            // Returning false from the Foreach callback keeps GTK walking the rows; returning true
            // would stop it.
            storeRoles.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment assignment))
                {
                    return false; // continue
                }

                assignment.IsMember = (bool)storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                roles.Add(assignment);
                return false;
            });

            // Every assignment is sent, members and non-members alike, so the data source receives
            // each user's state and not only the checked ones.
            dataSource.Security.UpdateRoleUsers(role.ID, roles.ToArray(), null);
            return true;
        }

        private void LoadSettings()
        {
            var roleAssignment = dataSource.Security.GetRoleAssignments(role.ID, null);

            foreach (var assignment in roleAssignment)
            {
                // Row values follow the column order; the administrator icon is null for users who
                // are not administrators.
                storeRoles.AppendValues(assignment.IsMember, assignment.Image.ToPixbuf(), assignment.Name, assignment.FullName, assignment.IsAdministrator ? ImageResources.StatusCheckSmall.ToPixbuf() : null, assignment);
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                // Rows without an assignment and rows for administrator users are skipped, so
                // their checkbox stays as loaded.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment assignment) || assignment.IsAdministrator)
                {
                    return false; // continue
                }

                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment assignment) || assignment.IsAdministrator)
                {
                    return false; // continue
                }

                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);
                return false;
            });
        }

        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            // The toggled event carries the row as a path string, which must be turned into an
            // iterator; a path with no row ends the handler.
            if (!storeRoles.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            if (!(storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is bool isMember))
            {
                return;
            }

            // Administrator users cannot be toggled, matching the bulk handlers.
            if (!(storeRoles.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment assignment) || assignment.IsAdministrator)
            {
                return;
            }

            storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !isMember);
        }
    }
}
