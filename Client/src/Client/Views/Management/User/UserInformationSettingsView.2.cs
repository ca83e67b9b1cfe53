/*
 * Shows a user's profile details in a GTK grid built from a builder, and writes edited values back
 * to the user entity when the settings dialog calls Save. The constructor binds the widget fields,
 * translates the page, then runs LoadSettings and SetControlStates in that order. Job title and
 * department are read, written and shown only when the data source's security reports support for
 * them. Save also reads the user's custom security object and stores its XML form back on the
 * user's security.
 */
using System;

using Client.Helpers;
using Client.Interfaces;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Views.Management.User
{
	using DataSources = Daldevel.RemoteDesktopManager.Business.DataSources;
	using Entities = Daldevel.RemoteDesktopManager.Business.Entities;

	public class UserInformationSettingsView : Grid, ISettingPage
	{
		/// <summary>
		/// Index of the combo box model column holding the LanguageInfo object that CurrentLanguage
		/// reads.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		private readonly DataSources.BaseConnectionDataSource dataSource;
		private readonly Entities.UserEntity user;
		private CustomSecurity customSecurity;

		#region Private Properties

		/// <summary>
		/// Returns null when no combo box item is active; Save reads CultureName from it, so it
		/// expects a language to be selected.
		/// </summary>
		private LocalizationManager.LanguageInfo CurrentLanguage
		{
			get
			{
				if (cbLanguage.GetActiveIter(out TreeIter iter))
				{
					return cbLanguage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as LocalizationManager.LanguageInfo;
				}

				return null;
			}
		}

		#endregion

		#region Builder

		[Builder.Object] private readonly Label lblJobTitle;
		[Builder.Object] private readonly Label lblDepartment;
		[Builder.Object] private readonly ComboBox cbLanguage;
		[Builder.Object] private readonly Entry txtCompany;
		[Builder.Object] private readonly Entry txtJobTitle;
		[Builder.Object] private readonly Entry txtDepartment;
		[Builder.Object] private readonly Entry txtGravatarEmail;
		[Builder.Object] private readonly Entry txtAddress;
		[Builder.Object] private readonly Entry txtState;
		[Builder.Object] private readonly Entry txtCountry;
		[Builder.Object] private readonly Entry txtPhone;
		[Builder.Object] private readonly Entry txtWork;
		[Builder.Object] private readonly Entry txtCell;
		[Builder.Object] private readonly Entry txtFax;

		public UserInformationSettingsView(UserEntity user, DataSources.BaseConnectionDataSource dataSource)
			: this(user, dataSource, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// The base widget is the builder object named after this class. Autoconnect must run
		/// before LoadSettings, because it fills the bound widget fields that LoadSettings writes
		/// to.
		/// </summary>
		private UserInformationSettingsView(UserEntity user, DataSources.BaseConnectionDataSource dataSource, Builder builder)
			: base(builder.GetRawOwnedObject(nameof(UserInformationSettingsView)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.user = user;
			this.dataSource = dataSource;

			LoadSettings();
			SetControlStates();
		}

		#endregion

		#region Public Methods

		public bool Save()
		{
			// Re-reads the custom security object rather than reusing the one from LoadSettings,
			// then serializes it back to XML at the end.
			customSecurity = user.UserSecurity.GetCustomSecurityObject();

			user.UserProfile.Culture = CurrentLanguage.CultureName;
			user.UserProfile.CompanyName = txtCompany.Text;
			user.UserProfile.GravatarEmail = txtGravatarEmail.Text;
			user.UserProfile.Address = txtAddress.Text;
			user.UserProfile.State = txtState.Text;
			user.UserProfile.CountryName = txtCountry.Text;
			user.UserProfile.Phone = txtPhone.Text;
			user.UserProfile.CellPhone = txtCell.Text;
			user.UserProfile.Fax = txtFax.Text;
			user.UserProfile.Workphone = txtWork.Text;


			// When job titles are not supported, the entity's JobTitle and Department are left
			// unchanged.
			if (dataSource.Security.IsUserProfileJobTitleSupported)
			{
				user.UserProfile.JobTitle = txtJobTitle.Text;
				user.UserProfile.Department = txtDepartment.Text;
			}

			user.UserSecurity.CustomSecurity = customSecurity.ToXml();

			return true;
		}

		#endregion

		#region Private Methods

		private void LoadSettings()
		{
			customSecurity = user.UserSecurity.GetCustomSecurityObject();

			// Fills cbLanguage and passes the stored culture, which Save later reads back through
			// CurrentLanguage.
			LocalizationManager.LoadLanguages(cbLanguage, user.UserProfile.Culture);
			txtCompany.Text = user.UserProfile.CompanyName;
			txtGravatarEmail.Text = user.UserProfile.GravatarEmail;
			txtAddress.Text = user.UserProfile.Address;
			txtState.Text = user.UserProfile.State;
			txtCountry.Text = user.UserProfile.CountryName;
			txtPhone.Text = user.UserProfile.Phone;
			txtCell.Text = user.UserProfile.CellPhone;
			txtFax.Text = user.UserProfile.Fax;
			txtWork.Text = user.UserProfile.Workphone;

			// When unsupported, these entries stay empty and are hidden by SetControlStates.
			if (dataSource.Security.IsUserProfileJobTitleSupported)
			{
				txtJobTitle.Text = user.UserProfile.JobTitle;
				txtDepartment.Text = user.UserProfile.Department;
			}
		}

		private void SetControlStates()
		{
			// The chained assignment gives both labels and both entries the same visibility flag.
			lblDepartment.Visible = txtDepartment.Visible = lblJobTitle.Visible = txtJobTitle.Visible =
				dataSource.Security.IsUserProfileJobTitleSupported;
		}

		#endregion
	}
}
