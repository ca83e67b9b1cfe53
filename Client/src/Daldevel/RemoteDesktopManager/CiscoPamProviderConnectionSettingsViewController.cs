/*
 * Edits the settings of a Cisco password manager PAM provider entry. AddProviderSpecificSections
 * is called by the base LoadView; it binds server, port, username and password fields to the
 * connection model and adds a test button. OnBeforeOKClick validates the model before the dialog
 * is accepted. TestConnection copies the values into a temporary connection for the base
 * TestProviderConnection.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(CiscoPamProviderTypeDescriptor))]
public class CiscoPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
    public CiscoPamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public CiscoPamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public CiscoPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
            return false;

        if (ConnectionModel?.Connection?.PAMProvider is null)
        {
            return true;
        }

        // The server field is bound to IpAddress, so an empty server name is reported with the
        // computer-required message.
        if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.IpAddress))
        {
            UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
            return false;
        }

        // In Specify mode, the username is required on every save but the password only for a new
        // entry. An existing entry can therefore keep its stored password with the field left
        // empty.
        if (ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Specify)
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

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
        var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

        var serverNameTextField = new UITextFieldCell(300);
        serverNameTextField.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblServerName, 160), serverNameTextField);

        // The port selector's default and its label are both 22. Its binding to the model port
        // passes no continuous-update options, unlike the text fields.
        var portTextField = new UIPortSelectorViewCell(100);
        portTextField.NativePortSelectorView.DefaultPort = 22;
        portTextField.NativePortSelectorView.DefaultPortLabel = 22;
        portTextField.NativePortSelectorView.Bind("port", this, "self.connectionModel.pamProvider.port");
        box.CreateStandardRow(new UILabelCell(UIResources.lblPort, 160), portTextField);

        var userNameTextField = new UITextFieldCell(300);
        userNameTextField.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.username", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160), userNameTextField);

        var passwordTextField = new UIPasswordViewCell(Engine, 350);
        passwordTextField.NativePasswordView.ShowOptionButton = true;
        passwordTextField.NativePasswordView.ShowToggleButton = true;
        passwordTextField.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160), passwordTextField);

        // The test button handler is registered through EventSubscriptionHandler with paired
        // subscribe and unsubscribe lambdas, in the same way as the other provider pages.
        var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
        EventSubscriptionHandler.RegisterEventHandler(TestConnection,
            handler => testConnectionButton.NativeButton.Activated += handler,
            handler => testConnectionButton.NativeButton.Activated -= handler);
        box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
    }

    private void TestConnection(object sender, EventArgs e)
    {
        TestProviderConnection(PamConnectionType.CiscoPasswordManager, (connection) =>
        {
            // Only the server is checked here. An empty username or password still reaches the
            // provider test, as empty strings.
            if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.IpAddress))
            {
                UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
                return false;
            }

            connection.PAMProvider.IpAddress = ConnectionModel.Connection.PAMProvider.IpAddress;
            connection.PAMProvider.Port = ConnectionModel.Connection.PAMProvider.Port;
            connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
            connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
            // ConnectionStringProperties is copied for this provider only, and a null username or
            // password becomes an empty string. A non-empty credential connection ID later makes
            // the base method replace both with resolved credentials.
            connection.PAMProvider.ConnectionStringProperties = ConnectionModel.Connection.PAMProvider.ConnectionStringProperties;
            connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;

            return true;
        });
    }
}
