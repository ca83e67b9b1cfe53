/*
 * A settings page for a role's global privileges: view information, view global logs, import and
 * export. Each privilege is a combo of PermissionRightValue rows, exposed as a Can property. The
 * property is true only for Yes and is set by selecting the Yes or No row. LoadSettings fills the
 * combos from the role's custom security object, and Save writes them back as XML. Administrators
 * are granted every privilege whatever the combos show. OptionChanged lets another page switch the
 * administrator state, which swaps the privilege frames for an info box.
 */
using System;

using Gtk;
using Gdk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;

using Key = Gdk.Key;

namespace Client.Views.Management.Role
{
	public class RolePrivilegesSettingsView : Box, ISettingPage, IOptionChangeAware
	{
		/// <summary>
		/// The model column that holds the PermissionRightValue for each combo row.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.Object] private readonly Frame framePrivileges;
		[Builder.Object] private readonly Frame frameImportExport;
		[Builder.Object] private readonly Box boxAdmin;

		[Builder.Object] private readonly ComboBox cbViewInformation;
		[Builder.Object] private readonly ComboBox cbViewGlobalLogs;
		[Builder.Object] private readonly ComboBox cbImport;
		[Builder.Object] private readonly ComboBox cbExport;

		private readonly RoleEntity role;

		private bool isAdministrator;
		/// <summary>
		/// The active combo value, or No when nothing is selected; the three properties below
		/// follow the same pattern.
		/// </summary>
		private PermissionRightValue CurrentViewInformation
		{
			get
			{
				return cbViewInformation.GetActiveIter(out TreeIter iter)
					? (PermissionRightValue) cbViewInformation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
					: PermissionRightValue.No;
			}
		}
		
		private PermissionRightValue CurrentViewGlobalLogs
		{
			get
			{
				return cbViewGlobalLogs.GetActiveIter(out TreeIter iter)
					? (PermissionRightValue) cbViewGlobalLogs.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
					: PermissionRightValue.No;
			}
		}
		
		private PermissionRightValue CurrentImport
		{
			get
			{
				return cbImport.GetActiveIter(out TreeIter iter)
					? (PermissionRightValue) cbImport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
					: PermissionRightValue.No;
			}
		}
		
		private PermissionRightValue CurrentExport
		{
			get
			{
				return cbExport.GetActiveIter(out TreeIter iter)
					? (PermissionRightValue) cbExport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
					: PermissionRightValue.No;
			}
		}
		
		/// <summary>
		/// True only for Yes, so Default, Never and No all read as false. Setting true selects the
		/// Yes row and setting false selects the No row.
		/// </summary>
		private bool CanViewInformation
		{
			get => CurrentViewInformation == PermissionRightValue.Yes;
			set => SetPermissionRightValue(cbViewInformation, value);
		}

		private bool CanViewGlobalLogs
		{
			get => CurrentViewGlobalLogs == PermissionRightValue.Yes;
			set => SetPermissionRightValue(cbViewGlobalLogs, value);
		}
		
		private bool CanImport
		{
			get => CurrentImport == PermissionRightValue.Yes;
			set => SetPermissionRightValue(cbImport, value);
		}
		
		private bool CanExport
		{
			get => CurrentExport == PermissionRightValue.Yes;
			set => SetPermissionRightValue(cbExport, value);
		}

		public RolePrivilegesSettingsView(RoleEntity role)
			: this(role, BuilderHelper.CreateBuilder())
		{
		}
		
		private RolePrivilegesSettingsView(RoleEntity role, Builder builder)
			: base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);

			Helpers.BuilderHelper.Translate(this);
			
			this.role = role;
			
			// The info text lives in boxAdmin, which is shown only for administrators, in place of
			// the two privilege frames.
			boxAdmin.Add(new InfoTextView { Text = UIResources.lblPrivilegesAreOnlyAvailableIfTheUserIsNotAnAdministrator});

			LoadSettings();
			
			// Must come after LoadSettings, because that is where isAdministrator is first set
			// from the role.
			boxAdmin.Visible = isAdministrator;
			framePrivileges.Visible = frameImportExport.Visible = !isAdministrator;
		}

		public bool Save()
		{
			// The custom security object is fetched again and changed, so any settings this page
			// does not manage keep their values.
			CustomSecurity globalSecurity = role.UserSecurity.GetCustomSecurityObject();
			
			// An administrator is saved with all four privileges true whatever the combos show;
			// for example, Export set to No with isAdministrator true still stores CanExport as
			// true.
			globalSecurity.CanExport = CanExport || isAdministrator;
			globalSecurity.CanImport = CanImport || isAdministrator;
			globalSecurity.CanViewGlobalLogs = CanViewGlobalLogs || isAdministrator;
			globalSecurity.CanViewInformations = CanViewInformation || isAdministrator;
			
			// The changes reach the role only through this assignment of the serialized XML.
			role.UserSecurity.CustomSecurity = globalSecurity.ToXml();
			
			return true;
		}

		public void OptionChanged(string optionName, object option)
		{
			// Only an "isAdministrator" option carrying a bool is handled; other names or value
			// types are ignored. The combo selections are kept, and the new state takes effect at
			// Save.
			if (optionName == "isAdministrator" && option is bool isAdmin)
			{
				isAdministrator = isAdmin;
				boxAdmin.Visible = isAdmin;
				framePrivileges.Visible = frameImportExport.Visible = !isAdmin;
			}
		}

		private void LoadSettings()
		{
			CustomSecurity globalSecurity = role.UserSecurity.GetCustomSecurityObject();

			Predicate<PermissionRightValue> hideValue = value => value == PermissionRightValue.No;
			PermissionRightValue[] readOnlyValues = { PermissionRightValue.Default, PermissionRightValue.Never };

			// All four combos are filled before any value is set, because setting a value selects
			// a row in the filled ListStore.
			EnumHelper.PopulateLocalized(cbViewInformation, hideValue, readOnlyValues);
			EnumHelper.PopulateLocalized(cbViewGlobalLogs, hideValue, readOnlyValues);
			EnumHelper.PopulateLocalized(cbImport, hideValue, readOnlyValues);
			EnumHelper.PopulateLocalized(cbExport, hideValue, readOnlyValues);
			
			isAdministrator = role.UserSecurity.IsAdministrator;
			// An administrator loads with every privilege shown as granted.
			CanImport = isAdministrator || globalSecurity.CanImport;
			CanViewGlobalLogs = isAdministrator || globalSecurity.CanViewGlobalLogs;
			CanExport = isAdministrator || globalSecurity.CanExport;
			CanViewInformation = isAdministrator || globalSecurity.CanViewInformations;
		}
		
		private void SetPermissionRightValue(ComboBox combo, bool value)
		{
			// A model that is not a ListStore leaves the selection unchanged.
			if (!(combo.Model is ListStore store))
			{
				return;
			}

			PermissionRightValue permissionRightValue = value ? PermissionRightValue.Yes : PermissionRightValue.No;

			// Walks the rows until the first one whose value column equals the target. Returning
			// true stops the walk, and with no match the active row is left as it was.
			store.Foreach((model, path, iter) =>
			{
				if (!permissionRightValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
				{
					return false;
				}

				combo.SetActiveIter(iter);
				return true;
			});
		}
	}
}
