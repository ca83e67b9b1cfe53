/*
 * Provides the macOS settings editors for a proxy tunnel, both as a standalone connection and as
 * the VPN part of another connection. The connection controller binds its port selectors and
 * password view to key paths under "vpnProxyType", which resolves lazily to either the unified
 * ProxyTunnel model or ProxyTunnelMac, depending on UseUnifiedVPN. Key-value observers on the
 * model change that target, the default port label and the login state after the view loads. The
 * VPN controller builds a connection controller in AwakeFromNib, marks it IsVpn, puts its view in
 * the first tab and an advanced controller in the second, then forwards OK, save and reset calls
 * to them.
 */
using System;
using AppKit;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	[global::Client.EditorForTypeDescriptor(typeof(global::Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnectionTypeDescriptor))]
	[global::Foundation.Register("ProxyTunnelConnectionSettingsViewController")]
	public class ProxyTunnelConnectionSettingsViewController : BaseSettingsViewController
	{
			
			global::Client.Controls.PortSelectorView __mt_psLocalPort_var;
			
			/// <summary>
			/// Nib outlet bound in AwakeFromNib to "vpnProxyType.localPort", with its enabled state
			/// following "vpnEnabled".
			/// </summary>
			[global::Foundation.Outlet]
			global::Client.Controls.PortSelectorView psLocalPort
			{
				get
				{
					return this.__mt_psLocalPort_var;
				}
				set
				{
					this.__mt_psLocalPort_var = value;
				}
			}
			
			global::Client.Controls.PortSelectorView __mt_psPort_var;
			
			/// <summary>
			/// Nib outlet for the proxy's own port, bound to "vpnProxyType.proxyPort";
			/// SetProxyTypeDefaultPort also sets its default label.
			/// </summary>
			[global::Foundation.Outlet]
			global::Client.Controls.PortSelectorView psPort
			{
				get
				{
					return this.__mt_psPort_var;
				}
				set
				{
					this.__mt_psPort_var = value;
				}
			}
			
			global::Client.Controls.PortSelectorView __mt_psRemotePort_var;
			
			/// <summary>
			/// Nib outlet for the remote endpoint port, bound to "vpnProxyType.port".
			/// </summary>
			[global::Foundation.Outlet]
			global::Client.Controls.PortSelectorView psRemotePort
			{
				get
				{
					return this.__mt_psRemotePort_var;
				}
				set
				{
					this.__mt_psRemotePort_var = value;
				}
			}
			
			global::Client.Controls.RDMPasswordView __mt_pvPassword_var;
			
			/// <summary>
			/// Nib outlet bound in AwakeFromNib to the tunnel password and to the loginEnabled,
			/// vpnEnabled and vpnLoginEnabled flags.
			/// </summary>
			[global::Foundation.Outlet]
			global::Client.Controls.RDMPasswordView pvPassword
			{
				get
				{
					return this.__mt_pvPassword_var;
				}
				set
				{
					this.__mt_pvPassword_var = value;
				}
			}
			
			/// <summary>
			/// Disposes each outlet and sets its field to null, so a second call finds nothing left
			/// to dispose.
			/// </summary>
			void ReleaseDesignerOutlets ()
			{
				if (this.__mt_pvPassword_var != null) {
					this.__mt_pvPassword_var.Dispose ();
					this.__mt_pvPassword_var = null;
				}
				
				if (this.__mt_psLocalPort_var != null) {
					this.__mt_psLocalPort_var.Dispose ();
					this.__mt_psLocalPort_var = null;
				}
				
				if (this.__mt_psRemotePort_var != null) {
					this.__mt_psRemotePort_var.Dispose ();
					this.__mt_psRemotePort_var = null;
				}
				
				if (this.__mt_psPort_var != null) {
					this.__mt_psPort_var.Dispose ();
					this.__mt_psPort_var = null;
				}
			}

			/// <summary>
			/// Set to true by ProxyTunnelVPNSettingsViewController; when it is true and dynamic
			/// ports are on, CanSaveFromControls skips the local port check.
			/// </summary>
			bool isVpn_backing_field;

			[global::Foundation.Export ("isVpn")]
			public bool IsVpn { 
				get {
					return this.isVpn_backing_field;
				}
				set {
					// The manual Will/DidChangeValue pair is what notifies bindings that observe
					// "isVpn"; setting the field directly would not update them.
					this.WillChangeValue ("isVpn");
					this.isVpn_backing_field = value;
					this.DidChangeValue ("isVpn");
				}
			} 
			
			/// <summary>
			/// Allow easy access to the strong type view
			/// </summary>
			public ProxyTunnelConnectionSettingsView View {
				// The explicit cast throws if the loaded view is not a
				// ProxyTunnelConnectionSettingsView.
				get { return (ProxyTunnelConnectionSettingsView) base.View; }
			}

			/// <summary>
			/// Null until the getter first runs, after which it caches the VPN model that the
			/// getter chose.
			/// </summary>
			Foundation.NSObject vpnConfiguration;

			[global::Foundation.Export ("vpnConfiguration")]
			public Foundation.NSObject VpnConfiguration
			{
				get {
					// The choice is made only on the first read, when UseUnifiedVPN picks VPN or
					// VPNMac. Later flag changes take effect only through the setter, which
					// ObserveVpnTypeChanged calls.
					if (vpnConfiguration == null)
					{
						if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
						{
							vpnConfiguration = this.ConnectionModel.VPN;
						}
						else
						{
							vpnConfiguration = this.ConnectionModel.VPNMac;
						}
					}

					return vpnConfiguration;
				}
				set {
					this.WillChangeValue("vpnConfiguration");
					vpnConfiguration = value;
					this.DidChangeValue("vpnConfiguration");
				}
			}

			/// <summary>
			/// Defaults to true, so the three port selectors start enabled. The VPN wrapper binds
			/// this property to its own "vpnEnabled".
			/// </summary>
			bool vpnEnabled = true;

			[global::Foundation.Export("vpnEnabled")]
			public bool VPNEnabled
			{
				get { return this.vpnEnabled; }
				set
				{
					this.WillChangeValue("vpnEnabled");
					this.vpnEnabled = value;
					this.DidChangeValue("vpnEnabled");
				}
			}

			/// <summary>
			/// Bound to the password view's usage property. The VPN wrapper sets it from the
			/// credential source mode.
			/// </summary>
			bool vpnLoginEnabled = true;

			[global::Foundation.Export("vpnLoginEnabled")]
			public bool VPNLoginEnabled
			{
				get { return this.vpnLoginEnabled; }
				set
				{
					this.WillChangeValue("vpnLoginEnabled");
					this.vpnLoginEnabled = value;
					this.DidChangeValue("vpnLoginEnabled");
				}
			}

			Foundation.NSObject vpnProxyType;

			[global::Foundation.Export("vpnProxyType")]
			public Foundation.NSObject VpnProxyType
			{
				get
				{
					// Same lazy choice as VpnConfiguration, made between ProxyTunnel and
					// ProxyTunnelMac. Every port and password binding goes through "vpnProxyType",
					// so the cached object decides which model the fields edit.
					if (vpnProxyType == null)
					{
						if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
						{
							vpnProxyType = this.ConnectionModel.ProxyTunnel;
						}
						else
						{
							vpnProxyType = this.ConnectionModel.ProxyTunnelMac;
						}
					}
					
					return vpnProxyType;
				}
				set
				{
					this.WillChangeValue("vpnProxyType");
					vpnProxyType = value;
					this.DidChangeValue("vpnProxyType");
				}
			}
			
			/// <summary>
			/// Defaults to true until AwakeFromNib recomputes it from the credential source mode.
			/// The property is private but exported, so the "loginEnabled" binding still reaches
			/// it.
			/// </summary>
			bool loginEnabled = true;
			[global::Foundation.Export ("loginEnabled")]
			bool LoginEnabled {
				get
				{
					return this.loginEnabled;
				}
				set
				{
					this.WillChangeValue("loginEnabled");
					this.loginEnabled = value;
					this.DidChangeValue("loginEnabled");
				}
			}
		#region Constructors
		// Called when created from unmanaged code
		public ProxyTunnelConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyTunnelConnectionSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public ProxyTunnelConnectionSettingsViewController (Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base (descriptor, "ProxyTunnelConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}
		#endregion

		/// <summary>
		/// Sets up the bindings first, then the default port label and password options, and
		/// registers the observers last.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			psPort.Bind("port", this, "vpnProxyType.proxyPort", ObjectHelper.NSDictionaryEmpty);
			psPort.Bind("enabled", this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

			// Runs after psPort is bound so the label matches the current proxy type;
			// ObserveProxyTypeChanged runs it again on each change.
			SetProxyTypeDefaultPort();

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = true;

			// The password is bound twice to the same key path, through the text field's value and
			// through the view's cell value.
			pvPassword.TextField.Bind(Client.Controls.PasswordView.ValueProperty, this, "vpnProxyType.password", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(Client.Controls.PasswordView.EnabledProperty, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(Client.Controls.PasswordView.VpnEnabledProperty, this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(Client.Controls.PasswordView.UsageProperty, this, "vpnLoginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(Client.Controls.PasswordView.CellValue, this, "vpnProxyType.password", ObjectHelper.NSDictionaryEmpty);

			this.psLocalPort.Bind("port", this, "vpnProxyType.localPort", ObjectHelper.NSDictionaryEmpty);
			this.psLocalPort.Bind("enabled", this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
			
			this.psRemotePort.Bind("port", this, "vpnProxyType.port", ObjectHelper.NSDictionaryEmpty);
			this.psRemotePort.Bind("enabled", this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

			// With only the New option, the observer fires on later changes and not at
			// registration, so the next statement sets the initial value itself.
			this.ObservingHandler.StartObserving(this.ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.New, WhenCredentialModeChanged);

			// If the mode is null or anything other than Captured, login is disabled. For example,
			// a Captured mode gives true.
			this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue != null
				&& this.ConnectionModel.CredentialSourceModeValue.Value == ConnectionCredentialSourceMode.Captured;

			// Observes proxyTunnelType on the unified ProxyTunnel model; each change refreshes
			// psPort's default label.
			this.ObservingHandler.StartObserving(this.ConnectionModel.ProxyTunnel, "proxyTunnelType", NSKeyValueObservingOptions.New, ObserveProxyTypeChanged);

			// A change to useUnifiedVPN calls ObserveVpnTypeChanged, which replaces both cached
			// targets.
			this.ObservingHandler.StartObserving(this.ConnectionModel.VPN, "useUnifiedVPN", NSKeyValueObservingOptions.New, ObserveVpnTypeChanged);
		}

		/// <summary>
		/// Runs the checks in a fixed order. The first failure shows a single error and returns
		/// false, so the user sees only the first missing field. The branch picks ProxyTunnel or
		/// ProxyTunnelMac by UseUnifiedVPN, and both branches apply the same checks.
		/// </summary>
		public bool CanSaveFromControls()
		{
			if (ConnectionModel.VPN.UseUnifiedVPN)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.ProxyHost))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired, false);
					return false;
				}

				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.LocalHost))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLocalHostIsRequired, false);
					return false;
				}

				// The local port is required unless IsVpn and UseDynamicPort are both true. For
				// example, with IsVpn false the port is checked even when dynamic ports are on;
				// with both flags true, a LocalPort of 0 passes.
				if (!IsVpn ||!ConnectionModel.VPN.UseDynamicPort)
				{
					// Because the test is <= 0, the 0 that SetToDefault writes counts as missing.
					if (this.ConnectionModel.ProxyTunnel.LocalPort <= 0)
					{
						Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLocalPortIsRequired, false);
						return false;
					}
				}

				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.Host))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRemoteHostIsRequired, false);
					return false;
				}

				// A remote port of 0 or below is rejected, so a model reset by SetToDefault fails
				// here until a port is entered.
				if (this.ConnectionModel.ProxyTunnel.Port <= 0)
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRemotePortIsRequired, false);
					return false;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.ProxyHost))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired, false);
					return false;
				}
				
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.LocalHost))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLocalHostIsRequired, false);
					return false;
				}
				
				// Same rule as the unified branch, read from VPNMac.UseDynamicPort instead.
				if (!IsVpn ||!ConnectionModel.VPNMac.UseDynamicPort)
				{
					if (this.ConnectionModel.ProxyTunnelMac.LocalPort <= 0)
					{
						Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLocalPortIsRequired, false);
						return false;
					}
				}
				
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.Host))
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRemoteHostIsRequired, false);
					return false;
				}
				
				if (this.ConnectionModel.ProxyTunnelMac.Port <= 0)
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRemotePortIsRequired, false);
					return false;
				}
			}
			
			return true;
		}
		
		public override bool OnBeforeOKClick ()
		{
			// The base checks run first, and CanSaveFromControls runs only if they pass.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			
			if (!CanSaveFromControls())
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Clears the unified ProxyTunnel and VPN models only; ProxyTunnelMac and VPNMac keep their
		/// values. The emptied hosts and zeroed ports then fail CanSaveFromControls until the user
		/// fills them in.
		/// </summary>
		public void SetToDefault()
		{
			this.ConnectionModel.ProxyTunnel.Host = string.Empty;
			this.ConnectionModel.ProxyTunnel.Port = 0;
			this.ConnectionModel.ProxyTunnel.Username = string.Empty;
			this.ConnectionModel.ProxyTunnel.Password = string.Empty;			
			this.ConnectionModel.ProxyTunnel.ProxyHost = string.Empty;
			this.ConnectionModel.ProxyTunnel.ProxyPort = 0;
			this.ConnectionModel.ProxyTunnel.LocalHost = string.Empty;
			this.ConnectionModel.ProxyTunnel.LocalPort = 0;
			this.ConnectionModel.ProxyTunnel.SetProxyType(ProxyTunnelType.Tcp);
			this.ConnectionModel.VPN.UseDynamicPort = false;
			this.ConnectionModel.VPN.SetForceLocalhostWithDynamicPort(DefaultBoolean.Default);
		}
		
		/// <summary>
		/// Changes only the label shown as psPort's default: 80 for Tcp and 1080 for any other
		/// proxy type. The bound proxyPort value is left as it is.
		/// </summary>
		private void SetProxyTypeDefaultPort()
		{
			// Reads the proxy type from the unified ProxyTunnel model, whichever tunnel model
			// vpnProxyType currently holds.
			switch (this.ConnectionModel.ProxyTunnel.ProxyTunnelConnection.ProxyType)
			{
				case ProxyTunnelType.Tcp:
					this.psPort.DefaultPortLabel = 80;
					break;
				default:
					this.psPort.DefaultPortLabel = 1080;
					break;
			}
		}

		private void WhenCredentialModeChanged(string observedProperty, Foundation.NSObject observedObj,
		Foundation.NSDictionary change)
		{
			// The as-cast yields null when the new value is missing or of another type, and login
			// is then disabled.
			var newValue = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
			this.LoginEnabled = newValue != null && newValue.Value == ConnectionCredentialSourceMode.Captured;
		}

		private void ObserveProxyTypeChanged(string observedProperty, Foundation.NSObject observedObj,
			Foundation.NSDictionary change)
		{
			// Ignores the change dictionary and reads the proxy type again from the model.
			this.SetProxyTypeDefaultPort();
		}

		private void ObserveVpnTypeChanged(string observedProperty, Foundation.NSObject observedObj, Foundation.NSDictionary change)
		{
			// Setting both properties through their setters raises change notifications, so the
			// key paths "vpnProxyType.localPort" and "vpnProxyType.port" rebind to the newly
			// chosen model.
			if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
			{
				this.VpnConfiguration = this.ConnectionModel.VPN;
				this.VpnProxyType = this.ConnectionModel.ProxyTunnel;
			}
			else
			{
				this.VpnConfiguration = this.ConnectionModel.VPNMac;
				this.VpnProxyType = this.ConnectionModel.ProxyTunnelMac;
			}
		}
	}
	
	/// <summary>
	/// Registered so the nib can create this view class. It has no outlets, so its
	/// ReleaseDesignerOutlets is empty.
	/// </summary>
	[global::Foundation.Register("ProxyTunnelVPNSettingsView")]
	public class ProxyTunnelVPNSettingsView : global::Client.BaseView
	{
		#region Constructors
		// Called when created from unmanaged code
		public ProxyTunnelVPNSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyTunnelVPNSettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
	
	[global::Client.EditorForTypeDescriptor(typeof(global::Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.ProxyTunnelVPNTypeDescriptor))]
	[global::Foundation.Register("ProxyTunnelVPNSettingsViewController")]
	public class ProxyTunnelVPNSettingsViewController : VPNSettingsViewController
	{
			
			global::AppKit.NSTabView __mt_tvVPN_var;

			/// <summary>
			/// Created by InitializeAdvancedVPN at the end of AwakeFromNib.
			/// SaveConnectionFromControls uses it, so AwakeFromNib must have run before that call.
			/// </summary>
			global::Daldevel.RemoteDesktopManager.AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

			/// <summary>
			/// Created in AwakeFromNib; OnBeforeOKClick, SaveConnectionFromControls and
			/// SetToDefault all forward to it.
			/// </summary>
			global::Daldevel.RemoteDesktopManager.ProxyTunnelConnectionSettingsViewController proxyTunnelConnectionSettingsViewController;

		#region Constructors
		// Called when created from unmanaged code
		public ProxyTunnelVPNSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyTunnelVPNSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public ProxyTunnelVPNSettingsViewController (Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base (descriptor, "ProxyTunnelVPNSettingsView", NSBundle.MainBundle)
		{
		}
		#endregion
			
			/// <summary>
			/// Tab 0 holds the tunnel settings and tab 1 the advanced VPN settings, so the nib must
			/// give the tab view at least two items.
			/// </summary>
			[global::Foundation.Outlet]
			global::AppKit.NSTabView tvVPN
			{
				get
				{
					return this.__mt_tvVPN_var;
				}
				set
				{
					this.__mt_tvVPN_var = value;
				}
			}
			
			void ReleaseDesignerOutlets ()
			{
				if (this.__mt_tvVPN_var != null) {
					this.__mt_tvVPN_var.Dispose ();
					this.__mt_tvVPN_var = null;
				}
			}

		public ProxyTunnelVPNSettingsView View {
			get { return (ProxyTunnelVPNSettingsView) base.View; }
		}

			#region Window-related code

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Built with a new ProxyTunnelConnectionTypeDescriptor and flagged IsVpn, which
			// relaxes the local port check when dynamic ports are used.
			this.proxyTunnelConnectionSettingsViewController = new global::Daldevel.RemoteDesktopManager.ProxyTunnelConnectionSettingsViewController(new Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnectionTypeDescriptor());
			this.proxyTunnelConnectionSettingsViewController.IsVpn = true;
			
			// Keeps the child's "vpnEnabled" in step with this controller's value, and that value
			// in turn enables the child's port selectors.
			this.proxyTunnelConnectionSettingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
			// The binding makes the child follow this controller's descriptor in place of the one
			// it was constructed with.
			this.proxyTunnelConnectionSettingsViewController.Bind(Client.BaseViewController.ConnectionTypeDescriptorProperty, this, Client.BaseViewController.ConnectionTypeDescriptorProperty, ObjectHelper.NSDictionaryEmpty);
			
			// The child view is sized to the placeholder view of the first tab before it replaces
			// that view, so it fills the tab at its current size.
			this.proxyTunnelConnectionSettingsViewController.View.Frame = new CoreGraphics.CGRect(0, 0, tvVPN.Items[0].View.Frame.Width, tvVPN.Items[0].View.Frame.Height);
			this.tvVPN.Items[0].View = this.proxyTunnelConnectionSettingsViewController.View;
			
			// For a connection of type VPN the credential source mode lives on ConnectionModel
			// itself; for any other type it is read from ConnectionModel.VPN.
			if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				this.ObservingHandler.StartObserving(this.ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.New, ObserveNativeVPNNewValue);

				// Sets the initial value because the observer reports only later changes. A null
				// mode compares unequal, so it gives false.
				this.proxyTunnelConnectionSettingsViewController.VPNLoginEnabled = this.ConnectionModel.CredentialSourceModeValue?.Value == ConnectionCredentialSourceMode.Captured;
			}
			else
			{
				this.ObservingHandler.StartObserving(this.ConnectionModel.VPN, "credentialSourceMode", NSKeyValueObservingOptions.New, ObserveNativeVPNNewValue);

				this.proxyTunnelConnectionSettingsViewController.VPNLoginEnabled = this.ConnectionModel.VPN.CredentialSourceModeValue?.Value == ConnectionCredentialSourceMode.Captured;
			}

            // The advanced tab is built last, after the tunnel view is in place.
            InitializeAdvancedVPN();
		}
			#endregion

		public override bool OnBeforeOKClick()
		{
			// Both checks must pass. The child runs its own base check and then
			// CanSaveFromControls.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			
			return this.proxyTunnelConnectionSettingsViewController.OnBeforeOKClick();
		}

		public override void SaveConnectionFromControls(Business.Connection connection)
		{
			// The tunnel settings are written first as ConnectionType.ProxyTunnel, and then the
			// advanced controller writes into the same connection object.
			var result = this.proxyTunnelConnectionSettingsViewController.SaveConnectionFromControls(connection, ConnectionType.ProxyTunnel, string.Empty);
			this.advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
		}

		public override NSView AdvancedView 
		{ 
			get 
			{
				// The second tab's view, which InitializeAdvancedVPN replaces with the advanced
				// controller's view.
				return this.tvVPN.Items[1].View;
			}
		}
		
		public override NSView SettingsView 
		{ 
			get 
			{
				// The first tab's view, which AwakeFromNib replaces with the tunnel controller's
				// view.
				return this.tvVPN.Items[0].View;
			}
		}
		
		public override void SetToDefault()
		{
			// Only the tunnel controller is reset; the advanced settings keep their values.
			proxyTunnelConnectionSettingsViewController.SetToDefault();
		}
		
		private void InitializeAdvancedVPN()
		{
			// Unlike the tunnel controller, this one is constructed with this controller's own
			// descriptor, and it is also bound to follow it.
			this.advancedVPNSettingsViewController = new global::Daldevel.RemoteDesktopManager.AdvancedVPNSettingsViewController(this.ConnectionTypeDescriptor);

			this.advancedVPNSettingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
			this.advancedVPNSettingsViewController.Bind(Client.BaseViewController.ConnectionTypeDescriptorProperty, this, Client.BaseViewController.ConnectionTypeDescriptorProperty, ObjectHelper.NSDictionaryEmpty);
			
			this.tvVPN.Items[1].View = this.advancedVPNSettingsViewController.View;
		}

		/// <summary>
		/// Mirrors WhenCredentialModeChanged, but drives VPNLoginEnabled on the embedded
		/// controller.
		/// </summary>
		private void ObserveNativeVPNNewValue(string observedProperty, Foundation.NSObject observedObj, Foundation.NSDictionary change)
		{
			var newValue = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
			// A null new value or any mode other than Captured turns VPN login off.
			this.proxyTunnelConnectionSettingsViewController.VPNLoginEnabled = newValue?.Value == ConnectionCredentialSourceMode.Captured;
		}
	}
}
