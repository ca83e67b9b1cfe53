/*
 * Edits the CyberArk AIM settings for the My Account Settings dialog. These are an application ID,
 * a certificate mode chosen in a combo box, and a certificate thumbprint that only Manual mode
 * uses. The base view calls LoadSettings to fill the widgets from a DataSourceUserSettings,
 * CanSaveFromControls to validate them and SaveSettings to write them back. The combo is filled
 * from the CyberArkAimCertificateMode enum, and CurrentCertificateMode reads the chosen value back
 * from the store. OnBrowse fills the thumbprint from a certificate picker.
 */
using System;
using Gtk;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
	using Client.Windows.Select;

	public class CyberArkAimMyAccountSettingsView : BaseMyAccountSettingsView
	{
		/// <summary>
		/// Column indexes of storeCertificateMode: the display name and the enum value.
		/// </summary>
		const int COMBO_BOX_NAME = 0;
		const int COMBO_BOX_VALUE = 1;

		#region Constructor & Variables
		public CyberArkAimMyAccountSettingsView( ConnectionEngine engine )
			: this( Helpers.BuilderHelper.CreateBuilder(), engine )
		{
		}
		[Builder.Object]
		readonly ComboBox cbCertificateMode = null;
		[Builder.Object]
		readonly ListStore storeCertificateMode = null;
		[Builder.Object]
		readonly Entry txtThumbprint = null;
		[Builder.Object]
		readonly SizeGroup sgManual = null;
		readonly Views.Controls.PasswordEntry txtApplicationId = null;
		CyberArkAimMyAccountSettingsView( Builder builder, ConnectionEngine engine )
			: base( engine, builder.GetRawOwnedObject( nameof( CyberArkAimMyAccountSettingsView ) ) )
		{
			builder.Autoconnect( this );
			Helpers.BuilderHelper.Translate( this );

			// The application ID is shown in a PasswordEntry that has no reveal button.
			this.txtApplicationId = new Controls.PasswordEntry( builder.GetRawOwnedObject( nameof( this.txtApplicationId ) ) );
			this.cbCertificateMode.PopulateLocalized<CyberArkAimCertificateMode>( m => m == CyberArkAimCertificateMode.None );
		}
		#endregion Constructor & Variables

		#region Properties
		public CyberArkAimCertificateMode CurrentCertificateMode
		{
			get
			{
				// With no active row the result is None, the same value that ClearSettings stores.
				if ( this.cbCertificateMode.GetActiveIter( out TreeIter iter ) == false )
					return CyberArkAimCertificateMode.None;
				return (CyberArkAimCertificateMode)this.storeCertificateMode.GetValue( iter, COMBO_BOX_VALUE );
			}
		}
		#endregion Properties

		#region Public Methods
		public override bool CanSaveFromControls()
		{
			// An empty application ID is valid when there is no manual thumbprint, and a
			// thumbprint typed in another mode is ignored. Example: empty ID, Manual mode and a
			// filled thumbprint fall through, and the application ID message shows.
			if ( string.IsNullOrEmpty( this.txtApplicationId.Password ) && ( string.IsNullOrEmpty( this.txtThumbprint.Text ) || this.CurrentCertificateMode != CyberArkAimCertificateMode.Manual ) )
				return true;
			if ( string.IsNullOrEmpty( this.txtApplicationId.Password ) )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.TheApplicationIDIsRequired, this.txtApplicationId );
				return false;
			}
			if ( string.IsNullOrEmpty( this.txtThumbprint.Text ) && this.CurrentCertificateMode == CyberArkAimCertificateMode.Manual )
			{
				UIManager.ShowValidationErrorMessage( MsgResources.CyberArkAimTheCertificateIsRequired, this.txtThumbprint );
				return false;
			}
			return true;
		}
		public override void ClearCredentials()
		{
			this.txtApplicationId.Password = string.Empty;
			this.txtThumbprint.Text = string.Empty;
			this.cbCertificateMode.SelectValue<CyberArkAimCertificateMode>( m => m == CyberArkAimCertificateMode.None );
		}
		#endregion Public Methods

		#region Events
		protected override void ClearSettings( DataSourceUserSettings userSettings )
		{
			userSettings.CyberArkAimApplicationID = string.Empty;
			userSettings.CyberArkAimCertificateMode = CyberArkAimCertificateMode.None;
			userSettings.CyberArkAimCertificateThumbprint = string.Empty;
		}
		protected override void LoadSettings( DataSourceUserSettings userSettings )
		{
			this.txtApplicationId.Password = userSettings.CyberArkAimApplicationID;
			this.cbCertificateMode.SelectValue<CyberArkAimCertificateMode>( v => v == userSettings.CyberArkAimCertificateMode );
			this.txtThumbprint.Text = userSettings.CyberArkAimCertificateThumbprint;
		}
		protected override void SaveSettings( DataSourceUserSettings userSettings )
		{
			userSettings.CyberArkAimApplicationID = this.txtApplicationId.Password;
			userSettings.CyberArkAimCertificateMode = this.CurrentCertificateMode;
			// Reads back the mode assigned on the line above, so a thumbprint is kept only in
			// Manual mode and blanked in every other mode.
			userSettings.CyberArkAimCertificateThumbprint = userSettings.CyberArkAimCertificateMode == CyberArkAimCertificateMode.Manual ? this.txtThumbprint.Text : string.Empty;
		}
		protected override void SaveSettingsGeneral( MyAccountSettingsSaveLocation saveLocation )
		{
			DataSourceManager.UserSettings.CyberArkAimSaveLocation = saveLocation;
		}
		void OnBrowse( object sender, EventArgs args )
		{
			// Lists certificates from the current user's personal store, with true as the third
			// argument. The using block disposes the dialog whether or not OK is chosen, and any
			// other response leaves the thumbprint unchanged.
			using ( var dialog = new SelectCertificateThumbprintWindow( System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, true ) )
			{
				if ( dialog.Run() != (int)ResponseType.Ok )
					return;

				this.txtThumbprint.Text = dialog.Thumbprint;
			}
		}
		void OnCertificateModeChange( object sender, EventArgs args )
		{
			this.SetControlStates();
		}
		#endregion Events
	}
}
