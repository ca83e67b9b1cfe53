/*
 * Lets a user be linked to another account. The constructor fills a combo with every other user's
 * name, sorted case-insensitively, and preselects the current link. Save writes the selected Guid
 * back to the user's LinkedAccountID.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Builder = Gtk.Builder;
using UIAttribute = Client.Utils.UI;
#nullable enable
namespace Client.Views.Management.User
{
	  
	public class UserLinkedAccountSettingsView : BaseView, ISettingPage, IEngine
	{
		#region UI Builder

    	[UIAttribute] private readonly ComboBox cbLinkedUser;

		#endregion
		
		private readonly UserEntity user;

		#region Constructor
	
	    public UserLinkedAccountSettingsView(ConnectionEngine engine, UserEntity user) : 
            this(engine, user, BuilderHelper.CreateBuilder())
	    {
	    }
	
        private UserLinkedAccountSettingsView(ConnectionEngine engine, UserEntity user, Builder builder) : 
            base(engine, builder.GetRawOwnedObject("UserLinkedAccountSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.user = user;
            LoadUsers();
        }
	
	    #endregion
	
	    private BaseConnectionDataSource DataSource => Engine.DataSource;

        public bool Save()
		{
			// Without linked account support the stored link is left as it is; Save returns true
			// either way.
			if (!DataSource.Security.IsLinkedAccountSupported)
			{
				return true;
			}
			user.UserSecurity.LinkedAccountID = cbLinkedUser.GetSelectedValue<Guid?>();
			return true;
		}
		
		private void LoadUsers()
		{
			// The filter drops the user being edited, so no one is offered as their own linked
			// account.
			List<KeyTextPair<Guid>> list = DataSource.Context.User.GetUserNamesForComboBox(t =>
				t.ID != user.ID);
			
			list.Sort((x, y) => string.Compare(x.Value, y.Value, StringComparison.OrdinalIgnoreCase));
			list.ForEach(u =>
			{
				// Each row holds the display name and then the user's Guid.
				cbLinkedUser.AppendValues(u.Value, u.Key);
			});
			
			Guid? linkedAccountId = user.UserSecurity.LinkedAccountID;
			if (linkedAccountId != null)
			{
				cbLinkedUser.SelectValue(linkedAccountId);
			}
		}
		
		private void OnClear(object sender, EventArgs args)
		{
			// Clears the selection, so the combo shows no linked account when Save next reads it.
			cbLinkedUser.SelectNone();
		}
	}
}
