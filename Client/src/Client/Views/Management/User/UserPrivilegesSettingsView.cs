/*
 * Lets an editor view and change four per-user permissions (view information, view global logs,
 * import, export) through combo boxes built from a Gtk Builder layout. The constructor wires the
 * widgets, records whether the user is an administrator, fills the combos from the user's stored
 * custom security and then sets which controls show. Reading a flag finds the active row's value;
 * writing one selects the row holding Show or Hide. OptionChanged switches the user type, and Save
 * writes the combos back as XML.
 */
using System;
using Gtk;
using Client.Interfaces;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;

namespace Client.Views.Management.User
{
	public class UserPrivilegesSettingsView : Grid, ISettingPage, IOptionChangeAware
	{
		private readonly UserEntity user;
		private readonly ISecurityManager manager;
		/// <summary>
		/// Reparsed from the user's stored security on both load and save.
		/// </summary>
		private CustomSecurity customSecurity;
		/// <summary>
		/// Starts from the user's administrator flag and then follows OptionChanged; load, save and
		/// the control states all read it.
		/// </summary>
		private UserType currentUserType;

		/// <summary>
		/// Index of the model column that holds each row's PermissionRightValue.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.Object] private readonly Frame framePrivileges;
		[Builder.Object] private readonly Frame frameImportExport;
		[Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
		[Builder.Object] private readonly Box boxAdmin;

		[Builder.Object] private readonly ComboBox cbViewInformation;
		[Builder.Object] private readonly ComboBox cbViewGlobalLogs;
		[Builder.Object] private readonly ComboBox cbImport;
		[Builder.Object] private readonly ComboBox cbExport;

		public UserPrivilegesSettingsView(UserEntity user) : this(user, BuilderHelper.CreateBuilder()){}

		private UserPrivilegesSettingsView(UserEntity user, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			
			this.user = user;
			this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Admin : UserType.Custom;
			
			// This text sits in the admin box, which SetControlStates shows only for
			// administrators.
			boxAdmin.Add(new InfoTextView {Text = UIResources.lblPrivilegesAreOnlyAvailableIfTheUserIsNotAnAdministrator});

			LoadSettings();
			SetControlStates();
		}

		/// <summary>
		/// With no active row this falls back to Hide, so an unselected combo reads as denied; the
		/// other three getters work the same way.
		/// </summary>
		private PermissionRightValue CurrentViewInformation
		{
			get
			{
				if (this.cbViewInformation.GetActiveIter(out var iter))
				{
					return (PermissionRightValue)this.cbViewInformation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return PermissionRightValue.Hide;
			}
		}

		private PermissionRightValue CurrentViewGlobalLogs
		{
			get
			{
				if (this.cbViewGlobalLogs.GetActiveIter(out var iter))
				{
					return (PermissionRightValue)this.cbViewGlobalLogs.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return PermissionRightValue.Hide;
			}
		}

		private PermissionRightValue CurrentImport
		{
			get
			{
				if (this.cbImport.GetActiveIter(out var iter))
				{
					return (PermissionRightValue)this.cbImport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return PermissionRightValue.Hide;
			}
		}

		private PermissionRightValue CurrentExport
		{
			get
			{
				if (this.cbExport.GetActiveIter(out var iter))
				{
					return (PermissionRightValue)this.cbExport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return PermissionRightValue.Hide;
			}
		}

		/// <summary>
		/// Only Show counts as granted; any other value reads as false. Setting selects the Show
		/// row for true or the Hide row for false.
		/// </summary>
		private bool CanViewInformation
		{
			get => this.CurrentViewInformation == PermissionRightValue.Show;
			set => this.SetPermissionRightValue(this.cbViewInformation, value);
		}

		private bool CanViewGlobalLogs
		{
			get => this.CurrentViewGlobalLogs == PermissionRightValue.Show;
			set => this.SetPermissionRightValue(this.cbViewGlobalLogs, value);
		}

		private bool CanImport
		{
			get => this.CurrentImport == PermissionRightValue.Show;
			set => this.SetPermissionRightValue(this.cbImport, value);
		}

		private bool CanExport
		{
			get => this.CurrentExport == PermissionRightValue.Show;
			set => this.SetPermissionRightValue(this.cbExport, value);
		}
		
		/// <summary>
		/// Administrators get every flag saved as true whatever the combos show; for example, a
		/// user switched to Admin with Import on Hide still saves CanImport as true. It returns
		/// true in every case.
		/// </summary>
		public bool Save()
		{
			customSecurity = user.UserSecurity.GetCustomSecurityObject();

			var currentType = currentUserType;

			customSecurity.CanExport = CanExport || currentType == UserType.Admin;
			customSecurity.CanImport = CanImport || currentType == UserType.Admin;
			customSecurity.CanViewGlobalLogs = CanViewGlobalLogs || currentType == UserType.Admin;
			customSecurity.CanViewInformations = CanViewInformation || currentType == UserType.Admin;
			
			// Replaces the user's previous custom security string.
			user.UserSecurity.CustomSecurity = customSecurity.ToXml();

			return true;
		}

		public void OptionChanged(string optionName, object option)
		{
			// Only an option named "UserType" carrying a UserType value is handled, and the combos
			// are not reloaded, so only visibility and sensitivity change.
			if (optionName == nameof(UserType) && option is UserType newUserType)
			{
				this.currentUserType = newUserType;
				SetControlStates();
			}
		}

		private void LoadSettings()
		{
			var currentType = currentUserType;
			customSecurity = user.UserSecurity.GetCustomSecurityObject();
			
			var items = new[] { PermissionRightValue.Default, PermissionRightValue.Warn };

			cbViewInformation.PopulateLocalized(value => value == PermissionRightValue.Hide, items, null);
			cbViewGlobalLogs.PopulateLocalized(value => value == PermissionRightValue.Hide, items, null);
			cbImport.PopulateLocalized(value => value == PermissionRightValue.Hide, items, null);
			cbExport.PopulateLocalized(value => value == PermissionRightValue.Hide, items, null);

			// For administrators every combo starts on the granted value.
			CanImport = currentType == UserType.Admin || customSecurity.CanImport;
			CanViewGlobalLogs = currentType == UserType.Admin || customSecurity.CanViewGlobalLogs;
			CanExport = currentType == UserType.Admin || customSecurity.CanExport;
			CanViewInformation = currentType == UserType.Admin || customSecurity.CanViewInformations;
		}

		private void SetControlStates()
		{
			var currentType = currentUserType;
			// For administrators the privilege frames are hidden and the combos disabled.
			scrolledWindowAdmin.Visible = currentType == UserType.Admin; 
			cbImport.Sensitive = currentType != UserType.Admin;
			cbViewGlobalLogs.Sensitive = currentType != UserType.Admin;
			cbExport.Sensitive = currentType != UserType.Admin;
			cbViewInformation.Sensitive = currentType != UserType.Admin;
			framePrivileges.Visible = currentType != UserType.Admin;
			frameImportExport.Visible = currentType != UserType.Admin;
		}
		
		private void SetPermissionRightValue(ComboBox combo, bool value)
		{
			// A model that is not a ListStore leaves the selection unchanged.
			if (combo.Model is not ListStore store)
			{
				return;
			}

			var newValue = value ? PermissionRightValue.Show : PermissionRightValue.Hide;

			// Returning false keeps Foreach walking every row, so if several rows match, the last
			// one stays active; if none matches, the previous selection remains.
			store.Foreach((model, path, iter) =>
			{
				if (newValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
				{
					combo.SetActiveIter(iter);
				}

				return false;
			});
		}
	}
}
