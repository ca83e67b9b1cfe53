/*
 * Edits the credentials a TrueKey resolver needs: email, password, and either a fixed account or a
 * prompt to pick one from a list at use time. The constructor wraps the password widget, then
 * loads the stored values. SaveInConnection validates and writes them back. OnBrowseAccount lets
 * the user pick an account from a selection dialog and fills the account title and ID.
 */
using System;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.CredentialSettings;

/// <summary>
/// Credential settings view for <seealso cref="TrueKeyCredentialResolverConnectionTypeDescriptor"/>.
/// </summary>
[EditorForTypeDescriptor(typeof(TrueKeyCredentialResolverConnectionTypeDescriptor))]
public class TrueKeyCredentialSettingsView : BaseConnectionSettingsView
{
	/// <inheritdoc />
	public TrueKeyCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection,
		connectionEditMode)
	{
		// The visibility toggle is built for its builder button and not kept; PasswordEntry below
		// receives the same button.
		new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
		txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = Connection };

		// Must run after txtPassword is created, since it sets the password on it.
		LoadSettings();
	}

	/// <inheritdoc />
	public override bool SaveInConnection(Connection connectionToSave)
	{
		// Both email and password are needed in every case; the account check follows.
		if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Password))
		{
			UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired, false);
			return false;
		}

		if (!chkPromptList.Active && string.IsNullOrEmpty(txtAccount.Text))
		{
			UIService.ShowErrorMessage(MsgResources.ATrueKeyAccountMustBeSelected, false);
			return false;
		}

		// With list prompting on, the fixed account title and ID are blanked so none is stored.
		if (chkPromptList.Active)
		{
			txtAccount.Text = txtAccountID.Text = string.Empty;
		}

		connectionToSave.Credentials.TrueKeyEmail = txtEmail.Text;
		connectionToSave.Credentials.TrueKeyPassword = txtPassword.Password;
		connectionToSave.Credentials.TrueKeyAccountTitle = txtAccount.Text;
		connectionToSave.Credentials.TrueKeyAccountID = txtAccountID.Text;
		connectionToSave.Credentials.TrueKeyAlwaysPromptWithList = chkPromptList.Active;

		return true;
	}

	private void LoadSettings()
	{
		txtEmail.Text = Connection.Credentials.TrueKeyEmail;
		txtPassword.Password = Connection.Credentials.TrueKeyPassword;
		txtAccount.Text = Connection.Credentials.TrueKeyAccountTitle;
		txtAccountID.Text = Connection.Credentials.TrueKeyAccountID;
		chkPromptList.Active = Connection.Credentials.TrueKeyAlwaysPromptWithList;
	}

	private void OnPromptWithListToggle(object sender, EventArgs args)
	{
		// Every widget in the account size group is enabled only while list prompting is off.
		sgAccount.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
	}

	private void OnBrowseAccount(object sender, EventArgs args)
	{
		if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Password))
		{
			UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired, false);
			return;
		}

		// Copies the typed email and password into the edited connection before the dialog opens,
		// so the dialog sees them; they stay there even if the dialog is canceled.
		Connection.Credentials.TrueKeyEmail = txtEmail.Text;
		Connection.Credentials.TrueKeyPassword = txtPassword.Password;

		ISelectTrueKeyEntryResult result = UIService.ShowSelectTrueKeyEntry(Connection.Credentials);

		if (result.Canceled || result.SelectedAccount == null)
		{
			return;
		}

		txtAccount.Text = result.SelectedAccount.Name;
		// The account ID is kept as text in the entry and saved as a string.
		txtAccountID.Text = result.SelectedAccount.Id.ToString();
	}

#pragma warning disable 0169, 0649
	#region Gtk Builder
	[Builder.Object] private readonly Entry txtEmail;
	[Builder.Object] private readonly Entry txtAccount;
	[Builder.Object] private readonly Entry txtAccountID;
	[Builder.Object] private readonly CheckButton chkPromptList;
	[Builder.Object] private readonly SizeGroup sgAccount;

	private readonly PasswordEntry txtPassword;

	#endregion
#pragma warning restore 0169, 0649

}
