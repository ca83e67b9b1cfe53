/*
 * Edits a CredentialInfo in place. The constructor copies its user name, domain and password into
 * the entries, and OnOk writes the entry values back onto the same object and hides the dialog.
 * The caller reads the result from the object it passed in, which must not be null because it is
 * dereferenced at once.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class ContactCredentialsWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtUsername;
		[Builder.Object] private readonly Entry txtDomain;
		[Builder.Object] private readonly PasswordStrength txtPasswordStrength;

		private readonly PasswordEntry txtPassword;
		private readonly CredentialInfo credentialInfo;

		public ContactCredentialsWindow(ConnectionEngine engine, Connection connection, CredentialInfo credentialInfo, bool isViewMode) : base(engine)
		{
			// The password entry and its visibility toggle are wrapped from builder objects, and
			// the strength indicator is tied to this entry.
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword"))) { TouchConnection = connection };
			txtPasswordStrength.PasswordEntry = txtPassword;

			this.credentialInfo = credentialInfo;

			txtUsername.Text = this.credentialInfo.UserName;
			txtDomain.Text = this.credentialInfo.Domain;
			txtPassword.Password = this.credentialInfo.Password;

			txtUsername.CanFocus = !isViewMode;
			txtDomain.CanFocus = !isViewMode;
			txtPassword.CanFocus = !isViewMode;
		}

		public void OnOk(object sender, EventArgs args)
		{
			credentialInfo.UserName = txtUsername.Text;
			credentialInfo.Domain = txtDomain.Text;
			credentialInfo.Password = txtPassword.Password;
			Hide();
		}
    }
}
