/*
 * Edits Cisco AnyConnect VPN settings for a connection by holding a configuration model parsed
 * from the add-on's XML properties and writing it back as XML. The XML comes from the VPN add-on
 * when UseUnifiedVPN is set, and from the VPNMac add-on otherwise. AwakeFromNib binds the password
 * view to the model, starts observers that recompute the login and connect-anyway flags, and
 * builds the advanced tab. SaveConnectionFromControls depends on that tab having been built, so
 * AwakeFromNib must run first.
 */
using AppKit;
using System;
using Client;
using Client.Scaffolds;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager {
	public partial class CiscoAnyConnectVPNSettingsViewController : VPNSettingsViewController {
		/// <summary>
		/// Native handle constructor, passed straight to the base view controller.
		/// </summary>
		public CiscoAnyConnectVPNSettingsViewController(IntPtr handle) : base(handle) { }
		// Called when created from unmanaged code
		[Export ("initWithCoder:")]
		public CiscoAnyConnectVPNSettingsViewController (NSCoder coder) : base (coder) { }
		// Call to load from the XIB/NIB file
        public CiscoAnyConnectVPNSettingsViewController (AddOnVPNTypeDescriptor descriptor) : base(descriptor, "CiscoAnyConnectVPNSettingsView", NSBundle.MainBundle) { }

		/// <summary>
		/// Bound to the password view's enable binding and recomputed by UpdateState; it starts
		/// true until the first update runs.
		/// </summary>
		bool loginEnabled = true;
		bool connectAnywayAuthenticationModeSupported = false;
		/// <summary>
		/// Backing field for ConfigurationModel; null means the model is rebuilt from the add-on
		/// XML on the next read.
		/// </summary>
		CiscoAnyConnectVPNConfigurationModel configurationModel;

		/// <summary>
		/// Exported for key-value coding so bindings and the key-path observer in AwakeFromNib can
		/// reach it.
		/// </summary>
		[Export("configurationModel")]
		public CiscoAnyConnectVPNConfigurationModel ConfigurationModel {
			get {
				// The model is built lazily, so clearing the field in SetToDefault makes the next
				// read parse the current properties again.
				if (configurationModel == null) {
					if (ConnectionModel.Connection.VPN.UseUnifiedVPN) {
						configurationModel = new CiscoAnyConnectVPNConfigurationModel (CiscoAnyConnectVPNConfiguration.FromXml (ConnectionModel.Connection.VPN.AddOn.Properties));
					} else {
						configurationModel = new CiscoAnyConnectVPNConfigurationModel (CiscoAnyConnectVPNConfiguration.FromXml (ConnectionModel.Connection.VPNMac.AddOn.Properties));
					}
				}
				return configurationModel;
			}
			set {
				// The Will/DidChange pair notifies bindings and observers whose key paths pass
				// through configurationModel, so replacing the model refreshes them.
				WillChangeValue ("configurationModel");
				configurationModel = value;
				DidChangeValue ("configurationModel");
			}
		}

		[Export("connectAnywayAuthenticationModeSupported")]
		public bool ConnectAnywayAuthenticationModeSupported {
			get {
				return connectAnywayAuthenticationModeSupported;
			}
			set {
				WillChangeValue ("connectAnywayAuthenticationModeSupported");
				connectAnywayAuthenticationModeSupported = value;
				DidChangeValue ("connectAnywayAuthenticationModeSupported");
			}
		}

		[Export("loginEnabled")]
		public bool LoginEnabled {
			get {
				return loginEnabled;
			}
			set {
				WillChangeValue ("loginEnabled");
				loginEnabled = value;
				DidChangeValue ("loginEnabled");
			}
		}

		AdvancedVPNSettingsViewController advancedViewController;

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Two-way bindings into the model's password, so edits in the view update the
			// configuration without explicit copying.
			pvPassword.TextField.Bind(new NSString("value"), this, "self.configurationModel.Configuration.PasswordModel.SecurePassword", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("selectedOption"), this, "self.configurationModel.Configuration.PasswordModel.Option", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("enable"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("passwordPath"), this, "model", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("repositoryEntry"), this.ConnectionModel, "repositoryEntry", ObjectHelper.NSDictionaryEmpty);

			// Group connections keep the credential source on the connection model itself, while
			// other connections keep it on the VPN model.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.Group) {
				ObservingHandler.StartObserving(ConnectionModel, "credentialSourceModeValue", NSKeyValueObservingOptions.New, OnCredentialSourceChanged);
			} else {
				ObservingHandler.StartObserving(ConnectionModel.VPN, "credentialSourceModeValue", NSKeyValueObservingOptions.New, OnCredentialSourceChanged);
			}

			// Uses the same handler as the credential source, because UpdateState also derives the
			// connect-anyway flag.
			ObservingHandler.StartObserving(this, "configurationModel.Configuration.ConnectAnywayAuthenticationMode", NSKeyValueObservingOptions.New, OnCredentialSourceChanged);
			ObservingHandler.StartObserving(ConnectionModel.VPN, "AddOn", NSKeyValueObservingOptions.New, OnAddOnChanged);

			// Sets both flags once, since the observers only fire on later changes.
			UpdateState();
			BuildAdvancedTab();
		}

		public override bool OnBeforeOKClick() {
            if (!base.OnBeforeOKClick()) {
                return false;
            }


			// Validation runs before any XML is written, so a rejected click leaves the stored
			// properties unchanged.
			if (string.IsNullOrEmpty(ConfigurationModel.Host)) {
				Client.Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			if (ConnectionModel.Connection.VPN.UseUnifiedVPN) {
				ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.0.0";
				ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml ();
			} else {
				ConnectionModel.Connection.VPNMac.AddOn.AddOnVersion = "1.0.0";
				ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.0.0";
				ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml ();
			}
			return true;
		}

		public override void SaveConnectionFromControls(Daldevel.RemoteDesktopManager.Business.Connection connection) {
			if (ConnectionModel.Connection.VPN.UseUnifiedVPN) {
				connection.VPN.AddOn.Properties = ConfigurationModel.ToXml ();
			} else {
				connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml ();
			}
			// advancedViewController is only set by BuildAdvancedTab during AwakeFromNib.
			advancedViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault() {
            ConnectionModel.Connection.VPN.AddOn.Properties = String.Empty;
            ConnectionModel.Connection.VPNMac.AddOn.Properties = String.Empty;

            // Assigning through the property raises change notifications, and the next read
            // rebuilds the model from the cleared properties.
            ConfigurationModel = null;
        }

		void BuildAdvancedTab() {
			var descriptor = this.ConnectionTypeDescriptor;
			
			advancedViewController = new AdvancedVPNSettingsViewController(descriptor);
			advancedViewController.Bind(new NSString("model"), this, "model", ObjectHelper.NSDictionaryEmpty);
			advancedViewController.Bind(new NSString("credentialSourceModel"), this, "credentialSourceModel", ObjectHelper.NSDictionaryEmpty);

			// The second tab hosts the advanced view, and AdvancedView reads it back from the same
			// index.
			tvVPN.Item(1).View = advancedViewController.View;
		}

		void UpdateState() {

			if (ConnectionModel.Connection.ConnectionType == ConnectionType.Group) {
				// The login is enabled only when the credential source is Inherit.
				LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Inherit;
			} else {
				LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == CredentialSourceMode.Inherit;
			}
			ConnectAnywayAuthenticationModeSupported = ConfigurationModel.Configuration.ConnectAnywayAuthenticationMode == CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode.Always;
        }

		/// <summary>
		/// When the add-on changes, the current model is first saved as XML into the other add-on,
		/// then a new model is loaded from the add-on selected by UseUnifiedVPN. For example, when
		/// UseUnifiedVPN is now true, edits go to VPNMac and the model is loaded from VPN.
		/// </summary>
		void OnAddOnChanged(string keyPath, NSObject ofObject, NSDictionary change) {
			if (ConnectionModel.Connection.VPN.UseUnifiedVPN) {
				ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();
				ConfigurationModel =  new CiscoAnyConnectVPNConfigurationModel (CiscoAnyConnectVPNConfiguration.FromXml (ConnectionModel.Connection.VPN.AddOn.Properties));
			} else {
				ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
				ConfigurationModel =  new CiscoAnyConnectVPNConfigurationModel (CiscoAnyConnectVPNConfiguration.FromXml (ConnectionModel.Connection.VPNMac.AddOn.Properties));
			}
		}

		void OnCredentialSourceChanged(string keyPath, NSObject ofObject, NSDictionary change) {
			UpdateState();
		}

		/// <summary>
		/// Index 1 matches the tab filled by BuildAdvancedTab, and SettingsView uses index 0.
		/// </summary>
		public override NSView AdvancedView {
			get {
				return tvVPN.Items[1].View;
			}
		}

		public override NSView SettingsView {
			get {
				return tvVPN.Items[0].View;
			}
		}
	}
}
