/*
 * Edits the first user template of a data source's settings. LoadSettings copies the template's
 * user type, license type, offline mode, permission flags and vault choices into the
 * builder-created controls. SetControlStates then locks or hides controls, and Save writes the
 * controls back into the template. Owner is treated as holding import, export, global logs,
 * information and drag-and-drop: those boxes are checked on load, made insensitive while Owner is
 * selected, and forced true on save. The legacy-security grid follows the UseLegacySecurity option
 * passed in through OptionChanged, and default vault IDs are held in a field between the selection
 * dialog and Save.
 */
using System;
using System.Linq;

using Gtk;
using Gdk;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager;

using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Client.Utils;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
	using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
	public class UserTemplateDataSourceSettingsView : BgalvoTecSourceSettingsView, IOptionChangeAware
	{
		/// <summary>
		/// Column of each combo model that holds the enum value; the Current properties read it
		/// from the active row and cast it to the enum type.
		/// </summary>
		const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.ObjectAttribute] private readonly Grid gridLegacySecurity;
		[Builder.ObjectAttribute] private readonly Grid gridContainedDatabaseUser;

		[Builder.ObjectAttribute] private readonly CheckButton chkAllowDragAndDrop;
		[Builder.ObjectAttribute] private readonly CheckButton chkCanViewInformation;
		[Builder.ObjectAttribute] private readonly CheckButton chkCanViewGlobalLogs;
		[Builder.ObjectAttribute] private readonly CheckButton chkCanImport;
		[Builder.ObjectAttribute] private readonly CheckButton chkCanExport;
		[Builder.ObjectAttribute] private readonly CheckButton chkContainedDatabaseUser;

		[Builder.ObjectAttribute] private readonly ComboBox cbOfflineMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbUserType;
		[Builder.ObjectAttribute] private readonly ComboBox cbUserLicenseType;
		[Builder.ObjectAttribute] private readonly Button butContainedDatabaseUserHelp;
		[Builder.ObjectAttribute] private readonly Button butUserDefaultVault;
		[Builder.ObjectAttribute] private readonly CheckButton chkDisableUserVault;

		private readonly BaseConnectionDataSource dataSource;
		
		/// <summary>
		/// Starts false, so the legacy-security grid stays hidden until OptionChanged receives
		/// UseLegacySecurity set to true.
		/// </summary>
		private bool useLegacySecurity;
		/// <summary>
		/// Loaded from the template and replaced only when the vault dialog closes with OK, so a
		/// cancelled dialog leaves Save writing back the previous IDs.
		/// </summary>
		private Guid[] userDefaultVaultIDs;
		/// <summary>
		/// Fetched once in LoadSettings and handed to the vault dialog each time it opens.
		/// </summary>
		private RepositoryEntity[] repositoryEntities;

		public UserTemplateDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private UserTemplateDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			// Autoconnect must run first because it fills the Builder-marked fields that
			// LoadSettings and SetControlStates dereference. SetControlStates comes after
			// LoadSettings because it reads the user type selected in the freshly filled combo.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.dataSource = dataSource;

			this.LoadSettings(dataSource);
			this.SetControlStates();
		}
		
		private OfflineMode CurrentOfflineMode
		{
			get
			{
				// With no active row the getter falls back to ViewOnly rather than failing; the
				// other two Current properties fall back the same way, to User and Auto.
				if (this.cbOfflineMode.GetActiveIter(out var iter))
				{
					return (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return OfflineMode.ViewOnly;
			}
		}

		private UserType CurrentUserType
		{
			get
			{
				if (this.cbUserType.GetActiveIter(out var iter))
				{
					return (UserType)this.cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return UserType.User;
			}
		}

		private UserLicenceTypeMode CurrentUserLicenseType
		{
			get
			{
				if (this.cbUserLicenseType.GetActiveIter(out var iter))
				{
					return (UserLicenceTypeMode)this.cbUserLicenseType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return UserLicenceTypeMode.Auto;
			}
		}

		/// <summary>
		/// Only the UseLegacySecurity option with a bool value is acted on; any other name or value
		/// type is ignored, leaving state and controls untouched.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			if (optionName == "UseLegacySecurity" && option is bool newValue)
			{
				this.useLegacySecurity = newValue;
				this.SetControlStates();
			}
		}

		public override bool Save(DataSourceSettings dataSourceSettings)
		{
			// Only the first template is edited; when the array has none, a fresh template is
			// created and the array is replaced by a one-element array holding it.
			var template = dataSourceSettings.UserTemplatesArray.FirstOrDefault();
			
			if (template == null)
			{
				template = new UserInfoTemplate();
				dataSourceSettings.UserTemplatesArray = new[] { template };
			}

			template.UserType = this.CurrentUserType;
			template.UserLicenceType = this.CurrentUserLicenseType;

			// Owner status comes from the value just saved from the combo, not from the stored
			// template, so switching to Owner forces the flags below true even if their boxes were
			// cleared.
			var isOwner = template.UserType == UserType.Owner;
			
			template.CustomSecurity.CanExport = this.chkCanExport.Active || isOwner;
			template.CustomSecurity.CanImport = this.chkCanImport.Active || isOwner;
			template.CustomSecurity.CanViewGlobalLogs = this.chkCanViewGlobalLogs.Active || isOwner;
			template.CustomSecurity.CanViewInformations = this.chkCanViewInformation.Active || isOwner;
			template.CustomSecurity.OfflineMode = this.CurrentOfflineMode;
			// Drag-and-drop is forced for owners as well, matching the box LoadSettings checks and
			// locks for them.
			template.CustomSecurity.AllowDragAndDrop = this.chkAllowDragAndDrop.Active || isOwner;
			// Contained database user and vault access are not tied to Owner; vault access is
			// saved as the inverse of the disable box.
			template.CustomSecurity.ContainedDatabaseUser = this.chkContainedDatabaseUser.Active;
			template.HasUserVaultAccess = !this.chkDisableUserVault.Active;
			template.UserDefaultVaultIDs = this.userDefaultVaultIDs;

			return true;
		}

		private void LoadSettings(BaseConnectionDataSource dataSource)
		{
			var dataSourceSettings = dataSource.GetEditDataSourceSettings();
			// With no stored template, a default UserInfoTemplate supplies the initial values;
			// nothing is added to the settings until Save.
			var template = dataSourceSettings.UserTemplatesArray.FirstOrDefault() ?? new UserInfoTemplate();
			var isOwner = template.UserType == UserType.Owner;

			// The predicate selects the row whose value equals the stored user type.
			this.cbUserType.PopulateLocalized<UserType>(value => value == template.UserType, new[] { UserType.Shadow });
			this.cbUserLicenseType.PopulateLocalized<UserLicenceTypeMode>(value => value == template.UserLicenceType);
			
			var offlineMode = template.CustomSecurity.OfflineMode;
			this.cbOfflineMode.PopulateLocalized<OfflineMode>(value => value == offlineMode, new[] { OfflineMode.LocalOnly });

			this.chkAllowDragAndDrop.Active = template.CustomSecurity.AllowDragAndDrop;
			this.chkCanViewInformation.Active = template.CustomSecurity.CanViewInformations;
			this.chkCanViewGlobalLogs.Active = template.CustomSecurity.CanViewGlobalLogs;
			this.chkCanImport.Active = template.CustomSecurity.CanImport;
			this.chkCanExport.Active = template.CustomSecurity.CanExport;
			this.chkContainedDatabaseUser.Active = template.CustomSecurity.ContainedDatabaseUser;
			this.chkDisableUserVault.Active = !template.HasUserVaultAccess;

			// Owners see the five permission boxes checked regardless of the stored flags,
			// mirroring Save; if the type is later changed away from Owner, the boxes stay checked
			// but become editable.
			if (isOwner)
			{
				this.chkCanImport.Active = true;
				this.chkCanViewGlobalLogs.Active = true;
				this.chkCanExport.Active = true;
				this.chkCanViewInformation.Active = true;
				this.chkAllowDragAndDrop.Active = true;
			}

			this.repositoryEntities = SecurityManager.SecurityDataSource.GetRepositories(true);
			this.userDefaultVaultIDs = template.UserDefaultVaultIDs;
		}
		
		private void SetControlStates()
		{
			// Reads the combo, not the template, so the lock follows the live selection each time
			// OnUserTypeChanged calls this.
			var isOwner = this.CurrentUserType == UserType.Owner;
			
			this.gridLegacySecurity.Visible = this.useLegacySecurity;

			this.chkCanImport.Sensitive = !isOwner;
			this.chkCanViewGlobalLogs.Sensitive = !isOwner;
			this.chkCanExport.Sensitive = !isOwner;
			this.chkCanViewInformation.Sensitive = !isOwner;
			this.chkAllowDragAndDrop.Sensitive = !isOwner;

			// Without a data source, the support-dependent rows keep the visibility the builder
			// gave them.
			if (this.dataSource == null)
			{
				return;
			}

			this.gridContainedDatabaseUser.Visible = this.dataSource.Security.IsContainedDatabaseUserSupported;
			this.chkDisableUserVault.Visible = this.dataSource.IsUserVaultRestrictionSupported;
			this.butUserDefaultVault.Visible = this.dataSource.IsDefaultVaultSupported;
		}

		private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
		{
			TrackingManager.OpenUrl("https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable", 
				TrackingManager.CampaignHelp);
		}

		private void OnUserDefaultVault(object sender, EventArgs args)
		{
			// The dialog starts from the current IDs, so each time it is reopened it edits the
			// last accepted choice.
			var dlg = new SelectUserDefaultVaultWindow(this.repositoryEntities, this.userDefaultVaultIDs);

			try
			{
				// Run blocks until the dialog responds; any response other than Ok leaves the IDs
				// as they were.
				var response = (ResponseType)dlg.Run();
				
				if (response != ResponseType.Ok)
				{
					return;
				}

				this.userDefaultVaultIDs = dlg.UserDefaultVaultIDs;
			}
			finally
			{
				// Destroy in finally releases the dialog on every path, including the early return
				// and exceptions.
				dlg.Destroy();
			}
		}

		/// <summary>
		/// Re-evaluates the owner lock whenever the user type selection changes.
		/// </summary>
		private void OnUserTypeChanged(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
	}
}
