/*
 * Editor for a Windows local PAM provider, built like the SSH-key editor: rows bound to key paths
 * under self.connectionModel.pamProvider, OK validation of the host and of specified credentials,
 * and a Test Connection callback that copies the provider fields. It adds a CredSSP checkbox and a
 * gateway checkbox, and the gateway row is shown or hidden based on DaldevelGatewayID. A key-value
 * observer on that ID calls UpdateGatewayVisibility, which sets the row and checkbox from whether
 * the ID is empty. The checkbox handler shows or hides the row and clears the ID when unchecked.
 * Both handlers do nothing until AddProviderSpecificSections has created the checkbox and row.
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
    [EditorForTypeDescriptor(typeof(WindowsLocalPamProviderTypeDescriptor))]
    public class WindowsLocalPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
    {
        private NSButton chkUseDaldevelGateway;
        private UIRow gatewayRow;

        public WindowsLocalPamProviderConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public WindowsLocalPamProviderConnectionSettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public WindowsLocalPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        /// <summary>
        /// Checks run in a fixed order: base checks, then host, then username, then password for
        /// new entries only. The first failure shows its message and returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // With no provider object there is nothing here to validate, so OK goes ahead.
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
                if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }

                // An existing entry may keep an empty password field; only a new entry must have
                // one.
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
            AppKit.BindingOptions bindingOption = new AppKit.BindingOptions() {ContinuouslyUpdatesValue = true};

            // Host field
            UITextFieldCell hostCell = new UITextFieldCell(300f);
            hostCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOption);

            box.CreateStandardRow(new UILabelCell(UIResources.lblComputerName, 160, true), hostCell);

            // Enable CredSSP checkbox
            UICheckBoxCell credSSPCell = new UICheckBoxCell(UIResources.lblEnableCredSSPSupport);
            credSSPCell.NativeButton.Bind("value", this, "self.connectionModel.pamProvider.useCredSSP", null);

            box.CreateCheckboxRow(new UISpaceCell(160), credSSPCell);

            // Use Daldevel Gateway checkbox
            UICheckBoxCell gatewayCheckboxCell = new UICheckBoxCell(UIResources.lblUseDaldevelGateway);
            // The button is kept in a field so that OnGatewayCheckboxChanged and
            // UpdateGatewayVisibility can read and set its state later.
            chkUseDaldevelGateway = gatewayCheckboxCell.NativeButton;

            // Set up observer for DaldevelGatewayID property changes
            this.StartObserving("self.connectionModel.pamProvider.daldevelGatewayID", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, UpdateGatewayVisibility);

            EventSubscriptionHandler.RegisterEventHandler(OnGatewayCheckboxChanged, handler => chkUseDaldevelGateway.Activated += handler, handler => chkUseDaldevelGateway.Activated -= handler);

            box.CreateCheckboxRow(new UISpaceCell(160), gatewayCheckboxCell);

            // Gateway dropdown
            UIPopUpButtonCell gatewayDropdownCell = new UIPopUpButtonCell(300f);
            NSMenu gatewayMenu = new NSMenu();
            gatewayMenu.AddItem(new NSMenuItem(UIResources.lblNone, null, string.Empty) {Tag = -1});
            gatewayDropdownCell.NativeButton.Menu = gatewayMenu;

            gatewayRow = box.CreateStandardRow(new UILabelCell(UIResources.lblGateway, 160, true), gatewayDropdownCell);
            gatewayRow.Visible = false; // Hidden by default
            // The observer's Initial callback can have run before gatewayRow existed, in which
            // case it returned early, so visibility is computed here. A non-empty
            // DaldevelGatewayID shows the row and checks the box; otherwise both stay off.
            UpdateGatewayVisibility();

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
            EventSubscriptionHandler.RegisterEventHandler(TestConnection, handler => testConnectionButton.NativeButton.Activated += handler, handler => testConnectionButton.NativeButton.Activated -= handler);

            box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
        }

        /// <summary>
        /// Runs only once both controls exist. Activated fires after the click has toggled the box,
        /// so State holds the new value: On shows the row, and Off hides it and clears the gateway
        /// ID.
        /// </summary>
        private void OnGatewayCheckboxChanged(object sender, EventArgs e)
        {
            if (chkUseDaldevelGateway == null || gatewayRow == null)
                return;

            var isChecked = chkUseDaldevelGateway.State == NSCellStateValue.On;
            gatewayRow.Visible = isChecked;

            // Clear gateway selection when hiding
            if (!isChecked && ConnectionModel?.Connection?.PAMProvider != null)
            {
                // If the model raises change notifications for this key, the observer then runs
                // UpdateGatewayVisibility, which agrees: an empty ID means a hidden row and an
                // unchecked box.
                ConnectionModel.Connection.PAMProvider.DaldevelGatewayID = string.Empty;
            }
        }

        /// <summary>
        /// The callback mirrors the SSH-key one but uses WindowsPam. An empty host reports an error
        /// and returns false. Otherwise the host, CredSSP flag, gateway ID and credentials are
        /// copied and true is returned.
        /// </summary>
        private void TestConnection(object sender, EventArgs e)
        {
            TestProviderConnection(PamConnectionType.WindowsPam, connection =>
            {
                // Validate Host/IP
                if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.IpAddress))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
                    return false;
                }

                connection.PAMProvider.IpAddress = ConnectionModel.Connection.PAMProvider.IpAddress;
                connection.PAMProvider.UseCredSSP = ConnectionModel.Connection.PAMProvider.UseCredSSP;
                // Null gateway ID, username, password and credential ID values go out as empty
                // strings; UseCredSSP is copied as is.
                connection.PAMProvider.DaldevelGatewayID = ConnectionModel.Connection.PAMProvider.DaldevelGatewayID ?? string.Empty;
                connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
                connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
                connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
                return true;
            });
        }

        /// <summary>
        /// Makes the row and checkbox follow the model. For example, an ID of "abc" shows the row
        /// and sets the box On, while null or "" hides the row and sets the box Off.
        /// </summary>
        private void UpdateGatewayVisibility()
        {
            // Returns early before the row is built, or when there is no provider, leaving the
            // current visibility unchanged.
            if (gatewayRow == null || ConnectionModel?.Connection?.PAMProvider == null)
                return;

            // Show gateway row if gateway is configured, hide if empty
            var hasGateway = !string.IsNullOrEmpty(ConnectionModel.Connection.PAMProvider.DaldevelGatewayID);
            gatewayRow.Visible = hasGateway;

            // Update checkbox state to match
            if (chkUseDaldevelGateway != null)
            {
                // The checkbox is optional here, unlike in OnGatewayCheckboxChanged, where a null
                // box stops the whole handler.
                chkUseDaldevelGateway.State = hasGateway ? NSCellStateValue.On : NSCellStateValue.Off;
            }
        }
    }
}
