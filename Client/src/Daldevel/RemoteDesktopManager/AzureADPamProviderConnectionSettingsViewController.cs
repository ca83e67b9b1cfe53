/*
 * Edits the settings of an Azure AD PAM provider entry. AddProviderSpecificSections is called by
 * the base LoadView; it binds tenant ID, client ID and client secret fields to the connection
 * model and adds a test button. OnBeforeOKClick validates the model before the dialog is accepted.
 * TestConnection repeats the ID checks and copies the values into a temporary connection for the
 * base TestProviderConnection.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(AzureADPamProviderTypeDescriptor))]
public class AzureADPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
    public AzureADPamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public AzureADPamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public AzureADPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    /// <summary>
    /// Tenant ID and client ID are checked in that order, so only the first missing one is
    /// reported. The client secret, stored in Password, is required only for a new entry whose
    /// credential source is Specify. A missing PAMProvider skips every check.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
            return false;

        if (ConnectionModel?.Connection?.PAMProvider is null)
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.TenantID))
        {
            UIManager.ShowErrorMessage(MsgResources.TheTenantIDIsRequired);
            return false;
        }

        if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.ClientID))
        {
            UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
            return false;
        }

        if (ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Specify)
        {
            if (IsNew && string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
                return false;
            }
        }

        return true;
    }

    protected override void AddProviderSpecificSections(UIBox box)
    {
        var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

        // Each field binds to a key path under connectionModel.pamProvider, so typed values land
        // on the same PAMProvider object that validation and the test callback read.
        var tenantIDTextField = new UITextFieldCell(300);
        tenantIDTextField.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.tenantID", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblTenantID, 160), tenantIDTextField);

        var clientIDTextField = new UITextFieldCell(300);
        clientIDTextField.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.clientID", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblClientId, 160), clientIDTextField);

        var secretIDTextField = new UIPasswordViewCell(Engine, 350);
        secretIDTextField.NativePasswordView.ShowOptionButton = true;
        secretIDTextField.NativePasswordView.ShowToggleButton = true;

        // Seeds the secret field from the stored Password before the binding is attached. A null
        // or empty Password leaves the field as it was created.
        if (!string.IsNullOrEmpty(ConnectionModel?.Connection?.PAMProvider?.Password))
        {
            secretIDTextField.NativePasswordView.TextField.StringValue = ConnectionModel.Connection.PAMProvider.Password;
        }

        secretIDTextField.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblClientSecret, 160), secretIDTextField);

        var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
        EventSubscriptionHandler.RegisterEventHandler(TestConnection,
            handler => testConnectionButton.NativeButton.Activated += handler,
            handler => testConnectionButton.NativeButton.Activated -= handler);
        box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
    }

    private void TestConnection(object sender, EventArgs e)
    {
        // The callback checks the tenant and client IDs again because the test can be run before
        // OK. When one is missing it returns false, and the base method stops without testing.
        TestProviderConnection(PamConnectionType.AzureAd, (connection) =>
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.TenantID))
            {
                UIManager.ShowErrorMessage(MsgResources.TheTenantIDIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.ClientID))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
                return false;
            }

            // A null secret or credential connection ID becomes an empty string. The base method
            // treats an empty credential ID as no credential connection and keeps this secret as
            // it is.
            connection.PAMProvider.TenantID = ConnectionModel.Connection.PAMProvider.TenantID;
            connection.PAMProvider.ClientID = ConnectionModel.Connection.PAMProvider.ClientID;
            connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
            connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;

            return true;
        });
    }
}
