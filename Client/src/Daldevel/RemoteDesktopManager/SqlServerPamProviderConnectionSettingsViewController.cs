/*
 * Editor for the SQL Server PAM provider type. It adds server name, user name, password and
 * test-connection rows, all bound to the model's PAM provider, and validates them before OK.
 * Validation runs the base checks first, then requires the server name. When the credential source
 * mode value is 0, it also requires the user name, and the password only for new entries. Test
 * connection copies the entered fields onto a connection supplied by the base test helper, using
 * the MsSql type.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(Business.SqlServerPamProviderTypeDescriptor))]
public class SqlServerPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
	public SqlServerPamProviderConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
	{
	}

	[Foundation.Export("initWithCoder:")]
	public SqlServerPamProviderConnectionSettingsViewController(Foundation.NSCoder coder) : base(coder)
	{
	}

	public SqlServerPamProviderConnectionSettingsViewController(ConnectionEngine engine,
		Business.IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
	{
	}

	public override bool OnBeforeOKClick()
	{
		if (!base.OnBeforeOKClick())
		{
			return false;
		}

		// With no PAM provider there is nothing provider-specific to check, so the base result
		// alone decides.
		if (ConnectionModel?.Connection?.PAMProvider is null)
		{
			return true;
		}

		if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.IpAddress))
		{
			UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
			return false;
		}

		// Only credential source mode 0 requires inline credentials. Any other value, or a null
		// mode, skips both the user name and password checks.
		if (ConnectionModel.CredentialSourceModeValue?.Value == 0)
		{
			if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
			{
				UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			// An existing entry may keep a blank password field, for example when only the server
			// name is edited. A new entry must supply one.
			if (IsNew && string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Password))
			{
				UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
				return false;
			}
		}

		return true;
	}

	protected override void AddProviderSpecificSections(UIBox box)
	{
		// ContinuouslyUpdatesValue pushes each keystroke into the model. As a result,
		// OnBeforeOKClick and TestConnection see the current text even before the field ends
		// editing.
		var bindingOption = new AppKit.BindingOptions { ContinuouslyUpdatesValue = true };

		var ipCell = new UITextFieldCell(300f);
		ipCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOption);
		box.CreateStandardRow(new UILabelCell(UIResources.lblServerName, 160f, true), ipCell);

		var usernameCell = new UITextFieldCell(300f);
		usernameCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.username",
			bindingOption);
		box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160f, true), usernameCell);

		var passwordCell = new UIPasswordViewCell(Engine, 350f);
		passwordCell.NativePasswordView.ShowOptionButton = true;
		passwordCell.NativePasswordView.ShowToggleButton = true;
		passwordCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password",
			bindingOption);
		box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160f, true), passwordCell);

		var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection);
		// Both the subscribe and unsubscribe actions are handed to the subscription handler
		// instead of attaching TestConnection directly.
		EventSubscriptionHandler.RegisterEventHandler(TestConnection,
			(handler) => testConnectionButton.NativeButton.Activated += handler,
			(handler) => testConnectionButton.NativeButton.Activated -= handler);
		box.CreateStandardRow(new UISpaceCell(160f), testConnectionButton);
	}

	private void TestConnection(object? sender, EventArgs e)
	{
		// The callback fills in the connection passed by the base helper. Returning false stops
		// the test, which happens here when the server name is empty.
		TestProviderConnection(PamConnectionType.MsSql, connection =>
		{
			if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.IpAddress))
			{
				UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
				return false;
			}

			connection.PAMProvider.IpAddress = ConnectionModel.Connection.PAMProvider.IpAddress;
			// A null user name, password or credential ID becomes an empty string. Connection
			// string properties are copied unchanged.
			connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
			connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
			connection.PAMProvider.ConnectionStringProperties =
				ConnectionModel.Connection.PAMProvider.ConnectionStringProperties;
			connection.PAMProvider.CredentialConnectionID =
				ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
			return true;
		});
	}
}
