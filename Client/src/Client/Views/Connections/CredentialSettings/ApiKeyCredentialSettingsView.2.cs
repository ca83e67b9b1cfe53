/*
 * Edits the API ID, API key, URL and tenant ID held in a connection's credentials. The constructor
 * wraps the key widget in a PasswordEntry with a reveal button and a strength indicator. It then
 * copies the four stored values into the controls and sets the key's sensitivity. SaveInConnection
 * copies the four values back with no validation and returns true.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(ApiKeyCredentialResolverConnectionTypeDescriptor))]
	public class ApiKeyCredentialSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object]
		private readonly Gtk.Entry txtApiID;
		[Builder.Object]
		private readonly Gtk.Entry txtUrl;
		[Builder.Object]
		private readonly Gtk.Entry txtTenantID;
		[Builder.Object]
		private readonly Gtk.Button butRevealPassword;
		[Builder.Object]
		private readonly Gtk.Button butGeneratePassword;
		/// <summary>
		/// Created in the constructor from the raw builder widget and paired with the reveal
		/// button, with TouchConnection set to this view's connection.
		/// </summary>
		private readonly PasswordEntry txtApiKey;

		public ApiKeyCredentialSettingsView(Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode, GetGladeFilePath())
		{
			txtApiKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtApiKey"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword"))) { TouchConnection = this.Connection };
			// The strength widget is not stored in a field; its only link to this view is the
			// txtApiKey passed to it.
			new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), txtApiKey);

			this.txtApiID.Text = this.Connection.Credentials.APIID;
			this.txtApiKey.Password = this.Connection.Credentials.APIKey;
			this.txtUrl.Text = this.Connection.Credentials.APIUrl;
			this.txtTenantID.Text = this.Connection.Credentials.TenantID;

			this.SetControlStates();
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			connectionToSave.Credentials.APIID = this.txtApiID.Text;
			connectionToSave.Credentials.APIKey = this.txtApiKey.Password;
			connectionToSave.Credentials.APIUrl = this.txtUrl.Text;
			connectionToSave.Credentials.TenantID = this.txtTenantID.Text;

			return true;
		}

		private void SetControlStates()
		{
			((Gtk.Widget)this.txtApiKey).Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;
		}

		private void ShowPasswordGenerator(object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true);

			// A null or empty result from the generator leaves the current key unchanged.
			this.txtApiKey.Password = !string.IsNullOrEmpty(password) ? password : this.txtApiKey.Password;
		}
	}
}
