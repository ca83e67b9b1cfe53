/*
 * Shows a modal dialog that lists the user and group assignments of one role, each row with a
 * membership checkbox, and sends the whole list back when OK is pressed. The constructor loads the
 * assignments from the data source's Security service into a ListStore. The tree view reads that
 * store through a filter model and then a sort model. Each row keeps its RoleAssignment object in
 * the last column, and the toggle, select-all and unselect-all handlers change that object
 * together with the checkbox value. OnOk gathers those objects from the store and passes them to
 * UpdateRoleUsers, so the changes made by the handlers are what gets saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Management.Role
{
	/// <summary>
	/// Edits which users or groups belong to a role; rows flagged as administrators are listed, but
	/// their membership cannot be changed from this dialog.
	/// </summary>
	public class RoleInfoAssignWindow : BaseModalDialog
	{
        /// <summary>
        /// Store columns: 0 member flag, 1 icon, 2 name, 3 full name, 4 admin icon, 5
        /// RoleAssignment object.
        /// </summary>
        private const int MODEL_COLUMN_MEMBER = 0;
        /// <summary>
        /// The name column is the initial sort column; the member and admin columns get custom
        /// comparers in the constructor.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 2;
        private const int MODEL_COLUMN_ADMIN = 4;
        private const int MODEL_COLUMN_VALUE = 5;

        /// <summary>
        /// Builder.Autoconnect fills these fields from the UI definition; the tree view shows
        /// storeUserGroups through filterModel and then sortModel, which is why OnMemberToggle
        /// converts iterators twice.
        /// </summary>
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly TreeView tvUserGroups;
        [Builder.Object] private readonly ListStore storeUserGroups;
        [Builder.Object] private readonly TreeModelFilter filterModel;
        [Builder.Object] private readonly TreeModelSort sortModel;

        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// The role being edited: its ID keys both the load and the update call, and its
        /// UserSecurity.Name fills the name entry.
        /// </summary>
        private readonly UserEntity roleInfo;


		/// <summary>
		/// Each dialog instance gets its own builder, so its widgets and store are not shared with
		/// another instance.
		/// </summary>
		public RoleInfoAssignWindow(UserEntity roleInfo, BaseConnectionDataSource dataSource) : this(roleInfo, dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private RoleInfoAssignWindow(UserEntity roleInfo, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("RoleInfoAssignWindow"))
		{
			// Autoconnect assigns the Builder.Object fields, so it has to run before any of them
			// is used below.
			builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;
			this.roleInfo = roleInfo;

            // Member sort is reversed, so members come first; rows whose value is not a bool
            // compare as equal.
            this.sortModel.SetSortFunc(MODEL_COLUMN_MEMBER, (model, iter1, iter2) =>
                                       {
                                           if (!(model.GetValue(iter1, MODEL_COLUMN_MEMBER) is bool isMember1) ||
                                               !(model.GetValue(iter2, MODEL_COLUMN_MEMBER) is bool isMember2))
                                           {
                                               return 0;
                                           }

                                           // Example: a member row against a non-member row gives
                                           // false.CompareTo(true) = -1, so the member row sorts
                                           // first when the order is ascending.
                                           return isMember2.CompareTo(isMember1);
                                       });
			// The admin column holds only an icon, so sorting reads IsAdministrator from the
			// RoleAssignment object in column 5.
			this.sortModel.SetSortFunc(MODEL_COLUMN_ADMIN, (model, iter1, iter2) =>
			                                               {
				                                               if (!(model.GetValue(iter1, MODEL_COLUMN_VALUE) is RoleAssignment self1) ||
				                                                   !(model.GetValue(iter2, MODEL_COLUMN_VALUE) is RoleAssignment self2))
				                                               {
					                                               return 0;
				                                               }

				                                               // The operands are swapped in the same way, so
				                                               // administrators come first in ascending order.
				                                               return self2.IsAdministrator.CompareTo(self1.IsAdministrator);
			                                               });
            // Rows start out ordered by name ascending; the two comparers above apply only when
            // column 0 or column 4 becomes the sort column.
            this.sortModel.SetSortColumnId(MODEL_COLUMN_NAME, SortType.Ascending);

            // The name entry shows the role's security name.
            this.txtName.Text = this.roleInfo.UserSecurity.Name;

            // Null is passed as the second argument to both GetRoleAssignments and
            // UpdateRoleUsers.
            foreach (RoleAssignment roleAssignment in this.dataSource.Security.GetRoleAssignments(this.roleInfo.ID, null)
                                                              .OrderBy(e => e.Name))
            {
                // Values are appended in the column order given above; a non-administrator row
                // gets null instead of the admin icon.
                this.storeUserGroups.AppendValues(roleAssignment.IsMember,
                                                  roleAssignment.Image.ToPixbuf(), roleAssignment.Name,
                                                  roleAssignment.FullName,
                                                  roleAssignment.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                                                  roleAssignment);
            }

            // Selects the first row of the sorted view, if there is one; an empty list selects
            // nothing.
            if (this.tvUserGroups.Model.GetIterFirst(out TreeIter firstIter))
            {
                this.tvUserGroups.Selection.SelectIter(firstIter);
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            // Foreach walks the store itself, not the sorted view, so rows hidden by the filter
            // are selected as well.
            this.storeUserGroups.Foreach((model, path, iter) =>
                                         {
                                             // Administrators are skipped, so bulk select leaves
                                             // their membership unchanged; returning false keeps
                                             // Foreach going.
                                             if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment
                                                       roleAssignment) ||
                                                 roleAssignment.IsAdministrator)
                                             {
                                                 return false;
                                             }

                                             // The entity and the checkbox column are both updated
                                             // because OnOk reads the entity, not the column.
                                             roleAssignment.IsMember = true;
                                             model.SetValue(iter, MODEL_COLUMN_MEMBER, true);

                                             return false;
                                         });
        }

        /// <summary>
        /// Administrators keep their membership here as well.
        /// </summary>
        private void OnUnselectAll(object sender, EventArgs args)
        {
            // This also walks the whole store, including rows the filter hides, and returns false
            // so that every row is visited.
            this.storeUserGroups.Foreach((model, path, iter) =>
                                         {
                                             if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment
                                                       roleAssignment) ||
                                                 roleAssignment.IsAdministrator)
                                             {
                                                 return false;
                                             }

                                             roleAssignment.IsMember = false;
                                             model.SetValue(iter, MODEL_COLUMN_MEMBER, false);

                                             return false;
                                         });
        }

        private void OnOk(object sender, EventArgs args)
        {
            List<RoleAssignment> roleAssignments = new List<RoleAssignment>();

            // Every assignment is sent, not only changed ones, so the server receives the full
            // membership state.
            this.storeUserGroups.Foreach((model, path, iter) =>
                                         {
                                             // Rows whose value column does not hold a
                                             // RoleAssignment are left out of the update.
                                             if (model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment
                                                 roleAssignment)
                                             {
                                                 roleAssignments.Add(roleAssignment);
                                             }

                                             return false;
                                         });

            // Sends the role ID with every collected assignment; an empty store gives an empty
            // array.
            this.dataSource.Security.UpdateRoleUsers(this.roleInfo.ID, roleAssignments.ToArray(), null);
            // The Ok response goes to the caller before the dialog is hidden; if UpdateRoleUsers
            // throws, neither line runs and the dialog stays open.
            this.Respond(ResponseType.Ok);
			this.Hide();
		}

        /// <summary>
        /// The path refers to the sorted view; it is converted through the filter to the
        /// underlying store.
        /// </summary>
        private void OnMemberToggle(object sender, ToggledArgs args)
        {
            // If the path no longer matches a row in the sorted view, the toggle does nothing.
            if (!this.sortModel.GetIterFromString(out TreeIter sortIter, args.Path))
            {
                return;
            }

            // The sort iterator is converted to a filter iterator and then to a store iterator,
            // because the values below are read from and written to the store directly.
            TreeIter current = this.filterModel.ConvertIterToChildIter(this.sortModel.ConvertIterToChildIter(sortIter));

            if (!(this.storeUserGroups.GetValue(current, MODEL_COLUMN_MEMBER) is bool isMember))
            {
                return;
            }

            // Toggling an administrator row is ignored.
            if (!(storeUserGroups.GetValue(current, MODEL_COLUMN_VALUE) is RoleAssignment roleAssignment) ||
                roleAssignment.IsAdministrator)
            {
                return;
            }

            // The new state is the inverse of the stored checkbox value; it is set on the entity
            // first and then copied to the column, so OnOk and the view agree.
            roleAssignment.IsMember = !isMember;
            this.storeUserGroups.SetValue(current, MODEL_COLUMN_MEMBER, roleAssignment.IsMember);
        }
	}
}
