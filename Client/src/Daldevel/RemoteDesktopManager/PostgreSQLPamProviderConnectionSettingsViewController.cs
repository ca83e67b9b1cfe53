/*
 * Edits the connection settings for a PostgreSQL PAM provider. AddProviderSpecificSections adds
 * server, database, user name and password fields bound by key path to the connection model's PAM
 * provider, plus a test-connection button. OnBeforeOKClick runs the base check first, then
 * requires a server. When the credential source mode value is 0, it also requires a user name, and
 * a password for new entries. TestConnection copies the edited values into the connection object
 * that TestProviderConnection hands to its callback.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using RdmObjc;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(PostgreSQLPamProviderTypeDescriptor))]
public class PostgreSQLPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
	public PostgreSQLPamProviderConnectionSettingsViewController(NativeHandle handle)
		: base(handle)
	{ }
	
	[Export("initWithCoder:")]
	public PostgreSQLPamProviderConnectionSettingsViewController(NSCoder coder)
		: base(coder)
	{ }

	public PostgreSQLPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) 
		: base(engine, descriptor)
	{ }
	
	#region Overrides
	
	public override bool OnBeforeOKClick()
	{
		if (!base.OnBeforeOKClick())
		{
			return false;
		}

		// With no PAM provider there is nothing to validate, so the dialog is accepted.
		if (this.ConnectionModel?.Connection?.PAMProvider == null)
		{
			return true;
		}
		
		if (string.IsNullOrWhiteSpace(this.ConnectionModel?.Connection.PAMProvider?.IpAddress))
		{
			UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired, null, null);
			return false;
		}

		// Only mode value 0 checks credentials; any other value, or a null mode, skips both
		// checks.
		if (this.ConnectionModel.CredentialSourceModeValue?.Value == 0)
		{ 
			if (string.IsNullOrWhiteSpace(this.ConnectionModel.Connection?.PAMProvider?.Username))
			{
				UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired, null, null);
				return false;
			}

			// Existing entries may keep an empty password field.
			if (this.IsNew && string.IsNullOrWhiteSpace(this.ConnectionModel.Connection?.PAMProvider?.Password))
			{
				UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired, null, null);
				return false;
			}
		}

		return true;
	}

	protected override void AddProviderSpecificSections(UIBox box)
	{
		// ContinuouslyUpdatesValue pushes every keystroke into the bound model instead of waiting
		// for editing to end.
		BindingOptions bindingOptions = new()
		{
			ContinuouslyUpdatesValue = true,
		};
		
		var serverText = new UITextFieldCell(300);
		// The lower-camel key paths are resolved through key-value coding against this controller,
		// so they must match the names the model exposes.
		serverText.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOptions);
		box.CreateStandardRow(new UILabelCell(UIResources.lblServerName), serverText);

		var databaseNameText = new UITextFieldCell(300);
		databaseNameText.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.databaseName", bindingOptions);
		box.CreateStandardRow(new UILabelCell(UIResources.lblDatabaseName), databaseNameText);

		var usernameText = new UITextFieldCell(300);
		usernameText.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.username", bindingOptions);
		box.CreateStandardRow(new UILabelCell(UIResources.lblUserName), usernameText);

		var passwordText = new UIPasswordViewCell(Engine, 350)
		{
			NativePasswordView =
			{
				ShowOptionButton = true,
				ShowToggleButton = true,
			},
		};
		passwordText.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOptions);
		box.CreateStandardRow(new UILabelCell(UIResources.lblPassword), passwordText);

		UIButtonCell testConnectionButton = new(UIResources.lblTestConnection, false);
		// Both the attach and the detach actions are handed over, so the subscription handler can
		// remove the click handler later.
		this.EventSubscriptionHandler.RegisterEventHandler(
			this.TestConnection,
			handler => testConnectionButton.NativeButton.Activated += handler,
			handler => testConnectionButton.NativeButton.Activated -= handler);
		
		box.CreateStandardRow(new UISpaceCell(), testConnectionButton);
	}
	
	#endregion
	
	#region Actions
	
	private void TestConnection(object? sender, EventArgs? e)
	{
		// The callback shows an error and returns false when the server is empty; otherwise it
		// fills the supplied connection and returns true.
		this.TestProviderConnection(PamConnectionType.PostgreSQL, (connection) =>
		{
			// The server is checked again here because the test can run before OK validation.
			if (string.IsNullOrWhiteSpace(this.ConnectionModel?.Connection?.PAMProvider?.IpAddress))
			{
				UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired, null, null);
				return false;
			}

			connection.PAMProvider.IpAddress = this.ConnectionModel.Connection.PAMProvider.IpAddress;
			// Null database, user, password and credential values become empty strings, while
			// ConnectionStringProperties is copied as is, including null.
			connection.PAMProvider.DatabaseName = this.ConnectionModel.Connection.PAMProvider.DatabaseName ?? string.Empty;
			connection.PAMProvider.Username = this.ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
			connection.PAMProvider.Password = this.ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
			connection.PAMProvider.ConnectionStringProperties = this.ConnectionModel.Connection.PAMProvider.ConnectionStringProperties;
			connection.PAMProvider.CredentialConnectionID = this.ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
            
			return true;
		});
	}
	
	#endregion
}
