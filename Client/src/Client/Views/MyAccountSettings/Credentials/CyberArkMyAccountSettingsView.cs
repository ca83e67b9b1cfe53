/*
 * Edits the CyberArk username and password for the My Account Settings dialog, with an option to
 * append an RSA SecurID code taken from a chosen credential connection. The constructor fills the
 * SecurID combo with the matching connections, storing each one's name and Connection object in a
 * row. LoadSettings selects the saved connection by ID, and SaveSettings stores the selected
 * connection's ID. SetControlStates enables the combo only while the append option is checked, and
 * a password-strength widget is bound to the password entry.
 */
using System;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class CyberArkMyAccountSettingsView : BaseMyAccountSettingsView
	{
		/// <summary>
		/// Column indexes of storeRSASecurID: the name text and the Connection object.
		/// </summary>
		const int COMBOBOX_COLUMN_NAME = 0;
		const int COMBOBOX_COLUMN_VALUE = 1;

		#region Constructor & Variables
		public CyberArkMyAccountSettingsView( ConnectionEngine engine )
			: this( Helpers.BuilderHelper.CreateBuilder(), engine )
		{
		}
		[Builder.Object]
		readonly Entry txtUsername = null;
		readonly Views.Controls.PasswordEntry txtPassword = null;
		[Builder.Object]
		readonly CheckButton chkAppendRSASecurIDCodeToPassword = null;
		[Builder.Object]
		readonly ComboBox cbRSASecurIDCredential = null;
		[Builder.Object]
		readonly ListStore storeRSASecurID = null;
		[Builder.Object]
		readonly PasswordStrength txtPasswordStrength = null;
		CyberArkMyAccountSettingsView( Builder builder, ConnectionEngine engine )
			: base( engine, builder.GetRawOwnedObject( nameof( CyberArkMyAccountSettingsView ) ) )
		{
			builder.Autoconnect( this );
			Helpers.BuilderHelper.Translate( this );
			// The reveal button is hidden under the reveal policy, and the PasswordEntry then
			// receives null instead of the button.
			Views.Controls.PasswordVisibilityButton butPasswordVisibility = new Views.Controls.PasswordVisibilityButton( builder.GetRawOwnedObject( nameof( butPasswordVisibility ) ) ) { Visible = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings == false };
			this.txtPassword = new Views.Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( txtPassword ) ), butPasswordVisibility.Visible ? butPasswordVisibility : null );
			this.txtPasswordStrength.PasswordEntry = this.txtPassword;
			// Keeps only PasswordList connections whose credential type is RsaSecurId, appended in
			// the order ConnectionManager.Connections yields them.
			foreach ( var conn in ConnectionManager.Connections.Where( conn => conn.ConnectionType == ConnectionType.PasswordList && conn.Credentials.CredentialType == CredentialResolverConnectionType.RsaSecurId ) )
			{
				this.storeRSASecurID.AppendValues( conn.Name, conn );
			}
		}
		#endregion Constructor & Variables

		#region Properties
		Connection RSASecurIDConnection
		{
			get
			{
				// Null when nothing is chosen or when the row's value is not a Connection.
				if ( this.cbRSASecurIDCredential.GetActiveIter( out TreeIter iter ) == false )
					return null;
				return this.storeRSASecurID.GetValue( iter, 1 ) as Connection;
			}
		}
		#endregion Properties

		#region Public Methods
		public override bool CanSaveFromControls()
		{
			// Empty username and password are valid unless append is checked with no connection
			// chosen. Example: both fields empty, append checked and nothing chosen fall through,
			// and the username message shows before the SecurID check is reached.
			if ( string.IsNullOrEmpty( this.txtUsername.Text ) && string.IsNullOrEmpty( this.txtPassword.Password ) && ( this.chkAppendRSASecurIDCodeToPassword.Active == false || this.RSASecurIDConnection != null ) )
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
			if ( this.chkAppendRSASecurIDCodeToPassword.Active && this.RSASecurIDConnection == null )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.TheRSASecurIDCredentialIsRequired, this.cbRSASecurIDCredential );
				return false;
			}
			return true;
		}
		public override void ClearCredentials()
		{
			this.txtUsername.Text = string.Empty;
			this.txtPassword.Password = string.Empty;
			this.chkAppendRSASecurIDCodeToPassword.Active = false;
		}
		public override void SetControlStates()
		{
			base.SetControlStates();
			this.cbRSASecurIDCredential.Sensitive = this.chkAppendRSASecurIDCodeToPassword.Active;
		}
		#endregion Public Methods

		#region Events
		protected override void ClearSettings( DataSourceUserSettings userSettings )
		{
			userSettings.CyberArkUsername = string.Empty;
			userSettings.CyberArkPassword = string.Empty;
			userSettings.CyberArkAppendRSASecurIDCodeToPassword = false;
			userSettings.CyberArkRSASecurIDConnectionID = string.Empty;
		}
		protected override void LoadSettings( DataSourceUserSettings userSettings )
		{
			this.txtUsername.Text = userSettings.CyberArkUsername;
			this.txtPassword.Password = userSettings.CyberArkPassword;
			this.chkAppendRSASecurIDCodeToPassword.Active = userSettings.CyberArkAppendRSASecurIDCodeToPassword;
			this.LoadRSASecurIDConnection( userSettings.CyberArkRSASecurIDConnectionID );
		}
		protected override void SaveSettings( DataSourceUserSettings userSettings )
		{
			userSettings.CyberArkUsername = this.txtUsername.Text;
			userSettings.CyberArkPassword = this.txtPassword.Password;
			userSettings.CyberArkAppendRSASecurIDCodeToPassword = this.chkAppendRSASecurIDCodeToPassword.Active;
			// Stores an empty string when no connection is chosen.
			userSettings.CyberArkRSASecurIDConnectionID = this.RSASecurIDConnection?.ID.ToString() ?? string.Empty;
		}
		protected override void SaveSettingsGeneral( MyAccountSettingsSaveLocation saveLocation )
		{
			DataSourceManager.UserSettings.CyberArkSaveLocation = saveLocation;
		}
		void LoadRSASecurIDConnection( string id )
		{
			// Selects nothing when the ID is empty or the data source has no such connection, so
			// the combo keeps its current selection.
			if ( string.IsNullOrEmpty( id ) )
				return;
			if ( EngineCurrencyManager.DataSourceEngine.FindConnection( id ) == null )
				return;
			// Foreach stops at the first callback that returns true, so only the first row whose
			// Connection ID string matches is activated. Returning false skips a row.
			this.storeRSASecurID.Foreach( ( model, path, iter ) =>
			{
				if ( !( model.GetValue( iter, 1 ) is Connection conn ) )
					return false;
				if ( conn.ID.ToString() != id )
					return false;
				this.cbRSASecurIDCredential.SetActiveIter( iter );
				return true;
			} );
		}
		void OnAppendRSASecurIDToggle( object sender, EventArgs args )
		{
			this.SetControlStates();
		}
		#endregion Events
	}
}
