/*
 * Builds the macOS settings editor for an Azure Bastion VPN entry and moves its values between the
 * dialog and a Connection. LoadView creates an outer tab view with a Connection tab, which holds
 * inner General, Authentication and Proxy tabs, and an Advanced tab hosted by a child controller.
 * Controls use Cocoa bindings to key paths under self.connectionModel.azureBastion, so edits go
 * straight into the shared connection model. SetControlStates recomputes the proxyEnabled property
 * and credBox visibility whenever the selected connection mode or proxy type changes. On OK,
 * OnBeforeOKClick validates the model, then SaveConnectionFromControls copies it into the
 * Connection and clears fields that do not apply.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered as the editor for the Azure Bastion VPN type descriptor; the Connection and
    /// Advanced tab views are exposed through SettingsView and AdvancedView once LoadView has run.
    /// </summary>
    [EditorForTypeDescriptor(typeof(AzureBastionVPNTypeDescriptor))]
	public class AzureBastionSettingsViewController : VPNSettingsViewController
	{
		/// <summary>
		/// Width of every text field and popup. The password cell uses its own width of 322.
		/// </summary>
		const int FIELD_WIDTH = 300;
		/// <summary>
		/// Width of the label column; also used for spacer cells so that checkboxes and unlabelled
		/// rows line up with the fields.
		/// </summary>
		const int LABEL_WIDTH = 150;

		/// <summary>
		/// The native views of these two tab items are what SettingsView and AdvancedView return,
		/// so those properties only work after LoadView has assigned them.
		/// </summary>
		UITabViewItem connectionTab;
		UITabViewItem advancedTab;

		/// <summary>
		/// Child controller that supplies the Advanced tab's view; it is created and bound in
		/// CreateAdvancedVPNView.
		/// </summary>
		AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

		/// <summary>
		/// Box holding the proxy credential, host, port, user and password rows; SetControlStates
		/// shows it or hides it.
		/// </summary>
		UIBox credBox;
        /// <summary>
        /// Backing field for ProxyEnabled; true only while the selected connection mode is port
        /// forwarding.
        /// </summary>
        bool proxyEnabled;
        /// <summary>
        /// Binding option that inverts a boolean, so a control is enabled only while the bound flag
        /// (account settings or credential repository) is false.
        /// </summary>
        readonly BindingOptions negateBooleans = new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };
        /// <summary>
        /// Binding option that pushes every keystroke into the model, so validation on OK sees the
        /// current text even when the field still has focus.
        /// </summary>
        readonly BindingOptions updateContinuously = new BindingOptions() { ContinuouslyUpdatesValue = true };

        public AzureBastionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (EngineCurrencyManager.CurrentUIEngine, descriptor)
		{
		}

		public override NSView AdvancedView => advancedTab.NativeTabViewItem.View;

		public override NSView SettingsView => connectionTab.NativeTabViewItem.View;

        /// <summary>
        /// Exported under "proxyEnabled" so the proxy type popup can bind its enabled state to
        /// self.proxyEnabled.
        /// </summary>
        [Export("proxyEnabled")]
        bool ProxyEnabled
        {
            get => proxyEnabled;
            set
            {
                // The setter is written by hand, so the Will/Did change calls are what notify
                // observers; without them the bound popup would not refresh.
                WillChangeValue("proxyEnabled");
                proxyEnabled = value;
                DidChangeValue("proxyEnabled");
            }
        }

        public override void LoadView ()
		{
			// Lays out the root view at 600 by 600 points before any tabs are embedded into it.
			base.LoadView (new CoreGraphics.CGRect (0, 0, 600, 600));

			// Must run before the Advanced tab is created, because that tab takes its view from
			// the child controller built here.
			this.CreateAdvancedVPNView ();

			// Outer tab view with the Connection and Advanced tabs.
			UITabView tabView = new UITabView (this.Class.Name, false);

			connectionTab = tabView.AddTab (Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnection);
			// Inner tab view for the General, Authentication and Proxy tabs; it is embedded under
			// the Connection tab's view below.
			var advancedTabView = new UITabView (this.Class.Name, false);

			// General tab
			this.CreateGeneralTab (advancedTabView);

			//  Authentication Tab
			this.CreateAuthenticationTab (advancedTabView);

			//  Proxy Tab
			this.CreateProxyTab (advancedTabView);

			// Advanced tab
			advancedTab = tabView.AddTab(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAdvanced);
			// Replaces the Advanced tab's default view with the child controller's view.
			advancedTab.NativeTabViewItem.View = (NSView)advancedVPNSettingsViewController.View;

			// Inner tabs go under the Connection tab's view, and the outer tabs go under the root
			// view.
			advancedTabView.EmbedUnder (connectionTab.NativeTabViewItem.View);
			tabView.EmbedUnder (View);

            // The Initial option asks for an immediate first callback, so credBox is already built
            // here and control states match the loaded model straight away. Later changes to mode
            // or proxy type call SetControlStates again.
            ObservingHandler.StartObserving(this, "self.connectionModel.azureBastion.selectedConnectionMode", NSKeyValueObservingOptions.Initial, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionModel.azureBastion.selectedProxyType", NSKeyValueObservingOptions.Initial, SetControlStates);
        }

		/// <summary>
		/// Runs the base check first, then tests fields in a fixed order. The first failure shows
		/// one message and returns false. Example: Host "vm1" with an empty SubscriptionID stops at
		/// the subscription message, and the later checks are not reached.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			var baseValue = base.OnBeforeOKClick();

			if (!baseValue)
				return false;

			// Host, subscription ID and resource group are required. An empty or null value fails
			// each check.
			if (string.IsNullOrEmpty(this.ConnectionModel.AzureBastion.Host))
			{
				UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
				return false;
			}
            if (string.IsNullOrEmpty(this.ConnectionModel.AzureBastion.SubscriptionID))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSubscriptionIDIsRequired);
                return false;
            }
            if (string.IsNullOrEmpty(this.ConnectionModel.AzureBastion.ResourceGroup))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheResourceGroupIsRequired);
                return false;
            }

            // TenantID is optional. Empty passes, a value that parses as a Guid passes, and any
            // other text such as "abc" fails.
            if (!string.IsNullOrEmpty(this.ConnectionModel.AzureBastion.TenantID) && !Guid.TryParse(this.ConnectionModel.AzureBastion.TenantID, out _))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheTenantIsRequired);
                return false;
            }

            // Reads ProxyType from ConnectionModel.Connection. A proxy host is required for every
            // proxy type except Native.
            if (this.ConnectionModel.Connection.AzureBastion.ProxyType != AzureBastionProxyType.Native &&
                string.IsNullOrEmpty(this.ConnectionModel.Connection.AzureBastion.ProxyHost))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheProxyHostnameIsRequired);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Copies the model into the given connection. VPNMode and AzureCloud come from
		/// ConnectionModel.Connection; the other fields come from ConnectionModel.AzureBastion.
		/// </summary>
		public override void SaveConnectionFromControls (Connection connection)
		{
            connection.AzureBastion.Host = ConnectionModel.AzureBastion.Host;

            connection.AzureBastion.VPNMode = ConnectionModel.Connection.AzureBastion.VPNMode;
            connection.AzureBastion.SubscriptionID = ConnectionModel.AzureBastion.SubscriptionID;
            connection.AzureBastion.ResourceGroup = ConnectionModel.AzureBastion.ResourceGroup;
            connection.AzureBastion.TenantID = ConnectionModel.AzureBastion.TenantID;
            connection.AzureBastion.AzureCloud = ConnectionModel.Connection.AzureBastion.AzureCloud;
            // The policy can override the checkbox: if DisableMyAccountSettings is set,
            // UseMyAccountSettings is saved as false even when the box is checked.
            connection.AzureBastion.UseMyAccountSettings = ConnectionModel.AzureBastion.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;

            // When account settings are used, interactive authentication and the login hint are
            // cleared, matching the disabled state of those controls on the authentication tab.
            if (connection.AzureBastion.UseMyAccountSettings)
            {
                connection.AzureBastion.InteractiveAuthentication = false;
                connection.AzureBastion.LoginHint = string.Empty;
            } 
            else
            {
                // When account settings are not used, interactive authentication is taken from
                // the "prompt for credentials" checkbox on the authentication tab.
                connection.AzureBastion.InteractiveAuthentication = ConnectionModel.AzureBastion.InteractiveAuthentication;
                connection.AzureBastion.LoginHint = ConnectionModel.AzureBastion.LoginHint;
            }

            // Both flags are saved from the authentication checkboxes.
            connection.AzureBastion.PowerShellAuthentication = ConnectionModel.AzureBastion.PowerShellAuthentication;
            connection.AzureBastion.AzCliAuthentication = ConnectionModel.AzureBastion.AzCliAuthentication;

            // The proxy host and port are kept only for a non-Native proxy type. With Native, the
            // host is saved as empty and the port as 22; for example, a Native selection with host
            // "p1" and port 8080 stores "" and 22.
            var useProxy = ConnectionModel.AzureBastion.SelectedProxyType.Value != (int)AzureBastionProxyType.Native;
            connection.AzureBastion.ProxyType = (AzureBastionProxyType)ConnectionModel.AzureBastion.SelectedProxyType.Value;
            connection.AzureBastion.ProxyHost = useProxy ? ConnectionModel.AzureBastion.ProxyHost : string.Empty;
            connection.AzureBastion.ProxyHostPort = useProxy ? ConnectionModel.AzureBastion.ProxyHostPort : 22;
            // The repository flag and credential ID are copied whatever the proxy type is.
            connection.AzureBastion.ProxyUseCredentialRepository = ConnectionModel.AzureBastion.ProxyUseCredentialRepository;
            connection.AzureBastion.ProxyCredentialConnectionID = ConnectionModel.AzureBastion.ProxyCredentialConnectionID;

            // Direct proxy credentials are stored only when no repository credential is chosen.
            // With an ID set, username and password are saved blank so they are not kept next to
            // the repository reference.
            if (string.IsNullOrEmpty(ConnectionModel.AzureBastion.ProxyCredentialConnectionID))
            {
                connection.AzureBastion.ProxyUsername = ConnectionModel.AzureBastion.ProxyUsername;
                connection.AzureBastion.ProxyPassword = ConnectionModel.AzureBastion.ProxyPassword;
            }
            else
            {
                connection.AzureBastion.ProxyUsername = string.Empty;
                connection.AzureBastion.ProxyPassword = string.Empty;
            }
        }

		/// <summary>
		/// Resets the connection's Azure Bastion fields to empty strings, false flags, Native mode,
		/// the Azure cloud, the enum's default proxy type and port 0.
		/// </summary>
		public override void SetToDefault ()
		{
			ConnectionModel.Connection.AzureBastion.Host = string.Empty;
            ConnectionModel.Connection.AzureBastion.VPNMode = AzureBastionVPNMode.Native;
            ConnectionModel.Connection.AzureBastion.SubscriptionID = string.Empty;
            ConnectionModel.Connection.AzureBastion.ResourceGroup = string.Empty;
            ConnectionModel.Connection.AzureBastion.TenantID = string.Empty;
            ConnectionModel.Connection.AzureBastion.AzureCloud = AzureCloud.Azure;
            ConnectionModel.Connection.AzureBastion.PowerShellAuthentication = false;
            ConnectionModel.Connection.AzureBastion.AzCliAuthentication = false;
            ConnectionModel.Connection.AzureBastion.InteractiveAuthentication = false;
            ConnectionModel.Connection.AzureBastion.LoginHint = string.Empty;
            ConnectionModel.Connection.AzureBastion.ProxyType = default(AzureBastionProxyType);
            ConnectionModel.Connection.AzureBastion.ProxyHost = string.Empty;
            ConnectionModel.Connection.AzureBastion.ProxyHostPort = 0;
            ConnectionModel.Connection.AzureBastion.ProxyUseCredentialRepository = false;
            ConnectionModel.Connection.AzureBastion.ProxyCredentialConnectionID = string.Empty;
            ConnectionModel.Connection.AzureBastion.ProxyUsername = string.Empty;
            ConnectionModel.Connection.AzureBastion.ProxyPassword = string.Empty;
        }

		/// <summary>
		/// Binds the child's vpnEnabled and connectionModel to this controller's own, so both
		/// controllers read and edit the same model.
		/// </summary>
		private void CreateAdvancedVPNView ()
		{
			advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(this.Engine, this.ConnectionTypeDescriptor);
			((NSObject)advancedVPNSettingsViewController).Bind(new NSString("vpnEnabled"), (NSObject)this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
			((NSObject)advancedVPNSettingsViewController).Bind(new NSString("connectionModel"), (NSObject)this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
		}

        /// <summary>
        /// Every control on this tab except the account settings checkbox binds its enabled state
        /// through negateBooleans, so checking "use my account settings" disables all of them.
        /// </summary>
        private void CreateAuthenticationTab(UITabView tabView)
        {
            var tab = tabView.AddTab(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAuthentication);
            UIBox box = tab.TabGrid.CreateBox(false);

            UICheckBoxCell useAccountSettingsCell = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            useAccountSettingsCell.NativeButton.Bind("value", this, "self.connectionModel.azureBastion.useMyAccountSettings", null);
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), useAccountSettingsCell });

            // Fixed, unlocalized red warning shown in a 50-point-high row.
            var message = new UIMultiLineLabelCell("Please note that Powershell login is not surpported and can cause issues on RDM Mac.", 50);
            message.NativeLabel.TextColor = NSColor.SystemRed;
            message.NativeLabel.Alignment = NSTextAlignment.Left;
            box.CreateRow(50, new UICell[] { new UISpaceCell(LABEL_WIDTH), message });

            UICheckBoxCell azurePowerShellAuthenticationCell = new UICheckBoxCell(UIResources.lblUseAzurePwshAuth);
            azurePowerShellAuthenticationCell.NativeButton.Bind("value", this, "self.connectionModel.azureBastion.powerShellAuthentication", null);
            azurePowerShellAuthenticationCell.NativeButton.Bind("enabled", this, "self.connectionModel.azureBastion.useMyAccountSettings", negateBooleans);
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), azurePowerShellAuthenticationCell });

            UICheckBoxCell azureCliAuthenticationCell = new UICheckBoxCell(UIResources.lblUseAzureCliAuth);
            azureCliAuthenticationCell.NativeButton.Bind("value", this, "self.connectionModel.azureBastion.azCliAuthentication", null);
            azureCliAuthenticationCell.NativeButton.Bind("enabled", this, "self.connectionModel.azureBastion.useMyAccountSettings", negateBooleans);
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), azureCliAuthenticationCell });

            UICheckBoxCell promptForCredentialsCell = new UICheckBoxCell(UIResources.lblPromptForCredentials);
            // This binds to the interactive authentication setting, independent of the proxy tab.
            promptForCredentialsCell.NativeButton.Bind("value", this, "self.connectionModel.azureBastion.interactiveAuthentication", null);
            promptForCredentialsCell.NativeButton.Bind("enabled", this, "self.connectionModel.azureBastion.useMyAccountSettings", negateBooleans);
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), promptForCredentialsCell });

            // This field is labelled with the user name caption but bound to loginHint, which
            // SaveConnectionFromControls blanks when account settings are used.
            UITextFieldCell hintCell = new UITextFieldCell(FIELD_WIDTH);
            hintCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.loginHint", updateContinuously);
            hintCell.NativeTextField.Bind("enabled", this, "self.connectionModel.azureBastion.useMyAccountSettings", negateBooleans);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblUserName, LABEL_WIDTH, true), hintCell });
        }

        /// <summary>
        /// Every field here uses continuous updates, so the required-field checks in
        /// OnBeforeOKClick see the text as typed.
        /// </summary>
        private void CreateGeneralTab(UITabView tabView)
        {
            var tab = tabView.AddTab(Daldevel.RemoteDesktopManager.Properties.UIResources.lblGeneral);
            UIBox box = tab.TabGrid.CreateBox(false);

            UITextFieldCell hostCell = new UITextFieldCell(FIELD_WIDTH);
            hostCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.host", updateContinuously);

            UIButtonCell butHost = new UIButtonCell(NSImage.ImageNamed( NSImageName.ActionTemplate),  true);
            // The action button opens SelectHost. The handler is registered with both a subscribe
            // and an unsubscribe delegate so the helper can detach it later.
            EventSubscriptionHandler.RegisterEventHandler(SelectHost, eventHandler => butHost.NativeButton.Activated += eventHandler, eventHandler => butHost.NativeButton.Activated -= eventHandler);
            hostCell.RightPadding = 1;
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblHost, LABEL_WIDTH, true), hostCell, butHost  });

            UITextFieldCell subscriptionCell = new UITextFieldCell(FIELD_WIDTH);
            subscriptionCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.subscriptionID", updateContinuously);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblSubscriptionID, LABEL_WIDTH, true), subscriptionCell });

            UITextFieldCell resourceGroupCell = new UITextFieldCell(FIELD_WIDTH);
            resourceGroupCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.resourceGroup", updateContinuously);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblResourceGroup, LABEL_WIDTH, true), resourceGroupCell });

            UITextFieldCell tenatIDCell = new UITextFieldCell(FIELD_WIDTH);
            tenatIDCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.tenantID", updateContinuously);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblTenantID, LABEL_WIDTH, true), tenatIDCell });

            // Each popup takes its items from an available list, shows their text values and
            // writes the chosen item to a selected property in the model.
            UIPopUpButtonCell azureCloudCell = new UIPopUpButtonCell(FIELD_WIDTH);
            azureCloudCell.NativeButton.Bind("content", this, "self.connectionModel.azureBastion.availableAzureCloud", null);
            azureCloudCell.NativeButton.Bind("contentValues", this, "self.connectionModel.azureBastion.availableAzureCloud.text", null);
            azureCloudCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.azureBastion.selectedAzureCloud", null);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblAzureCloud, LABEL_WIDTH, true), azureCloudCell });

            // Changes to the selected connection mode trigger the observer set up in LoadView,
            // which updates proxyEnabled and credBox.
            UIPopUpButtonCell connectionModeCell = new UIPopUpButtonCell(FIELD_WIDTH);
            connectionModeCell.NativeButton.Bind("content", this, "self.connectionModel.azureBastion.availableConnectionMode", null);
            connectionModeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.azureBastion.availableConnectionMode.text", null);
            connectionModeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.azureBastion.selectedConnectionMode", null);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblConnectionMode, LABEL_WIDTH, true), connectionModeCell });
        }

        private void CreateProxyTab(UITabView tabView)
        {
            var tab = tabView.AddTab(UIResources.lblProxy);
            var box = tab.TabGrid.CreateBox(false);

            UIPopUpButtonCell proxyTypeCell = new UIPopUpButtonCell(FIELD_WIDTH);
            proxyTypeCell.NativeButton.Bind("content", this, "self.connectionModel.azureBastion.availableProxyType", null);
            proxyTypeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.azureBastion.availableProxyType.text", null);
            proxyTypeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.azureBastion.selectedProxyType", null);
            // The proxy type popup is enabled only in port forwarding mode, through the exported
            // ProxyEnabled property.
            proxyTypeCell.NativeButton.Bind("enabled", this, "self.proxyEnabled", null);
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblProxyType, LABEL_WIDTH, true), proxyTypeCell });


            // Credential Settings
            credBox = tab.TabGrid.CreateBox(string.Empty);

            UICheckBoxCell useRepositoryCell = new UICheckBoxCell(UIResources.lblCredentialRepository);
            useRepositoryCell.NativeButton.Bind("value", this, "self.connectionModel.azureBastion.proxyUseCredentialRepository", null);
            credBox.CreateCheckboxRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), useRepositoryCell });

            UITextFieldCell credentialCell = new UITextFieldCell(FIELD_WIDTH);
            credentialCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.proxyCredentialConnectionID", updateContinuously);
            // The credential ID field is read-only; it is filled only by SelectCredential through
            // the browse button.
            credentialCell.NativeTextField.Enabled = false;

            UIButtonCell butCreds = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            // The browse button is enabled only while the credential repository option is checked.
            butCreds.NativeButton.Bind("enabled", this, "self.connectionModel.azureBastion.proxyUseCredentialRepository", null);
            credentialCell.RightPadding = 1;
            EventSubscriptionHandler.RegisterEventHandler(SelectCredential, eventHandler => butCreds.NativeButton.Activated += eventHandler, eventHandler => butCreds.NativeButton.Activated -= eventHandler);

            credBox.CreateStandardRow(new UICell[] { new UISpaceCell(LABEL_WIDTH), credentialCell, butCreds  });

            UITextFieldCell hostCell = new UITextFieldCell(FIELD_WIDTH);
            hostCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.proxyHost", updateContinuously);

            UIPortSelectorViewCell portSel = new UIPortSelectorViewCell(100);
            portSel.NativePortSelectorView.Bind("port", this, "self.connectionModel.azureBastion.proxyHostPort", updateContinuously);
            // The default port label of 22 matches the port that SaveConnectionFromControls stores
            // for a Native proxy.
            portSel.NativePortSelectorView.DefaultPortLabel = 22;
            credBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblHost, LABEL_WIDTH, true), hostCell , new UILabelCell(UIResources.lblPort, 100, true), portSel });


            UITextFieldCell userNameCell = new UITextFieldCell(FIELD_WIDTH);
            userNameCell.NativeTextField.Bind("value", this, "self.connectionModel.azureBastion.proxyUsername", updateContinuously);
            // Username and password are disabled while the credential repository is used,
            // mirroring the save logic that blanks them when a credential ID is set.
            userNameCell.NativeTextField.Bind("enabled", this, "self.connectionModel.azureBastion.proxyUseCredentialRepository", negateBooleans);
            credBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblUserName, LABEL_WIDTH, true), userNameCell });

            UIPasswordViewCell passwordCell = new UIPasswordViewCell(this.Engine, 322);
            passwordCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.azureBastion.proxyPassword", updateContinuously);
            passwordCell.NativePasswordView.Bind("enabled", this, "self.connectionModel.azureBastion.proxyUseCredentialRepository", negateBooleans);
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.ShowOptionButton = false;
            credBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblPassword, LABEL_WIDTH, true), passwordCell });
        }

        /// <summary>
        /// Offers credential entries whose type is neither of the two access token types, or is
        /// VendorVariable. If DataSourceEngine is null, the list passed to the browser is null.
        /// </summary>
        void SelectCredential(object sender, EventArgs e)
        {
            var connections = EngineCurrencyManager.DataSourceEngine?.CredentialsAndCredentialDataEntries.Where(c => (c.Credentials.CredentialType != CredentialResolverConnectionType.AzureAccessToken &&
                                                                                                        c.Credentials.CredentialType != CredentialResolverConnectionType.AzAccessToken) ||
                                                                                                        c.Credentials.CredentialType == CredentialResolverConnectionType.VendorVariable)
                                                                                                        .ToArray();
            var conn = ActionManager.BrowseCredentials(this.Engine, connections);

            // A null result from the browser sets the ID to empty, which clears any earlier
            // choice.
            ConnectionModel.AzureBastion.ProxyCredentialConnectionID = conn?.Name ?? string.Empty;
            
        }

        /// <summary>
        /// Shows the computer picker as a sheet. Only an OK result replaces Host; the controller is
        /// disposed when the method exits.
        /// </summary>
        void SelectHost(object sender, EventArgs e)
        {
            using var controller = new SelectComputerViewController(false);

            if (DialogHelper.RunSheetForController(controller, null, true) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.AzureBastion.Host = controller.Computer;
            }
        }

        /// <summary>
        /// Derives both states from the model. For example, port forwarding with an HTTP-like proxy
        /// type enables the popup and shows credBox; Native mode disables the popup and hides
        /// credBox whatever proxy type is selected.
        /// </summary>
        private void SetControlStates()
        {
            ProxyEnabled = ConnectionModel.AzureBastion.SelectedConnectionMode.Value == (int)AzureBastionVPNMode.PortForwarding;

            credBox.Visible = ConnectionModel.AzureBastion.SelectedProxyType.Value != (int)AzureBastionProxyType.Native &&
                                ConnectionModel.AzureBastion.SelectedConnectionMode.Value == (int)AzureBastionVPNMode.PortForwarding;
        }
    }
}
