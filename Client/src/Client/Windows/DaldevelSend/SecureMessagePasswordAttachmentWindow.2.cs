/*
 * Collects a title, username and password for a credential attachment in a modal dialog and
 * exposes the three values to the caller after it runs. Every edit to any of the three fields
 * re-checks whether the OK button may be enabled.
 */
using Gtk;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Windows.DaldevelSend
{
	public class SecureMessagePasswordAttachmentWindow : BaseModalDialog
	{
		[UI]
		private readonly Button butOk;
		[UI]
		readonly Entry txtTitle;
		[UI]
		readonly Entry txtUsername;
		readonly PasswordEntry txtPassword;

		public SecureMessagePasswordAttachmentWindow() : base()
		{
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordEntryButtons"), true, false, true));
			txtPassword.Changed += (sender, args) => SetControlStates();
			txtTitle.Changed += (sender, args) => SetControlStates();
			txtUsername.Changed += (sender, args) => SetControlStates();
		}

		public string Password => txtPassword.Password;
		public string Title => txtTitle.Text;
		public string Username => txtUsername.Text; 

		/// <summary>
		/// OK is enabled only when all three fields are non-empty. Whitespace-only text still
		/// counts as filled, because only null or empty strings disable it.
		/// </summary>
		private void SetControlStates()
		{
			butOk.Sensitive = !string.IsNullOrEmpty(txtTitle.Text) &&
				!string.IsNullOrEmpty(txtUsername.Text) &&
				!string.IsNullOrEmpty(txtPassword.Password);
		}
	}
}
