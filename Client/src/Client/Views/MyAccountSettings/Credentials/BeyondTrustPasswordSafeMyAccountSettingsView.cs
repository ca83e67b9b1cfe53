/*
 * Edits the BeyondTrust Password Safe username, domain and password for the My Account Settings
 * dialog, plus a flag to keep the password in memory. The base view drives it through the
 * overridden hooks. LoadSettings copies a DataSourceUserSettings into the widgets,
 * CanSaveFromControls validates them, SaveSettings copies them back, and ClearSettings blanks the
 * stored values. SetControlStates derives widget state from the checkbox, the reveal policy and
 * whether a value is held under the in-memory key, and both event handlers rerun it after each
 * change.
 */
using System;
using Gtk;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class BeyondTrustPasswordSafeMyAccountSettingsView : BaseMyAccountSettingsView
	{
		/// <summary>
		/// Key under which InMemoryFieldManager holds the password. SetControlStates tests it and
		/// OnClear removes it, so both must use this same constant.
		/// </summary>
		const string PASSWORD_IN_MEMORY_FIELD = "6DD17193-A122-43C3-A5A8-69962B3893BE";

		#region Constructor & Variables
		/// <summary>
		/// Creates a fresh builder and hands it to the private constructor, which reads the layout
		/// from it.
		/// </summary>
		public BeyondTrustPasswordSafeMyAccountSettingsView( ConnectionEngine engine )
			: this( Helpers.BuilderHelper.CreateBuilder(), engine )
		{
		}
		[UI]
		readonly Entry txtUsername = null;
		[UI]
		readonly Entry txtDomain = null;
		readonly Views.Controls.PasswordEntry txtPassword = null;
		readonly Views.Controls.PasswordVisibilityButton butPasswordVisibility = null;
		[UI]
		readonly CheckButton chkKeepInMemory = null;
		[UI]
		readonly LinkButton butClear = null;
		/// <summary>
		/// The base receives the root widget named after this class. Autoconnect fills the [UI]
		/// fields and hooks the handlers first, the two wrappers are built afterwards, and
		/// SetControlStates runs last because it reads txtPassword and butPasswordVisibility.
		/// </summary>
		BeyondTrustPasswordSafeMyAccountSettingsView( Builder builder, ConnectionEngine engine )
			: base( engine, builder.GetRawOwnedObject( nameof( BeyondTrustPasswordSafeMyAccountSettingsView ) ) )
		{
			builder.Autoconnect( this );
			Helpers.BuilderHelper.Translate( this );
			butPasswordVisibility = new Views.Controls.PasswordVisibilityButton( builder.GetRawOwnedObject( nameof( butPasswordVisibility ) ) );
			txtPassword = new Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( txtPassword ) ), butPasswordVisibility );
			this.SetControlStates();
		}
		#endregion Constructor & Variables

		#region Public Methods
		/// <summary>
		/// While keep-in-memory is checked, the password entry and the reveal button are disabled.
		/// The reveal button is hidden outright when policy forbids revealing, and the clear link
		/// shows only while a value exists under the in-memory key.
		/// </summary>
		public override void SetControlStates()
		{
			base.SetControlStates();
			txtPassword.Sensitive = this.chkKeepInMemory.Active == false;
			this.butPasswordVisibility.Visible = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings == false;
			this.butPasswordVisibility.Sensitive = this.chkKeepInMemory.Active == false;
			this.butClear.Visible = InMemoryFieldManager.InMemoryFieldExists( PASSWORD_IN_MEMORY_FIELD );
		}
		public override bool CanSaveFromControls()
		{
			// All three fields empty counts as valid, so saving no credentials at all is allowed.
			// Otherwise only the username is required: a domain of "corp" with an empty username
			// shows the message and returns false.
			if ( string.IsNullOrEmpty( this.txtUsername.Text ) && string.IsNullOrEmpty( this.txtDomain.Text ) && string.IsNullOrEmpty( this.txtPassword.Password ) )
				return true;
			if ( string.IsNullOrEmpty( this.txtUsername.Text ) )
			{
				UIManager.ShowValidationMessage( MsgResources.TheUserNameIsRequired );
				return false;
			}
			return true;
		}
		public override void ClearCredentials()
		{
			this.txtUsername.Text = string.Empty;
			this.txtDomain.Text = string.Empty;
			this.txtPassword.Password = string.Empty;
			this.chkKeepInMemory.Active = false;
		}
		#endregion Public Methods

		#region Events
		protected override void ClearSettings( DataSourceUserSettings userSettings )
		{
			userSettings.BeyondTrustPasswordSafeUsername = string.Empty;
			userSettings.BeyondTrustPasswordSafeDomain = string.Empty;
			userSettings.BeyondTrustPasswordSafePassword = string.Empty;
			userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory = false;
		}
		protected override void LoadSettings( DataSourceUserSettings userSettings )
		{
			this.txtUsername.Text = userSettings.BeyondTrustPasswordSafeUsername;
			this.txtDomain.Text = userSettings.BeyondTrustPasswordSafeDomain;
			this.txtPassword.Password = userSettings.BeyondTrustPasswordSafePassword;
			this.chkKeepInMemory.Active = userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory;
		}
		protected override void SaveSettings( DataSourceUserSettings userSettings )
		{
			userSettings.BeyondTrustPasswordSafeUsername = this.txtUsername.Text;
			userSettings.BeyondTrustPasswordSafeDomain = this.txtDomain.Text;
			userSettings.BeyondTrustPasswordSafePassword = this.txtPassword.Password;
			userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory = this.chkKeepInMemory.Active;
		}
		protected override void SaveSettingsGeneral( MyAccountSettingsSaveLocation saveLocation )
		{
			// Writes to the global DataSourceManager.UserSettings rather than to a passed settings
			// object.
			DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation = saveLocation;
		}
		void OnKeepInMemory( object sender, EventArgs args )
		{
			this.SetControlStates();
		}
		void OnClear( object sender, EventArgs args )
		{
			// Removes the held value first, so the SetControlStates that follows hides the clear
			// link.
			InMemoryFieldManager.ClearInMemoryField( PASSWORD_IN_MEMORY_FIELD );
			this.SetControlStates();
		}

		#endregion Events
	}
}
