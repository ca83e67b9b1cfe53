/*
 * Lets the user edit a connection's Pleasant Password Server credential settings in a GTK form.
 * LoadSettings fills the widgets and credentialID from Connection.Credentials, and
 * CommitIntoConnection writes them all back. The browse, refresh and validate handlers first
 * commit into the view's own Connection so the server calls see the current field values, while
 * SaveInConnection commits into the connection it is given. The chosen entry is kept as
 * credentialID, and txtCredential shows its name.
 */
using System;
using Client.Views.Controls;
using Client.Views.PleasantPasswordServerData;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using PassMan.Client.ServiceModels;
using static Daldevel.RemoteDesktopManager.Managers.TrackingManager;
using Entry = Gtk.Entry;
using Builder = Gtk.Builder;
using Button = Gtk.Button;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(PleasantPasswordServerCredentialResolverConnectionTypeDescriptor))]
	public class PleasantPasswordServerCredentialSettingsView : BaseConnectionSettingsView
	{
		private readonly PasswordEntry txtPassword;

		/// <summary>
		/// An empty ID means no entry is chosen; full validation rejects that unless prompting with
		/// the list is on.
		/// </summary>
		private string credentialID = string.Empty;

		// ReSharper disable InconsistentNaming

		[Builder.Object]
		private CheckButton chkUseAccountSettingsUrl;
		
		[Builder.Object]
		private Entry txtUrl;
		
		[Builder.Object]
		private SpinButton spinPort;

		[Builder.Object]
		private CheckButton chkUseAccountSettings;
		
		[Builder.Object]
		private Entry txtUsername;
		
		[Builder.Object]
		private Entry txtCredential;
		
		[Builder.Object]
		private CheckButton chkPromptList;
		
		[Builder.Object]
		private SizeGroup sgAccountSettings;
		
		[Builder.Object]
		private SizeGroup sgAccountSettingsUrl;
		
		[Builder.Object]
		private SizeGroup sgCredential;
		
		// ReSharper restore InconsistentNaming
		
		
		public PleasantPasswordServerCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
			: base(engine, connection, connectionEditMode, SourceFile())
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
			this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.Connection };

			LoadSettings();
		}

		/// <summary>
		/// Returns true without writing anything when the connection uses another credential type.
		/// When account settings are used, the matching widgets are cleared and the port is set to
		/// 10001 before committing, so the connection stores those values instead of the typed
		/// ones.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.PleasantPasswordServer)
			{
				return true;
			}

			if (!ValidateSettings())
			{
				return false;
			}

			if (this.chkUseAccountSettingsUrl.Active)
			{
				this.txtUrl.Text = string.Empty;
				this.spinPort.Value = 10001;
			}

			if (this.chkUseAccountSettings.Active)
			{
				this.txtUsername.Text = string.Empty;
				this.txtPassword.Password = string.Empty;
			}

			CommitIntoConnection(connectionToSave);

			return true;
		}

		private void CommitIntoConnection(Connection connectionToSave)
		{
			connectionToSave.Credentials.UseMyAccountSettingsForHost = this.chkUseAccountSettingsUrl.Active;
			connectionToSave.Credentials.PleasantPasswordServerWebUrl = this.txtUrl.Text;
			// The spin button's double value is stored as a decimal, and LoadSettings converts it
			// back.
			connectionToSave.Credentials.PleasantPasswordServerPort = (decimal)this.spinPort.Value;
			connectionToSave.Credentials.UseMyAccountSettings = this.chkUseAccountSettings.Active;
			connectionToSave.Credentials.PleasantPasswordServerUserName = this.txtUsername.Text;
			connectionToSave.Credentials.PleasantPasswordServerPassword = this.txtPassword.Password;
			connectionToSave.Credentials.PleasantPasswordServerCredentialID = this.credentialID;
			connectionToSave.Credentials.PleasantPasswordServerCredentialName = this.txtCredential.Text;

			connectionToSave.Credentials.PromptForCredential = this.chkPromptList.Active;
		}

		private void LoadSettings()
		{
			this.chkUseAccountSettingsUrl.Active = this.Connection.Credentials.UseMyAccountSettingsForHost;
			this.txtUrl.Text = this.Connection.Credentials.PleasantPasswordServerWebUrl;
			this.spinPort.Value = Convert.ToDouble(this.Connection.Credentials.PleasantPasswordServerPort);
			this.chkUseAccountSettings.Active = this.Connection.Credentials.UseMyAccountSettings;
			this.txtUsername.Text = Connection.Credentials.PleasantPasswordServerUserName;
			this.txtPassword.Password = this.Connection.Credentials.PleasantPasswordServerPassword;
			this.credentialID = this.Connection.Credentials.PleasantPasswordServerCredentialID;
			this.txtCredential.Text = this.Connection.Credentials.PleasantPasswordServerCredentialName;
			this.chkPromptList.Active = this.Connection.Credentials.PromptForCredential;
		}

		/// <summary>
		/// With partial set, only the URL, user name and password are checked; browsing uses this
		/// because the credential is chosen in that dialog.
		/// </summary>
		private bool ValidateSettings(bool partial=false)
		{
			if (!this.chkUseAccountSettingsUrl.Active && string.IsNullOrEmpty(this.txtUrl.Text))
			{
				UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
				return false;
			}

			if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(this.txtUsername.Text))
			{
				UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(txtPassword.Password))
			{
				UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
				return false;
			}

			if (partial)
			{
				return true;
			}

			if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.credentialID))
			{
				UIService.ShowErrorMessage(MsgResources.CredentialIsRequired);
				return false;
			}

			return true;
		}

		private void OnBrowseUrl(object sender, EventArgs args)
		{
			OpenUrl(this.txtUrl.Text);
		}

		private void OnBrowseCredential(object sender, EventArgs args)
		{
			if (!ValidateSettings(true))
			{
				return;
			}

			// Commits into the view's own Connection so the selection dialog sees the current URL
			// and account values; a cancelled dialog leaves the chosen entry unchanged.
			CommitIntoConnection(Connection);

			ISelectPleasantPasswordServerEntry entry = UIService.ShowSelectPleasantPasswordServerEntry(this.Connection);
			if (entry.Canceled)
			{
				return;
			}

			this.txtCredential.Text = entry.Name;
			this.credentialID = entry.ID;
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			CommitIntoConnection(Connection);

			// The reader is disposed when the block ends; a null result leaves the shown name
			// unchanged, and only the name is updated, not credentialID.
			using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.Connection))
			{
				SCredential credential = reader.GetCredential(this.Connection.Credentials.PleasantPasswordServerCredentialID);
				if (credential == null)
				{
					return;
				}
				this.txtCredential.Text = credential.Name;
			}
		}

		private void OnValidate(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			CommitIntoConnection(Connection);

			using PleasantPasswordServerReader reader = new PleasantPasswordServerReader(Connection.Clone(false, false));

			if (reader.Validate())
			{
				// After the server accepts the settings, values from the user settings are copied
				// into any fields that defer to them, and validation runs again on the widgets.
				if (this.chkUseAccountSettings.Active)
				{
					this.txtUsername.Text = DataSourceService.UserSettings.PleasantPasswordServerUserName;
					this.txtPassword.Password = DataSourceService.UserSettings.PleasantPasswordServerPassword;
				}
				if (this.chkUseAccountSettingsUrl.Active)
				{
					this.txtUrl.Text = DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
					this.spinPort.Value = (int)DataSourceService.UserSettings.PleasantPasswordServerPort;
				}

				if (ValidateSettings())
				{
					UIService.ShowMessage(MsgResources.ValidationSuccessful);
					return;
				}
			}

			// Reached when the server check fails or the second validation fails; the reader's
			// error is shown only when one was recorded.
			if (reader.LastError != null)
			{
				UIService.ShowErrorMessage(reader.LastError);
			}
		}

		private void OnPasswordGenerator(object sender, EventArgs args)
		{
			string password = UIManager.ShowPasswordGenerator(true);

			// A null or empty result from the generator keeps the current password.
			if(!string.IsNullOrEmpty(password))
			{
				this.txtPassword.Password = password;
			}
		}

		private void OnPromptWithListToggle(object sender, EventArgs args)
		{
			// Each toggle handler disables the widgets in its size group while its check box is
			// checked.
			this.sgCredential.Widgets.ForEach(widget => { widget.Sensitive = !this.chkPromptList.Active; });
		}

		private void OnAccountSettingsToggle(object sender, EventArgs args)
		{
			this.sgAccountSettings.Widgets.ForEach(widget => { widget.Sensitive = !this.chkUseAccountSettings.Active; });
		}

		private void OnAccountSettingsUrlToggle(object sender, EventArgs args)
		{
			this.sgAccountSettingsUrl.Widgets.ForEach(widget => { widget.Sensitive = !this.chkUseAccountSettingsUrl.Active; });
		}
	}
}
