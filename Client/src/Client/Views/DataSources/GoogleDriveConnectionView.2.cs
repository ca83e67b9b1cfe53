/*
 * Edits a Google Drive connection data source. The constructor copies it into the builder widgets,
 * ValidateDataSource requires a name and a filename, and Save writes the widgets back. The
 * refreshToken field carries the account's validation state: validating sets it from
 * GoogleDriveManager, clearing empties it, and Save stores it in the data source's
 * GoogleDriveConnection. Each handler reruns SetControlStates to match the buttons, status text
 * and master key fields to that state.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSources
{
	public class GoogleDriveConnectionView : BgalvoTecSourceView
	{
		[Builder.Object]
		readonly Button butValidateGoogleDrive = null;
		[Builder.Object]
		readonly Button butClearValidation = null;
		[Builder.Object]
		readonly CheckButton chkAlwaysAskMasterKey = null;
		[Builder.Object]
		readonly CheckButton chkRestrictedGoogleDriveAccess = null;
		[Builder.Object]
		readonly Entry txtName = null;
		[Builder.Object]
		readonly Entry txtGoogleUsername = null;
		[Builder.Object]
		readonly Entry txtFilename = null;
		[Builder.Object]
		readonly Image imgGeneral = null;
		[Builder.Object]
		readonly Label lblAccountStatus = null;
		[Builder.Object]
		readonly Label lblMasterKey = null;

		readonly PasswordEntry txtMasterKey = null;
		/// <summary>
		/// Working refresh token. Empty means the account is not validated, and only Save copies it
		/// into the data source.
		/// </summary>
		string refreshToken;

		public GoogleDriveConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
		{
		}

		private GoogleDriveConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder) : base(builder.GetRawOwnedObject("GoogleDriveConnectionView"))
		{
			builder.Autoconnect(this);

			ConnectionDataSource = dataSource;
			// With no data source the view stops here, before translation and before the master
			// key entry is wrapped.
			if (ConnectionDataSource == null) return;

			this.Translate();

			if (isReadOnly) this.SetReadOnly();

			txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"));

			LoadDataSource(ConnectionDataSource);
		}

		public override DataSourceType DataSourceType => DataSourceType.GoogleDrive;

		public override void Save()
		{
			base.Save();

			if (!(ConnectionDataSource is GoogleDriveConnectionDataSource googleDriveConnectionDataSource))
			{
				return;
			}

			googleDriveConnectionDataSource.Name = txtName.Text;
			googleDriveConnectionDataSource.Filename = txtFilename.Text;
			// The token is saved as the view holds it, so after a cleared validation this stores
			// null.
			googleDriveConnectionDataSource.GoogleDriveConnection.RefreshToken = refreshToken;
			googleDriveConnectionDataSource.Username = txtGoogleUsername.Text;
			googleDriveConnectionDataSource.PromptForMasterKeyPassword = chkAlwaysAskMasterKey.Active;
			// When the master key is prompted for, no password is stored.
			googleDriveConnectionDataSource.MasterKeyPassword = chkAlwaysAskMasterKey.Active ? string.Empty : txtMasterKey.Password;
			googleDriveConnectionDataSource.RestrictApplicationData = chkRestrictedGoogleDriveAccess.Active;
		}

		/// <summary>
		/// Checks stop at the first failure, name before filename, and show an error message.
		/// </summary>
		public override bool ValidateDataSource()
		{
			if (string.IsNullOrWhiteSpace(txtName.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheDataSourceNameIsRequired);
				return false;
			}

			if (string.IsNullOrEmpty(txtFilename.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheDataSourceFilenameIsRequired);
				return false;
			}

			return true;
		}

		void LoadDataSource(BaseConnectionDataSource connectionDataSource)
		{
			imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.GoogleDrive).ToPixbuf();

			if (connectionDataSource is GoogleDriveConnectionDataSource googleDriveConnectionDataSource)
			{
				refreshToken = googleDriveConnectionDataSource.GoogleDriveConnection.RefreshToken;
				txtName.Text = googleDriveConnectionDataSource.Name;
				txtFilename.Text = googleDriveConnectionDataSource.Filename;
				txtGoogleUsername.Text = googleDriveConnectionDataSource.Username;
				chkAlwaysAskMasterKey.Active = googleDriveConnectionDataSource.PromptForMasterKeyPassword;
				txtMasterKey.Password = googleDriveConnectionDataSource.MasterKeyPassword;
				chkRestrictedGoogleDriveAccess.Active = googleDriveConnectionDataSource.RestrictApplicationData;
			}
			else
			{
				txtName.Text = string.Empty;
				txtFilename.Text = string.Empty;
				txtGoogleUsername.Text = string.Empty;
				chkAlwaysAskMasterKey.Active = true;
				txtMasterKey.Password = string.Empty;
				chkRestrictedGoogleDriveAccess.Active = false;
			}

			SetControlStates();
		}

		void SetControlStates()
		{
			// Exactly one of validate and clear shows: validate while no refresh token is held,
			// clear once one is.
			butClearValidation.Visible = !string.IsNullOrEmpty(refreshToken);
			butValidateGoogleDrive.Visible = string.IsNullOrEmpty(refreshToken);
			lblAccountStatus.Text = string.IsNullOrEmpty(refreshToken) ? 
									MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtGoogleUsername.Text);
			txtMasterKey.Sensitive = !chkAlwaysAskMasterKey.Active;
			lblMasterKey.Sensitive = !chkAlwaysAskMasterKey.Active;
			// The restricted access choice shows only on development computers. It locks once a
			// token exists, because its flag is passed along when the token is requested.
			chkRestrictedGoogleDriveAccess.Visible = SystemManager.IsDevelopmentComputer;
			chkRestrictedGoogleDriveAccess.Sensitive = string.IsNullOrEmpty(refreshToken);
		}

		void OnAlwaysAskMasterKey(object sender, System.EventArgs args)
		{
			SetControlStates();
		}

		void OnClearValidation(object sender, System.EventArgs args)
		{
			// Only the working token is cleared. The data source keeps its token until Save
			// overwrites it.
			refreshToken = null;
			SetControlStates();
		}

		/// <summary>
		/// Requests a refresh token with the fixed client ID and secret. When restricted access is
		/// checked, the restricted connection is set up and the flag set on the data source first,
		/// so the request uses it. A data source with no GoogleDriveConnection leaves the token
		/// unchanged.
		/// </summary>
		void OnValidateGoogleDrive(object sender, System.EventArgs args)
		{
			if (ConnectionDataSource is GoogleDriveConnectionDataSource googleDriveConnectionDataSource)
			{
				if (googleDriveConnectionDataSource.GoogleDriveConnection != null)
				{
					if (chkRestrictedGoogleDriveAccess.Active)
					{
						googleDriveConnectionDataSource.InitializeRestrictedGoogleDriveConnection();
						googleDriveConnectionDataSource.RestrictApplicationData = true;
					}

					refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection.ClientID,
						Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection.ClientSecret, googleDriveConnectionDataSource.RestrictApplicationData, googleDriveConnectionDataSource);
				}
			}

			SetControlStates();
		}

		void OnRestrictDriveAccess(object sender, System.EventArgs args)
		{
			SetControlStates();
		}
	}
}
