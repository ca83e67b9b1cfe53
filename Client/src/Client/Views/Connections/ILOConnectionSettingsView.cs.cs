/*
 * Edits the settings of an ILO connection: URL, credentials, browser and version choices,
 * auto-submit, and optional overrides for the login form's element IDs. The constructor wraps the
 * password field and the combo boxes in custom controls, then LoadConnection fills every control
 * and sets ID placeholders for the chosen version. SaveInConnection validates the URL only for new
 * connections and copies the controls back into connection.ILO.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections
{
	using System;
	using Client.Utils;
	using Client.Views.Controls;
	using Daldevel.RemoteDesktopManager;

	[System.ComponentModel.EditorForTypeDescriptor(typeof(ILOConnectionTypeDescriptor))]
	public class ILOConnectionSettingsView : BaseConnectionSettingsView
    {
        [UI] readonly Label lblUrl;
        [UI] readonly Label lblWebBrowser;
        [UI] readonly ComboBox cbBrowser;
        [UI] readonly ComboBox cbVersion;
        [UI] private readonly Entry txtUrl;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtDomain;
        [UI] private readonly Entry _txtPassword;
        [UI] private readonly Box boxPasswordControls;
        [UI] private readonly PasswordStrength txtPasswordStrength;
        [UI] private readonly CheckButton chkAutoSubmit;
        [UI] private readonly Entry txtFormID;
        [UI] private readonly Entry txtUsernameID;
        [UI] private readonly Entry txtPasswordID;
        [UI] private readonly Entry txtLoginButtonID;
        private PasswordEntry txtPassword;

        public ILOConnectionSettingsView(ConnectionEngine engine, Connection connection,
            ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The strength meter and the save logic both go through this PasswordEntry wrapper and
            // its Password property.
            txtPassword = new PasswordEntry(this._txtPassword.Handle, new PasswordbuttonBox(this.boxPasswordControls.Handle));
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            var enumCb = new EnumComboBox(this.cbBrowser.Handle);
            var enumCb2 = new EnumComboBox(this.cbVersion.Handle);

            this.LoadConnection(connection);
        }

        public override bool SaveInConnection(Connection connection)
        {
			
			// For any other connection type the ILO URL is cleared and the save succeeds without
			// reading the controls.
			if (connection.ConnectionType != ConnectionType.ILO)
			{
				connection.ILO.Url = string.Empty;
				return true;
			}

			// Existing connections skip both the required-URL check and the URL format check.
			if (ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(txtUrl.Text))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheUrlIsRequired, txtUrl);
				return false;
			}

			if (ConnectionEditMode == ConnectionEditMode.New)
			{
				string tempUrl = txtUrl.Text;
				// The validator works on a copy; the URL saved below is the field text itself.
				if (!ValidationHelper.IsValidWebUrlWithMessage(ref tempUrl, false))
				{
					return false;
				}
			}

			connection.ILO.Version = cbVersion.GetSelectedValue<ILOVersion>();
			connection.ILO.AutoSubmit = chkAutoSubmit.Active;
			connection.ILO.UserName = txtUsername.Text.Trim();
			connection.ILO.Domain = txtDomain.Text;
			connection.ILO.Password = txtPassword.Password;
			connection.ILO.Url = txtUrl.Text;
			connection.ILO.WebBrowserApplication = cbBrowser.GetSelectedValue<WebBrowserApplication>();
			// The browser extension option is turned off on every save.
			connection.ILO.EnableWebBrowserExtension = false;
			connection.ILO.OverrideFormId = txtFormID.Text;
			connection.ILO.OverrideUsernameControlId = txtUsernameID.Text;
			connection.ILO.OverridePasswordControlId = txtPasswordID.Text;
			connection.ILO.OverrideSubmitControlId = txtLoginButtonID.Text;
			
			return true;
        }

        private void LoadConnection(Connection connection)
        {
			// Each combo is filled with localized enum values, and the one equal to the stored
			// setting is selected.
			this.cbBrowser.PopulateLocalized(browser => browser == connection.ILO.WebBrowserApplication);
			this.cbVersion.PopulateLocalized(version => version == connection.ILO.Version);
			
			this.txtUrl.Text = connection.ILO.Url;
			this.txtUsername.Text = connection.ILO.UserName;
			this.txtDomain.Text = connection.ILO.Domain;
			this.txtPassword.Password = connection.ILO.Password;
			this.chkAutoSubmit.Active = connection.ILO.AutoSubmit;

			this.txtFormID.Text = connection.ILO.OverrideFormId;
			this.txtUsernameID.Text = connection.ILO.OverrideUsernameControlId;
			this.txtPasswordID.Text = connection.ILO.OverridePasswordControlId;
			this.txtLoginButtonID.Text = connection.ILO.OverrideSubmitControlId;

			// This runs after cbVersion is populated, because the placeholders depend on the
			// selected version.
			this.ConfigureILO5TextBox();
		}

		private void ConfigureILO5TextBox()
		{
			ILOVersion version = cbVersion.GetSelectedValue<ILOVersion>();

			// Only ILO5 gets suggested element IDs as placeholders; every other version shows
			// empty hints.
			this.txtFormID.PlaceholderText = version == ILOVersion.ILO5 ? "login-form" : String.Empty;
			this.txtUsernameID.PlaceholderText = version == ILOVersion.ILO5 ? "username" : String.Empty;
			this.txtPasswordID.PlaceholderText = version == ILOVersion.ILO5 ? "password" : String.Empty;
			this.txtLoginButtonID.PlaceholderText = version == ILOVersion.ILO5 ? "login-form__submit" : String.Empty;
		}
	}
}
