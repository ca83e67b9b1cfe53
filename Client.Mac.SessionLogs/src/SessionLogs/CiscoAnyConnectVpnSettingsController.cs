/*
 * Binds a Cisco AnyConnect VPN settings form to a CiscoAnyConnectConfigurationModel, which is
 * parsed from XML in an add-on Properties string and written back to it. The model comes from
 * Connection.VPN when UseUnifiedVPN is set, and from the VPNMac connection otherwise. Key-value
 * observers reload the model from the other store when the parent context's versionName changes.
 * They also recompute the login and connect-anyway flags when the authentication mode or hardware
 * ID changes. AwakeFromNib must run before ApplyConnection, because it creates the authentication
 * sub-controller that ApplyConnection forwards to.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn.VPNAddOn;

namespace SessionLogs
{
	/// <summary>
	/// Registered under the Objective-C name the nib uses, and marked as the settings view for
	/// CiscoAnyConnectVPNAddOn.
	/// </summary>
	[Register("CiscoAnyConnectVPNSettingsViewController")]
	[AddOnSettingsView(typeof(CiscoAnyConnectVPNAddOn))]
	public sealed class CiscoAnyConnectVpnSettingsController : ConnectionSettingsController
	{
		#region Variables

		PasswordField _pvPassword;
		NSTabView _tvVPN;
		VpnAuthenticationController _authenticationController;
		CiscoAnyConnectConfigurationModel _configurationModel;
		bool _connectAnywaySupported;
		/// <summary>
		/// Holds every observation registered in AwakeFromNib; Dispose releases it so no callback
		/// runs while the controller is being torn down.
		/// </summary>
		readonly KeyValueObserver _observer = new KeyValueObserver();
		/// <summary>
		/// Starts true so the credential fields stay enabled until RefreshConnectionAnyway first
		/// evaluates the authentication mode.
		/// </summary>
		bool _loginEnabled = true;

		#endregion

		public CiscoAnyConnectVpnSettingsController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CiscoAnyConnectVpnSettingsController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the view from the CiscoAnyConnectVPNSettingsViewController nib in the main bundle
		/// for the given settings model.
		/// </summary>
		public CiscoAnyConnectVpnSettingsController(SettingsModel model) : base(model, "CiscoAnyConnectVPNSettingsViewController", NSBundle.MainBundle)
		{
		}

		#region Outlets

		[Outlet]
		PasswordField pvPassword
		{
			get { return _pvPassword; }
			set { _pvPassword = value; }
		}

		[Outlet]
		NSTabView tvVPN
		{
			get { return _tvVPN; }
			set { _tvVPN = value; }
		}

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

		/// <summary>
		/// Tab index 1 holds the authentication page; SetupSecondarySessionTypeViewController
		/// replaces its view with the VPN authentication controller's view.
		/// </summary>
		public override NSView AuthenticationTabView
		{
			get
			{
				return tvVPN.Items [1].View;
			}
		}

		public override NSView GeneralTabView
		{
			get
			{
				return tvVPN.Items [0].View;
			}
		}

		public new CiscoAnyConnectVpnSettingsView TypedView
		{
			get { return (CiscoAnyConnectVpnSettingsView)base.TypedView; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.AttemptChangePasword = true;
			pvPassword.BindMultipleHostsAvailable = true;

			// Hostname
			pvPassword.TextHostname.Bind(new NSString("value"), this, "configurationModel.VPN_ServerAddress", BindingOptions.ValueBinding);

			// Credentials
			pvPassword.Bind(new NSString("username"), this, "configurationModel.VPN_Username", BindingOptions.ValueBinding);
			// The password field is enabled only while LoginEnabled is true, and
			// RefreshConnectionAnyway derives that flag from the authentication mode.
			pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", BindingOptions.ValueBinding);
			pvPassword.Bind(new NSString("domain"), this, "configurationModel.VPN_UserDomain", BindingOptions.ValueBinding);

			// Bound to Context rather than to this controller, so the scripted-password flag is
			// read and written on the selected connection itself.
			pvPassword.Bind(new NSString("selectedConnection.RDPPasswordIsScriptedPassword"), Context, "selectedConnection.RDPPasswordIsScriptedPassword", BindingOptions.ValueBinding);

			// A connection that is itself a VPN is observed on Context, and any other type through
			// ParentContext, matching the branch in RefreshConnectionAnyway.
			if (Context.Connection.ConnectionType == ConnectionType.VPN)
				_observer.Observe (Context, "selectedConnection.VPNHardwareID", NSKeyValueObservingOptions.New, (key, sender, change) =>
					{
						RefreshConnectionAnyway();
					});
			else
				_observer.Observe (Context.ParentContext, "selectedConnection.VPNHardwareID", NSKeyValueObservingOptions.New, (key, sender, change) =>
					{
						RefreshConnectionAnyway();
					});

			_observer.Observe (this, "selectedConnection.VPNCiscoAuthenticationMode", NSKeyValueObservingOptions.New, (key, sender, change) =>
				{
					RefreshConnectionAnyway();
				});

			// A version change may flip UseUnifiedVPN, so the model is reloaded from whichever
			// store now applies.
			_observer.Observe (Context.ParentContext, "versionName", NSKeyValueObservingOptions.New, (key, sender, change) =>
				{
					RefreshUseUnifiedVPN();
				});
			
			// Sets the initial flags, because observers registered with only
			// NSKeyValueObservingOptions.New fire on later changes and not at registration.
			RefreshConnectionAnyway();

			// Runs last; ApplyConnection relies on the sub-controller created here.
			SetupSecondarySessionTypeViewController();

		}

		public override bool Validate()
		{
			if (!base.Validate())
				return false;

			// Reading ConfigurationModel here builds it from the stored XML if it was never loaded
			// or was cleared.
			if (String.IsNullOrEmpty(ConfigurationModel.VPN_ServerAddress))
			{
				AppSettings.MessageDialogs.ShowAlert(MessageKey.TheHostIsRequired);
				return false;
			}

			// In unified mode the model goes to the shared VPN add-on, tagged ciscoAnyconnect;
			// otherwise the XML goes to the Mac-specific add-on and both add-ons are tagged
			// allVersion.
			if (Context.Connection.VPN.UseUnifiedVPN)
			{
				Context.Connection.VPN.AddOn.AddOnVersion = "ciscoAnyconnect";
				Context.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
			}
			else
			{
				((VPNConnection)Context.Connection.VPNMac).AddOn.AddOnVersion = "allVersion";
				Context.Connection.VPN.AddOn.AddOnVersion = "allVersion";
				((VPNConnection)Context.Connection.VPNMac).AddOn.Properties = ConfigurationModel.ToXml();
			}

			return true;
		}

		#region Connection

		public override void ApplyConnection(Connection conn)
		{
			conn.VPN.AddOn.Properties = ConfigurationModel.ToXml();

			// Lets the authentication sub-controller copy its own fields onto the same connection;
			// this fails with a null reference if AwakeFromNib has not created it.
			_authenticationController.ApplyConnection(conn);
		}

		public override void ClearCredentials()
		{
			Context.Connection.VPN.AddOn.Properties = String.Empty;
			((VPNConnection)Context.Connection.VPNMac).AddOn.Properties = String.Empty;
			// Going through the KVO setter makes the bindings re-read, and the getter then
			// rebuilds the model from the cleared Properties.
			ConfigurationModel = null;
		}

		protected override void Dispose(bool disposing)
		{
			// Stops the observers first so no change callback runs during base disposal.
			_observer.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region User Interface Communication

		private void SetupSecondarySessionTypeViewController()
		{
			_authenticationController = new VpnAuthenticationController(ConnectionTypeDescriptor);
			// Two-way bindings keep the sub-controller's domain and IPSec protocol in step with
			// this controller's configurationModel, even after ConfigurationModel is replaced.
			_authenticationController.Bind(new NSString("configurationModel.VPN_UserDomain"), this, "configurationModel.VPN_UserDomain", BindingOptions.ValueBinding);
			_authenticationController.Bind(new NSString("configurationModel.VPN_IPSecAuthenticationProtocol"), this, "configurationModel.VPN_IPSecAuthenticationProtocol", BindingOptions.ValueBinding);

			// Secondary Views
			tvVPN.Item(1).View = _authenticationController.TypedView;
		}

		/// <summary>
		/// LoginEnabled is true only when the relevant context's authentication mode value is 0;
		/// for example, a value of 2 disables the credential fields.
		/// </summary>
		private void RefreshConnectionAnyway()
		{
			if (Context.Connection.ConnectionType == ConnectionType.VPN)
				LoginEnabled = Context.AuthenticationMode.Value == 0;
			else
				LoginEnabled = Context.ParentContext.AuthenticationMode.Value == 0;

			// True only when the configured mode equals default(...), the enum member whose value
			// is zero.
			ConnectAnywaySupported = ConfigurationModel.Configuration.ConnectAnywayAuthenticationMode == default(CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode);
		}

		/// <summary>
		/// Saves the current model into the store being left, then rebuilds it from the store now
		/// in use; for example, switching to unified writes the edits to VPNMac and reloads from
		/// Connection.VPN.
		/// </summary>
		private void RefreshUseUnifiedVPN()
		{
			if (Context.Connection.VPN.UseUnifiedVPN)
			{
				((VPNConnection)Context.Connection.VPNMac).AddOn.Properties = ConfigurationModel.ToXml();
				ConfigurationModel = new CiscoAnyConnectConfigurationModel(RemoteDesktopManager.AddOn.VPNAddOn.CiscoAnyConnectVPNConfiguration.FromXml(Context.Connection.VPN.AddOn.Properties));
			}
			else
			{
				Context.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
				ConfigurationModel = new CiscoAnyConnectConfigurationModel(RemoteDesktopManager.AddOn.VPNAddOn.CiscoAnyConnectVPNConfiguration.FromXml(((VPNConnection)Context.Connection.VPNMac).AddOn.Properties));
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Will/DidChangeValue let bindings on connectAnywayAuthenticationModeSupported update
		/// whenever RefreshConnectionAnyway sets this.
		/// </summary>
		[Export("connectAnywayAuthenticationModeSupported")]
		public bool ConnectAnywaySupported
		{
			get { return _connectAnywaySupported; }
			set
			{
				WillChangeValue (@"connectAnywayAuthenticationModeSupported");
				_connectAnywaySupported = value;
				DidChangeValue(@"connectAnywayAuthenticationModeSupported");
			}
		}

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return _loginEnabled; }
			set
			{
				WillChangeValue (@"loginEnabled");
				_loginEnabled = value;
				DidChangeValue(@"loginEnabled");
			}
		}

		/// <summary>
		/// Lazily parsed from the add-on XML chosen by UseUnifiedVPN; the setter raises KVO
		/// notifications so every configurationModel.* binding refreshes.
		/// </summary>
		[Export("configurationModel")]
		public CiscoAnyConnectConfigurationModel ConfigurationModel
		{
			get
			{
				if (_configurationModel == null)
				{
					if (Context.Connection.VPN.UseUnifiedVPN)
						_configurationModel = new CiscoAnyConnectConfigurationModel(RemoteDesktopManager.AddOn.VPNAddOn.CiscoAnyConnectVPNConfiguration.FromXml(Context.Connection.VPN.AddOn.Properties));
					else
						_configurationModel = new CiscoAnyConnectConfigurationModel(RemoteDesktopManager.AddOn.VPNAddOn.CiscoAnyConnectVPNConfiguration.FromXml(((VPNConnection)Context.Connection.VPNMac).AddOn.Properties));
				}
				return _configurationModel;
			}
			set
			{
				WillChangeValue (@"configurationModel");
				_configurationModel = value;
				DidChangeValue(@"configurationModel");
			}
		}

		#endregion
	}
}
