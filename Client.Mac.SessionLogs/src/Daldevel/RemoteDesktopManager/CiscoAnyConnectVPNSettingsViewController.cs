/*
 * Edits the Cisco AnyConnect settings of a VPN connection in a two-tab view. The first tab holds
 * the main settings, and the second hosts an advanced-settings controller that is created after
 * the nib loads. The configuration model is parsed lazily from the XML add-on properties of either
 * the VPN slot or the VPNMac slot, chosen by UseUnifiedVPN, and is written back into that slot on
 * OK and on save. Cocoa bindings and key-value observers tie the password view and the login and
 * authentication flags to the connection model. AwakeFromNib must run before
 * SaveConnectionFromControls, because saving relies on the advanced controller that AwakeFromNib
 * creates.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered with the Objective-C runtime under its own name, which lets the nib instantiate
	/// it, and tagged with the Cisco AnyConnect add-on type.
	/// </summary>
	[EditorForAddOn(typeof(CiscoAnyConnectVPNAddOn))]
	[Register("CiscoAnyConnectVPNSettingsViewController")]
	public class CiscoAnyConnectVPNSettingsViewController : VPNSettingsViewController
	{
		#region Constructor

		// Called when created from unmanaged code
		public CiscoAnyConnectVPNSettingsViewController(IntPtr handle) : base(handle)
		{ }

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public CiscoAnyConnectVPNSettingsViewController(NSCoder coder) : base(coder)
		{ }

		/// <summary>
		/// Loads the nib with the same name from the main bundle and passes the add-on descriptor
		/// to the base controller.
		/// </summary>
		public CiscoAnyConnectVPNSettingsViewController(AddOnVPNTypeDescriptor descriptor) : base(descriptor, "CiscoAnyConnectVPNSettingsViewController", NSBundle.MainBundle) {}

		#endregion

		#region Outlets

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		NSTabView tvVPN { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null, so a second call finds null outlets and does
		/// nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// The second tab's view is replaced by the advanced controller's view in
		/// InitAdvancedSettingsController, so this returns that view once AwakeFromNib has run.
		/// </summary>
		public override NSView AdvancedView => tvVPN.Items[1].View;

		private AdvancedVPNSettingsViewController advanceSettingsController;

		private CiscoAnyConnectVPNConfigurationModel _configurationModel;

		/// <summary>
		/// Parsed on the first read, from VPN when UseUnifiedVPN is set and from VPNMac otherwise.
		/// Setting it to null, as SetToDefault does, makes the next read parse the properties
		/// again.
		/// </summary>
		[Export("configurationModel")]
		public CiscoAnyConnectVPNConfigurationModel ConfigurationModel
		{
			get
			{
				if (_configurationModel == null)
				{
					if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
					{
						_configurationModel = new CiscoAnyConnectVPNConfigurationModel(CiscoAnyConnectVPNConfiguration.FromXml(ConnectionModel.Connection.VPN.AddOn.Properties));
					}
					else
					{
						_configurationModel = new CiscoAnyConnectVPNConfigurationModel(CiscoAnyConnectVPNConfiguration.FromXml(ConnectionModel.Connection.VPNMac.AddOn.Properties));
					}
				}

				return _configurationModel;
			}
			set
			{
				// Raising the change notifications around the assignment makes bindings on
				// configurationModel paths, such as the pre-shared key field, refresh when the
				// whole model is replaced.
				WillChangeValue("configurationModel");
				_configurationModel = value;
				DidChangeValue("configurationModel");
			}
		}

		private bool _connectAnywayAuthenticationModeSupported = false;

		/// <summary>
		/// UpdateChangedProperties sets this to true only while the configuration's
		/// ConnectAnywayAuthenticationMode equals Disabled.
		/// </summary>
		[Export("connectAnywayAuthenticationModeSupported")]
		public bool ConnectAnywayAuthenticationModeSupported
		{
			get
			{
				return _connectAnywayAuthenticationModeSupported;
			}
			set {
				WillChangeValue("connectAnywayAuthenticationModeSupported");
				_connectAnywayAuthenticationModeSupported = value;
				DidChangeValue("connectAnywayAuthenticationModeSupported");
			}
		}

		private bool _loginEnabled = true;

		/// <summary>
		/// Starts true and is bound to the password view's enabled state. UpdateChangedProperties
		/// sets it to true only when the credential source is AskCredentialClientGateway.
		/// </summary>
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get
			{
				return _loginEnabled;
			}
			set {
				WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		public override NSView SettingsView => tvVPN.Items[0].View;
		public new CiscoAnyConnectVPNSettingsView View
		{
			get { return (CiscoAnyConnectVPNSettingsView)base.View; }
		}

		#endregion

		#region Methods
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Binds the text field to the pre-shared key and binds the password view's options to
			// the connection model. The view's SecurePassword is bound directly to the connection
			// model rather than through this controller.
			pvPassword.TextField.Bind(new NSString("value"), this, "self.configurationModel.Configuration.PreSharedKey", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("parametersEnabled"), this, "self.connectionModel.CredentialSourceModeValue.Value", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("visibleOptionButton"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("SecurePassword"), this.ConnectionModel, "SecurePassword", ObjectHelper.NSDictionaryEmpty);

			// For the UnifiedVPN connection type the credential source lives on the connection
			// model itself, and otherwise it lives on its VPN sub-model. UpdateChangedProperties
			// uses the same split.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.UnifiedVPN)
			{
				ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceModeValue.Value", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => UpdateChangedProperties());
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, "CredentialSourceModeValue.Value", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => UpdateChangedProperties());
			}
			ObservingHandler.StartObserving(this, "configurationModel.Configuration.ConnectAnywayAuthenticationMode", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => UpdateChangedProperties());
			// When the VPN add-on properties change, the current model's XML is copied into the
			// other slot. The model is then rebuilt from the slot the getter reads, for example
			// VPN when UseUnifiedVPN is set.
			ObservingHandler.StartObserving(ConnectionModel.VPN, "AddOn.Properties", NSKeyValueObservingOptions.New, (string keyPath, NSObject ofObject, NSDictionary change) =>
			{
				if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
				{
					ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();
					ConfigurationModel = new CiscoAnyConnectVPNConfigurationModel(CiscoAnyConnectVPNConfiguration.FromXml(ConnectionModel.Connection.VPN.AddOn.Properties));
				}
				else
				{
					ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
					ConfigurationModel = new CiscoAnyConnectVPNConfigurationModel(CiscoAnyConnectVPNConfiguration.FromXml(ConnectionModel.Connection.VPNMac.AddOn.Properties));
				}
			});

			// The observers only report new values, so the flags are computed once here for the
			// initial state.
			UpdateChangedProperties();
			InitAdvancedSettingsController();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// A null or empty host stops the OK action with a message before anything is written
			// to the connection.
			if (string.IsNullOrEmpty(ConfigurationModel.Host))
			{
				UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
			{
				ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.0.0.0";
				ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
			}
			else
			{
				ConnectionModel.Connection.VPNMac.AddOn.AddOnVersion = "1.0.0.0";
				ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.0.0.0";
				ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();
			}
			return true;
		}

		public override void SaveConnectionFromControls(Connection connection)
		{
			if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
			{
				connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
			}
			else
			{
				connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();
			}
			// Relies on advanceSettingsController, which exists only after AwakeFromNib has called
			// InitAdvancedSettingsController.
			advanceSettingsController.SaveConnectionFromControls(connection);
		}

		public override void SetToDefault()
		{
			// Clears both slots and drops the model, so the next read of ConfigurationModel parses
			// the cleared properties.
			ConnectionModel.Connection.VPN.AddOn.Properties = string.Empty;
			ConnectionModel.Connection.VPNMac.AddOn.Properties = string.Empty;
			ConfigurationModel = null;
		}

		private void InitAdvancedSettingsController()
		{
			advanceSettingsController = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
			// The advanced controller receives this controller's connectionModel and
			// parametersEnabled through bindings, so later changes to either reach it.
			advanceSettingsController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
			advanceSettingsController.Bind(new NSString("parametersEnabled"), this, "parametersEnabled", ObjectHelper.NSDictionaryEmpty);
			tvVPN.Item(1).View = advanceSettingsController.View;
		}

		private void UpdateChangedProperties()
		{
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.UnifiedVPN)
			{
				// For example, any other credential source mode sets LoginEnabled to false, which
				// disables the password view through its enabled binding.
				LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.AskCredentialClientGateway;
			}
			else
			{
				LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == CredentialSourceMode.AskCredentialClientGateway;
			}
			ConnectAnywayAuthenticationModeSupported = ConfigurationModel.Configuration.ConnectAnywayAuthenticationMode == CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode.Disabled;
		}
		#endregion
	}
}
