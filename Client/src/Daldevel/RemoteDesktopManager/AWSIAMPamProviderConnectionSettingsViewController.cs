/*
 * Edits the settings of an AWS IAM PAM provider entry. AddProviderSpecificSections is called by
 * the base LoadView; it binds an access key ID field and a secret access key field to the
 * connection model and adds a test button. OnBeforeOKClick checks those same model values before
 * the dialog is accepted. TestConnection copies them into a temporary connection that the base
 * TestProviderConnection tests.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(AWSIAMPamProviderTypeDescriptor))]
public class AWSIAMPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
    public AWSIAMPamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public AWSIAMPamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public AWSIAMPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    /// <summary>
    /// Runs the base checks first and stops if they fail. A missing PAMProvider is accepted without
    /// further checks. The access key ID is required whenever a PAMProvider exists. The secret is
    /// required only for a new entry in Specify mode, so an existing entry with an empty secret
    /// field still saves.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
            return false;

        if (ConnectionModel?.Connection?.PAMProvider is null)
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.AWS.AccessKeyId))
        {
            UIManager.ShowErrorMessage(MsgResources.TheAccessKeyIDIsRequired);
            return false;
        }

        if (ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Specify)
        {
            if (IsNew && string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSecretAccessKeyIsRequired);
                return false;
            }
        }

        return true;
    }

    protected override void AddProviderSpecificSections(UIBox box)
    {
        // ContinuouslyUpdatesValue pushes each keystroke into the model, so OnBeforeOKClick and
        // the test button see the current text even if the field still has focus.
        var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

        var accessKeyIDTextField = new UITextFieldCell(300);
        accessKeyIDTextField.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.awsAccessKeyId", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblAccessKeyID, 160), accessKeyIDTextField);

        var secretAccessKeyTextField = new UIPasswordViewCell(Engine, 350);
        secretAccessKeyTextField.NativePasswordView.ShowOptionButton = true;
        secretAccessKeyTextField.NativePasswordView.ShowToggleButton = true;
        secretAccessKeyTextField.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblSecretAccessKey, 160), secretAccessKeyTextField);

        var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
        EventSubscriptionHandler.RegisterEventHandler(TestConnection,
            handler => testConnectionButton.NativeButton.Activated += handler,
            handler => testConnectionButton.NativeButton.Activated -= handler);
        box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
    }

    private void TestConnection(object sender, EventArgs e)
    {
        TestProviderConnection(PamConnectionType.AwsIam, (connection) =>
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.AWS.AccessKeyId))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAccessKeyIDIsRequired);
                return false;
            }

            // Only the access key ID, secret and credential connection ID are copied, and a null
            // secret or credential ID becomes an empty string. A non-empty credential ID makes the
            // base method replace the copied secret with resolved credentials.
            connection.PAMProvider.AWS.AccessKeyId = ConnectionModel.Connection.PAMProvider.AWS.AccessKeyId;
            connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
            connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;

            return true;
        });
    }
}
