/*
 * Edits the Bitwarden client ID, client secret and master password for the My Account Settings
 * dialog, plus a keep-in-memory flag. The base view calls LoadSettings to fill the widgets from a
 * DataSourceUserSettings, CanSaveFromControls to validate them and SaveSettings to write them
 * back. ClearSettings resets the stored values. The authentication mode is fixed to client ID, so
 * the username setting is blanked on every save. Two generator handlers fill the secret fields
 * from the password generator dialog.
 */
using System;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class BitwardenMyAccountSettingsView : BaseMyAccountSettingsView
	{
		#region Constructor & Variables
		public BitwardenMyAccountSettingsView( ConnectionEngine engine )
			: this( Helpers.BuilderHelper.CreateBuilder(), engine )
		{
		}
		[Builder.Object]
		readonly Entry txtClientId = null;
		readonly Views.Controls.PasswordEntry txtClientSecret = null;
		readonly Views.Controls.PasswordEntry txtMasterPassword = null;
		[Builder.Object]
		readonly Label lblClientId = null;
		[Builder.Object]
		readonly Label lblClientSecret = null;
		[Builder.Object]
		readonly Button butClientSecretGenerator = null;
		readonly Views.Controls.PasswordVisibilityButton butMasterPasswordVisibility = null;
		readonly Views.Controls.PasswordVisibilityButton butClientSecretVisibility = null;
		[Builder.Object]
		readonly CheckButton chkKeepInMemory = null;
		BitwardenMyAccountSettingsView( Builder builder, ConnectionEngine engine )
			: base( engine, builder.GetRawOwnedObject( nameof( BitwardenMyAccountSettingsView ) ) )
		{
			builder.Autoconnect( this );
			Helpers.BuilderHelper.Translate( this );
			// Each reveal button is hidden when policy forbids revealing passwords, and its
			// PasswordEntry then receives null instead of the button, so no reveal control is
			// linked to that entry.
			this.butMasterPasswordVisibility = new Views.Controls.PasswordVisibilityButton( builder.GetRawOwnedObject( nameof( this.butMasterPasswordVisibility ) ) ) { Visible = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings == false };
			txtMasterPassword = new Views.Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( txtMasterPassword ) ), this.butMasterPasswordVisibility.Visible ? this.butMasterPasswordVisibility : null );
			this.butClientSecretVisibility = new Views.Controls.PasswordVisibilityButton( builder.GetRawOwnedObject( nameof( this.butClientSecretVisibility ) ) ) { Visible = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings == false };
			txtClientSecret = new Views.Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( txtClientSecret ) ), this.butClientSecretVisibility.Visible ? this.butClientSecretVisibility : null );
			this.SetControlStates();
		}
		#endregion Constructor & Variables

		#region Properties
		/// <summary>
		/// Fixed to ClientId. SaveSettings stores this value and CanSaveFromControls tests it.
		/// </summary>
		BitwardenAuthenticationMode CurrentAuthenticationMode => BitwardenAuthenticationMode.ClientId;
		#endregion Properties

		#region Public Methods
		public override bool CanSaveFromControls()
		{
			// Because the mode is always ClientId, the first test reduces to all three fields
			// being empty, which counts as valid. Otherwise each field is required in turn, and
			// the first missing one shows its message against its widget. Example: a client ID
			// with no secret fails on the secret.
			if ( this.CurrentAuthenticationMode == BitwardenAuthenticationMode.ClientId && string.IsNullOrEmpty( this.txtClientId.Text ) && string.IsNullOrEmpty( this.txtClientSecret.Password ) && string.IsNullOrEmpty( this.txtMasterPassword.Password ) )
				return true;
			if ( string.IsNullOrEmpty( this.txtClientId.Text ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.TheClientIdIsRequired, this.txtClientId );
				return false;
			}
			if ( string.IsNullOrEmpty( this.txtClientSecret.Password ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.TheClientSecretIsRequired, this.txtClientSecret );
				return false;
			}
			if ( string.IsNullOrEmpty( this.txtMasterPassword.Password ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.ThePasswordIsRequired, this.txtMasterPassword );
				return false;
			}
			return true;
		}
		public override void ClearCredentials()
		{
			this.txtClientId.Text = string.Empty;
			this.txtClientSecret.Password = string.Empty;
			this.txtMasterPassword.Password = string.Empty;
		}
		#endregion Public Methods

		#region Events

		protected override void ClearSettings( DataSourceUserSettings userSettings )
		{
			// Resets the mode to ClientId and blanks every Bitwarden value, including the
			// username, which this view never shows.
			userSettings.BitwardenAuthenticationMode = BitwardenAuthenticationMode.ClientId;
			userSettings.BitwardenUsername = string.Empty;
			userSettings.BitwardenClientID = string.Empty;
			userSettings.BitwardenClientSecret = string.Empty;
			userSettings.BitwardenPassword = string.Empty;
			userSettings.BitwardenKeepPasswordInMemory = false;
		}

		protected override void LoadSettings( DataSourceUserSettings userSettings )
		{
			this.txtClientId.Text = userSettings.BitwardenClientID;
			this.txtClientSecret.Password = userSettings.BitwardenClientSecret;
			this.txtMasterPassword.Password = userSettings.BitwardenPassword;
			this.chkKeepInMemory.Active = userSettings.BitwardenKeepPasswordInMemory;
		}

		protected override void SaveSettings( DataSourceUserSettings userSettings )
		{
			userSettings.BitwardenAuthenticationMode = this.CurrentAuthenticationMode;
			userSettings.BitwardenClientID = this.txtClientId.Text;
			userSettings.BitwardenClientSecret = this.txtClientSecret.Password;
			// Blanked because this view has no username field and the mode saved above is
			// ClientId.
			userSettings.BitwardenUsername = string.Empty;
			userSettings.BitwardenPassword = this.txtMasterPassword.Password;
			userSettings.BitwardenKeepPasswordInMemory = this.chkKeepInMemory.Active;
		}
		protected override void SaveSettingsGeneral( MyAccountSettingsSaveLocation saveLocation )
		{
			// Goes to the global DataSourceManager.UserSettings, not to a passed settings object.
			DataSourceManager.UserSettings.BitwardenSaveLocation = saveLocation;
		}
		void OnMasterPasswordGenerator( object sender, EventArgs args )
		{
			// Both generator handlers pass true as the second argument. An empty or null result
			// leaves the field unchanged.
			var password = UIManager.ShowPasswordGenerator( this.Engine, true );
			if ( string.IsNullOrEmpty( password ) )
				return;
			this.txtMasterPassword.Password = password;
		}
		void OnClientSecretGenerator( object sender, EventArgs args )
		{
			var password = UIManager.ShowPasswordGenerator( this.Engine, true );
			if ( string.IsNullOrEmpty( password ) )
				return;
			this.txtClientSecret.Password = password;
		}
		#endregion Events
	}
}
