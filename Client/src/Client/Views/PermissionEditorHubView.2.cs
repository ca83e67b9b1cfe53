/*
 * Shows a one-line summary of the user and group names in the current role's hub permissions, and
 * opens a dialog with the role's own permission. SetControlStates fills the label from
 * GetUsersAndGroupsNames and greys it out when the text is empty. GetUsersAndGroupsNames resolves
 * missing names by ID and caches them on each permission, so later calls skip the lookup.
 */
namespace Client.Views
{
	using System;
	using System.Linq;
	using Client.Helpers;
	using Client.Utils;
	using Client.Windows.Permissions;
	using Daldevel.Hub.Clients;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Models;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.Utils;
	using Gdk;
	using Gtk;
	using RDM = Daldevel.RemoteDesktopManager;

	public class PermissionEditorHubView : BasePermissionEditorHub
	{
		#region Private Fiels and Constructors

		[UI] readonly Label lblValue = null;
		[UI] readonly Label lblRoles = null;
		[UI] readonly LinkButton btnRoles = null;
		[UI] readonly Button butInfo = null;
		[UI] readonly Button butGrantPermission = null;
		[UI] readonly TreeStore store = null;

		UserListItem[] users;

		public PermissionEditorHubView() : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/PermissionEditorHubView.cs"))
		{
		}

		private PermissionEditorHubView(Builder builder) : base(builder.GetRawOwnedObject(nameof(PermissionEditorHubView)))
		{
			builder.Autoconnect(this);
			this.Translate();
		}

		#endregion
		public override void SetControlStates()
		{
			base.SetControlStates();

			lblRoles.Text = GetUsersAndGroupsNames();
			// An empty string, with no permissions or no resolvable names, leaves the label
			// insensitive.
			lblRoles.Sensitive = !string.IsNullOrEmpty(lblRoles.Text);
		}
		

		#region Widgets handlers

		void InfoClicked(object sender, EventArgs args)
		{
			using var d = new GrantCustomHubPermissionsWindow(this.Role.Permission, true)
			{
				Title = $"{LocalizationManager.GetUIText(this.Role.Name)} {RDM.Properties.UIResources.lblPermissions}"
			};
			d.Run();
		}

		string GetUsersAndGroupsNames()
		{
			string name = string.Empty;

			// Group entries come before user entries, and each name is followed by "; ".
			foreach (var permission in this.CurrentRoleGroupsPermissions.Concat(this.CurrentRoleUsersPermissions))
			{
				// The length is checked before the next name is added, so the text can pass 75
				// characters by a whole name. For example, 70 characters plus a 10-character entry
				// gives 80, and the next pass returns those 80 characters followed by "...". If
				// the limit is passed on the last entry, the loop ends and no "..." is added.
				if (name.Length > 75)
				{
					if (name.Substring(name.Length - 3).Equals("...")) return name;
					return name + "...";
				}

				if (!string.IsNullOrEmpty(permission.UserOrGroupName))
				{
					name += $"{permission.UserOrGroupName}; ";
				}
				else
				{
					// Users are searched before groups, and an ID that matches neither adds
					// nothing to the text.
					var user = allUsers.FirstOrDefault(u => u.ID == permission.UserOrGroupID.ToGuid());
					if (user != null)
					{
						// The name is stored on the permission object so later calls take the
						// first branch.
						permission.UserOrGroupName = user.Name;
						name += $"{permission.UserOrGroupName}; ";
					}
					else
					{
						var group = allGroups.FirstOrDefault(g => g.Id == permission.UserOrGroupID.ToGuid());
						if (group != null)
						{
							permission.UserOrGroupName = group.Name;
							name += $"{permission.UserOrGroupName}; ";
						}
					}
				}
			}

			return name;
		}
		#endregion
	}
}
