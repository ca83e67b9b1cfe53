/*
 * Settings pane for a proxy-tunnel connection, loaded from the "ProxyTunnelConnectionSettingsView"
 * nib. It reads from one of two model sets, chosen by UseUnifiedVPN: the unified ProxyTunnel/VPN
 * pair or the ProxyTunnelMac/VPNMac pair. AwakeFromNib binds the port and password controls to
 * this controller's KVO-observable flags and to the connection model. It also registers observers
 * so the login flag, the default port label and the cached model references follow later model
 * changes. OnBeforeOKClick then validates the required host and port fields of the active model
 * set before the dialog can close.
 */
using System;
using Foundation;
using CoreGraphics;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	using Daldevel.RemoteDesktopManager.Business;
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	using Properties;

	[EditorForTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor))]
	[Register("ProxyTunnelConnectionSettingsViewController")]
	public class ProxyTunnelConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Set by an embedding VPN controller; when true together with UseDynamicPort, validation
		/// skips the local-port check.
		/// </summary>
		private bool _isVpn;
		/// <summary>
		/// Lazily resolved cache: null means the next get picks the unified or Mac model; the
		/// UseUnifiedVPN observer later replaces it through the setter.
		/// </summary>
		private NSObject _vpnconfiguration = null;
		private NSObject _vpnproxytype = null;
		/// <summary>
		/// Starts true and is recomputed from the credential mode in AwakeFromNib.
		/// </summary>
		private bool _loginEnabled = true;
		private bool _vpnEnabled = true;
		private bool _vpnLoginEnabled = true;

		[Outlet]
		private PortSelectorView psLocalPort { get; set; }

		[Outlet]
		private PortSelectorView psPort { get; set; }

		[Outlet]
		private PortSelectorView psRemotePort { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		public ProxyTunnelConnectionSettingsViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ProxyTunnelConnectionSettingsViewController(NSCoder coder)
			: base(coder)
		{
		}

		public ProxyTunnelConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "ProxyTunnelConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		[Export("isVpn")]
		public bool IsVpn
		{
			get { return _isVpn; }
			// The Will/DidChangeValue pair around the write is what notifies bindings; the key
			// string must match the Export name or observers never fire.
			set { this.WillChangeValue("isVpn"); _isVpn = value; this.DidChangeValue("isVpn"); }
		}
		
		[Export("vpnConfiguration")]
		public NSObject VpnConfiguration
		{
			get {

				if (_vpnconfiguration == null)
				{
					// Only the first get reads UseUnifiedVPN; after that the cached object is
					// returned until the setter replaces it.
					if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
					{
						this._vpnconfiguration = this.ConnectionModel.VPN;
					}
					else
					{
						this._vpnconfiguration = this.ConnectionModel.VPNMac;
					}
				}
				return _vpnconfiguration;
			}
			set { this.WillChangeValue("vpnConfiguration"); this._vpnconfiguration = value; this.DidChangeValue("vpnConfiguration"); }
		}

		[Export("vpnEnabled")]
		public bool VPNEnabled
		{
			get { return _vpnEnabled; }
			set
			{
				this.WillChangeValue("vpnEnabled");
				_vpnEnabled = value; 
				this.DidChangeValue("vpnEnabled");
			}
		}

		[Export("vpnLoginEnabled")]
		public bool VPNLoginEnabled
		{
			get { return _vpnLoginEnabled; }
			set
			{
				this.WillChangeValue("vpnLoginEnabled");
				_vpnLoginEnabled = value; 
				this.DidChangeValue("vpnLoginEnabled");
			}
		}

		[Export("vpnProxyType")]
		public NSObject VpnProxyType
		{
			get {

				// Same lazy choice as VpnConfiguration, but between the unified and Mac
				// proxy-tunnel models.
				if (_vpnproxytype == null)
				{
					if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
					{
						this._vpnproxytype = this.ConnectionModel.ProxyTunnel;
					}
					else
					{
						this._vpnproxytype = this.ConnectionModel.ProxyTunnelMac;
					}
				}
				return _vpnproxytype;

			}
			set { this.WillChangeValue("vpnProxyType"); this._vpnproxytype = value; this.DidChangeValue("vpnProxyType"); }
		}

		/// <summary>
		/// Private in C#, but the Export exposes it to Objective-C so the "loginEnabled" bindings
		/// below can reach it.
		/// </summary>
		[Export("loginEnabled")]
		private bool LoginEnabled
		{
			get { return _loginEnabled; }
			set
			{
				this.WillChangeValue("loginEnabled");
				_loginEnabled = value;
				this.DidChangeValue("loginEnabled");
			}
		}

		public new ProxyTunnelConnectionSettingsView View
		{
			// Casts the nib's root view; a different root class would throw InvalidCastException
			// here.
			get { return (ProxyTunnelConnectionSettingsView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.psPort.Bind("PortEnabled", this, "ShowModified", null);
			this.psPort.Bind("LocalModified", this, "vpnEnabled", null);
			// Must run after the outlets are connected, because it writes psPort.DefaultPortLabel.
			this.UpdateDefaultLocalPort();
			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = true;
			// The NSNegateBoolean transformer inverts the value, so the field is read-only
			// whenever loginEnabled is false.
			this.pvPassword.TextField.Bind("ReadOnly", this, "loginEnabled", NSDictionary.FromObjectAndKey(new NSString("NSNegateBoolean"), new NSString("NSValueTransformerName")));
			this.pvPassword.Bind("LocalModified", this, "loginEnabled", null);
			this.pvPassword.Bind("ShowModified", this, "vpnEnabled", null);
			this.pvPassword.Bind("VPNLoginEnabled", this, "vpnLoginEnabled", null);
			this.pvPassword.Bind("PasswordString", this.ConnectionModel, "PasswordString", null);
			this.psLocalPort.Bind("PortEnabled", this, "ShowModified", null);
			this.psLocalPort.Bind("LocalModified", this, "vpnEnabled", null);

			this.psRemotePort.Bind("PortEnabled", this, "ShowModified", null);
			this.psRemotePort.Bind("LocalModified", this, "vpnEnabled", null);

			ObservingHandler.StartObserving(ConnectionModel, "CredentialMode", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => {

				// A missing or non-EnumValueModel new value yields null, which turns LoginEnabled
				// off.
				EnumValueModel newModel = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

				this.LoginEnabled = newModel != null && newModel.Value == CredentialSourceMode.ConnectionCredentials;
			});

			// The observer above is registered with only the New option, so it does not fire at
			// registration; the starting state is computed here instead.
			this.LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.ConnectionCredentials;

			// Both the unified ProxyTunnel's and ProxyTunnelMac's types are observed, so the default
			// port label follows the model in use.
			ObservingHandler.StartObserving(this.ConnectionModel.ProxyTunnel, "ProxyType", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => {

				this.UpdateDefaultLocalPort();
			});
			ObservingHandler.StartObserving(this.ConnectionModel.ProxyTunnelMac, "ProxyType", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => {

				this.UpdateDefaultLocalPort();
			});

			// The cached models are swapped through their setters so bound controls re-read them,
			// and the port label is recomputed for the newly active tunnel model.
			ObservingHandler.StartObserving(this.ConnectionModel.VPN, "UseUnifiedVPN", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) => {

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
				this.UpdateDefaultLocalPort();

			});
		}

		/// <summary>
		/// Checks run in a fixed order, and the first failure shows one message and returns false.
		/// For example, an empty ProxyHost together with a LocalPort of 0 reports only the host
		/// error.
		/// </summary>
		public bool CanSaveFromControls()
		{
			if (this.ConnectionModel.VPN.UseUnifiedVPN)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.ProxyHost))
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
					return false;
				}
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.LocalHost))
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalHostIsRequired);
					return false;
				}
				// The local port is required unless this is embedded as a VPN and the VPN uses a
				// dynamic port.
				if (!this.IsVpn || !this.ConnectionModel.VPN.UseDynamicPort)
				{
					if (this.ConnectionModel.ProxyTunnel.LocalPort <= 0)
					{
						bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalPortIsRequired);
						return false;
					}
				}
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnel.Host))
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheRemoteHostIsRequired);
					return false;
				}
				if (this.ConnectionModel.ProxyTunnel.Port <= 0)
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheRemotePortIsRequired);
					return false;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.ProxyHost))
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
					return false;
				}
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.LocalHost))
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalHostIsRequired);
					return false;
				}
				if (!this.IsVpn || !this.ConnectionModel.VPNMac.UseDynamicPort)
				{
					if (this.ConnectionModel.ProxyTunnelMac.LocalPort <= 0)
					{
						bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalPortIsRequired);
						return false;
					}
				}
				if (string.IsNullOrEmpty(this.ConnectionModel.ProxyTunnelMac.Host))
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheRemoteHostIsRequired);
					return false;
				}
				if (this.ConnectionModel.ProxyTunnelMac.Port <= 0)
				{
					bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheRemotePortIsRequired);
					return false;
				}
			}


            return true;
		}

		public override bool OnBeforeOKClick()
		{
			// The base checks run first; this controller's field validation runs only if they
			// pass.
			if (!base.OnBeforeOKClick())
				return false;

			if (!this.CanSaveFromControls())
				return false;

			return true;
		}

		/// <summary>
		/// Resets only the unified ProxyTunnel and VPN models; the Mac-specific models keep their
		/// values.
		/// </summary>
		public void SetToDefault()
		{
			this.ConnectionModel.ProxyTunnel.Host = String.Empty;
			this.ConnectionModel.ProxyTunnel.Port = 0;
			this.ConnectionModel.ProxyTunnel.Username = string.Empty;
			this.ConnectionModel.ProxyTunnel.Password = string.Empty;
			this.ConnectionModel.ProxyTunnel.ProxyHost = string.Empty;
			this.ConnectionModel.ProxyTunnel.ProxyPort = 0;
			this.ConnectionModel.ProxyTunnel.LocalHost = string.Empty;
			this.ConnectionModel.ProxyTunnel.LocalPort = 0;
			this.ConnectionModel.ProxyTunnel.SetProxyType(ProxyTunnelType.Http);
			this.ConnectionModel.VPN.UseDynamicPort = false;
			this.ConnectionModel.VPN.SetForceLocalhostWithDynamicPort(DefaultBoolean.Default);
		}

		void UpdateDefaultLocalPort()
		{
			// Reads the proxy type from whichever model set is active.
			var proxyType = this.ConnectionModel.VPN.UseUnifiedVPN ? this.ConnectionModel.ProxyTunnel.ProxyTunnelConnection.ProxyType : this.ConnectionModel.ProxyTunnelMac.ProxyTunnelConnectionMac.ProxyType;
			switch (proxyType)
			{
				// HTTP shows 80 and the three SOCKS variants show 1080; any other type leaves the
				// previous label unchanged.
				case ProxyTunnelType.Http:
					{
						this.psPort.DefaultPortLabel = 80;
					}
					break;
				case ProxyTunnelType.Socks4a:
				case ProxyTunnelType.Socks5dnsRemote:
				case ProxyTunnelType.Socks5dnsLocal:
					{
						this.psPort.DefaultPortLabel = 1080;
					}
					break;
			}
		}

		/// <summary>
		/// Disposes each connected outlet and clears the reference, skipping any that are already
		/// null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
			if (psLocalPort != null)
			{
				psLocalPort.Dispose();
				psLocalPort = null;
			}
			if (psRemotePort != null)
			{
				psRemotePort.Dispose();
				psRemotePort = null;
			}
			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}
		}
	}
}
