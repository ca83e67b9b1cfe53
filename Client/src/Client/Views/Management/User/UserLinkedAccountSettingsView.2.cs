/*
 * Lets an administrator link a user to another user's account through a combo box on a GTK grid
 * page. The constructor binds the widgets, translates them, and fills the list through LoadUsers.
 * Save writes the selected ID only when the data source supports linked accounts. OnClear clears
 * the selection.
 */
using System;

using Client.Helpers;
using Client.Interfaces;
using Client.Utils;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Views.Management.User
{
	using DataSources = Daldevel.RemoteDesktopManager.Business.DataSources;

	public class UserLinkedAccountSettingsView : Grid, ISettingPage
	{
		[UI] private readonly ComboBox cbLinkedUser;

		private readonly DataSources.BaseConnectionDataSource dataSource;
		private readonly UserEntity user;

		public UserLinkedAccountSettingsView(UserEntity user, DataSources.BaseConnectionDataSource dataSource)
			: this(user, dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private UserLinkedAccountSettingsView(UserEntity user, DataSources.BaseConnectionDataSource dataSource, Builder builder)
			: base(builder.GetRawOwnedObject(nameof(UserLinkedAccountSettingsView)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.user = user;
			this.dataSource = dataSource;

			LoadUsers();
		}

		#region Public Methods

		public bool Save()
		{
			// Returns true without writing anything, so an unsupported data source never blocks
			// saving and the existing link is kept.
			if (!dataSource.Security.IsLinkedAccountSupported)
				return true;

			user.UserSecurity.LinkedAccountID = cbLinkedUser.GetSelectedValue<Guid?>();
			return true;
		}

		#endregion

		#region Private Methods

		private void LoadUsers()
		{
			// Excludes the edited user, so a user cannot be linked to their own account.
			var users = UserManager.GetUserNamesForComboBox(
				t => t.ID != user.ID);

			// Sorts by display name, ignoring case, so "alice" comes before "Bob".
			users.Sort((x, y) => string.Compare(x.Value, y.Value, StringComparison.OrdinalIgnoreCase));

			// Appends the name and then the user ID. Save reads the ID back as the selected value.
			users.ForEach(u => cbLinkedUser.AppendValues(u.Value, u.Key));

			var linkedUserId = user.UserSecurity.LinkedAccountID;

			// When there is no existing link, nothing is selected.
			if (linkedUserId != null)
			{
				cbLinkedUser.SetValue(linkedUserId, -1);
			}
		}

		#endregion

		#region Events

		private void OnClear(object sender, EventArgs args)
		{
			cbLinkedUser.SelectNone();
		}

		#endregion
	}
}
