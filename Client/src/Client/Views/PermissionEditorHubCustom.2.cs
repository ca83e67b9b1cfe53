/*
 * Lists the custom hub permissions of the current role's users and groups as rows in a tree and
 * lets one row be edited in a dialog. SetControlStates rebuilds the tree store from both
 * permission collections. Activating a row opens the dialog, writes its result back into the
 * collection that holds the selected entry, and then RefreshData rebuilds the list and the store.
 */
namespace Client.Views
{
	using System.Collections.Generic;
	using System.Linq;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.Utils;
	using Gdk;
	using Client.Helpers;
	using Client.Utils;
	using Client.Windows.Permissions;
	using Gtk;

	public class PermissionEditorHubCustom : BasePermissionEditorHub
	{
		#region Private Fiels and Constructors

		[UI] readonly TreeView tvRoles = null;
		[UI] readonly TreeStore storeRoles = null;

		public PermissionEditorHubCustom() : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/PermissionEditorHubCustom.cs"))
		{
		}

		/// <summary>
		/// Holds the user permissions followed by the group permissions, refilled on each
		/// RefreshData.
		/// </summary>
		readonly List<HubEntryPermission> list = new List<HubEntryPermission>();

		private PermissionEditorHubCustom(Builder builder) : base(builder.GetRawOwnedObject(nameof(PermissionEditorHubCustom)))
		{
			builder.Autoconnect(this);
			this.Translate();
		}

		#endregion

		public override void SetControlStates()
		{
			base.SetControlStates();

			// The store is cleared first because this method runs again after every edit, and old
			// rows would otherwise stay next to the new ones.
			storeRoles.Clear();

			foreach (var currentRoleUsersPermission in this.CurrentRoleUsersPermissions)
			{
				// If no user has this ID, the name is null and the row is still appended, keeping
				// the permission object as its second value.
				var username = allUsers.FirstOrDefault(u => u.ID.Equals(currentRoleUsersPermission.UserOrGroupID.ToGuid()))?.Name;
				storeRoles.AppendValues(username, currentRoleUsersPermission);
			}
			foreach (var currentRoleGroupsPermission in this.CurrentRoleGroupsPermissions)
			{
				var username = allGroups.FirstOrDefault(u => u.Id.Equals(currentRoleGroupsPermission.UserOrGroupID.ToGuid()))?.Name;
				storeRoles.AppendValues(username, currentRoleGroupsPermission);
			}
		}

		void RefreshData()
		{
			this.list.Clear();
			this.list.AddRange(this.CurrentRoleUsersPermissions);
			this.list.AddRange(this.CurrentRoleGroupsPermissions);
			SetControlStates();
		}

		void OnRowActivated(object sender, RowActivatedArgs args)
		{
			var selectedValue = tvRoles.GetSelectedValue<HubEntryPermission>();

			using var dialog = new GrantCustomHubPermissionsWindow(selectedValue, false)
			{
				Title = UIResources.gbApplyCustomPermissions
			};
			
			// Any response other than Ok, such as Cancel or closing the window, leaves both
			// collections unchanged.
			if ((ResponseType)dialog.Run() != ResponseType.Ok)
			{
				return;
			}

			// The user collection is searched first, and a result of -1 means the entry is treated
			// as a group permission instead.
			var myIndex = this.CurrentRoleUsersPermissions.IndexOf(selectedValue);

			if (myIndex == -1)
			{
				myIndex = this.CurrentRoleGroupsPermissions.IndexOf(selectedValue);
				CurrentRoleGroupsPermissions[myIndex] = dialog.SetCustomEntryPermission();
				this.RefreshData();
				return;
			}

			// The result replaces the entry at the same index, so the order of rows stays the same
			// after the refresh.
			CurrentRoleUsersPermissions[myIndex] = dialog.SetCustomEntryPermission();
			this.RefreshData();
		}
	}
}
