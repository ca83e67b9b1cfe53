/*
 * Edits the Dashlane username and password for the My Account Settings dialog. The base view calls
 * LoadSettings and SaveSettings to move both values between the widgets and a
 * DataSourceUserSettings, CanSaveFromControls to validate them, and ClearSettings to blank them.
 * SaveSettingsGeneral records the save location on the global user settings.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class DashlaneMyAccountSettingsView : BaseMyAccountSettingsView
	{
		#region Constructor & Variables
		public DashlaneMyAccountSettingsView( ConnectionEngine engine )
			: this( Helpers.BuilderHelper.CreateBuilder(), engine )
		{
		}
		[Builder.Object]
		readonly Entry txtUsername = null;
		readonly Views.Controls.PasswordEntry txtPassword = null;
		DashlaneMyAccountSettingsView( Builder builder, ConnectionEngine engine )
			: base( engine, builder.GetRawOwnedObject( nameof( DashlaneMyAccountSettingsView ) ) )
		{
			builder.Autoconnect( this );
			Helpers.BuilderHelper.Translate( this );
			// The reveal button is looked up by the builder name "butPasswordShowHide". It is
			// hidden under the reveal policy, and the PasswordEntry then receives null instead of
			// the button.
			var butPasswordVisibility = new Views.Controls.PasswordVisibilityButton( builder.GetRawOwnedObject( "butPasswordShowHide" ) ) { Visible = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings == false };
			txtPassword = new Views.Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( txtPassword ) ), butPasswordVisibility.Visible ? butPasswordVisibility : null );
			this.SetControlStates();
		}
		#endregion Constructor & Variables

		#region Public Methods
		public override bool CanSaveFromControls()
		{
			// Both fields empty is valid. Otherwise the username and then the password are
			// required, and the first missing one shows its message against its widget and returns
			// false. Example: username "a" with an empty password gives the password message.
			if ( string.IsNullOrEmpty( this.txtUsername.Text ) && string.IsNullOrEmpty( this.txtPassword.Password ) )
				return true;
			if ( string.IsNullOrEmpty( this.txtUsername.Text ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.TheUserNameIsRequired, this.txtUsername );
				return false;
			}
			if ( string.IsNullOrEmpty( this.txtPassword.Password ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.ThePasswordIsRequired, this.txtPassword );
				return false;
			}
			return true;
		}
		public override void ClearCredentials()
		{
			this.txtUsername.Text = string.Empty;
			this.txtPassword.Password = string.Empty;
		}
		#endregion Public Methods

		#region Events
		protected override void ClearSettings( DataSourceUserSettings userSettings )
		{
			userSettings.DashlaneUsername = string.Empty;
			userSettings.DashlanePassword = string.Empty;
		}
		protected override void LoadSettings( DataSourceUserSettings userSettings )
		{
			this.txtUsername.Text = userSettings.DashlaneUsername;
			this.txtPassword.Password = userSettings.DashlanePassword;
		}
		protected override void SaveSettings( DataSourceUserSettings userSettings )
		{
			userSettings.DashlaneUsername = this.txtUsername.Text;
			userSettings.DashlanePassword = this.txtPassword.Password;
		}
		protected override void SaveSettingsGeneral( MyAccountSettingsSaveLocation saveLocation )
		{
			DataSourceManager.UserSettings.DashlaneSaveLocation = saveLocation;
		}
		#endregion Events
	}
}
