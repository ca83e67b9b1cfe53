/*
 * Shows and edits a user's profile details on a settings page. The constructor fills the controls
 * from the UserEntity, and Save copies them back into the same entity's UserProfile and
 * UserSecurity. Job title and department are loaded, saved and shown only when the data source's
 * security reports them as supported, so otherwise their stored values are left untouched. Save
 * always returns true and only changes the entity in memory; it writes nothing to the data source
 * itself.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;
#nullable enable
namespace Client.Views.Management.User
{
      
    public class UserInformationSettingsView : BaseView, ISettingPage, IEngine
    {
        /// <summary>
        /// Index of the model column that holds the LanguageInfo object behind each language row;
        /// CurrentLanguage reads from this column.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        #region UI Builder

    	[UI] private readonly Label lblJobTitle;
    	[UI] private readonly Label lblDepartment;
    	[UI] private readonly ComboBox cbLanguage;
    	[UI] private readonly Entry txtCompany;
    	[UI] private readonly Entry txtJobTitle;
    	[UI] private readonly Entry txtDepartment;
    	[UI] private readonly Entry txtGravatarEmail;
    	[UI] private readonly Entry txtAddress;
    	[UI] private readonly Entry txtState;
    	[UI] private readonly Entry txtCountry;
    	[UI] private readonly Entry txtPhone;
    	[UI] private readonly Entry txtWork;
    	[UI] private readonly Entry txtCell;
    	[UI] private readonly Entry txtFax;

        #endregion

        private readonly UserEntity user;
        private CustomSecurity customSecurity;

        #region Constructor
	
	    public UserInformationSettingsView(ConnectionEngine engine, UserEntity user) : 
            this(engine, user, BuilderHelper.CreateBuilder())
	    {
	    }
	
        private UserInformationSettingsView(ConnectionEngine engine, UserEntity user, Builder builder) : 
            base(engine, builder.GetRawOwnedObject("UserInformationSettingsView"))
        {
            // Autoconnect binds the [UI] fields to the builder's widgets, so it must run before
            // LoadSettings and SetControlStates touch those fields.
            builder.Autoconnect(this);
            this.Translate();
            // Assigned before LoadSettings, because LoadSettings reads every value from this
            // entity.
            this.user = user;
            LoadSettings();
            SetControlStates();
        }
	
	    #endregion

        private BaseConnectionDataSource DataSource => Engine.DataSource;

        /// <summary>
        /// Language object of the active combo row, or null when no row is active or the column's
        /// value is not a LanguageInfo.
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

        public bool Save()
        {
            // Custom security is read from the user here and serialized back as XML at the end, so
            // it round-trips through its object form.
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
            
            // Uses the same check as LoadSettings, so the hidden fields never overwrite the stored
            // job title and department.
            if (DataSource.Security.IsUserProfileJobTitleSupported)
            {
                user.UserProfile.JobTitle = txtJobTitle.Text;
                user.UserProfile.Department = txtDepartment.Text;
            }
            user.UserSecurity.CustomSecurity = customSecurity.ToXml();
            return true;
        }

        private void LoadSettings()
        {
            customSecurity = user.UserSecurity.GetCustomSecurityObject();
            // Fills the language combo from LocalizationManager, passing the user's stored
            // culture.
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
            
            if (DataSource.Security.IsUserProfileJobTitleSupported)
            {
                txtJobTitle.Text = user.UserProfile.JobTitle;
                txtDepartment.Text = user.UserProfile.Department;
            }
        }

        private void SetControlStates()
        {
            Label label = lblDepartment;
            Entry entry = txtDepartment;

            // The chained assignment gives all four job title and department widgets the same
            // visibility as the support flag.
            label.Visible = entry.Visible = lblJobTitle.Visible = txtJobTitle.Visible = DataSource.Security.IsUserProfileJobTitleSupported;
        }
    }
}
