/*
 * Editor for an SSH-key PAM provider. AddProviderSpecificSections adds rows for host, port, key
 * type, key bit count, username and password, each bound through Cocoa bindings to a key path
 * under self.connectionModel.pamProvider, so edits go straight into the model. OnBeforeOKClick
 * runs the base checks, then requires a host, plus a username and, for new entries, a password
 * when credentials are specified. The Test Connection button gives TestProviderConnection a
 * callback that copies the current provider fields onto the connection it receives.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(SshKeyPamProviderTypeDescriptor))]
    public class SshKeyPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
    {
        public SshKeyPamProviderConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public SshKeyPamProviderConnectionSettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public SshKeyPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        /// <summary>
        /// Validation stops at the first failure, shows one error and returns false. The base
        /// checks run first, so their failures take precedence.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // With no PAM provider on the model there is nothing provider-specific to check, so OK
            // is allowed.
            if (ConnectionModel?.Connection?.PAMProvider == null)
                return true;

            // Validate Host/IP
            if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.IpAddress))
            {
                UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
                return false;
            }

            // If using specified credentials, validate username and password
            if (ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Specify)
            {
                // This is reached only when the mode value is exactly Specify. A null
                // CredentialSourceModeValue compares false and skips both credential checks.
                if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }

                // Only new entries need a password here; an existing entry passes with an empty
                // password field.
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
            // ContinuouslyUpdatesValue pushes each keystroke into the model instead of waiting for
            // editing to end; the port binding below passes null options instead.
            AppKit.BindingOptions bindingOption = new AppKit.BindingOptions() {ContinuouslyUpdatesValue = true};

            // Host field
            UITextFieldCell hostCell = new UITextFieldCell(300f);
            hostCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblHost, 160, true), hostCell);

            // Port field
            UIPortSelectorViewCell portCell = new UIPortSelectorViewCell(100);
            // 22 is the standard SSH port and is used as both the default value and its label.
            portCell.NativePortSelectorView.DefaultPort = 22;
            portCell.NativePortSelectorView.DefaultPortLabel = 22;
            portCell.NativePortSelectorView.Bind("port", this, "self.connectionModel.pamProvider.port", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblPort, 160, true), portCell);

            // Key type dropdown
            UIPopUpButtonCell keyTypeCell = new UIPopUpButtonCell(150f);

            NSMenu keyTypeMenu = new NSMenu();
            // Each item's Tag is the SSHKeyType's integer value, taken with Convert.ToInt32 and
            // round-tripped through a string into nint.Parse. The selectedTag binding therefore
            // stores that integer in sshKeyRotationType, and the model's value selects the
            // matching item.
            keyTypeMenu.AddItem(new NSMenuItem(LocalizationManager.GetEnumText(SSHKeyType.Ed25519), null, string.Empty) {Tag = nint.Parse(Convert.ToInt32(SSHKeyType.Ed25519).ToString())});
            keyTypeMenu.AddItem(new NSMenuItem(LocalizationManager.GetEnumText(SSHKeyType.RSA), null, string.Empty) {Tag = nint.Parse(Convert.ToInt32(SSHKeyType.RSA).ToString())});
            keyTypeMenu.AddItem(new NSMenuItem(LocalizationManager.GetEnumText(SSHKeyType.ECDSA), null, string.Empty) {Tag = nint.Parse(Convert.ToInt32(SSHKeyType.ECDSA).ToString())});
            keyTypeCell.NativeButton.Menu = keyTypeMenu;

            keyTypeCell.NativeButton.Bind("selectedTag", this, "self.connectionModel.pamProvider.sshKeyRotationType", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblKeyType, 160, true), keyTypeCell);

            // Bit count field
            UINumFieldCell bitCountCell = new UINumFieldCell(100f, 512, 4096*4);
            // The cell limits the bit count to 512 through 16384 (4096*4). 2048 is written before
            // binding, after which the field shows the bound sshKeyRotationBitCount.
            bitCountCell.NativeTextField.IntValue = 2048;
            bitCountCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.sshKeyRotationBitCount", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblBitCount, 160, true), bitCountCell);

            // Username field
            UITextFieldCell usernameCell = new UITextFieldCell(300f);
            usernameCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.username", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160, true), usernameCell);

            // Password field
            UIPasswordViewCell passwordCell = new UIPasswordViewCell(Engine, 350);
            passwordCell.NativePasswordView.ShowOptionButton = true;
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160, true), passwordCell);

            // Test Connection button
            UIButtonCell testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
            // The handler is registered with both its subscribe and unsubscribe actions rather
            // than a bare += on Activated.
            EventSubscriptionHandler.RegisterEventHandler(TestConnection, handler => testConnectionButton.NativeButton.Activated += handler, handler => testConnectionButton.NativeButton.Activated -= handler);

            box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
        }

        private void TestConnection(object sender, EventArgs e)
        {
            // The callback returns false after reporting an empty host, and true once the fields
            // are copied. The host is checked again here because this path does not call
            // OnBeforeOKClick itself.
            TestProviderConnection(PamConnectionType.SshKey, connection =>
            {
                // Validate Host/IP
                if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.IpAddress))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
                    return false;
                }

                connection.PAMProvider.IpAddress = ConnectionModel.Connection.PAMProvider.IpAddress;
                connection.PAMProvider.Port = ConnectionModel.Connection.PAMProvider.Port;
                connection.PAMProvider.SshKeyRotationType = ConnectionModel.Connection.PAMProvider.SshKeyRotationType;
                connection.PAMProvider.SshKeyRotationBitCount = ConnectionModel.Connection.PAMProvider.SshKeyRotationBitCount;
                // Null text values are sent as empty strings; port, key type and bit count are
                // copied unchanged.
                connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
                connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
                connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
                return true;
            });
        }
    }
}
